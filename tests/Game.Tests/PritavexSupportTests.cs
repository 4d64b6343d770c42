using System;
using System.IO;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.DebugMenu;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Map;
using Pritavex.Master;
using Pritavex.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The supporting code of src/Pritavex as the game uses it: Singleton<T>'s Instance for the
	// managers the scenes put in, TimeUtils through the debug time menu, ConditionFlag through a
	// spawner's flags, the IBattleCalculateSource that decides BattleCalculator's branch, and an
	// IdentifiedObject's id that a newer object took.
	[Collection("EngineHost")]
	public class PritavexSupportTests
	{
		/// <summary>A fresh engine reading only tests/Game.Tests/Data/PritavexSupport: the few master rows and views these paths need.</summary>
		static void Fresh()
		{
			EngineHost.Reset();
			EngineHost.DataFolders.Clear();
			EngineHost.DataFolders.Add(Path.Combine(World.Root, "tests", "Game.Tests", "Data", "PritavexSupport"));
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "pritavex-support-" + Guid.NewGuid().ToString("N"));
		}

		static GameObject Put(string view) => UnityEngine.Object.Instantiate(Resources.Load<GameObject>(view));

		/// <summary>The GameManager scene's managers put in, a frame run, then a new game begun.</summary>
		static GameManager NewGame()
		{
			Fresh();
			Put("Managers");
			EngineHost.Step();
			Singleton<GameManager>.Instance.InitializeAsNewGame();
			return Singleton<GameManager>.Instance;
		}

		[Fact]
		public void SystemScriptsWaitForTheMasterManagerThatTheGameManagerSceneBrings()
		{
			Fresh();
			var scripts = Put("SystemScripts");
			EngineHost.Run(5);
			Assert.Null(Singleton<MasterManager>.Instance);
			Assert.All(scripts.GetComponentsInChildren<PlayMakerFSM>(), f => Assert.True(f.enabled));

			new GameObject("MasterManager").AddComponent<MasterManager>();
			EngineHost.Run(2);
			Assert.True(Singleton<MasterManager>.Instance.IsCompleted);
			Assert.All(scripts.GetComponentsInChildren<PlayMakerFSM>(), f => Assert.False(f.enabled));
		}

		[Fact]
		public void LoadingPanelThatHidesItselfIsStillTheOneAMapJumpShows()
		{
			NewGame();
			var panel = Put("LoadingPanel");
			EngineHost.Step();
			Assert.False(panel.activeSelf);

			Singleton<LoadingPanel>.Instance.Show(); // as MapJumpManager.LoadScenes does
			Assert.True(panel.activeSelf);
			Assert.Single(new[] { "Day", "Night" }, n => panel.transform.Find(n).gameObject.activeSelf);
		}

		[Fact]
		public void LoadingPanelShowsTheDayImageByDayAndTheNightImageAtNight()
		{
			NewGame();
			var panel = Put("LoadingPanel");
			EngineHost.Step();
			Singleton<LoadingPanel>.Instance.Show(); // 08:00
			Assert.True(panel.transform.Find("Day").gameObject.activeSelf);

			Put("DebugTimeMenu").GetComponent<DebugTimeMenu>().OnDecide_0hours();
			Singleton<LoadingPanel>.Instance.Show();
			Assert.True(panel.transform.Find("Night").gameObject.activeSelf);
		}

		[Fact]
		public void MenuCursorThatDoesNotRegisterIsFoundForTheDebugMenu()
		{
			Fresh();
			Put("MenuCursor");
			var menu = Put("DebugTimeMenu");
			EngineHost.Step();

			menu.GetComponent<DebugTimeMenu>().Open();
			Assert.True(menu.transform.Find("Panel").gameObject.activeSelf);
			Assert.Same(menu.transform.Find("Panel/Zero").GetComponent<MenuCursorTarget>(), MenuCursor.Instance.Current);
		}

		[Fact]
		public void DebugTimeMenuMovesTheClockForwardToTheNextGivenHour()
		{
			var gm = NewGame();
			var menu = Put("DebugTimeMenu").GetComponent<DebugTimeMenu>();
			Assert.Equal(8 * 3600.0, gm.CurrentTime); // a new game starts at 08:00 of day 0

			menu.OnDecide_18hours(); // later the same day
			Assert.Equal(18 * 3600.0, gm.CurrentTime);
			menu.OnDecide_6hours(); // already past: the next day's
			Assert.Equal(86400 + 6 * 3600.0, gm.CurrentTime);
			menu.OnDecide_6hours(); // it is that time now: the clock stays
			Assert.Equal(86400 + 6 * 3600.0, gm.CurrentTime);
		}

		[Fact]
		public void SpawnerFlagsNeedEveryFlagForAndAnyOneForOr()
		{
			var gm = NewGame();
			var and = Put("SpawnerAnd").GetComponent<MonsterSpawner>();
			var or = Put("SpawnerOr").GetComponent<MonsterSpawner>();
			Assert.True(Put("SpawnerFree").GetComponent<MonsterSpawner>().CheckFlag()); // no conditions: always, even for OR
			Assert.False(and.CheckFlag());
			Assert.False(or.CheckFlag());

			gm.SetFlag("F_QUEST", 2);
			Assert.False(and.CheckFlag());
			Assert.True(or.CheckFlag());

			gm.SetFlag("F_GATE", 1);
			Assert.True(and.CheckFlag());
			gm.SetFlag("F_QUEST", 3);
			Assert.False(and.CheckFlag());
			Assert.True(or.CheckFlag());
		}

		/// <summary>A new game's first member put in the field through AssetUtils, with a kick skill and a medkit in the master data.</summary>
		static BattleBrainBase Fighter()
		{
			var gm = NewGame();
			HumanBrain brain = null;
			AssetUtils.InstantiateHumanCharacterAsset(gm.GetAllPartyMembers()[0], b => brain = b);
			Assert.True(EngineHost.RunUntil(() => brain != null, 60));
			EngineHost.Step(); // its Start
			return brain.GetBattleBrain();
		}

		[Fact]
		public void ItemTheAttackerPreparedIsTheSourceWhenNoneIsPassed()
		{
			var self = Fighter();
			var medkit = ItemHumanOtherEntity.Create("HOID_MEDKIT");
			self.PrepareCalculate(medkit); // as HumanBrain.Item does before its effect hits

			var statement = BattleCalculator.Calculate(self, self, new SelectionInfo());
			Assert.Same(medkit, statement.sorce);
			Assert.Equal(ProcessType.KAIFUKU, statement.itemProcessType);
			Assert.Equal(-40, statement.damage);
			Assert.False(statement.isMiss);
		}

		[Fact]
		public void SkillPassedToCalculateOverridesThePreparedItem()
		{
			var self = Fighter();
			self.PrepareCalculate(ItemHumanOtherEntity.Create("HOID_MEDKIT"));
			var kick = new SkillEntity("AMOROUSNESS_KICK");

			// as HumanBrain.Skill_MASCULINITY_FIST (AMOROUSNESS_KICK too) hurts the user after its attack: 25% of max HP
			var statement = BattleCalculator.Calculate(self, self, new SelectionInfo(), kick, null, true);
			Assert.Same(kick, statement.sorce);
			Assert.Equal(ProcessType.NONE, statement.itemProcessType);
			Assert.Equal(120, self.HpMax);
			Assert.Equal(30, statement.damage);
			Assert.False(statement.isNonDamage);
		}

		[Fact]
		public void DestroyingAnObjectWhoseIdANewerOneTookLeavesTheNewerRegistered()
		{
			Fresh();
			var older = new GameObject("Rat").AddComponent<IdentifiedObject>();
			older.Register("EVENT_RAT");
			var newer = new GameObject("Rat").AddComponent<IdentifiedObject>();
			newer.Register("EVENT_RAT");
			UnityEngine.Object.Destroy(older.gameObject);
			EngineHost.Step();
			Assert.Same(newer.gameObject, IdentifiedObjectManager.Get("EVENT_RAT"));
		}
	}
}
