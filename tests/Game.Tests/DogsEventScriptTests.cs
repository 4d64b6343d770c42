using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// The Dogs game's last trial quests and the event scripts they play, through the program's start:
	// QUEST_110's goal ends the trial (ThankYouForPlaying, then the title); QUEST_100's map-in talk ends
	// in a choice that decides what the floor holds, and its trap wire's contact script spawns what it
	// names; the ending's staff roll, behind the trial check, only by the test's own call.
	[Collection("EngineHost")]
	public class DogsEventScriptTests
	{
		const string Enter = "Decide KeyBoard";

		// New Game through the start, with the earlier quests' state put in as the camp first loads:
		// the opening and the cave done and the given quest open; the board is opened on that quest.
		static (ProgramRun, List<string>) AtQuestBoard(string quest, string name)
		{
			var run = new ProgramRun(Path.Combine(Path.GetTempPath(), "dogs-event-" + Guid.NewGuid().ToString("N")));
			var scenes = new List<string>();
			run.OnSceneLoaded(scene =>
			{
				scenes.Add(scene);
				if (scene != "Camp" || run.Flag("SF_QUEST_000") != 0) return;
				run.Call("Garvaren.Core.FlagManager", "SetFlag", "SF_QUEST_000", 3);
				run.Call("Garvaren.Core.FlagManager", "SetFlag", "SF_QUEST_010", 3);
				run.Call("Garvaren.Core.FlagManager", "SetFlag", "SF_" + quest, 1);
			});
			run.Play(Enter, Enter, Enter, "-@5", Enter);
			for (int i = 0; i < 5 && !run.Screen.Contains("_questName: " + name); i++) run.Act("Cursor Down");
			Assert.Contains("_questName: " + name, run.Screen);
			return (run, scenes);
		}

		static int Count(ProgramRun run, string type) => ((Array)run.Call("UnityEngine.Object", "FindObjectsOfType", run.T(type))).Length;

		[Fact]
		public void TheTrialsLastQuestsGoalThanksThePlayerAndGoesBackToTheTitle()
		{
			var (run, scenes) = AtQuestBoard("QUEST_110", "The Last Cave");
			run.Act(Enter, "Cursor Left", Enter, "-@4", "+Move Vertical@8", "Interact KeyBoard", "Cursor Left", Enter, "-@5");
			Assert.Equal("ThankYouForPlaying", run.Scene);	// not the result: SAMPLE_PLAY_MODE is 1
			Assert.Contains("ThanksText: Thank you for playing! The full game goes on from here.", run.Screen);
			Assert.Equal(1, (int)run.Call("Dogs.Core.Const", "GetInt", "SAMPLE_PLAY_MODE"));
			run.Act(Enter, "-@4");
			Assert.Equal(new[] { "dungeon", "ThankYouForPlaying", "Title" }, scenes.SkipWhile(s => s != "dungeon"));
		}

		// Decide calls out (an enemy comes), Cancel keeps quiet (a chest is there); walking on, the
		// trap wire's script springs its trap and leaves a dog's remains.
		[Theory]
		[InlineData(Enter, "Something answers from the dark!", 1, 0)]
		[InlineData("Cancel KeyBoard", "Keeping quiet, you spot an old chest by the wall.", 0, 1)]
		public void TheTunnelsMapInScriptAsksAndTheAnswerDecidesWhatFollows(string answer, string reply, int enemies, int chests)
		{
			var (run, _) = AtQuestBoard("QUEST_100", "The Windy Tunnel");
			run.Act(Enter, "Cursor Left", Enter, "-@4", Enter, "-@3");
			Assert.Contains("_textMessage: Call out into the dark? [Decide] Call out  [Cancel] Keep quiet", run.Screen);
			Assert.True((bool)run.T("Dogs.Core.GameManager").GetProperty("IsUserControlLocked").GetValue(null));
			run.Act(Enter, answer, "-@2");
			Assert.Contains("_textMessage: " + reply, run.Screen);
			run.Act(Enter, "-@2");
			Assert.Equal((enemies, chests), (Count(run, "Dogs.Character.EnemyBrain"), run.Call("UnityEngine.GameObject", "Find", "TreasureBoxA(Clone)") == null ? 0 : 1));
			if (chests == 0) return;

			run.Act("+Move Vertical@4", "-@2");
			Assert.Contains("_textMessage: A wire snaps under your paw! Old bones lie by the trap.", run.Screen);
			Assert.Equal("TRAP_100", (string)run.Find("Dogs.Character.EnemyBrain").GetEntity().CharacterId);
			Assert.NotNull(run.Call("UnityEngine.GameObject", "Find", "DropItemDogBodyDoberman(Clone)"));
		}

		[Fact]
		public void TheEndingRollsTheStaffAndItsScriptGoesBackToTheTitle()
		{
			var (run, scenes) = AtQuestBoard("QUEST_110", "The Last Cave");
			// the full game's last return script, called by the test itself: the trial never plays it
			run.Call("Garvaren.ScriptEngine.EventScriptEngine", "Call", "qs_110__return_script", null);
			run.Act("-@8");
			Assert.Equal("Ending", run.Scene);
			Assert.Contains("StaffText: Staff: the dogs, their camp and all who played.", run.Screen);
			Assert.Contains("_textMessage: And so the dog found its way home.", run.Screen);
			run.Act(Enter, "-@2");
			Assert.Contains("_textMessage: Thank you for playing to the end.", run.Screen);
			run.Act(Enter, "-@4");
			Assert.Equal(new[] { "Camp", "Ending", "Title" }, scenes.Skip(scenes.Count - 3));
		}
	}
}
