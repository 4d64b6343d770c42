using Dogs.Core;
using Dogs.DLC;
using Steamworks;
using Xunit;

namespace Game.Tests
{
	// DLC content (extra dogs, quests, items) is gated by DLCManager.IsFlagEnable: a DLC flag is
	// refused unless Steam reports that DLC's app id installed, and no DLC is installed here.
	[Collection("EngineHost")]
	public class DlcTests
	{
		[Fact]
		public void DlcFlagIsRefusedUntilItsAppIdIsInstalled()
		{
			World.Dogs();
			Assert.True(DLCManager.IsEnabled());
			var rows = MasterManager.FlagSteamAppID.List;
			Assert.NotEmpty(rows);
			foreach (var row in rows)
			{
				Assert.False(DLCManager.IsFlagEnable(row.FlagsId[0]));
				uint id = uint.Parse(row.SteamAppId);
				SteamApps.InstalledDlcForTests.Add(id);
				try { Assert.True(DLCManager.IsFlagEnable(row.FlagsId[0])); }
				finally { SteamApps.InstalledDlcForTests.Remove(id); }
			}
			Assert.False(DLCManager.IsFlagEnable("NONE"));
			Assert.False(DLCManager.IsFlagEnable("SF_STEAM_DLC_010"));
		}
	}
}
