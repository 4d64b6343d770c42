using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
	// Combat in QUEST_020, the quest after the second: its first floor (DG_020) holds two enemies
	// drawn from EC00001 (a shell thrower) and EC00002 (a poison spitter) at the room tile's
	// spawners, 20 ahead of the dog; each runs its EnemyAI template, sees the dog within 12 and
	// attacks it on its act interval. Kills give experience, and enough of it levels the dog up.
	[Collection("EngineHost")]
	public class DogsEnemyTests
	{
		const string Enter = "Decide KeyBoard", Left = "Cursor Left";

		// New Game through the start to the camp, with the state the first two quests leave put in as
		// the camp loads; the dog house puts QUEST_010's cannon on (or the dog keeps the pea shooter the
		// camp leaves it) and the dog sets off on QUEST_020 from the quest list.
		static (ProgramRun run, dynamic dog) ToQuest020(bool cannon)
		{
			var run = DogsItemTests.ToTheCamp("SF_CAMP_OPEN_DOGHOUSE");
			if (cannon) run.Find("Garvaren.UI.InventoryManager").SendToInventory((dynamic)Activator.CreateInstance(run.T("Dogs.Item.ItemEntity"), "WP_CANNON_01", null));	// QUEST_010's reward
			if (cannon) run.Press("Cursor Down", Enter, Enter, "Cursor Down", Enter, Enter, "Cancel KeyBoard", "Cancel KeyBoard", "Cursor Up");	// the dog house: the cannon on the centre mount
			run.Press(Enter);	// Quest; the cursor down to QUEST_020 in the list; "Set off?" Yes
			var menu = run.Find("Garvaren.UI.CampMenuQuest");
			var list = ((System.Collections.IList)run.T("Garvaren.UI.CampMenuQuest").GetField("_listParameterQuest", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu)).Cast<dynamic>().ToList();
			for (int i = list.FindIndex(q => (string)q.questID == "QUEST_020"); i > 0; i--) run.Press("Cursor Down");
			run.Press(Enter, Left, Enter);
			run.Run(600);
			run.Press(Enter);	// the clear-terms tutorial that opens on arrival
			Assert.Equal(("dungeon", "QUEST_020"), (run.Scene, (string)run.Call("Dogs.Map.DungeonManager", "GetLastPlayDungeonQuestID")));
			return (run, ((dynamic)run.Call("Dogs.Core.GameManager", "GetPlayerGameObject", 0)).GetComponent(run.T("Dogs.Character.DogBrain")));
		}

		static List<dynamic> Enemies(ProgramRun run) =>
			((Array)run.Call("UnityEngine.Object", "FindObjectsOfType", run.T("Dogs.Character.EnemyBrain"))).Cast<dynamic>().ToList();

		// Runs a second at a time, closing the tutorial that the first hit opens.
		static bool RunUntil(ProgramRun run, Func<bool> cond, int seconds)
		{
			for (int i = 0; i < seconds; i++)
			{
				if (cond()) return true;
				run.Run(60);
				if ((bool)run.Find("Garvaren.UI.MenuManager").IsActiveTutorialWindow()) run.Press(Enter);
			}
			return cond();
		}

		// The player pushes the stick ahead until the dog stands level with the target, closing the
		// tutorial that the first hit opens.
		static void WalkAheadTo(ProgramRun run, dynamic dog, dynamic target)
		{
			var menus = run.Find("Garvaren.UI.MenuManager");
			for (int i = 0; i < 6000 && Math.Abs((float)(target.transform.position - dog.transform.position).z) >= 0.3; i++)
			{
				run.Call("UnityEngine.EngineHost", "QueueButtons", (IEnumerable<string>)new[] { (bool)menus.IsActiveTutorialWindow() ? Enter : "+Move Vertical" });
				run.Run(1);
			}
		}

		[Fact]
		public void EnemiesWearTheDogDownToGameOverAndItsChoiceGoesBackToTheCamp()
		{
			var (run, dog) = ToQuest020(cannon: false);
			Assert.Equal(2, Enemies(run).Count);
			Assert.All(Enemies(run), e => Assert.Contains((string)e.GetEntity().CharacterId, new[] { "EC00001", "EC00002" }));

			// the dog walks up to 10 from them, into their sight, and stands there
			for (int i = 0; i < 3000 && (float)dog.transform.position.z < 10f; i++)
			{
				run.Call("UnityEngine.EngineHost", "QueueButtons", (IEnumerable<string>)new[] { "+Move Vertical" });
				run.Run(1);
			}
			int hp = (int)dog.GetEntity().Hp;
			Assert.True(RunUntil(run, () => (int)dog.GetEntity().Hp < hp, 5));
			Assert.All(Enemies(run), e => Assert.StartsWith("Battle", (string)e.GetComponent(run.T("UnityEngine.Object").Assembly.GetType("PlayMakerFSM")).ActiveStateName));

			// their attacks bring it to 0: the game over screen offers the way back to the camp
			Assert.True(RunUntil(run, () => (bool)dog.GetEntity().IsDead(), 60));
			Assert.True(RunUntil(run, () => run.Find("Garvaren.UI.GameOverMenu") != null, 5));
			var guide = run.T("Garvaren.UI.GameOverMenu").GetField("_buttonGuideText", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run.Find("Garvaren.UI.GameOverMenu"));
			Assert.Equal("Back to the camp", (string)guide.text);
			run.Run(120);
			run.Press(Enter);
			run.Run(300);
			Assert.Equal("Camp", run.Scene);
			Assert.False((bool)run.Call("DunGen.RuntimeDungeon", "IsDungeonStarted"));
		}

		[Fact]
		public void KillsGiveTheEnemysExperienceAndEnoughOfItLevelsTheDogUp()
		{
			var (run, dog) = ToQuest020(cannon: true);
			var entity = dog.GetEntity();
			Assert.Equal((0, 1), ((int)entity.Exp, (int)entity.Level));
			var exp = Enemies(run).Sum(e => (int)((dynamic)run.Call("Dogs.Core.MasterManager", "get_Enemies")).Find((string)e.GetEntity().CharacterId).Exp);

			// the cannon's shells kill both from the start tile; each kill adds its enemy's experience,
			// and 100 reaches level 2 (MmLevel): the level-up HUD shows and the dog's HP is full again
			var tutorial = run.Find("Garvaren.UI.MenuManager");
			Assert.True(run.RunUntil(() =>
			{
				run.Call("UnityEngine.EngineHost", "QueueButtons", (IEnumerable<string>)new[] { (bool)tutorial.IsActiveTutorialWindow() ? Enter : "Fire Right KeyBoard" });
				return (int)entity.Level == 2;
			}, 3600));
			Assert.Equal((int)entity.GetMaxHp(), (int)entity.Hp);
			run.Run(2);
			Assert.True((bool)run.T("Garvaren.UI.LevelUpHudController").GetField("_levelUpImage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run.Find("Garvaren.UI.LevelUpHudController")).activeSelf);
			Assert.True(run.RunUntil(() => Enemies(run).Count == 0, 120));
			Assert.Equal(exp, (int)entity.Exp);
		}

		[Fact]
		public void TheBossFloorShowsTheBossesHpBarAndItsKillIsTheWantedKillWhosePrizeTheResultPays()
		{
			var (run, dog) = ToQuest020(cannon: true);
			Assert.Equal(new[] { false }, ((List<bool>)run.Call("Dogs.Map.DungeonManager", "GetChallengeQuestClear")).ToArray());

			// the dog walks past the first floor's enemies to the goal tile's stairs and goes down
			var stairs = run.Find("Dogs.Map.Stairs");
			WalkAheadTo(run, dog, stairs);
			run.Press("Interact KeyBoard", Left, Enter);
			run.Run(120);
			Assert.Equal(1, run.Floor);
			dog = ((dynamic)run.Call("Dogs.Core.GameManager", "GetPlayerGameObject", 0)).GetComponent(run.T("Dogs.Character.DogBrain"));

			// the floor's one enemy is its boss, EC00010 at the boss spawner, and the wanted target;
			// locked on, its HP bar is the boss bar with its name
			dynamic boss = Assert.Single(Enemies(run));
			Assert.Equal(("EC00010", true, true), ((string)boss.GetEntity().CharacterId, (bool)boss.IsBoss(), (bool)boss.IsWanted()));
			Assert.True(run.RunUntil(() => dog.GetTarget() == boss, 60));
			run.Run(2);
			var bar = run.Find("Garvaren.UI.BossEnemyHpHud");
			Assert.True((bool)bar.gameObject.activeInHierarchy);
			Assert.Equal("Cave King", (string)run.T("Garvaren.UI.BossEnemyHpHud").GetField("_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bar).text);

			// the cannon brings it down: the kill counts as the quest's wanted kill
			var tutorial = run.Find("Garvaren.UI.MenuManager");
			Assert.True(run.RunUntil(() =>
			{
				run.Call("UnityEngine.EngineHost", "QueueButtons", (IEnumerable<string>)new[] { (bool)tutorial.IsActiveTutorialWindow() ? Enter : "Fire Right KeyBoard" });
				return Enemies(run).Count == 0;
			}, 3600));
			Assert.True((bool)run.Call("Dogs.Map.DungeonManager", "IsKilledBoss"));
			Assert.Equal(new[] { true }, ((List<bool>)run.Call("Dogs.Map.DungeonManager", "GetChallengeQuestClear")).ToArray());

			// at the goal point, the quest's result shows the wanted poster and pays its prize
			var goal = run.Find("Dogs.Map.GoalPoint");
			WalkAheadTo(run, dog, goal);
			run.Press("Interact KeyBoard", Left, Enter);	// "Complete the quest?" Yes
			run.Run(300);
			Assert.Equal("Result", run.Scene);
			int gold = run.Gold;
			run.Press(Enter);
			run.Run(60);
			var poster = run.Find("Garvaren.UI.WantedReward");
			Assert.Equal("Cave King", (string)run.T("Garvaren.UI.WantedReward").GetField("_text_name", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(poster).text);
			run.Press(Enter);
			run.Run(60);
			Assert.Equal(gold + 500, run.Gold);	// MmWanted's prize for EC00010
		}
	}
}
