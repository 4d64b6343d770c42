using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Game.Tests
{
	// Items in the Dogs game: in QUEST_030's cave (open once the cave quest is cleared) the enemy's
	// kill and the treasure box drop items and gold that go into the bag; the dungeon's main menu
	// shows the quest and gives it up; its Equip puts a cannon from the bag on the dog beside the
	// compare screen.
	[Collection("EngineHost")]
	public class DogsItemTests
	{
		const string Enter = "Decide KeyBoard", Down = "Cursor Down", Left = "Cursor Left",
			FireCannon = "Fire Right KeyBoard", Interact = "Interact KeyBoard";

		// New Game through the start into the camp, where the state the first two quests leave (and
		// the camp's commands asked for) is put in as it loads.
		internal static ProgramRun ToTheCamp(params string[] open)
		{
			var run = new ProgramRun(Path.Combine(Path.GetTempPath(), "dogs-item-" + Guid.NewGuid().ToString("N")));
			run.OnFirstLoad("Camp", () =>
			{
				run.Call("Garvaren.Core.FlagManager", "SetFlag", "SF_QUEST_000", 3);
				run.Call("Garvaren.Core.FlagManager", "SetFlag", "SF_QUEST_010", 3);
				foreach (var flag in open) run.Call("Garvaren.Core.FlagManager", "SetFlag", flag, 1);
			});
			run.Play(Enter, Enter, Enter);
			Assert.Equal("Camp", run.Scene);
			return run;
		}

		// From the camp, the camp menu's Quest, QUEST_030 in the list, "Set off?" Yes.
		static ProgramRun ToQuest030(Action<ProgramRun> inCamp = null, params string[] open)
		{
			var run = ToTheCamp(open);
			inCamp?.Invoke(run);
			run.Press(Enter);
			var menu = run.Find("Garvaren.UI.CampMenuQuest");
			var list = ((IList)menu.GetType().GetField("_listParameterQuest", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu)).Cast<dynamic>().ToList();
			int at = list.FindIndex(q => q.questID == "QUEST_030");
			Assert.True(at >= 0);
			for (int i = 0; i < at; i++) run.Press(Down);
			run.Press(Enter, Left, Enter);
			run.Run(600);
			Assert.Equal(("dungeon", "QUEST_030"), (run.Scene, (string)run.Call("Dogs.Map.DungeonManager", "GetLastPlayDungeonQuestID")));
			if (Menus(run).IsActiveTutorialWindow()) run.Press(Enter);	// the clear-terms tutorial of a first quest after the opening
			return run;
		}

		static dynamic Menus(ProgramRun run) => run.Find("Garvaren.UI.MenuManager");
		static dynamic Bag(ProgramRun run) => run.Find("Garvaren.UI.InventoryManager");
		static dynamic Slot(ProgramRun run, string slot) => Enum.Parse(run.T("Dogs.Character.CharacterEntity+EquipSlot"), slot);
		static dynamic Pc(ProgramRun run) => run.Call("Dogs.Core.GameManager", "GetActivePc");
		static bool Is(ProgramRun run, string menu) => Menus(run).IsActiveMenuID((dynamic)Enum.Parse(run.T("Garvaren.UI.MenuManager+MenuID"), menu));

		static List<dynamic> Drops(ProgramRun run) => ((IEnumerable)run.Call("Dogs.Map.DungeonManager", "GetAllDropItem")).Cast<dynamic>()
			.Where(d => d != null).Select(d => d.GetComponent(run.T("Dogs.Map.DropItem"))).ToList();
		static bool IsMoney(ProgramRun run, dynamic drop) => run.T("Dogs.Map.DropItemMoney").IsInstanceOfType(drop);

		// Walks to each drop and takes it (money on touch, the rest with the interact button, which
		// takes whichever of the drops there the dog has); gives what the screen showed on the way.
		static HashSet<string> TakeAll(ProgramRun run, List<dynamic> drops)
		{
			var shown = new HashSet<string>();
			foreach (var d in drops)
			{
				if (d == null) continue;
				DogsQuestClearTests.WalkTo(run, d);
				for (int i = 0; i < 5 && d != null; i++)
				{
					run.Press(Interact);
					shown.UnionWith((List<string>)run.Call("UnityEngine.EngineHost", "ScreenText"));
					if (Menus(run).IsActiveTutorialWindow()) run.Press(Enter);	// the first heal capsule's tutorial
				}
				Assert.True(d == null);
			}
			return shown;
		}

		// QUEST_030's enemy drops from IS_EC00003: one item of LOT_DISPOSABLE_01 and 20-40 gold for
		// sure, and maybe a second item; its treasure box, from IS_BOX_030, a weapon of LOT_WEAPON_01,
		// two disposables and 50-100 gold for sure, and one more of either. Taken, the items are in
		// the bag, the gold in the purse, and the item-get HUD names each.
		[Fact]
		public void TheCaveEnemysKillAndTreasureBoxDropItemsAndGoldThatGoIntoTheBag()
		{
			var run = ToQuest030(r =>
			{
				var cannon = Activator.CreateInstance(r.T("Dogs.Item.ItemEntity"), "WP_CANNON_01", null);
				Bag(r).SendToInventory((dynamic)cannon);
				Pc(r).Equip(Slot(r, "WEAPON_CENTER"), (dynamic)cannon);
			});
			var enemy = run.Find("Dogs.Character.EnemyBrain");
			Assert.Equal("EC00003", (string)enemy.GetEntity().CharacterId);
			for (int i = 0; i < 10 && run.Find("Dogs.Character.EnemyBrain") != null; i++) { run.Press(FireCannon); run.Run(120); }
			Assert.Null(run.Find("Dogs.Character.EnemyBrain"));

			var drops = Drops(run);
			var money = Assert.Single(drops, d => IsMoney(run, d)).GetItemEntity();
			Assert.InRange((int)money.Count, 20, 40);
			var items = drops.Where(d => !IsMoney(run, d)).Select(d => d.GetItemEntity()).Where(i => i.ItemId != "DOID_EXTEND_ITEM_025").ToList();
			Assert.InRange(items.Count, 1, 2);
			Assert.Contains(items, i => i.ItemId == "DOID_HEAL_CAPSULE" || i.ItemId == "DOID_BURN_HEAL");
			int gold = run.Gold;
			var shown = TakeAll(run, drops);
			Assert.Equal(gold + (int)money.Count, run.Gold);
			foreach (var i in items.Where(i => i.ItemId.StartsWith("DOID_")))
				Assert.True((int)Bag(run).GetStackInventoryCount(i.ItemId) >= 1);
			Assert.Contains("_itemName: " + items[0].PublicName + " obtained", shown);

			var box = run.Find("Dogs.Map.TreasureBox");
			DogsQuestClearTests.WalkTo(run, box);
			gold = run.Gold;
			run.Press(Interact);
			Assert.True(box.IsOpen());
			drops = Drops(run);
			items = drops.Where(d => !IsMoney(run, d)).Select(d => d.GetItemEntity()).Where(i => i.ItemId != "DOID_EXTEND_ITEM_025").ToList();
			Assert.Equal(4, items.Count);
			var weapons = items.Where(i => i.ItemId.StartsWith("WP_")).ToList();
			Assert.InRange(weapons.Count, 1, 2);
			TakeAll(run, drops);
			Assert.InRange(run.Gold - gold, 50, 100);	// the money lands at the dog's feet and is taken at once
			var bag = ((IEnumerable)Bag(run).GetInventoryItems()).Cast<object>().ToList();
			Assert.All(weapons, w => Assert.Contains((object)w, bag));
		}

		// In a quest after the first, the main menu opens on Equip, Items and Give Up, with the
		// quest's description beside; giving up (Yes) takes the dog back to the camp, the quest not
		// cleared.
		[Fact]
		public void TheDungeonsMainMenuShowsTheQuestAndGivesItUp()
		{
			var run = ToQuest030();
			run.Press("OpenMainMenu");
			Assert.True(Is(run, "ROOT"));
			Assert.Contains("_spwanEnemies0: Cave Crawler", (List<string>)run.Call("UnityEngine.EngineHost", "ScreenText"));
			run.Press(Down, Down, Enter);	// Give Up
			Assert.True(Menus(run).IsDialogOpen());
			run.Press(Left, Enter);	// Yes
			run.Run(600);
			Assert.Equal("Camp", run.Scene);
			Assert.True(run.Flag("SF_QUEST_030") < 3);
		}

		// Before the cave quest is cleared, once the machine gun tutorial has been read (the camp's
		// Options, Tutorials lists it from the start), the cave's main menu first shows its own
		// tutorial, which then stays read.
		[Fact]
		public void TheMainMenusTutorialShowsInTheCaveQuestOnceTheMachineGunsIsRead()
		{
			var run = DogsQuestClearTests.NewGame(openingDone: true);
			run.Press(Down, Down, Enter, Down, Down, Down, Down, Down, Enter, Enter);	// Options, Tutorials, Machine Guns
			Assert.Contains("_journalTitle: Machine Guns", run.Screen);
			run.Press(Enter, "Cancel KeyBoard", "Cancel KeyBoard", "Cursor Up", "Cursor Up", Enter, Enter, Left, Enter);	// closed; Quests, the cave, Yes
			run.Run(600);
			Assert.Equal(("dungeon", 1), (run.Scene, run.Flag("F_TUTORIAL_MACHINEGUN_A_EQUIP_OPENED")));
			run.Press(Enter, "OpenMainMenu");	// the clear terms' tutorial closed
			Assert.Contains("_journalTitle: The Main Menu", run.Screen);
			run.Press(Enter);
			Assert.Equal((true, 1), (Is(run, "ROOT"), run.Flag("F_TUTORIAL_MAINMENU_OPENED")));
			Assert.False((bool)Menus(run).IsActiveTutorialWindow());
		}

		// The main menu's Equip lists the dog's slots; the centre slot's candidates are the bag's
		// cannons, the compare screen sets the focused one beside what is worn, and the choice is
		// equipped; Cancel then closes the menu back to the dungeon.
		[Fact]
		public void ACannonFromTheBagIsEquippedWithTheCompareScreen()
		{
			var run = ToQuest030();
			var cannon = run.Call("Dogs.Item.ItemLotUtils", "CreateFixItem", "FIX_CANNON_01");
			Bag(run).SendToInventory((dynamic)cannon);
			Assert.Equal("VWID_C_MAME_CANNON", (string)Pc(run).GetEquipment(Slot(run, "WEAPON_CENTER"), true).ItemId);
			run.Press("OpenMainMenu", Enter);	// Equip
			Assert.True(Is(run, "WEAPON_EQUIP"));
			run.Press(Down, Enter);	// the centre slot (left, centre, right, body, collar): its candidates, the first focused
			var shown = (List<string>)run.Call("UnityEngine.EngineHost", "ScreenText");
			Assert.Contains("_name: Main Cannon", shown);	// the candidate, its mod beside what the slot holds after the first quest
			Assert.Contains("_mod0: Damage +5", shown);
			Assert.Contains("_name: Pea Shooter", shown);
			run.Press(Enter);
			Assert.Same(cannon, Pc(run).GetEquipment(Slot(run, "WEAPON_CENTER"), true));
			run.Press("Cancel KeyBoard");	// closed, back to the dungeon
			Assert.False(Is(run, "WEAPON_EQUIP") || Is(run, "ROOT"));
		}

		// Treasure Hunt's challenge is to open its box: met, the result hands over its reward of two
		// heal capsules with the quest's machine gun; not met, the machine gun alone.
		[Fact]
		public void TreasureHuntsBoxOpenedEarnsTwoHealCapsulesAtTheResult()
		{
			foreach (bool open in new[] { true, false })
			{
				var run = ToQuest030();
				if (open)
				{
					DogsQuestClearTests.WalkTo(run, run.Find("Dogs.Map.TreasureBox"));
					run.Press(Interact);
				}
				DogsQuestClearTests.WalkTo(run, run.Find("Dogs.Map.GoalPoint"));
				run.Press(Interact, Left, Enter);	// "Complete the quest?" Yes
				run.Run(300);
				Assert.Contains("_challangeText1: Open 1 treasure box：" + (open ? "Success" : "Failed"), run.Screen);
				run.Press(Enter, Enter);	// the rewards, handed over
				Assert.Equal((open ? 2 : 0, 1), ((int)Bag(run).GetStackInventoryCount("DOID_HEAL_CAPSULE"), ((IEnumerable)Bag(run).GetInventoryItems()).Cast<dynamic>().Count(i => (string)i.ItemId == "WP_MG_01")));
			}
		}

		// Two heal capsules in the bag: in the camp's dog house, Equip's first item slot takes them;
		// in the dungeon, with the dog hurt, the slot's button uses one: 30 HP back, one left.
		[Fact]
		public void AHealCapsuleSetInTheCampHealsTheDogInTheDungeon()
		{
			var run = ToQuest030(r =>
			{
				for (int i = 0; i < 2; i++) Bag(r).SendToInventoryAutoDivide((dynamic)Activator.CreateInstance(r.T("Dogs.Item.ItemEntity"), "DOID_HEAL_CAPSULE", null));
				r.Press(Down, Enter, Enter);	// the Dog House (under Quests), Equip
				Assert.True(Is(r, "WEAPON_EQUIP"));
				r.Press(Down, Down, Down, Down, Down, Enter, Enter);	// the first item slot (after the weapons, body and collar), the capsule
				Assert.Equal("DOID_HEAL_CAPSULE", (string)Pc(r).GetEquipDisposableItemId((dynamic)Enum.Parse(r.T("Dogs.Character.CharacterEntity+DisposableItemSlot"), "UP")));
				r.Press("Cancel KeyBoard", "Cancel KeyBoard", "Cursor Up");	// back to the camp menu's Quest
				Assert.True(Is(r, "CAMP_ROOT"));
			}, "SF_CAMP_OPEN_DOGHOUSE");
			var shown = (List<string>)run.Call("UnityEngine.EngineHost", "ScreenText");
			Assert.Contains("_itemName: Heal Capsule", shown);	// the item HUD's upper plate
			Assert.Contains("_itemCount: 2", shown);
			var pc = Pc(run);
			pc.Hp = (int)pc.GetMaxHp() - 50;
			run.Press("DisposableItemUse00");
			Assert.Contains("_itemCount: 1", (List<string>)run.Call("UnityEngine.EngineHost", "ScreenText"));
			Assert.Equal((int)pc.GetMaxHp() - 20, (int)pc.Hp);
			Assert.Equal(1, (int)Bag(run).GetStackInventoryCount("DOID_HEAL_CAPSULE"));
		}

		// The main menu's Items lists the bag, the focused item described beside; an item's Use,
		// once confirmed, takes effect on the dog: a heal capsule gives 30 HP back.
		[Fact]
		public void TheItemMenuUsesAHealCapsule()
		{
			var run = ToQuest030(r => Bag(r).SendToInventoryAutoDivide((dynamic)Activator.CreateInstance(r.T("Dogs.Item.ItemEntity"), "DOID_HEAL_CAPSULE", null)));
			var pc = Pc(run);
			pc.Hp = (int)pc.GetMaxHp() - 50;
			run.Press("OpenMainMenu", Down, Enter);	// Items
			Assert.True(Is(run, "ITEM"));
			var shown = (List<string>)run.Call("UnityEngine.EngineHost", "ScreenText");
			Assert.Contains("_textSelected: Heal Capsule×1", shown);
			Assert.Contains("_description: Restores 30 HP.", shown);
			Assert.DoesNotContain(shown, l => l.EndsWith("textMasterID is Empty"));	// every text its own, the other kinds' lanes hidden
			run.Press(Enter, Enter);	// the capsule: Use, Set, Throw Away; Use
			Assert.True(Menus(run).IsDialogOpen());
			run.Press(Left, Enter);	// Yes
			Assert.Equal((int)pc.GetMaxHp() - 20, (int)pc.Hp);
			Assert.Equal(0, (int)Bag(run).GetStackInventoryCount("DOID_HEAL_CAPSULE"));
		}

		// The camp's Storage stores a cannon from the bag and gives it back.
		[Fact]
		public void TheCampsStorageKeepsACannonAndGivesItBack()
		{
			var run = ToTheCamp("SF_CAMP_OPEN_STORAGE");
			var cannon = Activator.CreateInstance(run.T("Dogs.Item.ItemEntity"), "WP_CANNON_01", null);
			Bag(run).SendToInventory((dynamic)cannon);
			run.Press(Down, Enter);	// Storage (under Quests)
			Assert.True(Is(run, "ITEM_STORAGE"));
			run.Press(Enter);	// Store: the bag's items, the first focused and described
			var shown = (List<string>)run.Call("UnityEngine.EngineHost", "ScreenText");
			Assert.Contains("_textSelected: Main Cannon", shown);
			Assert.Contains("_name: Main Cannon", shown);
			run.Press(Enter);	// the cannon goes in
			Assert.Equal((0, 1), ((int)Bag(run).GetInventoryItemCount(), (int)Bag(run).GetStorageItemCount()));
			run.Press("Cancel KeyBoard", Down, Enter, Enter);	// back, Take Out, the cannon
			Assert.Equal((1, 0), ((int)Bag(run).GetInventoryItemCount(), (int)Bag(run).GetStorageItemCount()));
			Assert.Contains(cannon, ((IEnumerable)Bag(run).GetInventoryItems()).Cast<object>());
		}

		// With the bag full, QUEST_030's reward (a machine gun) cannot go in: the result opens the
		// item management screen, where an item thrown away makes room for it.
		[Fact]
		public void AFullBagAtTheRewardOpensTheItemManagementScreen()
		{
			var run = ToQuest030(r =>
			{
				while (!(bool)Bag(r).IsInventoryMax()) Bag(r).SendToInventory((dynamic)Activator.CreateInstance(r.T("Dogs.Item.ItemEntity"), "PR_BODY_01", null));
			});
			int held = (int)Bag(run).GetInventoryItemCount();
			DogsQuestClearTests.WalkTo(run, run.Find("Dogs.Map.GoalPoint"));
			run.Press(Interact, Left, Enter);	// "Complete the quest?" Yes
			run.Run(300);
			Assert.Equal("Result", run.Scene);
			run.Press(Enter, Enter);	// the rewards, handed over
			Assert.True(Is(run, "INVENTORY_MANAGEMENT"));
			var shown = (List<string>)run.Call("UnityEngine.EngineHost", "ScreenText");
			Assert.Contains("_textSelected: Cloth Vest", shown);	// the bag's items, the first focused beside the new one
			Assert.Contains("_name: Machine Gun", shown);
			run.Press(Enter, Left, Enter);	// the first vest, "Throw it away for the machine gun?" Yes
			Assert.False(Is(run, "INVENTORY_MANAGEMENT"));
			var bag = ((IEnumerable)Bag(run).GetInventoryItems()).Cast<dynamic>().Select(i => (string)i.ItemId).ToList();
			Assert.Equal(held, bag.Count);
			Assert.Equal(held - 1, bag.Count(i => i == "PR_BODY_01"));
			Assert.Contains("WP_MG_01", bag);
		}

		// A supplier's entries of rate 0 come every time ("[2]" twice, "GOLD-a-b" as a and b and
		// all between); its count rates pick how many of the rest are drawn, each once at most.
		// An unknown supplier gives nothing.
		[Fact]
		public void ASuppliersSureEntriesAlwaysComeAndItsCountRatesDrawTheRest()
		{
			World.Dogs();
			var counts = new HashSet<int>();
			for (int seed = 0; seed < 40; seed++)
			{
				UnityEngine.Random.InitState(seed);
				global::Dogs.Core.ItemSupplier.Supply("IS_BOX_030", out int gold, out string[] ids);	// counts [0, 100]: one more
				Assert.InRange(gold, 50, 100);
				Assert.Equal(4, ids.Length);
				Assert.True(ids.Count(i => i == "LOT_WEAPON_01") >= 1 && ids.Count(i => i == "LOT_DISPOSABLE_01") >= 2);
				global::Dogs.Core.ItemSupplier.Supply("IS_EC00003", out gold, out ids);	// counts [50, 50]: none or one more
				Assert.InRange(gold, 20, 40);
				Assert.Contains("LOT_DISPOSABLE_01", ids);
				counts.Add(ids.Length);
			}
			Assert.Equal(new[] { 1, 2 }, counts.OrderBy(c => c));
			global::Dogs.Core.ItemSupplier.Supply("IS_NONE", out int none, out string[] nothing);
			Assert.Equal((0, 0), (none, nothing.Length));
		}

		// The cave king's supplier draws one of its two weighted lots or, by its count rates
		// [0, 60, 40], both: each draw picks among the lots still left, so two draws give both.
		[Fact]
		public void ASuppliersSecondDrawPicksFromTheLotsStillLeft()
		{
			World.Dogs();
			int both = 0;
			for (int seed = 0; seed < 100; seed++)
			{
				UnityEngine.Random.InitState(seed);
				global::Dogs.Core.ItemSupplier.Supply("IS_EC00010", out int gold, out string[] ids);
				Assert.InRange(ids.Length, 1, 2);
				if (ids.Length == 2) both++;
			}
			Assert.InRange(both, 30, 50);
		}

		// A lottery draws its base item from its base lottery's rows by rate, and a mod for each of
		// its mod lotteries up to the item's rarity, the empty outcome included unless it is
		// barred; a fixed lottery gives its item with its own mods.
		[Fact]
		public void ALotteryDrawsItsBaseItemAndModsFromItsRows()
		{
			World.Dogs();
			var items = new HashSet<string>();
			var mods = new HashSet<string>();
			for (int seed = 0; seed < 60; seed++)
			{
				UnityEngine.Random.InitState(seed);
				var item = global::Dogs.Item.ItemLotUtils.CreateLotItem("LOT_WEAPON_01");
				items.Add(item.ItemId);
				Assert.InRange(item.GetModEntitys().Count, 0, 1);
				mods.Add(item.GetModEntitys().Count == 0 ? "" : item.GetModEntitys()[0].ModId);
				Assert.NotEqual("", global::Dogs.Item.ItemLotUtils.LotMod("ML_WEAPON_01", int.MinValue, false));
			}
			Assert.Equal(new[] { "WP_CANNON_01", "WP_MG_01" }, items.OrderBy(i => i));
			Assert.Equal(new[] { "", "MOD_ADD_DAMAGE_01", "MOD_QUICK_RELOAD_01" }, mods.OrderBy(m => m));
			var fix = global::Dogs.Item.ItemLotUtils.CreateFixItem("FIX_MG_01");
			Assert.Equal(("WP_MG_01", "MOD_QUICK_RELOAD_01"), (fix.ItemId, Assert.Single(fix.GetModEntitys()).ModId));
		}

		// A slot holds one item or one kind of stacked item: a full bag refuses another item but
		// still takes more of a kind it holds.
		[Fact]
		public void AFullBagTakesMoreOfAKindItHoldsButNoNewItem()
		{
			World.Dogs();
			var bag = new Garvaren.UI.InventoryBox();
			bag.Initialize(3);
			bag.SendToStackInventory(new global::Dogs.Item.ItemEntity("DOID_HEAL_CAPSULE"));
			Assert.True(bag.SendToInventory(new global::Dogs.Item.ItemEntity("PR_BODY_01")));
			Assert.True(bag.SendToInventory(new global::Dogs.Item.ItemEntity("PR_BODY_01")));
			Assert.True(bag.IsInventoryMax());
			Assert.False(bag.SendToInventory(new global::Dogs.Item.ItemEntity("WP_MG_01")));
			bag.SendToStackInventory(new global::Dogs.Item.ItemEntity("DOID_HEAL_CAPSULE"));
			Assert.Equal((3, 2), (bag.GetInventoryItemCount(), bag.GetStackInventoryCount("DOID_HEAL_CAPSULE")));
		}

		// The item lot screen (the debug menu's last row, Item lottery) lists the lotteries;
		// deciding one draws an item from it into the bag and describes it; Function2 shows a
		// lottery's odds, which cancel closes.
		[Fact]
		public void TheItemLotScreenDrawsALotteryIntoTheBag()
		{
			var run = ToQuest030();
			run.Press("DebugMenu", Down, Down, Down, Down, Down, Down, Down, Enter);
			Assert.True(Is(run, "ITEM_LOT"));
			var shown = (List<string>)run.Call("UnityEngine.EngineHost", "ScreenText");
			Assert.Contains("_textNormal: LOT_DISPOSABLE_01", shown);
			Assert.Contains("_textNormal: LOT_WEAPON_01", shown);
			var lots = ((IEnumerable)((dynamic)run.Get("Dogs.Core.MasterManager", "ItemLotteries")).List).Cast<dynamic>().Select(l => (string)l.Id).ToList();
			for (int i = 0; i < lots.IndexOf("LOT_DISPOSABLE_01"); i++) run.Press(Down);
			run.Press(Enter);
			var drawn = Assert.Single(((IEnumerable)Bag(run).GetAllInventoryInfo()).Cast<dynamic>());	// the bag's rows as the Items menu lists them
			Assert.Contains((string)drawn.id, new[] { "DOID_HEAL_CAPSULE", "DOID_BURN_HEAL" });
			Assert.Contains("_name: " + drawn.name, (List<string>)run.Call("UnityEngine.EngineHost", "ScreenText"));
			run.Press(Enter, Down, "Function2");	// the description put away; LOT_WEAPON_01's odds
			Assert.True(Is(run, "LOTTERY_DESCRIPTION"));
			shown = (List<string>)run.Call("UnityEngine.EngineHost", "ScreenText");
			Assert.Contains("_baseItmeLotTexts: Main Cannon(50.00%) / Machine Gun(50.00%) /", shown);	// a line each
			Assert.Contains("_modLotTexts0: はずれ (60.00%) / Damage +5 (25.00%) / Quick Reload (15.00%) /", shown);
			Assert.Contains("_modLotTitles0: ML_WEAPON_01", shown);
			run.Press("Cancel KeyBoard");
			Assert.True(Is(run, "ITEM_LOT"));
		}
	}
}
