using System;
using System.IO;
using System.Linq;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Map;
using Pritavex.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The first battle on the Pritavex field: the first map's spawner puts out its enemy, the enemy
	// sees the player and the battle starts with the player's turn asking the action menu; a weapon
	// hit (BattleCalculator's statement as a bullet lands it) lowers the enemy's HP, and its defeat
	// ends the battle with its gold. Rules: time stands while the player chooses; a surprise hit.
	[Collection("EngineHost")]
	public class PritavexBattleTests
	{
		/// <summary>New Game through the start; the first map's enemy waits 60 m off, out of sight, until it comes within 10 m of the player.</summary>
		static void NewGame()
		{
			Approach(OnTheField());
			// the player's turn comes first: it waits on the action menu while the battle's time stands
			Assert.True(EngineHost.RunUntil(() => GameManager.Instance.GetPlayerBrain(false).IsWaitingBattleActionMenu, 600));
		}

		static void Approach(EnemyBrain enemy)
		{
			enemy.Movement.ResetTransform(GameManager.Instance.GetPlayerBrain(false).transform.position + new Vector3(0, 0, 10), Quaternion.identity);
			Assert.True(EngineHost.RunUntil(() => BattleManager.IsInWar, 120));
		}

		static EnemyBrain OnTheField()
		{
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-battle-" + Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess(); // the defeat's map jump saves
			Start.Program.Play(new[] { "Decide", "Decide" });
			var enemy = UnityEngine.Object.FindObjectOfType<EnemyBrain>();
			Assert.Equal(EnemyAiController.State.NORMAL, enemy.GetAi().AiState);
			Assert.False(BattleManager.IsInWar);
			UnityEngine.Random.InitState(1); // the game seeds its draws from the clock: one seed from here on
			return enemy;
		}

		[Fact]
		public void TheFirstMapsEnemySeesThePlayerAndTheBattleStartsWithThePlayersTurn()
		{
			var errors = new System.Collections.Generic.List<string>();
			Application.LogCallback seen = (text, trace, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text); };
			Application.logMessageReceived += seen;
			try { Approach(OnTheField()); }
			finally { Application.logMessageReceived -= seen; }
			Assert.True(errors.Count == 0, string.Join("\n", errors));
			Assert.True(EngineHost.RunUntil(() => GameManager.Instance.GetPlayerBrain(false).IsWaitingBattleActionMenu, 600));
			var enemy = UnityEngine.Object.FindObjectOfType<EnemyBrain>();
			Assert.NotNull(enemy);
			Assert.Equal("EN_RAT_010", enemy.GetEntity().EnemyId);
			var spawner = UnityEngine.Object.FindObjectOfType<MonsterSpawner>();
			Assert.Same(spawner, enemy.Spawner);
			Assert.Contains(enemy, spawner.Children);
			var player = GameManager.Instance.GetPlayerBrain(false);
			Assert.True(BattleManager.IsInWar);
			Assert.Same(player.GetBattleBrain(), enemy.GetBattleBrain().GetTarget());
			Assert.Same(enemy.GetBattleBrain(), player.GetBattleBrain().GetTarget());
			Assert.Equal(EnemyAiController.State.BATTLE, enemy.GetAi().AiState);
			// the player's turn came first: it holds the action menu and the battle's time stands
			Assert.Same(player, CharacterBrainBase.ActionMenuHolder);
			Assert.True(TimeManager.SystemTime.IsStopped);
		}

		/// <summary>The player's weapon hit as the bullet lands it: BattleCalculator's statement, applied to the enemy.</summary>
		static DamageStatement Hit(HumanBrain player, EnemyBrain enemy)
		{
			var weapon = player.GetEntity().GetWeapon(0);
			var info = new SelectionInfo { actionType = ActionType.ATTACK, data1 = weapon, actionCharacter = ReferenceHelper.Get(player.gameObject) };
			info.decidedTargets.Add(ReferenceHelper.Get(enemy.gameObject));
			player.GetBattleBrain().PrepareCalculate(weapon);
			var statement = BattleCalculator.Calculate(player.GetBattleBrain(), enemy.GetBattleBrain(), info, weapon);
			statement.Apply();
			return statement;
		}

		[Fact]
		public void HitsLowerTheEnemysHpByTheirDamageAndItsDefeatEndsTheBattleWithItsGold()
		{
			NewGame();
			var enemy = UnityEngine.Object.FindObjectOfType<EnemyBrain>();
			var player = (HumanBrain)GameManager.Instance.GetPlayerBrain(false);
			var spawner = UnityEngine.Object.FindObjectOfType<MonsterSpawner>();
			int hits = 0;
			while (!enemy.GetBattleBrain().IsDead)
			{
				int before = enemy.GetEntity().Hp;
				var s = Hit(player, enemy);
				Assert.Equal(s.isMiss ? before : Math.Max(0, before - s.damage), enemy.GetEntity().Hp);
				Assert.True(++hits < 50);
			}
			// the enemy's gold (7 on Normal), through its item supplier
			Assert.Equal(7, GameManager.Instance.Gold);
			Assert.Equal(1, GameManager.Instance.GetDestroyCount("EN_RAT"));
			Assert.False(BattleManager.IsInWar);
			Assert.Equal(EnemyAiController.State.DEAD, enemy.GetAi().AiState);
			Assert.DoesNotContain(enemy, spawner.Children);
			// the spawner stays quiet for its deterring hours
			Assert.False(spawner.CheckCustom());
		}

		[Fact]
		public void WhileThePlayerChoosesTheEnemysWaitStands()
		{
			NewGame();
			var enemy = UnityEngine.Object.FindObjectOfType<EnemyBrain>().GetBattleBrain();
			// the battle reads the in-game clock, which its own coroutine pauses one frame after the menu opens
			EngineHost.Step();
			float wait = ((IBattleManagement)enemy).GetRemainingWaitTime();
			EngineHost.Run(600);
			Assert.Equal(wait, ((IBattleManagement)enemy).GetRemainingWaitTime());
			Assert.False(enemy.IsInBattleActionSequence());
			Assert.Equal(enemy.GetEntity().HpMax, enemy.Hp);
		}

		[Fact]
		public void AHitBeforeTheEnemyEntersBattleIsASurpriseWorthAFifthMoreAndStartsTheBattle()
		{
			var enemy = OnTheField();
			var player = (HumanBrain)GameManager.Instance.GetPlayerBrain(false);
			var s = Hit(player, enemy);
			Assert.False(s.isMiss);
			Assert.Equal(enemy.GetEntity().HpMax - s.damage * 120 / 100, enemy.GetEntity().Hp);
			Assert.Equal(EnemyAiController.State.BATTLE, enemy.GetAi().AiState);
			Assert.True(BattleManager.IsInWar);
			Assert.Same(player.GetBattleBrain(), enemy.GetBattleBrain().GetTarget());
		}
		/// <summary>Presses each button in turn on the open action menu once its input lock (0.3 s) and the list's slide have passed.</summary>
		static void Press(params string[] buttons)
		{
			foreach (var b in buttons)
			{
				EngineHost.Run(60);
				EngineHost.QueueButtons(new[] { b });
				EngineHost.Run(60);
			}
		}

		// By buttons: Attack, the first weapon, the focused enemy. The shot (its effect fired by the attack state's script
		// on the animator) lands BattleCalculator's damage; the enemy's turn bites back the same way; the player's turn returns.
		[Fact]
		public void AnAttackChosenOnTheActionMenuLandsAndTheEnemyAttacksBack()
		{
			NewGame();
			var enemy = UnityEngine.Object.FindObjectOfType<EnemyBrain>();
			var player = (HumanBrain)GameManager.Instance.GetPlayerBrain(false);
			Assert.True(ActionMenu.Instance.IsOpened);
			int enemyHp = enemy.GetEntity().Hp, playerHp = player.GetEntity().Hp;
			Press("Decide", "Decide", "Decide");	// Attack -> weapon -> target
			Assert.True(EngineHost.RunUntil(() => enemy.GetEntity().Hp < enemyHp, 600));
			Assert.True(EngineHost.RunUntil(() => player.GetEntity().Hp < playerHp, 1200));
			Assert.True(EngineHost.RunUntil(() => player.IsWaitingBattleActionMenu && ActionMenu.Instance.IsOpened, 1200));
			Assert.True(BattleManager.IsInWar);
		}

		/// <summary>Attack by buttons (the first weapon, the focused enemy) turn after turn until the condition holds; nothing is pressed once it does.</summary>
		static void AttackUntil(Func<bool> done)
		{
			for (int turns = 0; !done(); turns++)
			{
				Assert.True(turns < 20);
				for (int i = 0; i < 3; i++)
				{
					if (EngineHost.RunUntil(done, 60)) return;
					EngineHost.QueueButtons(new[] { "Decide" });
					if (EngineHost.RunUntil(done, 60)) return;
				}
				Assert.True(EngineHost.RunUntil(() => done() || (GameManager.Instance.GetPlayerBrain(false).IsWaitingBattleActionMenu && ActionMenu.Instance.IsOpened), 2400));
			}
		}

		// Attack by buttons until the rat falls: its gold, its exp (level 2 at 10) and one of its two lots in the bag.
		[Fact]
		public void AttacksByButtonsWinTheBattleWithGoldExpALevelAndLoot()
		{
			NewGame();
			var enemy = UnityEngine.Object.FindObjectOfType<EnemyBrain>();
			var member = GameManager.Instance.GetPartyMenber(0);
			AttackUntil(() => enemy.GetBattleBrain().IsDead);
			Assert.True(EngineHost.RunUntil(() => !BattleManager.IsInWar, 600));
			Assert.Equal(7, GameManager.Instance.Gold);
			Assert.Equal(12, member.Exp);
			Assert.Equal(2, member.Level);
			Assert.Single(GameManager.Instance.GetInventoryItems<ItemHumanOtherEntity>(), i => i.ItemId == "HOID_HEAL_010" || i.ItemId == "HOID_GRENADE_010");
		}

		// By buttons: the handgun taken off on the status (Function1 on its slot), Attack fights with bare hands (HUMAN_WEAPON_SUDE's
		// blank model in the hand): the punches hit turn after turn until the rat falls and the battle ends.
		[Fact]
		public void BareHandsAttacksWinTheBattle()
		{
			var enemy = OnTheField();
			PritavexFieldTests.Press("-@2", "OpenMainMenu", "Decide", "Decide", "Function1", "OpenMainMenu");
			Assert.Null(GameManager.Instance.GetPartyMenber(0).GetWeapon(0));
			Approach(enemy);
			AttackUntil(() => enemy.GetBattleBrain().IsDead);
			Assert.True(EngineHost.RunUntil(() => !BattleManager.IsInWar, 600));
		}

		// By buttons, the walk left from the outpost meets the wanted Scrap Hound: its script shows the poster as the battle
		// begins (the wanted's flag 1, met); attacks until it falls, and its defeat's script records it (flag 2) beside the kill count.
		[Fact]
		public void TheWantedsPosterShowsWhenItIsMetAndItsDefeatIsRecorded()
		{
			OnTheField();
			Start.Program.Act("-Move Horizontal@12");
			Assert.True(EngineHost.RunUntil(() => PritavexFieldTests.Screen.Contains("_text_name: Scrap Hound / _text_reward: 500 G"), 600));
			Assert.Equal(1, GameManager.Instance.GetIntegerFlag("SF_WANTED_010"));
			var hound = UnityEngine.Object.FindObjectsOfType<EnemyBrain>().Single(e => e.GetEntity().EnemyId == "EC00101");
			Assert.True(EngineHost.RunUntil(() => GameManager.Instance.GetPlayerBrain(false).IsWaitingBattleActionMenu && ActionMenu.Instance.IsOpened, 1200));
			AttackUntil(() => hound.GetBattleBrain().IsDead);
			Assert.True(EngineHost.RunUntil(() => !BattleManager.IsInWar, 600));
			Assert.Equal(2, GameManager.Instance.GetIntegerFlag("SF_WANTED_010"));
			Assert.Equal(1, GameManager.Instance.GetIntegerFlag("SF_RECORD_GEKIHA_WANTED"));
		}

		// Skill, its second entry (Smoke Bomb), the rat: the rat carries the skill's blinding buff and the skill has one use left.
		[Fact]
		public void ASkillChosenOnTheActionMenuBlindsTheEnemyAndSpendsAUse()
		{
			NewGame();
			var enemy = UnityEngine.Object.FindObjectOfType<EnemyBrain>().GetBattleBrain();
			var skill = GameManager.Instance.GetPartyMenber(0).GetLearnedSkill("SMOKE_BOMB");
			Press("Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Decide", "Decide");
			Assert.True(EngineHost.RunUntil(() => enemy.FindBuff("BF_SMOKE_PG") != null, 600));
			Assert.Equal(-20, enemy.FindBuff("BF_SMOKE_PG").Accuracy);
			Assert.Equal(1, skill.GetRemainningCount());
		}

		// The skill list's ends (its end markers' OnDown/OnUp): Down past the last skill wraps to the first, and the menu
		// still answers: Up past the first wraps to the last.
		[Fact]
		public void TheSkillListWrapsAtItsEndsAndStillAnswers()
		{
			NewGame();
			Press("Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Cursor Down");
			Assert.StartsWith("First Aid", MenuCursor.Instance.Current.GetComponent<ListFactor>().GetName());
			Press("Cursor Up");
			Assert.StartsWith("Smoke Bomb", MenuCursor.Instance.Current.GetComponent<ListFactor>().GetName());
		}

		// Item, the grenade in the bag, the rat: the grenade leaves the bag and its blast lowers the rat's HP.
		[Fact]
		public void AnItemChosenOnTheActionMenuLeavesTheBagAndHurtsTheEnemy()
		{
			NewGame();
			var enemy = UnityEngine.Object.FindObjectOfType<EnemyBrain>().GetEntity();
			GameManager.Instance.AddItemIntoInventory(ItemHumanOtherEntity.Create("HOID_GRENADE_010"));
			int hp = enemy.Hp;
			Press("Cursor Down", "Decide", "Decide", "Decide");
			Assert.True(EngineHost.RunUntil(() => enemy.Hp < hp, 600));
			Assert.Empty(GameManager.Instance.GetInventoryItems<ItemHumanOtherEntity>());
		}

		// The rat bites the last HP away: the game-over guide waits for Decide, the evacuation message for another; then the party wakes healed at the outpost's
		// point OP_0099, LOSE_TIME_BY_EXTERMINATED (8) hours later.
		[Fact]
		public void ALostBattleWaitsOnTheGameOverAndDecideWakesThePartyHealedAtTheOutpost()
		{
			NewGame();
			var member = GameManager.Instance.GetPartyMenber(0);
			member.Hp = 1;
			AttackUntil(() => member.Hp == 0);
			EngineHost.Run(600);
			Assert.Equal(1, GameManager.Instance.GetIntegerFlag("SF_Z_EVENT_0010_ZENMETSU"));
			double time = GameManager.Instance.CurrentTime;
			Press("Decide");	// the game-over screen; the evacuation message opens once the 3 s fade is over
			EngineHost.Run(240);
			Press("Decide");
			Assert.True(EngineHost.RunUntil(() => GameManager.Instance.GetIntegerFlag("SF_Z_EVENT_0010_ZENMETSU") == 0, 1200));
			Assert.Equal(member.HpMax, member.Hp);
			Assert.Equal(new Vector3(0, 0, 4), member.LastPosition);
			Assert.True(GameManager.Instance.CurrentTime - time >= 8 * 3600);
		}

		// Attack chosen (the menu closes), then Runaway and walking away: no more turns are asked, the rat loses sight of the
		// player and the battle ends with the rat alive.
		[Fact]
		public void RunawayAndWalkingAwayEndTheBattle()
		{
			NewGame();
			var enemy = UnityEngine.Object.FindObjectOfType<EnemyBrain>();
			Press("Decide", "Decide");
			EngineHost.Run(60);
			EngineHost.QueueButtons(new[] { "Decide" });
			Assert.True(EngineHost.RunUntil(() => !ActionMenu.Instance.IsOpened, 600));
			EngineHost.QueueButtons(new[] { "Runaway" });
			EngineHost.Run(2);
			Assert.True(BattleManager.Runaway);
			EngineHost.QueueButtons(new[] { "-Move Vertical@16" });
			Assert.True(EngineHost.RunUntil(() => !BattleManager.IsInWar, 60 * 20));
			Assert.False(enemy.GetBattleBrain().IsDead);
			Assert.Equal(EnemyAiController.State.NORMAL, enemy.GetAi().AiState);
			Assert.True((GameManager.Instance.GetPlayerBrain(false).transform.position - enemy.transform.position).magnitude > 30);
		}

		// BattleCalculator: the defender's buffs scale the damage taken after resistance, Guard's BF_GUARD_PG by half
		// (rounded down), and a calculation with its buffs off ignores them.
		[Fact]
		public void GuardHalvesTheDamageTakenUnlessBuffsAreOff()
		{
			var enemy = OnTheField().GetBattleBrain();
			var player = GameManager.Instance.GetPlayerBrain(false).GetBattleBrain();
			int plain = BattleCalculator.DamageToAttributeResistance(player, enemy, Pritavex.Master.AttackAttribute.PHYSICAL, 41, 0, false, false);
			player.AddBuff(BuffEntity.Create("BF_GUARD_PG", 2));
			Assert.Equal(plain / 2, BattleCalculator.DamageToAttributeResistance(player, enemy, Pritavex.Master.AttackAttribute.PHYSICAL, 41, 0, false, false));
			Assert.Equal(plain, BattleCalculator.DamageToAttributeResistance(player, enemy, Pritavex.Master.AttackAttribute.PHYSICAL, 41, 0, true, false));
		}

		// BattleCalculator: a Medkit (KAIFUKU) heals its Params' range, 40 to 50, as negative damage; on a fallen member it misses.
		[Fact]
		public void AMedkitHealsWithinItsRangeAndMissesTheFallen()
		{
			OnTheField();
			var player = GameManager.Instance.GetPlayerBrain(false).GetBattleBrain();
			var medkit = ItemHumanOtherEntity.Create("HOID_HEAL_010");
			var info = new SelectionInfo { actionType = ActionType.ITEM, data1 = medkit };
			for (int i = 0; i < 20; i++)
			{
				var s = BattleCalculator.Calculate(player, player, info, medkit);
				Assert.False(s.isMiss);
				Assert.InRange(s.damage, -50, -40);
			}
			GameManager.Instance.GetPartyMenber(0).Hp = 0;
			Assert.True(BattleCalculator.Calculate(player, player, info, medkit).isMiss);
		}

		// The supplier's lots: the rat's count rates [0,1] always give one lot, either of its two; the dog's [0,3,1] one or two,
		// each lot drawn at most once; an unknown supplier gives nothing.
		[Fact]
		public void TheSuppliersLotsDrawTheirCountAndEachLotOnce()
		{
			OnTheField();
			var rat = new System.Collections.Generic.HashSet<string>();
			var dogCounts = new System.Collections.Generic.HashSet<int>();
			for (int i = 0; i < 100; i++)
			{
				ItemSupplier.Supply("IS_RAT_010", out int gold, out var items, true);
				Assert.Equal(0, gold);
				rat.Add(Assert.Single(items).ItemId);
				ItemSupplier.Supply("IS_DOG_010", out gold, out items, true);
				Assert.InRange(items.Length, 1, 2);
				Assert.Equal(items.Length, items.Select(x => x.ItemId).Distinct().Count());
				dogCounts.Add(items.Length);
			}
			Assert.Equal(new[] { "HOID_GRENADE_010", "HOID_HEAL_010" }, rat.OrderBy(x => x));
			Assert.Equal(2, dogCounts.Count);
			ItemSupplier.Supply("IS_NONE", out int none, out var nothing, true);
			Assert.Equal(0, none);
			Assert.Empty(nothing);
			Assert.Empty(GameManager.Instance.GetInventoryItems<ItemHumanOtherEntity>());
		}

		// By buttons: the iron base's garage hands over the buggy and Go out gives it to Taris; after the road out to
		// the outpost and back, the base's garage spot (PartyMembersVehicleSpawner) holds it parked, kinematic and in the garage.
		[Fact]
		public void TheBuggyGivenToTarisStandsParkedInTheIronBasesGarageOnTheNextVisit()
		{
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-battle-" + Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess();
			Start.Program.Play(new[] { "Decide", "Decide", "-@3", "-Move Vertical@5.5", "-@3", "Decide", "Decide", "-@2", "+Move Horizontal@1", "Interact", "Decide", "Decide",
				"-Move Horizontal@2", "Interact", "Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Cursor Right", "Decide", "Decide", "Cancel", "Cancel" });
			var taris = GameManager.Instance.GetPartyMenber(0);
			Assert.NotNull(taris.GetLastVehicle());
			Assert.Null(UnityEngine.Object.FindObjectOfType<VehicleBrain>());
			PritavexFieldTests.Press("+Move Horizontal@1", "-Move Vertical@2", "-@4", "-Move Vertical@2", "-@4");
			Assert.Equal("IB", MapJumpManager.Instance.CurrentSceneName);
			var parked = Assert.Single(UnityEngine.Object.FindObjectsOfType<VehicleBrain>());
			Assert.Same(taris.GetLastVehicle(), parked.GetEntity());
			Assert.Equal(new Vector3(8, 0, 0), parked.transform.position);
			Assert.True(parked.GetComponent<Rigidbody>().isKinematic);
			Assert.Equal("", parked.GetEntity().LastSceneName);
		}

		// By buttons after the garage and Go out: the departure puts the party on the buggy at the outpost; off it, a walk
		// left meets the rat that waits there once the buggy is handed over. Ride (the fifth command) boards the buggy and
		// its cannon hits; Auto then repeats the cannon through VehicleBattleAi until the rat falls, with its rewards.
		[Fact]
		public void RideInBattleBoardsTheBuggyWhoseCannonWinsOnAuto()
		{
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-battle-" + Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess();
			Start.Program.Play(new[] { "Decide", "Decide", "-@3", "-Move Vertical@5.5", "-@3", "Decide", "Decide", "-@2", "+Move Horizontal@1", "Interact", "Decide", "Decide",
				"-Move Horizontal@2", "Interact", "Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Cursor Right", "Decide", "Decide", "Cursor Up", "Decide", "Decide", "Decide", "-@10",
				"RideMenu", "Decide", "Decide", "-@3", "-Move Horizontal@2" });
			var taris = GameManager.Instance.GetPartyMenber(0);
			Assert.False(taris.IsRiding);
			Assert.True(EngineHost.RunUntil(() => GameManager.Instance.GetPlayerBrain(false).IsWaitingBattleActionMenu, 600));
			var rat = UnityEngine.Object.FindObjectsOfType<EnemyBrain>().Single(e => e.Spawner.name == "MonsterSpawner_OP_030");
			int hp = rat.GetEntity().Hp;
			Press("Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Decide", "Decide", "Decide", "Decide");	// Ride, Attack, the cannon, the rat
			Assert.True(EngineHost.RunUntil(() => taris.IsRiding && rat.GetEntity().Hp < hp, 1200));
			Press("OpenMainMenu");
			Assert.True(GameManager.Instance.IsAutoAttacking());
			Assert.True(EngineHost.RunUntil(() => !BattleManager.IsInWar, 3600));
			Assert.True(rat.GetBattleBrain().IsDead);
			Assert.Equal(2, taris.Level);
			Assert.Equal(7, GameManager.Instance.Gold);
		}

		// The buggy, owned as the debug menu makes one and tied to the first member, parked by the player: Ride (the fifth
		// command) boards it, Attack then lists its weapons, and its cannon hits the rat.
		[Fact]
		public void RideBoardsTheMembersVehicleAndItsCannonHits()
		{
			var enemy = OnTheField();
			var member = GameManager.Instance.GetPartyMenber(0);
			var buggy = VehicleEntity.Create("CHASSIS_BUGGY_010", "CHASSIS_BUGGY_010", true);
			buggy.LastPosition = new Vector3(5, 0, 0);
			member.ChangeVehicleAssociation(buggy.EntityId);
			bool spawned = false;
			GameManager.Instance.InstantiateVehicle(buggy, b => spawned = true);
			Assert.True(EngineHost.RunUntil(() => spawned, 300));
			Approach(enemy);
			Assert.True(EngineHost.RunUntil(() => GameManager.Instance.GetPlayerBrain(false).IsWaitingBattleActionMenu, 600));
			int hp = enemy.GetEntity().Hp;
			Press("Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Decide", "Decide", "Decide", "Decide");	// Ride, Attack, the cannon, the rat
			Assert.True(EngineHost.RunUntil(() => member.IsRiding, 600));
			Assert.True(EngineHost.RunUntil(() => enemy.GetEntity().Hp < hp, 1200));
		}

		// EquipTraitChip by entity id (the debug menus' call) puts that chip from the inventory in the buggy's socket, opened as the garage's custom menu does.
		[Fact]
		public void ATraitChipEquippedByItsIdGoesIntoTheSocket()
		{
			OnTheField();
			var buggy = VehicleEntity.Create("CHASSIS_BUGGY_010", "CHASSIS_BUGGY_010", true);
			buggy.Sockets[0].ChangeSocketState(true);
			var chip = (ItemVehicleTraitChipEntity)GameManager.Instance.AddItemIntoInventory(ItemVehicleTraitChipEntity.Create("VCID_W_ENGINE"));
			Assert.Null(buggy.EquipTraitChip(chip.EntityId, 0));
			Assert.Same(chip, buggy.GetTraitChip(0));
			Assert.Same(buggy, chip.GetOwner());
		}

		// The member's buggy parked 10 m off: its near exit point is 8 m from the member, within the ride limit (15 m).
		[Fact]
		public void AVehicleParkedWithinTheRideLimitCanBeRidden()
		{
			OnTheField();
			var member = GameManager.Instance.GetPartyMenber(0);
			var buggy = VehicleEntity.Create("CHASSIS_BUGGY_010", "CHASSIS_BUGGY_010", true);
			buggy.LastPosition = member.LastPosition + new Vector3(10, 0, 0);
			member.ChangeVehicleAssociation(buggy.EntityId);
			bool spawned = false;
			GameManager.Instance.InstantiateVehicle(buggy, b => spawned = true);
			Assert.True(EngineHost.RunUntil(() => spawned, 300));
			Assert.True(member.CanRide);
		}

		// By buttons after the departure, the party riding the buggy at the outpost: on the field, ActionMenu, Attack and the
		// cannon open the aiming view (AimView); the aim turned left finds the rat that waits there, and Decide fires at it.
		[Fact]
		public void AimOnTheFieldFiresTheBuggysCannonAtTheRat()
		{
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-battle-" + Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess();
			Start.Program.Play(new[] { "Decide", "Decide", "-@3", "-Move Vertical@5.5", "-@3", "Decide", "Decide", "-@2", "+Move Horizontal@1", "Interact", "Decide", "Decide",
				"-Move Horizontal@2", "Interact", "Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Cursor Right", "Decide", "Decide", "Cursor Up", "Decide", "Decide", "Decide", "-@10" });
			Assert.True(GameManager.Instance.GetPartyMenber(0).IsRiding);
			var rat = UnityEngine.Object.FindObjectsOfType<EnemyBrain>().Single(e => e.Spawner.name == "MonsterSpawner_OP_030");
			int hp = rat.GetEntity().Hp;
			foreach (var b in new[] { "ActionMenu", "-@1", "Decide", "-@1", "Decide", "-@3", "+Aim Horizontal@0.25", "-@1" }) Start.Program.Act(b);
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<AimView>());
			Assert.False(BattleManager.IsInWar);
			Start.Program.Act("Decide");
			Assert.True(EngineHost.RunUntil(() => rat.GetEntity().Hp < hp, 600));
			Assert.Null(UnityEngine.Object.FindObjectOfType<AimView>());
		}

		// By buttons with the box's gold: the iron base's shop sells a Repair Kit; riding at the outpost, ActionMenu, Item and
		// the kit open the vehicle target menu, and the buggy chosen gets its 100 SP back (BattleCalculator's KURUMA_KAIFUKU).
		[Fact]
		public void ARepairKitBoughtAtTheBaseRepairsTheBuggy()
		{
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-battle-" + Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess();
			Start.Program.Play(new[] { "Decide", "Decide", "-@3", "+Move Horizontal@1", "Interact", "-@1", "-Move Horizontal@1", "-Move Vertical@5.5", "-@3", "Decide", "Decide", "-@2",
				"-Move Horizontal@1", "Interact", "Decide", "Decide", "Cursor Down", "Decide", "Decide", "Decide", "Cursor Left", "Decide", "Cancel", "Cancel", "Cancel", "Cancel", "Cancel", "-@2",
				"+Move Horizontal@2", "Interact", "Decide", "Decide", "-@1", "-Move Horizontal@2", "Interact", "Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Cursor Right", "Decide", "Decide",
				"Cursor Up", "Decide", "Decide", "Decide", "-@10" });
			Assert.Equal(120, GameManager.Instance.Gold);
			var buggy = GameManager.Instance.GetPartyMenber(0).GetLastVehicle();
			buggy.Sp = buggy.SpMax - 150;
			foreach (var b in new[] { "ActionMenu", "-@1", "Cursor Down", "-@1", "Decide", "-@1", "Cursor Down", "-@1", "Decide", "-@1" }) Start.Program.Act(b);
			Assert.Contains("_publicName_focus: Buggy", EngineHost.ScreenText());
			Start.Program.Act("Decide");
			Assert.True(EngineHost.RunUntil(() => buggy.Sp == buggy.SpMax - 50, 600));
			Assert.False(GameManager.Instance.HasItem("HOID_REPAIR_010"));
		}

		// By buttons with the box's gold: a Spare Ammunition and a Damage Repair Kit bought at the iron base, the buggy's hull broken
		// by the debug menu; in the rat's battle after a cannon shot the ammunition opens the parts target menu on the cannon (5 / 6)
		// and refills it, and after the battle the kit lists the broken hull and mends it.
		[Fact]
		public void SpareAmmunitionRefillsTheCannonAndADamageRepairKitMendsTheHull()
		{
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-battle-" + Guid.NewGuid().ToString("N")));
			PritavexSaveTests.AsAFreshProcess();
			Start.Program.Play(new[] { "Decide", "Decide", "-@3", "+Move Horizontal@1", "Interact", "-@1", "-Move Horizontal@1", "-Move Vertical@5.5", "-@3", "Decide", "Decide", "-@2",
				"-Move Horizontal@1", "Interact", "Decide", "Decide", "Cursor Down", "Decide", "Cursor Down", "Decide", "Decide", "Cursor Left", "Decide", "Cursor Down", "Cursor Down", "Decide", "Decide",
				"Cursor Left", "Decide", "Cancel", "Cancel", "Cancel", "Cancel", "Cancel", "-@2", "+Move Horizontal@2", "Interact", "Decide", "Decide", "-@1", "-Move Horizontal@2", "Interact",
				"Cursor Down", "Cursor Down", "Decide", "Cursor Down", "Cursor Right", "Decide", "Decide", "Cursor Up", "Decide", "Decide", "Decide", "-@10",
				"OnDebug&DebugMenu", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down",
				"Cursor Down", "Cursor Down", "Decide", "Decide", "OnDebug&DebugMenu", "RideMenu", "Decide", "Decide", "-@3", "-Move Horizontal@2", "-@6",
				"Cursor Down", "Cursor Down", "Cursor Down", "Cursor Down", "Decide", "-@2", "Decide", "-@2", "Decide", "-@2", "Decide", "-@8" });
			Assert.Equal(90, GameManager.Instance.Gold);
			var buggy = GameManager.Instance.GetPartyMenber(0).GetLastVehicle();
			var cannon = buggy.GetWeapon(0);
			Assert.Equal(5, cannon.BulletCount);
			Assert.Equal(BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN, buggy.RequestDamagedCondition());
			foreach (var b in new[] { "Cursor Down", "Decide", "-@1", "Cursor Down", "Cursor Down", "Decide", "-@1" }) Start.Program.Act(b);
			Assert.Contains("_publicName_focus: Light Cannon / _remainningCount_focus: 5 / _slash_focus: / / _maxCount_focus: 6", EngineHost.ScreenText().Where(t => !t.Contains("defocus")).Aggregate((a, t) => a + " / " + t));
			Start.Program.Act("Decide");
			Assert.True(EngineHost.RunUntil(() => cannon.BulletCount == 6, 600));
			Assert.True(EngineHost.RunUntil(() => !BattleManager.IsInWar, 3600));
			foreach (var b in new[] { "-@2", "ActionMenu", "-@1", "Cursor Down", "-@1", "Decide", "-@1", "Decide", "-@1" }) Start.Program.Act(b);
			Assert.Contains("_publicName_focus: Buggy", EngineHost.ScreenText());
			Start.Program.Act("Decide");
			Assert.True(EngineHost.RunUntil(() => buggy.RequestDamagedCondition() == BrokenVehiclePartUtils.DamagedCondition.NORMAL, 600));
			Assert.False(GameManager.Instance.HasItem("HOID_DAMAGE_REPAIR_KIT"));
		}
	}
}
