/*
 * Runs the status screen where one character's weapons, protectors and accessories are viewed,
 * removed or swapped, and where the skill tree is entered. Open selects or instantiates the menu,
 * Setup binds a HumanEntity, and Init builds the sub-menu list, the list of switchable characters
 * and the cursor entry. ListController callbacks lead from a top-level entry to an equipped-slot
 * list and then to an inventory list, pushing and popping MenuCursor history and MenuTitle entries
 * in pairs. Equip asks Equip_Replacement, possibly through a dialog, and Equip_Run then changes
 * HumanEntity slots, with _currentEquipItem and _nextEquipItem carrying the selection between
 * steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Character;
using Pritavex.Item;
using Pritavex.Core;
using Pritavex.Master;

namespace Pritavex.UI.MainMenu
{
    public class StatusHumanMenu : MenuBase
    {
        /// <summary>
        /// Item id of the placeholder weapon that RefreshEquipList puts in row 0 when a non-dog
        /// human has both weapon slots empty; OnFunction1_Weapon_Remove refuses to remove an item
        /// with this id.
        /// </summary>
        private const string NOT_WEAPON = "HUMAN_WEAPON_SUDE";
        /// <summary>
        /// Holds the same id string as NOT_WEAPON, so a check against either constant matches the
        /// same item; OnFocusEquipMenu_Common uses it to give the placeholder the guide of an empty
        /// slot.
        /// </summary>
        private const string NOT_WEAPON_DOG = "HUMAN_WEAPON_SUDE";

        /// <summary>
        /// Prefab cached by Load from Resources; static, so it is looked up once and reused by
        /// every Open call that needs it.
        /// </summary>
        static GameObject statusHumanMenuPrefab;

        /// <summary>
        /// The single persistent menu object created by Load and kept inactive until Open uses it
        /// for MenuType.STATUS; Deactivate hides it again. Other menu types instantiate their own
        /// copies, which HideMenu destroys.
        /// </summary>
        static GameObject _instanceMainMenu;

        /// <summary>
        /// Most recently opened menu; Open writes it, OnDestroy clears it, and HideMenu reads its
        /// _menuType.
        /// </summary>
        static StatusHumanMenu _instance;
        /// <summary>Set by Open; runs once the menu has closed.</summary>
        private UnityAction _closeCallback;

        /// <summary>
        /// Cursor target that Init moves the cursor into when the menu opens.
        /// </summary>
        [SerializeField]
        MenuCursorTarget _subMenuDefaultCursorTarget;

        /// <summary>
        /// First of the three equipped-slot panels and three inventory panels; Init puts all six
        /// plus the skill tree into _allSubMenuList so HideAllSubMenu can leave exactly one of them
        /// visible.
        /// </summary>
        [SerializeField]
        GameObject _weaponEquipObj;

        [SerializeField]
        GameObject _protectorEquipObj;

        [SerializeField]
        GameObject _accessoryEquipObj;

        [SerializeField]
        GameObject _weaponListObj;

        [SerializeField]
        GameObject _protectorListObj;

        [SerializeField]
        GameObject _accessoryListObj;

        /// <summary>
        /// Skill tree prefab, instantiated once under _skillTreeRoot by Init and reused by later
        /// opens of the same menu object.
        /// </summary>
        [SerializeField]
        GameObject _skillTreePrefab;

        [SerializeField]
        Transform _skillTreeRoot;

        /// <summary>
        /// Live skill tree instance; null until the first Init.
        /// </summary>
        GameObject _skillTreeObj;

        /// <summary>
        /// Panels HideAllSubMenu works over, rebuilt on every Init.
        /// </summary>
        List<GameObject> _allSubMenuList;

        /// <summary>
        /// Parameter panel; UpdateParameter(false) shows the main-weapon view and
        /// UpdateParameterCengeItem previews a candidate item in a given slot.
        /// </summary>
        [SerializeField]
        StatusHumanData _humanData;

        /// <summary>
        /// Item description panel; filled by OnFocusDiscription_Show, emptied by HideAll and shown
        /// or hidden by Discription_Active_Switching.
        /// </summary>
        [SerializeField]
        StatusHumanDescription _discription;

        /// <summary>
        /// Cursor targets of the four top-level entries; in SHOP mode Init links weapon and
        /// accessory to each other directly and hides the skill entry.
        /// </summary>
        [SerializeField]
        MenuCursorTarget _subMenuWeapon;

        [SerializeField]
        MenuCursorTarget _subMenuProtector;

        [SerializeField]
        MenuCursorTarget _subMenuAccessory;

        [SerializeField]
        MenuCursorTarget _subMenuSkill;

        /// <summary>
        /// Hint for L/R character switching; SetChangeActive shows it only while switching is
        /// allowed.
        /// </summary>
        [SerializeField]
        GameObject _selectGuide;

        [SerializeField]
        TMPro.TextMeshProUGUI _textSelectGuideLeft;

        [SerializeField]
        TMPro.TextMeshProUGUI _textSelectGuideRight;

        /// <summary>
        /// Parents for confirmation dialogs; LoadInstance picks the caution one when asked and the
        /// normal one otherwise.
        /// </summary>
        [SerializeField]
        GameObject _dialogPosition_Normal;

        [SerializeField]
        GameObject _dialogPosition_Caution;

        /// <summary>
        /// How the menu was opened. STATUS reuses the persistent object from Load and survives
        /// closing; DECKUP and SHOP instantiate the IB prefab, use the IB dialog and are destroyed
        /// on close. SHOP also lists every human found in the master character list and uses the
        /// sub cursor history.
        /// </summary>
        public enum MenuType
        {
            STATUS,
            DECKUP,
            SHOP
        }

        /// <summary>
        /// Button hint bar with six slots, 0 to 5, rebuilt by SetButtonGuide.
        /// </summary>
        [SerializeField]
        ButtonGuide _buttonGuide;

        /// <summary>
        /// Keys into _buttonGuideDictionary for the label of each button hint.
        /// </summary>
        public enum ButtonGuideMessage
        {
            DECISION,
            RETURN,
            DESCRIPTION,
            REMOVE,
            SKILLGET,
            SORT
        }

        /// <summary>
        /// Layouts SetButtonGuide can apply; NONE blanks all six slots.
        /// </summary>
        public enum ButtonGuideType
        {
            CANCEL_ONLY,
            CANCEL_DECISION,
            SELECT_SKILL,
            SELECT_SKILL_TREE,
            EQUIP_NOT_ITEM,
            EQUIP_ITEM,
            INVENTORY,
            NONE
        }

        /// <summary>
        /// Layout last applied; SetButtonGuide skips redrawing when asked for the same one, and
        /// Init resets it to NONE so the first other request after opening always redraws.
        /// </summary>
        ButtonGuideType _currentButtonGuideType = ButtonGuideType.NONE;

        /// <summary>
        /// メニュー・タイトル
        /// </summary>
        public enum TitleType
        {
            TOP_HUMAN,
            TOP_DOG,
            WEAPON,
            PROTECTOR,
            ACCESSORY,
            SKILL,
            EQUIP
        }

        /// <summary>
        /// Breadcrumb title: InitMenuTitle leaves one entry, each sub-menu decision adds one,
        /// entering an inventory list adds two (the EQUIP title and a sort name), and each cancel
        /// removes what its matching decision added.
        /// </summary>
        [SerializeField, Header("メニュータイトル")]
        MenuTitle _menuTitle;

        /// <summary>
        /// Title texts are looked up once when the component is created, so this instance keeps the
        /// texts it got at that moment.
        /// </summary>
        Dictionary<TitleType, string> _menuTitleDictionary = new Dictionary<TitleType, string>()
        {
            {TitleType.TOP_HUMAN, TextUtils.GetMessage("ui_110_20_0000")},
            {TitleType.TOP_DOG, TextUtils.GetMessage("ui_110_20_0002")},
            {TitleType.WEAPON, TextUtils.GetMessage("ui_110_20_0004")},
            {TitleType.PROTECTOR, TextUtils.GetMessage("ui_110_20_0005")},
            {TitleType.ACCESSORY, TextUtils.GetMessage("ui_110_20_0006")},
            {TitleType.SKILL, TextUtils.GetMessage("ui_110_20_0001")},
            {TitleType.EQUIP, TextUtils.GetMessage("ui_110_00_0100")}
        };

        /// <summary>
        /// Equipped-slot lists; their GetChoiceFactorId gives the selected slot, which Equip_Run,
        /// UpdateEquipItem, Make_ListInventoryProtector and the cancel handlers use as the slot to
        /// change or reselect.
        /// </summary>
        [SerializeField, Header("リストコントローラ装備中武器")]
        ListController _listControllerEquipWeapon;

        [SerializeField, Header("リストコントローラ装備中防具")]
        ListController _listControllerEquipProtector;

        [SerializeField, Header("リストコントローラ装備中装飾品")]
        ListController _listControllerEquipAccessory;

        /// <summary>
        /// Inventory lists, rebuilt by RefreshInventoryList each time an equipped slot is chosen.
        /// </summary>
        [SerializeField, Header("リストコントローラ所持武器")]
        ListController _listControllerInventoryWeapon;

        [SerializeField, Header("リストコントローラ所持防具")]
        ListController _listControllerInventoryProtector;

        [SerializeField, Header("リストコントローラ所持装飾品")]
        ListController _listControllerInventoryAccessory;

        /// <summary>
        /// Character being shown; set by Setup and replaced when L/R switching moves to another
        /// member.
        /// </summary>
        HumanEntity _humanEntity;

        /// <summary>
        /// Item in the focused equipped slot, null for an empty slot; OnFocusDiscription_Show
        /// compares candidates against it and Equip_Replacement uses it to detect choosing the item
        /// already in that slot.
        /// </summary>
        ItemEntityBase _currentEquipItem = null;
        /// <summary>
        /// Item focused in the inventory list, set by UpdateEquipItem; this is the item Equip and
        /// Equip_Run put on.
        /// </summary>
        ItemEntityBase _nextEquipItem = null;

        /// <summary>
        /// True when the bound character's JobId equals Const.JOBID_NAME_DOG; a dog gets one weapon
        /// row, only the body protector row and one accessory row.
        /// </summary>
        bool _isDog = false;

        /// <summary>
        /// Loads the prefab and creates the persistent hidden menu object, each step only when not
        /// yet done, so repeated calls leave a single object. It must run before Open with
        /// MenuType.STATUS, which reads _instanceMainMenu.
        /// </summary>
        public static void Load()
        {
            if (statusHumanMenuPrefab == null)
            {
                statusHumanMenuPrefab = Resources.Load<GameObject>("Prefabs/Status/StatusHuman");
            }

            if (_instanceMainMenu == null)
            {
                var obj = GameObject.Instantiate(statusHumanMenuPrefab);
                obj.name = "UI_MAINMENU_STATUS_HUMAN";
                obj.SetActive(false);

                _instanceMainMenu = obj;
            }
        }

        /// <summary>
        /// Hides the persistent STATUS object if it exists; copies made for other menu types are
        /// not touched.
        /// </summary>
        public static void Deactivate()
        {
            if (_instanceMainMenu != null)
            {
                _instanceMainMenu.SetActive(false);
            }
        }

        /// <summary>
        /// Equipment category; selects which lists, handlers and HumanEntity slots the shared
        /// methods work on.
        /// </summary>
        public enum ItemType
        {
            WEAPON,
            PROTECTOR,
            ACCESSORY,
        }

        /// <summary>
        /// Assigned by Open before Setup and Init, which read it.
        /// </summary>
        MenuType _menuType;

        /// <summary>
        /// Input is locked for the whole setup and unlocked at the end, so no cursor action reaches
        /// a half-built menu. Order matters: _menuType and the callback are assigned before Setup
        /// and Init, and Setup binds the character before Init searches for it in the switch list.
        /// Returns the object stored in _instance.
        /// </summary>
        public static StatusHumanMenu Open(HumanEntity humanEntity, MenuType type, Transform root, UnityAction callback)
        {
            Singleton<MenuCursor>.Instance.LockUserInput();

            // STATUS reuses the object from Load, reparented under root, so Load must already have
            // run.
            if (type == MenuType.STATUS)
            {
                _instance = _instanceMainMenu.GetComponent<StatusHumanMenu>();
                _instance.transform.parent = root;
            }
            else if (type == MenuType.SHOP || type == MenuType.DECKUP)
            {
                _instance = Instantiate(Resources.Load<GameObject>("Prefabs/Status/StatusHumanIB"), root).GetComponent<StatusHumanMenu>();
            }
            else
            {
                // Reached only for a value outside the three MenuType members; loads the prefab on
                // demand and instantiates a fresh copy.
                if (statusHumanMenuPrefab == null)
                {
                    Load();
                }

                _instance = Instantiate(statusHumanMenuPrefab, root).GetComponent<StatusHumanMenu>();
            }


            // Starts in INIT with the canvas fully transparent; Init ends by switching to
            // OPERATION.
            _instance._state = MenuState.INIT;
            _instance.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            _instance.gameObject.SetActive(true);
            _instance._canvasGroup.alpha = 0f;

            _instance._menuRoot = root;
            _instance._closeCallback = callback;

            _instance._menuType = type;

            _instance.Setup(humanEntity);

            _instance.Init();

            Singleton<MenuCursor>.Instance.UnlockUserInput();

            return _instance;
        }

        /// <summary>
        /// 今表示しているボタンガイドを、指定されたタイプのボタンガイドに設定する
        /// </summary>
        /// <param name="type">ボタンガイドタイプ</param>
        public void SetButtonGuide(ButtonGuideType type)
        {
            // Maps a layout onto the six slots of _buttonGuide, filling used slots from
            // _buttonGuideDictionary with a controller icon and blanking the rest with empty
            // strings. Example: INVENTORY shows description (ZR), sort (X), return (B) and
            // decision (A) in slots 0 to 3 and clears 4 and 5; OnFocusInventoryList_Common then
            // replaces slot 1's text with the current sort name.
            if (_currentButtonGuideType != type)
            {
                _currentButtonGuideType = type;

                switch (type)
                {
                    case ButtonGuideType.CANCEL_ONLY:
                        _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                        _buttonGuide.InitializeElement(1, false, "", "");
                        _buttonGuide.InitializeElement(2, false, "", "");
                        _buttonGuide.InitializeElement(3, false, "", "");
                        _buttonGuide.InitializeElement(4, false, "", "");
                        _buttonGuide.InitializeElement(5, false, "", "");
                        break;
                    case ButtonGuideType.CANCEL_DECISION:
                        _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                        _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
                        _buttonGuide.InitializeElement(2, false, "", "");
                        _buttonGuide.InitializeElement(3, false, "", "");
                        _buttonGuide.InitializeElement(4, false, "", "");
                        _buttonGuide.InitializeElement(5, false, "", "");
                        break;
                    case ButtonGuideType.SELECT_SKILL:
                        _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                        _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.SKILLGET], UiUtils.IconType.TYPE_A, false);
                        _buttonGuide.InitializeElement(2, false, "", "");
                        _buttonGuide.InitializeElement(3, false, "", "");
                        _buttonGuide.InitializeElement(4, false, "", "");
                        _buttonGuide.InitializeElement(5, false, "", "");
                        break;
                    case ButtonGuideType.SELECT_SKILL_TREE:
                        _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                        _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
                        _buttonGuide.InitializeElement(2, false, "", "");
                        _buttonGuide.InitializeElement(3, false, "", "");
                        _buttonGuide.InitializeElement(4, false, "", "");
                        _buttonGuide.InitializeElement(5, false, "", "");
                        break;
                    case ButtonGuideType.EQUIP_NOT_ITEM:
                        _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                        _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
                        _buttonGuide.InitializeElement(2, false, "", "");
                        _buttonGuide.InitializeElement(3, false, "", "");
                        _buttonGuide.InitializeElement(4, false, "", "");
                        _buttonGuide.InitializeElement(5, false, "", "");
                        break;
                    case ButtonGuideType.EQUIP_ITEM:
                        _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.DESCRIPTION], UiUtils.IconType.TYPE_ZR, false);
                        _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.REMOVE], UiUtils.IconType.TYPE_Y, false);
                        _buttonGuide.InitializeElement(2, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                        _buttonGuide.InitializeElement(3, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
                        _buttonGuide.InitializeElement(4, false, "", "");
                        _buttonGuide.InitializeElement(5, false, "", "");
                        break;
                    case ButtonGuideType.INVENTORY:
                        _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.DESCRIPTION], UiUtils.IconType.TYPE_ZR, false);
                        _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X, false);
                        _buttonGuide.InitializeElement(2, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                        _buttonGuide.InitializeElement(3, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
                        _buttonGuide.InitializeElement(4, false, "", "");
                        _buttonGuide.InitializeElement(5, false, "", "");
                        break;
                    case ButtonGuideType.NONE:
                        _buttonGuide.InitializeElement(0, false, "", "");
                        _buttonGuide.InitializeElement(1, false, "", "");
                        _buttonGuide.InitializeElement(2, false, "", "");
                        _buttonGuide.InitializeElement(3, false, "", "");
                        _buttonGuide.InitializeElement(4, false, "", "");
                        _buttonGuide.InitializeElement(5, false, "", "");
                        break;
                }
            }
        }

        void InitMenuTitle()
        {
            // Clears the breadcrumb and puts back only the dog or human top title, so it is also
            // run after switching characters, which may move between a human and a dog.
            string titleName;

            if (_isDog)
            {
                titleName = _menuTitleDictionary[TitleType.TOP_DOG];
            }
            else
            {
                titleName = _menuTitleDictionary[TitleType.TOP_HUMAN];
            }

            _menuTitle.Clear();
            _menuTitle.Add(titleName);
        }

        /// <summary>
        /// Characters that L/R switching cycles through, built by Init; its order decides what next
        /// and previous mean.
        /// </summary>
        IReadOnlyList<HumanEntity> _listChangeCharacter;
        /// <summary>
        /// Index of _humanEntity within _listChangeCharacter.
        /// </summary>
        int _currentMenberIndex = 0;
        /// <summary>
        /// Whether L/R switching is enabled; see SetChangeActive.
        /// </summary>
        bool _canChange = false;

        void Init()
        {
            // Called by Open after Setup. Rebuilds the sub-menu list, builds the switch list,
            // finds the current character in it, sets the title and places the cursor, finishing
            // in OPERATION state.
            _currentButtonGuideType = ButtonGuideType.NONE;

            // PCによって「L1/R1」表記が変わる処理
            _textSelectGuideLeft.text = UiUtils.GetButtonIconName(UiUtils.IconType.TYPE_L);
            _textSelectGuideRight.text = UiUtils.GetButtonIconName(UiUtils.IconType.TYPE_R);

            // The skill tree survives between opens of the persistent STATUS object, so it is
            // created only the first time.
            if (_skillTreeObj == null)
            {
                _skillTreeObj = Instantiate(_skillTreePrefab);
                _skillTreeObj.transform.SetParent(_skillTreeRoot);
                _skillTreeObj.transform.localScale = Vector3.one;
            }

            _allSubMenuList = new List<GameObject>();
            _allSubMenuList.Add(_weaponEquipObj);
            _allSubMenuList.Add(_protectorEquipObj);
            _allSubMenuList.Add(_accessoryEquipObj);
            _allSubMenuList.Add(_weaponListObj);
            _allSubMenuList.Add(_protectorListObj);
            _allSubMenuList.Add(_accessoryListObj);
            _allSubMenuList.Add(_skillTreeObj);

            // In SHOP mode the skill entry is hidden and the cursor goes from weapon up to
            // accessory and from accessory down to weapon, stepping over it.
            if (_menuType == MenuType.SHOP)
            {
                _subMenuWeapon.Up = _subMenuAccessory;
                _subMenuAccessory.Down = _subMenuWeapon;

                _subMenuSkill.gameObject.SetActive(false);
            }

            if (_menuType == MenuType.SHOP)
            {
                // ショップは全ヒューマン/全ドッグを対象にする
                var humans = Singleton<GameManager>.Instance.GetAllHumanEntities();
                // The list follows the order of the master character list: for each master entry
                // the first human with the same PcId is added, and a human whose PcId has no
                // master entry is left out.
                var result = new List<HumanEntity>();
                foreach (var param in Singleton<MasterManager>.Instance.Characters.List)
                {
                    foreach (var human in humans)
                    {
                        if (param.PcId == human.PcId)
                        {
                            result.Add(human);
                            break;
                        }
                    }
                }
                _listChangeCharacter = result;
            }
            else
            {
                // Other modes cycle through the party members returned by
                // GetAllPartyMembers(true).
                _listChangeCharacter = Singleton<GameManager>.Instance.GetAllPartyMembers(true);
            }

            // Matches by reference; if the character is not in the list, _currentMenberIndex keeps
            // the value it already had.
            for (int i = 0; i < _listChangeCharacter.Count; ++i)
            {
                if (_humanEntity == _listChangeCharacter[i])
                {
                    _currentMenberIndex = i;
                    break;
                }
            }

            InitMenuTitle();

            MenuIn();

            // With a current target the cursor moves into the default target; otherwise the cursor
            // is reset to it.
            if (Singleton<MenuCursor>.Instance.Current) Singleton<MenuCursor>.Instance.MoveInto(_subMenuDefaultCursorTarget);
            else Singleton<MenuCursor>.Instance.ResetCurrent(_subMenuDefaultCursorTarget);

            _state = MenuState.OPERATION;
        }

        public void Setup(HumanEntity humanEntity, bool isSubWeapon = false)
        {
            // Binds the character and refreshes the parameter panel. It also records the HP_PLUS
            // skill step (-1 when not learned) and HpMax as the baseline RefreshParameter compares
            // against. isSubWeapon is not read.
            _humanEntity = humanEntity;
            _isDog = humanEntity.JobId == Const.JOBID_NAME_DOG;

            _humanData.SetUpParameter(_humanEntity);

            // HP増加チェック用
            var skillEntity = _humanEntity.GetLearnedSkill("HP_PLUS");
            previousHP_PLUS = skillEntity != null ? skillEntity.GetMasteringStep() : -1;
            previousHP_MAX = _humanEntity.HpMax;
        }

        /// <summary>
        /// 全サブメニューを一旦非表示にする
        /// </summary>
        /// <param name="obj">ここで指定したサブメニューのみ表示する</param>
        void HideAllSubMenu(GameObject obj = null)
        {
            // With obj given, every entry other than obj is deactivated and obj is activated, so
            // obj must be in _allSubMenuList to end up visible; with null all are deactivated.
            foreach (var subMenu in _allSubMenuList)
            {
                if (obj != null)
                {
                    if (subMenu == obj)
                    {
                        subMenu.SetActive(true);
                    }
                    else
                    {
                        subMenu.SetActive(false);
                    }
                }
                else
                {
                    subMenu.SetActive(false);
                }
            }
        }

        /// <summary>
        /// L/R handlers registered in MenuStart; they do nothing unless switching is enabled and
        /// there are at least two characters.
        /// </summary>
        void NextCharacter()
        {
            if (_canChange && _listChangeCharacter.Count > 1)
            {
                ChangeCharacter(true);
            }
        }

        void PrevCharacter()
        {
            if (_canChange && _listChangeCharacter.Count > 1)
            {
                ChangeCharacter(false);
            }
        }

        void ChangeCharacter(bool toForward)
        {
            // 音
            AkSoundEngine.PostEvent("Play_Tab", Singleton<CamController>.Instance.Camera.gameObject);

            // Steps the index with wraparound: with 3 characters, moving back from 0 gives
            // Mathf.Repeat(-1, 3) = 2 and moving forward from 2 gives 0. Setup then rebinds, the
            // focused target's OnFocus runs again so the visible sub-menu rebuilds for the new
            // character, and the title is reset.
            int move = toForward ? 1 : -1;
            _currentMenberIndex = (int)Mathf.Repeat(_currentMenberIndex + move, _listChangeCharacter.Count);

            Setup(_listChangeCharacter[_currentMenberIndex]);
            Singleton<MenuCursor>.Instance.Current.OnFocus.Invoke(Singleton<MenuCursor>.Instance.Current);

            InitMenuTitle();
        }

        public override void MenuStart()
        {
            // Hides the tab bar and registers PrevCharacter and NextCharacter for L/R; MenuEnd
            // pops the last listener and releases the hide request, so each start needs one
            // matching end.
            Singleton<UiTabManager>.Instance.RequestHideTab();
            Singleton<UiTabManager>.Instance.PushButtonDownLRInListener(PrevCharacter, NextCharacter);
			Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
        }

        public override void MenuEnd()
        {
            Singleton<UiTabManager>.Instance.ReleasetHideTab();
            Singleton<UiTabManager>.Instance.PopButtonDownLRInListenerForLast();
        }

        protected override void OnDestroy()
        {
            // Clears the static reference when a menu object is destroyed.
            if (_instance)
            {
                _instance = null;
            }
        }

        protected override IEnumerator HideMenu()
        {
            // Input is locked while MenuOut plays, then the close callback runs, the cursor
            // returns to its previous target and input is unlocked. Non-STATUS copies are
            // destroyed at the end; the STATUS object stays for reuse.
            _state = MenuState.CLOSE;

            Singleton<MenuCursor>.Instance.LockUserInput();
            yield return StartCoroutine(MenuOut());

            if (_closeCallback != null) _closeCallback();

            Singleton<MenuCursor>.Instance.MoveBack();
            Singleton<MenuCursor>.Instance.UnlockUserInput();

            if (_instance._menuType != MenuType.STATUS)
            {
                Destroy(this.gameObject);
            }
        }

        /// <summary>
        /// 操作対象サブメニューをそれぞれのカーソルターゲットオブジェクトにバックアップする
        /// </summary>
        void CursorBackup()
        {
            // SHOP uses the separate sub history; OnCancelEquipMenu_Common pops from the same one,
            // so push and pop must pick the same history for a given menu type.
            if (_menuType == MenuType.SHOP)
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPushSub();
            }
            else
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPush();
            }
        }

        void SetChangeActive(bool active)
        {
            // Enables switching and its hint only when active is true and there are at least two
            // characters; otherwise both are turned off.
            if (active && _listChangeCharacter.Count > 1)
            {
                _canChange = true;
                _selectGuide.SetActive(true);
            }
            else
            {
                _canChange = false;
                _selectGuide.SetActive(false);
            }
        }

        public void OnFocusSubMenu_Common(GameObject targetMenuObj)
        {
            // Shared focus handler for the four top-level entries: leaves just the target panel
            // visible, re-enables switching, restores the parameter panel, applies any pending HP
            // growth through RefreshParameter, clears the description and sets the return and
            // decision guide.
            HideAllSubMenu(targetMenuObj);

            SetChangeActive(true);

            _humanData.gameObject.SetActive(true);

            RefreshParameter();
            OnFocusDiscription_HideAll();

            SetButtonGuide(ButtonGuideType.CANCEL_DECISION);

            _menuTitle.SetVisible(true);
        }

        public void OnFocusSubMenu_Weapon()
        {
            // Each entry's focus handler runs the common part and then builds its own
            // equipped-slot list, so the list reflects the current character.
            OnFocusSubMenu_Common(_weaponEquipObj);
            Make_ListEquipWeapon();
        }

        public void OnFocusSubMenu_Protector()
        {
            OnFocusSubMenu_Common(_protectorEquipObj);
            Make_ListEquipProtector();
        }

        public void OnFocusSubMenu_Accessory()
        {
            OnFocusSubMenu_Common(_accessoryEquipObj);
            Make_ListEquipAccessory();
        }

        public void OnFocusSubMenu_Skill()
        {
            OnFocusSubMenu_Common(_skillTreeObj);
            // Passes the focused cursor target, the switch list and the current index so the skill
            // tree works on the same character selection.
            _skillTreeObj.GetComponent<SkillTopMenu>().Initialize(Singleton<MenuCursor>.Instance.Current, this, _listChangeCharacter, _currentMenberIndex, _menuTitle);
        }

        void OnDecideSubMenu_Common()
        {
            // Switching is turned off once the user goes inside a sub-menu; OnFocusSubMenu_Common
            // turns it back on after returning.
            SetChangeActive(false);
        }

        public void OnDecideSubMenu_Weapon()
        {
            // Moves the cursor into the equipped-slot list, pushes the history entry that
            // OnCancelEquipMenu_Common later pops, disables switching and adds the section title.
            Singleton<MenuCursor>.Instance.MoveInto(_listControllerEquipWeapon.gameObject.GetComponent<MenuCursorTarget>());
            CursorBackup();
            OnDecideSubMenu_Common();

            _menuTitle.Add(_menuTitleDictionary[TitleType.WEAPON]);

            _listControllerEquipWeapon.SetActive(true);
        }

        public void OnDecideSubMenu_Protector()
        {
            Singleton<MenuCursor>.Instance.MoveInto(_listControllerEquipProtector.gameObject.GetComponent<MenuCursorTarget>());
            CursorBackup();
            OnDecideSubMenu_Common();

            _menuTitle.Add(_menuTitleDictionary[TitleType.PROTECTOR]);

            _listControllerEquipProtector.SetActive(true);
        }

        public void OnDecideSubMenu_Accessory()
        {
            Singleton<MenuCursor>.Instance.MoveInto(_listControllerEquipAccessory.gameObject.GetComponent<MenuCursorTarget>());
            CursorBackup();
            OnDecideSubMenu_Common();

            _menuTitle.Add(_menuTitleDictionary[TitleType.ACCESSORY]);

            _listControllerEquipAccessory.SetActive(true);
        }

        public void OnDecideSubMenu_SkillTree()
        {
            // Reinitializes the skill tree with the extra true flag, hides the parameter panel and
            // adds the skill title; removing that title is left to the skill tree code, which
            // receives _menuTitle.
            _skillTreeObj.GetComponent<SkillTopMenu>().Initialize(Singleton<MenuCursor>.Instance.Current, this, _listChangeCharacter, _currentMenberIndex, _menuTitle, true);
            _humanData.gameObject.SetActive(false);

            _menuTitle.Add(_menuTitleDictionary[TitleType.SKILL]);
        }

        public void OnCancel_Common()
        {
            // Cancel on a top-level entry closes the whole menu.
            StartCoroutine(HideMenu());
        }

        void OnFocusEquipMenu_Common()
        {
            // Shows the focused slot's item and picks the guide: an empty slot or the placeholder
            // id gets return and decision only, a real item also gets description and remove.
            OnFocusDiscription_Show(_currentEquipItem);

            if (_currentEquipItem == null || _currentEquipItem.ItemId == NOT_WEAPON_DOG)
            {
                SetButtonGuide(ButtonGuideType.EQUIP_NOT_ITEM);
            }
            else
            {
                SetButtonGuide(ButtonGuideType.EQUIP_ITEM);
            }
        }

        void OnFocusEquipMenu_Weapon(int id)
        {
            // id is the row of the weapon slot list; row 1 is the sub weapon, so the parameter
            // panel switches to the sub weapon view there.
            _currentEquipItem = ((ListControllerParameterItem)listParamEquipWeapon[id]).GetItem();

            OnFocusEquipMenu_Common();

            bool isSubWeapon = id == 1;
            _humanData.UpdateParameter(isSubWeapon);
        }

        void OnFocusEquipMenu_Protector(int id)
        {
            _currentEquipItem = ((ListControllerParameterItem)listParamEquipProtector[id]).GetItem();

            OnFocusEquipMenu_Common();
        }

        void OnFocusEquipMenu_Accessory(int id)
        {
            _currentEquipItem = ((ListControllerParameterItem)listParamEquipAccessory[id]).GetItem();

            OnFocusEquipMenu_Common();
        }

        void OnDecideEquipMenu_Common()
        {
            // Adds two breadcrumb entries, the EQUIP title and the starting sort name;
            // OnCancelInventoryList_Common removes both.
            _menuTitle.Add(_menuTitleDictionary[TitleType.EQUIP]);

            _menuTitle.Add(UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
        }

        void OnDecideEquipMenu_Weapon(int id)
        {
            // Hides the equipped-slot panel and opens the inventory list for the same category; id
            // is not read.
            OnDecideEquipMenu_Common();

            _weaponEquipObj.SetActive(false);

            Make_ListInventoryWeapon();
        }

        void OnDecideEquipMenu_Protector(int id)
        {
            OnDecideEquipMenu_Common();

            _protectorEquipObj.SetActive(false);

            Make_ListInventoryProtector();
        }

        void OnDecideEquipMenu_Accessory(int id)
        {
            OnDecideEquipMenu_Common();

            _accessoryEquipObj.SetActive(false);

            Make_ListInventoryAccessory();
        }

        void OnFunction1_Weapon_Remove(int id)
        {
            // Ignores empty slots and the placeholder, then unequips the slot at row id, rebuilds
            // the list with that row still selected, and refreshes the parameter view for that
            // weapon slot and the dog's visible equipment.
            if (_currentEquipItem == null || _currentEquipItem.ItemId == NOT_WEAPON_DOG || _currentEquipItem.ItemId == NOT_WEAPON)
            {
                return;
            }

            // 音
            AkSoundEngine.PostEvent("Play_Equipment_Remove", Singleton<CamController>.Instance.Camera.gameObject);

            Remove(ItemType.WEAPON, id);
            RefreshEquipList(ItemType.WEAPON, id);

            _listControllerEquipWeapon.SetActive(true);

            _humanData.UpdateParameter(id == 1);

            RefreshDogVisual();
        }

        public void OnFunction1_Protector_Remove(int id)
        {
            // Only an empty slot is ignored here; Remove maps row id to a protector type, forcing
            // BODY for a dog.
            if (_currentEquipItem == null)
            {
                return;
            }

            // 音
            AkSoundEngine.PostEvent("Play_EquipmentCloth_Remove", Singleton<CamController>.Instance.Camera.gameObject);

            Remove(ItemType.PROTECTOR, id);
            RefreshEquipList(ItemType.PROTECTOR, id);

            _listControllerEquipProtector.SetActive(true);
            _humanData.UpdateParameter(false);
        
            RefreshDogVisual();
        }

        public void OnFunction1_Accessory_Remove(int id)
        {
            if (_currentEquipItem == null)
            {
                return;
            }

            // 音
            AkSoundEngine.PostEvent("Play_EquipmentCloth_Remove", Singleton<CamController>.Instance.Camera.gameObject);

            Remove(ItemType.ACCESSORY, id);
            RefreshEquipList(ItemType.ACCESSORY, id);

            _listControllerEquipAccessory.SetActive(true);
            _humanData.UpdateParameter(false);
        
            RefreshDogVisual();
        }

        public void OnCancelEquipMenu_Common(int id)
        {
            // Cancel from an equipped-slot list: drops the section title, resets the parameter
            // view and pops the history entry pushed by CursorBackup before moving the cursor
            // back. id is not read.
            _menuTitle.RemoveLastTitle();
            _humanData.UpdateParameter(false);

            if (_menuType == MenuType.SHOP)
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPopSub();
            }
            else
            {
                Singleton<MenuCursor>.Instance.MoveHistoryPop();
            }

            Singleton<MenuCursor>.Instance.MoveBack();
        }

        void UpdateEquipItem(ItemEntityBase item)
        {
            // Stores the focused inventory item and previews it in the slot selected in the active
            // category's equipped list. The first active inventory panel in weapon, protector,
            // accessory order decides the category.
            _nextEquipItem = item;

            if (_weaponListObj.activeSelf)
            {
                _humanData.UpdateParameterCengeItem(_nextEquipItem, _listControllerEquipWeapon.GetChoiceFactorId());
            }
            else if (_protectorListObj.activeSelf)
            {
                // A dog's protector list has a single row, so its preview always targets BODY.
                int protectorType = _isDog ? (int)HumanEntity.ProtectorType.BODY : _listControllerEquipProtector.GetChoiceFactorId();
                _humanData.UpdateParameterCengeItem(_nextEquipItem, protectorType);
            }
            else if (_accessoryListObj.activeSelf)
            {
                _humanData.UpdateParameterCengeItem(_nextEquipItem, _listControllerEquipAccessory.GetChoiceFactorId());
            }

            OnFocusDiscription_Show(_nextEquipItem);
        }

        void OnFocusInventoryList_Common(ListController listController)
        {
            // Uses GetNowSortName(1) as the text of guide slot 1 and GetNowSortName(0) as
            // breadcrumb entry 3, replacing the sort name that OnDecideEquipMenu_Common added.
            SetButtonGuide(ButtonGuideType.INVENTORY);
            _buttonGuide.SetTextGuide(1, listController.GetNowSortName(1));

            _menuTitle.Change(listController.GetNowSortName(0), 3);
        }

        void OnFocusInventoryList_Weapon(int id)
        {
            // id indexes the row data built by RefreshInventoryList for this category.
            var listParam = (ListControllerParameterItem)listParamInventoryWeapon[id];
            UpdateEquipItem(listParam.GetItem());

            OnFocusInventoryList_Common(_listControllerInventoryWeapon);
        }

        void OnFocusInventoryList_Protector(int id)
        {
            var listParam = (ListControllerParameterItem)listParamInventoryProtector[id];
            UpdateEquipItem(listParam.GetItem());

            OnFocusInventoryList_Common(_listControllerInventoryProtector);
        }

        void OnFocusInventoryList_Accessory(int id)
        {
            var listParam = (ListControllerParameterItem)listParamInventoryAccessory[id];
            UpdateEquipItem(listParam.GetItem());

            OnFocusInventoryList_Common(_listControllerInventoryAccessory);
        }

        void OnDecideInventoryList_Weapon(int id)
        {
            // A focused row without an item leaves _nextEquipItem null and is ignored. On a
            // confirmed equip the sound plays, the panel and dog visual refresh, and the cancel
            // handler returns to the equipped list; a declined dialog keeps the inventory list
            // open.
            if (_nextEquipItem == null)
            {
                return;
            }

            Equip(ItemType.WEAPON, (bool Reply) =>
            {
                if (Reply)
                {
                    // 音
                    AkSoundEngine.PostEvent("Play_Equipment", Singleton<CamController>.Instance.Camera.gameObject);
                    // メインの表示にする
                    _humanData.UpdateParameter(false);
                    RefreshDogVisual();
                    OnCancelInventoryList_Weapon(id);
                }
            });
        }

        void OnDecideInventoryList_Protector(int id)
        {
            if (_nextEquipItem == null)
            {
                return;
            }

            Equip(ItemType.PROTECTOR, (bool Reply) =>
            {
                if (Reply)
                {
                    // 音
                    AkSoundEngine.PostEvent("Play_EquipmentCloth", Singleton<CamController>.Instance.Camera.gameObject);

                    _humanData.UpdateParameter(false);
                    RefreshDogVisual();
                    OnCancelInventoryList_Protector(id);
                }
            });
        }

        void OnDecideInventoryList_Accessory(int id)
        {
            if (_nextEquipItem == null)
            {
                return;
            }

            Equip(ItemType.ACCESSORY, (bool Reply) =>
            {
                if (Reply)
                {
                    // 音
                    AkSoundEngine.PostEvent("Play_EquipmentCloth", Singleton<CamController>.Instance.Camera.gameObject);

                    _humanData.UpdateParameter(false);
                    RefreshDogVisual();
                    OnCancelInventoryList_Accessory(id);
                }
            });
        }

        void OnCancelInventoryList_Common()
        {
            // Resets the parameter view and removes the two breadcrumb entries added by
            // OnDecideEquipMenu_Common.
            _humanData.UpdateParameter(false);

            _menuTitle.RemoveLastTitle();
            _menuTitle.RemoveLastTitle();
        }

        void OnCancelInventoryList_Weapon(int id = -1)
        {
            // id はダミー
            OnCancelInventoryList_Common();

            _weaponListObj.SetActive(false);
            _weaponEquipObj.SetActive(true);
            RefreshEquipList(ItemType.WEAPON, _listControllerEquipWeapon.GetChoiceFactorId());

            _listControllerEquipWeapon.SetActive(true);
        }

        void OnCancelInventoryList_Protector(int id = -1)
        {
            // id はダミー
            OnCancelInventoryList_Common();

            _protectorListObj.SetActive(false);
            _protectorEquipObj.SetActive(true);
            RefreshEquipList(ItemType.PROTECTOR, _listControllerEquipProtector.GetChoiceFactorId());

            _listControllerEquipProtector.SetActive(true);
        }

        void OnCancelInventoryList_Accessory(int id = -1)
        {
            // id はダミー
            OnCancelInventoryList_Common();

            _accessoryListObj.SetActive(false);
            _accessoryEquipObj.SetActive(true);
            RefreshEquipList(ItemType.ACCESSORY, _listControllerEquipAccessory.GetChoiceFactorId());

            _listControllerEquipAccessory.SetActive(true);
        }

        void OnFocusDiscription_Show(ItemEntityBase item)
        {
            // Null hides the description; weapons and protectors are shown beside
            // _currentEquipItem for comparison. Any other item type throws, so only these two
            // kinds may reach this method.
            if (item == null)
            {
                _discription.HideAll();
            }
            else if (item is ItemHumanWeaponEntity)
            {
                _discription.SetUpWeapon(item, _currentEquipItem, null);
            }
            else if (item is ItemHumanProtectorEntity)
            {
                _discription.SetUpProtector(item, _currentEquipItem, null);
            }
            else
            {
                throw new Exception(item.MasterData.PublicName + " Not allowed type");
            }
        }

        void OnFocusDiscription_HideAll()
        {
            _discription.HideAll();
        }

        void Discription_Active_Switching(int id = -1)
        {
            // Flips the description panel's active state; it is registered as an extra list
            // callback, which is why it takes an id it never reads.
            if (_discription.gameObject.activeSelf)
            {
                _discription.gameObject.SetActive(false);
            }
            else
            {
                _discription.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Row data of the equipped-slot lists, rebuilt by RefreshEquipList; the focus handlers
        /// index into them by row.
        /// </summary>
        List<ListControllerParameterBase> listParamEquipWeapon;
        List<ListControllerParameterBase> listParamEquipProtector;
        List<ListControllerParameterBase> listParamEquipAccessory;

        /// <summary>
        /// 装備しているリストを更新します
        /// </summary>
        /// <param name="type"></param>
        /// <param name="select"></param>
        public void RefreshEquipList(ItemType type, int select = 0)
        {
            // select is the row to highlight after the rebuild. Rows follow slot order; an empty
            // slot becomes a row with no item and an empty name, and each row gets a slot label
            // from TextUtils.
            var itemList = new List<ItemEntityBase>();
            int rows;

            switch (type)
            {
                // 武器
                case ItemType.WEAPON:
                    {
                        var weapon1 = _humanEntity.GetWeapon(0);
                        var weapon2 = _humanEntity.GetWeapon(1);

                        // A human with both weapon slots empty gets the NOT_WEAPON placeholder in
                        // row 0 instead of an empty row; a dog keeps a null row.
                        if (_isDog == false && weapon1 == null && weapon2 == null)
                        {
                            weapon1 = ItemHumanWeaponEntity.Create(NOT_WEAPON);
                        }

                        itemList.Add(weapon1);

                        // A dog gets one weapon row, a human two, main then sub.
                        if (_isDog == false)
                        {
                            itemList.Add(weapon2);
                        }

                        // リストを作成
                        listParamEquipWeapon = new List<ListControllerParameterBase>();
                        var count = 0;
                        foreach (var item in itemList)
                        {
                            var param = new ListControllerParameterItem();

                            if (item == null)
                            {
                                // All weapon rows use EQUIP_WEAPON, so count does not change the
                                // category here.
                                param.Initialize(GetFactorType(ItemType.WEAPON, count), "");
                            }
                            else
                            {
                                param.SetItem(item);
                                param.Initialize(GetFactorType(item), item.MasterData.PublicName);
                            }

                            string itemName;
                            // Row 0 takes the first label and every later row the second.
                            if (count == 0)
                            {
                                itemName = TextUtils.GetMessage("ui_110_20_0050");
                            }
                            else
                            {
                                itemName = TextUtils.GetMessage("ui_110_20_0051");
                            }

                            param.SetBgName(itemName);

                            listParamEquipWeapon.Add(param);
                            ++count;
                        }

                        rows = _isDog ? 1 : 2;

                        //リスト設定
                        _listControllerEquipWeapon.SetMode(ListController.Mode.MAIN_MENU, false);
                        _listControllerEquipWeapon.Initialize(listParamEquipWeapon, select, rows, OnDecideEquipMenu_Weapon, OnCancelEquipMenu_Common, OnFocusEquipMenu_Weapon, OnFunction1_Weapon_Remove, null, Discription_Active_Switching);
                    }
                    break;

                // プロテクター
                case ItemType.PROTECTOR:
                    {
                        var protector_head = _humanEntity.GetProtectorHead();
                        var protector_body = _humanEntity.GetProtectorBody();
                        var protector_hand = _humanEntity.GetProtectorHand();
                        var protector_foot = _humanEntity.GetProtectorFoot();

                        // A human lists head, body, hand and foot; a dog lists only body.
                        if (_isDog == false)
                        {
                            itemList.Add(protector_head);
                        }

                        itemList.Add(protector_body);

                        if (_isDog == false)
                        {
                            itemList.Add(protector_hand);
                        }

                        if (_isDog == false)
                        {
                            itemList.Add(protector_foot);
                        }

                        // リストを作成
                        listParamEquipProtector = new List<ListControllerParameterBase>();
                        // count doubles as the protector type value passed to GetFactorType and as
                        // the label index. Starting at 1 for a dog gives its single body row the
                        // second label and the value 1.
                        var count = _isDog ? 1 : 0;
                        foreach (var item in itemList)
                        {
                            var param = new ListControllerParameterItem();

                            if (item == null)
                            {
                                param.Initialize(GetFactorType(ItemType.PROTECTOR, count), "");
                            }
                            else
                            {
                                param.SetItem(item);
                                param.Initialize(GetFactorType(item), item.MasterData.PublicName);
                            }

                            string itemName;
                            switch (count)
                            {
                                case 0:
                                    itemName = TextUtils.GetMessage("ui_110_20_0052");
                                    break;
                                case 1:
                                    itemName = TextUtils.GetMessage("ui_110_20_0053");
                                    break;
                                case 2:
                                    itemName = TextUtils.GetMessage("ui_110_20_0054");
                                    break;
                                case 3:
                                    itemName = TextUtils.GetMessage("ui_110_20_0055");
                                    break;
                                // A count past 3 labels the row "Error".
                                default:
                                    itemName = "Error";
                                    break;
                            }

                            param.SetBgName(itemName);

                            listParamEquipProtector.Add(param);
                            ++count;
                        }

                        rows = _isDog ? 1 : 4;

                        //リスト設定
                        _listControllerEquipProtector.SetMode(ListController.Mode.MAIN_MENU, false);
                        _listControllerEquipProtector.Initialize(listParamEquipProtector, select, rows, OnDecideEquipMenu_Protector, OnCancelEquipMenu_Common, OnFocusEquipMenu_Protector, OnFunction1_Protector_Remove, null, Discription_Active_Switching);
                    }
                    break;

                // アクセサリ
                case ItemType.ACCESSORY:
                    {
                        var accessory_1 = _humanEntity.GetProtectorAccessory(0);
                        var accessory_2 = _humanEntity.GetProtectorAccessory(1);

                        itemList.Add(accessory_1);

                        if (_isDog == false)
                        {
                            itemList.Add(accessory_2);
                        }

                        // リストを作成
                        listParamEquipAccessory = new List<ListControllerParameterBase>();
                        var count = 0;
                        foreach (var item in itemList)
                        {
                            var param = new ListControllerParameterItem();

                            if (item == null)
                            {
                                // Empty accessory rows always use EQUIP_ACCESSORY, since
                                // GetFactorType ignores the index for accessories.
                                param.Initialize(GetFactorType(ItemType.ACCESSORY), "");
                            }
                            else
                            {
                                param.SetItem(item);
                                param.Initialize(GetFactorType(item), item.MasterData.PublicName);
                            }

                            string itemName;
                            switch (count)
                            {
                                case 0:
                                    itemName = TextUtils.GetMessage("ui_110_20_0056");
                                    break;
                                case 1:
                                    itemName = TextUtils.GetMessage("ui_110_20_0057");
                                    break;
                                default:
                                    itemName = "Error";
                                    break;
                            }

                            param.SetBgName(itemName);

                            listParamEquipAccessory.Add(param);
                            ++count;
                        }

                        // The row count matches the slots listed: 1 for a dog, 2 for a human.
                        rows = _isDog ? 1 : 2;

                        //リスト設定
                        _listControllerEquipAccessory.SetMode(ListController.Mode.MAIN_MENU, false);
                        _listControllerEquipAccessory.Initialize(listParamEquipAccessory, select, rows, OnDecideEquipMenu_Accessory, OnCancelEquipMenu_Common, OnFocusEquipMenu_Accessory, OnFunction1_Accessory_Remove, null, Discription_Active_Switching);
                    }
                    break;
            }
        }

        /// <summary>
        /// Row data of the inventory lists, rebuilt by RefreshInventoryList; the inventory focus
        /// handlers index into them by row.
        /// </summary>
        List<ListControllerParameterBase> listParamInventoryWeapon;
        List<ListControllerParameterBase> listParamInventoryProtector;
        List<ListControllerParameterBase> listParamInventoryAccessory;

        /// <summary>
        /// インベントリリストを更新します
        /// </summary>
        /// <param name="type"></param>
        /// <param name="protectorType"></param>
        public void RefreshInventoryList(ItemType type, int protectorType = -1)
        {
            // Each entry of all_item_list becomes its own row with an ownership flag; the entries
            // of itemList are then grouped by master Id and one row per group is appended with a
            // stock count. For protectors, protectorType picks which body part to list.
            var itemList = new List<ItemEntityBase>();
            var all_item_list = new List<ItemEntityBase>();

            switch (type)
            {
                // 武器
                case ItemType.WEAPON:
                    {
                        itemList = UiUtils.GetInventoryHumanWeapon(_isDog, false, true).ToList(); // 装備出来る武器
                        all_item_list = UiUtils.GetInventoryHumanWeapon(_isDog, true, true).ToList(); // 所持武器

                        // リストを作成
                        listParamInventoryWeapon = new List<ListControllerParameterBase>();
                        var count = 0;
                        foreach (var item in all_item_list)
                        {
                            var param = new ListControllerParameterItem();

                            param.SetItem(item);
                            // isOwner marks rows whose item is worn by someone, as reported by
                            // IsOwner.
                            param.Initialize(GetFactorType(item), item.MasterData.PublicName, isOwner: IsOwner(item));
                            // Sort values A to D come from the weapon's attack, range, accuracy
                            // and critical rate, and E from count; the sort types registered below
                            // refer to these slots.
                            param.SetSortValue(
                                 ((ItemHumanWeaponEntity)item).MasterData.Attack,
                                (int)((ItemHumanWeaponEntity)item).MasterData.RangeDistance,
                                ((ItemHumanWeaponEntity)item).MasterData.Accuracy,
                                ((ItemHumanWeaponEntity)item).MasterData.CriticalRate,
                                count
                            );

                            param.SetSortText(item.MasterData.SortName);

                            listParamInventoryWeapon.Add(param);
                        }
                        ++count;

                        // 現在所持武器から装備している武器を抜いたので、データの重複排除を行う
                        var dedu_itemlist = Deduplication(itemList);
                        foreach (var item in dedu_itemlist)
                        {
                            var param = new ListControllerParameterItem();

                            param.SetItem(item);

                            // 所持数を計算して更新
                            int calcCount = GetItemCount(all_item_list.ToList(), item);
                            // The shown count is GameManager's count for the ItemId minus the
                            // entries already listed for that id. Example: a stock of 3 with 2
                            // matching entries in all_item_list shows 1; an id GameManager does
                            // not hold shows 0. FloorToInt rounds a fractional result down.
                            int itemCount = Singleton<GameManager>.Instance.HasItem(item.ItemId) ? Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId) - calcCount) : 0;

                            param.Initialize(GetFactorType(item), item.MasterData.PublicName, count: itemCount, isOwner: IsOwner(item));
                            param.SetSortValue(
                                ((ItemHumanWeaponEntity)item).MasterData.Attack,
                                (int)((ItemHumanWeaponEntity)item).MasterData.RangeDistance,
                                ((ItemHumanWeaponEntity)item).MasterData.Accuracy,
                                ((ItemHumanWeaponEntity)item).MasterData.CriticalRate,
                                count
                            );

                            param.SetSortText(item.MasterData.SortName);
                            ++count;
                            listParamInventoryWeapon.Add(param);
                        }

                        // アイテムが無い場合はボタン無効
                        if (listParamInventoryWeapon.Count == 0)
                        {
                            // The placeholder row uses the LIST_COUNT_ZERO text from
                            // _createMessageDictionary and is given no item.
                            var param = new ListControllerParameterItem();
                            param.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], false, -1, -1, 0, true);
                            listParamInventoryWeapon.Add(param);
                        }

                        //リスト設定　record取得
                        _listControllerInventoryWeapon.ClearSortType();
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryWeapon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryWeapon.SetMode(ListController.Mode.MAIN_MENU, false);
                        // Always starts at row 0 with 9 rows; no remove callback is passed for
                        // inventory rows.
                        _listControllerInventoryWeapon.Initialize(listParamInventoryWeapon, 0, 9, OnDecideInventoryList_Weapon, OnCancelInventoryList_Weapon, OnFocusInventoryList_Weapon, null, null, Discription_Active_Switching);
                    }
                    break;

                // プロテクター
                case ItemType.PROTECTOR:
                    {
                        // A dog only ever lists body protectors, whatever protectorType was
                        // passed.
                        if (_isDog)
                        {
                            protectorType = (int)HumanEntity.ProtectorType.BODY;
                        }

                        // protectorType comes from the selected row of the equipped protector
                        // list; a value matching none of the four cases leaves both lists empty,
                        // which ends in the placeholder row.
                        switch (protectorType)
                        {
                            // 頭
                            case (int)HumanEntity.ProtectorType.HEAD:
                                itemList = UiUtils.GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.HEAD, _isDog).ToList();
                                all_item_list = UiUtils.GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.HEAD, _isDog, true).ToList(); // 所持武器
                                break;

                            // 胴
                            case (int)HumanEntity.ProtectorType.BODY:
                                itemList = UiUtils.GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.BODY, _isDog).ToList();
                                all_item_list = UiUtils.GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.BODY, _isDog, true).ToList(); // 所持武器
                                break;

                            // 腕
                            case (int)HumanEntity.ProtectorType.ARM:
                                itemList = UiUtils.GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.ARM, _isDog).ToList();
                                all_item_list = UiUtils.GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.ARM, _isDog, true).ToList(); // 所持武器
                                break;

                            // 脚
                            case (int)HumanEntity.ProtectorType.LEG:
                                // The LEG slot lists master items of the FOOT type.
                                itemList = UiUtils.GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.FOOT, _isDog).ToList();
                                all_item_list = UiUtils.GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.FOOT, _isDog, true).ToList(); // 所持武器
                                break;
                        }

                        // リストを作成
                        listParamInventoryProtector = new List<ListControllerParameterBase>();
                        var count = 0;
                        foreach (var item in all_item_list)
                        {
                            var param = new ListControllerParameterItem();

                            param.SetItem(item);
                            param.Initialize(GetFactorType(item), item.MasterData.PublicName, isOwner: IsOwner(item));
                            // Protector sort values A to D are defence, accuracy growth, dodge
                            // rate and critical rate growth, with count as E.
                            param.SetSortValue(
                                ((ItemHumanProtectorEntity)item).MasterData.Defence,
                                ((ItemHumanProtectorEntity)item).MasterData.AccuracyGrowth,
                                ((ItemHumanProtectorEntity)item).MasterData.DodgeRate,
                                ((ItemHumanProtectorEntity)item).MasterData.CriticalRateGrowth,
                                count
                            );

                            param.SetSortText(item.MasterData.SortName);

                            listParamInventoryProtector.Add(param);
                        }
                        ++count;
                        var dedu_itemlist = Deduplication(itemList);
                        foreach (var item in dedu_itemlist)
                        {
                            var param = new ListControllerParameterItem();

                            param.SetItem(item);

                            // 所持数を計算して更新
                            int calcCount = GetItemCount(all_item_list.ToList(), item);
                            int itemCount = Singleton<GameManager>.Instance.HasItem(item.ItemId) ? Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId) - calcCount) : 0;

                            param.Initialize(GetFactorType(item), item.MasterData.PublicName, count: itemCount, isOwner: IsOwner(item));
                            param.SetSortValue(
                                ((ItemHumanProtectorEntity)item).MasterData.Defence,
                                ((ItemHumanProtectorEntity)item).MasterData.AccuracyGrowth,
                                ((ItemHumanProtectorEntity)item).MasterData.DodgeRate,
                                ((ItemHumanProtectorEntity)item).MasterData.CriticalRateGrowth,
                                count
                            );

                            param.SetSortText(item.MasterData.SortName);
                            ++count;
                            listParamInventoryProtector.Add(param);
                        }

                        // アイテムが無い場合はボタン無効
                        if (listParamInventoryProtector.Count == 0)
                        {
                            var param = new ListControllerParameterItem();
                            param.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], false, -1, -1, 0, true);
                            listParamInventoryProtector.Add(param);
                        }

                        //リスト設定
                        _listControllerInventoryProtector.ClearSortType();
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryProtector.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryProtector.SetMode(ListController.Mode.MAIN_MENU, false);
                        _listControllerInventoryProtector.Initialize(listParamInventoryProtector, 0, 9, OnDecideInventoryList_Protector, OnCancelInventoryList_Protector, OnFocusInventoryList_Protector, null, null, Discription_Active_Switching);
                    }
                    break;

                // アクセサリ
                case ItemType.ACCESSORY:
                    {
                        // Accessories are protector entities of the ACCE type, so the protector
                        // casts and sort values apply.
                        itemList = UiUtils.GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.ACCE, _isDog).ToList();
                        all_item_list = UiUtils.GetInventoryHumanProtector(MmItemHumanProtector.ProtectorType.ACCE, _isDog, true).ToList(); // 所持武器

                        // リストを作成
                        listParamInventoryAccessory = new List<ListControllerParameterBase>();
                        var count = 0;
                        foreach (var item in all_item_list)
                        {
                            var param = new ListControllerParameterItem();

                            param.SetItem(item);
                            param.Initialize(GetFactorType(item), item.MasterData.PublicName, isOwner: IsOwner(item));
                            param.SetSortValue(
                                ((ItemHumanProtectorEntity)item).MasterData.Defence,
                                ((ItemHumanProtectorEntity)item).MasterData.AccuracyGrowth,
                                ((ItemHumanProtectorEntity)item).MasterData.DodgeRate,
                                ((ItemHumanProtectorEntity)item).MasterData.CriticalRateGrowth,
                                count
                            );

                            param.SetSortText(item.MasterData.SortName);

                            listParamInventoryAccessory.Add(param);
                        }
                        ++count;
                        
                        var dedu_itemlist = Deduplication(itemList);
                        foreach (var item in dedu_itemlist)
                        {
                            var param = new ListControllerParameterItem();
                            param.SetItem(item);

                            // 所持数を計算して更新
                            int calcCount = GetItemCount(all_item_list.ToList(), item);
                            int itemCount = Singleton<GameManager>.Instance.HasItem(item.ItemId) ? Mathf.FloorToInt(Singleton<GameManager>.Instance.GetItemCount(item.ItemId) - calcCount) : 0;

                            param.Initialize(GetFactorType(item), item.MasterData.PublicName, count: itemCount, isOwner: IsOwner(item));
                            param.SetSortValue(
                                ((ItemHumanProtectorEntity)item).MasterData.Defence,
                                ((ItemHumanProtectorEntity)item).MasterData.AccuracyGrowth,
                                ((ItemHumanProtectorEntity)item).MasterData.DodgeRate,
                                ((ItemHumanProtectorEntity)item).MasterData.CriticalRateGrowth,
                                count
                            );

                            param.SetSortText(item.MasterData.SortName);
                            ++count;
                            listParamInventoryAccessory.Add(param);
                        }

                        // アイテムが無い場合はボタン無効
                        if (listParamInventoryAccessory.Count == 0)
                        {
                            var param = new ListControllerParameterItem();
                            param.Initialize(ListController.FactorType.NAME_ONLY, _createMessageDictionary[MessageType.LIST_COUNT_ZERO], false, -1, -1, 0, true);
                            listParamInventoryAccessory.Add(param);
                        }

                        //リスト設定
                        _listControllerInventoryAccessory.ClearSortType();
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ACCURACY, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DODGE, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.ASCENDING));
                        _listControllerInventoryAccessory.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CRITICAL, UiUtils.OrderType.DESCENDING));
                        _listControllerInventoryAccessory.SetMode(ListController.Mode.MAIN_MENU, false);
                        _listControllerInventoryAccessory.Initialize(listParamInventoryAccessory, 0, 9, OnDecideInventoryList_Accessory, OnCancelInventoryList_Accessory, OnFocusInventoryList_Accessory, null, null, Discription_Active_Switching);
                    }
                    break;
            }
        }

        void Equip(ItemType type, UnityAction<bool> completed)
        {
            // Holds the menu in SAFETY state while Equip_Replacement decides, possibly through a
            // dialog, then runs Equip_Run unless the outcome is CANCEL, reports true or false to
            // completed and returns to OPERATION. For an unworn item the callback runs at once,
            // inside this call.
            _state = MenuState.SAFETY;
            EquipType ret = EquipType.CANCEL;

            Equip_Replacement(type, (EquipType replacement_type) =>
            {
                ret = replacement_type;
                if (ret == EquipType.CANCEL)
                {
                    // 装備キャンセル
                    completed.Invoke(false);
                }
                else
                {
                    Equip_Run(ret, type);
                    completed.Invoke(true);
                }

                _state = MenuState.OPERATION;
            });
        }

        void Equip_Replacement(ItemType type, UnityAction<EquipType> callback)
        {
            // 他の人が持っているかチェック
            switch (IsOwner(_nextEquipItem))
            {
                // → 装備中
                case true:
                    var owner = GetOwner(_nextEquipItem);

                    //ダイアログの表示で使う
                    var ownerName = owner.PcId == Const.TARIS_PCID ? Singleton<GameManager>.Instance.PlayerName : owner.PublicName;
                    var humanName = _humanEntity.PcId == Const.TARIS_PCID ? Singleton<GameManager>.Instance.PlayerName : _humanEntity.PublicName;

                    // Selected weapon row, used only for weapons: row 0 picks the side-to-main
                    // message, row 1 the main-to-side message, and any other value throws.
                    var currWeaponId = _listControllerEquipWeapon.GetChoiceFactorId();

                    //　→ 装備中（装備対象者自身）
                    if (owner.EntityId == _humanEntity.EntityId)
                    {
                        // → 装備変更なし
                        if (_currentEquipItem == _nextEquipItem)
                        {
                            // The cursor target is saved before a dialog opens so
                            // CallBackDialog_Common can return to it.
                            backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                            // This notice is parented to the menu object itself rather than to the
                            // positions LoadInstance uses.
                            _commonDialogComponent = UiUtils.InstantiateCommonDialog(gameObject);
                            _commonDialogComponent.OpenOK("タイトル", GetMessageDialog(MessageType.EQUIPPED), () =>
                            {
                                CallBackDialog_Common();
                                
                                // 装備キャンセル
                                callback(EquipType.CANCEL);
                            });

                            break;
                        }

                        //　→ 装備変更あり
                        backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                        var param = new List<string>();
                        _commonDialogComponent = LoadInstance(false);
                        MessageType msg;
                        switch (type)
                        {
                            // 武器
                            case ItemType.WEAPON:
                                //　　（現在の武器と、武器入れ替え対象の武器）のID比較
                                if (currWeaponId == 0)
                                {
                                    msg = MessageType.REPLACEMENT_SIDE_TO_MAINE;
                                }
                                else if (currWeaponId == 1)
                                {
                                    msg = MessageType.REPLACEMENT_MAINE_TO_SIDE;
                                }
                                else
                                {
                                    throw new System.InvalidProgramException("存在しない武器枠");
                                }

                                // Weapon swap messages take only the item name; protector and
                                // accessory messages take the character name and then the item
                                // name.
                                param.Add(_nextEquipItem.MasterData.PublicName);
                                break;

                            // プロテクター、アクセサリ
                            case ItemType.PROTECTOR:
                            case ItemType.ACCESSORY:
                                msg = MessageType.REPLACEMENT_TO_SELF;
                                param.Add(humanName);
                                param.Add(_nextEquipItem.MasterData.PublicName);
                                break;

                            default:
                                throw new System.InvalidProgramException("未定義のメッセージタイプ");
                        }

                        _commonDialogComponent.OpenYesNo("タイトル", GetMessageDialog(msg, param), () =>
                        {
                            CallBackDialog_Common();
                            // 装備入れ替え / 対象者自身
                            callback(EquipType.EQUIP_REPLACEMENT_SELF);
                        }, () =>
                        {
                            CallBackDialog_Common();
                            // 装備キャンセル
                            callback(EquipType.CANCEL);
                        });
                    }
                    //　→ 装備中（装備対象者ではない）
                    else
                    {
                        backupCursorTarget = Singleton<MenuCursor>.Instance.Current;
                        
                        // Order matters for the REPLACEMENT text: owner name, item name, then the
                        // receiving character's name.
                        List<string> param2 = new List<string>();
                        param2.Add(ownerName);
                        param2.Add(_nextEquipItem.MasterData.PublicName);
                        param2.Add(humanName);

                        _commonDialogComponent = LoadInstance(false);

                        _commonDialogComponent.OpenYesNo("タイトル", GetMessageDialog(MessageType.REPLACEMENT, param2), () =>
                        {
                            CallBackDialog_Common();
                            //　装備入れ替え / 対象者以外
                            callback(EquipType.EQUIP_REPLACEMENT_OTHER);
                        }, () =>
                        {
                            CallBackDialog_Common();
                            // 装備キャンセル
                            callback(EquipType.CANCEL);
                        });
                    }

                    break;

                // → 未装備
                case false:
                    callback(EquipType.EQUIP);
                    break;
            }
        }

        void Equip_Run(EquipType equipType, ItemType type)
        {
            // The target slot comes from the selected row of the equipped list for the category;
            // for a dog the protector slot is BODY. Replacement cases first take the item off its
            // current owner, who is the current character for REPLACEMENT_SELF, and then equip it
            // on the current character.
            var equipPos1 = _listControllerEquipWeapon.GetChoiceFactorId();
            var equipPos2 = _listControllerEquipProtector.GetChoiceFactorId();
            var equipPos3 = _listControllerEquipAccessory.GetChoiceFactorId();

            // 犬の場合は身体
            if (_isDog)
            {
                equipPos2 = (int)HumanEntity.ProtectorType.BODY;
            }
            
            switch (equipType)
            {
                // → 装備
                case EquipType.EQUIP:
                    switch (type)
                    {
                        // 武器
                        case ItemType.WEAPON:
                            {
                                // equipPos1 is the selected weapon row, 0 main or 1 sub.
                                _humanEntity.EquipWeapon(equipPos1, _nextEquipItem as ItemHumanWeaponEntity);
                            }
                            break;

                        // プロテクター
                        case ItemType.PROTECTOR:
                            {
                                switch (equipPos2)
                                {
                                    // 頭
                                    case (int)HumanEntity.ProtectorType.HEAD:
                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.HEAD, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;

                                    // 身体
                                    case (int)HumanEntity.ProtectorType.BODY:
                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.BODY, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;

                                    // 腕
                                    case (int)HumanEntity.ProtectorType.ARM:
                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.ARM, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;

                                    // 脚
                                    case (int)HumanEntity.ProtectorType.LEG:
                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.LEG, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;
                                }
                            }
                            break;

                        // アクセサリ
                        case ItemType.ACCESSORY:
                            {
                                // Accessory row 0 maps to ACCESSORY_1 and row 1 to ACCESSORY_2;
                                // any other row equips nothing.
                                switch (equipPos3)
                                {
                                    // アクセサリ1
                                    case 0:
                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.ACCESSORY_1, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;

                                    // アクセサリ2
                                    case 1:
                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.ACCESSORY_2, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;
                                }
                            }
                            break;
                    }

                    break;

                // → 装備入れ替え / 対象者以外
                // → 装備入れ替え / 対象者自身
                case EquipType.EQUIP_REPLACEMENT_OTHER:
                case EquipType.EQUIP_REPLACEMENT_SELF:
                    var owner = GetOwner(_nextEquipItem);

                    switch (type)
                    {
                        // 武器
                        case ItemType.WEAPON:
                            {
                                var weapons = new List<ItemHumanWeaponEntity>();

                                weapons.Add(owner.GetWeapon(0));
                                weapons.Add(owner.GetWeapon(1));

                                // Weapons are matched by reference, and only the first slot
                                // holding the item is emptied.
                                for (var i = 0; i < weapons.Count; ++i)
                                {
                                    if (weapons[i] != null)
                                    {
                                        if (weapons[i] == _nextEquipItem as ItemHumanWeaponEntity)
                                        {
                                            owner.UnEquipWeapon(i);
                                            break;
                                        }
                                    }
                                }


                                _humanEntity.EquipWeapon(equipPos1, _nextEquipItem as ItemHumanWeaponEntity);
                            }
                            break;

                        // プロテクター
                        case ItemType.PROTECTOR:
                            {
                                switch (equipPos2)
                                {
                                    // 頭
                                    case (int)HumanEntity.ProtectorType.HEAD:
                                        // Protectors are matched by EntityId, and only the owner's
                                        // piece in the same part as the target slot is checked
                                        // before equipping.
                                        if (owner.GetProtectorHead().EntityId == (_nextEquipItem as ItemHumanProtectorEntity).EntityId)
                                        {
                                            owner.UnEquipProtector(HumanEntity.ProtectorType.HEAD);
                                        }

                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.HEAD, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;

                                    // 身体
                                    case (int)HumanEntity.ProtectorType.BODY:
                                        if (owner.GetProtectorBody().EntityId == (_nextEquipItem as ItemHumanProtectorEntity).EntityId)
                                        {
                                            owner.UnEquipProtector(HumanEntity.ProtectorType.BODY);
                                        }

                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.BODY, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;

                                    // 腕
                                    case (int)HumanEntity.ProtectorType.ARM:
                                        if (owner.GetProtectorHand().EntityId == (_nextEquipItem as ItemHumanProtectorEntity).EntityId)
                                        {
                                            owner.UnEquipProtector(HumanEntity.ProtectorType.ARM);
                                        }

                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.ARM, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;

                                    // 脚
                                    case (int)HumanEntity.ProtectorType.LEG:
                                        if (owner.GetProtectorFoot().EntityId == (_nextEquipItem as ItemHumanProtectorEntity).EntityId)
                                        {
                                            owner.UnEquipProtector(HumanEntity.ProtectorType.LEG);
                                        }

                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.LEG, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;
                                }
                            }
                            break;

                        // アクセサリ
                        case ItemType.ACCESSORY:
                            {
                                var accessory = new List<ItemHumanProtectorEntity>();

                                accessory.Add(owner.GetProtectorAccessory(0));
                                accessory.Add(owner.GetProtectorAccessory(1));

                                for (var i = 0; i < accessory.Count; ++i)
                                {
                                    if (accessory[i] != null)
                                    {
                                        // Accessories are matched by EntityId; ACCESSORY_1 + i
                                        // turns slot index 1 into the enum value that follows
                                        // ACCESSORY_1.
                                        if (accessory[i].EntityId == (_nextEquipItem as ItemHumanProtectorEntity).EntityId)
                                        {
                                            owner.UnEquipProtector(HumanEntity.ProtectorType.ACCESSORY_1 + i);
                                            break;
                                        }
                                    }
                                }

                                switch (equipPos3)
                                {
                                    // アクセサリ1
                                    case 0:
                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.ACCESSORY_1, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;

                                    // アクセサリ2
                                    case 1:
                                        _humanEntity.EquipProtector(HumanEntity.ProtectorType.ACCESSORY_2, _nextEquipItem as ItemHumanProtectorEntity);
                                        break;
                                }
                            }
                            break;
                    }
                    break;

                // → 装備キャンセル
                case EquipType.CANCEL:
                default:
                    break;
            }
        }

        void Remove(ItemType type, int id)
        {
            // Unequips the slot addressed by a row of the equipped list. Weapon rows 0 and 1 are
            // main and sub, protector rows are read as ProtectorType values (BODY for a dog), and
            // accessory rows 0 and 1 are the two accessory slots; any other id changes nothing.
            switch (type)
            {
                // 武器
                case ItemType.WEAPON:
                    switch (id) //武器リストの選択位置 = 装備位置と解釈する
                    {
                        // メイン
                        case 0:
                            _humanEntity.UnEquipWeapon(0);
                            break;

                        // サブ
                        case 1:
                            _humanEntity.UnEquipWeapon(1);
                            break;
                    }
                
                    break;

                // プロテクター
                case ItemType.PROTECTOR:
                    if (_isDog)
                    {
                        id = (int)HumanEntity.ProtectorType.BODY;
                    }

                    switch (id)
                    {
                        case (int)HumanEntity.ProtectorType.HEAD:
                            _humanEntity.UnEquipProtector(HumanEntity.ProtectorType.HEAD);
                            break;
                        case (int)HumanEntity.ProtectorType.BODY:
                            _humanEntity.UnEquipProtector(HumanEntity.ProtectorType.BODY);
                            break;
                        case (int)HumanEntity.ProtectorType.ARM:
                            _humanEntity.UnEquipProtector(HumanEntity.ProtectorType.ARM);
                            break;
                        case (int)HumanEntity.ProtectorType.LEG:
                            _humanEntity.UnEquipProtector(HumanEntity.ProtectorType.LEG);
                            break;
                    }
                
                    break;

                // アクセサリ
                case ItemType.ACCESSORY:
                    switch (id)
                    {
                        case 0:
                            _humanEntity.UnEquipProtector(HumanEntity.ProtectorType.ACCESSORY_1);
                            break;
                        case 1:
                            _humanEntity.UnEquipProtector(HumanEntity.ProtectorType.ACCESSORY_2);
                            break;
                    }
                
                    break;
            }
        }

        /// <summary>
        /// Baseline HP_PLUS step and HpMax, recorded by Setup and advanced by RefreshParameter.
        /// </summary>
        int previousHP_PLUS;

        int previousHP_MAX;

        public void RefreshParameter()
        {
            // HP増加はUI表示反映前に現在HP位置を保持しつつ増やす
            var skillEntity = _humanEntity.GetLearnedSkill("HP_PLUS");
            // Raises current HP by the growth in HpMax once the HP_PLUS step has risen since the
            // baseline, so the missing HP stays the same. Example: baseline HpMax 100, the step
            // rises and HpMax becomes 120, so Hp 80 becomes 100 and the baseline moves to the new
            // step and 120. A step that stays or drops changes nothing.
            var currHP_PLUS = skillEntity != null ? skillEntity.GetMasteringStep() : -1;

            if (previousHP_PLUS < currHP_PLUS)
            {
                _humanEntity.Hp = _humanEntity.Hp + (_humanEntity.HpMax - previousHP_MAX);
                previousHP_PLUS = currHP_PLUS;
                previousHP_MAX = _humanEntity.HpMax;
            }

            _humanData.UpdateParameter(false);
        }

        void Make_ListEquipWeapon()
        {
            // Each Make_ helper activates its panel before building the list; the inventory
            // helpers then also activate the list controller itself.
            _weaponEquipObj.SetActive(true);
            RefreshEquipList(ItemType.WEAPON);
        }

        void Make_ListInventoryWeapon()
        {
            _weaponListObj.SetActive(true);
            RefreshInventoryList(ItemType.WEAPON);
            _listControllerInventoryWeapon.SetActive(true);
        }

        void Make_ListEquipProtector()
        {
            _protectorEquipObj.SetActive(true);
            RefreshEquipList(ItemType.PROTECTOR);
        }

        void Make_ListInventoryProtector()
        {
            _protectorListObj.SetActive(true);
            // The protector inventory is filtered by the selected row of the equipped protector
            // list.
            RefreshInventoryList(ItemType.PROTECTOR, _listControllerEquipProtector.GetChoiceFactorId());
            _listControllerInventoryProtector.SetActive(true);
        }

        void Make_ListEquipAccessory()
        {
            _accessoryEquipObj.SetActive(true);
            RefreshEquipList(ItemType.ACCESSORY);
        }

        void Make_ListInventoryAccessory()
        {
            _accessoryListObj.SetActive(true);
            RefreshInventoryList(ItemType.ACCESSORY);
            _listControllerInventoryAccessory.SetActive(true);
        }

        /// <summary>
        /// listcontroller.factor用
        /// itemEntityForItemHumanWeaponEntity and ItemHumanProtectorEntity
        /// </summary>
        ListController.FactorType GetFactorType(ItemEntityBase itemEntity)
        {
            // Weapons map to EQUIP_WEAPON and protectors by their master Type, ACCE giving
            // EQUIP_ACCESSORY; any other entity or protector type throws.
            ListController.FactorType factorType;

            if (itemEntity is ItemHumanWeaponEntity)
            {
                factorType = ListController.FactorType.EQUIP_WEAPON;
            }
            else
            {
                if (itemEntity is ItemHumanProtectorEntity)
                {
                    switch (((ItemHumanProtectorEntity)itemEntity).MasterData.Type)
                    {
                        case MmItemHumanProtector.ProtectorType.HEAD:
                            factorType = ListController.FactorType.EQUIP_HEAD;
                            break;
                        case MmItemHumanProtector.ProtectorType.BODY:
                            factorType = ListController.FactorType.EQUIP_BODY;
                            break;
                        case MmItemHumanProtector.ProtectorType.ARM:
                            factorType = ListController.FactorType.EQUIP_ARM;
                            break;
                        case MmItemHumanProtector.ProtectorType.FOOT:
                            factorType = ListController.FactorType.EQUIP_FOOT;
                            break;
                        case MmItemHumanProtector.ProtectorType.ACCE:
                            factorType = ListController.FactorType.EQUIP_ACCESSORY;
                            break;
                        default:
                            throw new Exception("対象外のアイテム");
                    }
                }
                else
                {
                    throw new Exception("対象外のアイテム");
                }
            }

            return factorType;
        }

        /// <summary>
        /// listcontroller.factor用
        /// for equiplist
        /// </summary>
        ListController.FactorType GetFactorType(ItemType type, int index = -1)
        {
            // Used for empty rows; index matters only for protectors, where it is read as a
            // ProtectorType value and an unknown value throws.
            ListController.FactorType factorType;

            switch (type)
            {
                case ItemType.WEAPON:
                    factorType = ListController.FactorType.EQUIP_WEAPON;
                    break;
                case ItemType.PROTECTOR:
                    switch (index)
                    {
                        // 頭
                        case (int)HumanEntity.ProtectorType.HEAD:
                            factorType = ListController.FactorType.EQUIP_HEAD;
                            break;
                        // 身体
                        case (int)HumanEntity.ProtectorType.BODY:
                            factorType = ListController.FactorType.EQUIP_BODY;
                            break;
                        // 腕
                        case (int)HumanEntity.ProtectorType.ARM:
                            factorType = ListController.FactorType.EQUIP_ARM;
                            break;
                        // 脚
                        case (int)HumanEntity.ProtectorType.LEG:
                            factorType = ListController.FactorType.EQUIP_FOOT;
                            break;
                        default:
                            throw new Exception("indexが範囲外");
                    }
                    break;
                case ItemType.ACCESSORY:
                    factorType = ListController.FactorType.EQUIP_ACCESSORY;
                    break;
                default:
                    throw new Exception("未定義のItemType");
            }

            return factorType;
        }

        bool IsOwner(ItemEntityBase itemEntity)
        {
            // True when the item reports a non-null owner through HumanEntity.IHumanOwnership.
            // Only weapon and protector entities are accepted; other types throw, while GetOwner
            // returns null for them.
            bool ret;

            if (itemEntity is ItemHumanWeaponEntity)
            {
                ret = ((HumanEntity.IHumanOwnership)itemEntity).GetOwner() != null ? true : false;
            }
            else
            {
                if (itemEntity is ItemHumanProtectorEntity)
                {
                    ret = ((HumanEntity.IHumanOwnership)itemEntity).GetOwner() != null ? true : false;
                }
                else
                {
                    throw new Exception("対象外のアイテム");
                }
            }

            return ret;
        }

        HumanEntity GetOwner(ItemEntityBase itemEntity)
        {
            // Returns the wearer, or null for an unworn item or an item of another type.
            HumanEntity ret;

            if (itemEntity is ItemHumanWeaponEntity)
            {
                ret = ((HumanEntity.IHumanOwnership)itemEntity).GetOwner();
            }
            else
            {
                if (itemEntity is ItemHumanProtectorEntity)
                {
                    ret = ((HumanEntity.IHumanOwnership)itemEntity).GetOwner();
                }
                else
                {
                    ret = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// ダイアログが閉じられた際のcoomoncallback
        /// </summary>
        void CallBackDialog_Common()
        {
            // Returns the cursor to the target saved before the dialog and clears the saved
            // reference.
            Singleton<MenuCursor>.Instance.Move(backupCursorTarget);
           
            backupCursorTarget = null;
        }

        /// <summary>
        /// ダイアログのメッセージ作成本体
        /// </summary>
        string GetMessageDialog(MessageType type, List<string> param = null)
        {
            // Wraps each parameter in an orange colour tag, writing back into the caller's list,
            // then formats the text for type. Parameters read: three for REPLACEMENT, two for
            // REPLACEMENT_TO_SELF, one for each weapon swap, none for EQUIPPED; LIST_COUNT_ZERO
            // and any other type throw.
            string text;

            // params 用 color texttag
            if (param != null)
            {
                for (int i = 0; i < param.Count; i++)
                {
                    param[i] = TextUtils.InsertColorTag(param[i], UiUtils.ColorType.ORANGE);
                }
            }

            switch (type)
            {
                case MessageType.EQUIPPED:
                    text = _createMessageDictionary[type];
                    break;
                case MessageType.REPLACEMENT:
                    text = string.Format(_createMessageDictionary[type], param[0], param[1], param[2]);
                    break;
                case MessageType.REPLACEMENT_SIDE_TO_MAINE:
                    text = string.Format(_createMessageDictionary[type], param[0]);
                    break;
                case MessageType.REPLACEMENT_MAINE_TO_SIDE:
                    text = string.Format(_createMessageDictionary[type], param[0]);
                    break;
                case MessageType.REPLACEMENT_TO_SELF:
                    text = string.Format(_createMessageDictionary[type], param[0], param[1]);
                    break;
                default:
                    throw new Exception("定義されていないメッセージ");
            }

            return text;
        }
        /// <summary>
        /// Cursor target to restore after a dialog; null when none is pending.
        /// </summary>
        MenuCursorTarget backupCursorTarget;

        /// <summary>
        /// アイテムIDが被るものを削る
        /// </summary>
        IEnumerable<ItemEntityBase> Deduplication(IEnumerable<ItemEntityBase> list)
        {
            // Keeps the first item of each master Id; GroupBy yields groups in order of first
            // appearance, so survivors stay in source order. Example: ids A, B, A give A, B.
            return 
                    list.GroupBy(item => item.MasterData.Id) // グループ化する
                    .Select(group => group.First()); // 重複項目を削除する
        }

        int GetItemCount(List<ItemEntityBase> items, ItemEntityBase itemEntity)
        {
            // Counts entries sharing the item's ItemId; 0 when none match.
            var o = items.Where((entity) => entity.ItemId == itemEntity.ItemId);
            int rtn = o.Count();
            return rtn;
        }

        /// <summary>
        /// 整合性取りのためにドッグの装備画像変更反映をここでやる
        /// </summary>
        void RefreshDogVisual()
        {
            // When the shown character has JobId "DOG", refreshes the equipment on the scene
            // object of the party member at position BACK3, provided that member exists and is
            // present in the hierarchy; the object is cast to DogBrain to reach its DogBehavior.
            if (_humanEntity.JobId == "DOG")
            {
                var human = Singleton<GameManager>.Instance.GetPartyMenber((int)GameManager.Position.BACK3);
                if (human != null && Singleton<GameManager>.Instance.IsExistInHierarcy(human.PcId))
                {
                    var brain = Singleton<GameManager>.Instance.FindHumanGameObject(human) as DogBrain;
                    brain.GetComponent<DogBehavior>().RefreshEquipmentsAsync();
                }
            }
        }

        CommonDialog LoadInstance(bool IsCaution)
        {
            CommonDialog _commonDialogComponent;

            // Creates a confirmation dialog under the caution or normal position object; DECKUP
            // and SHOP get the IB variant, STATUS and any other value the regular one. The local
            // variable shadows the field of the same name, so only the caller's assignment sets
            // the field.
            GameObject root = IsCaution ? _dialogPosition_Caution : _dialogPosition_Normal;

            switch (_menuType)
            {
                case MenuType.STATUS:
                    _commonDialogComponent = UiUtils.InstantiateCommonDialog(root);
                    break;
                case MenuType.DECKUP:
                case MenuType.SHOP:
                    _commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(root);
                    break;
                default:
                    _commonDialogComponent = UiUtils.InstantiateCommonDialog(root);
                    break;
            }

            return _commonDialogComponent;
        }

        /// <summary>
        /// Dialog most recently opened by Equip_Replacement.
        /// </summary>
        CommonDialog _commonDialogComponent = null;

        /// <summary>
        /// Button hint labels, looked up once when the component is created.
        /// </summary>
        Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
        {
            {ButtonGuideMessage.DECISION, TextUtils.GetMessage("ui_000_00_0086")},
            {ButtonGuideMessage.RETURN, TextUtils.GetMessage("ui_000_00_0087")},
            {ButtonGuideMessage.DESCRIPTION, TextUtils.GetMessage("ui_000_00_0088")},
            {ButtonGuideMessage.REMOVE, TextUtils.GetMessage("ui_100_00_0014")},
            {ButtonGuideMessage.SKILLGET, TextUtils.GetMessage("ui_110_20_0030")},
            {ButtonGuideMessage.SORT, TextUtils.GetMessage("ui_000_00_0085")}
        };

        /// <summary>
        /// ダイアログメッセージタイプ
        /// </summary>
        public enum MessageType
        {
            /// <summary>
            /// Keys into _createMessageDictionary; GetMessageDialog formats every key except
            /// LIST_COUNT_ZERO, which RefreshInventoryList reads directly for the empty-list row.
            /// </summary>
            EQUIPPED,
            REPLACEMENT,
            REPLACEMENT_SIDE_TO_MAINE,          //無名型装備交換 左手持ち替え
            REPLACEMENT_MAINE_TO_SIDE,          //無名型装備交換 右手持ち替え
            REPLACEMENT_TO_SELF,
            LIST_COUNT_ZERO
        }

        /// <summary>
        /// Dialog and empty-list texts, looked up once per component; the replacement entries are
        /// format strings filled by GetMessageDialog.
        /// </summary>
        Dictionary<MessageType, string> _createMessageDictionary = new Dictionary<MessageType, string>()
        {
            {MessageType.LIST_COUNT_ZERO, TextUtils.GetMessage("ui_F00_00_0010")},          //所持アイテムが0個の場合
            {MessageType.EQUIPPED, TextUtils.GetMessage("ui_110_00_0080")},                 //装備済み 
            {MessageType.REPLACEMENT, TextUtils.GetMessage("ui_110_00_0081")},              //既に装備している人から奪う時
            {MessageType.REPLACEMENT_SIDE_TO_MAINE, TextUtils.GetMessage("ui_110_10_0081")},//無名型（人）
            {MessageType.REPLACEMENT_MAINE_TO_SIDE, TextUtils.GetMessage("ui_110_10_0082")},//無名型（人）
            {MessageType.REPLACEMENT_TO_SELF, TextUtils.GetMessage("ui_110_00_0082")}       //自身の武器を交換する場合
        };

        /// <summary>
        /// Outcome of Equip_Replacement passed to Equip_Run: CANCEL does nothing, EQUIP fills the
        /// slot directly, and both replacement values first take the item off its current owner.
        /// </summary>
        public enum EquipType
        {
            CANCEL,
            EQUIP,
            EQUIP_REPLACEMENT_OTHER,
            EQUIP_REPLACEMENT_SELF
        }
    }
}
