using Garvaren.Library;
using Xunit;

namespace Game.Tests
{
    // The save files of both games go through Crypt: what Encrypt writes, Decrypt must read back.
    public class CryptTests
    {
        [Fact]
        public void SaveTextSurvivesTheRoundTrip()
        {
            string text = "{\"gold\":120,\"name\":\"ポチ\"}[END]";
            string saved = Crypt.Encrypt(text);
            Assert.StartsWith("[ENCRYPTED]", saved);
            Assert.DoesNotContain("gold", saved);
            Assert.Equal(text, Crypt.Decrypt(saved));
        }

        [Fact]
        public void DamagedSaveReadsAsEmpty()
        {
            Assert.Equal("", Crypt.Decrypt("[ENCRYPTED]not base64!"));
        }
    }
}
