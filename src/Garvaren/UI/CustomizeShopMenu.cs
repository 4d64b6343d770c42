/*
 * A Unity menu for a shop that changes the mods on weapons, protectors and collars, with its
 * behaviour chosen by the string in _startUpData: RELOT rerolls every slot, SLOT rerolls one
 * chosen slot, and RANKUP raises one existing mod. MenuStart builds the item list. Focusing a row
 * sets _selectItem and refreshes the cost plate, and deciding either opens a confirm dialog
 * directly (RELOT) or first switches to a second slot list built from _selectItem. A confirmed
 * change consumes tickets and, for rerolls, gold, alters the item through ItemLotUtils, plays a
 * short sprite flash, then opens the ITEM_COMPARE overlay with a copy taken before the change and
 * the changed item. When that overlay returns, ResumeMenuOverRay rebuilds the list and plates, and
 * each lifecycle override hands control back to MenuManager through MenuSequenceNext.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Dogs.Core;
using Dogs.Character;
using Dogs.Item;
using Dogs.Master;
using Garvaren.Core;
using TMPro;
using UnityEngine.UI;
using static MenuCloseButton;
using static Garvaren.UI.MenuDialog;

namespace Garvaren.UI
{
	/// <summary>
	/// カスタマイズショップメニュー
	/// </summary>
	public class CustomizeShopMenu : MenuSequenceBase
	{
		/// <summary>
		/// 開き方 : 全スロットを入れ替え
		/// </summary>
		public const string OpenType_RelotALL = "RELOT";

		/// <summary>
		/// 開き方 : 指定したスロットを入れ替え
		/// </summary>
		public const string OpenType_RelotSlot = "SLOT";

		/// <summary>
		/// 開き方 : ランクアップ
		/// </summary>
		public const string OpenType_RankUp = "RANKUP";

		/// <summary>
		/// 使用するボタンガイド
		/// </summary>
		private enum ButtonGuideType
		{
			/// <summary>
			/// Chooses which button hints UpdateButtonGuide shows; RESULT is set when the effect
			/// coroutine finishes.
			/// </summary>
			SELECT_ITEM,
			RESULT,
			SELECT_ITEM_SLOT,
		}

		/// <summary>
		/// 現在アクティブなリスト
		/// </summary>
		public enum ListType
		{
			/// <summary>
			/// Passed to ToggleActiveList; SELECT_ITEM_SLOT and SELECT_MOD_RANKUP both drive
			/// _menuListModuleSelectSlot and differ only in how MakeListSlot fills it.
			/// </summary>
			SELECT_ITEM,
			SELECT_ITEM_SLOT,
			SELECT_MOD_RANKUP,
		}

		/// <summary>
		/// リストの長さ
		/// </summary>
		[SerializeField]
		[Header("リストの長さ")]
		private int _listLength = 10;

		/// <summary>
		/// リストモジュール
		/// </summary>
		[SerializeField]
		[Header("リストモジュール")]
		private MenuListModule _menuListModule;

		/// <summary>
		/// リストモジュール:スロット選択
		/// </summary>
		[SerializeField]
		[Header("リストモジュール:スロット選択")]
		private MenuListModule _menuListModuleSelectSlot;

		/// <summary>
		/// リスト表示位置
		/// </summary>
		[SerializeField]
		[Header("リスト表示位置")]
		private MenuListPosition _menuListPosition;

		/// <summary>
		/// リストモジュール：スロット選択のキャンバスグループ
		/// </summary>
		[SerializeField]
		[Header("リストモジュール：スロット選択のキャンバスグループ")]
		private CanvasGroup _canvasGroupSlot;

		/// <summary>
		/// メニューイン・アウトアニメーション
		/// </summary>
		[SerializeField]
		[Header("メニューイン・アウトアニメーション")]
		private Animator _animator;

		/// <summary>
		/// 要求アイテム：アイテム名
		/// </summary>
		[SerializeField]
		[Header("要求アイテム：アイテム名")]
		private MenuText _textRequestItem;

		/// <summary>
		/// 要求アイテム：個数
		/// </summary>
		[SerializeField]
		[Header("要求アイテム：個数")]
		private MenuText _textRequestItemCount;

		/// <summary>
		/// 要求金額
		/// </summary>
		[SerializeField]
		[Header("要求金額")]
		private MenuText _textRequestGold;

		/// <summary>
		/// アイテム詳細モジュール
		/// </summary>
		[SerializeField]
		[Header("アイテム詳細モジュール")]
		private DogsItemDescription _itemDescription;

		/// <summary>
		/// 要求アイテムプレート親
		/// </summary>
		[SerializeField]
		[Header("要求アイテムプレート親")]
		private GameObject _requestPlateRoot;

		/// <summary>
		/// ソート順表示枠
		/// </summary>
		[SerializeField]
		[Header("ソート順表示枠")]
		private MenuText _sortTitleText;

		/// <summary>
		/// アイテム所有数：アイテム名
		/// </summary>
		[SerializeField]
		[Header("アイテム所有数：アイテム名")]
		private MenuText _textInventoryItemName;

		/// <summary>
		/// アイテム所有数：数
		/// </summary>
		[SerializeField]
		[Header("アイテム所有数：数")]
		private MenuText _textInventoryItemCount;

		/// <summary>
		/// 電撃エフェクト表示先
		/// </summary>
		[SerializeField]
		[Header("電撃エフェクト表示先")]
		private Image imageEffect;

		/// <summary>
		/// 電撃エフェクトA
		/// </summary>
		[SerializeField]
		[Header("電撃エフェクトA")]
		private Sprite thunderSprite_A;

		/// <summary>
		/// 電撃エフェクトB
		/// </summary>
		[SerializeField]
		[Header("電撃エフェクトB")]
		private Sprite thunderSprite_B;

		/// <summary>
		/// 結果表示中背景
		/// </summary>
		[SerializeField]
		[Header("結果表示中背景")]
		private Image _resultBackground;

		/// <summary>
		/// リストの要求アイテムID
		/// </summary>
		private string RequestItemId => "DOID_MODTICKET";

		/// <summary>
		/// Ticket consumed in RANKUP mode in place of RequestItemId; RequestItemCount returns 1 in
		/// that mode, so each rank-up uses exactly one.
		/// </summary>
		private string RequestItemIdRankUp => "DOID_EXTEND_ITEM_024";

		/// <summary>
		/// リストアイテム
		/// </summary>
		private IReadOnlyList<ItemEntity> _inventoryItems;

		/// <summary>
		/// 選択中のアイテム
		/// </summary>
		private ItemEntity _selectItem;

		/// <summary>
		/// アイテムコピー用
		/// </summary>
		private ItemEntity _copyItem;

		/// <summary>
		/// ソート順
		/// </summary>
		private UiUtils.SortType _sortType;

		/// <summary>
		/// メニューリスト更新停止
		/// </summary>
		private bool _isListUpdate = true;

		/// <summary>
		/// 現在アクティブなリストモジュール
		/// </summary>
		private MenuListModule _activeListModule;

		/// <summary>
		/// ソート順保存キー
		/// </summary>
		private string m_listSortkey = nameof(CustomizeShopMenu);

		/// <summary>
		/// リストアイテム作成
		/// </summary>
		private void MakeListItem()
		{
			// Rebuilds _inventoryItems from the full inventory on every call, so sort changes and
			// returns from the compare overlay see current items.
			_inventoryItems = InventoryManager.Instance.GetInventoryItems();
			// Keeps only the three item types that GetStoreItemLotId has lot IDs for.
			_inventoryItems = _inventoryItems.Where(n => n.ItemType == ItemType.WEAPON || n.ItemType == ItemType.PROTECTOR || n.ItemType == ItemType.COLLAR).ToList();
			//	レアリティ０のアイテムを表示から外す
			_inventoryItems = _inventoryItems.Where(n => n.FixedRarity >= 1).ToList();
			//ポチのアイテムを表示から外す
			_inventoryItems = _inventoryItems.Where(n => n.ItemId != "DPID_POCHI_WEAR_FAKE").ToList();

			// _startUpData is cast to string and compared with the OpenType constants; in RANKUP
			// only items carrying at least one mod are listed.
			if ((string)_startUpData == OpenType_RankUp)
			{
				//	モッドのついてないアイテムを表示から外す
				_inventoryItems = _inventoryItems.Where(n => n.GetModEntitys().Count >= 1).ToList();
			}

			//	ソート
			_inventoryItems = UiUtils.GetSortList(_sortType, _inventoryItems);

			// The sort title text is optional; the null-conditional skips it when none is
			// assigned.
			_sortTitleText?.SetText(UiUtils.GetSortTitle(_sortType)); // ソート表示更新

			// One parameter per item, built in the same order as the sorted _inventoryItems, so
			// the row index handed to each callback picks the matching ItemEntity.
			List<MenuListModuleParameterBase> item_entity = new List<MenuListModuleParameterBase>();
			for (int item_count = 0; item_count < _inventoryItems.Count; item_count++)
			{
				MenuListModuleParameterBase param = new MenuListModuleParameterBase();

				param.extensionText.Add(_inventoryItems[item_count].ItemId);// 1つ目の付加テキストにアイテムID記録
				if (UiUtils.IsOwned(_inventoryItems[item_count]))
				{
					CharacterEntity character = _inventoryItems[item_count].GetOwner();
					if (character != null) // 付加テキストにIDを記録
					{
						param.extensionText.Add(character.CharacterId);
					}
				}
				else
				{
					param.extensionText.Add(string.Empty); // 2つ目の付加テキストに所有者ID記録
				}
				param.extensionText.Add(_inventoryItems[item_count].GetModTotalScore().ToString());// 3つ目の付加テキストにモッド合計スコア記録
				param.SetName(_inventoryItems[item_count].PublicName);
				param.cancelCallback = new MenuListModuleParameterBase.Callback(CancelCallBack);
				param.focusCallback = new MenuListModuleParameterBase.Callback(FocusCallback);

				//	メインの決定ボタン
				switch ((string)_startUpData)
				{
					// The decide action depends on the open type: RELOT goes straight to the
					// confirm dialog, while SLOT and RANKUP open the slot list first. Any other
					// _startUpData value leaves decideCallback unassigned.
					case OpenType_RelotALL:
						param.decideCallback = new MenuListModuleParameterBase.Callback(DecideCallback);
						break;
					case OpenType_RelotSlot:
						param.decideCallback = new MenuListModuleParameterBase.Callback(Function1Callback);
						break;
					case OpenType_RankUp:
						param.decideCallback = new MenuListModuleParameterBase.Callback(Function2Callback);
						break;

				}

				//	ソート変更
				param.function4CallBack = new MenuListModuleParameterBase.Callback(Function4Callback);

				item_entity.Add(param);
			}

			//	リストが空の時処理を設定したものを代入
			if (item_entity.Count <= 0)
			{
				// With no matching items a single placeholder row is added, so the list is never
				// empty. It has no decide action, and its focus callback clears _selectItem and
				// hides the cost plate, so FocusCallback never indexes an empty _inventoryItems.
				MenuListModuleParameterBase param = new MenuListModuleParameterBase();
				param.SetName(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_LIST_NULL"));
				param.decideCallback = null;
				param.cancelCallback = new MenuListModuleParameterBase.Callback(CancelCallBack);
				param.focusCallback = new MenuListModuleParameterBase.Callback(FocusCallbackNotHaveItems);
				param.function1CallBack = null;
				param.function2CallBack = null;
				param.function3CallBack = null;

				item_entity.Add(param);
			}

			// Initialize replaces the main list's rows with item_entity; _listLength is passed as
			// its second argument.
			_menuListModule.SetMenuID(MenuManager.MenuID.CUSTOMIZE_SHOP);
			_menuListModule.Initialize(item_entity, _listLength);
		}


		/// <summary>
		/// スロットのリスト作成
		/// </summary>
		/// <param name="item">スロットを選択するアイテム</param>
		/// <param name="isRankup"></param>
		private void MakeListSlot(ItemEntity item, bool isRankup)
		{
			// Builds one row per slot, up to item.Rarity slots, each named after the mod in that
			// slot.
			var mods = item.GetModEntitys();
			List<MenuListModuleParameterBase> mod_entity = new List<MenuListModuleParameterBase>();
			for (int mod_count = 0; mod_count < item.Rarity; mod_count++)
			{
				MenuListModuleParameterBase param = new MenuListModuleParameterBase();

				var name = "";
				if (mods.Count > mod_count)
				{
					name = (string)mods[mod_count].MmMod.ModNamae;
				}
				else
				{
					// Slots past the mod count are empty. In SLOT mode they stay as rows with an
					// empty name, so an empty slot can be chosen; in RANKUP the loop stops at the
					// first empty slot, so only slots holding a mod are listed. Example: Rarity 4
					// with 2 mods gives 4 rows for SLOT and 2 for RANKUP.
					if (isRankup)
					{
						break;
					}
					else
					{
						name = "";
					}
				}

				param.SetName(name);
				param.cancelCallback = new MenuListModuleParameterBase.Callback(CancelCallBackSlot);

				// The row index is used later as the slot index by DecideCallbackSlot or
				// DecideCallbackRankUp.
				if (isRankup)
				{
					param.decideCallback = new MenuListModuleParameterBase.Callback(DecideCallbackRankUp);
				}
				else
				{
					param.decideCallback = new MenuListModuleParameterBase.Callback(DecideCallbackSlot);
				}

				mod_entity.Add(param);
			}
			_menuListModuleSelectSlot.SetMenuID(MenuManager.MenuID.CUSTOMIZE_SHOP);
			// The slot list is sized by item.Rarity even when the RANKUP loop breaks early and
			// supplies fewer rows.
			_menuListModuleSelectSlot.Initialize(mod_entity, item.Rarity);
		}

		/// <summary>
		/// 要求金額計算
		/// </summary>
		/// <returns>必要金額</returns>
		private int RequestGold()
		{
			// RANKUP costs no gold; ModRankUp also never calls PayGold.
			if ((string)_startUpData == OpenType_RankUp)
			{
				return 0;
			}

			// Gold cost is a per-rarity multiplier from Const times the item's Price; a rarity
			// outside 1 to 5 leaves mag at 0, so the cost is 0.
			var mag = 0.0f;

			switch (_selectItem.Rarity)
			{
				case 1:
					mag = Const.Get("DOGS_CUSTOMIZE_SHOP_REQUEST_GOLD_RARITY_1");
					break;
				case 2:
					mag = Const.Get("DOGS_CUSTOMIZE_SHOP_REQUEST_GOLD_RARITY_2");
					break;
				case 3:
					mag = Const.Get("DOGS_CUSTOMIZE_SHOP_REQUEST_GOLD_RARITY_3");
					break;
				case 4:
					mag = Const.Get("DOGS_CUSTOMIZE_SHOP_REQUEST_GOLD_RARITY_4");
					break;
				case 5:
					mag = Const.Get("DOGS_CUSTOMIZE_SHOP_REQUEST_GOLD_RARITY_5");
					break;
			}

			// Single-slot rerolls scale the multiplier by a further constant.
			if ((string)_startUpData == OpenType_RelotSlot)
			{
				mag *= Const.Get("DOGS_CUSTOMIZE_SHOP_REQUEST_GOLD_SLOT_CORRECTION");
			}

			// The product is truncated to int. Example: with a rarity multiplier of 0.5, a slot
			// correction of 0.4 and Price 1000, SLOT costs (int)(0.2 × 1000) = 200 and RELOT costs
			// 500.
			return (int)(mag * _selectItem.Price);
		}

		/// <summary>
		/// 要求アイテム計算
		/// </summary>
		/// <returns>必要個数</returns>
		private int RequestItemCount()
		{
			
			// RANKUP always needs exactly one RequestItemIdRankUp ticket, whatever the item's
			// rarity.
			if ((string)_startUpData == OpenType_RankUp)
			{
				return 1;
			}
			var count = 0;

			// Other modes look up a per-rarity ticket count; a rarity outside 1 to 5 needs 0
			// tickets.
			switch (_selectItem.Rarity)
			{
				case 1:
					count = Const.GetInt("DOGS_CUSTOMIZE_SHOP_REQUEST_ITEM_COUNT_RARITY_1");
					break;
				case 2:
					count = Const.GetInt("DOGS_CUSTOMIZE_SHOP_REQUEST_ITEM_COUNT_RARITY_2");
					break;
				case 3:
					count = Const.GetInt("DOGS_CUSTOMIZE_SHOP_REQUEST_ITEM_COUNT_RARITY_3");
					break;
				case 4:
					count = Const.GetInt("DOGS_CUSTOMIZE_SHOP_REQUEST_ITEM_COUNT_RARITY_4");
					break;
				case 5:
					count = Const.GetInt("DOGS_CUSTOMIZE_SHOP_REQUEST_ITEM_COUNT_RARITY_5");
					break;
			}

			// SLOT mode multiplies the count by an integer correction. Example: a rarity count of
			// 3 with a correction of 2 needs 6 tickets.
			if ((string)_startUpData == OpenType_RelotSlot)
			{
				count *= Const.GetInt("DOGS_CUSTOMIZE_SHOP_REQUEST_ITEM_SLOT_CORRECTION");
			}

			return count;
		}

		/// <summary>
		/// 要求金額を満たしているかを判定する
		/// </summary>
		/// <returns>満たしていればtrue</returns>
		private bool HasGold()
		{
			// Recomputes the cost from _selectItem and _startUpData on every call, so outside
			// RANKUP _selectItem must be set first.
			return GameManager.Gold >= RequestGold();
		}

		/// <summary>
		/// 要求アイテムを満たしているかを判定する
		/// </summary>
		/// <returns>満たしていればtrue</returns>
		private bool HasItem(string itemId)
		{
			// The threshold comes from RequestItemCount, so the same ticket ID gets a different
			// required count in each mode.
			return InventoryManager.Instance.GetStackInventoryCount(itemId) >= RequestItemCount();
		}

		private bool CanRankUp(string id)
		{
			// Rank-up is allowed only when the mod is not at max rank and the rank-up table
			// returns a next-rank mod for it.
			return !MasterManager.ModRankUpTable.IsModRankMax(id) && MasterManager.ModRankUpTable.GetNextRankMod(id) != null;
		}

		/// <summary>
		/// 金額を消費する
		/// </summary>
		private void PayGold()
		{
			// Pays the same amount HasGold checked, so both must run with the same _selectItem and
			// mode.
			GameManager.PayGold(RequestGold());
		}

		/// <summary>
		/// アイテムを消費する
		/// </summary>
		/// <param name="itemId">アイテムID</param>
		private void RemoveItem(string itemId)
		{
			InventoryManager.Instance.RemoveStackInventoryItem(itemId, RequestItemCount());
		}

		/// <summary>
		/// リクエストプレートを更新する
		/// </summary>
		private void UpdateRequestPlate()
		{
			string item_name = "";
			// The ticket shown and checked depends on the mode: RANKUP uses RequestItemIdRankUp,
			// every other mode uses RequestItemId.
			string requestItemId = (string)_startUpData == OpenType_RankUp ? RequestItemIdRankUp : RequestItemId;
			if (MasterManager.Items.Dict.ContainsKey(requestItemId)) // アイテムマスター情報内に要求アイテムが含まれているなら
			{
				item_name = MasterManager.Items.Find(requestItemId).PublicName; // アイテム名を更新
				if (HasItem(requestItemId) == false) // 要求アイテムの所持数が足りないなら
				{
					item_name = UiUtils.InsertColorTag(item_name, UiUtils.ColorType.RED); // 名前に色を付ける
				}
			}
			else
			{
				// An ID missing from the item master is shown as a plain-text fallback and is
				// never colored red.
				item_name = "Not Found : " + requestItemId;
			}

			string cost_gold = RequestGold().ToString(); // 要求金額を取得

			if (HasGold() == false) // 要求金額以下にお金を所持していないなら
			{
				cost_gold = UiUtils.InsertColorTag(cost_gold, UiUtils.ColorType.RED); // 文字に色付け
			}

			_textRequestItem?.SetText(item_name); // 要求アイテム名を更新
			_textRequestItemCount?.SetText("x" + RequestItemCount()); // 要求個数を更新
			_textRequestGold?.SetText(cost_gold); // 要求金額を更新
		}

		/// <summary>
		/// アイテム所有数プレートを更新する
		/// </summary>
		private void UpdateItemCountPlate()
		{
			// Shows how many of the mode's tickets are held, independent of the focused item;
			// called on start and on return from the compare overlay.
			string requestItemId = (string)_startUpData == OpenType_RankUp ? RequestItemIdRankUp : RequestItemId;
			_textInventoryItemName.SetText((string)MasterManager.Items.Find(requestItemId).PublicName); // アイテム名を更新
			_textInventoryItemCount.SetText("x" + InventoryManager.Instance.GetStackInventoryCount(requestItemId).ToString()); // 所持個数を更新
		}

		/// <summary>
		/// ボタンガイドを更新
		/// </summary>
		/// <param name="type">使用するボタンガイド</param>
		private void UpdateButtonGuide(ButtonGuideType type)
		{
			// The guide is cleared first, then the entries for the given type are set, and
			// UpdateButtonGuide applies them.
			MenuManager.Instance.ClearButtonGuide();
			switch (type)
			{
				case ButtonGuideType.SELECT_ITEM:
					MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, UiUtils.GetTextMessageMaster("COMMON_BUTTON_DECIDE"));
					MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, UiUtils.GetTextMessageMaster("COMMON_BUTTON_BACK"));
					MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_R, UiUtils.GetTextMessageMaster("INVENTORY_ITEM_SORT"));
					break;
				case ButtonGuideType.RESULT:
					// In RESULT, both A and B are labelled as back.
					MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, UiUtils.GetTextMessageMaster("COMMON_BUTTON_BACK"));
					MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, UiUtils.GetTextMessageMaster("COMMON_BUTTON_BACK"));
					break;
				case ButtonGuideType.SELECT_ITEM_SLOT:
					MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, UiUtils.GetTextMessageMaster("COMMON_BUTTON_DECIDE"));
					MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, UiUtils.GetTextMessageMaster("COMMON_BUTTON_BACK"));
					break;
			}
			MenuManager.Instance.UpdateButtonGuide();
		}

		/// <summary>
		/// 電撃エフェクト演出
		/// </summary>
		/// <param name="complete">完了時に呼び出すコールバック</param>
		/// <returns></returns>
		private IEnumerator EffectCoroutine(UnityAction complete)
		{
			// Flashes two sprites in 8 steps of 0.08 s, about 0.64 s in total, showing A on even
			// counters and B on odd ones, then leaves sprite A set for the next run.
			imageEffect.gameObject.SetActive(true); // エフェクト表示
			// While this flag is false, MenuUpdate skips ModuleUpdate, so list input is ignored
			// during the flash.
			_isListUpdate = false; // メニューリスト更新停止
			MenuManager.Instance.ClearButtonGuide(); // ボタンガイド表示を消す

			float wait = 0.08f; // スプライトを切り替えるまでの待機時間
			for (int counter = 0; counter < 8; counter++)
			{
				if ((counter & 1) == 0)
				{
					imageEffect.sprite = thunderSprite_A; // エフェクトスプライトA
				}
				else
				{
					imageEffect.sprite = thunderSprite_B; // エフェクトスプライトB
				}

				yield return new WaitForSeconds(wait);
			}
			imageEffect.sprite = thunderSprite_A;

			imageEffect.gameObject.SetActive(false); // エフェクト非表示
			_isListUpdate = true; // メニューリスト更新開始
			UpdateButtonGuide(ButtonGuideType.RESULT); // ボタンガイド表示を復活
			// complete runs only after the flash; every caller here passes OpenItemDescription.
			complete(); // 交換結果画面表示

			yield return null;
		}

		/// <summary>
		/// フォーカス変更時呼び出しコールバック
		/// </summary>
		/// <param name="id">項目位置</param>
		private void FocusCallback(int id)
		{
			// id is a row index into _inventoryItems; the placeholder row uses
			// FocusCallbackNotHaveItems, so this only runs when the list has real items.
			_selectItem = _inventoryItems[id];
			UpdateRequestPlate(); // 要求アイテムプレート更新
			_itemDescription.SetItemDescription(_inventoryItems[id], true); // アイテム説明画面更新
			if (_requestPlateRoot.gameObject.activeSelf == false)
			{
				_requestPlateRoot.gameObject.SetActive(true); // 要求アイテムプレート表示
			}
		}

		/// <summary>
		/// フォーカス変更時呼び出しコールバック要求アイテムが無い時
		/// </summary>
		/// <param name="id"></param>
		private void FocusCallbackNotHaveItems(int id)
		{
			// Clearing _selectItem keeps the description and plates from still showing the last
			// focused item.
			_selectItem = null;
			_itemDescription.SetItemDescription((ItemEntity)null, true); // アイテム説明画面更新
			_requestPlateRoot.gameObject.SetActive(false); // 要求アイテムプレート非表示
		}

		/// <summary>
		/// 交換ボタン入力時
		/// </summary>
		/// <param name="id">項目位置</param>
		private void DecideCallback(int id)
		{
			// RELOT checks run in order: gold, then tickets, then the confirm dialog. Each refusal
			// goes back to the item list through CancelDialog.
			_selectItem = _inventoryItems[id];
			string itemName = (string)_selectItem.PublicName;
			if (HasGold() == false) // 必要金額以下にお金を所持していないなら
			{
				MenuManager.Instance.DialogOpenOK(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_MONEY"), CancelDialog, "CURSOR_DECIDE"); // メッセージ表示
			}
			else if (HasItem(RequestItemId) == false) // 要求アイテムを所持していないなら
			{
				MenuManager.Instance.DialogOpenOK(UiUtils.GetTextSwapStrings(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_ITEM"),
					(string)MasterManager.Items.Find(RequestItemId).PublicName), CancelDialog, "CURSOR_DECIDE"); // メッセージ表示
			}
			else // 支払いOKなら
			{
				// 内容確認ダイアログ
				MenuManager.Instance.DialogOpen(itemName + UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_REROT"),
					ModRelot, CancelDialog, "CURSOR_DECIDE", "CURSOR_CANCEL"); //ダイアログ表示
			}
		}

		/// <summary>
		/// メニューを閉じる
		/// </summary>
		/// <param name="id">項目位置</param>
		private void CancelCallBack(int id)
		{
			MenuClose(); //メニュー閉じる
		}

		/// <summary>
		/// スロット選択モード呼び出し
		/// </summary>
		/// <param name="id">項目位置</param>
		private void Function1Callback(int id)
		{
			// The row was already focused, so _selectItem is the item whose slots will be listed.
			ToggleActiveList(ListType.SELECT_ITEM_SLOT);
		}

		/// <summary>
		/// スロット選択モード呼び出し(RankUp)
		/// </summary>
		/// <param name="id"></param>
		private void Function2Callback(int id)
		{
			ToggleActiveList(ListType.SELECT_MOD_RANKUP);
		}

		/// <summary>
		/// ソート順変更
		/// </summary>
		/// <param name="id"></param>
		private void Function4Callback(int id)
		{
			// Cycles to the next sort type and rebuilds the list; the choice is saved in MenuEnd
			// and restored in MenuInitualize.
			_sortType = UiUtils.ChangeNextSortType(_sortType);
			MakeListItem(); // リスト更新
		}

		private void DecideCallbackSlot(int id)
		{
			// Slot handler for SLOT mode, where id is the slot index. A slot past the item's mod
			// count is named with the empty-slot message, and the confirm dialog passes id on to
			// ModRelot(int).
			string itemName = _selectItem.PublicName;
			string modName;

			if (_selectItem.GetModEntitys().Count > id)
			{
				modName = MasterManager.MmMod.Find(_selectItem.GetModEntitys().ElementAt(id).ModId).ModNamae;
			}
			else
			{
				modName = UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_EMPTY_SLOT"); // スロットは空です
			}

			if (HasGold() == false) // 必要金額以下にお金を所持していないなら
			{
				MenuManager.Instance.DialogOpenOK(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_MONEY"), CancelDialog, "CURSOR_DECIDE"); // メッセージ表示
			}
			else if (HasItem(RequestItemId) == false) // 要求アイテムを所持していないなら
			{
				MenuManager.Instance.DialogOpenOK(UiUtils.GetTextSwapStrings(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_ITEM"),
					(string)MasterManager.Items.Find(RequestItemId).PublicName), CancelDialog, "CURSOR_DECIDE"); // メッセージ表示
			}
			else
			{
				// 内容確認ダイアログ
				MenuManager.Instance.DialogOpen(UiUtils.GetTextSwapStrings(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_REROT_SLOT"), itemName, modName),
					() => ModRelot(id), CancelDialog, "CURSOR_DECIDE", "CURSOR_CANCEL"); //ダイアログ表示
			}
		}

		/// <summary>
		/// Slot handler for RANKUP. Slot rows exist only for slots holding a mod, so id indexes
		/// GetModEntitys directly. Gold is not checked because this mode costs none, and the
		/// confirm dialog shows the ticket name, the number held and the mod name.
		/// </summary>
		private void DecideCallbackRankUp(int id)
		{
			string itemName = _selectItem.PublicName;
			string itemId = _selectItem.GetModEntitys()[id].ModId;
			string modName = MasterManager.MmMod.Find(itemId).ModNamae;

			if (CanRankUp(itemId) == false)
			{
				MenuManager.Instance.DialogOpenOK(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_RANKUP_MAX"), CancelDialog, "CURSOR_DECIDE"); // 最高ランクなのでランクアップ不可
			}
			else if (HasItem(RequestItemIdRankUp) == false) // ランクアップ用のアイテムを所持していないなら
			{
				MenuManager.Instance.DialogOpenOK(UiUtils.GetTextSwapStrings(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_ITEM"),
					(string)MasterManager.Items.Find(RequestItemIdRankUp).PublicName), CancelDialog, "CURSOR_DECIDE"); // 必要アイテムを所持していないのでランクアップ不可
			}
			else
			{
				MenuManager.Instance.DialogOpen(UiUtils.GetTextSwapStrings(UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_DIALOG_RANKUP"),
					(string)MasterManager.Items.Find(RequestItemIdRankUp).PublicName, InventoryManager.Instance.GetStackInventoryCount(RequestItemIdRankUp).ToString(), modName)
					,() => ModRankUp(id), CancelDialog, "CURSOR_DECIDE", "CURSOR_CANCEL"); //ダイアログ表示
			}
		}

		/// <summary>
		/// スロット選択モードの解除
		/// </summary>
		/// <param name="id">項目位置</param>
		private void CancelCallBackSlot(int id)
		{
			ToggleActiveList(ListType.SELECT_ITEM);
		}

		/// <summary>
		/// スロット選択モードの解除(visualEventMenuの戻るボタン用)
		/// </summary>
		private void CancelCallBackSlot()
		{
			// Parameterless overload, registered with SetCloseButtonCallBack while a slot list is
			// open, so the close button returns to the item list.
			CancelCallBackSlot(0);
		}

		/// <summary>
		/// MOD入れ替え
		/// </summary>
		private void ModRelot()
		{
			// _copyItem is built from _selectItem before payment and any mod change, and is later
			// passed together with _selectItem to the compare menu.
			_copyItem = new ItemEntity(_selectItem);
			PayGold(); // 金額支払い

			RemoveItem(RequestItemId); // アイテム消費

			// An item whose LotId exists in the lottery master rerolls from that lottery; any
			// other item gets mods from the store lot that GetStoreItemLotId picks by type.
			if (!string.IsNullOrEmpty(_selectItem.LotId) && MasterManager.ItemLotteries.Dict.ContainsKey(_selectItem.LotId))
			{
				ItemLotUtils.ItemRelotMod(_selectItem); // アイテム交換成功
			}
			else
			{
				ItemLotUtils.ItemAttachMod(_selectItem, GetStoreItemLotId(_selectItem));
			}

			SoundManager.Instance.PlaySe("REMODERING"); // 入れ替え成功効果音再生

			// The flash runs as a coroutine, so the result overlay opens only after it ends.
			StartCoroutine(EffectCoroutine(OpenItemDescription)); // エフェクト演出開始
		}

		/// <summary>
		/// MOD入れ替え
		/// </summary>
		private void ModRelot(int slot)
		{
			// Same flow as ModRelot() but changes only the given slot; items without a registered
			// lot pass the store lot ID and false as a fourth argument.
			_copyItem = new ItemEntity(_selectItem);
			PayGold(); // 金額支払い

			RemoveItem(RequestItemId); // アイテム消費

			if (!string.IsNullOrEmpty(_selectItem.LotId) && MasterManager.ItemLotteries.Dict.ContainsKey(_selectItem.LotId))
			{
				ItemLotUtils.ItemAttachModForSlot(_selectItem, _selectItem.LotId, slot); // アイテム交換成功
			}
			else
			{
				ItemLotUtils.ItemAttachModForSlot(_selectItem, GetStoreItemLotId(_selectItem), slot, false); // アイテム交換成功
			}

			SoundManager.Instance.PlaySe("REMODERING"); // 入れ替え成功効果音再生

			StartCoroutine(EffectCoroutine(OpenItemDescription)); // エフェクト演出開始
		}

		/// <summary>
		/// Consumes one rank-up ticket, charges no gold, then rank-ups the mod in the given slot.
		/// </summary>
		private void ModRankUp(int slot)
		{
			_copyItem = new ItemEntity(_selectItem);
			RemoveItem(RequestItemIdRankUp); // アイテム消費
			
			ItemLotUtils.ItemAttachModForRankUp(_selectItem,slot);
			SoundManager.Instance.PlaySe("REMODERING"); // 入れ替え成功効果音再生

			StartCoroutine(EffectCoroutine(OpenItemDescription)); // エフェクト演出開始
		}

		/// <summary>
		/// 変更次装備詳細画面表示
		/// </summary>
		private void OpenItemDescription()
		{
			// The result background stays visible until ResumeMenuOverRay hides it when the
			// overlay returns.
			_resultBackground.gameObject.SetActive(true); // 再生中背景表示
			ItemCompareMenu.ItemCompareInfo info = new ItemCompareMenu.ItemCompareInfo(_copyItem, _selectItem, true);
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.ITEM_COMPARE, MenuManager.MenuOpenType.OVERRAY, info);
		}

		/// <summary>
		/// ダイアログのキャンセルボタン入力
		/// </summary>
		private void CancelDialog()
		{
			// Used as the cancel or OK action of every dialog here, returning control to the item
			// list and its button guide.
			ToggleActiveList(ListType.SELECT_ITEM);
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public override void MenuInitualize()
		{
			// 保存していたソート順を読み込み
			if (MenuManager.Instance.IsRegisteredListSortType(m_listSortkey))
			{
				// Only a previously saved sort type is loaded; otherwise _sortType keeps its
				// default value.
				_sortType = MenuManager.Instance.GetListSortType(m_listSortkey);
			}

			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>
		/// 始まる前
		/// </summary>
		public override void MenuStartWait()
		{
		}

		/// <summary>
		/// 始まった
		/// </summary>
		public override void MenuStart()
		{
			// Resets effect and background visibility, fills both plates and the item list, then
			// activates the item list before advancing the sequence.
			MenuManager.Instance.OpenButtonGuide(); // ボタンガイドを表示
			imageEffect.gameObject.SetActive(false); // エフェクト非表示
			_resultBackground.gameObject.SetActive(false); // アイテム変更中背景非表示
			_isListUpdate = true; // リスト更新開始
			UpdateItemCountPlate(); // アイテム所有数プレート更新
			MakeListItem(); // リスト作成
			ToggleActiveList(ListType.SELECT_ITEM); // 項目リストを表示
			_menuListPosition?.ShowPosition1(); // リスト配置変更

			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>
		/// 表示開始
		/// </summary>
		public override void MenuIn()
		{
			// The sequence advances only after the MenuIn animation has finished.
			_animator.SetTrigger("MenuIn"); //アニメーションあり
			StartCoroutine(WaitAnimation(_animator, () =>
			{
				MenuManager.Instance.MenuSequenceNext(this);
			})); //アニメーション待つコルーチン
		}

		/// <summary>
		/// 更新
		/// </summary>
		public override void MenuUpdate()
		{
			if (_isListUpdate)
			{
				// _activeListModule is set by ToggleActiveList, which MenuStart calls.
				_activeListModule.ModuleUpdate(); // アクティブリスト更新
			}
		}

		/// <summary>
		/// 終わった
		/// </summary>
		public override void MenuEnd()
		{
			// ソート順を保存
			MenuManager.Instance.SetListSortType(m_listSortkey, _sortType);

			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>
		/// 表示終了
		/// </summary>
		public override void MenuOut()
		{
			_animator.SetTrigger("MenuOut"); //アニメーションあり
			StartCoroutine(WaitAnimation(_animator, () =>
			{
				MenuManager.Instance.MenuSequenceNext(this);
			})); //アニメーション待つコルーチン
		}

		/// <summary>
		/// 表示完全終了
		/// </summary>
		public override void MenuFinish()
		{
			MenuManager.Instance.CloseButtonGuide(); // ボタンガイドを非表示

			MenuManager.Instance.MenuSequenceNext(this); // 最後に必ず
		}

		/// <summary>
		/// メニュー破棄
		/// </summary>
		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this); // 最後に必ず
		}

		/// <summary>
		/// メニューが上書きで呼び出されるとき
		/// </summary>
		public override void ResumeMenuOverRay()
		{
			// Runs when the compare overlay closes. The list is reactivated and rebuilt from the
			// changed inventory, and the plates and description are refreshed for _selectItem.
			// Because MakeListItem sorts again, _selectItem may now sit at a different row.
			ToggleActiveList(ListType.SELECT_ITEM);
			MakeListItem(); // リスト更新
			UpdateRequestPlate(); // 要求アイテムプレート更新
			UpdateItemCountPlate(); // アイテム所有数プレート更新
			_itemDescription.SetItemDescription(_selectItem, true); // アイテム説明画面更新

			// Hides the background that OpenItemDescription showed for the result.
			_resultBackground.gameObject.SetActive(false); // アイテム変更中背景非表示
		}

		/// <summary>
		/// レアリティからストアローテーション用のアイテムロットIDを取得する
		/// (入手場所に依存しているため、今回はストアローテーション限定)
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		private string GetStoreItemLotId(ItemEntity item)
		{
			// Maps item type and weapon category to a fixed store lot ID; any other weapon
			// category or item type returns an empty string.
			var lotId = "";
			switch (item.ItemType)
			{
				case ItemType.WEAPON:
					switch (item.Categoly)
					{
						case WeaponCategoly.CANNON:
							lotId = "ILID_CANNON_LV1";
							break;
						case WeaponCategoly.MACHINEGUN:
							lotId = "ILID_MACHINEGUN_LV1";
							break;
						case WeaponCategoly.SE:
							// SE weapons are split further by fixed sets of item IDs, checked in
							// the order fire, cold, lightning, with a general SE lot as the
							// fallback.
							if (IsFireSE(item.ItemId))
							{
								lotId = "ILID_SE_FIRE_LV1";
							}
							else if (IsColdSE(item.ItemId))
							{
								lotId = "ILID_SE_COLD_LV1";
							}
							else if (IsLightningSE(item.ItemId))
							{
								lotId = "ILID_SE_LIGHTNING_LV1";
							}
							else
							{
								lotId = "ILID_SE_LV1";
							}
							break;
					}
					break;
				case ItemType.PROTECTOR:
					lotId = "ILID_PROTECTOR_LV1";
					break;
				case ItemType.COLLAR:
					lotId = "ILID_COLLAR_LV1";
					break;
			}
			return lotId;
		}

		/// <summary>
		/// アイテムが炎トピア製かどうかを返す
		/// </summary>
		/// <returns></returns>
		private bool IsFireSE(string itemId)
		{
			return itemId == "VWID_S_TOMATO_TYPHOON"
				|| itemId == "VWID_S_NITRO_SWEEPER"
				|| itemId == "VWID_S_MANIAC_CHEF";
		}

		/// <summary>
		/// アイテムが氷トピア製かどうかを返す
		/// </summary>
		/// <returns></returns>
		private bool IsColdSE(string itemId)
		{
			return itemId == "VWID_S_ICE_PACKAGE"
				|| itemId == "VWID_S_NORTH_WIND"
				|| itemId == "VWID_S_AURORA_COOLER";
		}

		/// <summary>
		/// アイテムが雷トピア製かどうかを返す
		/// </summary>
		/// <returns></returns>
		private bool IsLightningSE(string itemId)
		{
			return itemId == "VWID_S_THUNDERBIRD"
				|| itemId == "VWID_S_DD_HYSTERIC"
				|| itemId == "VWID_S_MACHINE_SHUTTER";
		}

		/// <summary>
		/// リストのアクティブ状態を切り替える
		/// </summary>
		private void ToggleActiveList(ListType type)
		{
			// Each switch suspends one list module and resumes the other, points _activeListModule
			// at the resumed one, and shows or hides the slot list through its canvas group alpha.
			switch (type)
			{
				case ListType.SELECT_ITEM: // アイテム選択中
					_menuListModule.Resume();
					_menuListModuleSelectSlot.Suspend();
					_activeListModule = _menuListModule;
					_canvasGroupSlot.alpha = 0;
					UpdateButtonGuide(ButtonGuideType.SELECT_ITEM); // ボタンガイドを切り替え
					break;
				case ListType.SELECT_ITEM_SLOT: // スロット選択中
					// The slot list is rebuilt from _selectItem every time it opens, before it is
					// resumed, so it always reflects the item's current mods.
					MakeListSlot(_selectItem,false); // リスト作成
					_menuListModule.Suspend();
					_menuListModuleSelectSlot.Resume();
					_activeListModule = _menuListModuleSelectSlot;
					_canvasGroupSlot.alpha = 1;
					// Redirects the close button so that closing from the slot list returns to the
					// item list.
					MenuManager.Instance.SetCloseButtonCallBack(CancelCallBackSlot);
					UpdateButtonGuide(ButtonGuideType.SELECT_ITEM_SLOT); // ボタンガイドを切り替え
					break;

				case ListType.SELECT_MOD_RANKUP: // スロット選択中(RankUp)
					MakeListSlot(_selectItem, true);
					_menuListModule.Suspend();
					_menuListModuleSelectSlot.Resume();
					_activeListModule = _menuListModuleSelectSlot;
					_canvasGroupSlot.alpha = 1;
					MenuManager.Instance.SetCloseButtonCallBack(CancelCallBackSlot);
					UpdateButtonGuide(ButtonGuideType.SELECT_ITEM_SLOT); // ボタンガイドを切り替え

					break;
			}
		}
	}
}
