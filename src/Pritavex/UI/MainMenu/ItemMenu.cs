/*
 * Builds and runs the main-menu item browser as one prefab instance that Load creates and Open
 * reuses, with a vehicle tab list and a human tab list, each backed by a ListControllerGroup of
 * item list controllers. On each open, Init starts eleven coroutines, one per list. Each reads
 * inventory entities from GameManager or UiUtils, turns them into ListControllerParameterItem rows
 * with sort keys, registers the list's sort options and reports to FinishMakeList. The cursor can
 * enter a tab's lists only after all eleven have reported. Focus callbacks from the lists drive
 * the description panel, the button guide and the three-part title, and left/right callbacks
 * switch tabs in whichever group was last focused. HideMenu stops unfinished builds, plays the
 * exit transition and then runs the callback given to Open.
 */
using DG.Tweening;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Map;
using Pritavex.Master;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Works as a single shared instance: static fields hold the prefab, the one spawned object and
    /// its ItemMenu component, so Load, Open and Deactivate are static and need no reference.
    /// </summary>
    public class ItemMenu : MenuBase
    {
        /// <summary>
        /// Keys into _buttonGuideDictionary, which maps each guide action to its localized label.
        /// </summary>
        public enum ButtonGuideMessage
        {
            DECISION,
            RETURN,
            SORT,
        }

        /// <summary>
        /// Layouts that SetButtonGuide writes across the six guide slots. CANCEL_ONLY has value 0,
        /// so it is also what _currentButtonGuideType holds before any call.
        /// </summary>
        public enum ButtonGuideType
        {
            CANCEL_ONLY,
            CANCEL_DECISION,
            ITEM,
            NONE,
        }

        /// <summary>
        /// Keys into _createMessageDictionary: the text for an empty list and the two category
        /// titles used by the menu title.
        /// </summary>
        private enum MessageType
        {
            LIST_COUNT_ZERO,
            HUMAN,
            VEHICLE,
        }

        /// <summary>
        /// Loaded from Resources on the first Load and kept in a static, so later Loads skip the
        /// resource lookup.
        /// </summary>
        private static GameObject itemPrefab;

        /// <summary>
        /// The one spawned menu object. Load creates it only when this is null. Unity's overloaded
        /// null check also treats a destroyed object as null, so a destroyed menu is rebuilt on the
        /// next Load.
        /// </summary>
        private static GameObject _instanceGameObject;

        /// <summary>
        /// Component of the spawned object that Open configures and Deactivate touches. OnDestroy
        /// sets it back to null.
        /// </summary>
        private static ItemMenu _instance;
        /// <summary>Set by Open; runs once the menu has closed.</summary>
        private UnityAction aoz;

        private const int ITEM_LIST_ELEMENT_COUNT = 8;

        /// <summary>
        /// Cursor target that Init moves or resets the menu cursor to when the menu opens.
        /// </summary>
        [SerializeField]
        private MenuCursorTarget _defaultCursor;

        /// <summary>
        /// Sub-menu panel for vehicle items. HideAllSubMenu keeps at most one of the two panels
        /// active.
        /// </summary>
        [SerializeField]
        private GameObject _tankTabList;

        [SerializeField]
        private GameObject _humanTabList;

        [SerializeField]
        private MenuTitle _menuTitle;

        [SerializeField]
        [Header("詳細コントローラ")]
        private ItemMenuDescriptionController _itemMenuDescriptionController;

        /// <summary>
        /// Rebuilt from the two panel fields on every Init. HideAllSubMenu walks it, so Init must
        /// have run before any tab focus callback.
        /// </summary>
        private List<GameObject> _allSubTabList;

        [SerializeField]
        [Header("リストコントローラ：大砲")]
        private ListControllerItem _listControllerCannon;

        [SerializeField]
        [Header("リストコントローラ：機銃")]
        private ListControllerItem _listControllerMachineGun;

        [SerializeField]
        [Header("リストコントローラ：SE")]
        private ListControllerItem _listControllerSe;

        [SerializeField]
        [Header("リストコントローラ：エンジン")]
        private ListControllerItem _listControllerEngine;

        [SerializeField]
        [Header("リストコントローラ：特性チップ")]
        private ListControllerItem _listControllerChip;

        [SerializeField]
        [Header("リストコントローラ：シャシー")]
        private ListControllerItem _listControllerChassis;

        /// <summary>
        /// Receives the six vehicle list/tab pairs in Init. It is entered through
        /// OnDecideSubMenu_Tank and becomes _currentlistGroup when the vehicle tab is focused.
        /// </summary>
        [SerializeField]
        [Header("リストコントローラグループ：車")]
        private ListControllerGroup _listGroupTank;

        [SerializeField]
        [Header("タブ：大砲")]
        private GameObject _tabObjectCannon;

        [SerializeField]
        [Header("タブ：機銃")]
        private GameObject _tabObjectMachineGun;

        [SerializeField]
        [Header("タブ：SE")]
        private GameObject _tabObjectSE;

        [SerializeField]
        [Header("タブ：Engine")]
        private GameObject _tabObjectEngine;

        [SerializeField]
        [Header("タブ：チップ")]
        private GameObject _tabObjectChip;

        [SerializeField]
        [Header("タブ：シャシー")]
        private GameObject _tabObjectChassis;

        [SerializeField]
        [Header("リストコントローラ：その他アイテム")]
        private ListControllerItem _listControllerOther;

        [SerializeField]
        [Header("リストコントローラ：武器")]
        private ListControllerItem _listControllerWeapon;

        [SerializeField]
        [Header("リストコントローラ：防具")]
        private ListControllerItem _listControllerProtector;

        [SerializeField]
        [Header("リストコントローラ：素材")]
        private ListControllerItem _listControllerMaterial;

        [SerializeField]
        [Header("リストコントローラ：貴重品")]
        private ListControllerItem _listControllerValuables;

        /// <summary>
        /// Receives the five human list/tab pairs in Init, in the same way as the vehicle group.
        /// </summary>
        [SerializeField]
        [Header("リストコントローラグループ：人間")]
        private ListControllerGroup _listGroupHuman;

        [SerializeField]
        [Header("タブ：その他アイテム")]
        private GameObject _tabObjectOther;

        [SerializeField]
        [Header("タブ：武器")]
        private GameObject _tabObjectWeapon;

        [SerializeField]
        [Header("タブ：防具")]
        private GameObject _tabObjectProtector;

        [SerializeField]
        [Header("タブ：素材")]
        private GameObject _tabObjectMaterial;

        [SerializeField]
        [Header("タブ：貴重品")]
        private GameObject _tabObjectValuables;

        /// <summary>
        /// Shown by Init when builds start and hidden by ActivateLodingIcon once all eleven lists
        /// have reported.
        /// </summary>
        [SerializeField]
        [Header("ローディング中アイコン")]
        private GameObject _nowLoadingIcon;

        /// <summary>
        /// Set only by OnFocusSubMenu_Tank and OnFocusSubMenu_Human. LeftList, RightList,
        /// UpdateSortButtonGuide and UpdateListTitle all dereference it, so a tab must be focused
        /// before any list callback fires.
        /// </summary>
        private ListControllerGroup _currentlistGroup;

        /// <summary>
        /// Equals the number of MakeList coroutines Init starts. IsFinishInitialize compares
        /// against the same count written as a literal.
        /// </summary>
        private const int FINISH_COUNT = 11;

        /// <summary>
        /// True from the moment Init starts the builds until the eleventh report arrives. While it
        /// is true, Init does not start a second set. HideMenu and Deactivate clear it so the next
        /// open rebuilds.
        /// </summary>
        private bool _nowLoading;

        /// <summary>
        /// One entry per finished build. Only the count is read, so the names do not matter to the
        /// logic.
        /// </summary>
        private List<string> _listMakeFinish;

        /// <summary>
        /// Handles kept so that HideMenu can stop builds that are still spread over frames when the
        /// menu closes.
        /// </summary>
        private List<Coroutine> _listCoroutine;

        /// <summary>
        /// Filled once in the constructor. Init, both title methods and every empty-list
        /// placeholder index it with all three MessageType keys.
        /// </summary>
        private Dictionary<MessageType, string> _createMessageDictionary;

        /// <summary>
        /// Filled once in the constructor. SetButtonGuide reads it for the RETURN, DECISION and
        /// SORT labels.
        /// </summary>
        private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary;

        [SerializeField]
        private ButtonGuide _buttonGuide;

        /// <summary>
        /// Last layout applied. SetButtonGuide compares against it so that repeated focus events do
        /// not rewrite all six slots.
        /// </summary>
        private ButtonGuideType _currentButtonGuideType;

        /// <summary>
        /// Matches the 30 used in each MakeList loop as the threshold for yielding a frame.
        /// </summary>
        private const int LIST_PROCESS_MAX = 30;

        /// <summary>
        /// Pending delayed chassis-description update. A new one replaces it, and a tab switch
        /// stops it.
        /// </summary>
        private Coroutine _updateCoroutine;

        /// <summary>
        /// アイテムメニューのプレファブをロードします
        /// </summary>
        public static void Load()
        {
            // The lookup runs only once. After the first call the cached prefab is reused even if
            // the menu object itself was destroyed.
            if (itemPrefab == null)
            {
                itemPrefab = Resources.Load<GameObject>("Prefabs/Item/Item");
            }
            if (_instanceGameObject == null)
            {
                // The spawned object is named and left inactive until Open reparents and activates
                // it.
                GameObject gameObject = Instantiate(itemPrefab);
                gameObject.name = "UI_MAINMENU_ITEM";
                gameObject.SetActive(value: false);
                _instance = gameObject.GetComponent<ItemMenu>();
                _instanceGameObject = gameObject;
            }
        }

        /// <summary>
        /// アイテムメニューを開きます
        /// </summary>
        public static ItemMenu Open(Transform root, UnityAction callback)
        {
            // Load must have run first, because the static object is used here without a null
            // check. Input stays locked while Init moves the cursor and is unlocked when Init
            // returns, which can be before larger lists have finished building on later frames.
            MenuCursor.Instance.LockUserInput();
            _instanceGameObject.transform.SetParent(root);
            // SetParent keeps the world transform by default, which can leave a non-unit local
            // scale under the new root. Resetting it to 1 makes the menu match its parent.
            _instanceGameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            _instanceGameObject.SetActive(value: true);
            // State and alpha are reset before Init, so the panel starts fully transparent and
            // Init's MenuIn call starts from the INIT state on every open, not only the first.
            _instance._state = MenuState.INIT;
            _instance._canvasGroup.alpha = 0f;
            _instance._menuRoot = root;
            _instance.aoz = callback;
            _instance.Init();
            MenuCursor.Instance.UnlockUserInput();
            return _instance;
        }

        /// <summary>
        /// Does nothing when the requested layout is already applied. Each layout writes all six
        /// slots, so no label from the previous layout survives. For example, going from ITEM to
        /// CANCEL_DECISION moves Return from slot 1 to slot 0, turns slot 1 into Decision and
        /// clears slot 0's Sort label.
        /// </summary>
        public void SetButtonGuide(ButtonGuideType type)
        {
            if (_currentButtonGuideType != type)
            {
                _currentButtonGuideType = type;
                switch (type)
                {
                    case ButtonGuideType.CANCEL_ONLY:
                        _buttonGuide.InitializeElement(0, active: true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, isGrey: false, isArrow: false);
                        _buttonGuide.InitializeElement(1, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(2, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(3, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(4, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(5, active: false, "", "", isArrow: false);
                        break;
                    case ButtonGuideType.CANCEL_DECISION:
                        _buttonGuide.InitializeElement(0, active: true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, isGrey: false, isArrow: false);
                        _buttonGuide.InitializeElement(1, active: true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, isGrey: false, isArrow: false);
                        _buttonGuide.InitializeElement(2, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(3, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(4, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(5, active: false, "", "", isArrow: false);
                        break;
                    case ButtonGuideType.ITEM:
                        _buttonGuide.InitializeElement(0, active: true, _buttonGuideDictionary[ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X, isGrey: false, isArrow: false);
                        _buttonGuide.InitializeElement(1, active: true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, isGrey: false, isArrow: false);
                        _buttonGuide.InitializeElement(2, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(3, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(4, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(5, active: false, "", "", isArrow: false);
                        break;
                    case ButtonGuideType.NONE:
                        _buttonGuide.InitializeElement(0, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(1, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(2, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(3, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(4, active: false, "", "", isArrow: false);
                        _buttonGuide.InitializeElement(5, active: false, "", "", isArrow: false);
                        break;
                }
            }
        }

        /// <summary>
        /// Runs only under the ITEM layout, where slot 0 is the sort button. Its text is replaced
        /// with the current list's sort name, so the guide tracks the active sort rather than the
        /// generic Sort label.
        /// </summary>
        public void UpdateSortButtonGuide()
        {
            if (_currentButtonGuideType is ButtonGuideType.ITEM)
            {
                _buttonGuide.SetTextGuide(0, _currentlistGroup.GetCurrentListController().GetNowSortName(1));
            }
        }

        /// <summary>
        /// Runs on every Open. It resets the guide and title, rebuilds the panel list, starts the
        /// list builds if none are running, registers the list groups, plays the menu-in transition
        /// and places the cursor.
        /// </summary>
        private void Init()
        {
            // NONE differs from the CANCEL_ONLY default, so on a fresh instance this call does
            // write all six slots. Focus callbacks then switch to the layout they need.
            SetButtonGuide(ButtonGuideType.NONE);
            InitListTitle(MessageType.VEHICLE);
            // Rebuilt on every Init, so HideAllSubMenu always sees the current serialized panel
            // references.
            _allSubTabList = new List<GameObject>
        {
            _tankTabList,
            _humanTabList
        };
            SetListTitle();
            // When a previous set of builds is still flagged as running, they are not started a
            // second time and the existing lists are used as they are.
            if (!_nowLoading)
            {
                _nowLoading = true;
                _nowLoadingIcon.SetActive(value: true);
                // Report list and handle list are emptied first, so the eleven-report count and
                // the stop list cover only this set of builds.
                _listMakeFinish.Clear();
                _listCoroutine.Clear();
                // StartCoroutine runs each build synchronously up to its first yield. A list of 30
                // or fewer items is therefore fully built and reported before the next line runs,
                // and longer lists continue over later frames alongside the others.
                _listCoroutine.Add(StartCoroutine(MakeList_Cannon()));
                _listCoroutine.Add(StartCoroutine(MakeList_MachineGun()));
                _listCoroutine.Add(StartCoroutine(MakeList_SE()));
                _listCoroutine.Add(StartCoroutine(MakeList_Engine()));
                _listCoroutine.Add(StartCoroutine(MakeList_TraitChip()));
                _listCoroutine.Add(StartCoroutine(MakeList_Chassis()));
                _listCoroutine.Add(StartCoroutine(MakeList_Other()));
                _listCoroutine.Add(StartCoroutine(MakeList_Weapon()));
                _listCoroutine.Add(StartCoroutine(MakeList_Protector()));
                _listCoroutine.Add(StartCoroutine(MakeList_Material()));
                _listCoroutine.Add(StartCoroutine(MakeList_Valuables()));
            }
            // Groups are registered after the builds start, so short lists are already filled by
            // the time they join a group. LeftList_Cancel becomes each group's cancel action,
            // leaving the lists for the tab selector.
            _listGroupTank.Initialize(LeftList_Cancel);
            _listGroupTank.AddListGroup(_listControllerCannon, _tabObjectCannon);
            _listGroupTank.AddListGroup(_listControllerMachineGun, _tabObjectMachineGun);
            _listGroupTank.AddListGroup(_listControllerSe, _tabObjectSE);
            _listGroupTank.AddListGroup(_listControllerEngine, _tabObjectEngine);
            _listGroupTank.AddListGroup(_listControllerChip, _tabObjectChip);
            _listGroupTank.AddListGroup(_listControllerChassis, _tabObjectChassis);
            _listGroupHuman.Initialize(LeftList_Cancel);
            _listGroupHuman.AddListGroup(_listControllerOther, _tabObjectOther);
            _listGroupHuman.AddListGroup(_listControllerWeapon, _tabObjectWeapon);
            _listGroupHuman.AddListGroup(_listControllerProtector, _tabObjectProtector);
            _listGroupHuman.AddListGroup(_listControllerMaterial, _tabObjectMaterial);
            _listGroupHuman.AddListGroup(_listControllerValuables, _tabObjectValuables);
            // MenuIn is called before the cursor is placed, so the cursor lands on the default
            // target as the panel appears.
            MenuIn();
            // The bool cast tests whether a cursor target is current. With one, MoveInto enters
            // the menu from it. With none, ResetCurrent makes the default target the starting
            // point.
            if ((bool)MenuCursor.Instance.Current)
            {
                MenuCursor.Instance.MoveInto(_defaultCursor);
            }
            else
            {
                MenuCursor.Instance.ResetCurrent(_defaultCursor);
            }
        }

        /// <summary>
        /// Activates the panel equal to the argument and deactivates every other one. A GameObject
        /// that is not in the list leaves both panels hidden.
        /// </summary>
        private void HideAllSubMenu(GameObject targetTabList)
        {
            foreach (GameObject allSubTab in _allSubTabList)
            {
                if (allSubTab == targetTabList)
                {
                    allSubTab.SetActive(value: true);
                }
                else
                {
                    allSubTab.SetActive(value: false);
                }
            }
        }

        /// <summary>
        /// Counts reports rather than distinct names. Each of the eleven builds adds exactly one
        /// entry per run, so a count of 11 means every list is ready. At ten reports the tab decide
        /// handlers below still ignore input.
        /// </summary>
        public bool IsFinishInitialize()
        {
            bool result = false;
            if (_listMakeFinish.Count >= 11)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Only hides the icon. Showing it is done in Init when a build set starts.
        /// </summary>
        private void ActivateLodingIcon()
        {
            if (IsFinishInitialize())
            {
                _nowLoadingIcon.SetActive(value: false);
            }
        }

        /// <summary>
        /// Called as the last step of each build. The eleventh call hides the icon and clears
        /// _nowLoading, so the next Open starts fresh builds.
        /// </summary>
        private void FinishMakeList(string listName)
        {
            _listMakeFinish.Add(listName);
            ActivateLodingIcon();
            if (IsFinishInitialize())
            {
                _nowLoading = false;
            }
        }

        /// <summary>
        /// Menu-start hook: asks the shared UI 3D-model light controller to show and turns on
        /// automatic cursor button sounds.
        /// </summary>
        public override void MenuStart()
        {
            LightControllerForUI3DModels.Instance.ShowRequest();
            MenuCursor.Instance.SetAutoButtonSoundPlay(true);
        }

        /// <summary>
        /// Pairs with MenuStart by sending the matching hide request to the same light controller.
        /// </summary>
        public override void MenuEnd()
        {
            LightControllerForUI3DModels.Instance.HideRequest();
        }

        /// <summary>
        /// Only the static component reference is cleared. Load's null check on the object uses
        /// Unity's destroyed-object semantics, so it spawns a new menu after this.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_instance != null)
            {
                _instance = null;
            }
        }

        /// <summary>
        /// Ignored until all eleven lists have reported. The cursor moves onto the group's current
        /// list, and the history push is what Cancel and LeftList_Cancel later pop to return to the
        /// tab selector.
        /// </summary>
        public void OnDecideSubMenu_Tank()
        {
            if (IsFinishInitialize())
            {
                MenuCursor.Instance.MoveInto(_listGroupTank.GetCurrentListController().gameObject.GetComponent<MenuCursorTarget>());
                MenuCursor.Instance.MoveHistoryPush();
                _listGroupTank.Open();
            }
        }

        /// <summary>
        /// Human counterpart of OnDecideSubMenu_Tank, gated by the same eleven-list check. Neither
        /// tab can be entered while any list on either side is still loading.
        /// </summary>
        public void OnDecideSubMenu_Human()
        {
            if (IsFinishInitialize())
            {
                MenuCursor.Instance.MoveInto(_listGroupHuman.GetCurrentListController().gameObject.GetComponent<MenuCursorTarget>());
                MenuCursor.Instance.MoveHistoryPush();
                _listGroupHuman.Open();
            }
        }

        /// <summary>
        /// Shared focus handler for both tabs. The passed panel becomes the only visible one, the
        /// item description is cleared because no item is focused, and the guide shows Return and
        /// Decision.
        /// </summary>
        public void OnFocusSubMenu_Common(GameObject targetTabList)
        {
            HideAllSubMenu(targetTabList);
            _itemMenuDescriptionController.HideAll();
            SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
        }

        /// <summary>
        /// Makes the vehicle group current, so later left/right and title calls act on vehicle
        /// lists, and shows it in place of the human group. The title is reduced to the single
        /// category word until an item gets focus.
        /// </summary>
        public void OnFocusSubMenu_Tank()
        {
            _currentlistGroup = _listGroupTank;
            _listGroupTank.SetVisible(true);
            _listGroupHuman.SetVisible(false);
            _listGroupTank.StandBy();
            InitListTitle(MessageType.VEHICLE);
        }

        /// <summary>
        /// Mirror of OnFocusSubMenu_Tank for the human group, with the HUMAN category title.
        /// </summary>
        public void OnFocusSubMenu_Human()
        {
            _currentlistGroup = _listGroupHuman;
            _listGroupTank.SetVisible(false);
            _listGroupHuman.SetVisible(true);
            _listGroupHuman.StandBy();
            InitListTitle(MessageType.HUMAN);
        }

        /// <summary>
        /// HideMenu runs as a coroutine on this component, so it advances over frames while the
        /// exit transition plays.
        /// </summary>
        public void OnCancel_Common()
        {
            StartCoroutine(HideMenu());
        }

        /// <summary>
        /// Called in every Init before the builds start, so each list controller has its localized
        /// title by the time it is filled.
        /// </summary>
        private void SetListTitle()
        {
            _listControllerOther.SetTitle(TextUtils.GetMessage("ui_000_00_0201"));
            _listControllerWeapon.SetTitle(TextUtils.GetMessage("ui_000_00_0202"));
            _listControllerProtector.SetTitle(TextUtils.GetMessage("ui_000_00_0203"));
            _listControllerMaterial.SetTitle(TextUtils.GetMessage("ui_000_00_0204"));
            _listControllerValuables.SetTitle(TextUtils.GetMessage("ui_000_00_0205"));
            _listControllerCannon.SetTitle(TextUtils.GetMessage("ui_000_00_0053"));
            _listControllerMachineGun.SetTitle(TextUtils.GetMessage("ui_000_00_0054"));
            _listControllerSe.SetTitle(TextUtils.GetMessage("ui_000_00_0055"));
            _listControllerEngine.SetTitle(TextUtils.GetMessage("ui_000_00_0045"));
            _listControllerChip.SetTitle(TextUtils.GetMessage("ui_000_00_0046"));
            _listControllerChassis.SetTitle(TextUtils.GetMessage("ui_000_00_0200"));
        }

        /// <summary>
        /// Every MakeList coroutine follows the same pattern: fetch entities, make one row per
        /// entity with sort keys, yield after each batch of 31 rows, add a placeholder when nothing
        /// was found, register sort options, initialize the controller with this menu's callbacks
        /// and report completion. This one fills the cannon list.
        /// </summary>
        private IEnumerator MakeList_Cannon()
        {
            // listCount counts rows since the last yield. getCount is each entity's position in
            // the inventory sequence and serves as the acquisition-order sort key.
            int listCount = 0;
            int getCount = 0;
            List<ItemEntityBase> list = UiUtils.GetInventoryVehicleWeapon(MmItemVehicleWeapon.VehicleWeaponType.CANNON, false).ToList();
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                // The item's public name is the text shown on the row.
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName);
                listControllerParameterItem.SetItem(item);
                // Only the first text slot is used. It holds the master SortName that the
                // syllabary sort options order by.
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                // Sort slots A to E hold attack, defence, magazine value, weight times 100 and
                // getCount. The weight scaling keeps two decimals in an integer key with
                // truncation, for example 1.5 gives 150 and 1.257 gives 125.
                listControllerParameterItem.SetSortValue(((ItemVehicleWeaponEntity)item).Attack, ((ItemVehicleWeaponEntity)item).Defence, UiUtils.GetSortParamMagazine((ItemVehicleWeaponEntity)item),
                    (int)(((ItemVehicleWeaponEntity)item).Weight * 100f), getCount);
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                listItemParam.Add(listControllerParameterItem);
                // Yields once per 31 rows. Rows 1 to 30 raise listCount from 0 to 30, row 31 finds
                // it at 30, resets it and yields, and the next yield comes after row 62. A list of
                // 100 rows therefore takes three extra frames.
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            // An empty inventory still yields one non-focusable information row with the
            // empty-list text. It has no item attached, so the list is never empty and Focus shows
            // no description for it.
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            // Sort options are cleared first because the same controller is rebuilt on every open,
            // so each build starts from an empty option set.
            _listControllerCannon.ClearSortType();
            // The acquisition-order options come first and point at slot E, where getCount was
            // stored. Every other build also points its GET options at whichever slot holds
            // getCount.
            _listControllerCannon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerCannon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET));
            // TEXT_A compares the SortName stored through SetSortText.
            _listControllerCannon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerCannon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerCannon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK));
            _listControllerCannon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
            _listControllerCannon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE));
            _listControllerCannon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            _listControllerCannon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE));
            _listControllerCannon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
            _listControllerCannon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.WEIGHT));
            _listControllerCannon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
            _listControllerCannon.SetMode(ListController.Mode.MAIN_MENU);
            // Initialized only after every row and option is prepared. The literal 8 equals
            // ITEM_LIST_ELEMENT_COUNT, and Decide, Cancel and Focus become the row callbacks.
            _listControllerCannon.Initialize(listItemParam, 0, 8, Decide, Cancel, Focus);
            // Left and right inputs inside the list reach LeftList and RightList, which switch
            // tabs within _currentlistGroup.
            _listControllerCannon.SetExtensionCallBack(LeftList, RightList);
            // Reported last, so the decide gates open only after this list is fully initialized.
            FinishMakeList("Cannon");
        }

        /// <summary>
        /// Builds the machine-gun list in the same way as the cannon list, with its own slot
        /// layout.
        /// </summary>
        private IEnumerator MakeList_MachineGun()
        {
            int listCount = 0;
            int getCount = 0;
            List<ItemEntityBase> list = UiUtils.GetInventoryVehicleWeapon(MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN, false).ToList();
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName);
                listControllerParameterItem.SetItem(item);
                // The slot layout differs from the cannon's: C is weight times 100, D is the
                // master range truncated to an integer (12.9 gives 12) and E is getCount. The sort
                // options below are labeled to match.
                listControllerParameterItem.SetSortValue(((ItemVehicleWeaponEntity)item).Attack, ((ItemVehicleWeaponEntity)item).Defence, (int)(((ItemVehicleWeaponEntity)item).Weight * 100f), (int)((ItemVehicleWeaponEntity)item).MasterData.RangeDistance, getCount);
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                listItemParam.Add(listControllerParameterItem);
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            _listControllerMachineGun.ClearSortType();
            _listControllerMachineGun.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerMachineGun.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET));
            _listControllerMachineGun.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerMachineGun.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerMachineGun.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK));
            _listControllerMachineGun.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
            _listControllerMachineGun.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE));
            _listControllerMachineGun.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            // C and D are labeled weight and range here, unlike the cannon list, because of the
            // slot layout set above.
            _listControllerMachineGun.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT));
            _listControllerMachineGun.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
            _listControllerMachineGun.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.RANGE));
            _listControllerMachineGun.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
            _listControllerMachineGun.SetMode(ListController.Mode.MAIN_MENU);
            _listControllerMachineGun.Initialize(listItemParam, 0, 8, Decide, Cancel, Focus);
            _listControllerMachineGun.SetExtensionCallBack(LeftList, RightList);
            FinishMakeList("MachineGun");
        }

        /// <summary>
        /// Builds the SE weapon list with the same five-slot layout and sort options as the cannon
        /// list.
        /// </summary>
        private IEnumerator MakeList_SE()
        {
            int listCount = 0;
            int getCount = 0;
            List<ItemEntityBase> list = UiUtils.GetInventoryVehicleWeapon(MmItemVehicleWeapon.VehicleWeaponType.SE, false).ToList();
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName);
                listControllerParameterItem.SetItem(item);
                // Slots A to E hold attack, defence, magazine value, weight times 100 and
                // getCount, exactly as for cannons.
                listControllerParameterItem.SetSortValue(((ItemVehicleWeaponEntity)item).Attack, ((ItemVehicleWeaponEntity)item).Defence, UiUtils.GetSortParamMagazine((ItemVehicleWeaponEntity)item),
                    (int)(((ItemVehicleWeaponEntity)item).Weight * 100f), getCount);
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                listItemParam.Add(listControllerParameterItem);
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            _listControllerSe.ClearSortType();
            _listControllerSe.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerSe.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET));
            _listControllerSe.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerSe.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerSe.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK));
            _listControllerSe.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
            _listControllerSe.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE));
            _listControllerSe.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            _listControllerSe.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE));
            _listControllerSe.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
            _listControllerSe.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.WEIGHT));
            _listControllerSe.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
            _listControllerSe.SetMode(ListController.Mode.MAIN_MENU);
            _listControllerSe.Initialize(listItemParam, 0, 8, Decide, Cancel, Focus);
            _listControllerSe.SetExtensionCallBack(LeftList, RightList);
            FinishMakeList("SE");
        }

        /// <summary>
        /// Builds the engine list from GameManager's engine inventory. ToList with an explicit
        /// ItemEntityBase type upcasts the entities so the shared row code can hold them.
        /// </summary>
        private IEnumerator MakeList_Engine()
        {
            int listCount = 0;
            int getCount = 0;
            List<ItemEntityBase> list = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleEngineEntity>().ToList<ItemEntityBase>();
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                listControllerParameterItem.SetItem(item);
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName);
                // Slot A is load capability times 100 (2.5 gives 250), B is defence, C is weight
                // times 100, D is getCount and E is -1.
                listControllerParameterItem.SetSortValue((int)(((ItemVehicleEngineEntity)item).LoadCapability * 100f), ((ItemVehicleEngineEntity)item).Defence, (int)(((ItemVehicleEngineEntity)item).Weight * 100f),
                    getCount, -1);
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                listItemParam.Add(listControllerParameterItem);
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            _listControllerEngine.ClearSortType();
            // getCount sits in slot D for engines, so the GET options use VALUE_D rather than
            // VALUE_E.
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.GET));
            _listControllerEngine.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerEngine.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.CAPACITY));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT));
            _listControllerEngine.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
            _listControllerEngine.SetMode(ListController.Mode.MAIN_MENU);
            _listControllerEngine.Initialize(listItemParam, 0, 8, Decide, Cancel, Focus);
            _listControllerEngine.SetExtensionCallBack(LeftList, RightList);
            FinishMakeList("Engine");
        }

        /// <summary>
        /// Builds the trait-chip list with one row per chip master, showing how many of that chip
        /// are owned.
        /// </summary>
        private IEnumerator MakeList_TraitChip()
        {
            IEnumerable<ItemEntityBase> inventoryItems = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleTraitChipEntity>();
            // Several owned entities of the same chip collapse to the first one, so the chip
            // appears once instead of once per copy.
            List<ItemEntityBase> list = Deduplication(inventoryItems).ToList();
            int listCount = 0;
            int getCount = 0;
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                // The shown count comes from GameManager's total for the item id rather than from
                // the number of collapsed entities, floored to an integer (4.0 gives 4).
                int count = Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId));
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName, isFocus: false, count);
                listControllerParameterItem.SetItem(item);
                // Only slot A carries a key, the getCount, so these lists offer just the
                // acquisition-order and syllabary sorts.
                listControllerParameterItem.SetSortValue(getCount, -1, -1, -1, -1);
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                listItemParam.Add(listControllerParameterItem);
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            _listControllerChip.ClearSortType();
            _listControllerChip.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerChip.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.GET));
            _listControllerChip.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerChip.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerChip.SetMode(ListController.Mode.MAIN_MENU);
            _listControllerChip.Initialize(listItemParam, 0, 8, Decide, Cancel, Focus);
            _listControllerChip.SetExtensionCallBack(LeftList, RightList);
            FinishMakeList("TraitChip");
        }

        /// <summary>
        /// Builds the chassis list from every vehicle entity GameManager returns, rather than from
        /// an item inventory.
        /// </summary>
        private IEnumerator MakeList_Chassis()
        {
            List<ItemEntityBase> list = Singleton<GameManager>.Instance.GetAllVehicleEntities().Cast<ItemEntityBase>().ToList();
            int listCount = 0;
            int getCount = 0;
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName);
                listControllerParameterItem.SetItem(item);
                // Slot A is the master base HP and slot B is getCount, which is why the GET
                // options below use VALUE_B.
                listControllerParameterItem.SetSortValue(((VehicleEntity)item).MasterData.BaseHp, getCount, -1, -1, -1);
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                listItemParam.Add(listControllerParameterItem);
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            _listControllerChassis.ClearSortType();
            _listControllerChassis.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerChassis.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.GET));
            _listControllerChassis.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerChassis.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            // The VALUE_A options sort by the base HP key stored in slot A.
            _listControllerChassis.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.BASE_SP));
            _listControllerChassis.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BASE_SP, UiUtils.OrderType.DESCENDING));
            _listControllerChassis.SetMode(ListController.Mode.MAIN_MENU);
            // FocusChassis replaces Focus here, so the vehicle description updates only after the
            // cursor settles.
            _listControllerChassis.Initialize(listItemParam, 0, 8, Decide, Cancel, FocusChassis);
            _listControllerChassis.SetExtensionCallBack(LeftList, RightList);
            // The reported name only adds to the count, and the eleven-report check does not
            // compare names.
            FinishMakeList("TraitChassis");
        }

        /// <summary>
        /// Builds the list of all other human items. Rows carry the owned count and only the
        /// acquisition-order key.
        /// </summary>
        public IEnumerator MakeList_Other()
        {
            List<ItemEntityBase> list = UiUtils.GetInventoryHumanOtherAll(true).ToList();
            int listCount = 0;
            int getCount = 0;
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                listControllerParameterItem.SetItem(item);
                int count = Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId));
                // Initialized after SetItem here. The row's name and the floored owned count are
                // passed together.
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName, isFocus: false, count);
                listControllerParameterItem.SetSortValue(getCount, -1, -1, -1, -1);
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                listItemParam.Add(listControllerParameterItem);
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            _listControllerOther.ClearSortType();
            _listControllerOther.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerOther.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.GET));
            _listControllerOther.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerOther.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerOther.SetMode(ListController.Mode.MAIN_MENU);
            _listControllerOther.Initialize(listItemParam, 0, 8, Decide, Cancel, Focus);
            _listControllerOther.SetExtensionCallBack(LeftList, RightList);
            FinishMakeList("Other");
        }

        /// <summary>
        /// Builds the weapon list from dog weapons followed by human weapons in one combined list.
        /// </summary>
        private IEnumerator MakeList_Weapon()
        {
            IEnumerable<ItemEntityBase> inventoryOnlyHumanWeapon = UiUtils.GetInventoryOnlyHumanWeapon(true);
            List<ItemEntityBase> list = UiUtils.GetInventoryOnlyDogWeapon(true).ToList();
            // Human weapons are appended after dog weapons, so getCount numbers every dog weapon
            // before any human weapon and the acquisition-order sort keeps that grouping.
            list.AddRange(inventoryOnlyHumanWeapon);
            int listCount = 0;
            int getCount = 0;
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                int count = Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId));
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName, isFocus: false, count);
                listControllerParameterItem.SetItem(item);
                // Each entry is cast to ItemHumanWeaponEntity, dog weapons included, so every
                // combined entry must be of that type or the cast throws. Slots hold master
                // attack, range truncated to int, accuracy, critical rate and getCount.
                listControllerParameterItem.SetSortValue(((ItemHumanWeaponEntity)item).MasterData.Attack, (int)((ItemHumanWeaponEntity)item).MasterData.RangeDistance, ((ItemHumanWeaponEntity)item).MasterData.Accuracy, ((ItemHumanWeaponEntity)item).MasterData.CriticalRate, getCount);
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                listItemParam.Add(listControllerParameterItem);
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            _listControllerWeapon.ClearSortType();
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET));
            _listControllerWeapon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerWeapon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.RANGE));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.ACCURACY));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.CRITICAL));
            _listControllerWeapon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.DESCENDING));
            _listControllerWeapon.SetMode(ListController.Mode.MAIN_MENU);
            _listControllerWeapon.Initialize(listItemParam, 0, 8, Decide, Cancel, Focus);
            _listControllerWeapon.SetExtensionCallBack(LeftList, RightList);
            FinishMakeList("Weapon");
        }

        /// <summary>
        /// Builds the protector list from dog protectors followed by human protectors, numbered in
        /// that order.
        /// </summary>
        private IEnumerator MakeList_Protector()
        {
            IEnumerable<ItemEntityBase> inventoryOnlyHumanProtector = UiUtils.GetInventoryOnlyHumanProtector(true);
            List<ItemEntityBase> list = UiUtils.GetInventoryOnlyDogProtector(true).ToList();
            list.AddRange(inventoryOnlyHumanProtector);
            int listCount = 0;
            int getCount = 0;
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                int count = Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId));
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName, isFocus: false, count);
                listControllerParameterItem.SetItem(item);
                // Slots hold master defence, accuracy growth, dodge rate, critical-rate growth and
                // getCount, and the sort labels below follow that order. Every combined entry must
                // be an ItemHumanProtectorEntity for these casts to succeed.
                listControllerParameterItem.SetSortValue(((ItemHumanProtectorEntity)item).MasterData.Defence, ((ItemHumanProtectorEntity)item).MasterData.AccuracyGrowth, ((ItemHumanProtectorEntity)item).MasterData.DodgeRate, ((ItemHumanProtectorEntity)item).MasterData.CriticalRateGrowth, getCount);
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                listItemParam.Add(listControllerParameterItem);
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            _listControllerProtector.ClearSortType();
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET));
            _listControllerProtector.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerProtector.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.DEFENSE));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.ACCURACY));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.DODGE));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.DESCENDING));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.CRITICAL));
            _listControllerProtector.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.DESCENDING));
            _listControllerProtector.SetMode(ListController.Mode.MAIN_MENU);
            _listControllerProtector.Initialize(listItemParam, 0, 8, Decide, Cancel, Focus);
            _listControllerProtector.SetExtensionCallBack(LeftList, RightList);
            FinishMakeList("Protector");
        }

        /// <summary>
        /// Builds the material list. The two scrap ids get a total weight on their row in addition
        /// to their count.
        /// </summary>
        private IEnumerator MakeList_Material()
        {
            List<ItemEntityBase> list = UiUtils.GetInventoryHumanOther(MmItemHumanOther.OtherItemType.MATERIAL, true).ToList();
            int listCount = 0;
            int getCount = 0;
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                int count = Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId));
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName, isFocus: false, count);
                listControllerParameterItem.SetItem(item);
                listControllerParameterItem.SetSortValue(getCount, -1, -1, -1, -1);
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                // Only these two ids get a weight, taken from GameManager's all-scrap totals.
                // Other materials show just their count.
                if (item.ItemId == "HOID_IRON_SCRAP")
                {
                    listControllerParameterItem.SetWeight(Singleton<GameManager>.Instance.GetAllIronScrapWeight());
                }
                else if (item.ItemId == "HOID_HIGHTECH_SCRAP")
                {
                    listControllerParameterItem.SetWeight(Singleton<GameManager>.Instance.GetAllHighTechScrapWeight());
                }
                listItemParam.Add(listControllerParameterItem);
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            _listControllerMaterial.ClearSortType();
            _listControllerMaterial.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerMaterial.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.GET));
            _listControllerMaterial.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerMaterial.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerMaterial.SetMode(ListController.Mode.MAIN_MENU);
            _listControllerMaterial.Initialize(listItemParam, 0, 8, Decide, Cancel, Focus);
            _listControllerMaterial.SetExtensionCallBack(LeftList, RightList);
            FinishMakeList("Material");
        }

        /// <summary>
        /// Builds the valuables list from the VALUABLES category of other human items, with counts
        /// and acquisition-order sorting only.
        /// </summary>
        private IEnumerator MakeList_Valuables()
        {
            List<ItemEntityBase> list = UiUtils.GetInventoryHumanOther(MmItemHumanOther.OtherItemType.VALUABLES, true).ToList();
            int listCount = 0;
            int getCount = 0;
            List<ListControllerParameterItem> listItemParam = new List<ListControllerParameterItem>();
            foreach (ItemEntityBase item in list)
            {
                ListControllerParameterItem listControllerParameterItem = new ListControllerParameterItem();
                int count = Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId));
                listControllerParameterItem.Initialize(ListController.FactorType.NAME_ONLY, item.MasterData.PublicName, isFocus: false, count);
                listControllerParameterItem.SetItem(item);
                listControllerParameterItem.SetSortValue(getCount, -1, -1, -1, -1);
                listControllerParameterItem.SetSortText(item.MasterData.SortName, "", "", "", "");
                listControllerParameterItem.SetSeal(seal: true);
                getCount++;
                listItemParam.Add(listControllerParameterItem);
                if (listCount < 30)
                {
                    listCount++;
                    continue;
                }
                listCount = 0;
                yield return null;
            }
            if (listItemParam.Count == 0)
            {
                ListControllerParameterItem listControllerParameterItem2 = new ListControllerParameterItem();
                listControllerParameterItem2.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], isFocus: false, -1, -1, 0, informationFlg: true);
                listItemParam.Add(listControllerParameterItem2);
            }
            _listControllerValuables.ClearSortType();
            _listControllerValuables.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            _listControllerValuables.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.GET));
            _listControllerValuables.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY));
            _listControllerValuables.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerValuables.SetMode(ListController.Mode.MAIN_MENU);
            _listControllerValuables.Initialize(listItemParam, 0, 8, Decide, Cancel, Focus);
            _listControllerValuables.SetExtensionCallBack(LeftList, RightList);
            FinishMakeList("Valuables");
        }

        /// <summary>
        /// Passed to every list as the decide callback. With an empty body, confirming a row
        /// changes nothing in this menu.
        /// </summary>
        private void Decide(int id, ListControllerParameterItem parameterItem)
        {
        }

        /// <summary>
        /// Row-level cancel. Popping the history pushed by OnDecideSubMenu before moving back
        /// returns the cursor to the tab selector.
        /// </summary>
        private void Cancel(int id, ListControllerParameterItem parameterItem)
        {
            MenuCursor.Instance.MoveHistoryPop();
            MenuCursor.Instance.MoveBack();
        }

        /// <summary>
        /// Shared focus callback for every list except chassis. A row with an item fills the
        /// description panel. The empty-list placeholder, which never received SetItem, is the case
        /// the else branch covers. The guide and title are then refreshed for the focused list.
        /// </summary>
        private void Focus(int id, ListControllerParameterItem parameterItem)
        {
            if (parameterItem.GetItem() != null)
            {
                _itemMenuDescriptionController.Initialize(parameterItem.GetItem());
            }
            else
            {
                _itemMenuDescriptionController.HideAll();
            }
            // The guide switches to ITEM before the sort label is written, because
            // UpdateSortButtonGuide acts only under that layout.
            SetButtonGuide(ButtonGuideType.ITEM);
            UpdateSortButtonGuide();
            UpdateListTitle();
        }

        /// <summary>
        /// Any pending update is stopped before a new one starts, so only the last focused chassis
        /// is described when the cursor moves quickly through rows.
        /// </summary>
        private void FocusChassis(int id, ListControllerParameterItem parameterItem)
        {
            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
            }
            _updateCoroutine = StartCoroutine(VehicleParamUpdate(parameterItem));
        }

        /// <summary>
        /// Clears the description and then waits at least half a second of unscaled time before
        /// filling it. At 60 frames per second that is about 30 frames. Unscaled time keeps the
        /// wait working when the game's time scale is zero.
        /// </summary>
        private IEnumerator VehicleParamUpdate(ListControllerParameterItem parameterItem)
        {
            _itemMenuDescriptionController.HideAll();
            float paramUpdateWaitTime = 0f;
            while (paramUpdateWaitTime < 0.5f)
            {
                paramUpdateWaitTime += Time.unscaledDeltaTime;
                yield return null;
            }
            // After the wait, the same steps as Focus run for the chassis row that was focused
            // when this update started.
            if (parameterItem.GetItem() != null)
            {
                _itemMenuDescriptionController.Initialize(parameterItem.GetItem());
            }
            else
            {
                _itemMenuDescriptionController.HideAll();
            }
            SetButtonGuide(ButtonGuideType.ITEM);
            UpdateSortButtonGuide();
            UpdateListTitle();
        }

        /// <summary>
        /// Stops a pending chassis update first, so a delayed description cannot appear after the
        /// tab has changed. Back steps the current group to its previous list.
        /// </summary>
        private void LeftList()
        {
            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
            }
            _currentlistGroup.Back();
            AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
        }

        /// <summary>
        /// Group-level cancel registered in Init. It pops the history pushed on entry, returns the
        /// cursor to the tab selector and plays the cancel sound on the camera object.
        /// </summary>
        private void LeftList_Cancel()
        {
            MenuCursor.Instance.MoveHistoryPop();
            MenuCursor.Instance.MoveBack();
            AkSoundEngine.PostEvent("Play_Cansel", CamController.Instance.Camera.gameObject);
        }

        /// <summary>
        /// Same as LeftList but steps the current group forward with Next.
        /// </summary>
        private void RightList()
        {
            if (_updateCoroutine != null)
            {
                StopCoroutine(_updateCoroutine);
            }
            _currentlistGroup.Next();
            AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
        }

        /// <summary>
        /// Groups by master Id and keeps the first entity of each group. LINQ GroupBy yields groups
        /// in the order their keys first appear, so three copies of one chip become one row placed
        /// where the first copy was.
        /// </summary>
        private IEnumerable<ItemEntityBase> Deduplication(IEnumerable<ItemEntityBase> list)
        {
            return (from item in list
                    group item by item.MasterData.Id into itemGroup
                    select itemGroup.First());
        }

        /// <summary>
        /// Stops the builds, then plays the exit transition with input locked, runs Open's callback
        /// and returns the cursor. This is the override the base menu's hide path runs for this
        /// menu.
        /// </summary>
        protected override IEnumerator HideMenu()
        {
            // The report list is cleared first, so IsFinishInitialize turns false at once and the
            // decide handlers refuse to enter a list during the exit.
            _listMakeFinish.Clear();
            foreach (Coroutine coroutine in _listCoroutine)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }
            }
            // _nowLoading is cleared along with the handles, so the next Init starts a complete
            // new set of builds instead of reusing half-built lists.
            _listCoroutine.Clear();
            _nowLoading = false;
            MenuCursor.Instance.LockUserInput();
            yield return StartCoroutine(MenuOut());
            // The callback runs after the exit transition has finished and before the cursor moves
            // back and input is unlocked.
            this.aoz?.Invoke();
            MenuCursor.Instance.MoveBack();
            MenuCursor.Instance.UnlockUserInput();
        }

        /// <summary>
        /// Replaces the title with a single category word. The tab focus handlers use it when no
        /// list row is focused.
        /// </summary>
        private void InitListTitle(MessageType type)
        {
            _menuTitle.Clear();
            _menuTitle.Add(_createMessageDictionary[type]);
        }

        /// <summary>
        /// Builds a three-part title: category, then the current list's title, then its active sort
        /// name, for example vehicle, cannon, acquisition order descending. It depends on
        /// _currentlistGroup having been set by a tab focus.
        /// </summary>
        private void UpdateListTitle()
        {
            _menuTitle.Clear();
            if (_currentlistGroup == _listGroupHuman)
            {
                _menuTitle.Add(_createMessageDictionary[MessageType.HUMAN]);
            }
            else
            {
                _menuTitle.Add(_createMessageDictionary[MessageType.VEHICLE]);
            }
            _menuTitle.Add(_currentlistGroup.GetCurrentListTitle());
            _menuTitle.Add(_currentlistGroup.GetCurrentListController().GetNowSortName());
        }

        /// <summary>
        /// Does nothing when Load has not created the object yet. Deactivating the object also
        /// stops its coroutines in Unity, so _nowLoading is cleared to let the next Open rebuild
        /// the lists.
        /// </summary>
        public static void Deactivate()
        {
            if (_instanceGameObject != null)
            {
                if (_instance != null)
                {
                    _instance._nowLoading = false;
                }
                _instanceGameObject.SetActive(value: false);
            }
        }

        /// <summary>
        /// Runs whenever Unity creates the component, so the text lookups happen when the prefab is
        /// instantiated in Load. Every field that Init, the builds and SetButtonGuide read is
        /// therefore in place before Open is first called.
        /// </summary>
        public ItemMenu()
        {
            _listMakeFinish = new List<string>();
            _listCoroutine = new List<Coroutine>();
            Dictionary<MessageType, string> dictionary = new Dictionary<MessageType, string>();
            dictionary.Add(MessageType.LIST_COUNT_ZERO, TextUtils.GetMessage("ui_F00_00_0010"));
            dictionary.Add(MessageType.HUMAN, TextUtils.GetMessage("ui_000_00_0000"));
            dictionary.Add(MessageType.VEHICLE, TextUtils.GetMessage("ui_000_00_0001"));
            _createMessageDictionary = dictionary;
            Dictionary<ButtonGuideMessage, string> dictionary2 = new Dictionary<ButtonGuideMessage, string>();
            dictionary2.Add(ButtonGuideMessage.DECISION, TextUtils.GetMessage("ui_000_00_0086"));
            dictionary2.Add(ButtonGuideMessage.RETURN, TextUtils.GetMessage("ui_000_00_0087"));
            dictionary2.Add(ButtonGuideMessage.SORT, TextUtils.GetMessage("ui_000_00_0085"));
            _buttonGuideDictionary = dictionary2;
        }
    }
}
