/*
 * Runs a shop's sell screen. A category list offers the inventory and, once a story flag is set,
 * the storage. Picking one switches to the matching SellState subclass, which builds the item list
 * and handles selling. From the item list the player can sell one entry, sell a chosen count of a
 * stackable item, mark entries for a bulk sale, fill the bulk set by rarity, or cycle the sort
 * order. The sort type is shared through the menu and stored per menu ID when the menu ends. Every
 * completed trade clears the bulk set and rebuilds the list.
 */
using Dogs.Character;
using Dogs.Core;
using Dogs.Item;
using Garvaren.Core;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Garvaren.UI
{
	public class ShopMenuSell : ShopMenuBase
	{
		/// <summary>
		/// The values double as list indexes: the category list's first entry (0) is the inventory
		/// and its second (1) is the storage, so OpenItemList can cast the chosen index straight to
		/// this enum.
		/// </summary>
		private enum InventoryType
		{
			INVENTORY,
			STORAGE
		}

		/// <summary>
		/// Holds the item list logic for one item source. Subclasses supply only lookup, listing,
		/// removal and capacity text for their source. The shared code builds list rows, prices,
		/// the bulk set and the sale dialogs.
		/// </summary>
		private abstract class SellState
		{
			public InventoryType Type { get; private set; }

			protected ShopMenuSell _shopMenuSell;

			protected abstract ItemEntity GetItem(System.UInt64 entityId);
			protected abstract IReadOnlyList<InventoryManager.InventoryInfo> GetInfo();

			/// <summary>
			/// Row index of the entry whose sale dialog is open; the dialog callbacks read
			/// _shopItemsInfo at this index.
			/// </summary>
			protected int _selectedId;

			/// <summary>
			/// Rebuilt on every MakeItemList in the same sorted order as the list rows, so a row
			/// index from a callback is an index into this list.
			/// </summary>
			protected List<ShopItemInfo> _shopItemsInfo = new List<ShopItemInfo>();

			protected abstract void RemoveInventoryItem(ItemEntity item);
			protected abstract void RemoveDisposableInventoryItem(string itemId, int count);
			protected abstract string GetInventoryCounts();


			protected float _saleCollection;

			/// <summary>
			/// Entries marked for bulk sale. CanAdd is wired to CanBulkAdd, which accepts every
			/// entry.
			/// </summary>
			protected ItemBulk<ShopItemInfo> _itemBulk = new ItemBulk<ShopItemInfo>();

			/// <summary>
			/// False on the first open of a list and true on each rebuild after an action; passed
			/// to the list module's Initialize.
			/// </summary>
			protected bool _listResume;

			public SellState(ShopMenuSell shopMenuSell, InventoryType inventoryType)
			{
				_shopMenuSell = shopMenuSell;
				 this.Type = inventoryType;
				_saleCollection = MasterManager.SystemConsts.Find("DOGS_SALE_CORRECTION").Value;


				_itemBulk.CanAdd = CanBulkAdd;
			}

			public void OpenItemList()
			{
				_listResume = false;
				MakeItemList();
			}

			/// <summary>
			/// Rebuilds the rows and _shopItemsInfo from the source, sorted by the menu's current
			/// sort type. It updates the sort title and capacity text, and it re-marks rows whose
			/// entry is in the bulk set.
			/// </summary>
			protected void MakeItemList()
			{
				_shopItemsInfo.Clear();

				var infoList = GetInfo();
				infoList = UiUtils.GetSortList(_shopMenuSell._sortType, infoList);

				var parameterList = new List<MenuListModuleParameterBase>();
				_shopMenuSell._sortTitle.SetActive(true);
				_shopMenuSell._sortTitleText?.SetText(UiUtils.GetSortTitle(_shopMenuSell._sortType));
				_shopMenuSell._inventoryCount.SetText(GetInventoryCounts());

				// An empty source gets a single placeholder row with only a cancel callback, and
				// the information panel is hidden.
				if (infoList.Count == 0)
				{
					var no_item = new ShopParameter();
					no_item.SetName(MasterManager.MessageTexts.Find("COMMON_LIST_NULL").Text);
					no_item.cancelCallback = OnCancel;

					parameterList.Add(no_item);
					_shopMenuSell._shopInfomationRoot.SetActive(false);
				}
				else
				{
					for (int i = 0; i < infoList.Count; i++)
                    {
						var info = infoList[i];
						var parameter = new MenuListModuleParameterBase();
						var itemData = MasterManager.Items.Dict[info.id];
						ShopItemInfo shopItemInfo = null;

						// extensionText is positional: item id, owner character id or null, mod
						// score or null, "Bulk" or null, then the unit price. Stack rows fill the
						// two middle slots with null.
						parameter.extensionText.Add(info.id);
						if (info.stack)
						{
							//使い切りアイテム
							parameter.SetName(UiUtils.GetStackItemListName(itemData.PublicName, info.count));
							parameter.decideCallback = OpenSellDialog;
							parameter.focusCallback = SetDisposableItemDescription;
							parameter.extensionText.Add(null);
							parameter.extensionText.Add(null);
							// A stack entry is priced from its master data; an equipment entry is
							// priced from its own entity.
							shopItemInfo = new ShopItemInfo(info, UiUtils.GetSellPrice(itemData));
						}
						else
						{
							//装備アイテム
							var item = GetItem(info.entityID);
							
							if (info.owned)
							{
								if (item != null)
								{
									var owner = item.GetOwner();
									if (owner != null)
									{
										parameter.extensionText.Add(owner.CharacterId);
									}
								}
							}
							else
							{
								parameter.extensionText.Add(null);
							}

							parameter.SetName(itemData.PublicName);
							parameter.decideCallback = OpenSellDialog;
							parameter.focusCallback = SetItemDescription;
							parameter.extensionText.Add(item.GetModTotalScore().ToString());
							shopItemInfo = new ShopItemInfo(info, UiUtils.GetSellPrice(item));
						}

						_shopItemsInfo.Add(shopItemInfo);
						// Membership in the bulk set is checked on the freshly built info, so the
						// row shows "Bulk" again after every rebuild.
						if(_itemBulk.Contains(shopItemInfo))
                        {
							parameter.extensionText.Add("Bulk");
						}
						else
                        {
							parameter.extensionText.Add(null);
						}
						parameter.extensionText.Add(shopItemInfo.price.ToString());
						parameter.cancelCallback = OnCancel;
						parameter.function2CallBack = OpenRarityBulkSellDialog;
                        parameter.function1CallBack = SetItemBulk;

                        parameter.function4CallBack = ChangeSortType;

                        parameterList.Add(parameter);
					}
                    _shopMenuSell._shopInfomationRoot.SetActive(true);
				}

				_shopMenuSell._inventoryItemList.Initialize(parameterList, 11, _listResume);
				// The close button always leads back to the category list while an item list is
				// shown.
				MenuManager.Instance.SetCloseButtonCallBack(() =>
				{
					_shopMenuSell.BackInventoryCategory();
				});
			}

			/// <summary>
			/// Marks or unmarks the entry through ItemBulk.SetItem. It then rebuilds the list so
			/// the "Bulk" flag appears and refreshes the running total.
			/// </summary>
			private void SetItemBulk(int id)
            {

				_itemBulk.SetItem(_shopItemsInfo[id]);

				_listResume = true;
				UpdatePriceSum();
				MakeItemList();
            }

			/// <summary>
			/// While anything is marked for bulk, confirming any row opens the bulk sale for the
			/// whole set rather than a sale of that row.
			/// </summary>
			protected void OpenSellDialog(int id)
			{
				_selectedId = id;
				if (_itemBulk.Count() > 0)
				{
					OpenBulkSellDialog();
					return;
				}

				if (_shopItemsInfo[id].stack)
				{
					OpenDisposableItemSellDialog();
				}
				else
				{
					OpenItemSellDialog();
				}
			}

			/// <summary>
			/// Equipment only; stack entries return without a dialog. An equipped entry gets an
			/// extra warning text in front of the name and price.
			/// </summary>
			protected void OpenItemSellDialog()
			{
				if (_shopItemsInfo[_selectedId].stack)
				{
					return;
				}

				if (_shopItemsInfo[_selectedId].owned)
				{
					MenuManager.Instance.DialogOpen(
						MasterManager.MessageTexts.Find("SHOP_MENU_SELL_EQUIPED_DIALOG").Text +
						_shopItemsInfo[_selectedId].name + " " + _shopItemsInfo[_selectedId].price + "G" + MasterManager.MessageTexts.Find("SHOP_MENU_SELL_DIALOG").Text,
						 SellSelectedItem, DialogCancelDummy, "CURSOR_DECIDE", "CURSOR_CANCEL");
				}
				else
				{
					MenuManager.Instance.DialogOpen(
						_shopItemsInfo[_selectedId].name + " " + _shopItemsInfo[_selectedId].price + "G" + MasterManager.MessageTexts.Find("SHOP_MENU_SELL_DIALOG").Text,
						 SellSelectedItem, DialogCancelDummy, "CURSOR_DECIDE", "CURSOR_CANCEL");
				}
			}

			/// <summary>
			/// Opens a count dialog from 1 to the entry's count, with the unit price passed along;
			/// the chosen count goes to SellSelectedDisposbaleItem.
			/// </summary>
			protected void OpenDisposableItemSellDialog()
			{
				if (!_shopItemsInfo[_selectedId].stack)
				{
					return;
				}
				MenuManager.Instance.DialogOpenValue(
					 _shopItemsInfo[_selectedId].name + MasterManager.MessageTexts.Find("SHOP_MENU_SELL_DISPOSABLE_DIALOG").Text,
					 	 SellSelectedDisposbaleItem, ValueDialogCancelDummy, 1, _shopItemsInfo[_selectedId].count, _shopItemsInfo[_selectedId].price, "CURSOR_DECIDE", "CURSOR_CANCEL");
			}

			/// <summary>
			/// If a bulk set already exists, this button offers to release it instead. Otherwise it
			/// asks for a rarity value between 0 and 5.
			/// </summary>
			private void OpenRarityBulkSellDialog(int id)
            {
				if(_itemBulk.Count() != 0)
                {
					MenuManager.Instance.DialogOpen(
						MasterManager.MessageTexts.Find("SHOP_MENU_SELL_REARITYBULK_RELEASE_DIALOG").Text,
						ReleaseItemBulk, DialogCancelDummy, "CURSOR_DECIDE", "CURSOR_CANCEL");
					return;
                }
				MenuManager.Instance.DialogOpenValue(
					MasterManager.MessageTexts.Find("SHOP_MENU_SELL_REARITYBULK_DIALOG").Text,
					StartRalityBulkSellDialogWaitCoroutine, ValueDialogCancelDummy, 0, 5, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");
            }

			/// <summary>
			/// Suspends the item list and fills the bulk set by the chosen rarity. It then starts a
			/// coroutine, because the follow-up dialog must wait until the value dialog has closed.
			/// </summary>
			public void StartRalityBulkSellDialogWaitCoroutine(int id)
            {
				_shopMenuSell._inventoryItemList.Suspend(true);
				SetRarityBulkSell(id);
				_shopMenuSell.StartCoroutine(DialogFinishWait());
			}

			/// <summary>
			/// Polls each frame until no dialog is open. An empty bulk set gets an OK notice that
			/// resumes the list. Otherwise the bulk dialog opens with RarityBulkCancell, so
			/// cancelling drops the rarity picks and resumes the list.
			/// </summary>
			private System.Collections.IEnumerator DialogFinishWait()
			{
				while (MenuManager.Instance.IsDialogOpen())
				{
					yield return null;
				}
				if(_itemBulk.Count() == 0)
                {
					MenuManager.Instance.DialogOpenOK(MasterManager.MessageTexts.Find("SHOP_MENU_SELL_BULK_DIALOG_NO_ITEM").Text,
								() =>
								{
									_shopMenuSell._inventoryItemList.Resume();
								}, "CURSOR_DECIDE");
                }
                else
                {
					OpenBulkSellDialog(RarityBulkCancell);
                }
				yield return null;
            }

			/// <summary>
			/// Totals the bulk set: a stack entry adds price times count, and equipment adds its
			/// price. For example, 3 stacked items at 20G and one sword at 150G give 210. If any
			/// marked item is equipped by a character, the warning text is used.
			/// </summary>
			private void OpenBulkSellDialog(MenuDialog.Callback cancellCallback = null)
			{
				int totalPrice = 0;

				var parameterList = new List<MenuListModuleParameterBase>();
				// Sorted by item type for display only; the sale itself walks _itemBulk.Items.
				var infoList = UiUtils.GetSortList(UiUtils.SortType.ITEM_TYPE, _itemBulk.Items);
				bool withEquip = false;
				foreach (ShopItemInfo info in infoList.Cast<ShopItemInfo>())
				{
					var item = new MenuListModuleParameterBase();
					if (info.stack)
					{
						totalPrice += info.price * info.count;

						item.SetName(UiUtils.GetStackItemListName(info.name, info.count));
						item.extensionText.Add(info.id);
					}
                    else
                    {
						totalPrice += info.price;
						item.SetName(info.name);
						item.extensionText.Add(info.id);
						var iteme = GetItem(info.entityID);
						if (info.owned)
						{
							var owner = iteme.GetOwner();
							if (owner != null)
							{
								item.extensionText.Add(owner.CharacterId);
								withEquip = true;
							}
							else
                            {
								item.extensionText.Add(null);
							}
						}
                        else
                        {
							item.extensionText.Add(null);
						}
						item.extensionText.Add(iteme.GetModTotalScore().ToString());
					}
					parameterList.Add(item);
				}

				string message = null;
				if (withEquip)
                {

					message = UiUtils.GetTextSwapValues(MasterManager.MessageTexts.Find("SHOP_MENU_SELL_BULK_DIALOG_WITH_EQUIPED_ITEM").Text, new List<int> { totalPrice });
				}
                else
                {
					message = UiUtils.GetTextSwapValues(MasterManager.MessageTexts.Find("SHOP_MENU_SELL_BULK_DIALOG").Text, new List<int> { totalPrice });
				}
				// Plain bulk sales from the item list pass no cancel callback, so cancelling just
				// closes the dialog and keeps the marks.
				if(cancellCallback == null)
                {
					cancellCallback = DialogCancelDummy;
				}
				var listParam = new MenuDialogList.MenuDialogListParam(message, BulkSell, cancellCallback, parameterList);
				MenuManager.Instance.MenuOpen(MenuManager.MenuID.DIALOG_LIST, MenuManager.MenuOpenType.OVERRAY, listParam);
			}

			/// <summary>
			/// Uses the same total rule as OpenBulkSellDialog and hides the total panel whenever
			/// the bulk set is empty.
			/// </summary>
			private void UpdatePriceSum()
            {
				if(_itemBulk.Count() == 0)
                {
					_shopMenuSell._priceSumRoot.SetActive(false);
					return;
                }

				int sum = 0;
				foreach(var info in _itemBulk.Items)
                {
					if(info.stack)
                    {
						sum += info.price * info.count;
                    }
                    else
                    {
						sum += info.price;
                    }
                }
				_shopMenuSell._priceSum.SetText(sum.ToString());
				_shopMenuSell._priceSumRoot.SetActive(true);
			}

			private void SellSelectedItem()
			{
				SellNormalItem(_shopItemsInfo[_selectedId]);

				OnTradeComplete();
			}

			/// <summary>
			/// Pays the price first. An equipped item is then unequipped from its owner's slot and
			/// an empty weapon is equipped before removal. If the entity can't be found, the
			/// payment stands and nothing is removed.
			/// </summary>
			private void SellNormalItem(in ShopItemInfo itemInfo)
            {
				GameManager.AddGold(itemInfo.price);
				var item = GetItem(itemInfo.entityID);
				if (item == null)
				{
					return;
				}
				if (UiUtils.IsOwned(item))
				{
					var owner = item.GetOwner();
					owner.Unequip(UiUtils.GetEquipSlot(owner, item));
					UiUtils.EquipEmptyWeapon(owner);
				}
				RemoveInventoryItem(item);
			}

			private void SellSelectedDisposbaleItem(int count)
			{
				SellDisposbaleItem(_shopItemsInfo[_selectedId], count);
				OnTradeComplete();
			}

			/// <summary>
			/// Pays price times count, e.g. 4 at 25G gives 100G, then removes that many from the
			/// stack by item id.
			/// </summary>
			private void SellDisposbaleItem(in ShopItemInfo info, int count)
            {
				GameManager.AddGold(info.price * count);

				RemoveDisposableInventoryItem(info.id, count);
			}

			/// <summary>
			/// Clears the marks and rebuilds the list, and sets the menu's resume flag.
			/// </summary>
			private void ReleaseItemBulk()
            {
				_itemBulk.Clear();
				_listResume = true;

				UpdatePriceSum();
				MakeItemList();
				_shopMenuSell._isItemListResume = true;
			}

			/// <summary>
			/// Clears the bulk set, then marks every entry that is neither stacked nor equipped and
			/// whose entity rarity is at most the chosen value. A choice of 2, for example, marks
			/// rarities 0, 1 and 2.
			/// </summary>
			private void SetRarityBulkSell(int rarity)
            {
				ItemEntity item = null;
				_itemBulk.Clear();
				
				foreach (var info in _shopItemsInfo)
				{ 
					if(info.stack || info.owned)
                    {
						continue;
                    }
					item = GetItem(info.entityID);
					if(item != null && item.Rarity <= rarity)
                    {
						_itemBulk.SetItem(info);
					}
				}
			}

			/// <summary>
			/// Sells right away, with no bulk set: it applies the same filter as SetRarityBulkSell,
			/// removes each match and pays its price, then finishes the trade.
			/// </summary>
			private void RarityBulkSell(int rarity)
			{
				ItemEntity item = null;
				foreach (var info in _shopItemsInfo)
				{
					if (info.stack || info.owned)
					{
						continue;
					}
					item = GetItem(info.entityID);
					if (item != null && item.Rarity <= rarity)
					{
						RemoveInventoryItem(item);
						GameManager.AddGold(info.price);
					}
				}
				OnTradeComplete();
			}

			private void RarityBulkCancell()
			{
				_itemBulk.Clear();
				_shopMenuSell._inventoryItemList.Resume();
			}

			/// <summary>
			/// Sells each marked entry by its kind; a stack entry sells its whole count. It then
			/// resumes the list, which a rarity bulk sale had suspended, and finishes the trade.
			/// </summary>
			private void BulkSell()
            {
				foreach(var info in _itemBulk.Items)
                {
					 if(info.stack)
                    {
                        SellDisposbaleItem(info, info.count);
                    }
                    else
                    {
						SellNormalItem(info);
					}
				}
				_shopMenuSell._inventoryItemList.Resume();
				OnTradeComplete();
            }

			/// <summary>
			/// Returns a multiplier of (modScore + 100) / 100, so a score of 50 gives 1.5 and -20
			/// gives 0.8. A score of 0 returns 1, the same value the formula would give.
			/// </summary>
			protected float ModScoreSellCollection(int modScore)
			{
				if (modScore == 0)
				{
					return 1f;
				}
				return (modScore + 100) / 100f;
			}

			/// <summary>
			/// Shared end of every sale: it clears the bulk set and hides the total. It rebuilds
			/// the list from the changed source with resume on, then lets the menu react.
			/// </summary>
			protected void OnTradeComplete()
            {
				_itemBulk.Clear();
				_listResume = true;
				UpdatePriceSum();
				MakeItemList();
                _shopMenuSell.OnTradeComplete();
            }

			/// <summary>
			/// Leaving the item list drops all bulk marks, so they never carry over to the other
			/// category.
			/// </summary>
			private void OnCancel(int id)
            {
				_itemBulk.Clear();
				_shopMenuSell.BackInventoryCategory();
            }

			private void SetItemDescription(int id)
			{
				_shopMenuSell.SetSellItemDescription(GetItem(_shopItemsInfo[id].entityID));
			}

			private void SetDisposableItemDescription(int id)
			{
				_shopMenuSell.SetDisposableSellItemDescription(_shopItemsInfo[id].id);
			}

			/// <summary>
			/// Steps to the next sort type on the menu itself, so the inventory and storage lists
			/// share it. MenuEnd saves it.
			/// </summary>
			protected void ChangeSortType(int id)
			{
				_shopMenuSell._sortType = UiUtils.ChangeNextSortType(_shopMenuSell._sortType);
				_listResume = true;
				MakeItemList();
			}

			/// <summary>
			/// Every entry may join the bulk set, equipped ones included; OpenBulkSellDialog warns
			/// about them.
			/// </summary>
			private bool CanBulkAdd(ShopItemInfo info)
            {
				return true;
			}

			private void ValueDialogCancelDummy(int count)
			{
			}

			private void DialogCancelDummy()
			{
			}
		}

		/// <summary>
		/// Lists, looks up and removes items in the character inventory.
		/// </summary>
		private class InventorySell : SellState
		{
			public InventorySell(ShopMenuSell shopMenuSell, InventoryType inventoryType) : base(shopMenuSell, inventoryType) { }

			protected override IReadOnlyList<InventoryManager.InventoryInfo> GetInfo()
			{
				return InventoryManager.Instance.GetAllInventoryInfo();
			}

			

			protected override ItemEntity GetItem(System.UInt64 entityId)
			{
				return InventoryManager.Instance.GetInventoryItem(entityId);
			}

			protected override void RemoveDisposableInventoryItem(string itemId, int count)
			{
				InventoryManager.Instance.RemoveStackInventoryItem(itemId, count);
			}

			protected override void RemoveInventoryItem(ItemEntity item)
			{
				InventoryManager.Instance.RemoveInventoryItem(item);
			}

			protected override string GetInventoryCounts()
			{
				// Shows capacity as used over max, e.g. "12/50".
				return InventoryManager.Instance.GetInventoryItemCount().ToString() + "/" + InventoryManager.Instance.GetInventorySpaceMax().ToString();
			}
		}
		/// <summary>
		/// Lists, looks up and removes items in the storage, mirroring InventorySell.
		/// </summary>
		private class StorageSell : SellState
		{
			public StorageSell(ShopMenuSell shopMenuSell, InventoryType inventoryType) : base(shopMenuSell, inventoryType) { }
			protected override IReadOnlyList<InventoryManager.InventoryInfo> GetInfo()
			{
				return InventoryManager.Instance.GetAllStorageInfo();
			}
			protected override ItemEntity GetItem(System.UInt64 entityId)
			{
				return InventoryManager.Instance.GetStorageItem(entityId);
			}

			protected override void RemoveDisposableInventoryItem(string itemId, int count)
			{
				InventoryManager.Instance.RemoveStackStorageItem(itemId, count);
			}

			protected override void RemoveInventoryItem(ItemEntity item)
			{
				InventoryManager.Instance.RemoveStorageItem(item);
			}

			protected override string GetInventoryCounts()
			{
				return InventoryManager.Instance.GetStorageItemCount().ToString() + "/" + InventoryManager.Instance.GetStorageSpaceMax().ToString();
			}
		}

		[SerializeField,Header("インベントリ種別メニュー")]
		private MenuListModule _inventoryCategoryList;
		[SerializeField,Header("所持アイテムメニュー")]
		private MenuListModule _inventoryItemList;

		[SerializeField]
		private TextMeshProUGUI _modScoreDebugText;

		/// <summary>
		/// The list that receives MenuUpdate each frame; it switches between the category list and
		/// the item list.
		/// </summary>
		private MenuListModule _currentMenuList;
		/// <summary>
		/// Copies an inventory entry and adds the unit price fixed when the list was built; sales
		/// pay this stored price.
		/// </summary>
		private class ShopItemInfo : InventoryManager.InventoryInfo
		{
			public int price;
			public ShopItemInfo(InventoryManager.InventoryInfo info, int price)
			{
				id = info.id;
				name = info.name;
				owned = info.owned;
				entityID = info.entityID;
				stack = info.stack;
				count = info.count;
				owned = info.owned;
				type = info.type;
				this.price = price;
			}
		}

		/// <summary>
		/// Points at one of the two states below, chosen by ChangeState each time a category is
		/// opened.
		/// </summary>
		private SellState _currentState;
		private InventorySell _inventorySellState;
		private StorageSell _storageSellState;

		private bool _modScoreActive;
        /// <summary>
        /// Creates both states once, with the item list and information panel hidden. It registers
        /// the current sort type under this menu's ID only if none is stored yet, so a saved choice
        /// is kept.
        /// </summary>
        public void Initialize()
		{
			_inventoryItemList.gameObject.SetActive(false);
			_shopInfomationRoot.SetActive(false);

			_inventorySellState = new InventorySell(this, InventoryType.INVENTORY);
			_storageSellState = new StorageSell(this, InventoryType.STORAGE);

			if (MenuManager.Instance.IsRegisteredListSortType(GetMenuID().ToString()) == false)
            {
				MenuManager.Instance.SetListSortType(GetMenuID().ToString(), _sortType);
			}
		}

		/// <summary>
		/// Resets the screen to the category list and loads the sort type saved for this menu ID.
		/// </summary>
		public void StartSellMenu()
        {
			MakeInventoryCategoryMenu();

			SetDisopsableCountActive(false);

			_sortTitle.SetActive(false);
			_priceSum.SetText("0");
			_currentMenuList = _inventoryCategoryList;
			_menuListPosition.ShowPosition1();
			_isItemListResume = false;
			_sortType = MenuManager.Instance.GetListSortType(GetMenuID().ToString());
            _modScoreDebugText.gameObject.SetActive(false);
        }

		public void MakeInventoryCategoryMenu()
		{
			var itemList = new List<MenuListModuleParameterBase>(2);

			var item = new MenuListModuleParameterBase();
			item.SetName(MasterManager.MessageTexts.Find("COMMON_INVENTORY").Text);
			item.decideCallback = OpenItemList;
			item.cancelCallback = Close;

			itemList.Add(item);

			// The storage entry appears only when the flag is at least 1. Being second, its index
			// 1 maps to InventoryType.STORAGE.
			if (FlagManager.GetIntegerFlag("SF_CAMP_EVENT_STORAGE") >= 1)
			{
				var storage = new MenuListModuleParameterBase();
				storage.SetName(MasterManager.MessageTexts.Find("COMMON_STORAGE").Text);
				storage.decideCallback = OpenItemList;
				storage.cancelCallback = Close;

				itemList.Add(storage);
			}
			_inventoryCategoryList.Initialize(itemList, 2, false);
		}

		/// <summary>
		/// Suspends the category list, which BackInventoryCategory resumes later. It selects the
		/// state from the row index, builds its list and sets the item list button guide.
		/// </summary>
		private void OpenItemList(int id)
		{
			_inventoryCategoryList.Suspend(true);
			_inventoryItemList.gameObject.SetActive(true);
			ChangeState((InventoryType)id);
			_currentState.OpenItemList();
			ShowItemListDirection();
			_currentMenuList = _inventoryItemList;

			MenuManager.Instance.OpenButtonGuide();
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_Y, MasterManager.MessageTexts.Find("INVENTORY_BULK_SELECT").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_X, MasterManager.MessageTexts.Find("SHOP_MENU_SELL_REARITYBULK").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_R, MasterManager.MessageTexts.Find("INVENTORY_ITEM_SORT").Text);
			MenuManager.Instance.UpdateButtonGuide();

		}

		/// <summary>
		/// An index outside the enum leaves _currentState unchanged.
		/// </summary>
		private void ChangeState(InventoryType type)
		{
			switch (type)
			{
				case InventoryType.INVENTORY:
					_currentState = _inventorySellState;
					break;
				case InventoryType.STORAGE:
					_currentState = _storageSellState;
					break;
			}
		}

		private void ShowItemListDirection()
        {
			_menuListPosition.ShowPosition2();
		}

		private void SetSellItemDescription(ItemEntity item)
		{
			SetItemDescription(item);
			SetDisopsableCountActive(false);
		}

		/// <summary>
		/// Looks the item up in master data rather than in the inventory, then shows how many the
		/// player holds.
		/// </summary>
		private void SetDisposableSellItemDescription(string itemId)
		{
			var item = MasterManager.Items.Find(itemId);
			SetItemDescription(item);

			SetDisopsableCountActive(true);
			SetBelongingDisposableItemCount(item.ItemId);

		}
		public void Close(int id)
		{
			MenuClose();
		}

        /// <summary>
        /// Hides the item list, information, total and sort panels, resumes the category list and
        /// clears the close button callback that MakeItemList set.
        /// </summary>
        public void BackInventoryCategory()
		{
			_inventoryItemList.gameObject.SetActive(false);
			_shopInfomationRoot.SetActive(false);
			_priceSumRoot.SetActive(false);
			_sortTitle.SetActive(false);
			_currentMenuList = _inventoryCategoryList;
			_inventoryCategoryList.Resume();

			MenuManager.Instance.OpenButtonGuide();
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.UpdateButtonGuide();
			MenuManager.Instance.SetCloseButtonCallBack(null);
		}

        /// <summary>
        /// Each lifecycle step below calls MenuSequenceNext once its work is done, and the menu
        /// manager advances on that call.
        /// </summary>
        public override void MenuInitualize()
		{
			Initialize();
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuStartWait()
		{
		}

		public override void MenuStart()
		{
			StartSellMenu();

			MenuManager.Instance.OpenButtonGuide();
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.UpdateButtonGuide();

			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuUpdate()
		{
			_currentMenuList?.ModuleUpdate();
		}

		/// <summary>
		/// Saves the sort type so the next opening of this menu starts with it.
		/// </summary>
		public override void MenuEnd()
		{
			MenuManager.Instance.SetListSortType(GetMenuID().ToString(), _sortType);
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuFinish()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>
		/// Toggles the debug mod score text; StartSellMenu hides it again on each start.
		/// </summary>
		public void DebugModScoreSellPrice(int id)
        {
			_modScoreActive = !_modScoreActive;
			_modScoreDebugText.gameObject.SetActive(_modScoreActive);
		}

	}
}
