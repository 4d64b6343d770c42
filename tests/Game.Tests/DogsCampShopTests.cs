using System.Linq;
using System.Reflection;
using Dogs.Core;
using Garvaren.Core;
using Garvaren.UI;
using Xunit;

namespace Game.Tests
{
	// The Dogs camp's other shops: the exchange trades an item for dog tags (counted in a flag) and
	// refuses a trade the tags do not cover; the customize shop works on an item's mods for tickets.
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

		[Fact]
		public void TheExchangeTradesTagsForAnItemAndRefusesWhenTheyAreShort()
		{
			DogsShopTests.ToTheCamp(0);
			FlagManager.SetFlag(Tags, 5);
			// Shop (under Quests); Exchange (under Buy, Sell); its first offer, the machine gun for 3 tags; Yes
			DogsShopTests.Press(Down, Enter, Down, Down, Enter, Enter, Left, Enter);
			Assert.Equal(2, FlagManager.GetIntegerFlag(Tags));
			Assert.Single(DogsShopTests.Bag.GetInventoryItems(), i => i.ItemId == "WP_MG_01");

			// again: two tags do not cover it
			DogsShopTests.Press(Enter);
			Assert.Equal(UiUtils.GetTextMessageMaster("SHOP_MENU_EXCHANGE_DIALOG_ITEM_SHORTAGE"), Dialog());
			DogsShopTests.Press(Enter);
			Assert.False(MenuManager.Instance.IsDialogOpen());
			Assert.Equal(2, FlagManager.GetIntegerFlag(Tags));
			Assert.Single(DogsShopTests.Bag.GetInventoryItems(), i => i.ItemId == "WP_MG_01");
		}
	}
}
