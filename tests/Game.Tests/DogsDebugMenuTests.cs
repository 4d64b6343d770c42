using Garvaren.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The Dogs debug menu: in the dungeon, with no other menu open, the DebugMenu button opens it and
	// the same button closes it again; its commands act on the game.
	[Collection("EngineHost")]
	public class DogsDebugMenuTests
	{
		const string Enter = "Decide KeyBoard";

		[Fact]
		public void TheDebugMenuButtonOpensAndClosesTheDebugMenu()
		{
			Start.Program.Launch("dogs", World.Root, System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dogs-debug-" + System.Guid.NewGuid().ToString("N")));
			Start.Program.Play(new[] { Enter, Enter, Enter });
			Assert.Equal("dungeon", SceneManager.GetActiveScene().name);
			DogsShopTests.Press("DebugMenu");
			Assert.True(MenuManager.Instance.IsDebugMenuOpen());
			DogsShopTests.Press(Enter);	// its first command: gold to the maximum
			Assert.Equal(999999999, Dogs.Core.GameManager.Gold);
			DogsShopTests.Press("DebugMenu");
			Assert.False(MenuManager.Instance.IsDebugMenuOpen());
			Assert.Null(Object.FindObjectOfType<DebugMenuRoot>());	// closed: its object is put away
		}
	}
}
