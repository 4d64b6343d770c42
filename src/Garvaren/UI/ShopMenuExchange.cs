/*
 * Runs the shop's exchange counter, where items are traded for a token count kept in the integer
 * flag _exchangeItemNumFlag instead of money. MenuInitualize loads the exchange shop master and
 * the token item's display name. MenuStart filters the shop rows by platform and DLC and packs
 * each into a ShopParameter, whose extensionText slots ShopMenuExchangeListFactor reads back, then
 * shows the token balance. Deciding on a row opens a yes/no dialog for normal items or a quantity
 * dialog for other types, and both check the token count before opening. The confirm callbacks
 * find the row again through _selectedItemID, lower the flag, add items to the inventory and
 * refresh the texts.
 */
using System;
using System.Collections.Generic;
using Dogs;
using Dogs.Core;
using Dogs.DLC;
using Dogs.Item;
using Dogs.Master;
using Garvaren.Core;
using TMPro;
using UnityEngine;

namespace Garvaren.UI
{
	/// <summary>
	/// ショップ交換メニュー
	/// </summary>
	public class ShopMenuExchange : ShopMenuBuy
	{
		/// <summary>商品アイテムリスト</summary>
		[SerializeField]
		[Header("商品アイテムメニュー")]
		private MenuListModule _itemListModule;

		/// <summary>商品名テキスト</summary>
		[SerializeField]
		private MenuText _exchangeItemNameText;

		/// <summary>必要所持アイテム数テキスト</summary>
		[SerializeField]
		private MenuText _exchangeItemCountText;

		/// <summary>交換所ID</summary>
		private const string _exchangeShopId = "EXCHANGE_SHOP";
		/// <summary>交換アイテムID</summary>
		private const string _exchangeItemId = "DOID_EXTEND_ITEM_025";

		/// <summary>交換用アイテム数フラグ名</summary>
		private const string _exchangeItemNumFlag = "SF_EXTEND_FLAG_007";

		/// <summary>交換用アイテム名</summary>
		private string _exchangeItemName;

		/// <summary>初期化</summary>
		private void Initialize()
		{
			// MakeItemList walks this master's ShopItems, and the cached token name feeds every
			// exchange dialog and UpdateExchangeItemText, so this has to run before MenuStart.
			this._shopMaster = MasterManager.MmShops.Find("EXCHANGE_SHOP");
			this._exchangeItemName = MasterManager.Items.Find("DOID_EXTEND_ITEM_025").PublicName;
		}

		/// <summary>リスト作成</summary>
		private void MakeItemList()
		{
			// The callbacks below use their id argument as an index into this list, so it is
			// cleared and refilled here rather than appended to.
			this._listShopParameter.Clear();
			List<string> itemIdOfNotBuy = new List<string>();
			itemIdOfNotBuy.Clear();

			// On platforms other than PlayStation 4 and Nintendo Switch, the two collaboration
			// item IDs are left out of the listing.
			if(!GameManager.IsPlayStation4Platform() && !GameManager.IsNintendoSwitchPlatform())
			{
				itemIdOfNotBuy.Add("VWID_COLLABO_A");
				itemIdOfNotBuy.Add("DCID_COLLABO_A");
			}

			foreach (var data in this._shopMaster.ShopItems)
			{
				if(itemIdOfNotBuy.Contains(data.ItemId))
				{
					continue;
				}

				// A row with a DLC flag is listed only when DLC is enabled and that flag is on.
				// Rows with no DLC flag pass this step.
				if (!string.IsNullOrEmpty(data.DlcFlag))
				{
					if(!DLCManager.IsEnabled() || !DLCManager.IsFlagEnable(data.DlcFlag))
					{
						continue;
					}
				}

				string newIconKey = null;
				if (!string.IsNullOrEmpty(data.Flag))
				{
					var flagValue = int.MaxValue;
					//所持数が0以下ならスキップ
					if (flagValue <= 0)
					{
						continue;
					}
					else if (1 == flagValue)
					{
						newIconKey = ShopmenuListFactorBase.shopNewKey;
					}
				}

				var item = MasterManager.Items.Dict[data.ItemId];
				var shopParam = new ShopMenuBase.ShopParameter();
				shopParam.name = item.PublicName;
				shopParam.id = item.ItemId;
				shopParam.price = item.Price;
				shopParam.itemType = item.ItemType;
				shopParam.maxItemCount = item.MaxItemCount;
				shopParam.fixLotId = data.FixLotId;
				shopParam.exchangeItemNum = data.ExhangeItemNum;

				// A fixed-lot row gets a prebuilt entity so the list can show its mod score in
				// extension slot 2. Rows without a lot leave that slot null.
				if (!string.IsNullOrEmpty(shopParam.fixLotId))
				{
					shopParam.itemEntityForDescriptionWithMod = ItemLotUtils.CreateItemAutoJudg(shopParam.fixLotId);
				}

				shopParam.SetName(shopParam.name);
				// Only disposable items take a bullet capacity; every other type gets 0.
				if (item.ItemType == ItemType.DISPOSABLE)
				{
					shopParam.capacity = item.BulletCapacity;
				}
				else
				{
					shopParam.capacity = 0;
				}
				shopParam.cancelCallback = this.OnCancel;
				string exchangedKey = null;
				// Rows not yet exchanged show their description on focus. On decide, non-normal
				// types go to the quantity dialog, and normal types go to the yes/no dialog and
				// also get the compare menu on function 2. Exchanged rows only carry the exchanged
				// marker and hide the info panel on focus.
				if (!this.HasItemExchanged())
				{
					shopParam.focusCallback = this.SetExcahangeItemDescription;
					if(!IsNormalItem( item.ItemType))
					{
						shopParam.decideCallback = this.OpenDisposableItemExchangeDialog;
					}
					else
					{
						shopParam.decideCallback = this.OpenItemExchangeDialog;
						shopParam.function2CallBack = this.ShowItemCompareMenu;
					}
				}
				else
				{
					exchangedKey = ShopMenuExchangeListFactor.ecxhandedKey;
					shopParam.focusCallback = this.DisableItemDescription;
				}

				//表示テキスト
				shopParam.extensionText.Add(item.ItemId);
				shopParam.extensionText.Add(null);
				var modScore = shopParam.itemEntityForDescriptionWithMod != null ? shopParam.itemEntityForDescriptionWithMod.GetModTotalScore().ToString() : null;
				shopParam.extensionText.Add(modScore);
				shopParam.extensionText.Add(null);
				shopParam.extensionText.Add(data.ExhangeItemNum.ToString());
				shopParam.extensionText.Add(newIconKey);
				shopParam.extensionText.Add(exchangedKey);

				this._listShopParameter.Add(shopParam);
				// This runs once for each listed row, each time setting the same lambda, which
				// returns to item category 0.
				MenuManager.Instance.SetCloseButtonCallBack(() => this.BackItemCategory(id: 0));
			}
			// When every row was filtered out, one sold-out row with only a cancel callback is
			// added and the info panel is hidden, so the list handed on is never empty.
			this._shopInfomationRoot.SetActive(true);
			if (this._listShopParameter.Count == 0)
			{
				var shopDummyParam = new ShopMenuBase.ShopParameter();
				shopDummyParam.name = MasterManager.MessageTexts.Find("SHOP_MENU_SOLDOUT").Text;
				shopDummyParam.SetName(shopDummyParam.name);
				shopDummyParam.cancelCallback = this.OnCancel;
				this._shopInfomationRoot.SetActive(false);
				this._listShopParameter.Add(shopDummyParam);
			}
			// The list module takes the base parameter type, so the rows are copied into a
			// List<MenuListModuleParameterBase>.
			var castParameters = new List<MenuListModuleParameterBase>();
			castParameters.AddRange(this._listShopParameter);
			this._shopItemList.Initialize(castParameters, 11, this._isItemListResume);
			this._shopItemList.gameObject.SetActive(true);
		}

		/// <summary>キャンセル</summary>
		/// <param name="id">ID</param>
		private void OnCancel(int id)
		{
			this.MenuClose();
		}

		/// <summary>詳細更新:アイテム交換所</summary>
		/// <param name="id">ID</param>
		private void DisableItemDescription(int id)
		{
			this._shopInfomationRoot.SetActive(false);
		}

		/// <summary>選択商品の説明表示</summary>
		/// <param name="id">選択ID</param>
		private void SetExcahangeItemDescription(int id)
		{
			this._shopInfomationRoot.SetActive(true);
			// Normal items also show the X button for comparison, which matches the
			// function2CallBack set in MakeItemList. Other items show the disposable count area
			// instead.
			if(IsNormalItem(_listShopParameter[id].itemType))
			{
				this._disposableItemCountRoot.SetActive(false);
				MenuManager.Instance.OpenButtonGuide();
				MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
				MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
				MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_X, MasterManager.MessageTexts.Find("ITEMCOMPARE_TITLE").Text);
				MenuManager.Instance.UpdateButtonGuide();
			}
			else
			{
				this._disposableItemCountRoot.SetActive(true);
				MenuManager.Instance.OpenButtonGuide();
				MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
				MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
				MenuManager.Instance.UpdateButtonGuide();
			}
			// The inherited purchase description fills the detail panel.
			this.SetBuyItemDescription(id);
		}
		/// <summary>交換所でアイテム交換済みか</summary>
		/// <returns> TRUE：アイテム交換済み </returns>
		private bool HasItemExchanged()
		{
			return false;
		}

		/// <summary>
		/// 必要数のアイテムを持っているか
		/// </summary>
		/// <param name="requiredNum"> 必要個数 </param>
		/// <returns> 持っているならTRUE </returns>
		private bool IsRequiredItemCounEnought(int requiredNum)
		{
			// The balance is read from the integer flag, not from the inventory. For example, with
			// 7 held and 10 required, the shortage dialog opens and false is returned. With
			// exactly 10 held, the check passes.
			var currentHave = FlagManager.GetIntegerFlag(_exchangeItemNumFlag);
			if (currentHave < requiredNum)
			{
				MenuManager.Instance.DialogOpenOK(
					messageText: UiUtils.GetTextMessageMaster("SHOP_MENU_EXCHANGE_DIALOG_ITEM_SHORTAGE"),
					okCallback: null,
					yesDecideSeId: "CURSOR_DECIDE");

				return false;
			}

			return true;
		}


		/// <summary>アイテム交換処理</summary>
		private void OpenItemExchangeDialog(int id)
		{
			// The space check runs first, and the token check is skipped when it fails.
			if (!this.CanItemAddToInventory())
			{
				return;
			}

			var requiredItemNum = _listShopParameter[id].exchangeItemNum;
			var exchangedItemName = _listShopParameter[id].name;
			var requiredItemName = this._exchangeItemName;

			if(!IsRequiredItemCounEnought(requiredItemNum))
			{
				return;
			}

			// The dialog's yes callback takes no arguments, so the row is stored here and
			// ItemExchange reads it back.
			this._selectedItemID = id;
			MenuManager.Instance.DialogOpen(
				messageText: UiUtils.GetTextSwapStrings(UiUtils.GetTextMessageMaster("SHOP_MENU_EXCHANGE_DIALOG"), 
				 requiredItemName, requiredItemNum.ToString(), exchangedItemName),
				yesCallback: this.ItemExchange,
				noCallback: this.ValueDialogCancelDummy,
				yesDecideSeId: "CURSOR_DECIDE",
				noDecideSeId: "CURSOR_CANCEL");
		}

		/// <summary>アイテム交換処理（確定）</summary>
		private void ItemExchange()
		{
			// A fixed-lot row builds a new entity from its lot on each exchange, apart from the
			// preview entity made in MakeItemList. Other rows build a plain entity from the item
			// ID.
			var entity = (ItemEntity)null;
			string id = _listShopParameter[this._selectedItemID].id;
			var fixlotid = _listShopParameter[this._selectedItemID].fixLotId;
			if (!string.IsNullOrEmpty(fixlotid))
			{
				entity = ItemLotUtils.CreateItemAutoJudg(fixlotid);
			}
			else
			{
				entity = new ItemEntity(id, null);
			}
			if (entity == null)
			{
				return;
			}
			var currentHave = FlagManager.GetIntegerFlag(_exchangeItemNumFlag);
			// Tokens are taken once the item is built, so a failed build spends none.
			currentHave -= _listShopParameter[this._selectedItemID].exchangeItemNum;
			FlagManager.SetFlag(_exchangeItemNumFlag, currentHave);
			//リストから選択したアイテムをインベントリに
			InventoryManager.Instance.SendToInventory(entity);

			// Refreshes the description and the balance text so the new token count shows at once.
			OnExchangeFinish(this._selectedItemID);
		}

		/// <summary>消費アイテム交換</summary>
		private void OpenDisposableItemExchangeDialog(int id)
		{
			//消費アイテムは所持数MAX判定
			if (!this.CanDisposableItemAddToInventory(id))
			{
				return;
			}

			if(!IsRequiredItemCounEnought(_listShopParameter[id].exchangeItemNum))
			{
				return;
			}

			var requiredItemNum = _listShopParameter[id].exchangeItemNum;
			var exchangedItemName = _listShopParameter[id].name;

			// The dialog's upper bound is the smaller of two numbers: how many exchanges the
			// tokens pay for, and the free stack space. For example, 25 tokens at 10 each gives 2
			// by integer division, and maxItemCount 99 with 98 already stacked gives 1, so max is
			// 1.
			int hadItemCount = FlagManager.GetIntegerFlag(_exchangeItemNumFlag) / requiredItemNum;
			var capIndex = _listShopParameter[id].maxItemCount - InventoryManager.Instance.GetStackInventoryCount(_listShopParameter[id].id);
			var max = Mathf.Min(hadItemCount, capIndex);

			this._selectedItemID = id;
			// With min 0 the dialog can confirm zero. DisposableItemExchange then takes nothing
			// and adds nothing, but still refreshes the texts.
			MenuManager.Instance.DialogOpenValue(
				messageText: UiUtils.GetTextSwapStrings(UiUtils.GetTextMessageMaster("SHOP_MENU_EXCHANGE_DIALOG_DISPOSABLE"), exchangedItemName),
				okCallback: this.DisposableItemExchange,
				noCallback: this.ValueDialogCancelDummy,
				min: 0,
				max: max,
				yesDecideSeId: "CURSOR_DECIDE",
				noDecideSeId: "CURSOR_CANCEL");
		}

		/// <summary>アイテム購入（消費アイテム）</summary>
		/// <param name="count">消費アイテム個数</param>
		private void DisposableItemExchange(int count)
		{
			// Unlike ItemExchange, the whole cost is taken before any item is built. For example,
			// cost 10 and count 3 with 35 held leaves 5.
			var currentHave = FlagManager.GetIntegerFlag(_exchangeItemNumFlag);
			currentHave -= _listShopParameter[this._selectedItemID].exchangeItemNum * count;
			FlagManager.SetFlag(_exchangeItemNumFlag, currentHave);

			// Each unit is built as its own entity and sent to the stack inventory.
			for (int i = 0; i < count; i++)
			{
				var entity = (ItemEntity)null;
				string id = _listShopParameter[this._selectedItemID].id;
				var fixlotid = _listShopParameter[this._selectedItemID].fixLotId;
				if (!string.IsNullOrEmpty(fixlotid))
				{
					entity = ItemLotUtils.CreateItemAutoJudg(fixlotid);
				}
				else
				{
					entity = new ItemEntity(id, null);
				}

				if (entity == null)
				{
					return;
				}
				//リストから選択したアイテムをインベントリに
				InventoryManager.Instance.SendToStackInventory(entity);
			}

			OnExchangeFinish(this._selectedItemID);
		}

		/// <summary>交換し終わったとき</summary>
		/// <param name="id"></param>
		private void OnExchangeFinish(int id)
		{
			this.SetBuyItemDescription(id);
			this.UpdateExchangeItemText(id);
		}

		/// <summary>アイテムの交換済み情報更新</summary>
		/// <param name="id"></param>
		private void UpdateExchangeItemText(int id)
		{
			// Shows the token name and the flag value with an x prefix, so 12 tokens reads x12.
			this._exchangeItemNameText.SetText(this._exchangeItemName, true);
			this._exchangeItemCountText.SetText("x" + FlagManager.GetIntegerFlag(_exchangeItemNumFlag), true);
		}

		/// <summary>メニュー初期化</summary>
		public override void MenuInitualize()
		{
			// Loads the master data before the sequence moves on, so MakeItemList in MenuStart
			// finds _shopMaster set.
			this.Initialize();

			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>メニュー開始待ち</summary>
		public override void MenuStartWait()
		{
		}
		
		/// <summary>メニュー開始</summary>
		public override void MenuStart()
		{
			this.MakeItemList();

			// Shows the token balance before any row has been exchanged.
			this.UpdateExchangeItemText(0);

			this._menuListPosition.ShowPosition1();
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>メニュー動作</summary>
		public override void MenuUpdate()
		{
			// Runs the serialized item list module once per frame.
			this._itemListModule.ModuleUpdate();
		}

		/// <summary>メニュー終了</summary>
		public override void MenuEnd()
		{
			// These lifecycle steps have no work of their own and only advance the menu sequence.
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>メニュー終了</summary>
		public override void MenuFinish()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>インスタンス破棄</summary>
		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
	}
}
