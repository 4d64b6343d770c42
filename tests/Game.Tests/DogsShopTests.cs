using System.Collections.Generic;
using Dogs.Core;
using Dogs.Item;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The Dogs camp shop: after New Game, with the first quest done, the camp menu's shop sells an
	// item for its price in gold into the bag (or the storage) and buys it back for gold; and the rules it rests on.
	[Collection("EngineHost")]
	public class DogsShopTests
	{
		const string Enter = "Decide KeyBoard", Back = "Cancel KeyBoard", Down = "Cursor Down", Left = "Cursor Left";

		// The program from its start through New Game; as the camp loads, the state the first quest
		// leaves (quest done, shop open, a reward in gold, and the camp's other menus that are asked
		// for opened) is put in through the game's own calls.
		internal static void ToTheCamp(int gold, params string[] open)
		{
			World.DogsToTheCamp("dogs-shop", () =>
			{
				FlagManager.SetFlag("SF_QUEST_000", 3);
				FlagManager.SetFlag("SF_CAMP_OPEN_SHOP", 1);
				GameManager.AddGold(gold);
				foreach (var flag in open) FlagManager.SetFlag(flag, 1);
			});
			Assert.Equal("Camp", SceneManager.GetActiveScene().name);
			Assert.True(MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.CAMP_ROOT));
		}

		internal static void Press(params string[] buttons)
		{
			foreach (var b in buttons) { EngineHost.QueueButtons(new[] { b }); EngineHost.Run(30); }
		}

		internal static InventoryManager Bag => Singleton<InventoryManager>.Instance;

		// Camp menu: Quest, Shop, ...; shop: Buy, Sell, ...; buy: Weapons first, the Main Cannon (100 G) first.
		static readonly string[] ToTheCannon = { Down, Enter, Enter, Enter, Enter };

		[Fact]
		public void TheShopSellsTheCannonForItsPriceAndBuysItBackForHalf()
		{
			ToTheCamp(300, "SF_CAMP_EVENT_STORAGE");
			var faults = new List<string>();
			Application.LogCallback seen = (m, st, t) => { if (t == LogType.Exception) faults.Add(m); };
			Application.logMessageReceived += seen;
			try
			{
				Press(ToTheCannon);
				Assert.Contains("_menuTitle: " + MasterManager.MessageTexts.Find("SHOP_MENU_BUY").Text, EngineHost.ScreenText());
				Press(Left, Enter);	// the dialog's Yes
				Assert.Equal(200, GameManager.Gold);
				var cannon = Assert.Single(Bag.GetInventoryItems(), i => i.ItemId == "WP_CANNON_01");
				Press(Back, Down, Down, Down, Enter, Enter);	// Disposables, the first: its count dialog
				var shown = EngineHost.ScreenText();
				Assert.Contains(shown, l => l.StartsWith("_textMessage: ") && l.EndsWith(MasterManager.MessageTexts.Find("SHOP_MENU_BUY_DIALOG").Text));
				Assert.Contains("_textValue: 1", shown);
				Assert.DoesNotContain(shown, l => l.EndsWith("textMasterID is Empty"));
				Press(Back);	// closes it
				Press(Back, Back, Down, Enter, Enter, Enter, Left, Enter);	// back to the shop, Sell, the bag, the cannon, Yes
				Assert.Equal(250, GameManager.Gold);
				Assert.DoesNotContain(cannon, Bag.GetInventoryItems());
				Assert.True(MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.SHOP_SELL));
				Press(Back, Back, Down, Enter, Enter, Enter, Enter);	// the shop's Buy to storage (after Sell), Disposables (kept), the first, its count 1
				Assert.Contains("_menuTitle: " + MasterManager.MessageTexts.Find("SHOP_MENU_BUY_TO_STORAGE").Text, EngineHost.ScreenText());
				Assert.Equal((230, 1), (GameManager.Gold, Bag.GetStackStorageCount("DOID_MODTICKET")));
			}
			finally { Application.logMessageReceived -= seen; }
			Assert.Empty(faults);
		}

		// A buy the shop refuses shows why, in an OK dialog, and takes neither gold nor a slot.
		[Theory]
		[InlineData(99, false, "SHOP_MENU_EMPTYGOLD")]
		[InlineData(300, true, "INVENTORY_FULL")]
		public void ABuyTheShopRefusesKeepsGoldAndBag(int gold, bool fullBag, string why)
		{
			ToTheCamp(gold);
			if (fullBag) while (!Bag.IsInventoryMax()) Bag.SendToInventory(new ItemEntity("PR_BODY_01"));
			int held = Bag.GetInventoryItemCount();
			Press(ToTheCannon);
			var dialog = (MenuDialog)typeof(MenuManager).GetField("_activeDialog", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(MenuManager.Instance);
			Assert.Equal(MenuManager.MenuID.DIALOG_OK, dialog.GetMenuID());
			var text = (MenuText)typeof(MenuDialog).GetField("_textMessage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog);
			Assert.Equal(MasterManager.MessageTexts.Find(why).Text, text.text);
			Press(Left, Enter);
			Assert.False(MenuManager.Instance.IsDialogOpen());
			Assert.Equal(gold, GameManager.Gold);
			Assert.Equal(held, Bag.GetInventoryItemCount());
			Assert.DoesNotContain(Bag.GetInventoryItems(), i => i.ItemId == "WP_CANNON_01");
		}

		// A row whose fixed lot names no lottery makes no item: its buy takes no gold either.
		[Fact]
		public void ABuyWhoseLotMakesNoItemKeepsTheGold()
		{
			ToTheCamp(300);
			var rows = (List<Dogs.Master.MmShop.ShopItem>)MasterManager.MmShops.Find("DEFAULT_SHOP_ID").ShopItems;
			rows.Insert(0, new Dogs.Master.MmShop.ShopItem("WP_CANNON_01", 1, "", "", "FIX_NOT_IN_ANY_LOTTERY", 0));
			Press(ToTheCannon);
			Press(Left, Enter);	// the dialog's Yes
			Assert.Equal(300, GameManager.Gold);
			Assert.DoesNotContain(Bag.GetInventoryItems(), i => i.ItemId == "WP_CANNON_01");
		}

		// The sell price: the item's price times DOGS_SALE_CORRECTION (0.5), raised by the mods' total
		// score as a percentage (a score of 20 gives 1.2).
		[Fact]
		public void AnItemsModsRaiseItsSellPriceByTheirScore()
		{
			World.Dogs("ShopSell");
			var cannon = new ItemEntity("WP_CANNON_01");
			cannon.AddModEntity(new ModEntity("MOD_TEST_20"));
			Assert.Equal(60, UiUtils.GetSellPrice(cannon));
		}
	}
}
