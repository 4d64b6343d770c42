using System;
using System.IO;
using System.Linq;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Map;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The Pritavex field from the start: the guard's talk and its choice, the treasure box, the
	// barricade, the day's light, the road to the iron base and back, its door and terminal, a travel
	// point chosen on the menu's map, the detector's events as the player nears and leaves the guard; then the rules of the map-in script (a greeting on the first visit only) and of a
	// map-out script that refuses.
	[Collection("EngineHost")]
	public class PritavexFieldTests
	{
		/// <summary>New Game through the start (test data folders first, when given) up to the first map.</summary>
		static void OnTheField(string testData = null)
		{
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-field-" + Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess();
			if (testData != null) EngineHost.DataFolders.Insert(0, Path.Combine(World.Root, "tests", "Game.Tests", "Data", testData));
			Start.Program.Play(new[] { "Decide", "Decide" });
		}

		// Each button in turn (a held one until it is released), then half a second, as the start plays them.
		internal static void Press(params string[] buttons)
		{
			foreach (var b in buttons) Start.Program.Act(b);
		}

		internal static string Screen => string.Join(" / ", EngineHost.ScreenText());
		static Transform Player => GameManager.Instance.GetPlayerTransform();

		// A walk (a held direction) that ends in another map, once its map-in has begun.
		static void WalkTo(string scene, string walk)
		{
			Press(walk);
			Assert.True(EngineHost.RunUntil(() => MapJumpManager.Instance.CurrentSceneName == scene && FieldController.IsInitialized, 60 * 30));
			EngineHost.Run(60 * 4);
		}

		[Fact]
		public void TheGuardGreetsAsksAndAnswersTheChoice()
		{
			OnTheField();
			// the guard stands a second's walk ahead
			Press("-@3", "+Move Vertical@1", "Interact");
			EngineHost.Run(120);
			Assert.Contains("Name: Bram", Screen);
			Assert.Contains("Text: Welcome to the Outpost, hunter.", Screen);
			Assert.True(GameManager.Instance.IsUserControlLocked);

			Press("Decide");
			EngineHost.Run(120);
			Press("Decide");
			Assert.Contains("Text: Are you heading to the Iron Base? / Text: Yes / Text: No", Screen);

			Press("Cursor Down", "Decide");
			EngineHost.Run(90);
			Assert.Contains("Text: Take care out there.", Screen);
			Press("Decide");
			Assert.False(GameManager.Instance.IsUserControlLocked);
			// the closed window leaves the screen
			Assert.DoesNotContain("Bram", Screen);
			Assert.DoesNotContain("Take care", Screen);
			var guard = UnityEngine.Object.FindObjectsOfType<HumanBrain>().Single(b => b.name.StartsWith("NPC001"));
			Assert.Equal("Ready", guard.GetComponent<PlayMakerFSM>().ActiveStateName);
		}

		[Fact]
		public void TheTreasureBoxGivesItsGoldAndItemsOnce()
		{
			OnTheField();
			// the box stands a second's walk to the right
			Press("-@3", "+Move Horizontal@1", "Interact");
			Assert.Equal(150, GameManager.Instance.Gold);
			Assert.True(GameManager.Instance.HasItem("HOID_HEAL_010"));
			Assert.Contains("Gold: 150", Screen);
			Assert.True(GameManager.Instance.GetMapObj("MO_OP_0010") > 0);

			Press("-", "Interact");
			Assert.Equal(150, GameManager.Instance.Gold);
		}

		[Fact]
		public void ThePlayersHandgunBreaksTheBarricadeAndItsScriptPlays()
		{
			OnTheField();
			// the rat's battle puts the handgun in the player's hand: walk up to it, attack, and Auto repeats until it falls
			Press("-@2", "+Move Vertical@12", "-@4", "Decide", "-@2", "Decide", "-@2", "Decide", "-@1.5", "OpenMainMenu");
			Assert.True(EngineHost.RunUntil(() => !Pritavex.Battle.BattleManager.IsInWar, 60 * 120));
			// the barricade stands a second's walk left of the battle's spot: the handgun in hand meets it
			Press("-@2", "Camera Recenter", "-@2", "-Move Horizontal@1", "-@1");
			Assert.Contains("Text: The barricade breaks apart.", Screen);
			Press("Decide");
			Assert.Equal(1, GameManager.Instance.GetIntegerFlag("F_OP_BARRICADE_BROKEN"));
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		static void SetHour(float timeOfDay)
		{
			var gm = GameManager.Instance;
			gm.ProgressCurrentTime((int)((timeOfDay - gm.CurrentTimeOfDay + 1f) % 1f * gm.SecondsInFullDay));
			EngineHost.Run(1);
		}

		[Fact]
		public void TheSunFollowsTheHour()
		{
			OnTheField();
			var sun = UnityEngine.Object.FindObjectOfType<Pritavex.Map.DayNightController>().GetComponent<Light>();
			Assert.Equal(1f, sun.intensity);
			SetHour(0.8f);
			Assert.Equal(0f, sun.intensity);
			// dawn fades in between 0.23 and 0.25 of the day
			SetHour(0.24f);
			Assert.Equal(0.5f, sun.intensity, 1);
		}

		// By buttons: the debug menu's Time page at 0:00 makes it night, and the player's flashlight (HumanSpotlight) comes on
		// once at its locator and stays one light while the player walks on.
		[Fact]
		public void AtNightThePlayersFlashlightComesOnOnce()
		{
			OnTheField();
			Press("-@3", "OnDebug&DebugMenu", "Decide", "Decide", "OnDebug&DebugMenu", "+Move Vertical@1");
			Assert.True(GameManager.Instance.IsNightTime);
			var light = Assert.Single(UnityEngine.Object.FindObjectsOfType<HumanSpotlight>(), l => l.transform.parent.parent == Player);
			Assert.Equal("__LIGHT", light.transform.parent.name);
		}

		[Fact]
		public void TheRoadLeadsToTheIronBaseAndBack()
		{
			OnTheField();
			// the road behind the start
			WalkTo("IB", "-Move Vertical@5.5");
			var point = GameObject.Find("IB_0010/Human0").transform.position;
			Assert.Equal(point.x, Player.position.x, 3);
			Assert.Equal(point.z, Player.position.z, 3);
			// the map-in script greets on the first visit, and the base's travel point is recorded
			Assert.Contains("Text: The Iron Base. The way back to the Outpost is behind you.", Screen);
			Assert.True(GameManager.Instance.IsUserControlLocked);
			Press("Decide", "Decide", "-@2"); // the greeting, then the main quest's pop-up
			Assert.False(GameManager.Instance.IsUserControlLocked);
			Assert.Equal(1, GameManager.Instance.GetIntegerFlag("F_IB_T010"));

			WalkTo("OP", "-Move Vertical@2");
			point = GameObject.Find("OP_0020/Human0").transform.position;
			Assert.Equal(point.z, Player.position.z, 3);
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		[Fact]
		public void TheIronBasesFirstVisitShowsWheelsProgressPopUpWhichSetsItsBits()
		{
			OnTheField();
			WalkTo("IB", "-Move Vertical@5.5");
			Press("Decide", "Decide");
			// the first checkpoint ticked (its clear bit) and the garage added (its release bit) as the pop-up shows them
			Assert.Contains("Title: Wheels / Situation: The quest moves on. / Text_Contents01: To the Iron Base / Text_Contents01: The garage", Screen);
			Assert.True(QuestFlagManager.Instance.GetQuestClearFlag("QUEST_MAIN_010", 1));
			Assert.True(QuestFlagManager.Instance.GetQuestReleaseFlag("QUEST_MAIN_010", 2));
			Assert.False(QuestFlagManager.Instance.GetQuestClearFlag("QUEST_MAIN_010", 2));
			// the map-in script waits until it has gone
			Assert.True(GameManager.Instance.IsUserControlLocked);
			Press("-@2");
			Assert.DoesNotContain("Title: Wheels", Screen);
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		[Fact]
		public void TheIronBasesDoorOpensAsThePlayerWalksIntoIt()
		{
			OnTheField();
			WalkTo("IB", "-Move Vertical@5.5");
			Press("Decide", "Decide", "-@2"); // the greeting, then the main quest's pop-up
			// the door stands back and left of the base's point
			Press("-Move Horizontal@0.75", "-Move Vertical@0.75");
			EngineHost.Run(60);
			Assert.Contains("Text: The door creaks open.", Screen);
			// the closed door's leaf (z -2.6) stops the walk a radius before it
			var door = GameObject.Find("Door_IB_0010");
			Assert.Equal(-2.1f, Player.position.z, 2);
			// its script's result opens it: the leaf goes, and the way is free
			Press("Decide");
			Assert.False(door.transform.Find("Leaf").gameObject.activeSelf);
			Assert.False(door.GetComponent<Collider>().enabled);
			Assert.False(GameManager.Instance.IsUserControlLocked);
			Press("-Move Vertical@0.5");
			Assert.True(Player.position.z < -3.5f);
		}

		[Fact]
		public void TheDetectorTellsOfTheGuardAsThePlayerNearsHimAndOfHisLossAsThePlayerLeaves()
		{
			OnTheField();
			Press("-@3");
			var detector = Player.GetComponentInChildren<Pritavex.Interact.ActionDetector>();
			var heard = new System.Collections.Generic.List<string>();
			foreach (var e in new[] { "_onDetectEvent", "_onLostEvent" })
				((Pritavex.Interact.ActionDetector.ActionTargetEvent)typeof(Pritavex.Interact.ActionDetector).GetField(e, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(detector)).AddListener(t => heard.Add(e + " " + t.name));
			// the guard stands a second's walk ahead
			Press("+Move Vertical@1");
			Assert.StartsWith("_onDetectEvent NPC001", Assert.Single(heard));
			Press("-Move Vertical@1");
			Assert.Equal(2, heard.Count);
			Assert.StartsWith("_onLostEvent NPC001", heard[1]);
		}

		[Fact]
		public void TheIronBasesTerminalOffersItsChoiceByButtonsAndShowsItsOrders()
		{
			OnTheField();
			WalkTo("IB", "-Move Vertical@5.5");
			Press("Decide", "Decide", "-@2"); // the greeting, then the main quest's pop-up
			// the terminal stands back and right: its buttons' choice, Decide reads the orders (the system script)
			Press("+Move Horizontal@0.75", "-Move Vertical@0.75", "Interact");
			Assert.Contains("Read: Decide: Read the orders / Leave: Cancel: Step away", Screen);
			Press("Decide");
			EngineHost.Run(120);
			Assert.DoesNotContain("Read the orders", Screen);
			Assert.Contains("Text: Iron Base terminal. No new orders.", Screen);
			Assert.True(GameManager.Instance.IsUserControlLocked);
			Press("Decide");
			Assert.DoesNotContain("No new orders", Screen);
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		[Fact]
		public void ATravelPointReachedIsChosenOnTheMenusMap()
		{
			OnTheField();
			GameManager.Instance.SetFlag("F_IB_T010", 1);
			// the map's travel list (the iron base first), its row, yes on the dialog
			Press("OpenMainMenu", "MainTab Next", "Decide", "Decide");
			Assert.Contains("Iron Base", Screen);
			Press("Cursor Left", "Decide");
			Assert.True(EngineHost.RunUntil(() => MapJumpManager.Instance.CurrentSceneName == "IB" && FieldController.IsInitialized, 60 * 30));
			EngineHost.Run(60 * 4);
			Assert.Equal(GameObject.Find("IB_0010/Human0").transform.position.z, Player.position.z, 3);
			Press("Decide", "Decide", "-@2"); // the greeting, then the main quest's pop-up
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		[Fact]
		public void TheGreetingPlaysOnlyOnTheFirstVisit()
		{
			OnTheField();
			GameManager.Instance.SetFlag("F_IB_VISITED", 1);
			WalkTo("IB", "-Move Vertical@5.5");
			Assert.DoesNotContain("The Iron Base.", Screen);
			Assert.False(GameManager.Instance.IsUserControlLocked);
		}

		[Fact]
		public void AMapOutScriptThatRefusesKeepsThePartyOnTheMap()
		{
			OnTheField("FieldMapOut");
			MapJumpManager.Instance.Jump("IB", "IB_0010");
			EngineHost.Run(60 * 3);
			Assert.Equal("OP", MapJumpManager.Instance.CurrentSceneName);
			Assert.Equal("OP_map", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
			Assert.False(GameManager.Instance.IsUserControlLocked);
			Assert.False(TimeManager.InGameTime.IsStopped);
			Assert.False(Pritavex.Interact.ContactableBase.IsDisableAll);
		}
	}
}
