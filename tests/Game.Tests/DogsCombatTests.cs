using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
	// Combat on the first quest's first floor: the new dog's cannon and machine gun hang on its
	// mounts, the floor's enemy stands at the room tile's spawner, and the fire button sends a cannon
	// shell at the auto-targeted enemy; where it lands it bursts, the enemy's HP falls by the damage
	// the game works out from the side it was struck on, and at 0 the enemy dies.
	[Collection("EngineHost")]
	public class DogsCombatTests
	{
		const string Enter = "Decide KeyBoard", FireCannon = "Fire Right KeyBoard", Back = "Cancel KeyBoard", Down = "Cursor Down", Up = "Cursor Up", Left = "Cursor Left";

		// New Game through the start, into the first floor with the dog at the start tile (z 0, facing +z).
		static (ProgramRun run, dynamic dog, dynamic enemy, dynamic cannon) NewGame()
		{
			var run = new ProgramRun();
			run.Call("Start.Program", "Launch", "dogs", World.Root, Path.Combine(Path.GetTempPath(), "dogs-combat-" + Guid.NewGuid().ToString("N")));
			// New Game seeds the draws from the clock: one seed from the dungeon's load on
			run.OnFirstLoad("dungeon", () => run.Call("UnityEngine.Random", "InitState", 1));
			run.Call("Start.Program", "Play", new[] { Enter, Enter, Enter }, 30);
			var dog = ((dynamic)run.Call("Dogs.Core.GameManager", "GetPlayerGameObject", 0)).GetComponent(run.T("Dogs.Character.DogBrain"));
			var cannon = dog.GetEntity().GetEquipment((dynamic)Enum.ToObject(run.T("Dogs.Character.CharacterEntity+EquipSlot"), 0), true);
			return (run, dog, run.Find("Dogs.Character.EnemyBrain"), cannon);
		}

		// Presses fire once the cannon is loaded and ready, does what the test asks while the new shell
		// flies, and runs until the shell has burst or stopped.
		static dynamic Fire(ProgramRun run, dynamic cannon, Action inFlight = null)
		{
			Assert.True(run.RunUntil(() => cannon.CanAction() && !cannon.IsBulletEmpty(), 300));
			var before = Shells(run);
			run.Call("UnityEngine.EngineHost", "QueueButtons", (IEnumerable<string>)new[] { FireCannon });
			run.Call("UnityEngine.EngineHost", "Step");
			Assert.True(cannon.IsBulletEmpty()); // its one round went out
			dynamic shell = Assert.Single(Shells(run).Except(before));
			inFlight?.Invoke();
			var halted = run.T("Dogs.Fx.Bullet").GetField("m_disabled", BindingFlags.NonPublic | BindingFlags.Instance);
			Assert.True(run.RunUntil(() => (bool)halted.GetValue(shell), 300));
			return shell;
		}

		static List<object> Shells(ProgramRun run) =>
			((Array)run.Call("UnityEngine.Object", "FindObjectsOfType", run.T("Dogs.Fx.FX_ParabolaBulletBehaviour"))).Cast<object>().ToList();

		[Fact]
		public void TheDogsCannonKillsTheFirstFloorsEnemy()
		{
			var (run, dog, enemy, cannon) = NewGame();

			// the new game's cannon and machine gun are mounted; the right mount stays empty
			var mounts = new[] { "center", "left", "right" }.Select(m => dog.transform.Find("vest/mount_" + m).GetComponent(run.T("Dogs.Character.DogMount"))).ToList();
			Assert.StartsWith("WP_CANNON_01:", (string)mounts[0].GetWeapon().name);
			Assert.Equal("cannon", (string)mounts[0].GetWeapon().transform.parent.name);
			Assert.StartsWith("WP_MG_01:", (string)mounts[1].GetWeapon().name);
			Assert.Equal("machinegun", (string)mounts[1].GetWeapon().transform.parent.name);
			Assert.Null(mounts[2].GetWeapon());

			// the floor's one enemy (PG_ENEMY_000) stands at the room tile's spawner with its back to
			// the dog, at full HP, and the dog's auto lock-on has it
			var entity = enemy.GetEntity();
			Assert.Equal("EC00001", (string)entity.CharacterId);
			Assert.Equal(run.Find("Dogs.Map.EnemySpawner").transform.position, enemy.transform.position);
			Assert.Equal(40, (int)entity.Hp);
			Assert.Same(enemy, dog.GetTarget());

			// it turns to face the dog; the shell comes down on it and bursts on its body: struck in
			// front, the cannon's 20-30 leaves it alive, and a second shell kills it
			var shell = Fire(run, cannon);
			Assert.True((shell.transform.position - enemy.transform.position).magnitude < 1.5f);
			Assert.InRange((int)entity.Hp, 10, 20);
			Fire(run, cannon);
			Assert.Equal(0, (int)entity.Hp);
			Assert.True(run.RunUntil(() => run.Find("Dogs.Character.EnemyBrain") == null, 60));
			Assert.Null(dog.GetTarget());

			// the first quest gives neither experience nor drops for it
			Assert.Equal(0, (int)dog.GetEntity().Exp);
			Assert.Null(run.Find("Dogs.Map.DropItem"));
		}

		[Fact]
		public void AHitDealsTheRollOnTheFrontAndMoreOnTheSide()
		{
			var (run, dog, enemy, cannon) = NewGame();
			var entity = enemy.GetEntity();

			// facing the dog: the cannon's own roll, 20 to 30; the enemy lives on
			enemy.transform.rotation = run.Turn(180f);
			Fire(run, cannon);
			Assert.InRange((int)entity.Hp, 10, 20);

			// healed back to full and turned side-on: the roll times 150%, 30 to 45
			enemy.Heal(40);
			enemy.transform.rotation = run.Turn(90f);
			Fire(run, cannon);
			Assert.InRange((int)entity.Hp, 0, 10);
		}

		[Fact]
		public void AShellHurtsOnlyWhatIsWithinItsReachRangeAndBurst()
		{
			var (run, dog, enemy, cannon) = NewGame();
			var entity = enemy.GetEntity();
			enemy.transform.rotation = run.Turn(180f);

			// 45 away is past the lock-on reach of 40: with no target the shell flies straight ahead
			// and lands at the cannon's range of 30, far from the enemy
			enemy.transform.position = run.Vector(0f, 45f);
			run.Call("UnityEngine.EngineHost", "Run", 10);
			Assert.Null(dog.GetTarget());
			var shell = Fire(run, cannon);
			Assert.InRange((float)shell.transform.position.z, 29.5f, 30f);
			Assert.Equal(40, (int)entity.Hp);

			// 35 away is within lock-on reach, but past the cannon's 30 (+10%): the shell stops in the
			// air at 33 and nobody is hit
			enemy.transform.position = run.Vector(0f, 35f);
			run.Call("UnityEngine.EngineHost", "Run", 10);
			Assert.Same(enemy, dog.GetTarget());
			shell = Fire(run, cannon);
			Assert.InRange((float)shell.transform.position.z, 33f, 33.5f);
			Assert.True((float)shell.transform.position.y > 1f);
			Assert.Equal(40, (int)entity.Hp);

			// a shell aimed at the enemy at z 20 bursts where it lands, with a radius of 2: an enemy
			// that steps 3 aside while it flies is missed, one that steps 1.5 aside is hit
			enemy.transform.position = run.Vector(0f, 20f);
			Fire(run, cannon, (Action)(() => enemy.transform.position = run.Vector(3f, 20f)));
			Assert.Equal(40, (int)entity.Hp);
			enemy.transform.position = run.Vector(0f, 20f);
			Fire(run, cannon, (Action)(() => enemy.transform.position = run.Vector(1.5f, 20f)));
			Assert.True((int)entity.Hp < 40);
		}

		// Poison that takes the dog's last HP kills it, and its death's clean-up (poison healed) runs
		// while the poison is still being counted: the count goes on over a copy, so no fault stops it.
		[Fact]
		public void PoisonThatTakesTheDogsLastHpKillsItWithoutAFault()
		{
			var (run, dog, enemy, cannon) = NewGame();
			var faults = new List<string>();
			run.On("UnityEngine.Application", "logMessageReceived", log => { if (log[2].ToString() == "Exception") faults.Add((string)log[0]); });
			var entity = dog.GetEntity();
			entity.Hp = 2;
			entity.AddBuff("BF_DOT_POISON_EC", false);	// 2-3 a second
			Assert.True(run.RunUntil(() => (bool)entity.IsDead(), 120));
			run.Run(2);
			Assert.Empty(faults);
		}

		// Each weapon kind the code branches on, as a player gets it: after the first two quests, the
		// camp's shop sells it (its tab, then its row; 30 G each), the dog house puts it on (the centre
		// mount, or the collar beside the triple cannon), and on QUEST_020's first floor its button
		// fires it: its fire type sends its bullet kind (or, for an immediate one, none) at the enemies
		// ahead and hurts one. The collar acts on its own button once the cannon's hits fill its gauge.
		[Theory]
		[InlineData(0, 2, "WP_CANNON_02")]	// cannon, RADIAL_SHOOTING: three shells
		[InlineData(0, 3, "WP_MG_02")]	// machine gun, RANDOM_SHOOTING: straight bullets
		[InlineData(0, 4, "WP_SE_01")]	// SE, a guided missile
		[InlineData(0, 5, "WP_SE_02")]	// SE, a laser (a collider beam)
		[InlineData(0, 6, "WP_SE_03")]	// SE, IMMEDIATE_TARGET: no bullet
		[InlineData(2, 0, "CL_COLLAR_01")]	// the collar's bomb and its collider wave
		public void EachWeaponKindIsBoughtPutOnAndFiredAtTheEnemiesByButtons(int tab, int row, string itemId)
		{
			var run = DogsItemTests.ToTheCamp("SF_CAMP_OPEN_STORAGE", "SF_CAMP_OPEN_DOGHOUSE", "SF_CAMP_OPEN_SHOP", "SF_CAMP_OPEN_CUSTOMIZE_SHOP");
			run.Call("Dogs.Core.GameManager", "AddGold", 200);
			bool collar = tab == 2;
			var buy = new List<string> { Down, Down, Enter, Enter };	// Shop, Buy
			if (collar) buy.AddRange(new[] { Enter, Down, Down, Enter, Left, Enter, Back });	// the triple cannon first
			buy.AddRange(Enumerable.Repeat(Down, tab).Append(Enter).Concat(Enumerable.Repeat(Down, row)).Concat(new[] { Enter, Left, Enter, Back, Back, Back }));
			run.Press(buy.ToArray());
			Assert.Contains(itemId, ((System.Collections.IEnumerable)run.Find("Garvaren.UI.InventoryManager").GetInventoryItems()).Cast<dynamic>().Select(i => (string)i.ItemId));
			// the dog house's equipment: the centre mount, the bag's last weapon; the collar, its one
			run.Press(Up, Enter, Enter, Down, Enter, Up, Enter);
			if (collar) run.Press(Down, Down, Down, Enter, Enter);
			run.Press(Back, Back, Up, Enter, Down, Down, Enter, Left, Enter);	// QUEST_020 (third), Yes
			run.Run(600);
			run.Press(Enter);	// the clear-terms tutorial that opens on arrival
			Assert.Equal("dungeon", run.Scene);
			var entity = ((dynamic)run.Call("Dogs.Core.GameManager", "GetActivePc"));
			Assert.Equal(itemId, (string)entity.GetEquipment((dynamic)Enum.ToObject(run.T("Dogs.Character.CharacterEntity+EquipSlot"), collar ? 4 : 0)).ItemId);

			var menus = run.Find("Garvaren.UI.MenuManager");
			if (collar)
			{
				// one press of the triple cannon: its shells' hits fill the gauge, whose tutorial shows
				run.Press(FireCannon);
				Assert.True(run.RunUntil(() => (bool)menus.IsActiveTutorialWindow(), 300));
				while ((bool)menus.IsActiveTutorialWindow()) run.Press(Enter);	// the first hit's, then the full gauge's
				var before = Enemies(run).ToDictionary(e => e, e => (int)e.GetEntity().Hp);
				run.Press("Collar Action");
				Assert.All(before, e => Assert.True((int)e.Key.GetEntity().Hp <= Math.Max(0, e.Value - 30)));
				return;
			}
			run.Act("+Move Horizontal@0.6", "+Move Vertical@1");	// the stick right, then ahead: one enemy straight ahead, within every weapon's range
			Assert.True(run.RunUntil(() =>
			{
				run.Call("UnityEngine.EngineHost", "QueueButtons", (IEnumerable<string>)new[] { (bool)menus.IsActiveTutorialWindow() ? Enter : FireCannon });
				return Enemies(run).Count < 2 || Enemies(run).Any(e => (int)e.GetEntity().Hp < (int)e.GetEntity().GetMaxHp());
			}, 600));
		}

		static List<dynamic> Enemies(ProgramRun run) =>
			((Array)run.Call("UnityEngine.Object", "FindObjectsOfType", run.T("Dogs.Character.EnemyBrain"))).Cast<dynamic>().Where(e => !(bool)e.GetEntity().IsDead()).ToList();
	}
}
