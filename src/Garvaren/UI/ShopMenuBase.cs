/*
 * Base class for shop menus. It holds the UI references bound in the inspector, a list of
 * ShopParameter rows, and helpers that fill the item description and the held and stored counts
 * for disposable items. OnTradeComplete sets a flag that derived menus can read. MenuIn and
 * MenuOut both pass control straight back to MenuManager.
 */
using System.Collections.Generic;
using System.Text;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;
using Garvaren.Core;
using TMPro;
using UnityEngine;

namespace Garvaren.UI;

public class ShopMenuBase : MenuSequenceBase
{
	/// <summary>
	/// Data for one row of the shop list, kept in _listShopParameter.
	/// </summary>
	public class ShopParameter : MenuListModuleParameterBase
	{
		public string name;

		public string id;

		public int price;

		public int capacity;

		public int maxItemCount;

		public string fixLotId;

		public int exchangeItemNum;

		public ItemType itemType;

		public ItemEntity itemEntityForDescriptionWithMod;

		public InventoryManager.InventoryInfo info;
	}

	protected int _selectedItemID;

	/// <summary>
	/// Set to true by OnTradeComplete; nothing in this class sets it back to false.
	/// </summary>
	protected bool _isItemListResume;

	[SerializeField]
	[Header("商品情報ルート")]
	protected GameObject _shopInfomationRoot;

	[SerializeField]
	[Header("アイテム詳細表示プレハブ")]
	protected DogsItemDescription _itemDescription;

	[SerializeField]
	[Header("価格テキスト")]
	protected MenuText _price;

	[SerializeField]
	[Header("総売却額")]
	protected MenuText _priceSum;

	[SerializeField]
	[Header("総売却額オブジェクトルート")]
	protected GameObject _priceSumRoot;

	[SerializeField]
	[Header("消耗品数表示ルート")]
	protected GameObject _disposableItemCountRoot;

	[SerializeField]
	[Header("消耗品手持ち数")]
	protected MenuText _disposableItemInventoryCount;

	[SerializeField]
	[Header("消耗品倉庫格納数")]
	protected MenuText _disposableItemStorageCount;

	[SerializeField]
	[Header("ソート順表テキストルート")]
	protected GameObject _sortTitle;

	[SerializeField]
	[Header("ソート順表テキスト")]
	protected MenuText _sortTitleText;

	[SerializeField]
	[Header("インベトリ現在数")]
	protected MenuText _inventoryCount;

	[SerializeField]
	[Header("メニュー出し入れアニメーター")]
	protected Animator _menuInOutAnimator;

	protected UiUtils.SortType _sortType;

	[SerializeField]
	[Header("リストの表示位置調整コンポーネント")]
	protected MenuListPosition _menuListPosition;

	protected const int _linupCount = 11;

	protected const string saveItemId = "DOID_EXTEND_ITEM_020";

	protected const string saveItemBuyCountFlagId = "SF_EXTEND_FLAG_002";

	protected List<ShopParameter> _listShopParameter = new List<ShopParameter>();

	/// <summary>
	/// Reused across calls to SetBelongingDisposableItemCount, which clears it first so text from
	/// an earlier call is not carried over.
	/// </summary>
	private StringBuilder stringBuilder = new StringBuilder();

	private static readonly string slash = "/";

	protected static readonly string shopDoneSe = "DUMMY";

	/// <summary>
	/// Public and static, so it can be read without a shop instance; it has ten entries in
	/// ascending order.
	/// </summary>
	public static readonly int[] saveItemPriceTable = new int[10] { 10000, 20000, 30000, 50000, 100000, 150000, 200000, 400000, 600000, 1000000 };

	protected void SetItemDescription(MmItem.Param item)
	{
		_itemDescription.SetItemDescription(item, descriptionVisible: true);
	}

	protected void SetItemDescription(ItemEntity item)
	{
		_itemDescription.SetItemDescription(item, descriptionVisible: true);
	}

	protected void SetBelongingDisposableItemCount(string itemId)
	{
		stringBuilder.Clear();
		int stackInventoryCount =Singleton<InventoryManager>.Instance.GetStackInventoryCount(itemId);
		int maxItemCount = MasterManager.Items.Find(itemId).MaxItemCount;
		int stackStorageCount =Singleton<InventoryManager>.Instance.GetStackStorageCount(itemId);
		// Example: with 3 held and a master maximum of 99, the text is "3/99"; the storage count
		// is shown alone as a plain number.
		stringBuilder.Append(stackInventoryCount);
		stringBuilder.Append(slash);
		stringBuilder.Append(maxItemCount);
		_disposableItemInventoryCount.SetText(stringBuilder.ToString());
		_disposableItemStorageCount.SetText(stackStorageCount.ToString());
	}

	protected void SetDisopsableCountActive(bool active)
	{
		_disposableItemCountRoot.SetActive(active);
	}

	/// <summary>
	/// Both overloads have empty bodies, so calling either one has no effect.
	/// </summary>
	protected void ValueDialogCancelDummy(int count)
	{
	}

	protected void ValueDialogCancelDummy()
	{
	}

	/// <summary>
	/// An override that does not call base leaves _isItemListResume unchanged.
	/// </summary>
	protected virtual void OnTradeComplete()
	{
		_isItemListResume = true;
	}

	/// <summary>
	/// Only moves the MenuManager sequence on for this menu; MenuOut does the same, with no
	/// animation or state change here.
	/// </summary>
	public override void MenuIn()
	{
		Singleton<MenuManager>.Instance.MenuSequenceNext(this);
	}

	public override void MenuOut()
	{
		Singleton<MenuManager>.Instance.MenuSequenceNext(this);
	}
}
