/*
 * Runs the shop's buy screen in two levels: a list of item categories, then a list of that
 * category's goods. MenuInitualize builds the category labels and callbacks, and MenuStart then
 * reads whether purchases go to storage or to the inventory and opens the category list. Deciding
 * a category builds the goods list from the shop master, filtered by type and by flags. Deciding a
 * good opens a confirm or quantity dialog, whose callback pays gold, delivers the items and
 * refreshes the counts. The row index stored in _selectedItemID and the shared _listShopParameter
 * list carry the choice from the dialog opener to the buy callback.
 */
#nullable enable
using Dogs.Character;
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;
using Garvaren.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace Garvaren.UI
{
	/// <summary>
	/// お買い物メニュー
	/// </summary>
	public class ShopMenuBuy : ShopMenuBase
	{
		/// <summary>
		/// First level list; a row's index is its position in _itemTypeIndex.
		/// </summary>
		[SerializeField]
		[Header("アイテム種別メニュー")]
		MenuListModule _itemCategoryList;

		/// <summary>
		/// Second level list, rebuilt each time a category is decided.
		/// </summary>
		[SerializeField]
		[Header("商品アイテムメニュー")]
		protected MenuListModule _shopItemList;

		[SerializeField]
		[Header("タイトル")]
		protected MenuText _menuTitle;


		/// <summary>
		/// The list that MenuUpdate forwards input to. It is null until StartBuyMenu runs, so
		/// MenuUpdate depends on MenuStart having run first.
		/// </summary>
		private MenuListModule _currentMenuList;
		private Dictionary<ItemType, string> _itemTypeDictionary;
		/// <summary>
		/// Fixes the category order. The row index passed as id to the category callbacks is looked
		/// up here, so with this order id 3 means DISPOSABLE.
		/// </summary>
		private List<ItemType> _itemTypeIndex;
		/// <summary>
		/// True sends every purchase to storage instead of the inventory; it is set from the
		/// startup data in MenuStart.
		/// </summary>
		private bool _storeFlag;
		protected MmShop.Param _shopMaster;

		/// <summary>
		/// Built once in Initialize and handed to every row, so each row of a list shares the same
		/// delegates.
		/// </summary>
		private MenuListModuleParameterBase.Callback _onItemCategoryDecide;
		private MenuListModuleParameterBase.Callback _onItemCategoryCancel;
		private MenuListModuleParameterBase.Callback _onNormalItemDecide;
		private MenuListModuleParameterBase.Callback _onDisposableItemDecide;
		private MenuListModuleParameterBase.Callback _onItemCancel;
		private MenuListModuleParameterBase.Callback _onItemFocus;
		private MenuListModuleParameterBase.Callback _onFunction1;

		/// <summary>
		/// 初期化
		/// </summary>
		private void Initialize()
		{
			// Every type in _itemTypeIndex must be a key here, or the label lookup in StartBuyMenu
			// throws. The collar label joins two texts with "・".
			_itemTypeDictionary = new Dictionary<ItemType, string>()
			{
				{ ItemType.WEAPON,     (string) MasterManager.MessageTexts.Find("COMMON_WEAPON") .Text },
				{ ItemType.PROTECTOR,  (string) MasterManager.MessageTexts.Find("COMMON_ARMOR")  .Text },
				{ ItemType.COLLAR,     (string) MasterManager.MessageTexts.Find("COMMON_COLLAR") .Text + "・" + (string) MasterManager.MessageTexts.Find("COMMON_ACCESSORY").Text},
				{ ItemType.DISPOSABLE, (string) MasterManager.MessageTexts.Find("COMMON_DISPOSABLE").Text },
			};

			_itemTypeIndex = new List<ItemType>() { ItemType.WEAPON, ItemType.PROTECTOR, ItemType.COLLAR, ItemType.DISPOSABLE };
			_shopItemList.gameObject.SetActive(false);
			_shopInfomationRoot.SetActive(false);

			_onItemCategoryDecide = MakeShopItemList;
			// Multicast delegate: deciding a category first builds the goods list and then moves
			// the list position, in that order.
			_onItemCategoryDecide += ShowItemListDirection;
			// Cancelling at the category level closes the whole menu.
			_onItemCategoryCancel = Close;
			_onNormalItemDecide = OpenNormalItemBuyDialog;
			_onDisposableItemDecide = OpenDisposableItemBuyDialog;
			_onItemCancel = BackItemCategory;
			_onItemFocus = SetBuyItemDescription;
			// Only bound to rows of non-disposable goods, as function2, to open the equipment
			// compare screen.
			_onFunction1 = ShowItemCompareMenu;
		}

		/// <summary>
		/// アイテム購入スタート
		/// </summary>
		public void StartBuyMenu()
		{
			// The shop master must be chosen before NewItemTypeExits reads it in the loop below.
			SetShopMaster();

			var itemCategoryParameter = new List<MenuListModuleParameterBase>();

			foreach (var itemType in _itemTypeIndex)
			{
				var newParam = new MenuListModuleParameterBase();
				newParam.SetName(_itemTypeDictionary[itemType]);
				newParam.decideCallback = _onItemCategoryDecide;
				newParam.cancelCallback = _onItemCategoryCancel;

				// Adds the new marker to a category when at least one of its goods has a flag
				// value of exactly 1.
				if (NewItemTypeExits(itemType))
				{
					newParam.extensionText.Add(QuestMenuListFactor._newKey);
				}

				itemCategoryParameter.Add(newParam);
			}

			_itemCategoryList.Initialize(itemCategoryParameter, 10);
			_itemCategoryList.gameObject.SetActive(true);
			_currentMenuList = _itemCategoryList;

			// タイトル変更
			if (_storeFlag)
			{
				_menuTitle.SetText((string)MasterManager.MessageTexts.Find("SHOP_MENU_BUY_TO_STORAGE").Text);
			}
			else
			{
				_menuTitle.SetText((string)MasterManager.MessageTexts.Find("SHOP_MENU_BUY").Text);
			}

			_menuListPosition.ShowPosition1();
			SetDisopsableCountActive(false);
			_sortTitle.SetActive(false);

			// Reset so the next goods list is initialized with a false resume argument.
			_isItemListResume = false;
		}

		/// <summary>
		/// ショップマスタ
		/// </summary>
		public void SetShopMaster()
		{
			// A flag of 0 selects the default shop; any other value, negative included, selects
			// the hardcore shop.
			int param = FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001");

			if (param == 0)
			{
				_shopMaster = MasterManager.MmShops.Find("DEFAULT_SHOP_ID");
			}
			else
			{
				_shopMaster = MasterManager.MmShops.Find("HARDCORE_MODE_SHOP");
			}

		}
		// 商品リストの表示を行う
		private void ShowItemListDirection(int id)
		{
			_menuListPosition.ShowPosition2();
		}
		/// <summary>
		/// アイテム一覧生成
		/// </summary>
		public void MakeShopItemList(int id)
		{
			//商品アイテムリストを新規作成
			_listShopParameter.Clear();

			_sortTitle.SetActive(true);

			UpdateInventoryCount();

			// The category list stays suspended while the goods list is active; BackItemCategory
			// resumes it.
			_itemCategoryList.Suspend(true);

			//道具種別選択によって表示文章を変更

			if (_itemTypeIndex[id] == ItemType.DISPOSABLE)
			{
				SetDisopsableCountActive(true);
			}
			else
			{
				MenuManager.Instance.OpenButtonGuide();
				MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
				MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
				MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_X, (string)MasterManager.MessageTexts.Find("ITEMCOMPARE_TITLE").Text);
				MenuManager.Instance.UpdateButtonGuide();

				SetDisopsableCountActive(false);
			}

			// 商品リスト作成
			foreach (MmShop.ShopItem item in _shopMaster.ShopItems)
			{
				// A good is shown when its type matches the category, and OTHER goods are also
				// listed under DISPOSABLE.
				var itemType = MasterManager.Items.Find(item.ItemId).ItemType;
				if (itemType == _itemTypeIndex[id]
					|| (itemType == ItemType.OTHER && _itemTypeIndex[id] == ItemType.DISPOSABLE))//cost消費品の場合
				{
					// フラグ依存のアイテムは条件を満たしていない場合は表示しない
					string newKey = null;
					// Flag gating: an empty flag always shows the good, a value of 0 or less hides
					// it, 1 shows it with the new marker, and 2 or more shows it without the
					// marker.
					if (!string.IsNullOrEmpty(item.Flag))
					{
						int flag = FlagManager.GetIntegerFlag(item.Flag);
						if (flag <= 0)
						{
							continue;
						}
						else if (flag == 1)
						{
							newKey = ShopmenuListFactorBase.shopNewKey;
						}
					}

					var masterItem = MasterManager.Items.Dict[item.ItemId];
					var shopParam = new ShopParameter
					{
						name = (string)masterItem.PublicName,
						id = masterItem.ItemId,
						itemType = masterItem.ItemType,
						maxItemCount = masterItem.MaxItemCount,
						fixLotId = item.FixLotId,
					};

					// セーブアイテムは購入回数に応じて料金が変わる
					if (masterItem.ItemId != saveItemId)
					{
						shopParam.price = masterItem.Price;
					}
					else
					{
						// The buy count picks an entry in the price table, clamped to the last
						// entry. For example, with a table of length 3 and a count of 5 the index
						// is 2. A negative count, or an empty table (Length - 1 = -1), hides the
						// row.
						int priceIndex = Mathf.Min(FlagManager.GetIntegerFlag(saveItemBuyCountFlagId), saveItemPriceTable.Length - 1);
						if (priceIndex < 0)
						{
							continue;
						}
						shopParam.price = saveItemPriceTable[priceIndex];
					}

					// Goods with a fixed lot get an entity made here for the description, mod
					// score and compare. BuyNormalItem creates a separate entity from the same lot
					// at purchase time.
					if (!string.IsNullOrEmpty(shopParam.fixLotId))
					{
						shopParam.itemEntityForDescriptionWithMod = ItemLotUtils.CreateItemAutoJudg(shopParam.fixLotId);
					}

					shopParam.SetName(shopParam.name);

					//アイテムの種類 ID　に変化をつける
					if (_itemTypeIndex[id] == ItemType.DISPOSABLE)
					{
						shopParam.decideCallback = _onDisposableItemDecide;
						shopParam.capacity = masterItem.BulletCapacity;
					}
					else
					{
						shopParam.decideCallback = _onNormalItemDecide;
						shopParam.capacity = 0;
					}

					shopParam.cancelCallback = _onItemCancel;
					shopParam.focusCallback = _onItemFocus;
					if (_itemTypeIndex[id] != ItemType.DISPOSABLE)
					{
						shopParam.function2CallBack = _onFunction1;
					}

					// The extension texts are added in a fixed order: item id, empty, mod score
					// (null without a lot entity), empty, price, new key.
					shopParam.extensionText.Add(masterItem.ItemId);
					shopParam.extensionText.Add(null);
					string itemModText = shopParam.itemEntityForDescriptionWithMod == null ? null : shopParam.itemEntityForDescriptionWithMod.GetModTotalScore().ToString();
					shopParam.extensionText.Add(itemModText);
					shopParam.extensionText.Add(null);
					shopParam.extensionText.Add(shopParam.price.ToString());
					shopParam.extensionText.Add(newKey);

					_listShopParameter.Add(shopParam);

					//キー入力コールバックを行う
					MenuManager.Instance.SetCloseButtonCallBack(() => BackItemCategory(0));
				}
			}
			// 商品情報エリアの表示切替
			_shopInfomationRoot.SetActive(true);

			// 商品リストが空の場合
			if (_listShopParameter.Count == 0)
			{
				var view = new ShopParameter()
				{
					name = (string)MasterManager.MessageTexts.Find("SHOP_MENU_SOLDOUT").Text
				};
				view.SetName(view.name);
				view.cancelCallback = _onItemCancel;
				_shopInfomationRoot.SetActive(false);
				_listShopParameter.Add(view);
			}

			var shopListPrams = new List<MenuListModuleParameterBase>();
			shopListPrams.AddRange(_listShopParameter);

			// The rows are copied in order, so a row index in the goods list is also an index into
			// _listShopParameter, which every callback relies on.
			_shopItemList.Initialize(shopListPrams, 11, _isItemListResume);
			_shopItemList.gameObject.SetActive(true);

			_currentMenuList = _shopItemList;
		}

		/// <summary>
		/// 購入アイテムの説明表示
		/// </summary>
		protected void SetBuyItemDescription(int id)
		{
			// id is the focused row index into _listShopParameter.
			var shopParam = _listShopParameter[id];
			// 補正込みのリストの場合補正込みの説明を表示する
			if (!string.IsNullOrEmpty(shopParam.fixLotId))
			{
				// A fixed-lot good whose lot entity could not be made leaves the description
				// unchanged.
				if (shopParam.itemEntityForDescriptionWithMod == null)
				{
					return;
				}

				SetItemDescription(shopParam.itemEntityForDescriptionWithMod);

				return;
			}

			MmItem.Param itemParam = MasterManager.Items.Find(shopParam.id);
			// DISPOSABLE and OTHER goods also refresh the display of how many of them are held.
			if (itemParam.ItemType == ItemType.DISPOSABLE || itemParam.ItemType == ItemType.OTHER)
			{
				SetBelongingDisposableItemCount(itemParam.ItemId);
			}
			SetItemDescription(itemParam);
		}

		/// <summary>
		/// アイテム購入ダイアログ選択
		/// </summary>
		private void OpenNormalItemBuyDialog(int id)
		{
			// Stored before the checks so that the dialog's confirm callback, BuyNormalItem, can
			// read the chosen row later.
			_selectedItemID = id;

			//所持金不足
			if (GameManager.Gold < _listShopParameter[id].price)
			{
				EmptyGold(id);
				return;
			}
			//所持量確認
			if (_storeFlag)
			{
				if (!CanItemAddToStorage()) return;
			}
			else
			{
				if (!CanItemAddToInventory()) return;
			}

			// The prompt is a space, the name, a newline, the price followed by "G", and the buy
			// message; confirming calls BuyNormalItem.
			MenuManager.Instance.DialogOpen(" " + _listShopParameter[id].name + "\n" + _listShopParameter[id].price + "G" + (string)MasterManager.MessageTexts.Find("SHOP_MENU_BUY_DIALOG").Text, BuyNormalItem, ValueDialogCancelDummy, "CURSOR_DECIDE", "CURSOR_CANCEL");
		}

		private void BuyNormalItem()
		{
			string itemId = _listShopParameter[_selectedItemID].id;
			string fixLotId = _listShopParameter[_selectedItemID].fixLotId;

			ItemEntity itemEntity = null;
			// 補正付きの商品の場合はロットから生成
			if (!string.IsNullOrEmpty(fixLotId))
			{
				itemEntity = ItemLotUtils.CreateItemAutoJudg(fixLotId);
			}
			else
			{
				itemEntity = new ItemEntity(itemId);
			}

			if (itemEntity == null)
			{
				return;
			}
			// Gold is paid once the entity is made; if lot creation returns null the method
			// returns with nothing paid and nothing delivered.
			GameManager.PayGold(_listShopParameter[_selectedItemID].price);

			if (_storeFlag == true)
			{
				InventoryManager.Instance.SendToStorage(itemEntity);
			}
			else
			{
				InventoryManager.Instance.SendToInventory(itemEntity);
			}

			OnTradeComplete();
		}

		/// <summary>
		/// 消費アイテム購入ダイアログ選択
		/// </summary>
		private void OpenDisposableItemBuyDialog(int id)
		{
			//選択アイテムの紐づく道具種別を計算
			var itemType = MasterManager.Items.Find(_listShopParameter[id].id).ItemType;

			switch (itemType)
			{
				//消費アイテム、そのほかアイテム（囮）
				case ItemType.DISPOSABLE:
				case ItemType.OTHER:

					//所持金が足りてる？
					if (GameManager.Gold < _listShopParameter[id].price)
					{
						//所持金不足
						EmptyGold(id);
						return;
					}
					else
					{
						int belongingItemCount = 0;
						// Storage has no per-item cap here, so int.MaxValue is used as the cap.
						int disposableMaxItemCount = int.MaxValue;
						int listMaxItemCount = _listShopParameter[id].maxItemCount;

						//所持量確認
						if (_storeFlag)
						{
							//ストレージに入れるアイテムは消費アイテムのMax上限に引っかからないようにする
							if (!CanDisposableItemAddToStorage(id)) return;

							// belongingItemCount ends up as the remaining room, cap minus the
							// amount held, not the amount held.
							belongingItemCount = disposableMaxItemCount - Garvaren.Core.Singleton<InventoryManager>.Instance.GetStackStorageCount(_listShopParameter[id].id);
						}
						else
						{
							if (!CanDisposableItemAddToInventory(id)) return;

							// For example, a max of 99 with 90 held leaves a room of 9.
							belongingItemCount = listMaxItemCount - Garvaren.Core.Singleton<InventoryManager>.Instance.GetStackInventoryCount(_listShopParameter[id].id);
						}

						_selectedItemID = id;
						//所持量が0ならもう入らないダイアログを出す
						if (belongingItemCount == 0)
						{
							MenuManager.Instance.DialogOpenOK(_listShopParameter[id].name + (string)MasterManager.MessageTexts.Find("SHOP_MENU_FULL_INVENTORY").Text, ValueDialogCancelDummy, "CURSOR_DECIDE");
						}
						else
						{
							//各消費アイテムの最大購入量を格納するためのint
							int maxBuyCount = Mathf.Min(Mathf.FloorToInt(GameManager.Gold / _listShopParameter[id].price), belongingItemCount);
							// 最大数が999個のため999を上回っている場合は直す
							maxBuyCount = Mathf.Min(999, maxBuyCount);

							// The save item is bought one at a time through a plain confirm
							// dialog. Its price depends on the buy count, so BuySaveItem increases
							// that count and rebuilds the list.
							if (_listShopParameter[id].id == saveItemId)
							{
								MenuManager.Instance.DialogOpen(" " + _listShopParameter[id].name + "\n" + _listShopParameter[id].price + "G" + (string)MasterManager.MessageTexts.Find("SHOP_MENU_BUY_DIALOG").Text, BuySaveItem, ValueDialogCancelDummy, "CURSOR_DECIDE", "CURSOR_CANCEL");
							}
							else
							{
								// The value dialog lets the player pick from 1 to maxBuyCount at
								// the unit price, and the chosen number is passed to
								// BuyDisposableItem as itemCount.
								MenuManager.Instance.DialogOpenValue(" " + _listShopParameter[id].name + (string)MasterManager.MessageTexts.Find("SHOP_MENU_BUY_DIALOG").Text, BuyDisposableItem, ValueDialogCancelDummy, 1, maxBuyCount, _listShopParameter[id].price, "CURSOR_DECIDE", "CURSOR_CANCEL");
							}
						}
					}
					return;

				default:
					return;
			}
		}

		private void BuyDisposableItem(int itemCount)
		{
			string itemId = _listShopParameter[_selectedItemID].id;

			// The whole total is paid first, and then one entity is sent per unit. For example, 3
			// units at 150 pay 450 and make three stack sends.
			GameManager.PayGold(itemCount * _listShopParameter[_selectedItemID].price);

			for (int i = 0; i < itemCount; i++)
			{
				ItemEntity item = new ItemEntity(itemId);
				if (_storeFlag == true)
				{
					InventoryManager.Instance.SendToStackStorage(item);
				}
				else
				{
					InventoryManager.Instance.SendToStackInventory(item);
				}
			}
			SetBelongingDisposableItemCount(itemId);
			OnTradeComplete();
		}

		/// <summary>
		/// セーブアイテムの購入
		/// </summary>
		public void BuySaveItem()
		{
			string itemId = _listShopParameter[_selectedItemID].id;
			// Only the save item may be bought here; any other row returns without paying.
			if (itemId != saveItemId)
			{
				return;
			}

			GameManager.PayGold(_listShopParameter[_selectedItemID].price);

			ItemEntity item = new ItemEntity(itemId);
			if (_storeFlag == true)
			{
				InventoryManager.Instance.SendToStackStorage(item);
			}
			else
			{
				InventoryManager.Instance.SendToStackInventory(item);
			}
			SetBelongingDisposableItemCount(itemId);

			// The trade completes before the count rises; the rebuild below then shows the next
			// price.
			OnTradeComplete();

			// 購入回数フラグを加算する
			int flagCount = FlagManager.GetIntegerFlag(saveItemBuyCountFlagId);

			// The count only increases while it is below int.MaxValue, so it cannot overflow.
			if (flagCount < int.MaxValue)
			{
				flagCount++;
				FlagManager.SetFlag(saveItemBuyCountFlagId, flagCount);
			}

			// セーブアイテムが入っている項目を再表示して料金を更新する
			int reDrawTypeIndex = 0;
			// Finds the DISPOSABLE category row so the list that holds the save item is rebuilt.
			// With the current order this is index 3.
			for (int i = 0; i < _itemTypeIndex.Count; i++)
			{
				if (_itemTypeIndex[i] == ItemType.DISPOSABLE)
				{
					reDrawTypeIndex = i;
					break;
				}
			}

			if (reDrawTypeIndex < _itemTypeIndex.Count)
			{
				// ショップメニュー再表示
				MakeShopItemList(reDrawTypeIndex);
			}
		}

		/// <summary>
		/// 商品点数比較OpenScript
		/// </summary>
		/// <param name="id"></param>
		public void ShowItemCompareMenu(int id)
		{
			var itemType = _listShopParameter[id].itemType;
			// DISPOSABLE and OTHER goods have no compare screen.
			if (!IsNormalItem(itemType))
			{
				return;
			}

			// 装備中アイテムの情報を取得
			var pc = GameManager.GetActivePc();

			// お店で売っている商品の製品情報
			ItemEntity compareItem;
			// A fixed-lot good is compared using its pre-made entity, so its mods are included.
			if (_listShopParameter[id].itemEntityForDescriptionWithMod != null)
			{
				compareItem = _listShopParameter[id].itemEntityForDescriptionWithMod;
			}
			else
			{
				compareItem = new ItemEntity(_listShopParameter[id].id);
			}

			if (pc == null || compareItem == null)
			{
				return;
			}

			// 武器は武器枠3つ分と比較
			if (compareItem.ItemType == ItemType.WEAPON)
			{
				var itemCompareInfo = new ItemCompareMenuThreeToOne.ItemCompareInfoThreeToOne(
							pc.GetEquipment(CharacterEntity.EquipSlot.WEAPON_LEFT, true),
							pc.GetEquipment(CharacterEntity.EquipSlot.WEAPON_CENTER, true),
							pc.GetEquipment(CharacterEntity.EquipSlot.WEAPON_RIGHT, true),
							compareItem,
							true
						);

				MenuManager.Instance.MenuOpen(MenuManager.MenuID.ITEM_COMPARE_THREE_TO_ONE, MenuManager.MenuOpenType.OVERRAY, itemCompareInfo);
			}
			else
			{
				// A protector or collar is compared with its single slot; any other type is
				// compared against a null equipped item. Both branches open the same menu id with
				// different info types.
				ItemEntity itemEntity = null;

				switch (compareItem.ItemType)
				{
					case ItemType.PROTECTOR:
						itemEntity = pc.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR, true);
						break;
					case ItemType.COLLAR:
						itemEntity = pc.GetEquipment(CharacterEntity.EquipSlot.COLLAR, true);
						break;
					default:
						break;
				}

				var itemCompareInfo = new ItemCompareMenu.ItemCompareInfo(itemEntity, compareItem, false);

				MenuManager.Instance.MenuOpen(MenuManager.MenuID.ITEM_COMPARE_THREE_TO_ONE, MenuManager.MenuOpenType.OVERRAY, itemCompareInfo);
			}

			// メニュー上のキー入力を切る
			MenuManager.Instance.SetCloseButtonCallBack(null);
			_shopItemList.Suspend(true);
		}

		public void Close(int id)
		{
			MenuClose();
		}

		/// <summary>
		/// 商品入力に戻る
		/// </summary>
		public void BackItemCategory(int id)
		{
			_currentMenuList = _itemCategoryList;

			_itemCategoryList.Resume();
			_shopItemList.gameObject.SetActive(false);
			_shopInfomationRoot.SetActive(false);
			_sortTitle.SetActive(false);

			_isItemListResume = false;

			// ボタンガイドを表示
			MenuManager.Instance.OpenButtonGuide();
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.UpdateButtonGuide();

			MenuManager.Instance.SetCloseButtonCallBack(null);
		}

		/// <summary>
		/// The space counter is refreshed before the base trade handling runs.
		/// </summary>
		protected override void OnTradeComplete()
		{
			UpdateInventoryCount();
			base.OnTradeComplete();
		}

		/// <summary>
		/// Shows the used and maximum space of the current destination, for example "12/40".
		/// </summary>
		public void UpdateInventoryCount()
		{
			if (_storeFlag)
			{
				_inventoryCount.SetText(InventoryManager.Instance.GetStorageItemCount().ToString() + "/" + InventoryManager.Instance.GetStorageSpaceMax().ToString());

			}
			else
			{
				_inventoryCount.SetText(InventoryManager.Instance.GetInventoryItemCount().ToString() + "/" + InventoryManager.Instance.GetInventorySpaceMax().ToString());
			}
		}

		private void EmptyGold(int id)
		{
			var messageText = (string)MasterManager.MessageTexts.Find("SHOP_MENU_EMPTYGOLD").Text;
			MenuManager.Instance.DialogOpenOK(messageText, null, "CURSOR_DECIDE");
		}

		/// <summary>
		/// NewKey有りの商品カテゴリがあるか
		/// </summary>
		private bool NewItemTypeExits(ItemType itemType)
		{
			if (_shopMaster == null) return false;

			bool flag = false;

			foreach (MmShop.ShopItem item in _shopMaster.ShopItems)
			{
				if (MasterManager.Items.Find(item.ItemId).ItemType == itemType
					&& FlagManager.GetIntegerFlag(item.Flag) == 1)//SYSTEM_NEWフラグと同値
				{
					flag = true;
					break;
				}
				else if (MasterManager.Items.Find(item.ItemId).ItemType == ItemType.OTHER
					&& itemType == ItemType.DISPOSABLE
					&& FlagManager.GetIntegerFlag(item.Flag) == 1)//SYSTEM_NEWフラグと同値
				{
					flag = true;
					break;
				}
			}

			return flag;
		}

		/// <summary>
		/// アイテム添加可能か確認
		/// </summary>
		/// <returns>true:添加可能,false:所持が満杯</returns>
		protected bool CanItemAddToInventory()
		{
			if (InventoryManager.Instance.IsInventoryMax())
			{
				// 所持限界オーバー時のダイアログ表示
				MenuManager.Instance.DialogOpenOK((string)MasterManager.MessageTexts.Find("INVENTORY_FULL").Text, ValueDialogCancelDummy, "CURSOR_DECIDE");
				return false;
			}
			return true;
		}

		/// <summary>
		/// 倉庫庫に添加可能か確認
		/// </summary>
		/// <returns>true:添加可能,false:所持が満杯</returns>
		protected bool CanItemAddToStorage()
		{
			if (InventoryManager.Instance.IsStorageMax())
			{
				// 所持限界オーバー時のダイアログ表示
				MenuManager.Instance.DialogOpenOK((string)MasterManager.MessageTexts.Find("STORAGE_FULL").Text, ValueDialogCancelDummy, "CURSOR_DECIDE");
				return false;
			}
			return true;
		}

		/// <summary>
		/// 消費アイテムを所持品に添加可能か確認
		/// </summary>
		/// <param name="id">購入リスト内のアイテムインデックス</param>
		/// <returns>true:添加可能,false:所持が満杯</returns>
		protected bool CanDisposableItemAddToInventory(int id)
		{
			var dItem = _listShopParameter[id];
			if (InventoryManager.Instance.IsStackInventoryDisposableItemMax(dItem.id))
			{
				// 一つのアイテムが最大所持数を超えた
				MenuManager.Instance.DialogOpenOK(dItem.name + (string)MasterManager.MessageTexts.Find("INVENTORY_DISPOSABLE_FULL").Text, ValueDialogCancelDummy, "CURSOR_DECIDE");
				return false;
			}
			if (InventoryManager.Instance.IsInventoryMax()
				&& InventoryManager.Instance.GetStackInventoryCount(_listShopParameter[id].id) == 0)
			{
				// 所持限界オーバー時のダイアログ表示
				MenuManager.Instance.DialogOpenOK((string)MasterManager.MessageTexts.Find("INVENTORY_FULL").Text, ValueDialogCancelDummy, "CURSOR_DECIDE");
				return false;
			}
			return true;
		}

		/// <summary>
		/// 消費アイテムを保管庫に添加可能か確認
		/// </summary>
		/// <param name="id">購入リスト内のアイテムインデックス</param>
		/// <returns>true:添加可能,false:所持が満杯</returns>
		protected bool CanDisposableItemAddToStorage(int id)
		{
			// This check is true only when the stored count equals int.MaxValue.
			if (InventoryManager.Instance.GetStackStorageCount(_listShopParameter[id].id) >= int.MaxValue)
			{
				// 一つのアイテムが最大数を超えた
				MenuManager.Instance.DialogOpenOK(_listShopParameter[id].name + (string)MasterManager.MessageTexts.Find("STORAGE_DISPOSABLE_FULL").Text, ValueDialogCancelDummy, "CURSOR_DECIDE");
				return false;
			}
			// As with the inventory, a full storage blocks the purchase only when there is no
			// existing stack to add to.
			if (InventoryManager.Instance.IsStorageMax() && InventoryManager.Instance.GetStackStorageCount(_listShopParameter[id].id) == 0)
			{
				// 所持限界オーバー時のダイアログ表示
				MenuManager.Instance.DialogOpenOK((string)MasterManager.MessageTexts.Find("STORAGE_FULL").Text, ValueDialogCancelDummy, "CURSOR_DECIDE");
				return false;
			}

			return true;
		}

		protected bool IsNormalItem(ItemType itemType)
		{
			switch (itemType)
			{
				case ItemType.DISPOSABLE:
				case ItemType.OTHER:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Initialize must run here, before MenuStart, because StartBuyMenu uses the index list,
		/// the dictionary and the callbacks it builds.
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
			// The startup data must be a boxed bool; the cast throws on null or on any other type.
			_storeFlag = (bool)_startUpData;
			// The sort is reset to item type each time the menu starts.
			_sortType = UiUtils.SortType.ITEM_TYPE;
			_sortTitle.SetActive(false);

			StartBuyMenu();

			// ボタンガイドを表示
			MenuManager.Instance.OpenButtonGuide();
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.UpdateButtonGuide();

			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuUpdate()
		{
			_currentMenuList.ModuleUpdate();
		}

		public override void MenuEnd()
		{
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
		/// Called when the compare overlay closes. It restores the close button, the full guide and
		/// the input that ShowItemCompareMenu paused.
		/// </summary>
		public override void ResumeMenuOverRay()
		{
			// キー入力とボタンガイドをもどす
			MenuManager.Instance.SetCloseButtonCallBack(() => BackItemCategory(0));
			MenuManager.Instance.OpenButtonGuide();
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_X, (string)MasterManager.MessageTexts.Find("ITEMCOMPARE_TITLE").Text);
			MenuManager.Instance.UpdateButtonGuide();

			_shopItemList.Resume();
		}
	}
}
