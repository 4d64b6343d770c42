using System.Linq;
using System.Reflection;
using Dogs.Core;
using Dogs.Item;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The Dogs camp's other shops: the exchange trades an item for dog tags (counted in a flag) and
	// refuses a trade the tags do not cover; the customize shop re-rolls an item's mods for a ticket
	// and gold (refused without the ticket) and ranks a mod up for a stone.
	[Collection("EngineHost")]
	public class DogsCampShopTests
	{
		const string Enter = "Decide KeyBoard", Down = "Cursor Down", Left = "Cursor Left";
		const string Tags = "SF_EXTEND_FLAG_007";

		static string Dialog()
		{
			const BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
			var dialog = (MenuDialog)typeof(MenuManager).GetField("_activeDialog", own).GetValue(MenuManager.Instance);
			return ((MenuText)typeof(MenuDialog).GetField("_textMessage", own).GetValue(dialog)).text;
		}

		// The dog tag that QUEST_030's treasure box drops (DOGTAG_DROP: 100 %) is taken by holding the
		// interact button away from the other drops; back at the camp the exchange trades it for the
		// collar (one tag), then refuses. A run of its own: the way into the dungeon saves the game.
		[Fact]
		public void TheExchangeTradesATagFromTheCaveForACollarAndRefusesWhenTheyAreShort()
		{
			var run = DogsItemTests.ToTheCamp("SF_CAMP_OPEN_SHOP");
			// Quests; Treasure Hunt (second); "Set off?" Yes; its clear-terms tutorial; to the box, open it
			run.Act(Enter, Down, Enter, Left, Enter, "-@10", Enter, "+Move Horizontal@0.8", "+Move Vertical@3.2", "Interact KeyBoard");
			Assert.True(run.Find("Dogs.Map.TreasureBox").IsOpen());
			run.Act("-@1", "-Move Vertical@1.5", "Interact KeyBoard@1");
			Assert.Equal(1, run.Flag(Tags));

			// the main menu's Give Up, Yes; at the camp: Shop (under Quests), Exchange, the collar (third), Yes
			run.Act("OpenMainMenu", "-@1", Down, Down, Enter, Left, Enter, "-@8");
			Assert.Equal("Camp", run.Scene);
			run.Act(Down, Enter, Down, Down, Enter, Down, Down, Enter, Left, Enter);
			Assert.Equal(0, run.Flag(Tags));
			dynamic bag = run.Find("Garvaren.UI.InventoryManager");
			System.Func<int> collars = () => ((System.Collections.IEnumerable)bag.GetInventoryItems()).Cast<dynamic>().Count(i => i.ItemId == "CL_COLLAR_01");
			Assert.Equal(1, collars());

			// again: no tag left
			run.Act(Enter);
			Assert.Equal((string)run.Call("Garvaren.UI.UiUtils", "GetTextMessageMaster", "SHOP_MENU_EXCHANGE_DIALOG_ITEM_SHORTAGE"), DogsQuestBoardTests.Dialog(run));
			run.Act(Enter);
			Assert.False((bool)run.Find("Garvaren.UI.MenuManager").IsDialogOpen());
			Assert.Equal(1, collars());
		}

		static int Held(string id) => DogsShopTests.Bag.GetStackInventoryCount(id);

		// Moves a list's cursor down to a row and chooses it.
		static void Choose(MenuListModule list, string row)
		{
			for (int i = 0; i < 10 && list.GetComponent<MenuCursorBase>().Current.name != "Factor:" + row; i++) DogsShopTests.Press(Down);
			DogsShopTests.Press(Enter);
		}

		[Fact]
		public void TheCustomizeShopRerollsModsForATicketAndGoldAndRanksAModUp()
		{
			DogsShopTests.ToTheCamp(100, "SF_CAMP_OPEN_CUSTOMIZE_SHOP", "SF_EXTEND_FLAG_006");
			var cannon = new ItemEntity("WP_CANNON_01");
			var gun = new ItemEntity("WP_MG_01");
			gun.AddModEntity(new ModEntity("MOD_ATTACK_LV1"));
			DogsShopTests.Bag.SendToInventory(cannon);
			DogsShopTests.Bag.SendToInventory(gun);
			DogsShopTests.Bag.SendToStackInventory(new ItemEntity("DOID_MODTICKET"));
			DogsShopTests.Bag.SendToStackInventory(new ItemEntity("DOID_EXTEND_ITEM_024"));

			// Customize (under Quests, Shop); re-roll the mods; the cannon: half its price (100 G) and a ticket
			DogsShopTests.Press(Down, Down, Enter, Enter);
			var shop = Object.FindObjectOfType<CustomizeShopMenu>();
			var items = (MenuListModule)typeof(CustomizeShopMenu).GetField("_menuListModule", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(shop);
			Choose(items, (string)cannon.PublicName);
			DogsShopTests.Press(Left, Enter);
			Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.ITEM_COMPARE), 60 * 5));
			Assert.Single(cannon.GetModEntitys());
			Assert.Equal(50, GameManager.Gold);
			Assert.Equal(0, Held("DOID_MODTICKET"));

			// again, with no ticket left: refused
			DogsShopTests.Press("Cancel KeyBoard");
			Choose(items, (string)cannon.PublicName);
			Assert.Equal(UiUtils.GetTextSwapStrings(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_ITEM"), (string)MasterManager.Items.Find("DOID_MODTICKET").PublicName), Dialog());
			DogsShopTests.Press(Enter, "Cancel KeyBoard");
			Assert.Single(cannon.GetModEntitys());
			Assert.Equal(50, GameManager.Gold);

			// rank up (second): the machine gun's mod, its first slot, for a stone
			DogsShopTests.Press(Down, Enter);
			Choose(items, (string)gun.PublicName);
			DogsShopTests.Press(Enter, Left, Enter);
			Assert.True(EngineHost.RunUntil(() => MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.ITEM_COMPARE), 60 * 5));
			Assert.Equal("MOD_ATTACK_LV2", Assert.Single(gun.GetModEntitys()).ModId);
			Assert.Equal(0, Held("DOID_EXTEND_ITEM_024"));
			Assert.Equal(50, GameManager.Gold);
		}
	}
}
