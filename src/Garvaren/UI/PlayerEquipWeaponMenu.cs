/*
 * Runs the equipment screen for one character at a time. A left list has seven rows: five
 * equipment slots, then two disposable-item slots. A right list shows inventory candidates of the
 * item type that belongs to the focused row. Focusing a row previews the candidates with the
 * cursor locked, and deciding a row makes the candidate list active. Deciding a candidate goes
 * through ItemEquip, which changes the character, refreshes both lists, the status and the compare
 * panel, and then hands control back to the equipment list. The callbacks share _selectEquipIndex,
 * _selectCandidateIndex, _inventoryItems and _selectCharacter, and each lifecycle override ends by
 * calling MenuSequenceNext so MenuManager can move to the next phase.
 */
namespace Garvaren.UI
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Dogs.Character;
    using Dogs.Core;
    using Dogs.DLC;
    using Dogs.Item;
    using Dogs.Library;
    using Dogs.Master;
    using Garvaren.Core;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;

    /// <summary>
    /// 装備メニュー.
    /// </summary>
    public class PlayerEquipWeaponMenu : MenuSequenceBase
    {
        /// <summary>
        /// 捨て投げ・空武器のアイテムID.
        /// </summary>
        private static string m_sudeItemId = "VWID_C_MAME_CANNON";

        /// <summary>
        /// 装備メニュー表示先タイプ.
        /// </summary>
        private enum OperationType
        {
            /// <summary>
            /// The equipment-row list takes input; OperationSwitch resumes it and suspends the
            /// candidate list.
            /// </summary>
            EQUIP,
            /// <summary>
            /// Only UpdateButtonGuide handles this value. OperationSwitch has no case for it, so
            /// passing it there changes no list and only refreshes the guide with decide and back.
            /// </summary>
            ITEM_SLOT,
            /// <summary>
            /// The candidate list takes input, and the menu-wide close button is redirected to the
            /// candidate cancel handler while it does.
            /// </summary>
            CANDIDATE,
        }

        /// <summary>
        /// 装備リスト.
        /// </summary>
        [SerializeField]
        [Header("リストモジュール装備")]
        private MenuListModule _menuListModuleEquip = default;

        /// <summary>
        /// 装備候補リスト.
        /// </summary>
        [SerializeField]
        [Header("リストモジュール装備候補")]
        private MenuListModule _menuListModuleCandidate = default;

        /// <summary>
        /// ステータスの名前.
        /// </summary>
        [SerializeField]
        [Header("ステータス:名前")]
        private MenuText _statusName = default;

        /// <summary>
        /// ステータスのLv.
        /// </summary>
        [SerializeField]
        [Header("ステータス:Lv")]
        private MenuText _statusLv = default;

        /// <summary>
        /// ステータスのHP.
        /// </summary>
        [SerializeField]
        [Header("ステータス:HP")]
        private MenuText _statusHp = default;

        /// <summary>
        /// ステータスの攻撃力中央.
        /// </summary>
        [SerializeField]
        [Header("ステータス:攻撃力C")]
        private MenuText _statusAttackC = default;

        /// <summary>
        /// ステータスの攻撃力左.
        /// </summary>
        [SerializeField]
        [Header("ステータス:攻撃力L")]
        private MenuText _statusAttackL = default;

        /// <summary>
        /// ステータスの攻撃力右.
        /// </summary>
        [SerializeField]
        [Header("ステータス:攻撃力R")]
        private MenuText _statusAttackR = default;

        /// <summary>
        /// ステータス:説明文.
        /// </summary>
        [SerializeField]
        [Header("ステータス:説明")]
        private MenuText _statusDescription = default;

        /// <summary>
        /// 所持金.
        /// </summary>
        [SerializeField]
        [Header("所持金")]
        private GoldPlateController _gold = default;

        /// <summary>
        /// 画面全体のアニメーター.
        /// </summary>
        [SerializeField]
        [Header("メニューイン・アウトアニメーション")]
        private Animator _animator = default;

        /// <summary>
        /// 比較メニュー.
        /// </summary>
        [SerializeField]
        [Header("比較用モジュール")]
        private ItemCompareMenu _itemCompare = default;

        /// <summary>
        /// ロード表示.
        /// </summary>
        [SerializeField]
        [Header("ロードアイコン")]
        private SavingIcon _loadingIcon = default;

        /// <summary>
        /// キャラクター表示いめーっじ.
        /// </summary>
        [SerializeField]
        [Header("顔アイコン表示先")]
        private Image _imageCharcter = default;
        /// <summary>
        /// UpdatePlayerStatus looks up a face sprite here by CharacterId. When this field or
        /// _imageCharcter is null, the portrait is left unchanged.
        /// </summary>
        [SerializeField]
        [Header("顔アイコンリソース")]
        private CharcterSprites _charcterSprites = default;

        /// <summary>
        /// ソート順表示枠.
        /// </summary>
        [SerializeField]
        [Header("ソート順表示枠")]
        private MenuText _sortTitleText = default;

        /// <summary>
        /// 装備スロットのおいリスト数.
        /// </summary>
        private readonly int LIST_EQUIP_COUNT = 5;

        /// <summary>
        /// 捨て投げアイテムリストの数.
        /// </summary>
        private readonly int LIST_EQUIP_ITEM_COUNT = 2;

        /// <summary>
        /// 装備リスト.
        /// </summary>
        private MenuListModule _activeListModule;

        /// <summary>
        /// インベントリーアイテム.
        /// </summary>
        private IReadOnlyList<InventoryManager.InventoryInfo> _inventoryItems;

        /// <summary>
        /// 装備選択項目番号.
        /// </summary>
        private int _selectEquipIndex;

        /// <summary>
        /// 装備候補選択項目番号.
        /// </summary>
        private int _selectCandidateIndex;

        /// <summary>
        /// 装備を変更するキャラクター.
        /// </summary>
        private CharacterEntity _selectCharacter;

        /// <summary>
        /// 現在のアイテムタイプ.
        /// </summary>
        private ItemType _currentItemType = ItemType.WEAPON;

        /// <summary>
        /// 武器装備でで発生したロード処理中か.
        /// </summary>
        private bool m_isLoadingWeaponResource = false;

        /// <summary>
        /// 装備表示順のタイプ.
        /// </summary>
        private UiUtils.SortType _sortType;

        /// <summary>
        /// メニューのキー.
        /// </summary>
        private string m_listSortkey = "PlayerEquipWeaponMenu";

        /// <summary>
        /// リスト更新中か.
        /// </summary>
        private bool _isListUpdate;

        /// <summary>
        /// ダンジョン外で複数キャラクターがいる時のみ装備持ち替え可能.
        /// </summary>
        private bool IsSwitchedableCharacter =>
            Singleton<MenuManager>.Instance.GetSceneID() != MenuManager.SceneID.DUNGEON &&
            this.CanChangeCharacter();

        /// <summary>
        /// 装備用リストのメーカー.
        /// </summary>
        /// <param name="cursorResume">レジューム時カーソルを復帰するか.</param>
        private void MakeListEquip(bool cursorResume = true)
        {
            // Looping lets the cursor wrap from the last row back to the first. The limit
            // callbacks registered next have empty bodies, so reaching a limit has no further
            // effect.
            this._menuListModuleEquip.SetLoop(true);
            this._menuListModuleEquip.SetLimitCallBack(this.OnUpCallbackEquip, this.OnDownCallbackEquip);
            var tempList = new List<string>();
            // 5 + 2 gives 7 rows. Indices 0-4 map to equipment slots and 5-6 to the disposable
            // slots, and the ConvertIntTo* methods and GetListEquipName all rely on that same
            // numbering.
            for (int i = 0; i < (this.LIST_EQUIP_COUNT + this.LIST_EQUIP_ITEM_COUNT); i++)
            {
                // Each row shows the equipped item's name. An empty slot yields an empty string
                // rather than null because GetItemName returns "".
                tempList.Add(this.GetListEquipName(i));
            }

            var list = new List<MenuListModuleParameterBase>();
            for (int i = 0; i < tempList.Count; i++)
            {
                var parameter = new MenuListModuleParameterBase();

                // 装備中のアイテムのID.
                var viewItem = this.GetViewEquipedItem(i);
                // The extension text is kept as three entries: item ID, an empty second entry,
                // then the score. An empty slot gets empty strings, so the entry positions stay
                // the same on every row.
                var itemId = viewItem != null ? viewItem.ItemId : "";
                parameter.extensionText.Add(itemId);

                parameter.extensionText.Add(string.Empty);
                // The score comes from GetModTotalScore and is converted to text; an empty slot
                // shows nothing instead of zero.
                var itemScore = viewItem != null ? viewItem.GetModTotalScore().ToString() : string.Empty;
                parameter.extensionText.Add(itemScore);
                
                parameter.SetName(tempList[i]);
                parameter.decideCallback = this.DecideCallbackEquip;
                parameter.cancelCallback = this.CancelCallBackEquip;
                parameter.focusCallback = this.FocusCallbackEquip;
                parameter.function1CallBack = this.Function1CallbackEquip;
                parameter.function2CallBack = this.Function2CallbackEquip;
                // The character-switch handler is attached only when IsSwitchedableCharacter
                // holds, that is outside a dungeon with two or more characters. UpdateButtonGuide
                // uses the same condition to show the ZR hint.
                if (this.IsSwitchedableCharacter)
                {
                    parameter.function3CallBack = this.Function3CallbackEquip;
                }

                list.Add(parameter);
            }

            this._menuListModuleEquip.SetMenuID(MenuManager.MenuID.WEAPON_EQUIP);
            // The row count passed is 7. cursorResume lets a rebuild after an equip change keep
            // the cursor on the same row.
            this._menuListModuleEquip.Initialize(list, tempList.Count, cursorResume);
        }

        /// <summary>
        /// 候補のリスト生成.
        /// </summary>
        /// <param name="itemType">アイテムのタイプ.</param>
        /// <param name="isSelectable">カーソルが動くか.</param>
        private void MakeListCandidate(ItemType itemType, bool isSelectable)
        {
            // With isSelectable false the list is only a preview for the focused equipment row,
            // and the cursor cannot move in it.
            this._menuListModuleCandidate.SetCursorEnable(isSelectable);

            // メニューを開いた時に保存しているソート順でリストを作る.
            this._inventoryItems = Singleton<InventoryManager>.Instance.GetInventoryInfo(itemType);
            // The inventory snapshot is re-sorted on every rebuild with _sortType, which
            // MenuInitualize restores and MenuEnd saves. Later index lookups by the candidate
            // callbacks use this sorted order.
            this._inventoryItems = UiUtils.GetSortList(this._sortType, this._inventoryItems);
            this._sortTitleText?.SetText(UiUtils.GetSortTitle(this._sortType), true);


            var list = new List<MenuListModuleParameterBase>();
            // An empty inventory gives a single placeholder row with only a cancel handler.
            // Because it has no decide or focus handler, DecideCallbackCandidate and
            // FocusCallbackCandidate are never called with an index into the empty
            // _inventoryItems.
            if (this._inventoryItems.Count <= 0)
            {
                var parameter = new MenuListModuleParameterBase();
                parameter.SetName(UiUtils.GetTextMessageMaster("EQUIP_MENU_LIST_NULL"));
                parameter.decideCallback = null;
                parameter.cancelCallback = this.CancelCallBackCandidate;
                parameter.focusCallback = null;
                parameter.function1CallBack = null;
                parameter.function2CallBack = null;
                parameter.function3CallBack = null;
                list.Add(parameter);
            }
            else
            {
                for (int i = 0; i < this._inventoryItems.Count; i++)
                {
                    var parameter = new MenuListModuleParameterBase();

                    // 基本情報たち.
                    if (this._inventoryItems[i].stack)
                    {
                        // Stacked items show their name combined with the held count. They get
                        // only the item ID as extension text, with no owner or score entries.
                        parameter.SetName(UiUtils.GetStackItemListName(this._inventoryItems[i].name, this._inventoryItems[i].count));
                    }
                    else
                    {
                        parameter.SetName(this._inventoryItems[i].name);
                    }

                    parameter.extensionText.Add(this._inventoryItems[i].id); // ITEM_ID.
                    if (!this._inventoryItems[i].stack)
                    {
                        // 所属.
                        if (this._inventoryItems[i].owned)
                        {
                            var owner = ((CharacterEntity.IItemOwnership)Singleton<InventoryManager>.Instance.GetInventoryItem(this._inventoryItems[i].entityID)).GetOwner();
                            if (owner != null)
                            {
                                parameter.extensionText.Add(owner.CharacterId);
                            }
                        }
                        else
                        {
                            // An unowned item gets an empty owner entry, which keeps the score as
                            // the third entry, in the same position as on the equipment rows.
                            parameter.extensionText.Add(string.Empty);
                        }

                        // 数値系.
                        parameter.extensionText.Add(
                            Singleton<InventoryManager>.Instance.GetInventoryItem(this._inventoryItems[i], false).GetModTotalScore().ToString());
                    }

                    parameter.focusCallback = this.FocusCallbackCandidate;
                    parameter.decideCallback = this.DecideCallbackCandidate;
                    parameter.cancelCallback = this.CancelCallBackCandidate;
                    parameter.function1CallBack = null;
                    parameter.function2CallBack = null;
                    // Only the sort toggle is set as the fourth function; the third is left unset,
                    // so character switching is unavailable while choosing a candidate.
                    parameter.function4CallBack = this.Function4CallbackCandidate;

                    list.Add(parameter);
                }
            }

            // 装備から移行した場合は、現在選択中のものを入れておく.
            var isEquipSelect = this._currentItemType == itemType;
            // isEquipSelect was computed before this assignment. It is true when the type matches
            // the last selectable build, which lets the cursor position resume. For example,
            // moving between two weapon rows keeps the cursor where it was, while moving from a
            // weapon row to the protector row starts a fresh list. Preview builds never change
            // _currentItemType.
            if (isSelectable)
            {
                this._currentItemType = itemType;
            }

            this._menuListModuleCandidate.SetMenuID(MenuManager.MenuID.WEAPON_EQUIP);
            // The same menu ID is used as for the equipment list. Here 5 is passed where
            // MakeListEquip passes its own row count.
            this._menuListModuleCandidate.Initialize(list, 5, isEquipSelect);
        }

        /// <summary>
        /// 操作用リストを切り替える.
        /// </summary>
        /// <param name="type">切り替え先種類.</param>
        private void OperationSwitch(OperationType type)
        {
            // Each case locks the cursor first, then resumes one list and suspends the other, and
            // records which list MenuUpdate should feed input to.
            switch (type)
            {
                case OperationType.EQUIP:
                    this.LockCursor();
                    this._menuListModuleEquip.Resume();
                    this._menuListModuleCandidate.Suspend(true);
                    this._activeListModule = this._menuListModuleEquip;
                    break;
                case OperationType.CANDIDATE:
                    this.LockCursor();
                    this._menuListModuleEquip.Suspend(true);
                    this._menuListModuleCandidate.Resume();
                    this._activeListModule = this._menuListModuleCandidate;

                    // メニュー全体の閉じるを一時的に上書きする.
                    Singleton<MenuManager>.Instance.SetCloseButtonCallBack(this.CancelCallBackCandidate);

                    break;
            }

            // The guide is rebuilt for every type, including ITEM_SLOT, which changes no list
            // above.
            this.UpdateButtonGuide(type);
        }

        /// <summary>
        /// ボタンガイドの表示を更新.
        /// </summary>
        /// <param name="type">Operation type.</param>
        private void UpdateButtonGuide(OperationType type)
        {
            // The guide is cleared first so that entries from the previous mode do not pile up.
            // The final UpdateButtonGuide call shows only the entries added in this pass.
            Singleton<MenuManager>.Instance.ClearButtonGuide();

            switch (type)
            {
                case OperationType.EQUIP:
                    Singleton<MenuManager>.Instance.SetButtonGuide(
                        ButtonGuideMenu.ButtonIconType.TYPE_A,
                        UiUtils.GetTextMessageMaster("COMMON_BUTTON_DECIDE"));
                    Singleton<MenuManager>.Instance.SetButtonGuide(
                        ButtonGuideMenu.ButtonIconType.TYPE_B,
                        UiUtils.GetTextMessageMaster("COMMON_BUTTON_BACK"));
                    Singleton<MenuManager>.Instance.SetButtonGuide(
                        ButtonGuideMenu.ButtonIconType.TYPE_Y,
                        UiUtils.GetTextMessageMaster("COMMON_BUTTON_UNEQUIP"));
                    Singleton<MenuManager>.Instance.SetButtonGuide(
                        ButtonGuideMenu.ButtonIconType.TYPE_X,
                        UiUtils.GetTextMessageMaster("ITEM_MENU_TITLE"));
                    // This is the same condition under which MakeListEquip attaches
                    // Function3CallbackEquip, so the hint and the action appear together.
                    if (this.IsSwitchedableCharacter)
                    {
                        Singleton<MenuManager>.Instance.SetButtonGuide(
                            ButtonGuideMenu.ButtonIconType.TYPE_ZR,
                            UiUtils.GetTextMessageMaster("CAMP_DOG_HOUSE_CMD_0"));
                    }

                    break;
                case OperationType.ITEM_SLOT:
                    Singleton<MenuManager>.Instance.SetButtonGuide(
                        ButtonGuideMenu.ButtonIconType.TYPE_A,
                        UiUtils.GetTextMessageMaster("COMMON_BUTTON_DECIDE"));
                    Singleton<MenuManager>.Instance.SetButtonGuide(
                        ButtonGuideMenu.ButtonIconType.TYPE_B,
                        UiUtils.GetTextMessageMaster("COMMON_BUTTON_BACK"));
                    break;
                case OperationType.CANDIDATE:
                    Singleton<MenuManager>.Instance.SetButtonGuide(
                        ButtonGuideMenu.ButtonIconType.TYPE_A,
                        UiUtils.GetTextMessageMaster("COMMON_BUTTON_DECIDE"));
                    Singleton<MenuManager>.Instance.SetButtonGuide(
                        ButtonGuideMenu.ButtonIconType.TYPE_B,
                        UiUtils.GetTextMessageMaster("COMMON_BUTTON_BACK"));
                    // The sort hint is shown only in candidate mode, which is the only mode where
                    // rows carry Function4CallbackCandidate.
                    Singleton<MenuManager>.Instance.SetButtonGuide(
                        ButtonGuideMenu.ButtonIconType.TYPE_R,
                        UiUtils.GetTextMessageMaster("INVENTORY_ITEM_SORT"));
                    break;
            }

            Singleton<MenuManager>.Instance.UpdateButtonGuide();
        }

        /// <summary>
        /// 装備リストの名前更新.
        /// </summary>
        /// <param name="id">メニュー項目番号.</param>
        private void UpdateNameListEquip(int id)
        {
            // The id is not used; the whole equipment list is rebuilt, which also refreshes names,
            // scores and disposable counts on every row.
            this.MakeListEquip();
        }

        /// <summary>
        /// フォーカス中コールバック.
        /// </summary>
        /// <param name="id">Index.</param>
        private void FocusCallbackEquip(int id)
        {
            // Moving across equipment rows previews candidates of that row's type, and the compare
            // panel shows only the equipped item. The candidate list is then suspended so input
            // stays on the equipment list.
            this.MakeListCandidate(this.ConvertIntToItemType(id), false);
            this.UpdateItemCompare(this.GetViewEquipedItem(id), null);
            this._menuListModuleCandidate.Suspend(true);
        }

        /// <summary>
        /// 装備項目リスト決定.
        /// </summary>
        /// <param name="id">リスト項目番号.</param>
        private void DecideCallbackEquip(int id)
        {
            // This row index is what later candidate callbacks use to choose the slot, the item
            // type and the compare target. It must be set before the candidate list becomes
            // active.
            this._selectEquipIndex = id;
            this.MakeListCandidate(this.ConvertIntToItemType(id), true);
            this.OperationSwitch(OperationType.CANDIDATE);
        }

        /// <summary>
        /// 装備リストキャンセル.
        /// </summary>
        /// <param name="id">選択項目番号.</param>
        private void CancelCallBackEquip(int id)
        {
            // Backing out of the equipment list closes the whole menu.
            this.MenuClose();
        }

        /// <summary>
        /// 装備リスト　Button1.
        /// </summary>
        /// <param name="id">選択項目番号.</param>
        private void Function1CallbackEquip(int id)
        {
            // The index is stored first because the disposable branch of ItemUnequip reads
            // _selectEquipIndex rather than id.
            this._selectEquipIndex = id;
            this.ItemUnequip(id);
        }

        /// <summary>
        /// 装備リスト　Button2.
        /// </summary>
        /// <param name="id">選択項目番号.</param>
        private void Function2CallbackEquip(int id)
        {
            // The item menu opens as an overlay. When it returns, ResumeMenuOverRay restores the
            // guide and rebuilds the equipment list.
            Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.ITEM, MenuManager.MenuOpenType.OVERRAY);
        }

        /// <summary>
        /// 装備リスト　Button3.
        /// </summary>
        /// <param name="id">選択項目番号.</param>
        private void Function3CallbackEquip(int id)
        {
            this.OnChangeCharacter();
        }

        /// <summary>
        /// 装備リスト　Stickのぶん.
        /// </summary>
        /// <param name="id">選択項目番号.</param>
        private void OnUpCallbackEquip(int id)
        {
        }

        /// <summary>
        /// 装備リスト　Stickのぶん.
        /// </summary>
        /// <param name="id">選択項目番号.</param>
        private void OnDownCallbackEquip(int id)
        {
        }

        /// <summary>
        /// 候補のリストフォーカス.
        /// </summary>
        /// <param name="id">選択項目番号.</param>
        private void FocusCallbackCandidate(int id)
        {
            // The left side of the compare panel is the item in the chosen equipment row and the
            // right side is the focused candidate, so the two can be compared side by side.
            this.UpdateItemCompare(this.GetViewEquipedItem(this._selectEquipIndex), this.GetViewInventoryItem(id));
        }

        /// <summary>
        /// 装備候補リスト選択.
        /// </summary>
        /// <param name="id">アイテムのインデックス.</param>
        private void DecideCallbackCandidate(int id)
        {
            // ItemEquip reads this index, so it must be stored before that call.
            this._selectCandidateIndex = id;

            // A _NULL equipable type means any character may use the item; otherwise the item's
            // dog type must match the selected character's.
            var equipableDogType = MasterManager.Items.Find(this._inventoryItems[id].id).EquipableDogType;
            if (equipableDogType == Dogs.Master.DogType._NULL || equipableDogType == UiUtils.PcIdToDogType(this._selectCharacter.CharacterId))
            {
                // 装備リストと選択中の装備リストタイプが同じなら装備可能.
                if (this.ConvertIntToItemType(this._selectEquipIndex) == this._inventoryItems[id].type)
                {
                    // アイテムを装備する.
                    this.ItemEquip();
                }
            }
            else
            {
                // The rejection dialog's callback, CancelDialog, has an empty body, so the
                // candidate list is left as it was.
                Singleton<MenuManager>.Instance.DialogOpenOK(UiUtils.GetTextMessageMaster("EQUIP_MENU_DIALOG_CANNOT_EQUIP"), this.CancelDialog, "MUTE");
            }
        }

        /// <summary>
        /// 装備候補リストキャンセル.
        /// </summary>
        /// <param name="id">アイテムのインデックス.</param>
        private void CancelCallBackCandidate(int id)
        {
            // The list is rebuilt as a non-selectable preview before switching, so
            // _currentItemType is unchanged and the next decide on the same kind of row can resume
            // the cursor.
            this.MakeListCandidate(this.ConvertIntToItemType(this._selectEquipIndex), false);
            this.OperationSwitch(OperationType.EQUIP);
            this.UpdateItemCompare(this.GetViewEquipedItem(this._selectEquipIndex), null);

            // メニュー全体の閉じるを元に戻す.
            Singleton<MenuManager>.Instance.SetCloseButtonCallBack(this.MenuClose);
        }

        /// <summary>
        /// 右スティック押し込み対応処理.
        /// </summary>
        private void CancelCallBackCandidate()
        {
            // This parameterless overload is the one OperationSwitch installs as the menu-wide
            // close callback. It does the same three steps as the indexed overload but does not
            // change the close callback itself.
            this.MakeListCandidate(this.ConvertIntToItemType(this._selectEquipIndex), false);
            this.OperationSwitch(OperationType.EQUIP);
            this.UpdateItemCompare(this.GetViewEquipedItem(this._selectEquipIndex), null);
        }

        /// <summary>
        /// 候補功名リスト　Button1.
        /// </summary>
        /// <param name="id">選択項目番号.</param> 
        private void Function1CallbackCandidate(int id)
        {
        }

        /// <summary>
        /// 候補功名リスト　Button2.
        /// </summary>
        /// <param name="id">選択項目番号.</param>
        private void Function2CallbackCandidate(int id)
        {
        }

        /// <summary>
        /// 候補功名リスト　Button4 並び順切り替え.
        /// </summary>
        /// <param name="id">選択項目番号.</param>
        private void Function4CallbackCandidate(int id)
        {
            // The sort order moves to its next value and the list is rebuilt as selectable.
            // Because the type is unchanged, isEquipSelect is true and the cursor position
            // resumes.
            this._sortType = UiUtils.ChangeNextSortType(this._sortType);
            this.MakeListCandidate(this.ConvertIntToItemType(this._selectEquipIndex), true);
        }

        /// <summary>
        /// Initialize menu.
        /// </summary>
        public override void MenuInitualize()
        {
            // The loading icon is optional; every use of it in this class checks for it first.
            if (this._loadingIcon)
            {
                this._loadingIcon.Initialize();
            }

            // 開いたタイミングでリスト並び順を更新しておく.
            if (Singleton<MenuManager>.Instance.IsRegisteredListSortType(this.m_listSortkey))
            {
                // The sort order restored here is the one MenuEnd stored under m_listSortkey, so
                // the chosen order carries over between openings. When nothing has been stored
                // yet, _sortType keeps its current value.
                this._sortType = Singleton<MenuManager>.Instance.GetListSortType(this.m_listSortkey);
            }

            // MenuManager moves on to the next phase only after this call; the same rule holds in
            // every lifecycle override.
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// Start menu wait.
        /// </summary>
        public override void MenuStartWait()
        {
        }

        /// <summary>
        /// Start menu.
        /// </summary>
        public override void MenuStart()
        {
            // ボタンガイドを表示.
            Singleton<MenuManager>.Instance.OpenButtonGuide();

            // HUDを非表示にする.
            Singleton<MenuManager>.Instance.ChangeHUDVisible(false);

            // アクセスするプレイヤーを選択.
            this._selectCharacter = GameManager.GetActivePc();

            // ゴールドの更新.
            this.UpdateGold();

            // プレイヤーステータスの更新.
            this.UpdatePlayerStatus();

            // アイテム比較を見えなくしておく.
            this.UpdateItemCompare(null, null);

            // The list input is enabled before the lists are built. MenuUpdate checks this flag
            // together with _activeListModule.
            this._isListUpdate = true;
            // The flag is cleared on every opening, so a resource load is waited for only when an
            // equip change in this session asks for one.
            this.m_isLoadingWeaponResource = false;

            // 装備リスト作成.
            this.MakeListEquip();
            // The equipment list has to exist before OperationSwitch resumes it and points
            // MenuUpdate at it.
            this.OperationSwitch(OperationType.EQUIP);

            if (this._loadingIcon)
            {
                // The icon stays hidden until WaitLoadingWeaponResource shows it during MenuEnd.
                this._loadingIcon.gameObject.SetActive(false);
            }

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// In menu.
        /// </summary>
        public override void MenuIn()
        {
            // メニューイン・アウトアニメーション.
            this._animator.SetTrigger("MenuIn");

            // The next phase starts only once the menu-in animation has finished on the animator.
            this.StartCoroutine(this.WaitAnimation(this._animator, () =>
            {
                Singleton<MenuManager>.Instance.MenuSequenceNext(this);
            }));
        }

        /// <summary>
        /// Update menu.
        /// </summary>
        public override void MenuUpdate()
        {
            // Each frame, input goes only to the list that OperationSwitch last made active.
            if (this._activeListModule != null && this._isListUpdate)
            {
                this._activeListModule.ModuleUpdate();
            }
        }

        /// <summary>
        /// 終了処理.
        /// </summary>
        public override void MenuEnd()
        {
            // ソート順を保存しておく.
            Singleton<MenuManager>.Instance.SetListSortType(this.m_listSortkey, this._sortType);

            // When an equip change in a dungeon set the flag, the sequence waits for the player's
            // brain to be ready and for the effects to load; otherwise it moves on at once.
            if (this.m_isLoadingWeaponResource)
            {
                this.StartCoroutine(
                    this.WaitLoadingWeaponResource(
                        completed: () =>
                        {
                            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
                        }));
            }
            else
            {
                Singleton<MenuManager>.Instance.MenuSequenceNext(this);
            }
        }

        /// <summary>
        /// Out menu.
        /// </summary>
        public override void MenuOut()
        {
            // メニューアウトアニメーション.
            this._animator.SetTrigger("MenuOut");
            // As with MenuIn, the sequence moves on only after the menu-out animation finishes.
            this.StartCoroutine(this.WaitAnimation(this._animator, () =>
            {
                Singleton<MenuManager>.Instance.MenuSequenceNext(this);
            }));
        }

        /// <summary>
        /// メニューの終了処理.
        /// </summary>
        public override void MenuFinish()
        {
            // ボタンガイドを閉じる.
            Singleton<MenuManager>.Instance.CloseButtonGuide();

            // HUDを表示にする.
            Singleton<MenuManager>.Instance.ChangeHUDVisible(true);

            // The HUD hidden in MenuStart and in the overlay resume is shown again before the
            // sequence moves on.
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// 現在のメニューを破棄する.
        /// </summary>
        public override void MenuDestroy()
        {
            // No cleanup is done here beyond advancing the sequence.
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// オーバーレイメニューから復帰する際の処理.
        /// </summary>
        public override void ResumeMenuOverRay()
        {
            // ボタンガイドを表示.
            Singleton<MenuManager>.Instance.OpenButtonGuide();

            // After an overlay the guide is always set for equipment mode. The item menu opens
            // only from the equipment list, so that is the mode being resumed.
            this.UpdateButtonGuide(OperationType.EQUIP);

            // HUDを非表示にする.
            Singleton<MenuManager>.Instance.ChangeHUDVisible(false);

            // The equipment list is rebuilt so that names, disposable counts and scores reflect
            // the state the overlay left behind.
            this.MakeListEquip();
        }

        /// <summary>
        /// アイテム名を取得.
        /// </summary>
        /// <param name="item">対象アイテム.</param>
        /// <returns>アイテム名.</returns>
        private string GetItemName(ItemEntity item)
        {
            // A null item gives an empty string, so an empty slot shows as a blank row.
            string ret = "";
            if (item != null)
            {
                ret = item.PublicName;
            }

            return ret;
        }

        /// <summary>
        /// アイテム名を取得.
        /// </summary>
        /// <param name="itemId">対象アイテム.</param>
        /// <returns>アイテム名.</returns>
        private string GetItemName(string itemId)
        {
            // An ID that is empty or missing from the master table gives an empty string rather
            // than an exception.
            string ret = "";

            // ないやつふるにはnullがあるのでハズス.
            if (!string.IsNullOrEmpty(itemId) && !string.IsNullOrEmpty(itemId))
            {
                // テーブルに存在するIDならば.
                if (MasterManager.Items.Dict.ContainsKey(itemId))
                {
                    ret = MasterManager.Items.Find(itemId).PublicName;
                }
            }

            return ret;
        }

        /// <summary>
        /// インデックスを名前に変更する.
        /// </summary>
        /// <param name="index">装備リストのインデックス.</param>
        /// <returns>アイテムの名前.</returns>
        private string GetListEquipName(int index)
        {
            string ret;
            // These index-to-slot cases must stay in step with ConvertIntToEquipSlot,
            // ConvertIntToDisposableItemSlot and ConvertIntToItemType.
            switch (index)
            {
                case 0:
                    ret = this.GetItemName(this._selectCharacter.GetEquipment(CharacterEntity.EquipSlot.WEAPON_LEFT));
                    break;
                case 1:
                    ret = this.GetItemName(this._selectCharacter.GetEquipment(CharacterEntity.EquipSlot.WEAPON_CENTER));
                    break;
                case 2:
                    ret = this.GetItemName(this._selectCharacter.GetEquipment(CharacterEntity.EquipSlot.WEAPON_RIGHT));
                    break;
                case 3:
                    ret = this.GetItemName(this._selectCharacter.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR));
                    break;
                case 4:
                    ret = this.GetItemName(this._selectCharacter.GetEquipment(CharacterEntity.EquipSlot.COLLAR));
                    break;
                case 5:
                case 6:
                    ret = this.GetEquipDisposableItemName(index);
                    break;
                default:
                    // An out-of-range index gives a visible "Error:" label here instead of the
                    // exception the ConvertIntTo* methods throw.
                    ret = "Error:";
                    break;
            }

            return ret;
        }

        /// <summary>
        /// 捨て投げアイテムの名前を取得.
        /// </summary>
        /// <param name="index">インデックス.</param>
        /// <returns>アイテム名.</returns>
        private string GetEquipDisposableItemName(int index)
        {
            // Disposable slots store an item ID rather than an entity, so the count shown comes
            // from the stacked inventory total for that ID.
            var itemEntityId = this._selectCharacter.GetEquipDisposableItemId(this.ConvertIntToDisposableItemSlot(index));
            if (!string.IsNullOrEmpty(itemEntityId))
            {
                return UiUtils.GetStackItemListName(this.GetItemName(itemEntityId), Singleton<InventoryManager>.Instance.GetStackInventoryCount(itemEntityId));
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 武器表示の攻撃力を取得.
        /// </summary>
        /// <param name="entity">装備予定のアイテム.</param>
        /// <returns>攻撃力.</returns>
        private string GetWeaponAttack(ItemEntity entity)
        {
            // A null entity shows "0", which is the value for an empty weapon slot.
            string ret = "0";
            if (entity != null)
            {
                if (entity.FireType == FireType.RADIAL_SHOOTING)
                {
                    // Radial shooting shows the damage per hit times the shots per fire; for
                    // example, DamageMax 12 and FireOnece 3 give "12 x 3".
                    ret = entity.DamageMax + " x " + entity.FireOnece;
                }
                else
                {
                    ret = entity.DamageMax.ToString();
                }
            }

            return ret;
        }

        /// <summary>
        /// リストint装備スロット名に変換.
        /// </summary>
        /// <param name="num">装備スロットのインデックス.</param>
        /// <returns>装備スロットのタイプ.</returns>
        private CharacterEntity.EquipSlot ConvertIntToEquipSlot(int num)
        {
            CharacterEntity.EquipSlot ret;
            // Indices 5 and 6 throw here. Callers have to check that the row is not disposable
            // first, as GetViewEquipedItem does by switching on ConvertIntToItemType.
            switch (num)
            {
                case 0:
                    ret = CharacterEntity.EquipSlot.WEAPON_LEFT;
                    break;
                case 1:
                    ret = CharacterEntity.EquipSlot.WEAPON_CENTER;
                    break;
                case 2:
                    ret = CharacterEntity.EquipSlot.WEAPON_RIGHT;
                    break;
                case 3:
                    ret = CharacterEntity.EquipSlot.PROTECTOR;
                    break;
                case 4:
                    ret = CharacterEntity.EquipSlot.COLLAR;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return ret;
        }

        /// <summary>
        /// 捨て投げアイテムの装備スロットに変換.
        /// </summary>
        /// <param name="num">装備スロットのタイプ.</param>
        /// <returns>装備スロットのインデックス.</returns>
        private CharacterEntity.DisposableItemSlot ConvertIntToDisposableItemSlot(int num)
        {
            CharacterEntity.DisposableItemSlot ret;
            // Only 5 and 6 are valid here. ItemEquip relies on the type check in
            // DecideCallbackCandidate to make sure a disposable candidate only reaches this with
            // those rows.
            switch (num)
            {
                case 5:
                    ret = CharacterEntity.DisposableItemSlot.UP;
                    break;
                case 6:
                    ret = CharacterEntity.DisposableItemSlot.DOWN;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return ret;
        }

        /// <summary>
        /// 装備スロットを、装備できるアイテムのタイプに変換.
        /// </summary>
        /// <param name="num">装備スロットのインデックス.</param>
        /// <returns>アイテムのタイプ.</returns>
        private ItemType ConvertIntToItemType(int num)
        {
            ItemType ret;
            // The three weapon rows share WEAPON, so one weapon list serves all three slots and
            // the decide check accepts any weapon for any of them.
            switch (num)
            {
                case 0:
                    ret = ItemType.WEAPON;
                    break;
                case 1:
                    ret = ItemType.WEAPON;
                    break;
                case 2:
                    ret = ItemType.WEAPON;
                    break;
                case 3:
                    ret = ItemType.PROTECTOR;
                    break;
                case 4:
                    ret = ItemType.COLLAR;
                    break;
                case 5:
                case 6:
                    ret = ItemType.DISPOSABLE;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            return ret;
        }

        /// <summary>
        /// スロットにアイテムを装備させる.
        /// </summary>
        private void ItemEquip()
        {
            // ItemEquip expects _selectEquipIndex and _selectCandidateIndex to be set and
            // _inventoryItems to be non-empty, which holds only when DecideCallbackCandidate calls
            // it.
            if (this._inventoryItems[this._selectCandidateIndex].type == ItemType.DISPOSABLE)
            {
                // 交換する時は装備しているスロットから消しとく.
                var unequipItemSlot0 = this._selectCharacter.GetEquipDisposableItemId(this.ConvertIntToDisposableItemSlot(5));
                // If the chosen item already sits in either disposable slot, it is taken out
                // first, so one ID never fills both slots. For example, an item in UP (row 5)
                // chosen for row 6 is removed from UP and then equipped to DOWN.
                var unequipItemSlot1 = this._selectCharacter.GetEquipDisposableItemId(this.ConvertIntToDisposableItemSlot(6));
                if (unequipItemSlot0 == this._inventoryItems[this._selectCandidateIndex].id)
                {
                    this._selectCharacter.UnEquipDisposableItem(this.ConvertIntToDisposableItemSlot(5));
                }
                else if (unequipItemSlot1 == this._inventoryItems[this._selectCandidateIndex].id)
                {
                    this._selectCharacter.UnEquipDisposableItem(this.ConvertIntToDisposableItemSlot(6));
                }

                // The row index is converted to its disposable slot, and the slot stores the item
                // ID rather than an entity.
                this._selectCharacter.EquipDisposableItem(this.ConvertIntToDisposableItemSlot(this._selectEquipIndex), this._inventoryItems[this._selectCandidateIndex].id);
                // The HUD's disposable display is refreshed so it matches the new slot contents.
                Singleton<MenuManager>.Instance.UpdateDisposbaleItemuHud();
            }
            else
            {
                // 他キャラに装備しているならパージ.
                if (this._inventoryItems[this._selectCandidateIndex].owned)
                {
                    // An item that is already owned is first removed from its owner, which may be
                    // this same character in another slot. The owner may then get the empty weapon
                    // if UiUtils.EquipEmptyWeapon decides it is needed.
                    var owner = ((CharacterEntity.IItemOwnership)Singleton<InventoryManager>.Instance.GetInventoryItem(
                        this._inventoryItems[this._selectCandidateIndex], false))
                        .GetOwner();
                    owner.Unequip(UiUtils.GetEquipSlot(owner, Singleton<InventoryManager>.Instance.GetInventoryItem(this._inventoryItems[this._selectCandidateIndex], false)));
                    UiUtils.EquipEmptyWeapon(owner);
                }

                // The entity is equipped in the slot of the chosen row. Indices 0-4 are the only
                // ones that reach here, because the type check keeps disposables in the branch
                // above.
                this._selectCharacter.Equip(this.ConvertIntToEquipSlot(this._selectEquipIndex), Singleton<InventoryManager>.Instance.GetInventoryItem(this._inventoryItems[this._selectCandidateIndex], false));

                // 武器装備ならば空の武器装備が解除されていなければ解除する.
                if (this._inventoryItems[this._selectCandidateIndex].type == ItemType.WEAPON)
                {
                    // Equipping a real weapon removes the empty-weapon placeholder from the center
                    // slot, if it is there.
                    this.UnequipEmptyWeapon();
                }
            }
            
            // SEを鳴らす.
            if (this._inventoryItems[this._selectCandidateIndex].type == ItemType.COLLAR)
            {
                // Collars use their own equip sound; every other type shares the general one.
                Singleton<SoundManager>.Instance.PlaySe("PLAY_EQUIPMENT_CLOTH");
            }
            else
            {
                Singleton<SoundManager>.Instance.PlaySe("PLAY_EQUIPMENT");
            }

            // 防具、武器装備ならばラッシュを初期化しておく.
            if (this._inventoryItems[this._selectCandidateIndex].type == ItemType.WEAPON || this._inventoryItems[this._selectCandidateIndex].type == ItemType.COLLAR)
            {
                // Rush is reset only for weapons and collars. RushReset itself does nothing
                // outside a dungeon.
                this.RushReset();
            }

            // 左側のリストの名前を変える.
            this.UpdateNameListEquip(this._selectEquipIndex);

            // 右側のリストの左側に+がつくから更新する.
            this.MakeListCandidate(this.ConvertIntToItemType(this._selectEquipIndex), false);

            // The new equipment can lower max HP, so current HP is clamped before the status text
            // is refreshed.
            this.HpMaxOverClamp();

            // ステータス更新.
            this.UpdatePlayerStatus();

            // アイテム比較を新しい装備リストに更新しておく.
            this.UpdateItemCompare(this.GetViewEquipedItem(this._selectEquipIndex), null);

            // 装備リストに移行するから、モードを切り替える.
            this.OperationSwitch(OperationType.EQUIP);
            // The close callback goes back to closing the menu, undoing the redirect that
            // candidate mode set up.
            Singleton<MenuManager>.Instance.SetCloseButtonCallBack(this.MenuClose);

            // The resource load is requested last. It only sets a flag, which is acted on in
            // MenuEnd, and only in a dungeon.
            this.ResourceLoadingRequired();
        }

        /// <summary>
        /// アイテム解除.
        /// </summary>
        /// <param name="id">Menu id.</param>
        private void ItemUnequip(int id)
        {
            // Empty slots and the empty-weapon placeholder cannot be unequipped, so the sound, the
            // list refresh and the HP clamp are all skipped for them.
            var viewItem = this.GetViewEquipedItem(id);
            if (viewItem == null || viewItem.ItemId == m_sudeItemId)
            {
                return;
            }

            // アイテムの種類ですり替え.
            if (viewItem.ItemType == ItemType.DISPOSABLE)
            {
                // This uses _selectEquipIndex; Function1CallbackEquip set it to id just before
                // this call, so it names the same row.
                this._selectCharacter.UnEquipDisposableItem(this.ConvertIntToDisposableItemSlot(this._selectEquipIndex));
                Singleton<MenuManager>.Instance.UpdateDisposbaleItemuHud();
            }
            else
            {
                this._selectCharacter.Unequip(this.ConvertIntToEquipSlot(id));
                // After a non-disposable slot is cleared, EquipEmptyWeapon may add the
                // placeholder. If it does, that also resets rush, rebuilds the list and flags a
                // resource load.
                this.EquipEmptyWeapon();
            }

            // SEを鳴らす.
            if (viewItem.ItemType == ItemType.COLLAR)
            {
                Singleton<SoundManager>.Instance.PlaySe("PLAY_EQUIPMENT_CLOTH_REMOVE");
            }
            else
            {
                Singleton<SoundManager>.Instance.PlaySe("PLAY_EQUIPMENT_REMOVE");
            }

            // 装備の外れる防具ならばラッシュを初期化しておく.
            if (viewItem.ItemType == ItemType.COLLAR)
            {
                // Only taking off a collar resets rush here. Removing a weapon resets it only
                // through EquipEmptyWeapon when a placeholder is added.
                this.RushReset();
            }

            // 左側のリストの名前を変える.
            this.UpdateNameListEquip(this._selectEquipIndex);

            // 右側のリストの左側に+がつくから更新する.
            this.MakeListCandidate(this.ConvertIntToItemType(id), false);

            // Removing equipment can lower max HP, so HP is clamped here as well.
            this.HpMaxOverClamp();

            // ステータス更新.
            this.UpdatePlayerStatus();

            // アイテム比較を元に戻しておく.
            this.UpdateItemCompare(null, null);
        }

        /// <summary>
        /// ダイアログのキャンセルコールバック.
        /// </summary>
        private void CancelDialog()
        {
        }

        /// <summary>
        /// プレイヤーステータスの更新.
        /// </summary>
        private void UpdatePlayerStatus()
        {
            // The null-conditional calls let any status field be left unassigned in the inspector
            // without an exception.
            this._statusName?.SetText(UiUtils.GetCharacterName(this._selectCharacter.CharacterId), true);
            this._statusLv?.SetText(this._selectCharacter.Level.ToString());
            this._statusHp?.SetText(this._selectCharacter.GetMaxHp().ToString());
            this._statusAttackC?.SetText(this.GetWeaponAttack(this._selectCharacter.GetEquipment(CharacterEntity.EquipSlot.WEAPON_CENTER)));
            this._statusAttackL?.SetText(this.GetWeaponAttack(this._selectCharacter.GetEquipment(CharacterEntity.EquipSlot.WEAPON_LEFT)));
            this._statusAttackR?.SetText(this.GetWeaponAttack(this._selectCharacter.GetEquipment(CharacterEntity.EquipSlot.WEAPON_RIGHT)));
            this._statusDescription?.SetText(UiUtils.GetDogDescription(this._selectCharacter));

            if (this._charcterSprites != null)
            {
                // The sprite is looked up by CharacterId and assigned only when an image target
                // exists.
                var charcterSprite = this._charcterSprites.GetCharacterSprite(this._selectCharacter.CharacterId);
                if (this._imageCharcter != null)
                {
                    this._imageCharcter.sprite = charcterSprite;
                }
            }
        }

        /// <summary>
        /// お金の更新.
        /// </summary>
        private void UpdateGold()
        {
            // Unlike the other UI fields, _gold is not null-checked, so it has to be assigned.
            this._gold.UpdateGold();
            this._gold.UpdateDogTag();
        }

        /// <summary>
        /// アイテム比較の表示を更新.
        /// </summary>
        /// <param name="left">左側で表示するアイテム.</param>
        /// <param name="right">右側で表示するアイテム.</param>
        private void UpdateItemCompare(ItemEntity left, ItemEntity right)
        {
            // When no compare panel is assigned, every compare update is skipped.
            if (this._itemCompare == null)
            {
                return;
            }

            this._itemCompare.SetItems(left, right, false);
        }

        /// <summary>
        /// 閲覧しているアイテムインベントリのアイテムを取得.
        /// </summary>
        /// <param name="index">List内にあるインプットのId.</param>
        /// <returns>アイテムのエンティティ.</returns>
        private ItemEntity GetViewInventoryItem(int index)
        {
            ItemEntity ret;
            // The branch is chosen from the master item type. Entity-based types are fetched by
            // entityID, while disposables are built as a new ItemEntity from the item ID because
            // they are held as stacks. Any other type gives null.
            switch (MasterManager.Items.Find(this._inventoryItems[index].id).ItemType)
            {
                case ItemType.WEAPON:
                case ItemType.COLLAR:
                case ItemType.PROTECTOR:
                case ItemType.OTHER:
                    ret = Singleton<InventoryManager>.Instance.GetInventoryItem(this._inventoryItems[index].entityID);
                    break;
                case ItemType.DISPOSABLE:
                    ret = new ItemEntity(this._inventoryItems[index].id);
                    break;
                default:
                    ret = null;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// 最初の装備リスト.
        /// </summary>
        /// <param name="listId">List内にあるインプットのId.</param>
        /// <returns>アイテムのエンティティ.</returns>
        private ItemEntity GetViewEquipedItem(int listId)
        {
            ItemEntity ret;
            // Rows 0-4 go to the equipment-slot lookup and rows 5-6 to the disposable-slot lookup.
            // An index outside 0-6 throws in ConvertIntToItemType.
            switch (this.ConvertIntToItemType(listId))
            {
                case ItemType.WEAPON:
                case ItemType.COLLAR:
                case ItemType.PROTECTOR:
                case ItemType.OTHER:
                    ret = this.GetViewItemEntity(this.ConvertIntToEquipSlot(listId));
                    break;
                case ItemType.DISPOSABLE:
                    ret = this.GetViewItemEntity(this.ConvertIntToDisposableItemSlot(listId));
                    break;
                default:
                    ret = null;
                    break;
            }

            return ret;
        }

        /// <summary>
        /// 表示しているアイテムエンティティ.
        /// </summary>
        /// <param name="equipSlot">装備スロット.</param>
        /// <returns>アイテムのエンティティ.</returns>
        private ItemEntity GetViewItemEntity(CharacterEntity.EquipSlot equipSlot)
        {
            return this._selectCharacter.GetEquipment(equipSlot);
        }

        /// <summary>
        /// 表示しているアイテムエンティティ.
        /// </summary>
        /// <param name="slot">アイテムID.</param>
        /// <returns>アイテムのエンティティ.</returns>
        private ItemEntity GetViewItemEntity(CharacterEntity.DisposableItemSlot slot)
        {
            ItemEntity ret = null;

            // This gives null when the slot is empty or the ID is not in the master table;
            // otherwise it builds a new entity from the ID.
            var equipItemId = this._selectCharacter.GetEquipDisposableItemId(slot);
            if (!string.IsNullOrEmpty(equipItemId) && !string.IsNullOrEmpty(equipItemId))
            {
                if (MasterManager.Items.Dict.ContainsKey(equipItemId))
                {
                    ret = new ItemEntity(equipItemId);
                }
            }

            return ret;
        }

        /// <summary>
        /// 空の武器を装備させる.
        /// </summary>
        private void EquipEmptyWeapon()
        {
            // The follow-up steps run only when UiUtils reports that it equipped a placeholder, so
            // a plain unequip does not reset rush or trigger a resource load.
            if (UiUtils.EquipEmptyWeapon(this._selectCharacter))
            {
                // ラッシュをリセットする.
                this.RushReset();

                // 武器装備用リストを再表示する.
                this.MakeListEquip();

                this.ResourceLoadingRequired();
            }
        }

        /// <summary>
        /// 空の武器装備を解除する.
        /// </summary>
        private void UnequipEmptyWeapon()
        {
            // 装備武器の中身が空なら装備解除が必要.
            var equipWeapon = this._selectCharacter.GetEquipment(CharacterEntity.EquipSlot.WEAPON_CENTER);
            // Only the center slot is checked for the placeholder ID; the left and right slots are
            // not checked here.
            if (equipWeapon != null && equipWeapon.ItemId == m_sudeItemId)
            {
                // 中央の装備武器のみ外す.
                this._selectCharacter.Unequip(CharacterEntity.EquipSlot.WEAPON_CENTER);
                this.MakeListEquip();
            }
        }

        /// <summary>
        /// リソースロードを必要とするものか確認.
        /// </summary>
        private void ResourceLoadingRequired()
        {
            // The flag is set only in a dungeon and is cleared again in MenuStart, so outside
            // dungeons MenuEnd never waits.
            if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
            {
                this.m_isLoadingWeaponResource = true;
            }
        }

        /// <summary>
        /// 必要なリソースのロードを待機.
        /// </summary>
        /// <param name="completed">完了時コールバック.</param>
        /// <returns>WaitCoroutine.</returns>
        private IEnumerator WaitLoadingWeaponResource(UnityAction completed)
        {
            // The loading icon is shown while the wait below runs.
            if (this._loadingIcon)
            {
                this._loadingIcon.gameObject.SetActive(true);
                this._loadingIcon.Show();
            }

            // The wait is on the DogBrain of player object 0 until IsReady returns true, before
            // any effects are requested.
            DogBrain dogBrain = GameManager.GetPlayerGameObject(0).GetComponent<DogBrain>();
            yield return new WaitUntil(() =>
            {
                return dogBrain.IsReady();
            });

            // The scene is checked again, and effect IDs are loaded only in a dungeon.
            if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
            {
                // リソースの今回必要なリソースの読み込み.
                var requestFxIds = new List<string>();

                // 現在のキャラの装備を見て必要なリソースをロード
                var currentPcEntity = GameManager.GetActivePc();
                // The seven slot values 0-6 are cast to EquipSlot and read from
                // GameManager.GetActivePc(), the active character, which may differ from
                // _selectCharacter. Each non-null item adds its effect IDs.
                for (int i = 0; i < 7; i++)
                {
                    var item = currentPcEntity.GetEquipment((CharacterEntity.EquipSlot)i);
                    if (item != null)
                    {
                        var fxIds = BulletSource.CollectFxId(item);
                        requestFxIds.AddRange(fxIds);
                    }
                }

                // All the collected IDs are loaded in one FxUtils.Load call before the completion
                // callback runs.
                yield return FxUtils.Load(requestFxIds);
            }

            // The completion callback runs after the wait and any load, and in MenuEnd it moves
            // the menu sequence on.
            completed();
        }

        /// <summary>
        /// キャラクターの変更.
        /// </summary>
        private void OnChangeCharacter()
        {
            // With fewer than two characters nothing changes.
            var allPc = GameManager.GetAllCharacterEntities();
            if (allPc.Count <= 1)
            {
                return;
            }

            // 現在のキャラのIndex.
            int currentPcIndex = -1;
            // The current character is found by reference. If it is not found, the index stays -1
            // and the search starts from index 0.
            for (int i = 0; i < allPc.Count; i++)
            {
                if (this._selectCharacter == allPc[i])
                {
                    currentPcIndex = i;
                    break;
                }
            }

            // もう一人のIndex.
            int addIndex = 0;
            while (true)
            {
                // Mathf.Repeat wraps the index. For example, with 3 characters, current index 2
                // and addIndex 0, 2 + 1 + 0 = 3 wraps to 0.
                var index = (int)Mathf.Repeat(currentPcIndex + 1 + addIndex, allPc.Count);
                this._selectCharacter = allPc[index];
                // With DLC enabled, characters whose required DLC flag is off are skipped. Because
                // addIndex rises before the check, at most Count + 1 candidates are tried; with 3
                // characters starting at index 0 the order is 1, 2, 0, 1, and the last one is kept
                // even if it is locked.
                if (DLCManager.IsEnabled() == true)
                {
                    addIndex++;

                    // 入ったら置き換える.
                    var master = MasterManager.Characters.Dict[this._selectCharacter.CharacterId];

                    // PC切り替えで怪しい動作した時のために、無限ループ抑制.
                    if (!string.IsNullOrEmpty(master.NeedDLCFlagId) && DLCManager.IsFlagEnable(master.NeedDLCFlagId) == false && addIndex <= allPc.Count)
                    {
                        continue;
                    }
                }

                // Without DLC the next character in order is always taken.
                break;
            }

            // 選択キャラが変わるならば、UIの表記を変えてアイテムリストを更新.
            this.UpdatePlayerStatus();
            // The compare panel is cleared and the rows are rebuilt for the newly selected
            // character.
            this.UpdateItemCompare(null, null);
            this.MakeListEquip();
        }

        /// <summary>
        /// キャラクターを変更できるか.
        /// </summary>
        /// <returns>変更できるならばtrue.</returns>
        private bool CanChangeCharacter()
        {
            // The count is checked again on each read of IsSwitchedableCharacter, so the switch
            // option follows the current party size.
            return GameManager.GetAllCharacterEntities().Count >= 2;
        }

        /// <summary>
        /// 表示対象のキャラクターがHP上限以上ならば下げる.
        /// </summary>
        private void HpMaxOverClamp()
        {
            // A null character is skipped, which matters when this runs before MenuStart has set
            // _selectCharacter.
            if (this._selectCharacter == null)
            {
                return;
            }

            int hpMax = this._selectCharacter.GetMaxHp();
            // HP is only ever lowered here; for example, Hp 120 with a new max of 100 becomes 100,
            // and HP below the max is left alone.
            if (hpMax < this._selectCharacter.Hp)
            {
                this._selectCharacter.Hp = hpMax;
            }

            // ステータス更新.
            Singleton<MenuManager>.Instance.UpdateDisposbaleItemuHud();
        }

        /// <summary>
        /// ラッシュをリセット.
        /// </summary>
        private void RushReset()
        {
            // Rush applies only in a dungeon, so elsewhere this does nothing.
            if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
            {
                // 防具、武器装備ならばラッシュを初期化しておく.
                DogBrain dogBrain = GameManager.GetPlayerGameObject(0).GetComponent<DogBrain>();
                // The DogBrain component may be missing, and the reset is skipped if it is.
                if (dogBrain)
                {
                    dogBrain.ResetRushPower();
                }
            }
        }
    }
}
