/*
 * Runs an in-game shop screen that buys or sells items for vehicles (cannons, machine guns, SE
 * weapons, engines, trait chips) or for humans (other items, materials, valuables, weapons,
 * protectors), plus a buy-only vending machine mode. Open creates the menu from a cached prefab
 * and stores type, category and shop id. Init then sets headers and the cursor, and MakeGroup
 * registers the tabbed list controllers before MakeList starts three list-building coroutines.
 * Each coroutine reports to FinishMakeVehicleList or FinishMakeHumanList, and the third report
 * opens the tab group and hides the loading screen. Choosing an entry goes through Decide to Buy,
 * MultipleBuy, Sell or MultipleSell, which chain confirmation dialogs by callback before
 * BuyExecution or SellExecution change the inventory and rebuild the lists. A saved cursor target,
 * the last dialog and a purchase flag are shared across those steps, and the flag reaches the
 * caller's callback when HideMenu closes the screen.
 */
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI.MainMenu
{
	/// <summary>
	/// Open creates each instance from a prefab, so every serialized field below must be wired in
	/// both shop prefabs. The static fields hold the cached prefabs and the instance opened last.
	/// </summary>
	public class ShopMenu : MenuBase
	{
		/// <summary>
		/// Fills the two static prefab caches from Resources and loads only the ones still missing,
		/// so repeated calls cost nothing once both are cached. Resources.Load gives null when
		/// nothing is at the path, which leaves that cache empty, and Open then tries again on its
		/// next call.
		/// </summary>
		public static void Load()
		{
			if (ShopMenu._instanceGameObjectPreLoadShop == null)
			{
				ShopMenu._instanceGameObjectPreLoadShop = Resources.Load<GameObject>("Prefabs/Shop/Prefabs/Shop");
			}
			if (ShopMenu._instanceGameObjectPreLoadVendingMachine == null)
			{
				ShopMenu._instanceGameObjectPreLoadVendingMachine = Resources.Load<GameObject>("Prefabs/Shop/Prefabs/Shop_VendingMachine");
			}
		}

		/// <summary>
		/// Builds and shows a shop menu under root and returns the new component. VendingMachine
		/// uses its own prefab, while Buy and Sell share the ordinary shop prefab. User input stays
		/// locked while the prefab is instantiated and configured. The callback is kept until the
		/// menu closes and then receives whether any purchase succeeded.
		/// </summary>
		public static ShopMenu Open(Transform root, ShopMenu.Type type, ShopMenu.Category category, string shopId, UnityAction<bool> callback)
		{
			Singleton<MenuCursor>.Instance.LockUserInput();
			// Uses Unity's object truth test, so a prefab reference that was never loaded or has
			// been destroyed counts as missing and triggers a reload.
			if (!ShopMenu._instanceGameObjectPreLoadShop || !ShopMenu._instanceGameObjectPreLoadVendingMachine)
			{
				ShopMenu.Load();
			}
			System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
			stopwatch.Start();
			// Overwrites the static reference, so opening a second shop makes the earlier one
			// unreachable through _instance.
			ShopMenu._instance = UnityEngine.Object.Instantiate<GameObject>((type == ShopMenu.Type.VendingMachine) ? ShopMenu._instanceGameObjectPreLoadVendingMachine : ShopMenu._instanceGameObjectPreLoadShop, root).GetComponent<ShopMenu>();
			stopwatch.Stop();
			// The canvas starts fully transparent so that nothing half-configured is drawn before
			// Init finishes.
			ShopMenu._instance._state = MenuBase.MenuState.INIT;
			ShopMenu._instance._canvasGroup.alpha = 0f;
			ShopMenu._instance._menuRoot = root;
			// HideMenu invokes this with _ret once the menu has animated out.
			ShopMenu._instance._callback = callback;
			ShopMenu._instance._type = type;
			ShopMenu._instance._category = category;
			ShopMenu._instance._shopId = shopId;
			// Must run after the assignments above, because Init and the list coroutines it starts
			// read _type, _category and _shopId.
			ShopMenu._instance.Init();
			Singleton<MenuCursor>.Instance.UnlockUserInput();
			return ShopMenu._instance;
		}

		/// <summary>
		/// Prepares the screen in a fixed order: header texts, cursor placement, list titles, the
		/// current tab group, then MakeGroup, which begins building the lists, and finally MenuIn.
		/// The Vehicle category has no VendingMachine branch, so in that pairing the title and
		/// subtitle keep whatever text the prefab holds.
		/// </summary>
		private void Init()
		{
			this._garageMoneyPlate.Initialize();
			// Only one tab strip is visible at a time, and it is chosen by category.
			if (this._category == ShopMenu.Category.Vehicle)
			{
				this._tankTabList.SetActive(true);
				this._humanTabList.SetActive(false);
			}
			else if (this._category == ShopMenu.Category.Human)
			{
				this._tankTabList.SetActive(false);
				this._humanTabList.SetActive(true);
			}
			if (this._type == ShopMenu.Type.Buy)
			{
				this._buy.SetActive(true);
				this._sell.SetActive(false);
			}
			else if (this._type == ShopMenu.Type.Sell)
			{
				this._buy.SetActive(false);
				this._sell.SetActive(true);
			}
			else if (this._type == ShopMenu.Type.VendingMachine)
			{
				this._buy.SetActive(true);
				this._sell.SetActive(false);
				// The vending machine reuses the buy header and fades the human tab strip to alpha
				// 0; the strip is hidden but not deactivated.
				this._humanTab.alpha = 0f;
			}
			if (this._category == ShopMenu.Category.Vehicle)
			{
				if (this._type == ShopMenu.Type.Buy)
				{
					this._textTitle.text = this._createMessageDictionary[ShopMenu.MessageType.BUY];
					this._textSubTitle.text = this._createMessageDictionary[ShopMenu.MessageType.TANK_BUY];
				}
				else if (this._type == ShopMenu.Type.Sell)
				{
					this._textTitle.text = this._createMessageDictionary[ShopMenu.MessageType.SELL];
					this._textSubTitle.text = this._createMessageDictionary[ShopMenu.MessageType.TANK_SELL];
				}
			}
			else if (this._category == ShopMenu.Category.Human)
			{
				if (this._type == ShopMenu.Type.Buy)
				{
					this._textTitle.text = this._createMessageDictionary[ShopMenu.MessageType.BUY];
					this._textSubTitle.text = this._createMessageDictionary[ShopMenu.MessageType.HUMAN_BUY];
				}
				else if (this._type == ShopMenu.Type.Sell)
				{
					this._textTitle.text = this._createMessageDictionary[ShopMenu.MessageType.SELL];
					this._textSubTitle.text = this._createMessageDictionary[ShopMenu.MessageType.HUMAN_SELL];
				}
				else if (this._type == ShopMenu.Type.VendingMachine)
				{
					this._textTitle.text = this._createMessageDictionary[ShopMenu.MessageType.VENDING];
					this._textSubTitle.text = this._createMessageDictionary[ShopMenu.MessageType.VENDING_SUB];
				}
			}
			// If the cursor already points somewhere (another menu is open), it nests into the
			// cannon list; otherwise the cursor is reset to that list. The cannon list is the
			// target in both categories.
			if (Singleton<MenuCursor>.Instance.Current)
			{
				Singleton<MenuCursor>.Instance.MoveInto(this._listControllerCannon.gameObject.GetComponent<MenuCursorTarget>());
			}
			else
			{
				Singleton<MenuCursor>.Instance.ResetCurrent(this._listControllerCannon.gameObject.GetComponent<MenuCursorTarget>());
			}
			// Pairs with MoveHistoryPop in MenuEnd so the cursor history stays balanced across the
			// menu's lifetime.
			Singleton<MenuCursor>.Instance.MoveHistoryPush();
			// Index 0 makes FinishMake*List open the first tab after the initial build.
			// RefreshList later replaces it so a rebuild returns to the same tab.
			this._currentListIndex = 0;
			this._nowLoadingIcon.SetActive(false);
			// Cleared here so that the completion handlers are allowed to open the group.
			// CancelMakeList sets it to stop them.
			this._cancelCoroutine = false;
			this.SetListTitle();
			// _currentlistGroup must be assigned before MakeGroup. When lists are short, the
			// coroutines can run to completion inside MakeList, and SetLoadScreen(false) then
			// reads this group at once through InitMenuTitle and UpdateSortName.
			if (this._category == ShopMenu.Category.Vehicle)
			{
				this._currentlistGroup = this._listGroupTank;
				this.MakeGroup(ShopMenu.Category.Vehicle);
			}
			else if (this._category == ShopMenu.Category.Human)
			{
				this._currentlistGroup = this._listGroupHuman;
				this.MakeGroup(ShopMenu.Category.Human);
			}
			base.MenuIn();
		}

		/// <summary>
		/// Turns on automatic button sounds for cursor movement while the shop is active.
		/// </summary>
		public override void MenuStart()
		{
			Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
		}

		/// <summary>
		/// Undoes the MoveHistoryPush made in Init.
		/// </summary>
		public override void MenuEnd()
		{
			Singleton<MenuCursor>.Instance.MoveHistoryPop();
		}

		/// <summary>
		/// Clears the static reference when the object is destroyed, so a stale component is not
		/// handed out later. Unity's truth test treats an already-destroyed reference as false, and
		/// in that case the field is left as it is.
		/// </summary>
		protected override void OnDestroy()
		{
			if (ShopMenu._instance)
			{
				ShopMenu._instance = null;
			}
		}

		/// <summary>
		/// Refreshes the displayed money and scrap after a trade changes them.
		/// </summary>
		private void RefreshMaterials()
		{
			this._garageMoneyPlate.UpdateMoneyAndScrap();
		}

		/// <summary>
		/// Closes the shop. It waits for MenuOut to finish, reports _ret to the caller (true only
		/// if at least one purchase succeeded), steps the cursor back to where it was before the
		/// shop, clears the static instance and destroys the object. The callback runs before
		/// destruction, so it can still read the menu.
		/// </summary>
		protected override IEnumerator HideMenu()
		{
			yield return base.StartCoroutine(MenuOut(null));
			// Copied into a local and null-checked, because Open accepts a null callback.
			UnityAction<bool> callback = this._callback;
			if (callback != null)
			{
				callback(this._ret);
			}
			Singleton<MenuCursor>.Instance.MoveBack();
			ShopMenu._instance = null;
			UnityEngine.Object.Destroy(base.gameObject);
			yield break;
		}

		/// <summary>
		/// Switches between the loading state and the list state. Loading shows the spinner, moves
		/// the cursor onto it so list input cannot reach half-built lists, hides the item
		/// description and list, and shows a return-only button guide. Leaving loading restores the
		/// list and title, then rebuilds the breadcrumb title, button guide and sort label.
		/// </summary>
		private void SetLoadScreen(bool isLoad)
		{
			if (isLoad)
			{
				this._nowLoadingIcon.SetActive(true);
				// MoveInto keeps the cursor history when a current target exists. ResetCurrent is
				// needed when nothing is focused yet.
				if (Singleton<MenuCursor>.Instance.Current != null)
				{
					Singleton<MenuCursor>.Instance.MoveInto(this._nowLoadingIcon.GetComponent<MenuCursorTarget>());
				}
				else
				{
					Singleton<MenuCursor>.Instance.ResetCurrent(this._nowLoadingIcon.GetComponent<MenuCursorTarget>());
				}
				this._itemMenuDescriptionController.HideAll();
				this._listRoot.alpha = 0f;
				this._menuTitle.SetVisible(false);
				this.SetButtonGuideForLoading();
			}
			else
			{
				// The spinner must be turned off before UpdateSortName below, because that method
				// does nothing while the spinner's GameObject is active.
				this._nowLoadingIcon.SetActive(false);
				this._listRoot.alpha = 1f;
				this._menuTitle.SetVisible(true);
				// InitMenuTitle rebuilds the entries that UpdateSortName then edits at position 2,
				// so these two calls must stay in this order.
				this.InitMenuTitle();
				this.SetButtonGuide(this._type);
				this.UpdateSortName();
			}
		}

		/// <summary>
		/// Buys exactly one unit after a yes/no dialog. Vehicle weapons and engines keep maxCount
		/// at 99, so they never reach the inventory-limit caution. For every other item, maxCount
		/// is the free inventory space, ITEM_INVENTORY_MAX minus the owned count, clamped to
		/// 0..ITEM_INVENTORY_MAX. For example, a maximum of 99 with 97 owned gives 2, and 120 owned
		/// gives -21, which clamps to 0 and shows the caution.
		/// </summary>
		private void Buy(ItemEntityBase itemEntity)
		{
			// 購入するアイテム数初期値
			int count = 1;
			int maxCount = 99;
			if (!(itemEntity is ItemVehicleWeaponEntity) && !(itemEntity is ItemVehicleEngineEntity))
			{
				int shopCount;

				// 商品の最大数を取得
				shopCount = ShopItem.GetNumOfPurchases(itemEntity.ItemId, itemEntity.Rarity, false);

				// 購入可能最大数を取得
				if (shopCount > Const.GetInt("SHOP_MAX_SELECT"))
				{
					shopCount = Const.GetInt("SHOP_MAX_SELECT");
				}

				// アイテム個数を取得
				int nowCount = (int)(Singleton<GameManager>.Instance.HasItem(itemEntity.ItemId) ? Singleton<GameManager>.Instance.GetItemCount(itemEntity.ItemId) : 0f);

				// 最大所持数 - 現在の所持数 = 最大個数
				maxCount = Mathf.Clamp(Const.GetInt("ITEM_INVENTORY_MAX") - nowCount, 0, Const.GetInt("ITEM_INVENTORY_MAX"));

				// 最大個数と商品の最大数比較
				if (shopCount > maxCount)
				{
					shopCount = maxCount;
				}
			}
			if (maxCount == 0)
			{
				// 数量確認
				this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);
				this._shopDialogComponent.OpenCaution("タイトル", this.GetMessageDialog(ShopMenu.MessageType.INVENTORY_LIMIT, null), new CommonDialog.Callback(this.CallBackDialog_Common));
			}
			else if (ShopItem.GetNumOfPurchases(itemEntity.ItemId, itemEntity.Rarity, false) <= 0)
			{
				// 売切れ
				this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);
				this._shopDialogComponent.OpenCaution("タイトル", this.GetMessageDialog(ShopMenu.MessageType.NOT_HAVE_MONEY, null), new CommonDialog.Callback(this.CallBackDialog_Common));
			}
			else
			{
				this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);

				// メッセージ作成
				List<string> Params = new List<string>();
				Params.Add(itemEntity.MasterData.PublicName);

				// 会話
				this._shopDialogComponent.OpenYesNo_Shop("タイトル", this.GetMessageDialog(ShopMenu.MessageType.SHOP_BUY_SINGLE, Params), ShopItem.GetItemBuyPrice(itemEntity.ItemId, itemEntity.Rarity) * count, delegate ()
				{
					this.BuyExecution(itemEntity, count);
				}, new CommonDialog.Callback(this.CallBackDialog_Common));
			}
		}

		/// <summary>
		/// Sells one owned entity through a chain of dialogs: price confirmation, then Sell_Owner
		/// (an equipped-item warning, with a capacity check for vehicle parts), then Sell_Rarity (a
		/// warning for rare items), and only then SellExecution. A "no" at any step ends in
		/// CallBackDialog_Common, which restores the cursor, and no sale happens.
		/// </summary>
		private void Sell(ItemEntityBase itemEntity)
		{
			// 購入アイテム数初期値
			int count = 1;
			this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);

			// メッセージ作成
			List<string> Params = new List<string>();
			Params.Add(itemEntity.MasterData.PublicName);

			// 会話
			this._shopDialogComponent.OpenYesNo_Shop("タイトル", this.GetMessageDialog(ShopMenu.MessageType.SHOP_SELL_SINGLE, Params), ShopItem.GetItemSellPrice(itemEntity.ItemId, itemEntity.Rarity) * count, delegate ()
			{
				// The equipment warning is shown before the rarity warning, so an equipped rare
				// item asks twice.
				this.Sell_Owner(itemEntity, delegate (bool ownerRet)
				{
					if (ownerRet)
					{
						this.Sell_Rarity(itemEntity, delegate (bool rarityRet)
						{
							if (rarityRet)
							{
								this.SellExecution(itemEntity, count);
								return;
							}
							this.CallBackDialog_Common();
						});
						return;
					}
					this.CallBackDialog_Common();
				});
			}, new CommonDialog.Callback(this.CallBackDialog_Common));
		}

		/// <summary>
		/// Buys a chosen quantity. The picker's maximum is the smallest of remaining stock,
		/// SHOP_MAX_SELECT and free inventory space. For example, stock 50, SHOP_MAX_SELECT 20,
		/// ITEM_INVENTORY_MAX 99 and 90 owned give min(50, 20, 9) = 9. Vehicle trait chips also
		/// come through here and are limited by the same inventory constants.
		/// </summary>
		private void MultipleBuy(ItemEntityBase itemEntity)
		{
			// 商品の最大数を取得
			int shopCount = ShopItem.GetNumOfPurchases(itemEntity.ItemId, itemEntity.Rarity, false);

			// 購入可能最大数を取得
			if (shopCount > Const.GetInt("SHOP_MAX_SELECT"))
			{
				shopCount = Const.GetInt("SHOP_MAX_SELECT");
			}

			// アイテム個数を取得
			int nowCount = (int)((Singleton<GameManager>.Instance.HasItem(itemEntity.ItemId)) ? Singleton<GameManager>.Instance.GetItemCount(itemEntity.ItemId) : 0f);

			// 最大所持数 - 現在の所持数 = 最大個数
			int maxCount = Mathf.Clamp(Const.GetInt("ITEM_INVENTORY_MAX") - nowCount, 0, Const.GetInt("ITEM_INVENTORY_MAX"));

			// 最大個数と商品の最大数比較
			if (shopCount > maxCount)
			{
				shopCount = maxCount;
			}
			// Full inventory is checked before stock. Zero free space shows a caution without
			// opening the picker.
			if (maxCount == 0)
			{
				// 数量確認
				this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);
				this._shopDialogComponent.OpenCaution("タイトル", this.GetMessageDialog(ShopMenu.MessageType.INVENTORY_LIMIT, null), new CommonDialog.Callback(this.CallBackDialog_Common));
			}
			else if (ShopItem.GetNumOfPurchases(itemEntity.ItemId, itemEntity.Rarity, false) <= 0)
			{
				// 売切れ
				this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);
				this._shopDialogComponent.OpenCaution("タイトル", this.GetMessageDialog(ShopMenu.MessageType.NOT_HAVE_MONEY, null), new CommonDialog.Callback(this.CallBackDialog_Common));
			}
			else
			{
				// The picker reports the chosen amount. Only a positive amount goes on to the
				// confirmation dialog.
				this._popupOrder.OpenShopCount(this._createMessageDictionary[ShopMenu.MessageType.SELECT_BUY], shopCount, ShopItem.GetItemBuyPrice(itemEntity.ItemId, itemEntity.Rarity), delegate (int amount)
				{
					if (amount > 0)
					{
						this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);

						// メッセージ作成
						List<string> Params = new List<string>();
						Params.Add(itemEntity.MasterData.PublicName);
						Params.Add(amount.ToString());
						// The confirmation shows the total price, the unit price times amount. For
						// example, a unit price of 120 and an amount of 3 show 360. The closure
						// captures amount, so BuyExecution receives exactly the confirmed
						// quantity.
						this._shopDialogComponent.OpenYesNo_Shop("タイトル", this.GetMessageDialog(ShopMenu.MessageType.SHOP_BUY, Params), ShopItem.GetItemBuyPrice(itemEntity.ItemId, itemEntity.Rarity) * amount, delegate ()
						{
							this.BuyExecution(itemEntity, amount);
						}, new CommonDialog.Callback(this.CallBackDialog_Common));
					}
				});
			}
		}

		/// <summary>
		/// Sells a chosen quantity. Ownership is confirmed first. The sellable count is then the
		/// total held minus equipped copies, except that the selected copy may be sold even when
		/// equipped. For example, 5 chips of one id with 2 equipped: if the selected chip is
		/// unequipped the count is 5 - 2 = 3, and if it is one of the equipped ones it is 5 - (2 -
		/// 1) = 4.
		/// </summary>
		private void MultipleSell(ItemEntityBase itemEntity)
		{
			// 売却所有者
			this.Sell_Owner(itemEntity, delegate (bool ownerRet)
			{

				// Whatever Sell_Owner showed, the cursor goes back to the entry saved in Decide
				// before the quantity picker opens.
				Singleton<MenuCursor>.Instance.Move(this.backupCursorTarget);

				if (ownerRet)
				{
					// 所有数
					int owherCount = 0;
					if (itemEntity is ItemVehicleTraitChipEntity)
					{
						// The cast to the trait chip type is guarded by the type test above. Only
						// copies that have an owner are kept, giving the equipped copies of this
						// item id.
						var sameItemIdList = Singleton<GameManager>.Instance.GetInventoryItems(itemEntity.ItemId).Cast<ItemVehicleTraitChipEntity>().Where(delegate (ItemVehicleTraitChipEntity entity)
						{
							return entity.GetOwner() != null;
						}).ToList<ItemEntityBase>();
						// One is subtracted when the selected chip itself is mounted, because the
						// user has already agreed to sell that copy.
						owherCount = (this.GetOwnerVehicle(itemEntity) == null) ? this.GetItemCount(sameItemIdList, itemEntity) : (this.GetItemCount(sameItemIdList, itemEntity) - 1);
					}
					else if (itemEntity is ItemHumanWeaponEntity || itemEntity is ItemHumanProtectorEntity)
					{
						var sameItemIdList = Singleton<GameManager>.Instance.GetInventoryItems(itemEntity.ItemId).Where(delegate (ItemEntityBase entity)
						{
							// Human weapons and protectors expose their owner through the
							// IHumanOwnership interface, so each entity is cast to it to test for
							// an owner.
							return ((HumanEntity.IHumanOwnership)entity).GetOwner() != null;
						}).ToList();
						owherCount = (this.GetOwnerHuman(itemEntity) == null) ? this.GetItemCount(sameItemIdList, itemEntity) : (this.GetItemCount(sameItemIdList, itemEntity) - 1);
					}
					// For items that are neither chips nor human gear, owherCount stays 0, so
					// every copy held is offered for sale.
					int count = UiUtils.GetItemCount(itemEntity.ItemId) - owherCount;
					this._popupOrder.OpenShopCount(this._createMessageDictionary[ShopMenu.MessageType.SELECT_SELL], count, ShopItem.GetItemSellPrice(itemEntity.ItemId, itemEntity.Rarity), delegate (int amount)
					{
						// The count check covers the case where every copy is equipped, which
						// makes count zero or negative, so nothing is sold even if the picker
						// returns a positive amount.
						if (amount > 0 && count > 0)
						{
							this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);

							// メッセージ作成
							List<string> Params = new List<string>();
							Params.Add(itemEntity.MasterData.PublicName);
							Params.Add(amount.ToString());
							this._shopDialogComponent.OpenYesNo_Shop("タイトル", this.GetMessageDialog(ShopMenu.MessageType.SHOP_SELL, Params), ShopItem.GetItemSellPrice(itemEntity.ItemId, itemEntity.Rarity) * amount, delegate ()
							{
								this.SellExecution(itemEntity, amount);
							}, new CommonDialog.Callback(this.CallBackDialog_Common));
						}
					});
				}
				else
				{
					this.CallBackDialog_Common();
				}
			});
		}

		/// <summary>
		/// Carries out a confirmed purchase. If ShopItem.BuyExecute reports success, it plays a
		/// sound for the shop type, refreshes money, sets the shop flag, marks _ret so the caller
		/// learns that something was bought, records the item id, and offers an equipment change.
		/// If it fails, only a caution dialog appears and nothing else changes.
		/// </summary>
		private void BuyExecution(ItemEntityBase itemEntity, int amount)
		{
			if (ShopItem.BuyExecute(itemEntity.ItemId, itemEntity.Rarity, amount))
			{
				// サウンド再生
				if (this._type == ShopMenu.Type.VendingMachine)
				{
					AkSoundEngine.PostEvent("Play_VendingMachine_Buy", Singleton<CamController>.Instance.Camera.gameObject);
				}
				else
				{
					AkSoundEngine.PostEvent("Play_Trade", Singleton<CamController>.Instance.Camera.gameObject);
				}

				this.RefreshMaterials();

				// The same flag is set after sales in SellExecution, so either kind of trade sets
				// it.
				Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_SHOP_BUY_FIRST_TIME");
				// 確認ダイアログ
				this._ret = true;

				Singleton<GameManager>.Instance.RecordBoughtShopItem(itemEntity.ItemId);

				// The list is rebuilt inside EquipmentChangeConfirmation, either after the equip
				// dialog or at once, depending on category and item type.
				this.EquipmentChangeConfirmation(itemEntity);
			}
			else
			{
				this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);

				// 売切れ
				this._shopDialogComponent.OpenCaution("タイトル", this.GetMessageDialog(ShopMenu.MessageType.NOT_HAVE_MONEY, null), new CommonDialog.Callback(this.CallBackDialog_Common));
			}
		}

		/// <summary>
		/// Carries out a confirmed sale. The entity is unequipped from its vehicle or human first,
		/// so ShopItem.SellExecute never removes an item that an owner still references. The lists
		/// are then rebuilt, because counts and equipped marks have changed, and the money display
		/// is refreshed.
		/// </summary>
		private void SellExecution(ItemEntityBase itemEntity, int amount)
		{
			// サウンド再生
			AkSoundEngine.PostEvent("Play_Trade", Singleton<CamController>.Instance.Camera.gameObject);

			// 装備中なら解除する
			if (this.GetOwnerVehicle(itemEntity) != null)
			{
				this.RemoveVehicleItem(itemEntity);
			}

			if (this.GetOwnerHuman(itemEntity) != null)
			{
				this.RemoveHumanItem(itemEntity);
			}


			ShopItem.SellExecute(itemEntity, amount);
			// リスト更新
			this.RefreshList();

			this.RefreshMaterials();

			Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_SHOP_BUY_FIRST_TIME");
		}

		/// <summary>
		/// After a purchase, asks whether to change equipment now. For vehicles, the question
		/// appears only when the player owns at least one vehicle. For humans, it appears only for
		/// weapons and protectors, and other items rebuild the list at once. "Yes" leaves for a
		/// status screen and "no" resets the cursor and rebuilds the list. The current cursor
		/// target is saved first so it can be restored later.
		/// </summary>
		private void EquipmentChangeConfirmation(ItemEntityBase itemEntity)
		{
			switch (_category)
			{
				case Category.Vehicle:
					if (Singleton<GameManager>.Instance.GetAllVehicleEntities(false).Length != 0)
					{
						backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
						this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);
						this._shopDialogComponent.OpenYesNo("タイトル", this.GetMessageDialog(ShopMenu.MessageType.SHOP_EQUIP, null), new CommonDialog.Callback(this.CallBackDialog_Equip_Tank), delegate ()
						{
							Singleton<MenuCursor>.Instance.ResetCurrent(null);
							this.RefreshList();
						});
					}
					break;
				case Category.Human:
					if (itemEntity is ItemHumanWeaponEntity || itemEntity is ItemHumanProtectorEntity)
					{
						backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
						this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);
						this._shopDialogComponent.OpenYesNo("タイトル", this.GetMessageDialog(ShopMenu.MessageType.SHOP_EQUIP, null), new CommonDialog.Callback(this.CallBackDialog_Equip_Human), delegate ()
						{
							Singleton<MenuCursor>.Instance.ResetCurrent(null);
							this.RefreshList();
						});
					}
					else
					{
						this.RefreshList();
					}
					break;
			}

		}

		/// <summary>
		/// Adds a confirmation for items of rarity 2 or higher and passes true straight through
		/// below that. For example, rarity 1 continues at once and rarity 3 shows a yes/no dialog.
		/// </summary>
		private void Sell_Rarity(ItemEntityBase itemEntity, UnityAction<bool> callback)
		{
			if (itemEntity.Rarity >= 2)
			{
				this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);
				this._shopDialogComponent.OpenYesNo("タイトル", this.GetMessageDialog(ShopMenu.MessageType.SHOP_SELL_HIGH_RARE, null), delegate ()
				{
					callback(true);
				}, delegate ()
				{
					callback(false);
				});
			}
			else
			{
				callback(true);
			}
		}

		/// <summary>
		/// Warns when the item is equipped, naming its owner. A vehicle part that is accepted goes
		/// on to Sell_Capacity, while a human item that is accepted returns true directly. An
		/// unequipped item returns true without a dialog. The vehicle owner is checked before the
		/// human owner.
		/// </summary>
		private void Sell_Owner(ItemEntityBase itemEntity, UnityAction<bool> callback)
		{
			if (this.GetOwnerVehicle(itemEntity) != null)
			{
				this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);
				var parameters = new List<string>() { this.GetOwnerVehicle(itemEntity).VehicleName };
				this._shopDialogComponent.OpenYesNo("タイトル", this.GetMessageDialog(ShopMenu.MessageType.SHOP_SELL_EQUIPMENT, parameters), delegate ()
				{
					this.Sell_Capacity(itemEntity, delegate (bool capacityRet)
					{
						if (capacityRet)
						{
							callback(true);
							return;
						}
						callback(false);
					});
				}, delegate ()
				{
					callback(false);
				});
			}
			else if (this.GetOwnerHuman(itemEntity) != null)
			{
				this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);
				var parameters = new List<string>() { this.GetOwnerHuman(itemEntity).PublicName };
				this._shopDialogComponent.OpenYesNo("タイトル", this.GetMessageDialog(ShopMenu.MessageType.SHOP_SELL_EQUIPMENT, parameters), delegate ()
				{
					callback(true);
				}, delegate ()
				{
					callback(false);
				});
			}
			else
			{
				callback(true);
			}
		}

		/// <summary>
		/// Checks the owning vehicle's status data before a mounted part is removed. The part's
		/// entity type picks the slot type, and UpdateParameterRemoveItem is asked about removing
		/// the part at its index on the owner. Only when the vehicle is not overloaded now and that
		/// call returns true does a caution yes/no appear, naming the vehicle and the part. Every
		/// other outcome continues with true.
		/// </summary>
		private void Sell_Capacity(ItemEntityBase itemEntity, UnityAction<bool> callback)
		{
			// Only Sell_Owner calls this method, and only after confirming that a vehicle owner
			// exists, so owner is not null here.
			VehicleEntity owner = this.GetOwnerVehicle(itemEntity);
			StatusVehicleData vehicleData = new StatusVehicleData();
			vehicleData.SetVehicle(owner);
			StatusVehicleData.ItemType itemType;
			if (itemEntity is ItemVehicleWeaponEntity)
			{
				itemType = StatusVehicleData.ItemType.WEAPON;
			}
			else if (itemEntity is ItemVehicleEngineEntity)
			{
				itemType = StatusVehicleData.ItemType.ENGINE;
			}
			else
			{
				if (!(itemEntity is ItemVehicleTraitChipEntity))
				{
					throw new ArgumentException("unsupported items '{0}'", itemEntity.EntityId);
				}
				itemType = StatusVehicleData.ItemType.CHIP;
			}

			// The current overload state is read before UpdateParameterRemoveItem is called,
			// because the two results are compared.
			bool isOverloadCapacity = vehicleData.IsOverloadCapacity(false);
			bool updateParameterRemoveItem = vehicleData.UpdateParameterRemoveItem(itemType, UiUtils.SearchItemIndexForVehicle(owner, itemEntity), 0, 0, 0);

			// 積載量を圧迫してダメでした
			if (!isOverloadCapacity && updateParameterRemoveItem)
			{
				this._shopDialogComponent = UiUtils.InstantiateCommonDialogForIB(this._dialogRootObject);
				var parameters = new List<string>() { owner.VehicleName, itemEntity.MasterData.PublicName };
				this._shopDialogComponent.OpenCautionYesNo("タイトル", this.GetMessageDialog(ShopMenu.MessageType.SHOP_SELL_CAPACITY, parameters), delegate ()
				{
					callback(true);
				}, delegate ()
				{
					callback(false);
				});
				return;
			}
			callback(true);
		}

		/// <summary>
		/// Rebuilds the breadcrumb title as [Buy or Sell, current tab title, current sort name].
		/// The vending machine adds neither the first nor the last entry and keeps only the tab
		/// title. This is consistent with LeftList, RightList and UpdateSortName, which edit
		/// positions 1 and 2 and skip the vending machine.
		/// </summary>
		private void InitMenuTitle()
		{
			this._menuTitle.Clear();
			if (this._type == ShopMenu.Type.Buy)
			{
				this._menuTitle.Add(this._createMessageDictionary[ShopMenu.MessageType.BUY]);
			}
			else if (this._type == ShopMenu.Type.Sell)
			{
				this._menuTitle.Add(this._createMessageDictionary[ShopMenu.MessageType.SELL]);
			}
			// Both branches add the same thing, and Category has only these two values, so every
			// shop adds the current tab title.
			if (this._category == ShopMenu.Category.Human)
			{
				this._menuTitle.Add(this._currentlistGroup.GetCurrentListTitle());
			}
			else if (this._category == ShopMenu.Category.Vehicle)
			{
				this._menuTitle.Add(this._currentlistGroup.GetCurrentListTitle());
			}
			if (this._type != ShopMenu.Type.VendingMachine)
			{
				this._menuTitle.Add(this._currentlistGroup.GetCurrentListController().GetNowSortName(0));
			}
		}

		/// <summary>
		/// Colors a price normal only when it is strictly below the player's gold. For example,
		/// with 500 gold, a price of 499 is normal and a price of 500 is red.
		/// </summary>
		private UiUtils.ColorType GetNameColor(int price)
		{
			if (price < Singleton<GameManager>.Instance.Gold)
			{
				return UiUtils.ColorType.NORMAL;
			}
			return UiUtils.ColorType.RED;
		}

		// リスト作成
		#region ListCreate
		// -- 車関係
		// 大砲
		private IEnumerator MakeList_VehicleWeapon()
		{
			// リスト情報定義
			List<ListControllerParameterItem> listItemParamC = new List<ListControllerParameterItem>();
			// Builds the cannon (C), machine gun (M) and SE (S) lists together from one pass over
			// the data, then hands each one to its controller. The coroutine yields every so often
			// so that long lists do not stall a frame. Only Buy and Sell fill entries; other types
			// reach the Initialize calls below with empty lists.
			List<ListControllerParameterItem> listItemParamM = new List<ListControllerParameterItem>();
			List<ListControllerParameterItem> listItemParamS = new List<ListControllerParameterItem>();

			// 処理関連
			int listCount = 0;
			// In the sell branches this counter becomes each row's acquisition-order key. It
			// restarts at 0 for each list, so the third cannon held gets 2.
			int getCount = 0;
			switch (this._type)
			{
				// 购入画面
				case ShopMenu.Type.Buy:
					// First pass: keeps only shop entries that exist in the vehicle weapon master
					// and sorts them into three buckets by weapon type. Types other than these
					// three are dropped.
					List<MmShop.ShopItem> itemList = ShopItem.GetShopItemList(this._shopId);
					List<ShopMenu.ShopItemParam> shopListCanon = new List<ShopMenu.ShopItemParam>();
					List<ShopMenu.ShopItemParam> shopListMachineGun = new List<ShopMenu.ShopItemParam>();
					List<ShopMenu.ShopItemParam> shopListSe = new List<ShopMenu.ShopItemParam>();
					listCount = 0;

					// リスト編成用にランダムアイテムを除いた値保持
					foreach (var item in itemList)
					{
						// 大砲
						if (Singleton<MasterManager>.Instance.ItemVehicleWeapons.Dict.ContainsKey(item.ItemId))
						{
							ShopMenu.ShopItemParam shopItem = new ShopMenu.ShopItemParam();
							shopItem.ItemId = item.ItemId;
							shopItem.Rarity = item.Rarity;
							shopItem.PublicName = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(item.ItemId).PublicName;

							if (Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(item.ItemId).Type == MmItemVehicleWeapon.VehicleWeaponType.CANNON)
							{
								shopListCanon.Add(shopItem);
							}
							else if (Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(item.ItemId).Type == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN)
							{
								shopListMachineGun.Add(shopItem);
							}
							else if (Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(item.ItemId).Type == MmItemVehicleWeapon.VehicleWeaponType.SE)
							{
								shopListSe.Add(shopItem);
							}
						}

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// Beat購入用にリスト編成
					listCount = 0;
					foreach (var item in shopListCanon)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();

						listItemParam.SetItem(item.ItemId, item.Rarity, ListControllerParameterItem.ItemType.VehicleWeapon);
						listItemParam.SetShop(true, false);
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, item.PublicName, false, -1, -1, 0, false, false);
						var itemParam = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(item.ItemId);
						// The five sort slots line up with the VALUE_A to VALUE_E sort types
						// registered below: attack, defence, magazine value, weight times 100, and
						// buy price. Weight is scaled so that it survives the int conversion; 1.25
						// becomes 125 and 1.256 becomes 125.
						listItemParam.SetSortValue(itemParam.Attack, itemParam.Defence, UiUtils.GetSortParamMagazine(itemParam), (int)(itemParam.Weight * 100), ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						listItemParam.SetSortText(itemParam.SortName);
						listItemParam.SetPrice(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						// The name turns red when the player cannot pay, as decided by
						// GetNameColor.
						listItemParam.SetTextColor(this.GetNameColor(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity)));
						listItemParamC.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					listCount = 0;
					foreach (var item in shopListMachineGun)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();

						listItemParam.SetItem(item.ItemId, item.Rarity, ListControllerParameterItem.ItemType.VehicleWeapon);
						listItemParam.SetShop(true, false);
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, item.PublicName, false, -1, -1, 0, false, false);
						var itemParam = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(item.ItemId);
						// Machine guns use a different slot order (attack, defence, weight times
						// 100, range, price), which matches their own sort registration with
						// weight at C and range at D.
						listItemParam.SetSortValue(itemParam.Attack, itemParam.Defence, (int)(itemParam.Weight * 100), (int)itemParam.RangeDistance, ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						listItemParam.SetSortText(itemParam.SortName);
						listItemParam.SetPrice(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						listItemParam.SetTextColor(this.GetNameColor(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity)));
						listItemParamM.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					listCount = 0;
					foreach (var item in shopListSe)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();

						listItemParam.SetItem(item.ItemId, item.Rarity, ListControllerParameterItem.ItemType.VehicleWeapon);
						listItemParam.SetShop(true, false);
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, item.PublicName, false, -1, -1, 0, false, false);
						var itemParam = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(item.ItemId);
						listItemParam.SetSortValue(itemParam.Attack, itemParam.Defence, UiUtils.GetSortParamMagazine(itemParam), (int)(itemParam.Weight * 100), ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						listItemParam.SetSortText(itemParam.SortName);
						listItemParam.SetTextColor(this.GetNameColor(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity)));
						listItemParam.SetPrice(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						listItemParamS.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParamC.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_BUY], false, -1, -1, 0, true, false);
						listItemParamC.Add(listItemParam);
					}
					if (listItemParamM.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_BUY], false, -1, -1, 0, true, false);
						listItemParamM.Add(listItemParam);
					}
					if (listItemParamS.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_BUY], false, -1, -1, 0, true, false);
						listItemParamS.Add(listItemParam);
					}

					// 大砲リストにソートセット
					this._listControllerCannon.ClearSortType();
					this._listControllerCannon.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
					this._listControllerCannon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.DESCENDING));

					// 機銃リストにソートセット
					this._listControllerMachineGun.ClearSortType();
					this._listControllerMachineGun.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
					this._listControllerMachineGun.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.DESCENDING));

					// ｾﾝｻｰにソートセット
					this._listControllerSe.ClearSortType();
					this._listControllerSe.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
					this._listControllerSe.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.DESCENDING));

					break;
				// 売却画面
				case ShopMenu.Type.Sell:
					// The sell side lists weapons actually held, one row per entity rather than
					// per item id, so duplicates appear separately.
					IEnumerable<ItemEntityBase> itemMemberCannons = UiUtils.GetInventoryVehicleWeapon(MmItemVehicleWeapon.VehicleWeaponType.CANNON, false);
					IEnumerable<ItemEntityBase> itemMemberMachineGuns = UiUtils.GetInventoryVehicleWeapon(MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN, false);
					IEnumerable<ItemEntityBase> itemMemberSEs = UiUtils.GetInventoryVehicleWeapon(MmItemVehicleWeapon.VehicleWeaponType.SE, false);
					List<ItemEntityBase> vehicleCannons = itemMemberCannons.ToList();
					List<ItemEntityBase> vehicleGuns = itemMemberMachineGuns.ToList();
					List<ItemEntityBase> vehicleSEs = itemMemberSEs.ToList();

					// 処理関連
					listCount = 0;
					getCount = 0;
					foreach (var itemMemberCannon in vehicleCannons)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						ListController.FactorType factorType = ListController.FactorType.NAME_ONLY;

						listItemParam.SetItem(itemMemberCannon);
						// Rows for weapons mounted on a vehicle use the EQUIP factor type; all
						// others show the name only.
						factorType = (GetOwnerVehicle(itemMemberCannon) != null) ? ListController.FactorType.EQUIP : ListController.FactorType.NAME_ONLY;
						listItemParam.SetShop(true, true);
						listItemParam.Initialize(factorType, itemMemberCannon.MasterData.PublicName, false, -1, -1, 0, false, false);

						listItemParam.SetSortText(itemMemberCannon.MasterData.SortName);
						// When selling, slot D holds the acquisition counter instead of weight,
						// matching the GET sort registered at VALUE_D, and slot E holds the sell
						// price.
						listItemParam.SetSortValue(((ItemVehicleWeaponEntity)itemMemberCannon).Attack, ((ItemVehicleWeaponEntity)itemMemberCannon).Defence, UiUtils.GetSortParamMagazine((ItemVehicleWeaponEntity)itemMemberCannon), getCount, ShopItem.GetItemSellPrice(itemMemberCannon.ItemId, itemMemberCannon.Rarity));
						++getCount;
						listItemParam.SetPrice(ShopItem.GetItemSellPrice(itemMemberCannon.ItemId, itemMemberCannon.Rarity));
						listItemParamC.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					listCount = 0;
					getCount = 0;
					foreach (var vehicleGun in vehicleGuns)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						ListController.FactorType factorType = ListController.FactorType.NAME_ONLY;

						listItemParam.SetItem(vehicleGun);
						factorType = (GetOwnerVehicle(vehicleGun) != null) ? ListController.FactorType.EQUIP : ListController.FactorType.NAME_ONLY;
						listItemParam.SetShop(true, true);
						listItemParam.Initialize(factorType, vehicleGun.MasterData.PublicName, false, -1, -1, 0, false, false);
						// Machine gun sell rows keep weight in slot C and use slot D for
						// acquisition order, matching the WEIGHT and GET sorts registered for this
						// list.
						listItemParam.SetSortValue(((ItemVehicleWeaponEntity)vehicleGun).Attack, ((ItemVehicleWeaponEntity)vehicleGun).Defence, (int)(((ItemVehicleWeaponEntity)vehicleGun).Weight * 100), getCount, ShopItem.GetItemSellPrice(vehicleGun.ItemId, vehicleGun.Rarity));
						listItemParam.SetSortText(vehicleGun.MasterData.SortName);
						++getCount;
						listItemParam.SetPrice(ShopItem.GetItemSellPrice(vehicleGun.ItemId, vehicleGun.Rarity));
						listItemParamM.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					listCount = 0;
					getCount = 0;
					foreach (var vehicleSE in vehicleSEs)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						ListController.FactorType factorType = ListController.FactorType.NAME_ONLY;

						listItemParam.SetItem(vehicleSE);
						factorType = (GetOwnerVehicle(vehicleSE) != null) ? ListController.FactorType.EQUIP : ListController.FactorType.NAME_ONLY;
						listItemParam.SetShop(true, true);
						listItemParam.Initialize(factorType, vehicleSE.MasterData.PublicName, false, -1, -1, 0, false, false);
						listItemParam.SetSortValue(((ItemVehicleWeaponEntity)vehicleSE).Attack, ((ItemVehicleWeaponEntity)vehicleSE).Defence, UiUtils.GetSortParamMagazine((ItemVehicleWeaponEntity)vehicleSE), getCount, ShopItem.GetItemSellPrice(vehicleSE.ItemId, vehicleSE.Rarity));
						listItemParam.SetSortText(vehicleSE.MasterData.SortName);
						++getCount;
						listItemParam.SetPrice(ShopItem.GetItemSellPrice(vehicleSE.ItemId, vehicleSE.Rarity));
						listItemParamS.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParamC.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_SELL], false, -1, -1, 0, true, false);
						listItemParamC.Add(listItemParam);
					}
					if (listItemParamM.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_SELL], false, -1, -1, 0, true, false);
						listItemParamM.Add(listItemParam);
					}
					if (listItemParamS.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_SELL], false, -1, -1, 0, true, false);
						listItemParamS.Add(listItemParam);
					}

					// 大砲リストにソートセット
					this._listControllerCannon.ClearSortType();
					this._listControllerCannon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerCannon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.DESCENDING));

					// 機銃リストにソートセット
					this._listControllerMachineGun.ClearSortType();
					this._listControllerMachineGun.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.DESCENDING));

					// ｾﾝｻｰにソートセット
					this._listControllerSe.ClearSortType();
					this._listControllerSe.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerSe.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.DESCENDING));

					break;
			}

			// All three controllers are initialized after the switch, whichever branch ran. Each
			// keeps its previously chosen entry through GetChoiceFactorId and routes decide,
			// cancel and focus to this menu. The extension callbacks make left and right input
			// switch tabs.
			this._listControllerCannon.SetMode(ListController.Mode.MAIN_MENU, true);
			this._listControllerCannon.Initialize(listItemParamC, this._listControllerCannon.GetChoiceFactorId(), 8, new ListControllerItem.CallbackItem(this.Decide), new ListControllerItem.CallbackItem(this.Cancel), new ListControllerItem.CallbackItem(this.Focus), null, null);
			this._listControllerCannon.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));

			this._listControllerMachineGun.SetMode(ListController.Mode.MAIN_MENU, true);
			this._listControllerMachineGun.Initialize(listItemParamM, this._listControllerMachineGun.GetChoiceFactorId(), 8, new ListControllerItem.CallbackItem(this.Decide), new ListControllerItem.CallbackItem(this.Cancel), new ListControllerItem.CallbackItem(this.Focus), null, null);
			this._listControllerMachineGun.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));

			this._listControllerSe.SetMode(ListController.Mode.MAIN_MENU, true);
			this._listControllerSe.Initialize(listItemParamS, this._listControllerSe.GetChoiceFactorId(), 8, new ListControllerItem.CallbackItem(this.Decide), new ListControllerItem.CallbackItem(this.Cancel), new ListControllerItem.CallbackItem(this.Focus), null, null);
			this._listControllerSe.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));
			// Reports this coroutine as done. The name is only counted, so its spelling has no
			// effect.
			this.FinishMakeVehicleList("VehilceWeapon");
		}

		// エンジン
		private IEnumerator MakeList_Engine()
		{
			// リスト情報定義
			List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();

			// 処理関連
			int listCount = 0;
			int getCount = 0;

			switch (this._type)
			{
				// 购入画面
				case ShopMenu.Type.Buy:
					// Same two-pass pattern as the weapon lists, with a single bucket because
					// engines have no sub-type split here.
					List<MmShop.ShopItem> itemList = ShopItem.GetShopItemList(this._shopId);
					List<ShopMenu.ShopItemParam> shopList = new System.Collections.Generic.List<ShopMenu.ShopItemParam>();
					listCount = 0;

					// リスト編成用にランダムアイテムを除いた値保持
					foreach (var item in itemList)
					{
						// ｴﾝｼﾞﾝ
						if (Singleton<MasterManager>.Instance.ItemVehicleEngines.Dict.ContainsKey(item.ItemId))
						{
							ShopMenu.ShopItemParam shopItem = new ShopMenu.ShopItemParam();
							shopItem.ItemId = item.ItemId;
							shopItem.Rarity = item.Rarity;
							shopItem.PublicName = Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(item.ItemId).PublicName;
							shopList.Add(shopItem);
						}

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// Beat購入用にリスト編成
					listCount = 0;
					foreach (var item in shopList)
					{
						ListControllerParameterItem paramItem = new ListControllerParameterItem();

						paramItem.SetItem(item.ItemId, item.Rarity, ListControllerParameterItem.ItemType.VehicleEngine);
						paramItem.SetShop(true, false);
						paramItem.Initialize(ListController.FactorType.NAME_ONLY, item.PublicName, false, -1, -1, 0, false, false);
						var itemParam = Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(item.ItemId);
						// Engine slots are load capability times 100, defence, weight times 100,
						// and buy price, with -1 unused. They match the CAPACITY, DEFENSE, WEIGHT
						// and BUY_PRICE sorts at A to D. For example, a capability of 2.5 becomes
						// 250.
						paramItem.SetSortValue((int)(itemParam.LoadCapability * 100), itemParam.Defence, (int)(itemParam.Weight * 100), ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity), -1);
						paramItem.SetSortText(itemParam.SortName);
						paramItem.SetPrice(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						paramItem.SetTextColor(this.GetNameColor(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity)));

						listItemParam.Add(paramItem);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParam.Count == 0)
					{
						ListControllerParameterItem listItem = new ListControllerParameterItem();
						listItem.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_BUY], false, -1, -1, 0, true, false);
						listItemParam.Add(listItem);
					}

					// ｴﾝｼﾞﾝリストにソートセット
					this._listControllerEngine.ClearSortType();
					this._listControllerEngine.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
					this._listControllerEngine.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.DESCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.DESCENDING));
					break;
				// 売却画面
				case ShopMenu.Type.Sell:
					IEnumerable<ItemEntityBase> itemMemberEngine = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleEngineEntity>();
					List<ItemEntityBase> vehicleEngines = itemMemberEngine.ToList();

					// 処理関連
					listCount = 0;
					getCount = 0;
					foreach (var itemMemberEngine2 in vehicleEngines)
					{
						ListControllerParameterItem paramItem = new ListControllerParameterItem();
						ListController.FactorType factorType = ListController.FactorType.NAME_ONLY;

						paramItem.SetItem(itemMemberEngine2);
						factorType = (GetOwnerVehicle(itemMemberEngine2) != null) ? ListController.FactorType.EQUIP : ListController.FactorType.NAME_ONLY;
						paramItem.SetShop(true, true);
						paramItem.Initialize(factorType, itemMemberEngine2.MasterData.PublicName, false, -1, -1, 0, false, false);
						paramItem.SetSortText(itemMemberEngine2.MasterData.SortName);
						// Sell rows shift the price to slot E and use slot D for acquisition
						// order, matching the GET and SELL_PRICE sorts at D and E.
						paramItem.SetSortValue((int)(((ItemVehicleEngineEntity)itemMemberEngine2).LoadCapability * 100), ((ItemVehicleEngineEntity)itemMemberEngine2).Defence, (int)(((ItemVehicleEngineEntity)itemMemberEngine2).Weight * 100), getCount, ShopItem.GetItemSellPrice(itemMemberEngine2.ItemId, itemMemberEngine2.Rarity));
						++getCount;
						paramItem.SetPrice(ShopItem.GetItemSellPrice(itemMemberEngine2.ItemId, itemMemberEngine2.Rarity));
						listItemParam.Add(paramItem);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParam.Count == 0)
					{
						ListControllerParameterItem listItem = new ListControllerParameterItem();
						listItem.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_SELL], false, -1, -1, 0, true, false);
						listItemParam.Add(listItem);
					}

					// ｴﾝｼﾞﾝリストにソートセット
					this._listControllerEngine.ClearSortType();
					this._listControllerEngine.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.DESCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerEngine.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.DESCENDING));
					break;
			}

			this._listControllerEngine.SetMode(ListController.Mode.MAIN_MENU, true);
			this._listControllerEngine.Initialize(listItemParam, this._listControllerEngine.GetChoiceFactorId(), 8, new ListControllerItem.CallbackItem(this.Decide), new ListControllerItem.CallbackItem(this.Cancel), new ListControllerItem.CallbackItem(this.Focus), null, null);
			this._listControllerEngine.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));
			this.FinishMakeVehicleList("VehilceEngine");
		}

		// 特性ﾁｯﾌﾟ
		private IEnumerator MakeList_TraitChip()
		{
			// リスト情報定義
			List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();

			// 処理関連
			int listCount = 0;
			int getCount = 0;

			switch (this._type)
			{
				// 购入画面
				case ShopMenu.Type.Buy:
					// ※ｼｮｯﾌﾟ品は被り無し前提

					List<MmShop.ShopItem> itemList = ShopItem.GetShopItemList(this._shopId);
					// Chip rows never set Rarity, so it stays 0, and the price lookups below use
					// rarity 0.
					List<ShopMenu.ShopItemParam> shopList = new List<ShopMenu.ShopItemParam>();

					// リスト編成用にランダムアイテムを除いた値保持
					foreach (var item in itemList)
					{
						// ﾁｯﾌﾟ
						if (Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Dict.ContainsKey(item.ItemId))
						{
							ShopMenu.ShopItemParam shopItem = new ShopMenu.ShopItemParam();
							shopItem.ItemId = item.ItemId;
							shopItem.PublicName = Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Find(item.ItemId).PublicName;
							shopList.Add(shopItem);
						}

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// Beat購入用にリスト編成
					listCount = 0;
					foreach (var item in shopList)
					{
						ListControllerParameterItem paramItem = new ListControllerParameterItem();

						paramItem.SetItem(item.ItemId, item.Rarity, ListControllerParameterItem.ItemType.VehicleChip);
						paramItem.SetShop(true, false);
						paramItem.Initialize(ListController.FactorType.NAME_ONLY, item.PublicName, false, -1, -1, 0, false, false);
						var itemParam = Singleton<MasterManager>.Instance.ItemVehicleTraitChips.Find(item.ItemId);
						// Chips sort only by buy price in slot A. The other slots are -1.
						paramItem.SetSortValue(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity), -1, -1, -1, -1);
						paramItem.SetSortText(itemParam.SortName);
						paramItem.SetPrice(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						paramItem.SetTextColor(this.GetNameColor(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity)));
						listItemParam.Add(paramItem);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParam.Count == 0)
					{
						ListControllerParameterItem listItem = new ListControllerParameterItem();
						// This is the only placeholder row that receives SetShop before
						// Initialize.
						listItem.SetShop(true, false);
						listItem.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_BUY], false, -1, -1, 0, true, false);
						listItemParam.Add(listItem);
					}

					// 特性ﾁｯﾌﾟリストにソートセット
					this._listControllerChip.ClearSortType();
					this._listControllerChip.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
					this._listControllerChip.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerChip.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerChip.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerChip.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.DESCENDING));
					break;
				// 売却画面
				case ShopMenu.Type.Sell:
					// The sell list is split by ownership. Unowned chips are deduplicated into one
					// row per master id with a count, while each equipped chip gets its own row
					// with the EQUIP_EMARK factor type. Equipped rows come first.
					IEnumerable<ItemEntityBase> itemMemberChip = from entity in Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleTraitChipEntity>().Cast<ItemVehicleTraitChipEntity>()
																 where entity.GetOwner() == null
																 select entity;
					IEnumerable<ItemEntityBase> itemMemberChip0 = from entity in Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleTraitChipEntity>().Cast<ItemVehicleTraitChipEntity>()
																  where entity.GetOwner() != null
																  select entity;

					// 被り排除して売却リストにセット
					List<ItemEntityBase> notOwnerTraitChips = this.Deduplication(itemMemberChip).ToList();
					List<ItemEntityBase> ownerTraitChips = itemMemberChip0.ToList();

					// 処理関連
					listCount = 0;
					getCount = 0;
					foreach (var itemMemberChip2 in ownerTraitChips)
					{
						ListControllerParameterItem paramItem = new ListControllerParameterItem();

						paramItem.SetItem(itemMemberChip2);
						paramItem.SetShop(true, true);
						paramItem.Initialize(ListController.FactorType.EQUIP_EMARK, itemMemberChip2.MasterData.PublicName, false, -1, -1, 0, false, false);
						paramItem.SetSortText(itemMemberChip2.MasterData.SortName);
						// Slot A is acquisition order and slot B is sell price, matching the GET
						// and SELL_PRICE sorts for the chip list.
						paramItem.SetSortValue(getCount, ShopItem.GetItemSellPrice(itemMemberChip2.ItemId, itemMemberChip2.Rarity), -1, -1, -1);
						++getCount;
						paramItem.SetPrice(ShopItem.GetItemSellPrice(itemMemberChip2.ItemId, itemMemberChip2.Rarity));
						listItemParam.Add(paramItem);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					listCount = 0;
					getCount = 0;
					// The counter restarts at 0 here as well, so the equipped rows and the unowned
					// rows share the same range of GET values.
					foreach (var itemMemberChip2 in notOwnerTraitChips)
					{
						ListControllerParameterItem paramItem = new ListControllerParameterItem();

						paramItem.SetItem(itemMemberChip2);
						// The stored count shown on the row is the total held minus the equipped
						// copies of that id. For example, 5 held with 2 equipped shows 3.
						int ownCount = this.GetItemCount(ownerTraitChips, itemMemberChip2);
						int storeCount = UiUtils.GetItemCount(itemMemberChip2.ItemId) - ownCount;
						paramItem.SetShop(true, true);
						paramItem.Initialize(ListController.FactorType.NAME_ONLY, itemMemberChip2.MasterData.PublicName, false, storeCount, -1, 0, false, false);
						paramItem.SetSortText(itemMemberChip2.MasterData.SortName);
						paramItem.SetSortValue(getCount, ShopItem.GetItemSellPrice(itemMemberChip2.ItemId, itemMemberChip2.Rarity), -1, -1, -1);
						++getCount;
						paramItem.SetPrice(ShopItem.GetItemSellPrice(itemMemberChip2.ItemId, itemMemberChip2.Rarity));
						listItemParam.Add(paramItem);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParam.Count == 0)
					{
						ListControllerParameterItem listItem = new ListControllerParameterItem();
						listItem.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_SELL], false, -1, -1, 0, true, false);
						listItemParam.Add(listItem);
					}

					// 特性ﾁｯﾌﾟリストにソートセット
					this._listControllerChip.ClearSortType();
					this._listControllerChip.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerChip.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerChip.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
					this._listControllerChip.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
					this._listControllerChip.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerChip.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.DESCENDING));
					break;
			}

			this._listControllerChip.SetMode(ListController.Mode.MAIN_MENU, true);
			this._listControllerChip.Initialize(listItemParam, this._listControllerChip.GetChoiceFactorId(), 8, new ListControllerItem.CallbackItem(this.Decide), new ListControllerItem.CallbackItem(this.Cancel), new ListControllerItem.CallbackItem(this.Focus), null, null);
			this._listControllerChip.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));
			this.FinishMakeVehicleList("VehilceChip");
		}

		// その他
		public IEnumerator MakeList_Other()
		{

			// リスト情報定義
			List<ListControllerParameterItem> listItemParamO = new List<ListControllerParameterItem>();
			// O, M and V are the other-item, material and valuables lists, each handed to its own
			// controller at the end.
			List<ListControllerParameterItem> listItemParamM = new List<ListControllerParameterItem>();
			List<ListControllerParameterItem> listItemParamV = new List<ListControllerParameterItem>();

			// 処理関連
			int listCount = 0;
			int getCount = 0;

			switch (this._type)
			{
				// 购入画面
				case ShopMenu.Type.Buy:
				// The vending machine shares the buy branch, so it reads its goods from the same
				// shop list by _shopId.
				case ShopMenu.Type.VendingMachine:
					List<MmShop.ShopItem> itemList = ShopItem.GetShopItemList(this._shopId);
					List<ShopMenu.ShopItemParam> shopListOther = new System.Collections.Generic.List<ShopMenu.ShopItemParam>();
					List<ShopMenu.ShopItemParam> shopListMaterial = new System.Collections.Generic.List<ShopMenu.ShopItemParam>();
					List<ShopMenu.ShopItemParam> shopListValuables = new System.Collections.Generic.List<ShopMenu.ShopItemParam>();
					listCount = 0;
					getCount = 0;

					// リスト編成用にランダムアイテムを除いた値保持
					foreach (var item in itemList)
					{
						if (Singleton<MasterManager>.Instance.ItemHumanOthers.Dict.ContainsKey(item.ItemId))
						{
							ShopMenu.ShopItemParam shopItem = new ShopMenu.ShopItemParam();
							shopItem.ItemId = item.ItemId;
							shopItem.PublicName = Singleton<MasterManager>.Instance.ItemHumanOthers.Find(item.ItemId).PublicName;

							MmItemHumanOther.Param param = Singleton<MasterManager>.Instance.ItemHumanOthers.Find(item.ItemId);
							// Recover, battle and other-type items share the Other tab; materials
							// and valuables get their own tabs. Any other type found in the shop
							// list is left out.
							if (param.Type == MmItemHumanOther.OtherItemType.RECOVER
								|| param.Type == MmItemHumanOther.OtherItemType.BATTLE
								|| param.Type == MmItemHumanOther.OtherItemType.OTHER)
							{
								shopListOther.Add(shopItem);
							}
							else if (param.Type == MmItemHumanOther.OtherItemType.MATERIAL)
							{
								shopListMaterial.Add(shopItem);
							}
							else if (param.Type == MmItemHumanOther.OtherItemType.VALUABLES)
							{
								shopListValuables.Add(shopItem);
							}
						}

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// Beat購入用にリスト編成
					listCount = 0;
					getCount = 0;
					foreach (var item in shopListOther)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();

						listItemParam.SetItem(item.ItemId, item.Rarity, ListControllerParameterItem.ItemType.HumanOther);
						// Only the Other tab shows how many of each item the player already holds;
						// materials and valuables show no count.
						int countO = (Singleton<GameManager>.Instance.HasItem(item.ItemId)) ? Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId)) : 0;
						listItemParam.SetShop(true, false);
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, item.PublicName, false, countO, -1, 0, false, false);
						var itemParam = Singleton<MasterManager>.Instance.ItemHumanOthers.Find(item.ItemId);
						listItemParam.SetSortValue(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity), -1, -1, -1, -1);
						listItemParam.SetSortText(itemParam.SortName);
						listItemParam.SetPrice(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						listItemParam.SetTextColor(this.GetNameColor(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity)));
						listItemParamO.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					listCount = 0;
					getCount = 0;
					foreach (var item in shopListMaterial)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();

						listItemParam.SetItem(item.ItemId, item.Rarity, ListControllerParameterItem.ItemType.HumanOther);
						listItemParam.SetShop(true, false);
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, item.PublicName, false, -1, -1, 0, false, false);
						var itemParam = Singleton<MasterManager>.Instance.ItemHumanOthers.Find(item.ItemId);
						listItemParam.SetSortValue(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity), -1, -1, -1, -1);
						listItemParam.SetSortText(itemParam.SortName);
						listItemParam.SetPrice(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						listItemParam.SetTextColor(this.GetNameColor(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity)));
						listItemParamM.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}


					listCount = 0;
					getCount = 0;
					foreach (var item in shopListValuables)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();

						listItemParam.SetItem(item.ItemId, item.Rarity, ListControllerParameterItem.ItemType.HumanOther);
						listItemParam.SetShop(true, false);
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, item.PublicName, false, -1, -1, 0, false, false);
						var itemParam = Singleton<MasterManager>.Instance.ItemHumanOthers.Find(item.ItemId);
						listItemParam.SetSortValue(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity), -1, -1, -1, -1);
						listItemParam.SetSortText(itemParam.SortName);
						listItemParam.SetPrice(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						listItemParam.SetTextColor(this.GetNameColor(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity)));
						listItemParamV.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParamO.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_BUY], false, -1, -1, 0, true, false);
						listItemParamO.Add(listItemParam);
					}
					if (listItemParamM.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_BUY], false, -1, -1, 0, true, false);
						listItemParamM.Add(listItemParam);
					}
					if (listItemParamV.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_BUY], false, -1, -1, 0, true, false);
						listItemParamV.Add(listItemParam);
					}

					// その他リストにソートセット
					this._listControllerOther.ClearSortType();
					this._listControllerOther.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
					// The vending machine gets only the NORMAL order, and the lists are sealed
					// after initialization, which matches its button guide having no sort button.
					if (this._type != ShopMenu.Type.VendingMachine)
					{
						this._listControllerOther.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
						this._listControllerOther.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
						this._listControllerOther.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.ASCENDING));
						this._listControllerOther.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.DESCENDING));
					}

					// その他リストにソートセット
					this._listControllerMaterial.ClearSortType();
					this._listControllerMaterial.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerMaterial.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerMaterial.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerMaterial.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.DESCENDING));

					// その他リストにソートセット
					this._listControllerValuables.ClearSortType();
					this._listControllerValuables.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerValuables.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerValuables.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerValuables.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.DESCENDING));

					break;
				// 売却画面
				case ShopMenu.Type.Sell:
					IEnumerable<ItemEntityBase> itemMemberHumanOtherRecover = UiUtils.GetInventoryHumanOther(MmItemHumanOther.OtherItemType.RECOVER, true);
					IEnumerable<ItemEntityBase> itemMemberHumanOtherBattle = UiUtils.GetInventoryHumanOther(MmItemHumanOther.OtherItemType.BATTLE, true);
					IEnumerable<ItemEntityBase> itemMemberHumanOtherOther = UiUtils.GetInventoryHumanOther(MmItemHumanOther.OtherItemType.OTHER, true);
					// Sale-only items can appear on the sell side, although the buy branch never
					// lists them.
					IEnumerable<ItemEntityBase> itemMemberHumanOtherOnlySale = UiUtils.GetInventoryHumanOther(MmItemHumanOther.OtherItemType.SALE_ONLY, true);
					IEnumerable<ItemEntityBase> itemMemberHumanMaterial = UiUtils.GetInventoryMaterialsExceptScrap(true);

					// 売却リストにセット
					List<ItemEntityBase> otherItems = itemMemberHumanOtherRecover.ToList();
					otherItems.AddRange(itemMemberHumanOtherBattle);
					otherItems.AddRange(itemMemberHumanOtherOther);
					otherItems.AddRange(itemMemberHumanOtherOnlySale);
					List<ItemEntityBase> itemMaterials = itemMemberHumanMaterial.ToList();

					// 処理関連
					listCount = 0;
					foreach (var itemMemberHumanOther in otherItems)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();

						listItemParam.SetItem(itemMemberHumanOther);
						int countO = (Singleton<GameManager>.Instance.HasItem(itemMemberHumanOther.ItemId)) ? Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(itemMemberHumanOther.ItemId)) : 0;
						listItemParam.SetShop(true, true);
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, itemMemberHumanOther.MasterData.PublicName, false, countO, -1, 0, false, false);
						listItemParam.SetSortText(itemMemberHumanOther.MasterData.SortName);
						listItemParam.SetSortValue(getCount, -1, -1, -1, -1);
						++getCount;
						listItemParam.SetPrice(ShopItem.GetItemSellPrice(itemMemberHumanOther.ItemId, itemMemberHumanOther.Rarity));
						listItemParamO.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					listCount = 0;
					getCount = 0;
					foreach (var itemMemberHumanMat in itemMaterials)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.SetItem(itemMemberHumanMat);
						int countH = (Singleton<GameManager>.Instance.HasItem(itemMemberHumanMat.ItemId) ? Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(itemMemberHumanMat.ItemId)) : 0);
						listItemParam.SetShop(true, true);
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, itemMemberHumanMat.MasterData.PublicName, false, countH, -1, 0, false, false);
						listItemParam.SetSortText(itemMemberHumanMat.MasterData.SortName);
						// Material slots are acquisition order then sell price, matching the GET
						// and SELL_PRICE sorts for this list.
						listItemParam.SetSortValue(getCount, ShopItem.GetItemSellPrice(itemMemberHumanMat.ItemId, itemMemberHumanMat.Rarity), -1, -1, -1);
						++getCount;
						listItemParam.SetPrice(ShopItem.GetItemSellPrice(itemMemberHumanMat.ItemId, itemMemberHumanMat.Rarity));
						listItemParamM.Add(listItemParam);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParamO.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_SELL], false, -1, -1, 0, true, false);
						listItemParamO.Add(listItemParam);
					}
					if (listItemParamM.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_SELL], false, -1, -1, 0, true, false);
						listItemParamM.Add(listItemParam);
					}
					// The sell branch never fills the valuables list, so here it always holds only
					// the placeholder. MakeGroup hides that controller when selling.
					if (listItemParamV.Count == 0)
					{
						ListControllerParameterItem listItemParam = new ListControllerParameterItem();
						listItemParam.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_SELL], false, -1, -1, 0, true, false);
						listItemParamV.Add(listItemParam);
					}

					// その他リストにソートセット
					this._listControllerOther.ClearSortType();
					this._listControllerOther.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerOther.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerOther.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
					this._listControllerOther.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
					this._listControllerOther.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerOther.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.DESCENDING));

					// その他リストにソートセット
					this._listControllerMaterial.ClearSortType();
					this._listControllerMaterial.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerMaterial.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerMaterial.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
					this._listControllerMaterial.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
					this._listControllerMaterial.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerMaterial.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.DESCENDING));

					// その他リストにソートセット
					this._listControllerValuables.ClearSortType();
					this._listControllerValuables.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerValuables.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerValuables.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
					this._listControllerValuables.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
					this._listControllerValuables.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerValuables.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.DESCENDING));
					break;
			}

			// Only the Other list changes its third Initialize argument with the shop type.
			int countWidth = ((this._type == ShopMenu.Type.VendingMachine) ? 9 : 8);
			this._listControllerOther.SetMode(ListController.Mode.MAIN_MENU, true);
			this._listControllerOther.Initialize(listItemParamO, this._listControllerOther.GetChoiceFactorId(), countWidth, new ListControllerItem.CallbackItem(this.Decide), new ListControllerItem.CallbackItem(this.Cancel), new ListControllerItem.CallbackItem(this.Focus), null, null);
			this._listControllerOther.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));

			this._listControllerMaterial.SetMode(ListController.Mode.MAIN_MENU, true);
			this._listControllerMaterial.Initialize(listItemParamM, this._listControllerMaterial.GetChoiceFactorId(), 8, new ListControllerItem.CallbackItem(this.Decide), new ListControllerItem.CallbackItem(this.Cancel), new ListControllerItem.CallbackItem(this.Focus), null, null);
			this._listControllerMaterial.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));

			this._listControllerValuables.SetMode(ListController.Mode.MAIN_MENU, true);
			this._listControllerValuables.Initialize(listItemParamV, this._listControllerValuables.GetChoiceFactorId(), 8, new ListControllerItem.CallbackItem(this.Decide), new ListControllerItem.CallbackItem(this.Cancel), new ListControllerItem.CallbackItem(this.Focus), null, null);
			if (this._type == ShopMenu.Type.VendingMachine)
			{
				// Sealing comes after Initialize, so the NORMAL order set above is the one that
				// stays in effect.
				this._listControllerOther.SealSort();
				this._listControllerMaterial.SealSort();
				this._listControllerValuables.SealSort();
			}
			// Reports this coroutine to the human completion counter, which needs three reports
			// before the tab group opens.
			this.FinishMakeHumanList("HumanOther");
		}

		// 人間武器
		private IEnumerator MakeList_HumanWeapon()
		{
			// リスト情報定義
			List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();

			// 処理関連
			int listCount = 0;
			int getCount = 0;

			switch (this._type)
			{
				// 购入画面
				case ShopMenu.Type.Buy:
					// Human weapon rows never set Rarity, so it stays 0 and the price lookups use
					// rarity 0.
					List<MmShop.ShopItem> itemList = ShopItem.GetShopItemList(this._shopId);
					List<ShopMenu.ShopItemParam> shopList = new List<ShopMenu.ShopItemParam>();
					listCount = 0;

					// リスト編成用にランダムアイテムを除いた値保持
					foreach (var item in itemList)
					{
						if (Singleton<MasterManager>.Instance.ItemHumanWeapons.Dict.ContainsKey(item.ItemId))
						{
							ShopMenu.ShopItemParam shopItem = new ShopMenu.ShopItemParam();
							shopItem.ItemId = item.ItemId;
							shopItem.PublicName = Singleton<MasterManager>.Instance.ItemHumanWeapons.Find(item.ItemId).PublicName;
							shopList.Add(shopItem);
						}

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// Beat購入用にリスト編成
					listCount = 0;
					foreach (var item in shopList)
					{
						ListControllerParameterItem paramItem = new ListControllerParameterItem();
						// Shows how many of this weapon the player already holds, truncated to an
						// int.
						int count = (Singleton<GameManager>.Instance.HasItem(item.ItemId) ? Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId)) : 0);

						paramItem.SetItem(item.ItemId, item.Rarity, ListControllerParameterItem.ItemType.HumanWeapon);
						paramItem.SetShop(true, false);
						paramItem.Initialize(ListController.FactorType.NAME_ONLY, item.PublicName, false, count, -1, 0, false, false);
						var itemParam = Singleton<MasterManager>.Instance.ItemHumanWeapons.Find(item.ItemId);
						// Slots are attack, range, accuracy, critical rate and buy price. No
						// VALUE_D sort is registered for this list, so critical rate is never
						// offered as a sort, and the price sorts through VALUE_E.
						paramItem.SetSortValue(itemParam.Attack, (int)itemParam.RangeDistance, itemParam.Accuracy, itemParam.CriticalRate, ShopItem.GetItemBuyPrice(itemParam.ItemId, 0));
						paramItem.SetSortText(itemParam.SortName);
						paramItem.SetPrice(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						paramItem.SetTextColor(this.GetNameColor(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity)));
						listItemParam.Add(paramItem);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParam.Count == 0)
					{
						ListControllerParameterItem listItem = new ListControllerParameterItem();
						listItem.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_BUY], false, -1, -1, 0, true, false);
						listItemParam.Add(listItem);
					}

					// 人間武器リストにソートセット
					this._listControllerWeapon.ClearSortType();
					this._listControllerWeapon.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
					this._listControllerWeapon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.DESCENDING));
					break;
				// 売却画面
				case ShopMenu.Type.Sell:
					// Four inventory queries that differ only in their first two flags. The
					// results of the first pair are deduplicated into one counted row per master
					// id, and the results of the second pair are listed per entity with the
					// EQUIP_EMARK factor type. Both groups are cast to ItemHumanWeaponEntity when
					// their sort values are read.
					IEnumerable<ItemEntityBase> equipRemainWeapon = UiUtils.GetInventoryHumanWeapon(false, false, true, true);
					IEnumerable<ItemEntityBase> noEquipRemainWeapon = UiUtils.GetInventoryHumanWeapon(true, false, true, true);
					IEnumerable<ItemEntityBase> equipRemainProtector = UiUtils.GetInventoryHumanWeapon(false, true, true, true);
					IEnumerable<ItemEntityBase> noEquipRemainProtector = UiUtils.GetInventoryHumanWeapon(true, true, true, true);

					// 被り排除して売却リストにセット
					IEnumerable<ItemEntityBase> temp = this.Deduplication(equipRemainWeapon);
					IEnumerable<ItemEntityBase> temp2 = this.Deduplication(noEquipRemainWeapon);

					List<ItemEntityBase> notOenerEntities = temp.ToList();
					notOenerEntities.AddRange(temp2);

					List<ItemEntityBase> ownerEntities = equipRemainProtector.ToList();
					ownerEntities.AddRange(noEquipRemainProtector);

					// 処理関連
					listCount = 0;
					getCount = 0;
					foreach (var itemMemberHumanWeapon in ownerEntities)
					{
						ListControllerParameterItem paramItem = new ListControllerParameterItem();
						paramItem.SetItem(itemMemberHumanWeapon);
						paramItem.SetShop(true, true);
						paramItem.Initialize(ListController.FactorType.EQUIP_EMARK, itemMemberHumanWeapon.MasterData.PublicName, false, -1, -1, 0, false, false);
						paramItem.SetSortText(itemMemberHumanWeapon.MasterData.SortName);
						paramItem.SetSortValue(((ItemHumanWeaponEntity)itemMemberHumanWeapon).MasterData.Attack, (int)((ItemHumanWeaponEntity)itemMemberHumanWeapon).MasterData.RangeDistance, ((ItemHumanWeaponEntity)itemMemberHumanWeapon).MasterData.Accuracy, getCount, ShopItem.GetItemSellPrice(itemMemberHumanWeapon.ItemId, 0));
						++getCount;
						paramItem.SetPrice(ShopItem.GetItemSellPrice(itemMemberHumanWeapon.ItemId, 0));
						listItemParam.Add(paramItem);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					listCount = 0;
					getCount = 0;
					foreach (var itemMemberHumanWeapon in notOenerEntities)
					{
						ListControllerParameterItem paramItem = new ListControllerParameterItem();
						paramItem.SetItem(itemMemberHumanWeapon);
						// The row count is the total held for this id minus how many of the
						// per-entity rows share that id. For example, 4 held with 1 listed
						// separately shows 3.
						int ownCount = this.GetItemCount(ownerEntities.ToList(), itemMemberHumanWeapon);
						int storeCount = UiUtils.GetItemCount(itemMemberHumanWeapon.ItemId) - ownCount;
						paramItem.SetShop(true, true);
						paramItem.Initialize(ListController.FactorType.NAME_ONLY, itemMemberHumanWeapon.MasterData.PublicName, false, storeCount, -1, 0, false, false);
						paramItem.SetSortText(itemMemberHumanWeapon.MasterData.SortName);
						paramItem.SetSortValue(((ItemHumanWeaponEntity)itemMemberHumanWeapon).MasterData.Attack, (int)((ItemHumanWeaponEntity)itemMemberHumanWeapon).MasterData.RangeDistance, ((ItemHumanWeaponEntity)itemMemberHumanWeapon).MasterData.Accuracy, getCount, ShopItem.GetItemSellPrice(itemMemberHumanWeapon.ItemId, 0));
						++getCount;
						paramItem.SetPrice(ShopItem.GetItemSellPrice(itemMemberHumanWeapon.ItemId, itemMemberHumanWeapon.Rarity));
						listItemParam.Add(paramItem);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParam.Count == 0)
					{
						ListControllerParameterItem listItem = new ListControllerParameterItem();
						listItem.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_SELL], false, -1, -1, 0, true, false);
						listItemParam.Add(listItem);
					}

					// 人間武器リストにソートセット
					this._listControllerWeapon.ClearSortType();
					this._listControllerWeapon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerWeapon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.DESCENDING));
					break;
			}

			this._listControllerWeapon.SetMode(ListController.Mode.MAIN_MENU, true);
			this._listControllerWeapon.Initialize(listItemParam, this._listControllerWeapon.GetChoiceFactorId(), 8, new ListControllerItem.CallbackItem(this.Decide), new ListControllerItem.CallbackItem(this.Cancel), new ListControllerItem.CallbackItem(this.Focus), null, null);
			this._listControllerWeapon.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));
			this.FinishMakeHumanList("HumanWeapon");
		}

		// 人間防具
		private IEnumerator MakeList_HumanProtector()
		{
			// リスト情報定義
			List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();

			// 処理関連
			int listCount = 0;
			int getCount = 0;

			switch (this._type)
			{
				// 购入画面
				case ShopMenu.Type.Buy:
					List<MmShop.ShopItem> itemList = ShopItem.GetShopItemList(this._shopId);
					List<ShopMenu.ShopItemParam> shopList = new List<ShopMenu.ShopItemParam>();
					listCount = 0;

					// リスト編成用にランダムアイテムを除いた値保持
					foreach (var item in itemList)
					{
						// 人間防具
						if (Singleton<MasterManager>.Instance.ItemHumanProtectors.Dict.ContainsKey(item.ItemId))
						{
							ShopMenu.ShopItemParam shopItem = new ShopMenu.ShopItemParam();
							shopItem.ItemId = item.ItemId;
							shopItem.PublicName = Singleton<MasterManager>.Instance.ItemHumanProtectors.Find(item.ItemId).PublicName;
							shopList.Add(shopItem);
						}

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// Beat購入用にリスト編成
					listCount = 0;
					foreach (var item in shopList)
					{
						ListControllerParameterItem paramItem = new ListControllerParameterItem();
						int count = (Singleton<GameManager>.Instance.HasItem(item.ItemId) ? Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId)) : 0);
						paramItem.SetItem(item.ItemId, item.Rarity, ListControllerParameterItem.ItemType.HumanProtector);
						paramItem.SetShop(true, false);
						paramItem.Initialize(ListController.FactorType.NAME_ONLY, item.PublicName, false, count, -1, 0, false, false);
						var itemPara = Singleton<MasterManager>.Instance.ItemHumanProtectors.Find(item.ItemId);
						// Protector slots are defence, accuracy growth, dodge rate, critical
						// growth and buy price, matching the DEFENSE, ACCURACY, DODGE, CRITICAL
						// and BUY_PRICE sorts at A to E.
						paramItem.SetSortValue(itemPara.Defence, itemPara.AccuracyGrowth, itemPara.DodgeRate, itemPara.CriticalRateGrowth, ShopItem.GetItemBuyPrice(itemPara.ItemId, 0));
						paramItem.SetSortText(itemPara.SortName);
						paramItem.SetPrice(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity));
						paramItem.SetTextColor(this.GetNameColor(ShopItem.GetItemBuyPrice(item.ItemId, item.Rarity)));
						listItemParam.Add(paramItem);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParam.Count == 0)
					{
						ListControllerParameterItem listItem = new ListControllerParameterItem();
						listItem.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_BUY], false, -1, -1, 0, true, false);
						listItemParam.Add(listItem);
					}

					// 人間防具リストにソートセット
					this._listControllerProtector.ClearSortType();
					this._listControllerProtector.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
					this._listControllerProtector.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.DESCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.DESCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BUY_PRICE, UiUtils.OrderType.DESCENDING));
					break;
				// 売却画面
				case ShopMenu.Type.Sell:
					// Only unowned protectors are listed for sale. Human protectors come first and
					// then dog protectors, with each group sorted by sort name on its own. The
					// owned protectors are collected separately, only so their number can be
					// subtracted from the counts.
					IEnumerable<ItemEntityBase> remainProtectors = UiUtils.GetInventoryOnlyHumanProtectorNoOwner(true);
					IEnumerable<ItemEntityBase> remainDogProtectors = UiUtils.GetInventoryOnlyDogProtectorNoOwner(true);

					List<ItemEntityBase> itemMemberHumanProtector = null;
					itemMemberHumanProtector = UiUtils.SortBySortName(remainProtectors);
					itemMemberHumanProtector.AddRange(UiUtils.SortBySortName(remainDogProtectors));

					List<ItemEntityBase> listProtectorsOwner = (from entity in Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanProtectorEntity>().Cast<ItemHumanProtectorEntity>()
																where ((HumanEntity.IHumanOwnership)entity).GetOwner() != null
																select entity).ToList<ItemEntityBase>();

					// 処理関連
					listCount = 0;
					getCount = 0;
					foreach (var itemMemberHumanProtector2 in itemMemberHumanProtector)
					{
						ListControllerParameterItem paramItem = new ListControllerParameterItem();
						paramItem.SetItem(itemMemberHumanProtector2);
						int ownCount = this.GetItemCount(listProtectorsOwner, itemMemberHumanProtector2);
						// The displayed count is the amount held minus equipped copies of the same
						// id, floored. For example, 4 held with 1 equipped shows 3, and an id not
						// held shows 0.
						int getID = (Singleton<GameManager>.Instance.HasItem(itemMemberHumanProtector2.ItemId) ? Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(itemMemberHumanProtector2.ItemId) - ownCount) : 0);
						paramItem.SetShop(true, true);
						paramItem.Initialize(ListController.FactorType.NAME_ONLY, itemMemberHumanProtector2.MasterData.PublicName, false, getID, -1, 0, false, false);
						paramItem.SetSortValue(((ItemHumanProtectorEntity)itemMemberHumanProtector2).MasterData.Defence, ((ItemHumanProtectorEntity)itemMemberHumanProtector2).MasterData.AccuracyGrowth, ((ItemHumanProtectorEntity)itemMemberHumanProtector2).MasterData.DodgeRate, ((ItemHumanProtectorEntity)itemMemberHumanProtector2).MasterData.CriticalRateGrowth, getCount);
						paramItem.SetSortText(itemMemberHumanProtector2.MasterData.SortName);
						++getCount;
						paramItem.SetPrice(ShopItem.GetItemSellPrice(itemMemberHumanProtector2.ItemId, itemMemberHumanProtector2.Rarity));
						listItemParam.Add(paramItem);

						// 処理遅延
						if (listCount < LIST_PROCESS_MAX)
						{
							listCount++;
						}
						else
						{
							listCount = 0;
							yield return null;
						}
					}

					// リストが空
					if (listItemParam.Count == 0)
					{
						ListControllerParameterItem listItem = new ListControllerParameterItem();
						listItem.Initialize(ListController.FactorType.NAME_ONLY, this._createMessageDictionary[ShopMenu.MessageType.LIST_COUNT_ZERO_SELL], false, -1, -1, 0, true, false);
						listItemParam.Add(listItem);
					}

					// 人間防具リストにソートセット
					this._listControllerProtector.ClearSortType();
					this._listControllerProtector.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.DESCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.ASCENDING));
					this._listControllerProtector.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.SELL_PRICE, UiUtils.OrderType.DESCENDING));
					break;
			}

			this._listControllerProtector.SetMode(ListController.Mode.MAIN_MENU, true);
			this._listControllerProtector.Initialize(listItemParam, this._listControllerProtector.GetChoiceFactorId(), 8, new ListControllerItem.CallbackItem(this.Decide), new ListControllerItem.CallbackItem(this.Cancel), new ListControllerItem.CallbackItem(this.Focus), null, null);
			this._listControllerProtector.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));
			this.FinishMakeHumanList("HumanProtector");
		}
		#endregion リスト作成

		// リスト作り終わったかどうかの確認
		#region ListCreateFlg

		// 車
		private void FinishMakeVehicleList(string listName)
		{
			// Records one finished coroutine. When three have reported for this category and the
			// build was not cancelled, the tank group opens at the saved tab index and the loading
			// screen is removed. If a coroutine never reaches its end, the count stays short and
			// the loading screen stays.
			this._listFinishMakeVehicle.Add(listName);
			if (this._listFinishMakeVehicle.Count >= FINISH_COUNT_VEHICLE && !this._cancelCoroutine)
			{
				this._listGroupTank.Open(this._currentListIndex);
				this.SetLoadScreen(false);
			}
		}

		// 人間
		private void FinishMakeHumanList(string listName)
		{
			// Human counterpart of FinishMakeVehicleList, with the same threshold and cancel
			// guard, opening the human group instead.
			this._listFinishMakeHuman.Add(listName);
			if (this._listFinishMakeHuman.Count >= FINISH_COUNT_HUMAN && !this._cancelCoroutine)
			{
				this._listGroupHuman.Open(this._currentListIndex);
				this.SetLoadScreen(false);
			}
		}

		#endregion

		// lodingに切り替えた際の処理中止対応
		#region Cancel

		private void StopMakeListCoroutine()
		{
			// 起動中のコルーチンを停止
			foreach (Coroutine coroutine in this._listCoroutine)
			{
				// Null entries are skipped, so a failed or already cleared start does not break
				// the loop.
				if (coroutine != null)
				{
					base.StopCoroutine(coroutine);
				}
			}
			// Emptied after stopping so the same handles are never stopped twice.
			this._listCoroutine.Clear();
		}

		public void CancelMakeList()
		{
			// Completion records are cleared so that no further report can reach the opening
			// threshold for the build being cancelled.
			StopMakeListCoroutine();
			this._listFinishMakeVehicle.Clear();
			this._listFinishMakeHuman.Clear();

			// HideMenu runs its own close sequence and finally destroys this object. The flag set
			// right after it blocks any list coroutine that finishes in the meantime from
			// reopening the group.
			base.StartCoroutine(HideMenu());
			this._cancelCoroutine = true;
		}

		#endregion

		// 全リスト作成
		#region MakeList
		private void MakeList()
		{
			// Shows the loading state before any list is touched, so the cursor and input are
			// already parked on the spinner. StartCoroutine runs each builder up to its first
			// yield straight away, so short lists may finish, and even open the group, before this
			// method returns.
			SetLoadScreen(true);
			StopMakeListCoroutine();

			// リスト作成
			switch (this._category)
			{
				case ShopMenu.Category.Vehicle:
					// The category's completion record is emptied so that reports from an earlier
					// build do not count toward this one.
					this._listFinishMakeVehicle.Clear();

					// 大砲
					base.StartCoroutine(this.MakeList_VehicleWeapon());
					// エンジン
					base.StartCoroutine(this.MakeList_Engine());
					// 特性チップ
					base.StartCoroutine(this.MakeList_TraitChip());
					break;
				// リスト作成
				case ShopMenu.Category.Human:
					this._listFinishMakeHuman.Clear();

					// その他
					base.StartCoroutine(this.MakeList_Other());
					// 人間武器
					base.StartCoroutine(this.MakeList_HumanWeapon());
					// 人間防具
					base.StartCoroutine(this.MakeList_HumanProtector());
					break;
			}
		}

		#endregion

		#region ListItemFocusProcess

		/// <summary>
		/// Gives every list controller its localized title by message key. Titles are set for both
		/// categories, including the controllers whose tabs are hidden.
		/// </summary>
		private void SetListTitle()
		{
			this._listControllerOther.SetTitle(Pritavex.Core.TextUtils.GetMessage("ui_000_00_0201"));
			this._listControllerWeapon.SetTitle(Pritavex.Core.TextUtils.GetMessage("ui_000_00_0202"));
			this._listControllerProtector.SetTitle(Pritavex.Core.TextUtils.GetMessage("ui_000_00_0203"));
			this._listControllerMaterial.SetTitle(Pritavex.Core.TextUtils.GetMessage("ui_000_00_0204"));
			this._listControllerCannon.SetTitle(Pritavex.Core.TextUtils.GetMessage("ui_000_00_0053"));
			this._listControllerMachineGun.SetTitle(Pritavex.Core.TextUtils.GetMessage("ui_000_00_0054"));
			this._listControllerSe.SetTitle(Pritavex.Core.TextUtils.GetMessage("ui_000_00_0055"));
			this._listControllerEngine.SetTitle(Pritavex.Core.TextUtils.GetMessage("ui_000_00_0045"));
			this._listControllerChip.SetTitle(Pritavex.Core.TextUtils.GetMessage("ui_000_00_0046"));
		}

		#endregion

		#region MakeGroup
		/// <summary>
		/// Registers list controllers with the tab group for the category and then starts building.
		/// Registration order is the tab order that Open(index), Back and Next use. The human Other
		/// tab is always first. Buy adds weapon and protector and hides materials and valuables;
		/// Sell adds weapon, protector and material and hides valuables; the vending machine
		/// registers only Other. Vehicles always get five tabs: cannon, machine gun, SE, engine,
		/// chip.
		/// </summary>
		private void MakeGroup(ShopMenu.Category category)
		{
			if (category != ShopMenu.Category.Vehicle)
			{
				if (category != ShopMenu.Category.Human)
				{
					// Any category other than Vehicle or Human stops Init with an exception.
					throw new System.Exception("未定義のカテゴリ");
				}
				// リストグループ作成
				this._listGroupHuman.Initialize(null);
				this._listGroupHuman.AddListGroup(this._listControllerOther, this._tabObjectOther);
				switch (this._type)
				{
					case ShopMenu.Type.Buy:
						this._listGroupHuman.AddListGroup(this._listControllerWeapon, this._tabObjectWeapon);
						this._listGroupHuman.AddListGroup(this._listControllerProtector, this._tabObjectProtector);
						this._tabObjectMaterialRoot.SetActive(false);
						this._tabObjectValuablesRoot.SetActive(false);
						this._listControllerMaterial.gameObject.SetActive(false);
						this._listControllerValuables.gameObject.SetActive(false);
						break;
					case ShopMenu.Type.Sell:
						this._listGroupHuman.AddListGroup(this._listControllerWeapon, this._tabObjectWeapon);
						this._listGroupHuman.AddListGroup(this._listControllerProtector, this._tabObjectProtector);
						this._listGroupHuman.AddListGroup(this._listControllerMaterial, this._tabObjectMaterial);
						this._tabObjectValuablesRoot.SetActive(false);
						this._listControllerValuables.gameObject.SetActive(false);
						break;
					// Weapon and protector are not registered for the vending machine, but their
					// list coroutines still run and count toward completion.
					case ShopMenu.Type.VendingMachine:
						this._listControllerMaterial.gameObject.SetActive(false);
						this._listControllerValuables.gameObject.SetActive(false);
						break;
				}
			}
			else
			{
				this._listGroupTank.Initialize(null);
				this._listGroupTank.AddListGroup(this._listControllerCannon, this._tabObjectCannon);
				this._listGroupTank.AddListGroup(this._listControllerMachineGun, this._tabObjectMachineGun);
				this._listGroupTank.AddListGroup(this._listControllerSe, this._tabObjectSE);
				this._listGroupTank.AddListGroup(this._listControllerEngine, this._tabObjectEngine);
				this._listGroupTank.AddListGroup(this._listControllerChip, this._tabObjectChip);
			}
			this.MakeList();
		}
		#endregion

		#region ListItemSelectedProcess

		// リスト再編成（ページ引き継ぎ）
		private void RefreshList()
		{
			// Rebuilds every list of the category while keeping the current tab. The index is
			// saved before MakeList so that FinishMake*List reopens the same tab after the
			// asynchronous build.
			int id = -1;
			id = this._currentlistGroup.GetCurrentIndex();
			this._currentListIndex = id;
			this.MakeList();
			// Opens the tab at once as well. Lists still being built show their old contents until
			// the completion handler opens the group again.
			this._currentlistGroup.Open(id);
		}

		// アイテム仮実体化
		private ItemEntityBase CreateItem(string itemId, int rarity, ListControllerParameterItem.ItemType type)
		{
			// Creates a temporary entity for a shop row, used both for the description panel and
			// as the purchase argument. Vehicle weapons and engines receive the row's rarity
			// twice; the other kinds are created from the id alone. An unlisted type throws.
			ItemEntityBase result;
			switch (type)
			{
				case ListControllerParameterItem.ItemType.VehicleWeapon:
					result = ItemVehicleWeaponEntity.Create(itemId, rarity, rarity);
					break;
				case ListControllerParameterItem.ItemType.VehicleEngine:
					result = ItemVehicleEngineEntity.Create(itemId, rarity, rarity);
					break;
				case ListControllerParameterItem.ItemType.VehicleChip:
					result = ItemVehicleTraitChipEntity.Create(itemId);
					break;
				case ListControllerParameterItem.ItemType.HumanWeapon:
					result = ItemHumanWeaponEntity.Create(itemId);
					break;
				case ListControllerParameterItem.ItemType.HumanProtector:
					result = ItemHumanProtectorEntity.Create(itemId);
					break;
				case ListControllerParameterItem.ItemType.HumanOther:
					result = ItemHumanOtherEntity.Create(itemId);
					break;
				default:
					throw new System.Exception("未定義のアイテムタイプ");
			}
			return result;
		}

		// 車両アイテム削除
		private void RemoveVehicleItem(ItemEntityBase itemEntity)
		{
			// Unequips a vehicle part from its owner. The method walks the owner's list of parts
			// of the same kind and compares references, and the position of the first match is the
			// slot index passed to the unequip call. Callers invoke it only when GetOwnerVehicle
			// returned an owner. If no match is found, nothing is unequipped.
			VehicleEntity vehicleEntity;
			int weaponIndex = 0;

			switch (itemEntity)
			{
				case ItemVehicleWeaponEntity weaponEntity:
					vehicleEntity = weaponEntity.GetOwner();

					foreach (ItemVehicleWeaponEntity currentWeapon in vehicleEntity.GetAllWeapons(true, true))
					{
						if (currentWeapon == weaponEntity)
						{
							vehicleEntity.UnequipWeapon(weaponIndex);
							break;
						}
						else
						{
							weaponIndex++;
						}
					}
					break;
				case ItemVehicleEngineEntity engineEntity:
					vehicleEntity = engineEntity.GetOwner();
					// The same counter serves as the slot index for engines and chips as well as
					// weapons; it starts at 0 for whichever case runs.
					foreach (ItemVehicleEngineEntity currentEngine in vehicleEntity.GetAllEngines(true, true))
					{
						if (currentEngine == engineEntity)
						{
							vehicleEntity.UnequipEngine(weaponIndex);
							break;
						}
						else
						{
							weaponIndex++;
						}
					}
					break;
				case ItemVehicleTraitChipEntity chipEntity:
					vehicleEntity = chipEntity.GetOwner();
					foreach (ItemVehicleTraitChipEntity currentChip in vehicleEntity.GetAllTraitChip(true))
					{
						if (currentChip == chipEntity)
						{
							vehicleEntity.UnequipTraitChip(weaponIndex);
							break;
						}
						else
						{
							weaponIndex++;
						}
					}
					break;
			}

			return;
		}

		// 人間アイテム削除
		private void RemoveHumanItem(ItemEntityBase itemEntity)
		{
			// Unequips a human weapon or protector from its owner. Weapons are checked in slot 0
			// and then slot 1. Protectors are found by reference in the owner's list, and their
			// master type picks the slot; FOOT maps to LEG, and an accessory goes to ACCESSORY_1
			// if it is in accessory slot 0 and to ACCESSORY_2 otherwise. Type NONE unequips
			// nothing.
			HumanEntity humanEntity;

			switch (itemEntity)
			{
				case ItemHumanWeaponEntity weaponEntity:
					humanEntity = ((HumanEntity.IHumanOwnership)weaponEntity).GetOwner();

					if (humanEntity.GetWeapon(0) == weaponEntity)
					{
						humanEntity.UnEquipWeapon(0);
					}
					else if (humanEntity.GetWeapon(1) == weaponEntity)
					{
						humanEntity.UnEquipWeapon(1);
					}
					break;
				case ItemHumanProtectorEntity protectorEntity:
					humanEntity = ((HumanEntity.IHumanOwnership)protectorEntity).GetOwner();

					foreach (ItemHumanProtectorEntity currentProtector in humanEntity.GetAllProtectors())
					{
						if (currentProtector == protectorEntity)
						{
							switch (
									currentProtector.MasterData.Type)
							{
								case MmItemHumanProtector.ProtectorType.NONE:
									break;
								case MmItemHumanProtector.ProtectorType.HEAD:
									humanEntity.UnEquipProtector(Pritavex.Character.HumanEntity.ProtectorType.HEAD);
									break;
								case MmItemHumanProtector.ProtectorType.BODY:
									humanEntity.UnEquipProtector(Pritavex.Character.HumanEntity.ProtectorType.BODY);
									break;
								case MmItemHumanProtector.ProtectorType.ARM:
									humanEntity.UnEquipProtector(Pritavex.Character.HumanEntity.ProtectorType.ARM);
									break;
								case MmItemHumanProtector.ProtectorType.FOOT:
									humanEntity.UnEquipProtector(Pritavex.Character.HumanEntity.ProtectorType.LEG);
									break;
								case MmItemHumanProtector.ProtectorType.ACCE:
									if (humanEntity.GetProtectorAccessory(0) == currentProtector)
									{
										humanEntity.UnEquipProtector(Pritavex.Character.HumanEntity.ProtectorType.ACCESSORY_1);
									}
									else
									{
										humanEntity.UnEquipProtector(Pritavex.Character.HumanEntity.ProtectorType.ACCESSORY_2);
									}
									break;
							}
							break;
						}
					}
					break;
			}
			return;
		}

		// 車両所有者情報取得
		private VehicleEntity GetOwnerVehicle(ItemEntityBase itemEntity)
		{
			// Returns null for anything that is not a vehicle weapon, engine or trait chip, so
			// callers also use a non-null result as a type test.
			VehicleEntity vehicleEntity;
			if (itemEntity is ItemVehicleWeaponEntity)
			{
				vehicleEntity = ((ItemVehicleWeaponEntity)itemEntity).GetOwner();
			}
			else if (itemEntity is ItemVehicleEngineEntity)
			{
				vehicleEntity = ((ItemVehicleEngineEntity)itemEntity).GetOwner();
			}
			else if (itemEntity is ItemVehicleTraitChipEntity)
			{
				vehicleEntity = ((ItemVehicleTraitChipEntity)itemEntity).GetOwner();
			}
			else
			{
				vehicleEntity = null;
			}
			return vehicleEntity;
		}

		// 人間所有者情報取得
		private HumanEntity GetOwnerHuman(ItemEntityBase itemEntity)
		{
			// Returns null for anything other than a human weapon or protector. The owner is read
			// through IHumanOwnership because both types implement that interface.
			HumanEntity humanEntity;
			if (itemEntity is ItemHumanWeaponEntity)
			{
				humanEntity = ((HumanEntity.IHumanOwnership)(ItemHumanWeaponEntity)itemEntity).GetOwner();
			}
			else if (itemEntity is ItemHumanProtectorEntity)
			{
				humanEntity = ((HumanEntity.IHumanOwnership)(ItemHumanProtectorEntity)itemEntity).GetOwner();
			}
			else
			{
				humanEntity = null;
			}
			return humanEntity;
		}

		// リスト選択決定時
		private void Decide(int id, ListControllerParameterItem parameterItem)
		{
			// Ignores selections while lists are being built; the spinner's active state acts as
			// the loading flag.
			if (this._nowLoadingIcon.activeSelf)
			{
				// 作成中は動作できないように
				return;
			}

			// The cursor target is saved before any dialog opens, so every dialog path can return
			// the cursor to this row.
			this.backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
			// Sell rows carry the real inventory entity. Buy and vending rows only have an id and
			// rarity, so a temporary entity is created for them.
			ItemEntityBase argument = (this._type == ShopMenu.Type.Sell) ? parameterItem.GetItem() : this.CreateItem(parameterItem.ItemId, parameterItem.Rarity, parameterItem.Type);

			if (this._category == ShopMenu.Category.Human)
			{
				// Valuables are bought one at a time; every other human tab uses the quantity
				// picker.
				if (this._type == ShopMenu.Type.Buy || this._type == ShopMenu.Type.VendingMachine)
				{
					if (this._listGroupHuman.GetCurrentListController() == this._listControllerValuables)
					{
						this.Buy(argument);
					}
					else
					{
						this.MultipleBuy(argument);
					}
				}
				else if (this._type == ShopMenu.Type.Sell)
				{
					this.MultipleSell(argument);
				}
			}
			else if (this._category == ShopMenu.Category.Vehicle)
			{
				// Vehicle weapons and engines are bought one at a time and chips by quantity. The
				// same split applies to selling. There is no vehicle vending branch, so such a
				// selection does nothing.
				if (this._type == ShopMenu.Type.Buy)
				{
					if (this._listGroupTank.GetCurrentListController() == this._listControllerChip)
					{
						this.MultipleBuy(argument);
					}
					else
					{
						this.Buy(argument);
					}
				}
				else if (this._type == ShopMenu.Type.Sell)
				{
					if (this._listGroupTank.GetCurrentListController() == this._listControllerChip)
					{
						this.MultipleSell(argument);
					}
					else
					{
						this.Sell(argument);
					}
				}
			}
			else
			{
				throw new System.Exception("未定義のカテゴリ");
			}
		}

		// リストからキャンセル時
		private void Cancel(int index, ListControllerParameterItem parameterItem)
		{
			// Cancel from any list closes the whole shop and removes the last breadcrumb entry.
			this.CancelMakeList();
			this._menuTitle.RemoveLastTitle();
		}

		// リスト選択時
		private void Focus(int id, ListControllerParameterItem parameterItem)
		{
			// Owned rows describe their real entity, shop rows get a temporary entity, and the
			// placeholder row, which has neither, hides the panel. The sort label is refreshed on
			// every focus change.
			if (parameterItem.GetItem() != null)
			{
				this._itemMenuDescriptionController.Initialize(parameterItem.GetItem());
			}
			else if (parameterItem.ItemId != null)
			{
				this._itemMenuDescriptionController.Initialize(this.CreateItem(parameterItem.ItemId, parameterItem.Rarity, parameterItem.Type));
			}
			else
			{
				this._itemMenuDescriptionController.HideAll();
			}
			this.UpdateSortName();
		}

		// 左ｻｲﾄﾞ
		private void LeftList()
		{
			// Tab switching is disabled for the vending machine. Otherwise the group moves back
			// one tab, a cursor sound plays, and breadcrumb position 1 (the tab title) is
			// replaced.
			if (this._type != ShopMenu.Type.VendingMachine)
			{
				this._currentlistGroup.Back();
				AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
				this._menuTitle.Change(this._currentlistGroup.GetCurrentListTitle(), 1);
			}
		}

		// 右ｻｲﾄﾞ
		private void RightList()
		{
			// Mirror of LeftList: moves forward one tab, with the same vending machine guard and
			// title update.
			if (this._type != ShopMenu.Type.VendingMachine)
			{
				this._currentlistGroup.Next();
				AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
				this._menuTitle.Change(this._currentlistGroup.GetCurrentListTitle(), 1);
			}
		}

		#endregion

		#region PublicMethod
		/// <summary>
		/// Keeps the first entity for each master id. LINQ grouping keeps the order of first
		/// appearance, so for example [A1, B1, A2] gives [A1, B1].
		/// </summary>
		private IEnumerable<ItemEntityBase> Deduplication(IEnumerable<ItemEntityBase> list)
		{
			return from item in list
				   group item by item.MasterData.Id
				into itemGroup
				   select itemGroup.First<ItemEntityBase>();
		}

		private int GetItemCount(List<ItemEntityBase> items, ItemEntityBase itemEntity)
		{
			// Counts entities in the given list with a matching item id. This is a plain list
			// count, unlike UiUtils.GetItemCount, which reads the inventory.
			return items.Where(entity => entity.ItemId == itemEntity.ItemId).Count();
		}
		#endregion

		#region Dialog
		private void CallBackDialog_Common()
		{
			// Restores the cursor to the row saved before the dialog and forgets it, so a later
			// restore cannot jump back to a stale target.
			Singleton<MenuCursor>.Instance.Move(this.backupCursorTarget);
			this.backupCursorTarget = null;
		}

		// 装備変更戦車
		private void CallBackDialog_Equip_Tank()
		{
			// Hides the shop and opens the vehicle status screen for the first vehicle.
			// EquipmentChangeConfirmation offers this only when at least one vehicle exists. When
			// the status screen closes, the lists are rebuilt, because equipment may have changed,
			// and the shop is shown again.
			base.StartCoroutine(MenuOut(null));
			StatusVehicleMenu.Open(Singleton<GameManager>.Instance.GetAllVehicleEntities(false).FirstOrDefault<VehicleEntity>(), StatusVehicleMenu.MenuType.SHOP, this._menuRoot, delegate
			{
				this.RefreshList();
				base.MenuIn();
			});
		}

		// 装備変更人間
		private void CallBackDialog_Equip_Human()
		{
			// Same as the tank version, but opens the human status screen for party member 0.
			base.StartCoroutine(MenuOut(null));
			StatusHumanMenu.Open(Singleton<GameManager>.Instance.GetPartyMenber(0), StatusHumanMenu.MenuType.SHOP, this._menuRoot, delegate
			{
				this.RefreshList();
				base.MenuIn();
			});
		}

		// メッセージ定義
		private string GetMessageDialog(ShopMenu.MessageType type, List<string> param = null)
		{
			// Fills a message template with parameters. Each parameter is first wrapped in an
			// orange color tag, and the caller's list is changed in place. The number of
			// parameters used depends on the message type, so SHOP_BUY, SHOP_SELL and
			// SHOP_SELL_CAPACITY need two entries and a null list would throw. Types not handled
			// in the switch throw.
			string textMessage;

			if (param != null)
			{
				for (int num = 0; num < param.Count; num++)
				{
					param[num] = TextUtils.InsertColorTag(param[num], UiUtils.ColorType.ORANGE);
				}
			}

			switch (type)
			{
				case ShopMenu.MessageType.SHOP_BUY:
					textMessage = string.Format(this._createMessageDictionary[type], param[0], param[1]);
					break;
				case ShopMenu.MessageType.SHOP_SELL:
					textMessage = string.Format(this._createMessageDictionary[type], param[0], param[1]);
					break;
				case ShopMenu.MessageType.SHOP_BUY_SINGLE:
					textMessage = string.Format(this._createMessageDictionary[type], param[0]);
					break;
				case ShopMenu.MessageType.SHOP_SELL_SINGLE:
					textMessage = string.Format(this._createMessageDictionary[type], param[0]);
					break;
				case ShopMenu.MessageType.SHOP_SELL_HIGH_RARE:
					// string.Format still parses braces when no arguments are given, so a template
					// containing a brace would throw a FormatException here.
					textMessage = string.Format(this._createMessageDictionary[type]);
					break;
				case ShopMenu.MessageType.SHOP_SELL_EQUIPMENT:
					textMessage = string.Format(this._createMessageDictionary[type], param[0]);
					break;
				case ShopMenu.MessageType.SHOP_SELL_CAPACITY:
					textMessage = string.Format(this._createMessageDictionary[type], param[0], param[1]);
					break;
				case ShopMenu.MessageType.SHOP_EQUIP:
					textMessage = string.Format(this._createMessageDictionary[type]);
					break;
				case ShopMenu.MessageType.NOT_HAVE_MONEY:
					textMessage = string.Format(this._createMessageDictionary[type], new object[0]);
					break;
				case ShopMenu.MessageType.INVENTORY_LIMIT:
					textMessage = string.Format(this._createMessageDictionary[type]);
					break;
				case ShopMenu.MessageType.POSSESSION_LIMIT:
					textMessage = string.Format(this._createMessageDictionary[type]);
					break;
				default:
					throw new System.Exception("GetMessageDialogに定義されていないメッセージ");
			}
			return textMessage;
		}
		#endregion

		#region ButtonGuide

		/// <summary>
		/// Configures the six button guide slots. Buy and Sell fall through to the full set (sort
		/// on X, return on B, decide on A); the vending machine gets return and decide only; any
		/// other type leaves the guide unchanged. Slots 3 to 5 are always hidden.
		/// </summary>
		private void SetButtonGuide(ShopMenu.Type type)
		{
			if (type != ShopMenu.Type.Buy)
			{
				if (type != ShopMenu.Type.Sell)
				{
					if (type != ShopMenu.Type.VendingMachine)
					{
						return;
					}
					this._buttonGuide.InitializeElement(0, false, "", "", false);
					this._buttonGuide.InitializeElement(1, true, this._createMessageDictionary[ShopMenu.MessageType.BUTTON_RETURN], UiUtils.IconType.TYPE_B, false, false);
					this._buttonGuide.InitializeElement(2, true, this._createMessageDictionary[ShopMenu.MessageType.BUTTON_DECISION], UiUtils.IconType.TYPE_A, false, false);
					this._buttonGuide.InitializeElement(3, false, "", "", false);
					this._buttonGuide.InitializeElement(4, false, "", "", false);
					this._buttonGuide.InitializeElement(5, false, "", "", false);
					return;
				}
			}
			this._buttonGuide.InitializeElement(0, true, this._createMessageDictionary[ShopMenu.MessageType.BUTTON_SORT], UiUtils.IconType.TYPE_X, false, false);
			this._buttonGuide.InitializeElement(1, true, this._createMessageDictionary[ShopMenu.MessageType.BUTTON_RETURN], UiUtils.IconType.TYPE_B, false, false);
			this._buttonGuide.InitializeElement(2, true, this._createMessageDictionary[ShopMenu.MessageType.BUTTON_DECISION], UiUtils.IconType.TYPE_A, false, false);
			this._buttonGuide.InitializeElement(3, false, "", "", false);
			this._buttonGuide.InitializeElement(4, false, "", "", false);
			this._buttonGuide.InitializeElement(5, false, "", "", false);
		}

		/// <summary>
		/// While lists are loading only return is shown, which matches Cancel being the only action
		/// that does anything then.
		/// </summary>
		private void SetButtonGuideForLoading()
		{
			this._buttonGuide.InitializeElement(0, false, "", "", false);
			this._buttonGuide.InitializeElement(1, true, this._createMessageDictionary[ShopMenu.MessageType.BUTTON_RETURN], UiUtils.IconType.TYPE_B, false, false);
			this._buttonGuide.InitializeElement(2, false, "", "", false);
			this._buttonGuide.InitializeElement(3, false, "", "", false);
			this._buttonGuide.InitializeElement(4, false, "", "", false);
			this._buttonGuide.InitializeElement(5, false, "", "", false);
		}

		#endregion

		#region Sort

		/// <summary>
		/// Writes the current list's sort names into guide slot 0 and breadcrumb position 2. It is
		/// skipped while loading, for the vending machine (which has no sort entry in its title),
		/// and while the GameObject is inactive.
		/// </summary>
		private void UpdateSortName()
		{
			if (!this._nowLoadingIcon.activeSelf && this._type != ShopMenu.Type.VendingMachine)
			{
				if (this.gameObject.activeSelf)
				{
					this._buttonGuide.SetTextGuide(0, this._currentlistGroup.GetCurrentListController().GetNowSortName(1));
					this._menuTitle.Change(this._currentlistGroup.GetCurrentListController().GetNowSortName(0), 2);
				}
			}
		}
		#endregion

		/// <summary>
		/// Both prefab caches are static, so they outlive each menu instance and are loaded only
		/// once.
		/// </summary>
		private static GameObject _instanceGameObjectPreLoadShop;

		private static GameObject _instanceGameObjectPreLoadVendingMachine;

		/// <summary>
		/// Points at the menu opened last. HideMenu and OnDestroy clear it.
		/// </summary>
		private static ShopMenu _instance;

		// 随時設定
		#region PublicInfo

		private ShopMenu.Type _type;
		private ShopMenu.Category _category;
		/// <summary>
		/// Key passed to ShopItem.GetShopItemList to pick which goods the buy lists show.
		/// </summary>
		private string _shopId;
		/// <summary>
		/// Holds the dialog opened most recently and is overwritten each time another one opens.
		/// </summary>
		private CommonDialogForIB _shopDialogComponent;
		/// <summary>
		/// Set in Decide and in EquipmentChangeConfirmation, and read back by CallBackDialog_Common
		/// and MultipleSell to return the cursor after dialogs.
		/// </summary>
		private MenuCursorTarget backupCursorTarget;
		private UnityAction<bool> _callback;
		/// <summary>
		/// Starts false and becomes true only after a successful purchase; sales never set it.
		/// HideMenu passes it to the caller's callback.
		/// </summary>
		private bool _ret;

		#endregion

		// 画面操作に仕様する
		#region Object

		[SerializeField]
		private SelectableElement _tankTabDefault;

		[SerializeField]
		private SelectableElement _humanTabDefault;

		[SerializeField]
		private GameObject _tankTabList;

		[SerializeField]
		private GameObject _humanTabList;

		/// <summary>
		/// Faded to alpha 0 only for the vending machine.
		/// </summary>
		[SerializeField]
		private CanvasGroup _humanTab;

		/// <summary>
		/// SetLoadScreen hides this group while lists are built and shows it again afterwards.
		/// </summary>
		[SerializeField]
		private CanvasGroup _listRoot;

		#endregion

		[Header("Title")]
		[SerializeField]
		private GameObject _buy;

		[SerializeField]
		private GameObject _sell;

		[SerializeField]
		private TextMeshProUGUI _textTitle;

		[SerializeField]
		private TextMeshProUGUI _textSubTitle;

		[SerializeField]
		private GarageMoneyPlate _garageMoneyPlate;

		[SerializeField]
		private ButtonGuide _buttonGuide;

		[SerializeField]
		private MenuTitle _menuTitle;

		/// <summary>
		/// Quantity picker used by MultipleBuy and MultipleSell. Its callback gives the chosen
		/// amount.
		/// </summary>
		[SerializeField]
		private QuantitySelectionDialog _popupOrder;

		[Header("ダイヤログ生成位置")]
		[SerializeField]
		private GameObject _dialogRootObject;

		[SerializeField]
		[Header("詳細コントローラ")]
		private ItemMenuDescriptionController _itemMenuDescriptionController;

		#region VehicleList

		// -- 車関係
		#region 大砲リスト
		[SerializeField]
		[Header("リストコントローラ：大砲")]
		private ListControllerItem _listControllerCannon;
		#endregion

		#region 機銃リスト
		[SerializeField]
		[Header("リストコントローラ：機銃")]
		private ListControllerItem _listControllerMachineGun;
		#endregion

		#region ｾﾝｻｰリスト
		[SerializeField]
		[Header("リストコントローラ：SE")]
		private ListControllerItem _listControllerSe;
		#endregion

		#region ｴﾝｼﾞﾝリスト
		[SerializeField]
		[Header("リストコントローラ：エンジン")]
		private ListControllerItem _listControllerEngine;
		#endregion

		#region 特性ﾁｯﾌﾟリスト
		[SerializeField]
		[Header("リストコントローラ：特性チップ")]
		private ListControllerItem _listControllerChip;
		#endregion

		/// <summary>
		/// Tab group for the five vehicle lists, filled in MakeGroup.
		/// </summary>
		[SerializeField]
		[Header("リストコントローラグループ：車")]
		private ListControllerGroup _listGroupTank;

		#region ListObject

		// -- 車関係
		#region 大砲タブ
		[SerializeField]
		[Header("タブ：大砲")]
		private GameObject _tabObjectCannon;
		#endregion

		#region 機銃タブ
		[SerializeField]
		[Header("タブ：機銃")]
		private GameObject _tabObjectMachineGun;
		#endregion

		#region ｾﾝｻｰタブ
		[SerializeField]
		[Header("タブ：SE")]
		private GameObject _tabObjectSE;
		#endregion

		#region ｴﾝｼﾞﾝﾀﾌﾞ
		[SerializeField]
		[Header("タブ：Engine")]
		private GameObject _tabObjectEngine;
		#endregion

		#region 特性ﾁｯﾌﾟﾀﾌﾞ
		[SerializeField]
		[Header("タブ：チップ")]
		private GameObject _tabObjectChip;
		#endregion

		#endregion

		#endregion

		#region HumanList

		#region ｿﾉ他(ｿﾉ他、人間銃器、人間防具、人間共通)
		[SerializeField]
		[Header("リストコントローラ：その他アイテム")]
		private ListControllerItem _listControllerOther;
		#endregion

		#region 人間銃器(防具)
		[SerializeField]
		[Header("リストコントローラ：武器")]
		private ListControllerItem _listControllerWeapon;
		#endregion

		#region 人間銃器(防具)
		[SerializeField]
		[Header("リストコントローラ：防具")]
		private ListControllerItem _listControllerProtector;
		#endregion

		#region 素材
		[SerializeField]
		[Header("リストコントローラ：素材")]
		private ListControllerItem _listControllerMaterial;
		#endregion

		#region 貴重
		[SerializeField]
		[Header("リストコントローラ：貴重品")]
		private ListControllerItem _listControllerValuables;
		#endregion

		/// <summary>
		/// Tab group for the human lists. How many tabs it holds depends on the shop type.
		/// </summary>
		[SerializeField]
		[Header("リストコントローラグループ：人間")]
		private ListControllerGroup _listGroupHuman;

		#region ListObject

		#region ﾀﾌﾞ
		#region その他アイテムタブ
		[SerializeField]
		[Header("タブ：その他アイテム")]
		private GameObject _tabObjectOther;
		#endregion

		#region ｿﾉ他人間銃器、人間銃器、人間防具、人間共通)
		#region 人間銃器タブ
		[SerializeField]
		[Header("タブ：武器")]
		private GameObject _tabObjectWeapon;
		#endregion

		#region 人間防具タブ
		[SerializeField]
		[Header("タブ：防具")]
		private GameObject _tabObjectProtector;
		#endregion

		#region その他素材タブ
		[SerializeField]
		[Header("タブ：素材")]
		private GameObject _tabObjectMaterial;
		#endregion

		#region その他貴重品タブ
		[SerializeField]
		[Header("タブ：貴重品")]
		private GameObject _tabObjectValuables;
		#endregion



		#region その他素材綱タブ
		[SerializeField]
		[Header("親タブ：素材")]
		private GameObject _tabObjectMaterialRoot;
		#endregion

		#region その他貴重品親タブ
		[SerializeField]
		[Header("親タブ：貴重品")]
		private GameObject _tabObjectValuablesRoot;
		#endregion

		#endregion
		#endregion

		[SerializeField]
		[Header("ローディング中アイコン")]
		private GameObject _nowLoadingIcon;

		#endregion
		#endregion

		#region SortWay
		/// <summary>
		/// Either _listGroupTank or _listGroupHuman, chosen in Init by category.
		/// </summary>
		private ListControllerGroup _currentlistGroup;
		private ItemEntityBase _currentItemEntity;
		/// <summary>
		/// The tab reopened after a build; set to 0 in Init and saved by RefreshList.
		/// </summary>
		private int _currentListIndex = 0;

		#endregion


		/// <summary>
		/// Built when the component is created, so every message is looked up once per menu
		/// instance. A message type missing from this table throws wherever it is indexed.
		/// </summary>
		private Dictionary<ShopMenu.MessageType, string> _createMessageDictionary = new Dictionary<ShopMenu.MessageType, string>
		{
			{ ShopMenu.MessageType.LIST_COUNT_ZERO_BUY, TextUtils.GetMessage("ui_210_10_0085") },
			{ ShopMenu.MessageType.LIST_COUNT_ZERO_SELL, TextUtils.GetMessage("ui_210_20_0080") },
			{ ShopMenu.MessageType.BUY, TextUtils.GetMessage("ui_210_10_0000") },
			{ ShopMenu.MessageType.SELL, TextUtils.GetMessage("ui_210_20_0000") },
			{ ShopMenu.MessageType.TANK_BUY, TextUtils.GetMessage("ui_210_10_0001") },
			{ ShopMenu.MessageType.TANK_SELL, TextUtils.GetMessage("ui_210_20_0001") },
			{ ShopMenu.MessageType.HUMAN_BUY, TextUtils.GetMessage("ui_210_10_0002") },
			{ ShopMenu.MessageType.HUMAN_SELL, TextUtils.GetMessage("ui_210_20_0002") },
			{ ShopMenu.MessageType.VENDING, TextUtils.GetMessage("ui_210_30_0000") },
			{ ShopMenu.MessageType.VENDING_SUB, TextUtils.GetMessage("ui_210_30_0001") },
			{ ShopMenu.MessageType.SELECT_BUY, TextUtils.GetMessage("ui_210_10_0084") },
			{ ShopMenu.MessageType.SELECT_SELL, TextUtils.GetMessage("ui_210_20_0083") },
			{ ShopMenu.MessageType.SHOP_BUY, TextUtils.GetMessage("ui_210_10_0083") },
			{ ShopMenu.MessageType.SHOP_SELL, TextUtils.GetMessage("ui_210_20_0082") },
			{ ShopMenu.MessageType.SHOP_BUY_SINGLE, TextUtils.GetMessage("ui_210_10_0082") },
			{ ShopMenu.MessageType.SHOP_SELL_SINGLE, TextUtils.GetMessage("ui_210_20_0081") },
			{ ShopMenu.MessageType.SHOP_SELL_HIGH_RARE, TextUtils.GetMessage("ui_210_20_0084") },
			{ ShopMenu.MessageType.SHOP_SELL_EQUIPMENT, TextUtils.GetMessage("ui_210_20_0085") },
			{ ShopMenu.MessageType.SHOP_SELL_CAPACITY, TextUtils.GetMessage("ui_110_20_0083") },
			{ ShopMenu.MessageType.SHOP_EQUIP, TextUtils.GetMessage("ui_210_00_0080") },
			{ ShopMenu.MessageType.NOT_HAVE_MONEY, TextUtils.GetMessage("ui_210_10_0080") },
			{ ShopMenu.MessageType.INVENTORY_LIMIT, TextUtils.GetMessage("ui_210_10_0081") },
			{ ShopMenu.MessageType.BUTTON_SORT, TextUtils.GetMessage("ui_000_00_0085") },
			{ ShopMenu.MessageType.BUTTON_RETURN, TextUtils.GetMessage("ui_000_00_0087") },
			{ ShopMenu.MessageType.BUTTON_DECISION, TextUtils.GetMessage("ui_000_00_0086") }
		};

		// 大量に出てくる一定数ごとの処理遅延数
		private const int LIST_PROCESS_MAX = 30;
		// 作成完了リスト名記録用
		private List<string> _listFinishMakeVehicle = new List<string>();
		/// <summary>
		/// Lists of names that finished building, one per category. The completion methods compare
		/// their counts with the FINISH constants.
		/// </summary>
		private List<string> _listFinishMakeHuman = new List<string>();
		// 一時処理保持リスト
		private List<Coroutine> _listCoroutine = new List<Coroutine>();
		// 完了確認用
		private const int FINISH_COUNT_VEHICLE = 3;
		/// <summary>
		/// Must equal the number of coroutines MakeList starts for each category (three each), or
		/// the loading screen never closes.
		/// </summary>
		private const int FINISH_COUNT_HUMAN = 3;

		/// <summary>
		/// Set by CancelMakeList and cleared in Init. While set, a finished list build does not
		/// reopen the group.
		/// </summary>
		private bool _cancelCoroutine;

		#region PrivateEnum
		// 画面情報
		public enum Type
		{
			/// <summary>
			/// VendingMachine selects its own prefab, buys but never sells, and shows no sort
			/// button or tab switching.
			/// </summary>
			Buy,
			Sell,
			VendingMachine
		}

		public enum Category
		{
			/// <summary>
			/// Selects which tab strip, list group and set of list builders the shop uses.
			/// </summary>
			Vehicle,
			Human
		}

		// メッセージカテゴリ
		private enum MessageType
		{
			// ソート名系
			LIST_COUNT_ZERO_BUY,
			/// <summary>
			/// Keys into _createMessageDictionary; GetMessageDialog accepts only some of them.
			/// </summary>
			LIST_COUNT_ZERO_SELL,
			BUY,
			SELL,
			TANK_BUY,
			TANK_SELL,
			HUMAN_BUY,
			HUMAN_SELL,
			VENDING,
			VENDING_SUB,
			// メッセージ系
			SELECT_BUY,
			SELECT_SELL,
			SHOP_BUY,
			SHOP_SELL,
			SHOP_BUY_SINGLE,
			SHOP_SELL_SINGLE,
			SHOP_SELL_HIGH_RARE,
			SHOP_SELL_EQUIPMENT,
			SHOP_SELL_CAPACITY,
			SHOP_EQUIP,
			NOT_HAVE_MONEY,
			INVENTORY_LIMIT,
			POSSESSION_LIMIT,
			BUTTON_SORT,
			BUTTON_RETURN,
			BUTTON_DECISION
		}
		#endregion

		/// <summary>
		/// Lightweight row read from the shop list before list entries are built. Rarity stays 0
		/// wherever a builder does not assign it.
		/// </summary>
		public class ShopItemParam
		{
			public string ItemId;

			public int Rarity;

			public string PublicName;
		}
	}
}
