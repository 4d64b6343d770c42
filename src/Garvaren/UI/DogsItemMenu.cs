/*
 * Runs the in-game item menu. It builds a paged list of the inventory. Choosing an entry builds a
 * second list of commands (use, put, discard), chosen by scene and by the seal flag. Each command
 * is confirmed through a MenuManager dialog, and the list is then rebuilt. The two list modules
 * take turns through ToggleActiveList, and only the active one gets ModuleUpdate. The shared state
 * is the sorted `_inventoryItems` snapshot, indexed by item-row id, with `_selectIndex`, and
 * `_operationCommand`, indexed by command-row id. The sort order is restored in MenuInitualize and
 * stored again in MenuEnd under one key.
 */
using Dogs.Core;
using Dogs.Item;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DogsMasterManager = Dogs.Core.MasterManager;
using CharacterEntity = Dogs.Character.CharacterEntity;
using ItemType = Dogs.Master.ItemType;
using Garvaren.Core;

namespace Garvaren.UI
{
    /// <summary>
    /// アイテムメニュー
    /// </summary>
    public class DogsItemMenu : MenuSequenceBase
    {
        /// <summary>　■リスト表示数　</summary>
        private static readonly int ItemListOnePageCount = 10;

        /// <summary>
        /// 操作
        /// </summary>
        public enum OperationType
        {

            //操作
            USE,    //つかう
            /// <summary>
            /// PUT is only added to the command list in the dungeon scene. DELETE is added in every
            /// scene unless the seal blocks all commands for the item.
            /// </summary>
            PUT,    //おく
            DELETE, //すてる

        }

        /// <summary>
        /// リスト
        /// </summary>
        public enum ListType
        {

            //リスト
            ITEM,      //アイテム
            /// <summary>
            /// ToggleActiveList switches on these values. It picks which MenuListModule runs,
            /// whether the command panel is visible, and which button guide entries are shown.
            /// </summary>
            OPERATION, //操作

        }

        /// <summary>　■リストモジュール：アイテム　</summary>
        [Header("リストモジュール：アイテム")]
        [SerializeField]
        private MenuListModule _menuListModuleItem;

        /// <summary>　■リストモジュール：操作　</summary>
        [Header("リストモジュール：操作")]
        [SerializeField]
        private MenuListModule _menuListModuleOperation;

        /// <summary>　■アクティブ状態のリスト　</summary>
        private MenuListModule _activeListModule;

        /// <summary>　■アイテム情報表示位置　</summary>
        [Header("アイテム情報表示位置")]
        [SerializeField]
        private GameObject _itemDescriptionPos;

        /// <summary>　■リストモジュール：操作のキャンバスグループ　</summary>
        [Header("リストモジュール：操作のキャンバスグループ")]
        [SerializeField]
        private CanvasGroup _canvasGroupOperation;

        /// <summary>　■メニューイン・アウトアニメーション　</summary>
        [Header("メニューイン・アウトアニメーション")]
        [SerializeField]
        private Animator _animator;

        /// <summary>　■所持金　</summary>
        [Header("所持金")]
        [SerializeField]
        private GoldPlateController _gold;

        /// <summary>　■アイテム詳細モジュール　</summary>
        [Header("アイテム詳細モジュール")]
        [SerializeField]
        private DogsItemDescription _itemDescription;

        /// <summary>　■プレイヤーステータスモジュール　</summary>
        [Header("プレイヤーステータスモジュール")]
        [SerializeField]
        private PlayerStatusModule _playerStatusModule;

        /// <summary>　■バフアイコンモジュール　</summary>
        [Header("バフアイコンモジュール")]
        [SerializeField]
        private BuffIconController _buffIconController;

        /// <summary>　■ソート順表示枠　</summary>
        [Header("ソート順表示枠")]
        [SerializeField]
        private MenuText _sortTitleText = null;

        /// <summary>　■アイテム所持数表示枠　</summary>
        [Header("アイテム所持数表示枠")]
        [SerializeField]
        private MenuText _haveItemsText = null;

        /// <summary>　■OperationTypeのリスト　</summary>
        private List<OperationType> _operationCommand = new List<OperationType>(); 
        /// <summary>　■装備中アイテムの封印状態　</summary>
        private bool _isSealedEquipmentItems = false;

        /// <summary>　■ソートの記憶に使用するキー　</summary>
        private readonly string m_listSortkey = nameof(DogsItemMenu);

        /// <summary>
        /// アイテム装備中の封印を行う
        /// </summary>
        /// <param name="active">封印状態</param>
        public void SealedEquipmentItems(bool active)
        {

            // MakeListOperation reads this flag. While it is true, weapons, protectors and collars
            // get no commands and show the seal message row instead. Accessories and event items
            // are not matched by IsEquipmentItems, so the seal leaves them alone.
            _isSealedEquipmentItems = active;

        }

        /// <summary> 　■所持アイテムリスト　</summary>
        private IReadOnlyList<InventoryManager.InventoryInfo> _inventoryItems = null;

        /// <summary>　■選択位置保存　</summary>
        private int _selectIndex = 0;

        /// <summary>　■選択されたキャラクター　</summary>
        private CharacterEntity _selectCharacter = null;
        /// <summary>　■凍結状態　</summary>
        private bool _isFrozen = false;

        /// <summary>　■現在のソート方法　</summary>
        private UiUtils.SortType _sortType = UiUtils.SortType.OBTAINING;

        /// <summary>　■現在のプレイヤーIDを保持するフィールド　</summary>
        private string _previousCharacterId;

        /// <summary>
        /// アイテムリスト作成
        /// </summary>
        /// <param name="complete">作成後に行う処理</param>
        private void MakeListItem(UnityAction complete)
        {

            // Every later callback indexes this snapshot by list row id. It therefore has to be
            // taken again, through this method, after any inventory change, so that rows and
            // entries stay aligned.
            _inventoryItems = Singleton<InventoryManager>.Instance.GetAllInventoryInfo();

            // The rows are built in the sorted order, so a row id is an index into the sorted
            // list, not into the inventory's own order.
            _inventoryItems = UiUtils.GetSortList(_sortType, _inventoryItems);

            _sortTitleText?.SetText(UiUtils.GetSortTitle(_sortType));

            List<MenuListModuleParameterBase> itemElement = new List<MenuListModuleParameterBase>();

            // An empty inventory still produces one placeholder row, so the list module has
            // something to show. The row has no decide or focus callback, so nothing indexes the
            // empty `_inventoryItems`; only cancel, which closes the menu, works on it.
            if (_inventoryItems.Count <= 0)
            {

                //アイテムリストに何も無い場合

                MenuListModuleParameterBase menuListModuleParam = new MenuListModuleParameterBase();

                menuListModuleParam.SetName(UiUtils.GetTextMessageMaster("COMMON_LIST_NULL"));

                menuListModuleParam.decideCallback = null;
                menuListModuleParam.cancelCallback = CancelCallBack;

                itemElement.Add(menuListModuleParam);

            }
            else
            {

                for (int i = 0; i < _inventoryItems.Count; i++)
                {

                    MenuListModuleParameterBase menuListModuleParamItem = new MenuListModuleParameterBase();
                    // The item id is always the first extension text. Non-stack rows may add the
                    // owner's character id or an empty string, and then the mod score. Stack rows
                    // carry only the id.
                    menuListModuleParamItem.extensionText.Add(_inventoryItems[i].id);
                    if (_inventoryItems[i].stack)
                    {
                        //アイテムの個数を表示

                        menuListModuleParamItem.SetName(UiUtils.GetStackItemListName(_inventoryItems[i].name, _inventoryItems[i].count));

                    }
                    else
                    {

                        menuListModuleParamItem.SetName(_inventoryItems[i].name);

                        // For owned items the owner's id is added only when both the entity and
                        // its owner are found. Unowned items get an empty entry in that slot.
                        if (_inventoryItems[i].owned)
                        {
                            ItemEntity item = null;
                            
                            item = Singleton<InventoryManager>.Instance.GetInventoryItem(_inventoryItems[i].entityID);
                            if(item != null)
                            {
                                CharacterEntity character = item.GetOwner();
                                if (character != null)
                                {
                                    menuListModuleParamItem.extensionText.Add(character.CharacterId);
                                }
                            }
                        }
                        else
                        {
                            menuListModuleParamItem.extensionText.Add(string.Empty);
                        }

                        // This uses the InventoryInfo overload with false, unlike the entityID
                        // lookup above. The total mod score is shown as text.
                        menuListModuleParamItem.extensionText.Add(Singleton<InventoryManager>.Instance.GetInventoryItem(_inventoryItems[i], false).GetModTotalScore().ToString());

                    }

                    //キャンセルコールバック
                    menuListModuleParamItem.cancelCallback = CancelCallBack;

                    //決定コールバック
                    menuListModuleParamItem.decideCallback = DecideCallback;

                    //フォーカスコールバック
                    menuListModuleParamItem.focusCallback = FocusCallback;

                    // Function4 cycles the sort order and rebuilds this list. The item-list button
                    // guide labels TYPE_R with the sort text.
                    menuListModuleParamItem.function4CallBack = Function4Callback;

                    itemElement.Add(menuListModuleParamItem);

                }

            }

            //ExtensionTextを利用させるためにデフォルトから変更
            _menuListModuleItem.SetMenuID(MenuManager.MenuID.ITEM);
            // ItemListOnePageCount (10) is the page size. All rows are handed over at once, so a
            // 25-item inventory becomes 25 rows shown ten per page.
            _menuListModuleItem.Initialize(itemElement, ItemListOnePageCount);

            //すべての作成が完了しているので、コールバックを呼ぶ
            complete?.Invoke();

        }

        /// <summary>
        /// 操作リスト作成
        /// </summary>
        /// <param name="info">アイテム</param>
        /// <param name="complete">作成後に行う処理</param>
        private void MakeListOperation(InventoryManager.InventoryInfo info, UnityAction complete)
        {
            // This is cleared on every call because DecideCallbackOperation maps the command row
            // id directly to `_operationCommand[id]`. Leftover entries from a previous item would
            // shift that mapping.
            _operationCommand.Clear();
            // Commands are built unless the item is equipment and the seal is on. For example, a
            // WEAPON with the seal active gets none and falls through to the seal message row. A
            // DISPOSABLE is never affected by the seal.
            if (!IsEquipmentItems(info) || !_isSealedEquipmentItems)
            {
                // In the dungeon there are up to three commands, in the order USE, PUT, DELETE.
                // USE is only added for disposables other than the one id compared below. In any
                // other scene only DELETE is added.
                if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
                {
                    //ダンジョン

                    //使う箇所に指定されたもの以外
                    if (info.type == ItemType.DISPOSABLE && info.id != "DOID_EXTEND_ITEM_013")
                    {
                        _operationCommand.Add(OperationType.USE);
                    }
                    _operationCommand.Add(OperationType.PUT);
                    _operationCommand.Add(OperationType.DELETE);
                }
                else
                {

                    //ベース

                    _operationCommand.Add(OperationType.DELETE);

                }
            }

            // Rows are built in `_operationCommand` order, so row i runs `_operationCommand[i]`
            // when decided.
            List<MenuListModuleParameterBase> operationElement = new List<MenuListModuleParameterBase>();

            for (int i = 0; i < _operationCommand.Count; i++)
            {

                MenuListModuleParameterBase menuListModuleParamItem = new MenuListModuleParameterBase();

                menuListModuleParamItem.SetName(GetListName(_operationCommand[i]));

                //キャンセルコールバック
                menuListModuleParamItem.cancelCallback = CancelCallBackOperation;

                //決定コールバック
                menuListModuleParamItem.decideCallback = DecideCallbackOperation;

                //フォーカスコールバック
                menuListModuleParamItem.focusCallback = null;

                //追加コールバック1
                menuListModuleParamItem.function1CallBack = null;

                //追加コールバック2
                menuListModuleParamItem.function2CallBack = null;

                //追加コールバック3
                menuListModuleParamItem.function3CallBack = null;

                operationElement.Add(menuListModuleParamItem);

            }

            // This is reached only when no command was added, which only the seal condition above
            // allows. The row has no decide callback, so cancel is the only way out.
            if (operationElement.Count <= 0)
            {
                //装備中アイテムの封印によりリストアイテムを作成できなかった場合
                MenuListModuleParameterBase menuListError = new MenuListModuleParameterBase();

                menuListError.SetName(UiUtils.GetTextMessageMaster("ITEM_MENU_OPERATION_SEAL"));
                menuListError.cancelCallback = CancelCallBackOperation;
                menuListError.decideCallback = null;
                menuListError.focusCallback = null;
                menuListError.function1CallBack = null;
                menuListError.function2CallBack = null;
                menuListError.function3CallBack = null;

                operationElement.Add(menuListError);
            }

            _menuListModuleOperation.SetMenuID(MenuManager.MenuID.ITEM);
            // The page size equals the row count, so every command fits on one page.
            _menuListModuleOperation.Initialize(operationElement, operationElement.Count, false);

            complete?.Invoke();
        }

        /// <summary>
        /// フォーカスコールバック
        /// </summary>
        /// <param name="id">リストID</param>
        private void FocusCallback(int id)
        {
            //■番号を入れ替える
            _selectIndex = id;

            // `_selectIndex` is stored before this early return, so the later decide and command
            // callbacks still know the focused row even when no description panel is assigned.
            if (_itemDescription == null)
            {
                return;
            }

            // GetViewItemEntity returns the real inventory entity for equipment and event types,
            // and a newly built entity for disposable and other types.
            _itemDescription.SetItemDescription(GetViewItemEntity(id));

        }

        /// <summary>
        /// 決定キー入力コールバック
        /// </summary>
        /// <param name="id">リストID</param>
        private void DecideCallback(int id)
        {

            //■番号を入れ替える
            _selectIndex = id;

            //■操作リストを作成して切り替える
            MakeListOperation(_inventoryItems[id], () =>
            {

                // The switch runs from the completion callback, which MakeListOperation invokes at
                // its end, after the command list is initialized.
                ToggleActiveList(ListType.OPERATION);

            });

        }

        /// <summary>
        /// キャンセルキー入力コールバック
        /// </summary>
        /// <param name="id">リストID</param>
        private void CancelCallBack(int id)
        {
            //■メニュー終了
            MenuClose();
        }

        /// <summary>
        /// function1キー入力コールバック
        /// </summary>
        /// <param name="id">リストID</param>
        private void Function1Callback(int id)
        {
        }

        /// <summary>
        /// function2キー入力コールバック
        /// </summary>
        /// <param name="id">リストID</param>
        private void Function2Callback(int id)
        {
        }

        /// <summary>
        /// function4キー入力コールバック(ソートの実行)
        /// </summary>
        /// <param name="id">リストID</param>
        private void Function4Callback(int id)
        {
            // ソートタイプを更新
            _sortType = UiUtils.ChangeNextSortType(_sortType);

            // リストを再リフレッシュ
            MakeListItem(() =>
            {
                // 再作成したリストにフォーカスを戻し、アクティブにする
                ToggleActiveList(ListType.ITEM);
            });
        }

        /// <summary>
        /// 決定キー入力コールバック
        /// </summary>
        /// <param name="id">操作ID</param>
        private void DecideCallbackOperation(int id)
        {
            // `_selectIndex` selects the item, because `id` here is a row of the command list and
            // only indexes `_operationCommand`.
            string itemName = _inventoryItems[_selectIndex].name;
            switch (_operationCommand[id])
            {

                // The checks run in order: frozen first, then whether healing is needed. A frozen
                // character therefore gets the frozen message even when the item could heal.
                case OperationType.USE:

                    //暗転時は回復アイテムの使用禁止
                    if (_isFrozen)
                    {

                        Singleton<MenuManager>.Instance.DialogOpenOK(UiUtils.GetTextMessageMaster("ITEM_MENU_DIALOG_USE_FROZEN"), CancelDialog, "CURSOR_DECIDE");

                    }
                    else if (!Singleton<InventoryManager>.Instance.CheckHealItem(_inventoryItems[_selectIndex].id))
                    {
                        //回復が必要でない状態でアイテムを使用した場合

                        Singleton<MenuManager>.Instance.DialogOpenOK(UiUtils.GetTextMessageMaster("ITEM_MENU_DIALOG_UNUSED_HEAL"), CancelDialog, "CURSOR_DECIDE");
                    }
                    else
                    {

                        // The yes path runs UseItem. The no path runs CancelDialog, which only
                        // returns to the item list.
                        Singleton<MenuManager>.Instance.DialogOpen(itemName + UiUtils.GetTextMessageMaster("ITEM_MENU_DIALOG_USE"), UseItem, CancelDialog, "USE_ITEM_HEAL", "CURSOR_CANCEL");

                    }

                    break;

                case OperationType.PUT:

                    // An owned item is not put down. An OK dialog is shown instead, and it returns
                    // to the item list.
                    if (_inventoryItems[_selectIndex].owned)
                    {

                        Singleton<MenuManager>.Instance.DialogOpenOK(itemName + UiUtils.GetTextMessageMaster("ITEM_MENU_DIALOG_DELETE_EQUIPPED"), CancelDialog, "CURSOR_DECIDE");

                    }
                    else
                    {

                        // PutItem runs only when this dialog is confirmed.
                        Singleton<MenuManager>.Instance.DialogOpen(itemName + UiUtils.GetTextMessageMaster("ITEM_MENU_DIALOG_PUT"), PutItem, CancelDialog, "CURSOR_DECIDE", "CURSOR_CANCEL");

                    }

                    break;

                case OperationType.DELETE:

                    // The checks run in order: owned, event item, stack, then a single entity. For
                    // example, a stack of 5 opens a value dialog with the range 0 to 5, starting
                    // at 0, and DeleteStackItem receives the chosen amount.
                    if (_inventoryItems[_selectIndex].owned)
                    {

                        //装備中のアイテムは削除不可
                        Singleton<MenuManager>.Instance.DialogOpenOK(itemName + UiUtils.GetTextMessageMaster("ITEM_MENU_DIALOG_DELETE_EQUIPPED"), CancelDialog, "CURSOR_DECIDE");

                    }
                    else if (_inventoryItems[_selectIndex].type == ItemType.EVENT)
                    {
                        //イベントアイテムは削除不可
                        Singleton<MenuManager>.Instance.DialogOpenOK(itemName + UiUtils.GetTextMessageMaster("ITEM_MENU_DIALOG_DELETE_EVENT"), CancelDialog, "CURSOR_DECIDE");

                    }
                    else if (_inventoryItems[_selectIndex].stack)
                    {
                        //消費アイテムの削除はバリュー入力問答

                        Singleton<MenuManager>.Instance.DialogOpenValue(itemName + UiUtils.GetTextMessageMaster("ITEM_MENU_DIALOG_DELETE_VALUE"), DeleteStackItem, DeleteStackItem, 0, _inventoryItems[_selectIndex].count, 0, "CURSOR_DECIDE", "CURSOR_CANCEL");

                    }
                    else
                    {

                        // An unowned, non-event, non-stack item is removed whole through
                        // DeleteItem after confirmation.
                        Singleton<MenuManager>.Instance.DialogOpen(itemName + UiUtils.GetTextMessageMaster("ITEM_MENU_DIALOG_DELETE"), DeleteItem, CancelDialog, "CURSOR_DECIDE", "CURSOR_CANCEL");

                    }
                    break;
            }

        }

        /// <summary>
        /// キャンセルキー入力コールバック
        /// </summary>
        /// <param name="id">リストID</param>
        private void CancelCallBackOperation(int id)
        {

            // Cancel in the command list returns to the item list rather than closing the menu.
            // The close button is pointed back at MenuClose.
            ToggleActiveList(ListType.ITEM);

            //メニュー閉じるボタンのコールバックを閉じるようにする。
            Singleton<MenuManager>.Instance.SetCloseButtonCallBack(MenuClose);

        }

        /// <summary>
        /// This parameterless overload is registered as the close-button callback while the command
        /// list is active.
        /// </summary>
        private void CancelCallBackOperation()
        {
            //■操作リストからアイテムリストへ
            ToggleActiveList(ListType.ITEM);
        }


        /// <summary>
        /// アイテムを使用する
        /// </summary>
        private void UseItem()
        {

            // Only DISPOSABLE items are actually consumed here. Any other type just returns to the
            // item list.
            ItemType itemType = _inventoryItems[_selectIndex].type;
            if (itemType == ItemType.DISPOSABLE)
            {

                //ダンジョンであれば回復アイテムを使用する
                var activeCharacterMovement = GameManager.GetPlayerGameObject(0).GetComponent<Dogs.Character.DogBrain>();
                // The DogBrain on the first player object performs the use. Its completion
                // callback rebuilds the list so the reduced count shows before the item list is
                // active again. Without that component the list is switched back without being
                // rebuilt.
                if(activeCharacterMovement)
                {
                    activeCharacterMovement.UseDisposableItem(Singleton<InventoryManager>.Instance.GetStackInventoryItem(_inventoryItems[_selectIndex].id), () => {
                        MakeListItem(() => {
                            //リストがすべて完了してから実行
                            ToggleActiveList(ListType.ITEM);
                        });
                    });

                }
                else
                {
                    //仕方ないので手動切り替え
                    ToggleActiveList(ListType.ITEM);
                }

            }
            else
            {
                ToggleActiveList(ListType.ITEM);
            }

            // This runs right after the use call is started, not inside its completion callback.
            UpdateHaveItemCount();

        }

        /// <summary>
        /// アイテムを捨てる
        /// </summary>
        private void DeleteItem()
        {

            // The entity is looked up from the selected snapshot entry and removed whole. The
            // count text is refreshed, and then the list is rebuilt so row ids match the new
            // inventory.
            Singleton<InventoryManager>.Instance.RemoveInventoryItem(Singleton<InventoryManager>.Instance.GetInventoryItem(_inventoryItems[_selectIndex], false));

            UpdateHaveItemCount();

            //リストがすべて完了してから実行
            MakeListItem(() =>
            {

                ToggleActiveList(ListType.ITEM);

            });

        }

        /// <summary>
        /// 消費アイテムを捨てる
        /// </summary>
        /// <param name="value">捨て値</param>
        private void DeleteStackItem(int value)
        {

            // DialogOpenValue gets this method for both of its outcomes, so the amount decides the
            // effect. Zero, the dialog's starting value, removes nothing and returns at once.
            if (value <= 0)
            {
                return;
            }

            // Removes `value` units of the stack, found by item id. Taking 3 from a stack of 5
            // should leave a row showing 2 after the rebuild below.
            Singleton<InventoryManager>.Instance.RemoveStackInventoryItem(_inventoryItems[_selectIndex].id, value);

            UpdateHaveItemCount();

            MakeListItem(() =>
            {

                ToggleActiveList(ListType.ITEM);

            });

        }

        /// <summary>
        /// アイテムを置く
        /// </summary>
        private void PutItem()
        {

            // GetPutItemEntity is evaluated as an argument. For equipment and event types this
            // takes the item out of the inventory before ItemGenerate places it at the first
            // player object's position.
            Dogs.Map.DungeonManager.ItemGenerate(GameManager.GetPlayerGameObject(0).transform.position, GetPutItemEntity(_selectIndex));

            UpdateHaveItemCount();

            //リストがすべて完了してから
            MakeListItem(() =>
            {

                ToggleActiveList(ListType.ITEM);

            });

        }

        /// <summary>
        /// ダイアログを閉じる
        /// </summary>
        private void CancelDialog()
        {
            // Every OK dialog and every declined yes/no dialog ends here, reactivating the item
            // list and its button guide.
            ToggleActiveList(ListType.ITEM);
        }


        /// <summary>
        /// Restores the sort order that MenuEnd saved under `m_listSortkey`. With nothing saved,
        /// the OBTAINING default stays.
        /// </summary>
        public override void MenuInitualize()
        {

            //前の情報からソート状態を更新する
            if (Singleton<MenuManager>.Instance.IsRegisteredListSortType(m_listSortkey))
            {
                _sortType = Singleton<MenuManager>.Instance.GetListSortType(m_listSortkey);
            }

            // Each sequence step reports completion through MenuSequenceNext. MenuStart and the
            // animation steps call it only from their callbacks, once their work is done.
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);

        }

        public override void MenuStartWait()
        {
        }

        /// <summary>
        /// The inventory count, the empty description, and the dungeon-only HUD modules are set up
        /// before the list is built. The list build then activates the item list and advances the
        /// sequence.
        /// </summary>
        public override void MenuStart()
        {
            Singleton<MenuManager>.Instance.OpenButtonGuide();

            //お金
            UpdateGold();

            UpdateHaveItemCount();

            if (_itemDescription != null)
            {
                _itemDescription.SetItemDescription((ItemEntity)null);
            }

            if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
            {

                // キー: PlayerStatusModule初期化
                if (_playerStatusModule != null)
                {
                    _playerStatusModule.Initialize();
                }

                // キー: BuffIconController初期化
                if (_buffIconController != null)
                {
                    _buffIconController.Initialize();
                }

                // `_selectCharacter` is set only in the dungeon branch. UpdatePlayerHud reads it,
                // so MenuUpdate calls it only in the dungeon.
                _selectCharacter = GameManager.GetActivePc();
                UpdatePlayerHud();
            }
            else
            {

                _playerStatusModule.gameObject.SetActive(false);

            }

            // Hides the game HUD while the menu is open. MenuFinish shows it again.
            Singleton<MenuManager>.Instance.ChangeHUDVisible(false);

            //凍結状態の場合は使用禁止
            _isFrozen = Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON && GameManager.GetActivePc().GetBadCondition().Find((CharacterEntity.ConditionType n) => n == CharacterEntity.ConditionType.FREEZE) != 0;

            // `_isFrozen`, set just above, is true only in the dungeon, when Find for FREEZE in
            // the active character's bad conditions returns a non-default value.
            // DecideCallbackOperation reads it to block USE.
            MakeListItem(() =>
            {

                // The sequence advances from inside the completion callback, so the next step
                // never runs before the item list exists and `_activeListModule` is set.
                ToggleActiveList(ListType.ITEM);

                //設定が完了したので呼び出す
                Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);

            });

        }

        public override void MenuIn()
        {

            // The trigger name has to match the Animator's parameter. The sequence is advanced
            // from the coroutine's callback, not right away.
            _animator.SetTrigger("MenuIn");
            StartCoroutine(WaitAnimation(_animator,() =>
            {
                Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
            }));

        }

        public override void MenuUpdate()
        {


            // `_activeListModule` is first set by ToggleActiveList at the end of MenuStart's list
            // build. Only the active list receives input updates.
            _activeListModule.ModuleUpdate();

            if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
            {
                //HUD更新
                UpdatePlayerHud();
            }

        }

        public override void MenuEnd()
        {

            // ■ソートの状態を記憶
            Singleton<MenuManager>.Instance.SetListSortType(m_listSortkey, this._sortType);

            // The sort type stored just above is what MenuInitualize restores the next time this
            // menu opens.
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);

        }

        public override void MenuOut()
        {

            _animator.SetTrigger("MenuOut");
            StartCoroutine(WaitAnimation(_animator,() =>
            {

                //終わったら呼び出す
                Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);

            }));

        }

        public override void MenuFinish()
        {

            // Closes the button guide opened in MenuStart. The HUD hidden there is shown again
            // next.
            Singleton<MenuManager>.Instance.CloseButtonGuide();

            Singleton<MenuManager>.Instance.ChangeHUDVisible(true);

            //終わったら呼び出す
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);

        }

        public override void MenuDestroy()
        {

            //終わったら呼び出す
            Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);

        }

        /// <summary>
        /// リストの切り替え
        /// </summary>
        /// <param name="type">切り替え先リスト</param>
        private void ToggleActiveList(ListType type)
        {

            //切り替え
            switch (type)
            {

                case ListType.ITEM:

                    // Only one list runs at a time; the other is suspended. The command panel
                    // stays in the scene but is hidden through its CanvasGroup alpha.
                    _menuListModuleItem.Resume();
                    _menuListModuleOperation.Suspend();

                    _activeListModule = _menuListModuleItem;
                    _canvasGroupOperation.alpha = 0;

                    //メニュー閉じるボタンのコールバックを閉じるようにする。
                    Singleton<MenuManager>.Instance.SetCloseButtonCallBack(MenuClose);

                    break;

                case ListType.OPERATION:

                    _menuListModuleItem.Suspend();
                    _menuListModuleOperation.Resume();

                    _activeListModule = _menuListModuleOperation;
                    // The command panel becomes visible, and the close button now leaves only the
                    // command list through the parameterless CancelCallBackOperation.
                    _canvasGroupOperation.alpha = 1;

                    //メニュー閉じるボタンを操作リストのキャンセルに設定
                    Singleton<MenuManager>.Instance.SetCloseButtonCallBack(CancelCallBackOperation);

                    break;
            }

            //ボタンガイドの更新
            UpdateButtonGuide(type);

        }

        /// <summary>
        /// ボタンガイドの更新
        /// </summary>
        /// <param name="type">切り替え先リスト</param>
        private void UpdateButtonGuide(ListType type)
        {

            // The guide is cleared and rebuilt on every switch. The item list adds the sort entry
            // on TYPE_R, and the command list omits it because Function4 does not apply there.
            Singleton<MenuManager>.Instance.ClearButtonGuide();

            //切り替え
            switch (type)
            {

                case ListType.ITEM:

                    Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, UiUtils.GetTextMessageMaster("COMMON_BUTTON_DECIDE"));
                    Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, UiUtils.GetTextMessageMaster("COMMON_BUTTON_BACK"));
                    Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_R, UiUtils.GetTextMessageMaster("INVENTORY_ITEM_SORT"));

                    break;

                case ListType.OPERATION:

                    Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, UiUtils.GetTextMessageMaster("COMMON_BUTTON_DECIDE"));
                    Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, UiUtils.GetTextMessageMaster("COMMON_BUTTON_BACK"));

                    break;
            }

            Singleton<MenuManager>.Instance.UpdateButtonGuide();
        }

        /// <summary>
        /// 表示用アイテムを作る
        /// </summary>
        /// <param name="id">アイテムID</param>
        /// <returns>表示用アイテム</returns>
        private ItemEntity CreateViewItem(string id)
        {
            // Builds an entity from an id alone. It is used for stack types, which have no
            // per-instance entity to show.
            return new ItemEntity(id);
        }


        /// <summary>
        /// 表示用アイテムを取得
        /// </summary>
        /// <param name="index">リストインデックス</param>
        /// <returns>アイテム</returns>
        private ItemEntity GetViewItemEntity(int index)
        {

            // The type is looked up in master data by id, not taken from the snapshot's type. A
            // type not listed here reaches the final return and yields null.
            switch (DogsMasterManager.Items.Find(_inventoryItems[index].id).ItemType)
            {

                //所持アイテムから
                case ItemType.WEAPON:
                case ItemType.PROTECTOR:
                case ItemType.COLLAR:
                case ItemType.ACCESSORY:
                case ItemType.EVENT:

                    return Singleton<InventoryManager>.Instance.GetInventoryItem(_inventoryItems[index].entityID);

                //ただの情報から
                case ItemType.DISPOSABLE:
                case ItemType.OTHER:

                    return CreateViewItem(_inventoryItems[index].id);

            }

            //ここには来ない
            return null;

        }

        /// <summary>
        /// 配置アイテムを取得
        /// </summary>
        /// <param name="index">リストインデックス</param>
        /// <returns>配置用アイテム</returns>
        private ItemEntity GetPutItemEntity(int index)
        {

            switch (DogsMasterManager.Items.Find(_inventoryItems[index].id).ItemType)
            {

                //インベントリアイテムから
                case ItemType.WEAPON:
                case ItemType.PROTECTOR:
                case ItemType.COLLAR:
                case ItemType.ACCESSORY:
                case ItemType.EVENT:
                    // For equipment and event types, removal from the inventory happens inside
                    // this getter. PutItem relies on it to take the placed item out.
                    ItemEntity info = Singleton<InventoryManager>.Instance.GetInventoryItem(_inventoryItems[index].entityID);
                    //インベントリからは削除する
                    Singleton<InventoryManager>.Instance.RemoveInventoryItem(info);

                    return info;

                //消費アイテムから
                case ItemType.DISPOSABLE:
                case ItemType.OTHER:

                    // For stack types the stack entity is returned by id, and this method removes
                    // nothing from the inventory itself.
                    return Singleton<InventoryManager>.Instance.GetStackInventoryItem(_inventoryItems[index].id);

            }

            //ここには来ない
            return null;

        }

        /// <summary>
        /// リスト表示名を取得
        /// </summary>
        /// <param name="type">リストの種類</param>
        /// <returns>リスト名</returns>
        private string GetListName(OperationType type)
        {

            //マスターから取得
            string listName;
            switch (type)
            {
                case OperationType.USE:
                    listName = UiUtils.GetTextMessageMaster("ITEM_MENU_OPERATION_USE");
                    break;
                case OperationType.PUT:
                    listName = UiUtils.GetTextMessageMaster("ITEM_MENU_OPERATION_PUT");
                    break;
                case OperationType.DELETE:
                    listName = UiUtils.GetTextMessageMaster("ITEM_MENU_OPERATION_DELETE");
                    break;
                default:
                    // Fallback label for any value outside the three commands.
                    listName = "Error";
                    break;

            }

            return listName;

        }

        /// <summary>
        /// 所持金の更新
        /// </summary>
        private void UpdateGold()
        {

            // The gold display is optional. When it is assigned, both gold and the dog tag are
            // refreshed.
            if (_gold != null)
            {

                _gold.UpdateGold();
                _gold.UpdateDogTag();

            }

        }

        /// <summary>
        /// プレイヤーHUDの更新
        /// </summary>
        private void UpdatePlayerHud()
        {
            // キー: PlayerStatusModuleキャラクター情報更新
            if (_playerStatusModule != null)
            {
                // The name is set again only when the character id changes. Icon, HP, level and
                // EXP are refreshed on every call, and MenuUpdate makes that call while in the
                // dungeon.
                if (_previousCharacterId != _selectCharacter.CharacterId)
                {
                    _playerStatusModule.SetPlayerName(UiUtils.GetCharacterName(_selectCharacter.CharacterId));
                    _previousCharacterId = _selectCharacter.CharacterId;
                }
                _playerStatusModule.SetPlayerIcon(_selectCharacter.CharacterId);
                _playerStatusModule.SetHp(_selectCharacter.Hp, _selectCharacter.GetMaxHp());
                _playerStatusModule.SetLv(_selectCharacter.Level);
                _playerStatusModule.UpdateExp(_selectCharacter);
            }
            // キー: BuffIconController状態異常アイコン更新
            if (_buffIconController != null)
            {
                _buffIconController.StatusUpdate();
            }

        }

        /// <summary>
        /// 所持数表示の更新
        /// </summary>
        private void UpdateHaveItemCount()
        {

            // Shown as count/max. For example, 12 held items in 30 slots reads "12/30". The text
            // frame is optional.
            _haveItemsText?.SetText(Singleton<InventoryManager>.Instance.GetInventoryItemCount().ToString() + "/" + Singleton<InventoryManager>.Instance.GetInventorySpaceMax().ToString());

        }

        /// <summary>
        /// 装備可能なアイテムか
        /// </summary>
        /// <param name="info">対象欄情報</param>
        /// <returns>装備ならtrue</returns>
        private bool IsEquipmentItems(InventoryManager.InventoryInfo info)
        {

            // Only weapons, protectors and collars count, so the seal never hides commands for
            // accessories, event items or stack items.
            return info.type == ItemType.WEAPON || info.type == ItemType.PROTECTOR || info.type == ItemType.COLLAR;

        }

    }

}
