using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
	// The Dogs camp's quest board: it lists the open quests, holds back a quest until the one before
	// it is cleared and a DLC's quest until that DLC is installed, refuses the early-access final
	// quest and a quest that wants the equipment left behind with their messages, and starts another.
	// A run of its own: setting off saves the game.
	[Collection("EngineHost")]
	public class DogsQuestBoardTests
	{
		const string Enter = "Decide KeyBoard", Back = "Cancel KeyBoard", Down = "Cursor Down", Left = "Cursor Left";
		const BindingFlags Own = BindingFlags.NonPublic | BindingFlags.Instance;

		static object Field(object o, string name) => o.GetType().GetField(name, Own).GetValue(o);

		// The quests the board lists, top to bottom.
		internal static string[] Listed(ProgramRun run) =>
			((System.Collections.IEnumerable)Field(run.Find("Garvaren.UI.CampMenuQuest"), "_listParameterQuest")).Cast<dynamic>().Select(q => (string)q.questID).ToArray();

		static string Message(ProgramRun run, string id) => (string)run.Call("Garvaren.UI.UiUtils", "GetTextMessageMaster", id);

		// Moves the board's cursor down to a quest's row and chooses it.
		static void Choose(ProgramRun run, string questId)
		{
			dynamic list = Field(run.Find("Garvaren.UI.CampMenuQuest"), "_menuListModule");
			var name = "Factor:" + (questId == "QUEST_320" ? Message(run, "EARLY_ACCESS_FINAL_QUEST") : (string)((dynamic)run.Get("Dogs.Core.MasterManager", "MmQuests")).Find(questId).QuestName);
			System.Func<string> focused = () => (string)list.GetComponent(run.T("Garvaren.UI.MenuCursorBase")).Current.name;
			for (int i = 0; i < Listed(run).Length && focused() != name; i++) run.Press(Down);
			Assert.Equal(name, focused());
			run.Press(Enter);
		}

		internal static string Dialog(ProgramRun run) => (string)((dynamic)Field(Field(run.Get("Garvaren.UI.MenuManager", "Instance"), "_activeDialog"), "_textMessage")).text;

		[Fact]
		public void TheBoardHoldsBackRefusesWithItsMessagesAndStartsAnother()
		{
			var run = DogsQuestClearTests.NewGame(openingDone: true);
			dynamic menus = run.Get("Garvaren.UI.MenuManager", "Instance");
			run.Press(Enter);	// the camp menu's first entry, Quests
			Assert.Contains("QUEST_010", Listed(run));
			Assert.DoesNotContain("QUEST_040", Listed(run));	// until QUEST_010 is cleared
			Assert.DoesNotContain("QUEST_050", Listed(run));	// its DLC is not installed
			run.Press(Back);

			// QUEST_010 cleared, and (by the test's own call) the DLC installed: the board lists both
			run.Call("Garvaren.Core.FlagManager", "SetFlag", "SF_QUEST_010", 3);
			var dlc = (HashSet<uint>)run.LoadFromAssemblyName(new AssemblyName("Stubs")).GetType("Steamworks.SteamApps").GetField("InstalledDlcForTests").GetValue(null);
			dlc.Add(0);
			run.Press(Enter);
			Assert.Contains("QUEST_040", Listed(run));
			Assert.Contains("QUEST_050", Listed(run));
			dlc.Remove(0);
			Assert.Equal(1, run.Flag("SF_QUEST_040"));	// shown as new

			// the early-access final quest is not there yet
			Choose(run, "QUEST_320");
			Assert.Equal(Message(run, "EARLY_ACCESS_DIALOG_STAY_TUNE"), Dialog(run));
			run.Press(Enter);
			Assert.False((bool)menus.IsDialogOpen());

			// QUEST_040 takes no equipment along: with a weapon in the bag it is refused
			dynamic bag = run.Get("Garvaren.Core.Singleton`1", "Instance", run.T("Garvaren.UI.InventoryManager"));
			bag.SendToInventory((dynamic)System.Activator.CreateInstance(run.T("Dogs.Item.ItemEntity"), "WP_CANNON_01", null));
			Choose(run, "QUEST_040");
			Assert.Equal(Message(run, "QUEST_MENU_EQUIPMENT_RESTRUCTION_DIALOG"), Dialog(run));
			run.Press(Enter);
			Assert.Equal("Camp", run.Scene);

			// QUEST_010 goes: its dialog's Yes sends the dog to its dungeon
			Choose(run, "QUEST_010");
			Assert.True((bool)menus.IsActiveMenuID((dynamic)System.Enum.Parse(run.T("Garvaren.UI.MenuManager+MenuID"), "DIALOG_QUEST")));
			run.Press(Left, Enter);
			Assert.True(run.RunUntil(() => run.Scene == "dungeon", 60 * 20));
			Assert.Equal("QUEST_010", (string)run.Call("Dogs.Map.DungeonManager", "GetLastPlayDungeonQuestID"));
		}
	}
}
