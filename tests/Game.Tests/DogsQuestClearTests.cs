using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// The Dogs game's quests to their end: in the first, the dog walks to the goal tile's stairs and
	// goes down to the dungeon's last floor, where the opening's timed death ends it and the game goes
	// back to the camp, which then stays and plays the opening's return script; the next quest, taken in
	// the camp, ends at its last floor's goal point in the result screen with its rewards, and the game
	// goes back to the camp, whose storage and dog house it opens, and whose quest board then lists the
	// quest that waited for it. The floors' enemies are left out (tests/Game.Tests/Data/QuestNoEnemies):
	// fighting is its own job.
	[Collection("EngineHost")]
	public class DogsQuestClearTests
	{
		const string Enter = "Decide KeyBoard", Left = "Cursor Left", Interact = "Interact KeyBoard";

		// New Game through the start into the first quest's first floor; or, with the state the
		// opening leaves put in as the camp loads (first quest done, the next one open), into the camp.
		internal static ProgramRun NewGame(bool openingDone = false)
		{
			var run = new ProgramRun();
			run.Call("Start.Program", "Launch", "dogs", World.Root, Path.Combine(Path.GetTempPath(), "dogs-clear-" + Guid.NewGuid().ToString("N")));
			((List<string>)run.T("UnityEngine.EngineHost").GetProperty("DataFolders").GetValue(null)).Insert(0, Path.Combine(World.Root, "tests", "Game.Tests", "Data", "QuestNoEnemies"));
			if (openingDone)
				run.OnFirstLoad("Camp", () =>
				{
					run.Call("Garvaren.Core.FlagManager", "SetFlag", "SF_QUEST_000", 3);
					run.Call("Garvaren.Core.FlagManager", "SetFlag", "SF_QUEST_010", 1);
				});
			run.Call("Start.Program", "Play", new[] { Enter, Enter, Enter }, 30);
			Assert.Equal(openingDone ? "Camp" : "dungeon", run.Scene);
			return run;
		}

		// The player walks the dog with the move stick (one push a frame) until it stands at the target.
		internal static void WalkTo(ProgramRun run, dynamic target)
		{
			var dog = (dynamic)run.Call("Dogs.Core.GameManager", "GetPlayerGameObject", 0);
			for (int i = 0; i < 6000; i++)
			{
				var d = target.transform.position - dog.transform.position;
				if (Math.Abs(d.x) < 0.3 && Math.Abs(d.z) < 0.3) return;
				run.Call("UnityEngine.EngineHost", "QueueButtons", (IEnumerable<string>)new[] { Math.Abs(d.x) >= 0.3 ? (d.x > 0 ? "+Move Horizontal" : "-Move Horizontal") : (d.z > 0 ? "+Move Vertical" : "-Move Vertical") });
				run.Run(1);
			}
			Assert.Fail("the dog did not reach " + target.name);
		}

		[Fact]
		public void TheFirstQuestGoesDownToItsLastFloorWhereTheOpeningEndsItBackAtTheCamp()
		{
			var run = NewGame();
			Assert.Equal(3, run.Flag("SF_QUEST_000"));	// set as the camp sends the new dog off
			int gold = run.Gold;

			// DG_000 has two floors: on the first, the goal tile's stairs lead on and its goal point is shut
			var stairs = run.Find("Dogs.Map.Stairs");
			Assert.True(run.Enabled(stairs));
			Assert.False(run.Enabled(run.Find("Dogs.Map.GoalPoint")));
			run.Press(Interact);	// out of reach from the start tile: nothing to act on
			Assert.False(run.Find("Garvaren.UI.MenuManager").IsDialogOpen());

			WalkTo(run, stairs);
			run.Press(Interact, Left, Enter);	// "Go down the stairs?" Yes
			run.Run(120);
			Assert.Equal(("dungeon", 1), (run.Scene, run.Floor));
			Assert.False(run.Enabled(run.Find("Dogs.Map.Stairs")));
			Assert.True(run.Enabled(run.Find("Dogs.Map.GoalPoint")));

			// the opening's last floor: the dog falls after OPENING_AUTO_DEAD_TIME, and the game over
			// screen fades in the logo and waits for a press to go back to the camp
			run.Run(600);
			Assert.True(((dynamic)run.Call("Dogs.Core.GameManager", "GetActivePc")).IsDead());
			Assert.Equal("dungeon", run.Scene);
			run.Press(Enter);
			run.Run(600);

			// the camp now stays: the quest counts as done and the next is open, with no quest reward
			Assert.Equal("Camp", run.Scene);
			Assert.False((bool)run.Call("DunGen.RuntimeDungeon", "IsDungeonStarted"));
			Assert.Equal((3, 1), (run.Flag("SF_QUEST_000"), run.Flag("SF_QUEST_010")));
			Assert.Equal(gold, run.Gold);

			// the opening's return script holds the camp menu: two pages of talk, then the camp's tutorial
			var menu = run.Find("Garvaren.UI.MenuManager");
			Assert.True(menu.IsPlayingReturnScript());
			See(run, "You wake up at the camp. The cave is behind you now.");
			run.Press(Enter);
			See(run, "From here you take quests, shop and rest.");
			run.Press(Enter);
			See(run, "Pick a quest on the quest board to set off.");
			run.Press(Enter);
			Assert.True(run.RunUntil(() => !menu.IsPlayingReturnScript(), 120));
			Assert.Equal(new[] { "DUNGEON", "SAVE", "OPTION" }, CampEntries(run));
			See(run, "Choose a quest and set off.");	// the script lifts the game over's black backdrop, and the menu shows
		}

		// The screen comes to show the text (a message types out its letters); a page takes presses
		// a few frames after it shows.
		static void See(ProgramRun run, string text)
		{
			Assert.True(run.RunUntil(() => Shown(run).Contains(text), 300), Shown(run));
			run.Run(10);
		}

		static string Shown(ProgramRun run) => string.Join("\n", ((Array)run.Call("UnityEngine.Object", "FindObjectsOfType", run.T("Garvaren.UI.MenuText")))
			.Cast<dynamic>().Where(t => t.gameObject.activeInHierarchy).Select(t => (string)t.text));

		static string[] CampEntries(ProgramRun run)
		{
			var root = (object)run.Find("Garvaren.UI.CampMenuRoot");
			var list = (System.Collections.IEnumerable)root.GetType().GetField("listCommand", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(root);
			return list.Cast<object>().Select(c => c.ToString()).ToArray();
		}

		[Fact]
		public void AnsweringNoAtTheStairsKeepsTheDogOnItsFloor()
		{
			var run = NewGame();
			WalkTo(run, run.Find("Dogs.Map.Stairs"));
			run.Press(Interact);
			Assert.True(run.Find("Garvaren.UI.MenuManager").IsDialogOpen());
			run.Press(Enter);	// the dialog opens on No
			run.Run(120);
			Assert.Equal(("dungeon", 0), (run.Scene, run.Floor));
			Assert.False(run.Find("Garvaren.UI.MenuManager").IsDialogOpen());
			Assert.False((bool)run.T("Dogs.Core.GameManager").GetProperty("IsUserControlLocked").GetValue(null));
		}

		// The clear terms' HUD opens with the dungeon, as its other HUDs do: its menu sequence goes
		// on to its update phase.
		[Fact]
		public void TheClearTermsHudOpensWithTheDungeonToItsUpdatePhase()
		{
			var run = NewGame();
			Assert.Equal("UPDATE", run.Find("Garvaren.UI.QuestAchievementHudController").GetNowSequenceType().ToString());
		}

		[Fact]
		public void TheNextQuestsGoalOpensTheResultWithItsRewardsAndTheGameGoesBackToTheCamp()
		{
			var run = NewGame(openingDone: true);
			run.Press(Enter, Enter, Left, Enter);	// Quest, QUEST_010 (the only one listed), "Set off?" Yes
			run.Run(600);
			Assert.Equal(("dungeon", "QUEST_010", 2), (run.Scene, (string)run.Call("Dogs.Map.DungeonManager", "GetLastPlayDungeonQuestID"), run.Flag("SF_QUEST_010")));
			run.Press(Enter);	// the clear-terms tutorial that opens on arrival
			int gold = run.Gold;

			// DG_010 has one floor: its goal point is open; after its tutorial, "Complete the quest?" Yes
			var goal = run.Find("Dogs.Map.GoalPoint");
			Assert.True(run.Enabled(goal));
			WalkTo(run, goal);
			run.Press(Interact, Enter, Left, Enter);
			run.Run(300);

			// the result: the quest is cleared and its reward gold is paid; the reward panel lists it
			Assert.Equal("Result", run.Scene);
			Assert.Equal((3, gold + 200), (run.Flag("SF_QUEST_010"), run.Gold));
			run.Press(Enter);
			var reward = (string)run.Find("Garvaren.UI.RewardPanel").transform.Find("_rewardText0").GetComponent(run.T("Garvaren.UI.MenuText")).text;
			Assert.StartsWith("200G\n", reward);
			Assert.Contains("Cloth Vest", reward);

			// the next press hands the reward item over and the camp comes back, and stays
			run.Press(Enter);
			run.Run(300);
			Assert.Equal("Camp", run.Scene);
			Assert.False((bool)run.Call("DunGen.RuntimeDungeon", "IsDungeonStarted"));
			Assert.True(run.Find("Garvaren.UI.InventoryManager").IsFindInventory("PR_BODY_01"));

			// the quest's first clear opens the storage, the dog house and the two shops: its return
			// script says so, its tutorial follows, and the camp lists them
			See(run, "The storage and the dog house are open now.");
			run.Press(Enter);
			See(run, "Keep items in the storage; dress your dogs in the dog house.");
			run.Press(Enter);
			Assert.Equal(new[] { "DUNGEON", "BREEDER", "SHOP", "CUSTOM", "STORAGE", "SAVE", "OPTION" }, CampEntries(run));

			// the quest board now lists the quest that waited for this clear; the DLC's stays hidden
			run.Press(Enter);
			Assert.Contains("QUEST_040", DogsQuestBoardTests.Listed(run));
			Assert.DoesNotContain("QUEST_050", DogsQuestBoardTests.Listed(run));
		}
	}
}
