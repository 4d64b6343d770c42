using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dogs.Core;
using Dogs.Item;
using Dogs.Map;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// Items in the Dogs game: in QUEST_030's cave (open once the cave quest is cleared) the enemy's
	// kill and the treasure box drop items and gold that go into the bag; in the camp a weapon from
	// the bag is equipped; and the lottery and bag rules under them.
	[Collection("EngineHost")]
	public class DogsItemTests
	{
		const string Enter = "Decide KeyBoard", Back = "Cancel KeyBoard", Down = "Cursor Down", Left = "Cursor Left",
			FireCannon = "Fire Right KeyBoard", Interact = "Interact KeyBoard";

		static InventoryManager Bag => Singleton<InventoryManager>.Instance;

		// The program from its start through New Game; as the camp loads, the state the first two
		// quests leave is put in through the game's own calls.
		static void ToTheCamp()
		{
			World.DogsToTheCamp("dogs-item", () =>
			{
				FlagManager.SetFlag("SF_QUEST_000", 3);
				FlagManager.SetFlag("SF_QUEST_010", 3);
			});
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
		}

		// The dungeon's state, through its manager (internal to the game).
		static object Dungeon(string method) => typeof(TreasureBox).Assembly.GetType("Dogs.Map.DungeonManager").GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, null);

		static void Press(params string[] buttons)
		{
			foreach (var b in buttons) { EngineHost.QueueButtons(new[] { b }); EngineHost.Run(30); }
		}

		// Camp menu: Quest; the cursor down to QUEST_030 in the list; "Set off?" Yes.
		static void SetOffToQuest030()
		{
			Press(Enter);
			var menu = UnityEngine.Object.FindObjectOfType<CampMenuQuest>();
			var list = (System.Collections.IList)typeof(CampMenuQuest).GetField("_listParameterQuest", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
			int at = list.Cast<CampMenuQuest.MenuListModuleParamQuest>().ToList().FindIndex(q => q.questID == "QUEST_030");
			Assert.True(at >= 0);
			for (int i = 0; i < at; i++) Press(Down);
			Press(Enter, Left, Enter);
			EngineHost.Run(600);
			Assert.Equal(("dungeon", "QUEST_030"), (SceneManager.GetActiveScene().name, (string)Dungeon("GetLastPlayDungeonQuestID")));
		}

		// The player walks the dog with the move stick (one push a frame) until it stands at the spot.
		static void WalkTo(Vector3 to)
		{
			var dog = GameManager.GetPlayerGameObject(0).transform;
			for (int i = 0; i < 3000; i++)
			{
				var d = to - dog.position;
				if (Math.Abs(d.x) < 0.3f && Math.Abs(d.z) < 0.3f) return;
				EngineHost.QueueButtons(new[] { Math.Abs(d.x) >= 0.3f ? (d.x > 0 ? "+Move Horizontal" : "-Move Horizontal") : (d.z > 0 ? "+Move Vertical" : "-Move Vertical") });
				EngineHost.Run(1);
			}
			Assert.Fail("the dog did not reach " + to);
		}

		static List<DropItem> Drops() => ((List<GameObject>)Dungeon("GetAllDropItem")).Where(d => d != null).Select(d => d.GetComponent<DropItem>()).ToList();

		// Walks to each drop and takes it (money on touch, the rest with the interact button); gives
		// what the item-get HUD showed on the way.
		static HashSet<string> TakeAll(List<DropItem> drops)
		{
			var shown = new HashSet<string>();
			foreach (var d in drops)
			{
				if (d == null) continue;
				WalkTo(d.transform.position);
				for (int i = 0; i < 5 && d != null; i++)	// the press takes whichever of the drops there the dog faces
				{
					Press(Interact);
					shown.UnionWith(HudLines());
					if (MenuManager.Instance.IsActiveTutorialWindow()) Press(Enter);	// the first heal capsule's tutorial
				}
				Assert.True(d == null, d?.GetItemEntity().ItemId);
			}
			return shown;
		}

		static IEnumerable<string> HudLines() => UnityEngine.Object.FindObjectOfType<ItemGetHudController>().GetComponentsInChildren<ItemGetPlate>().Select(p => p.GetComponentInChildren<MenuText>().text);

		// QUEST_030's enemy drops from IS_EC00003: one item of LOT_DISPOSABLE_01 and 20-40 gold for
		// sure, and maybe a second item; its treasure box, from IS_BOX_030, a weapon of LOT_WEAPON_01,
		// two disposables and 50-100 gold for sure, and one more of either. Taken, the items are in
		// the bag, the gold in the purse, and the item-get HUD names each.
		[Fact]
		public void TheCaveEnemysKillAndTreasureBoxDropItemsAndGoldThatGoIntoTheBag()
		{
			ToTheCamp();
			var cannon = new ItemEntity("WP_CANNON_01");
			Bag.SendToInventory(cannon);
			GameManager.GetActivePc().Equip(Dogs.Character.CharacterEntity.EquipSlot.WEAPON_CENTER, cannon);
			SetOffToQuest030();
			var enemy = UnityEngine.Object.FindObjectOfType<Dogs.Character.EnemyBrain>();
			Assert.Equal("EC00003", enemy.GetEntity().CharacterId);
			for (int i = 0; i < 10 && UnityEngine.Object.FindObjectOfType<Dogs.Character.EnemyBrain>() != null; i++) { Press(FireCannon); EngineHost.Run(120); }

			var drops = Drops();
			var money = Assert.Single(drops, d => d is DropItemMoney).GetItemEntity();
			Assert.InRange(money.Count, 20, 40);
			var items = drops.Where(d => !(d is DropItemMoney)).Select(d => d.GetItemEntity()).Where(i => i.ItemId != "DOID_EXTEND_ITEM_025").ToList();
			Assert.InRange(items.Count, 1, 2);
			Assert.Contains(items, i => i.ItemId is "DOID_HEAL_CAPSULE" or "DOID_BURN_HEAL");
			int gold = GameManager.Gold;
			var shown = TakeAll(drops);
			Assert.Equal(gold + money.Count, GameManager.Gold);
			foreach (var i in items.Where(i => i.ItemType == Dogs.Master.ItemType.DISPOSABLE))
				Assert.True(Bag.GetStackInventoryCount(i.ItemId) >= 1);
			Assert.Contains(items[0].PublicName + " obtained", shown);

			var box = UnityEngine.Object.FindObjectOfType<TreasureBox>();
			WalkTo(box.transform.position);
			gold = GameManager.Gold;
			Press(Interact);
			Assert.True(box.IsOpen());
			drops = Drops();
			items = drops.Where(d => !(d is DropItemMoney)).Select(d => d.GetItemEntity()).Where(i => i.ItemId != "DOID_EXTEND_ITEM_025").ToList();
			Assert.Equal(4, items.Count);
			var weapons = items.Where(i => i.ItemType == Dogs.Master.ItemType.WEAPON).ToList();
			Assert.InRange(weapons.Count, 1, 2);
			TakeAll(drops);
			Assert.InRange(GameManager.Gold - gold, 50, 100);	// the money lands at the dog's feet and is taken at once
			Assert.All(weapons, w => Assert.Contains(w, Bag.GetInventoryItems()));
		}

		// In a quest after the first, the main menu opens on Equip, Items and Give Up, with the
		// quest's description beside; giving up (Yes) takes the dog back to the camp, the quest not
		// cleared.
		[Fact]
		public void TheDungeonsMainMenuShowsTheQuestAndGivesItUp()
		{
			ToTheCamp();
			SetOffToQuest030();
			Press("OpenMainMenu");
			Assert.True(MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.ROOT));
			var texts = UnityEngine.Object.FindObjectOfType<QuestDescription>().GetComponentsInChildren<MenuText>().Select(t => t.text).ToList();
			Assert.Contains("Cave Crawler", texts);
			Press(Down, Down, Enter);	// Give Up
			Assert.True(MenuManager.Instance.IsDialogOpen());
			Press(Left, Enter);	// Yes
			EngineHost.Run(600);
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
			Assert.True(FlagManager.GetIntegerFlag("SF_QUEST_030") < 3);
		}
	}
}
