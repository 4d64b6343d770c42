using System.Linq;
using System.Reflection;
using Dogs.Core;
using Dogs.Item;
using Garvaren.Core;
using Garvaren.UI;
using Steamworks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The Dogs camp's quest board: it lists the open quests, holds back a quest until the one before
	// it is cleared and a DLC's quest until that DLC is installed, refuses the early-access final
	// quest and a quest that wants the equipment left behind with their messages, and starts another.
	[Collection("EngineHost")]
	public class DogsQuestBoardTests
	{
		const string Enter = "Decide KeyBoard", Back = "Cancel KeyBoard", Down = "Cursor Down", Left = "Cursor Left";
		const BindingFlags Own = BindingFlags.NonPublic | BindingFlags.Instance;

		static CampMenuQuest Board => Object.FindObjectOfType<CampMenuQuest>();

		// The quests the board lists, top to bottom.
		static string[] Listed() =>
			((System.Collections.IEnumerable)typeof(CampMenuQuest).GetField("_listParameterQuest", Own).GetValue(Board))
				.Cast<CampMenuQuest.MenuListModuleParamQuest>().Select(q => q.questID).ToArray();

		// Moves the board's cursor down to a quest's row and chooses it.
		static void Choose(string questId)
		{
			var list = (MenuListModule)typeof(CampMenuQuest).GetField("_menuListModule", Own).GetValue(Board);
			var name = "Factor:" + (questId == "QUEST_320" ? UiUtils.GetTextMessageMaster("EARLY_ACCESS_FINAL_QUEST") : (string)MasterManager.MmQuests.Find(questId).QuestName);
			for (int i = 0; i < Listed().Length && list.GetComponent<MenuCursorBase>().Current.name != name; i++) DogsShopTests.Press(Down);
			Assert.Equal(name, list.GetComponent<MenuCursorBase>().Current.name);
			DogsShopTests.Press(Enter);
		}

		static string Dialog()
		{
			var dialog = (MenuDialog)typeof(MenuManager).GetField("_activeDialog", Own).GetValue(MenuManager.Instance);
			return ((MenuText)typeof(MenuDialog).GetField("_textMessage", Own).GetValue(dialog)).text;
		}

		[Fact]
		public void TheBoardHoldsBackRefusesWithItsMessagesAndStartsAnother()
		{
			DogsShopTests.ToTheCamp(0);
			DogsShopTests.Press(Enter);	// the camp menu's first entry, Quests
			Assert.True(MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.CAMP_QUEST));
			Assert.Contains("QUEST_010", Listed());
			Assert.DoesNotContain("QUEST_040", Listed());	// until QUEST_010 is cleared
			Assert.DoesNotContain("QUEST_050", Listed());	// its DLC is not installed
			DogsShopTests.Press(Back);

			// QUEST_010 cleared, and (by the test's own call) the DLC installed: the board lists both
			FlagManager.SetFlag("SF_QUEST_010", 3);
			SteamApps.InstalledDlcForTests.Add(0);
			try
			{
				DogsShopTests.Press(Enter);
				Assert.Contains("QUEST_040", Listed());
				Assert.Contains("QUEST_050", Listed());
			}
			finally { SteamApps.InstalledDlcForTests.Remove(0); }
			Assert.Equal(1, FlagManager.GetIntegerFlag("SF_QUEST_040"));	// shown as new

			// the early-access final quest is not there yet
			Choose("QUEST_320");
			Assert.Equal(UiUtils.GetTextMessageMaster("EARLY_ACCESS_DIALOG_STAY_TUNE"), Dialog());
			DogsShopTests.Press(Enter);
			Assert.False(MenuManager.Instance.IsDialogOpen());

			// QUEST_040 takes no equipment along: with a weapon in the bag it is refused
			DogsShopTests.Bag.SendToInventory(new ItemEntity("WP_CANNON_01"));
			Choose("QUEST_040");
			Assert.Equal(UiUtils.GetTextMessageMaster("QUEST_MENU_EQUIPMENT_RESTRUCTION_DIALOG"), Dialog());
			DogsShopTests.Press(Enter);
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);

			// QUEST_010 goes: its dialog's Yes sends the dog to its dungeon
			Choose("QUEST_010");
			Assert.True(MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.DIALOG_QUEST));
			DogsShopTests.Press(Left, Enter);
			Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "dungeon", 60 * 20));
			Assert.Equal("QUEST_010", typeof(GameManager).Assembly.GetType("Dogs.Map.DungeonManager").GetMethod("GetLastPlayDungeonQuestID").Invoke(null, null));
		}
	}
}
