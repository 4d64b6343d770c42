/*
 * Runs a garage screen where the player picks a cannon, machine gun, SE weapon or engine from the
 * inventory, chooses a customization for it, confirms, pays and then sees a before-and-after
 * result. The customizations are a recipe-based replacement of the item, a reinforce step up or
 * down, a reset of the step, or applying one of three alloy items. A single ChangeStep state
 * machine drives the flow. SELECT_WEAPON rebuilds the four part lists, and SELECT_CUSTOM_TYPE
 * builds the option list for the chosen part. OPEN_DIALOG checks resources and asks for
 * confirmation, APPLY_CUSTOM changes or replaces the item and charges costs, and RESULT shows a
 * panel whose callback returns to an earlier step. The target entities, selected type, recipe and
 * price fields carry the selection from one step to the next: SelectWeapon clears them, and the
 * list handlers fill them.
 */
using System.Collections.Generic;
using System.Linq;
using Pritavex.Core;
using Pritavex.Character;
using Pritavex.Item;
using Pritavex.Master;
using Rewired;
using UnityEngine;
using UnityEngine.Events;
namespace Pritavex.UI.MainMenu
{
    public class WeaponCustomMenu : MenuBase
    {
        /// <summary>
        /// Set by Open to the newly created menu and cleared by OnDestroy.
        /// </summary>
        private static WeaponCustomMenu _instance;
        /// <summary>
        /// Maps each customization type to the message key of its row label in MakeCustomList,
        /// resolved through TextUtils.GetMessage. NONE has no entry, so indexing with it throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<WeaponCustomMenu.CustomType, string> _customNameDictionary = new Dictionary<WeaponCustomMenu.CustomType, string>()
        {
          {
            WeaponCustomMenu.CustomType.STRENGTHEN,
            "ui_230_10_0000"
          },
          {
            WeaponCustomMenu.CustomType.REINFORCEMENT,
            "ui_230_10_0001"
          },
          {
            WeaponCustomMenu.CustomType.WEIGHT_SAVE,
            "ui_230_10_0002"
          },
          {
            WeaponCustomMenu.CustomType.UNDO,
            "ui_230_10_0003"
          },
          {
            WeaponCustomMenu.CustomType.REMODELING_S,
            "ui_230_10_0004"
          },
          {
            WeaponCustomMenu.CustomType.REMODELING_M,
            "ui_230_10_0005"
          },
          {
            WeaponCustomMenu.CustomType.REMODELING_L,
            "ui_230_10_0006"
          }
        };
        /// <summary>
        /// Message keys used by SetEmptyWeaponParam for placeholder rows, by
        /// GetDialogWarningMessage for shortage and limit warnings, and by GetDialogMessage for the
        /// confirmation prefix of a STRENGTHEN dialog.
        /// </summary>
        private Dictionary<WeaponCustomMenu.MessageType, string> _customMessageDictionary = new Dictionary<WeaponCustomMenu.MessageType, string>()
        {
          {
            WeaponCustomMenu.MessageType.WEAPON_EMPTY,
            "ui_230_10_0010"
          },
          {
            WeaponCustomMenu.MessageType.ENGINE_EMPTY,
            "ui_230_10_0011"
          },
          {
            WeaponCustomMenu.MessageType.WEAPON_MAX,
            "ui_230_10_0012"
          },
          {
            WeaponCustomMenu.MessageType.MATERIAL_EMPTY,
            "ui_230_10_0013"
          },
          {
            WeaponCustomMenu.MessageType.MONEY_EMPTY,
            "ui_230_10_0014"
          },
          {
            WeaponCustomMenu.MessageType.IRON_SCRAP_EMPTY,
            "ui_230_10_0015"
          },
          {
            WeaponCustomMenu.MessageType.HIGHTECH_SCRAP_EMPTY,
            "ui_230_10_0016"
          },
          {
            WeaponCustomMenu.MessageType.REINFORCEMENT_MAX,
            "ui_230_10_0017"
          },
          {
            WeaponCustomMenu.MessageType.WEIGHT_SAVE_MAX,
            "ui_230_20_0032"
          },
          {
            WeaponCustomMenu.MessageType.CONFIRMATION,
            "ui_230_10_0019"
          }
        };
        /// <summary>
        /// Message keys that GetDialogMessage appends after the part name in the yes/no
        /// confirmation for the selected customization type. As with the name table, NONE has no
        /// key here.
        /// </summary>
        private Dictionary<WeaponCustomMenu.CustomType, string> _customDialogDictionary = new Dictionary<WeaponCustomMenu.CustomType, string>()
        {
          {
            WeaponCustomMenu.CustomType.STRENGTHEN,
            "ui_230_10_0020"
          },
          {
            WeaponCustomMenu.CustomType.REINFORCEMENT,
            "ui_230_10_0021"
          },
          {
            WeaponCustomMenu.CustomType.WEIGHT_SAVE,
            "ui_230_10_0022"
          },
          {
            WeaponCustomMenu.CustomType.UNDO,
            "ui_230_10_0023"
          },
          {
            WeaponCustomMenu.CustomType.REMODELING_S,
            "ui_230_10_0024"
          },
          {
            WeaponCustomMenu.CustomType.REMODELING_M,
            "ui_230_10_0025"
          },
          {
            WeaponCustomMenu.CustomType.REMODELING_L,
            "ui_230_10_0026"
          }
        };
        /// <summary>
        /// The rows behind the cannon tab. The decide and focus handlers index this list with the
        /// id the controller reports, so they rely on that id being the row's position in the
        /// parameters list copied from it.
        /// </summary>
        private List<WeaponCustomMenu.WeaponCustomListParam> _listCannonParam = new List<WeaponCustomMenu.WeaponCustomListParam>();
        private List<WeaponCustomMenu.WeaponCustomListParam> _listMachineGunParam = new List<WeaponCustomMenu.WeaponCustomListParam>();
        private List<WeaponCustomMenu.WeaponCustomListParam> _listSeParam = new List<WeaponCustomMenu.WeaponCustomListParam>();
        /// <summary>
        /// Engine rows, built by MakeEngineList with the same indexing contract as the weapon row
        /// lists.
        /// </summary>
        private List<WeaponCustomMenu.EngineCustomListParam> _listEngineParam = new List<WeaponCustomMenu.EngineCustomListParam>();
        /// <summary>
        /// Rows of the option list for the current target, rebuilt by MakeCustomList.
        /// GetCustomCostGold also reads prices from it when payment is made.
        /// </summary>
        private List<WeaponCustomMenu.CustomTypeListParam> _listCustomTypeParam = new List<WeaponCustomMenu.CustomTypeListParam>();
        /// <summary>
        /// Inspector-assigned list controllers: one for each part tab, plus one for the
        /// customization options.
        /// </summary>
        [Header("リストコントローラ：大砲")]
        [SerializeField]
        private ListController _listControllerCannon;
        [Header("リストコントローラ：機銃")]
        [SerializeField]
        private ListController _listControllerMachineGun;
        [Header("リストコントローラ：SE")]
        [SerializeField]
        private ListController _listControllerSe;
        [Header("リストコントローラ：エンジン")]
        [SerializeField]
        private ListController _listControllerEngine;
        [Header("リストコントローラ：メニュー")]
        [SerializeField]
        private ListController _listControllerCustomMenu;
        /// <summary>
        /// Groups the four part lists with their tab objects. Back and Next switch tabs, and Open
        /// reopens the tab saved in lastgroup.
        /// </summary>
        [Header("リストグループ")]
        [SerializeField]
        private ListControllerGroup _listGroup;
        /// <summary>
        /// Tab objects that Init pairs with their list controllers in the group.
        /// </summary>
        [Header("タブ：大砲")]
        [SerializeField]
        private GameObject _tabObjectCannon;
        [Header("タブ：機銃")]
        [SerializeField]
        private GameObject _tabObjectMachineGun;
        [Header("タブ：SE")]
        [SerializeField]
        private GameObject _tabObjectSE;
        [Header("タブ：Engine")]
        [SerializeField]
        private GameObject _tabObjectEngine;
        /// <summary>
        /// Refreshed when part selection opens and again after each payment.
        /// </summary>
        [Header("お金所持表示")]
        [SerializeField]
        private GarageMoneyPlate _moneyPlate;
        /// <summary>
        /// Shows the focused part in the lists, or a preview against the current state while an
        /// option is focused.
        /// </summary>
        [Header("兵器の詳細表示")]
        [SerializeField]
        private StatusVehicleDescription _statusVehicleDescription;
        /// <summary>
        /// Hidden during part selection and shown while the option list is open.
        /// </summary>
        [Header("素材ウィンドウ")]
        [SerializeField]
        private MaterialsPanel _materialsPanel;
        /// <summary>
        /// Shows the after and before state when a customization completes. Its GameObject must
        /// also carry a WeaponResultPanel, because ResultCustom fetches that component from it.
        /// </summary>
        [Header("リザルトウィンドウ")]
        [SerializeField]
        private StatusVehicleDescription _statusResultDescription;
        /// <summary>
        /// Prefab created by OpenMonsterList. It must contain a LibraryMonster at the child path
        /// LeftPanel/Library_Monster.
        /// </summary>
        [Header("素材を持っているモンスターリストのプレハブ")]
        [SerializeField]
        private GameObject _materialEnemyListObject;
        /// <summary>
        /// Must carry a PopUpMaterials component, which OpenMaterialMenu opens.
        /// </summary>
        [Header("素材選択ポップアップ")]
        [SerializeField]
        private GameObject _popUpSelectMaterial;
        /// <summary>
        /// Step last handed to ChangeStep. It is assigned after the step's handler has run, so a
        /// nested ChangeStep call inside a handler is overwritten by the outer step.
        /// </summary>
        private WeaponCustomMenu.CustomStep _customStep;
        /// <summary>
        /// The most recently created dialog; each new dialog replaces the reference.
        /// </summary>
        private CommonDialog _commonDialogComponent;
        /// <summary>
        /// Weapon chosen in a weapon tab. SelectWeapon clears it, and a decide handler sets it
        /// together with the engine target being left null.
        /// </summary>
        private ItemVehicleWeaponEntity _targetWeaponEntity;
        private ItemVehicleEngineEntity _targetEngineEntity;
        /// <summary>
        /// Recipe of the chosen STRENGTHEN row. Option rows of other types leave modifyRecipeParam
        /// unset, so choosing them stores null here.
        /// </summary>
        private MmWeaponRecipe.Param _targetRecipeParam;
        /// <summary>
        /// Snapshots for the result panel. _resultBeforeEntity is a clone taken before the change,
        /// and _resultEntity holds the changed item or a preview clone.
        /// </summary>
        private ItemEntityBase _resultEntity;
        private ItemEntityBase _resultBeforeEntity;
        /// <summary>
        /// Stays NONE until DecideMenu copies a row's type; ApplyCustom refuses to act on NONE.
        /// </summary>
        private WeaponCustomMenu.CustomType _selectedCustomType = WeaponCustomMenu.CustomType.NONE;
        /// <summary>
        /// Price copied from the chosen row. For every type except STRENGTHEN,
        /// CheckMaterialInInventory compares gold against it.
        /// </summary>
        private int _selectedCustomCommnandPrice;
        /// <summary>
        /// Tab index saved when a part is chosen, so returning to part selection reopens the same
        /// tab. It starts at 0, the first tab added in Init.
        /// </summary>
        private int lastgroup = 0;
        /// <summary>
        /// Guide texts are resolved once, when the component instance is constructed, not each time
        /// a guide is shown.
        /// </summary>
        private Dictionary<WeaponCustomMenu.ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<WeaponCustomMenu.ButtonGuideMessage, string>()
        {
          {
            WeaponCustomMenu.ButtonGuideMessage.DECISION,
            TextUtils.GetMessage("ui_000_00_0086")
          },
          {
            WeaponCustomMenu.ButtonGuideMessage.RETURN,
            TextUtils.GetMessage("ui_000_00_0087")
          },
          {
            WeaponCustomMenu.ButtonGuideMessage.SORT,
            TextUtils.GetMessage("ui_000_00_0085")
          },
          {
            WeaponCustomMenu.ButtonGuideMessage.DESCRIPTION,
            TextUtils.GetMessage("ui_230_00_0000")
          }
        };
        [SerializeField]
        private ButtonGuide _buttonGuide;
        /// <summary>
        /// Starts at CANCEL_ONLY, the enum's zero value, so a first request for CANCEL_ONLY would
        /// return early without filling the slots. Init asks for NONE first.
        /// </summary>
        private WeaponCustomMenu.ButtonGuideType _currentButtonGuideType;
        [SerializeField]
        private MenuTitle _menuTitle;
        /// <summary>
        /// Breadcrumb texts. The part entries use the same message keys as the list headers in
        /// SetListTitle.
        /// </summary>
        private Dictionary<WeaponCustomMenu.MenuTitleType, string> _menuTitleDictionary = new Dictionary<WeaponCustomMenu.MenuTitleType, string>()
        {
          {
            WeaponCustomMenu.MenuTitleType.TOP,
            TextUtils.GetMessage("ui_230_00_0001")
          },
          {
            WeaponCustomMenu.MenuTitleType.CANNON,
            TextUtils.GetMessage("ui_000_00_0053")
          },
          {
            WeaponCustomMenu.MenuTitleType.MACHINE_GUN,
            TextUtils.GetMessage("ui_000_00_0054")
          },
          {
            WeaponCustomMenu.MenuTitleType.SE,
            TextUtils.GetMessage("ui_000_00_0055")
          },
          {
            WeaponCustomMenu.MenuTitleType.ENGINE,
            TextUtils.GetMessage("ui_000_00_0045")
          }
        };
        /// <summary>
        /// The monster list instance while it is open; CancelMonsterList destroys it.
        /// </summary>
        private GameObject _monsterSelect;
        /// <summary>
        /// Loads the WeaponCustom prefab from Resources, instantiates it under root, stores it as
        /// the static instance and wires the root and hide callback into fields inherited from
        /// MenuBase. Init then builds the lists and enters part selection. The menu starts fully
        /// transparent, with alpha 0, and user input is locked for the whole build and unlocked
        /// only after Init returns.
        /// </summary>
        public static WeaponCustomMenu Open(Transform root, UnityAction callback)
        {
            Singleton<MenuCursor>.Instance.LockUserInput();
            WeaponCustomMenu._instance = Object.Instantiate<GameObject>( Resources.Load<GameObject>("Prefabs/Garage/WeaponCustom"), root).GetComponent<WeaponCustomMenu>();
            WeaponCustomMenu._instance._canvasGroup.alpha = 0.0f;
            WeaponCustomMenu._instance._menuRoot = root;
            WeaponCustomMenu._instance._onHideComplete = callback;
            WeaponCustomMenu._instance.Init();
            Singleton<MenuCursor>.Instance.UnlockUserInput();
            return WeaponCustomMenu._instance;
        }
        /// <summary>
        /// Fills the six button-guide slots for the requested layout and returns early when that
        /// layout is already shown. The slot positions are fixed per layout. The focus handlers
        /// later overwrite slot 1's text while CUSTOM is active, so moving the sort entry to
        /// another slot would also need the SetTextGuide calls changed.
        /// </summary>
        public void SetButtonGuide(WeaponCustomMenu.ButtonGuideType type)
        {
            if (this._currentButtonGuideType == type)
                return;
            this._currentButtonGuideType = type;
            switch (type)
            {
                case WeaponCustomMenu.ButtonGuideType.CANCEL_ONLY:
                    this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[WeaponCustomMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                    this._buttonGuide.InitializeElement(1, false, "", "", false);
                    this._buttonGuide.InitializeElement(2, false, "", "", false);
                    this._buttonGuide.InitializeElement(3, false, "", "", false);
                    this._buttonGuide.InitializeElement(4, false, "", "", false);
                    this._buttonGuide.InitializeElement(5, false, "", "", false);
                    break;
                case WeaponCustomMenu.ButtonGuideType.CANCEL_DECISION:
                    this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[WeaponCustomMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                    this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[WeaponCustomMenu.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
                    this._buttonGuide.InitializeElement(2, false, "", "", false);
                    this._buttonGuide.InitializeElement(3, false, "", "", false);
                    this._buttonGuide.InitializeElement(4, false, "", "", false);
                    this._buttonGuide.InitializeElement(5, false, "", "", false);
                    break;
                // Slot 1 holds the sort hint here; the part-list focus handlers replace its text
                // with the controller's GetNowSortName(1).
                case WeaponCustomMenu.ButtonGuideType.CUSTOM:
                    this._buttonGuide.InitializeElement(0, false, "", "", false);
                    this._buttonGuide.InitializeElement(1, true, this._buttonGuideDictionary[WeaponCustomMenu.ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X, false);
                    this._buttonGuide.InitializeElement(2, true, this._buttonGuideDictionary[WeaponCustomMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                    this._buttonGuide.InitializeElement(3, true, this._buttonGuideDictionary[WeaponCustomMenu.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
                    this._buttonGuide.InitializeElement(4, false, "", "", false);
                    this._buttonGuide.InitializeElement(5, false, "", "", false);
                    break;
                // Shown while a STRENGTHEN row is focused: it adds the Y-button description entry
                // in slot 0 and leaves slot 1 empty.
                case WeaponCustomMenu.ButtonGuideType.UPGRADE:
                    this._buttonGuide.InitializeElement(0, true, this._buttonGuideDictionary[WeaponCustomMenu.ButtonGuideMessage.DESCRIPTION], UiUtils.IconType.TYPE_Y, false);
                    this._buttonGuide.InitializeElement(1, false, "", "", false);
                    this._buttonGuide.InitializeElement(2, true, this._buttonGuideDictionary[WeaponCustomMenu.ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                    this._buttonGuide.InitializeElement(3, true, this._buttonGuideDictionary[WeaponCustomMenu.ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
                    this._buttonGuide.InitializeElement(4, false, "", "", false);
                    this._buttonGuide.InitializeElement(5, false, "", "", false);
                    break;
                // Clears every slot. Init starts with this layout, before any list has reported
                // focus.
                case WeaponCustomMenu.ButtonGuideType.NONE:
                    this._buttonGuide.InitializeElement(0, false, "", "", false);
                    this._buttonGuide.InitializeElement(1, false, "", "", false);
                    this._buttonGuide.InitializeElement(2, false, "", "", false);
                    this._buttonGuide.InitializeElement(3, false, "", "", false);
                    this._buttonGuide.InitializeElement(4, false, "", "", false);
                    this._buttonGuide.InitializeElement(5, false, "", "", false);
                    break;
            }
        }
        /// <summary>
        /// Sets the header of each part list; the option list gets no header here.
        /// </summary>
        private void SetListTitle()
        {
            this._listControllerCannon.SetTitle(TextUtils.GetMessage("ui_000_00_0053"));
            this._listControllerMachineGun.SetTitle(TextUtils.GetMessage("ui_000_00_0054"));
            this._listControllerSe.SetTitle(TextUtils.GetMessage("ui_000_00_0055"));
            this._listControllerEngine.SetTitle(TextUtils.GetMessage("ui_000_00_0045"));
        }
        /// <summary>
        /// Builds the menu in a fixed order. It fades in, empties the guide, sets the breadcrumb to
        /// top then cannon, moves the cursor into the cannon list and pushes cursor history. Next
        /// it builds all four lists, adds the current sort name as a third breadcrumb, registers
        /// the tabs and enters SELECT_WEAPON. The cursor history push here is matched by the
        /// MoveHistoryPop in each part list's cancel handler.
        /// </summary>
        private void Init()
        {
            this.MenuIn();
            this.SetButtonGuide(WeaponCustomMenu.ButtonGuideType.NONE);
            this._menuTitle.Clear();
            this._menuTitle.Add(this._menuTitleDictionary[WeaponCustomMenu.MenuTitleType.TOP]);
            this._menuTitle.Add(this._menuTitleDictionary[WeaponCustomMenu.MenuTitleType.CANNON]);
            Singleton<MenuCursor>.Instance.MoveInto(this._listControllerCannon.gameObject.GetComponent<MenuCursorTarget>());
            Singleton<MenuCursor>.Instance.MoveHistoryPush();
            this.SetListTitle();
            // The lists are built before being added to the group; SelectWeapon rebuilds them once
            // more when the first step starts.
            this.MakeCannonList();
            this.MakeMachineGunList();
            this.MakeSeList();
            this.MakeEngineList();
            // Third breadcrumb entry. The focus handlers replace entry 2 with the sort name, and
            // tab switching replaces entry 1 with the tab title.
            this._menuTitle.Add(this._listControllerCannon.GetNowSortName(0));
            this._listGroup.Initialize(null);
            // Tabs are registered in cannon, machine gun, SE, engine order. The group index saved
            // in lastgroup and opened by SelectWeapon refers to this sequence.
            this._listGroup.AddListGroup(this._listControllerCannon, this._tabObjectCannon);
            this._listGroup.AddListGroup(this._listControllerMachineGun, this._tabObjectMachineGun);
            this._listGroup.AddListGroup(this._listControllerSe, this._tabObjectSE);
            this._listGroup.AddListGroup(this._listControllerEngine, this._tabObjectEngine);
            this._moneyPlate.Initialize();
            // Part selection opens tab lastgroup, which is still 0 at this point.
            this.ChangeStep(WeaponCustomMenu.CustomStep.SELECT_WEAPON);
        }
        /// <summary>
        /// Turns on automatic button sounds in the shared cursor while this menu runs.
        /// </summary>
        public override void MenuStart()
        {
            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
        }
        public override void MenuEnd()
        {
        }
        /// <summary>
        /// Clears the static reference when one is set. The bool cast uses Unity's object test,
        /// which is false for both null and destroyed objects.
        /// </summary>
        protected override void OnDestroy()
        {
            if (!(bool)_instance)
                return;
            WeaponCustomMenu._instance = null;
        }
        /// <summary>
        /// Starts MenuBase's HideMenu coroutine, which closes the whole screen.
        /// </summary>
        public void OnCancel_Common()
        {
            this.StartCoroutine(this.HideMenu());
        }
        public void OnCancel_MoveBack()
        {
            Singleton<MenuCursor>.Instance.MoveBack();
        }
        /// <summary>
        /// Runs the handler for the requested step and then records the step. A step with no case
        /// here, such as WAIT_DIALOG, only updates _customStep. Because the record comes last,
        /// ApplyCustom's inner move to RESULT is overwritten when the outer call stores
        /// APPLY_CUSTOM.
        /// </summary>
        private void ChangeStep(WeaponCustomMenu.CustomStep step)
        {
            switch (step)
            {
                case WeaponCustomMenu.CustomStep.SELECT_WEAPON:
                    this.SelectWeapon();
                    break;
                case WeaponCustomMenu.CustomStep.SELECT_CUSTOM_TYPE:
                    this.SelectMenu();
                    break;
                case WeaponCustomMenu.CustomStep.OPEN_DIALOG:
                    this.OpenDialog();
                    break;
                case WeaponCustomMenu.CustomStep.APPLY_CUSTOM:
                    this.ApplyCustom();
                    break;
                case WeaponCustomMenu.CustomStep.RESULT:
                    this.ResultCustom();
                    break;
            }
            this._customStep = step;
        }
        /// <summary>
        /// Returns to part selection and discards all selection state, so any later step must be
        /// reached again through a decide handler. The money plate is refreshed, the option list is
        /// hidden, and the four lists are rebuilt from the inventory. The saved tab is reopened,
        /// and the materials and result panels are hidden.
        /// </summary>
        private void SelectWeapon()
        {
            this._targetWeaponEntity = null;
            this._targetEngineEntity = null;
            this._targetRecipeParam = null;
            this._resultEntity = null;
            this._resultBeforeEntity = null;
            this._selectedCustomType = WeaponCustomMenu.CustomType.NONE;
            this._moneyPlate.UpdateMoneyAndScrap();
            this._listControllerCustomMenu.gameObject.SetActive(false);
            // Rebuilt on each return so that rows reflect inventory changes from the last
            // customization, such as the source item removed by a STRENGTHEN swap.
            this.MakeCannonList();
            this.MakeMachineGunList();
            this.MakeSeList();
            this.MakeEngineList();
            this._listGroup.Open(lastgroup);
            this._materialsPanel.SetVisible(false);
            this._statusResultDescription.HideAll();
        }
        /// <summary>
        /// Builds the options for the current target and swaps the part tabs out for the option
        /// list. MakeCustomList deactivates the option list's GameObject at its end, so the
        /// reactivation here must follow the build.
        /// </summary>
        private void SelectMenu()
        {
            this.MakeCustomList();
            this._listGroup.SetVisible(false);
            this._listControllerCustomMenu.gameObject.SetActive(true);
            this._listControllerCustomMenu.SetActive(true);
            this._materialsPanel.SetVisible(true);
        }
        /// <summary>
        /// Checks the selected customization against the inventory. With no shortages it opens a
        /// yes/no dialog: Yes leads to APPLY_CUSTOM, and No returns to the option list. With any
        /// shortage it opens a caution dialog with a single warning, whose close also returns to
        /// the option list.
        /// </summary>
        private void OpenDialog()
        {
            List<WeaponCustomMenu.WarningType> warningTypeList = this.CheckMaterialInInventory();
            if (warningTypeList.Count == 0)
            {
                string message = this.GetDialogMessage();
                this._commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(this.gameObject);
                this._commonDialogComponent.OpenYesNo("", message, new CommonDialog.Callback(this.DialogYes), new CommonDialog.Callback(this.DialogNo));
            }
            else
            {
                string dialogWarningMessage = this.GetDialogWarningMessage(warningTypeList);
                this._commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(this.gameObject);
                // The caution has only one callback, DialogNo, which rebuilds the option list so
                // labels and red markings reflect the current inventory.
                this._commonDialogComponent.OpenCaution("", dialogWarningMessage, new CommonDialog.Callback(this.DialogNo));
            }
        }
        /// <summary>
        /// Confirmation accepted: the change is applied and paid in APPLY_CUSTOM.
        /// </summary>
        private void DialogYes()
        {
            this.ChangeStep(WeaponCustomMenu.CustomStep.APPLY_CUSTOM);
        }
        /// <summary>
        /// Goes back to the option list for the same target, rebuilding it through SelectMenu.
        /// </summary>
        private void DialogNo()
        {
            this.ChangeStep(WeaponCustomMenu.CustomStep.SELECT_CUSTOM_TYPE);
        }
        /// <summary>
        /// Applies the selected customization to the chosen weapon or engine, with the weapon
        /// checked first, then charges costs and shows the result. With no target or a NONE type it
        /// only logs a warning and stays in the current screen state, with nothing paid. Each
        /// branch stores a pre-change clone in _resultBeforeEntity before touching the item, so the
        /// result panel can compare the two.
        /// </summary>
        private void ApplyCustom()
        {
            if (this._targetWeaponEntity == null && this._targetEngineEntity == null)
            {
                Debug.LogWarning("ApplyCustom Target is Null.");
            }
            else
            {
                if (this._selectedCustomType == WeaponCustomMenu.CustomType.NONE)
                {
                    Debug.LogWarning("ApplyCustom Type is NONE.");
                    return;
                }
                switch (this._selectedCustomType)
                {
                    // A STRENGTHEN creates a new item from the recipe with
                    // WeaponRecipe.CreateExecute, using count 1, the source's rarity and the
                    // source item. It copies the source's three alloy counts onto the new item
                    // through the ApplyModAlloy methods and swaps it in for the source.
                    // _resultEntity is a clone of the source given the recipe's WeaponId, not the
                    // object CreateExecute returned.
                    case WeaponCustomMenu.CustomType.STRENGTHEN:
                        if (this._targetWeaponEntity != null)
                        {
                            this._resultBeforeEntity = this._targetWeaponEntity.Clone(null);
                            this._resultEntity = this._targetWeaponEntity.Clone(this._targetRecipeParam.WeaponId);
                            ItemVehicleWeaponEntity vehicleWeaponEntity = (ItemVehicleWeaponEntity)WeaponRecipe.CreateExecute(this._targetRecipeParam.RecipeId, 1, this._targetWeaponEntity.Rarity, this._targetWeaponEntity);
                            vehicleWeaponEntity.ApplyModAlloyS(this._targetWeaponEntity.ModAlloyS);
                            vehicleWeaponEntity.ApplyModAlloyM(this._targetWeaponEntity.ModAlloyM);
                            vehicleWeaponEntity.ApplyModAlloyL(this._targetWeaponEntity.ModAlloyL);
                            this.EquipCustomWeapon(vehicleWeaponEntity);
                        }
                        else if (this._targetEngineEntity != null)
                        {
                            this._resultBeforeEntity = this._targetEngineEntity.Clone(null);
                            this._resultEntity = this._targetEngineEntity.Clone(this._targetRecipeParam.WeaponId);
                            ItemVehicleEngineEntity vehicleEngineEntity = (ItemVehicleEngineEntity)WeaponRecipe.CreateExecute(this._targetRecipeParam.RecipeId, 1, this._targetEngineEntity.Rarity, this._targetEngineEntity);
                            vehicleEngineEntity.ApplyModAlloyS(this._targetEngineEntity.ModAlloyS);
                            vehicleEngineEntity.ApplyModAlloyM(this._targetEngineEntity.ModAlloyM);
                            vehicleEngineEntity.ApplyModAlloyL(this._targetEngineEntity.ModAlloyL);
                            this.EquipCustomEngine(vehicleEngineEntity);
                        }
                        break;
                    // Changes the target in place, so _resultEntity and the target are the same
                    // object. For example, ReinforceStep 2 becomes Reinforce(3). No reachability
                    // test is made here; CheckMaterialInInventory turned an unreachable step into
                    // a REINFORCEMENT_MAX warning before the dialog could be confirmed.
                    case WeaponCustomMenu.CustomType.REINFORCEMENT:
                        if (this._targetWeaponEntity != null)
                        {
                            this._resultBeforeEntity = this._targetWeaponEntity.Clone(null);
                            int reinforceStep1 = this._targetWeaponEntity.ReinforceStep + 1;
                            this._targetWeaponEntity.Reinforce(reinforceStep1);
                            this._resultEntity = this._targetWeaponEntity;
                            this.UpdateVehicleSp();
                            break;
                        }
                        if (this._targetEngineEntity == null)
                            break;
                        this._resultBeforeEntity = this._targetEngineEntity.Clone(null);
                        int reinforceStep2 = this._targetEngineEntity.ReinforceStep + 1;
                        this._targetEngineEntity.Reinforce(reinforceStep2);
                        this._resultEntity = this._targetEngineEntity;
                        this.UpdateVehicleSp();
                        break;
                    // Lowers the step by one, so ReinforceStep 0 becomes Reinforce(-1). Whether
                    // that is accepted was decided earlier by CanReinforceableTo in
                    // CheckMaterialInInventory, which otherwise reports WEIGHT_SAVE_MAX.
                    case WeaponCustomMenu.CustomType.WEIGHT_SAVE:
                        if (this._targetWeaponEntity != null)
                        {
                            this._resultBeforeEntity = this._targetWeaponEntity.Clone(null);
                            int step1 = this._targetWeaponEntity.ReinforceStep - 1;
                            this._targetWeaponEntity.Reinforce(step1);
                            this._resultEntity = this._targetWeaponEntity;
                            this.UpdateVehicleSp();
                            break;
                        }
                        if (this._targetEngineEntity == null)
                            break;
                        this._resultBeforeEntity = this._targetEngineEntity.Clone(null);
                        int step2 = this._targetEngineEntity.ReinforceStep - 1;
                        this._targetEngineEntity.Reinforce(step2);
                        this._resultEntity = this._targetEngineEntity;
                        this.UpdateVehicleSp();
                        break;
                    // Resets the step to 0. MakeCustomList offers this row only when the target's
                    // step is not already 0.
                    case WeaponCustomMenu.CustomType.UNDO:
                        if (this._targetWeaponEntity != null)
                        {
                            this._resultBeforeEntity = this._targetWeaponEntity.Clone(null);
                            int step1 = 0;
                            this._targetWeaponEntity.Reinforce(step1);
                            this._resultEntity = this._targetWeaponEntity;
                            this.UpdateVehicleSp();
                            break;
                        }
                        if (this._targetEngineEntity == null)
                            break;
                        this._resultBeforeEntity = this._targetEngineEntity.Clone(null);
                        int step2_1 = 0;
                        this._targetEngineEntity.Reinforce(step2_1);
                        this._resultEntity = this._targetEngineEntity;
                        this.UpdateVehicleSp();
                        break;
                    // Applies one S alloy to the target in place. PayGoldAndMaterials then removes
                    // one S alloy item from the inventory; the M and L cases follow the same
                    // pattern.
                    case WeaponCustomMenu.CustomType.REMODELING_S:
                        if (this._targetWeaponEntity != null)
                        {
                            this._resultBeforeEntity = this._targetWeaponEntity.Clone(null);
                            this._targetWeaponEntity.ApplyModAlloyS(1);
                            this._resultEntity = this._targetWeaponEntity;
                            this.UpdateVehicleSp();
                            break;
                        }
                        if (this._targetEngineEntity == null)
                            break;
                        this._resultBeforeEntity = this._targetEngineEntity.Clone(null);
                        this._targetEngineEntity.ApplyModAlloyS(1);
                        this._resultEntity = this._targetEngineEntity;
                        this.UpdateVehicleSp();
                        break;
                    case WeaponCustomMenu.CustomType.REMODELING_M:
                        if (this._targetWeaponEntity != null)
                        {
                            this._resultBeforeEntity = this._targetWeaponEntity.Clone(null);
                            this._targetWeaponEntity.ApplyModAlloyM(1);
                            this._resultEntity = this._targetWeaponEntity;
                            this.UpdateVehicleSp();
                            break;
                        }
                        if (this._targetEngineEntity == null)
                            break;
                        this._resultBeforeEntity = this._targetEngineEntity.Clone(null);
                        this._targetEngineEntity.ApplyModAlloyM(1);
                        this._resultEntity = this._targetEngineEntity;
                        this.UpdateVehicleSp();
                        break;
                    case WeaponCustomMenu.CustomType.REMODELING_L:
                        if (this._targetWeaponEntity != null)
                        {
                            this._resultBeforeEntity = this._targetWeaponEntity.Clone(null);
                            this._targetWeaponEntity.ApplyModAlloyL(1);
                            this._resultEntity =  this._targetWeaponEntity;
                            this.UpdateVehicleSp();
                            break;
                        }
                        if (this._targetEngineEntity == null)
                            break;
                        this._resultBeforeEntity = this._targetEngineEntity.Clone(null);
                        this._targetEngineEntity.ApplyModAlloyL(1);
                        this._resultEntity = this._targetEngineEntity;
                        this.UpdateVehicleSp();
                        break;
                }
                // Payment runs after the switch for every type, once a target and a type were
                // present, and is followed by a money refresh and a sound event posted on the
                // camera object.
                this.PayGoldAndMaterials();
                this._moneyPlate.UpdateMoneyAndScrap();
                AkSoundEngine.PostEvent("Play_Remodering_VW", Singleton<CamController>.Instance.Camera.gameObject);
                this.ChangeStep(WeaponCustomMenu.CustomStep.RESULT);
            }
        }
        /// <summary>
        /// Refills the equipping vehicle's Sp to SpMax after an in-place change, checking the
        /// weapon target first. An item with no owner leaves nothing to update.
        /// </summary>
        private void UpdateVehicleSp()
        {
            if (this._targetWeaponEntity != null)
            {
                VehicleEntity owner = this._targetWeaponEntity.GetOwner();
                if (owner == null)
                    return;
                owner.Sp = owner.SpMax;
            }
            else
            {
                if (this._targetEngineEntity == null)
                    return;
                VehicleEntity owner = this._targetEngineEntity.GetOwner();
                if (owner == null)
                    return;
                owner.Sp = owner.SpMax;
            }
        }
        /// <summary>
        /// Puts the newly created weapon into each slot of the owner where the source weapon sits,
        /// refills the owner's Sp and removes the source from the inventory. If the source has no
        /// owner, it is only removed from the inventory. If an owner exists but the source appears
        /// in none of its slots, the source stays in the inventory.
        /// </summary>
        private void EquipCustomWeapon(ItemVehicleWeaponEntity customWeaponEntity)
        {
            if (this._targetWeaponEntity.GetOwner() != null)
            {
                VehicleEntity owner = this._targetWeaponEntity.GetOwner();
                if (owner == null)
                    return;
                List<ItemVehicleWeaponEntity> listTemp = owner.GetAllWeapons(true, true);
                // The list position is passed to EquipWeapon as the slot number, so this relies on
                // GetAllWeapons(true, true) listing weapons in slot order, with empty slots kept
                // as null.
                for (int slotIndex = 0; slotIndex < listTemp.Count; ++slotIndex)
                {
                    if (listTemp[slotIndex] != null && listTemp[slotIndex] == this._targetWeaponEntity)
                    {
                        owner.EquipWeapon(customWeaponEntity, slotIndex);
                        owner.Sp = owner.SpMax;
                        Singleton<GameManager>.Instance.RemoveItemFromInventory(this._targetWeaponEntity);
                    }
                }
            }
            else
                Singleton<GameManager>.Instance.RemoveItemFromInventory(this._targetWeaponEntity);
        }
        /// <summary>
        /// Engine counterpart of EquipCustomWeapon. It matches the source engine against
        /// GetAllEngines(true, true) by position and equips the new engine at that index.
        /// </summary>
        private void EquipCustomEngine(ItemVehicleEngineEntity customEngineEntity)
        {
            if (this._targetEngineEntity.GetOwner() != null)
            {
                VehicleEntity owner = this._targetEngineEntity.GetOwner();
                if (owner == null)
                    return;
                IReadOnlyList<ItemVehicleEngineEntity> engines = owner.GetAllEngines(true, true);
                for (int index1 = 0; index1 < engines.Count; ++index1)
                {
                    ItemVehicleEngineEntity vehicleEngineEntity = engines[index1];
                    if (vehicleEngineEntity != null && vehicleEngineEntity == this._targetEngineEntity)
                    {
                        owner.EquipEngine(customEngineEntity, index1);
                        owner.Sp = owner.SpMax;
                        Singleton<GameManager>.Instance.RemoveItemFromInventory(this._targetEngineEntity);
                    }
                }
            }
            else
                Singleton<GameManager>.Instance.RemoveItemFromInventory(this._targetEngineEntity);
        }
        /// <summary>
        /// Charges the cost of the applied customization and updates progress flags. Alloy types
        /// remove one matching alloy item, and STRENGTHEN pays no gold here. Every type still adds
        /// its cost to the SF_MOD_MONEY_COUNT flag. For example, a REINFORCEMENT priced 500 with a
        /// counter of 1200 pays 500 and stores 1700. The first-time flag is set and the likeability
        /// update runs on each call.
        /// </summary>
        private void PayGoldAndMaterials()
        {
            bool flag = true;
            IReadOnlyList<ItemEntityBase> itemEntityBaseList;
            switch (this._selectedCustomType)
            {
                case WeaponCustomMenu.CustomType.STRENGTHEN:
                    // flag false skips PayGold for STRENGTHEN; the recipe's money is still counted
                    // in the total below.
                    flag = false;
                    break;
                case WeaponCustomMenu.CustomType.REMODELING_S:
                    itemEntityBaseList = Singleton<GameManager>.Instance.GetInventoryItems("HOID_MOD_ALLOY_S");
                    // Takes the first S alloy in the inventory. MakeCustomList adds this row only
                    // when at least one is held, so index 0 exists unless the inventory changed
                    // after the list was built.
                    Singleton<GameManager>.Instance.RemoveItemFromInventory(itemEntityBaseList[0]);
                    break;
                case WeaponCustomMenu.CustomType.REMODELING_M:
                    itemEntityBaseList = Singleton<GameManager>.Instance.GetInventoryItems("HOID_MOD_ALLOY_M");
                    Singleton<GameManager>.Instance.RemoveItemFromInventory(itemEntityBaseList[0]);
                    break;
                case WeaponCustomMenu.CustomType.REMODELING_L:
                    itemEntityBaseList = Singleton<GameManager>.Instance.GetInventoryItems("HOID_MOD_ALLOY_L");
                    Singleton<GameManager>.Instance.RemoveItemFromInventory(itemEntityBaseList[0]);
                    break;
            }
            int itemCost = 0;
            // STRENGTHEN cost comes from the recipe. Other types look up the price of their row in
            // the current option list.
            if (this._selectedCustomType == WeaponCustomMenu.CustomType.STRENGTHEN)
                itemCost = this._targetRecipeParam.Money;
            else
                itemCost = this.GetCustomCostGold(this._selectedCustomType);
            if (flag)
                Singleton<GameManager>.Instance.PayGold(itemCost);
            Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_MOD_FIRST_TIME");
            int num = Singleton<GameManager>.Instance.GetIntegerFlag("SF_MOD_MONEY_COUNT") + itemCost;
            Singleton<GameManager>.Instance.SetFlag("SF_MOD_MONEY_COUNT", num);
            LikeabilityUtils.UpdateLikeability("PC010");
        }
        /// <summary>
        /// Returns the price of the last option row whose type matches, or 0 when no row matches.
        /// Apart from STRENGTHEN, each type has at most one row, so the match is unique for the
        /// types that use this method.
        /// </summary>
        private int GetCustomCostGold(WeaponCustomMenu.CustomType targetType)
        {
            int num = 0;
            foreach (WeaponCustomMenu.CustomTypeListParam customTypeListParam in this._listCustomTypeParam)
            {
                if (customTypeListParam.customType == targetType)
                    num = customTypeListParam.GetPrice();
            }
            return num;
        }
        /// <summary>
        /// Fills the result panel with the after and before items, using the weapon layout when a
        /// weapon was the target and the engine layout otherwise. It then starts the
        /// WeaponResultPanel with the result's rarity and an engine flag. _resultEntity must have
        /// been set by ApplyCustom, which only reaches this step after storing it.
        /// </summary>
        private void ResultCustom()
        {
            bool is_engine = false;
            if (this._targetWeaponEntity != null)
            {
                is_engine = false;
                this._statusResultDescription.SetUpWeapon((ItemVehicleBase)this._resultEntity, false, (ItemVehicleBase)this._resultBeforeEntity);
            }
            else if (this._targetEngineEntity != null)
            {
                is_engine = true;
                this._statusResultDescription.SetUpEngine((ItemVehicleBase)this._resultEntity, false, (ItemVehicleBase)this._resultBeforeEntity);
            }
            this._statusResultDescription.gameObject.GetComponent<WeaponResultPanel>().Initialize(new WeaponResultPanel.Callback(this.ResultCallBack), this._resultEntity.Rarity, is_engine);
        }
        /// <summary>
        /// After a STRENGTHEN the source was removed from the inventory by the swap, so the flow
        /// returns to part selection. The other types changed the target in place and return to its
        /// option list for another change.
        /// </summary>
        private void ResultCallBack()
        {
            if (this._selectedCustomType == WeaponCustomMenu.CustomType.STRENGTHEN)
            {
                this.ChangeStep(WeaponCustomMenu.CustomStep.SELECT_WEAPON);
            }
            else
            {
                this.ChangeStep(WeaponCustomMenu.CustomStep.SELECT_CUSTOM_TYPE);
            }
        }
        /// <summary>
        /// Fills the cannon rows and hands them to the cannon controller with the decide, cancel
        /// and focus handlers. It sets left and right to switch tabs and registers the sort
        /// choices. The VALUE_A to VALUE_E keys follow the five values MakeWeaponList passes to
        /// SetSortValue for cannons: attack, defence, magazine, weight×100 and inventory order,
        /// labelled GET here.
        /// </summary>
        private void MakeCannonList()
        {
            this.MakeWeaponList(this._listCannonParam, this._listControllerCannon, MmItemVehicleWeapon.VehicleWeaponType.CANNON, ListController.FactorType.MENU_CANNON);
            List<ListControllerParameterBase> parameters = new List<ListControllerParameterBase>();
            parameters.AddRange(this._listCannonParam);
            this._listControllerCannon.SetMode(ListController.Mode.MAIN_MENU, false);
            // The 0 and 8 arguments are passed straight to the controller. The parameters list is
            // a copy of the row list in the same order, which keeps ids valid as row indexes.
            this._listControllerCannon.Initialize(parameters, 0, 8, new ListController.DecideCallback(this.DecideCannonList), new ListController.CancelCallback(this.CancelCannonList), new ListController.FocusCallback(this.FocusCannonList), null, null, null);
            this._listControllerCannon.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));
            this._listControllerCannon.ClearSortType();
            this._listControllerCannon.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.ASCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
            this._listControllerCannon.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
        }
        /// <summary>
        /// The placeholder row of an empty list has a null entity and is ignored. Otherwise the tab
        /// index is saved, the cannon becomes the weapon target and the option list opens.
        /// </summary>
        private void DecideCannonList(int id)
        {
            if (this._listCannonParam[id].entity == null)
                return;
            lastgroup = _listGroup.GetCurrentIndex();
            this._targetWeaponEntity = this._listCannonParam[id].entity;
            this.ChangeStep(WeaponCustomMenu.CustomStep.SELECT_CUSTOM_TYPE);
        }
        /// <summary>
        /// Pops the cursor history pushed in Init and closes the menu.
        /// </summary>
        private void CancelCannonList(int id)
        {
            Singleton<MenuCursor>.Instance.MoveHistoryPop();
            this.OnCancel_Common();
        }
        /// <summary>
        /// Shows the focused cannon, or hides the description on the placeholder row. It updates
        /// breadcrumb entry 2 with the current sort name, switches the guide to CUSTOM and puts the
        /// controller's GetNowSortName(1) text into slot 1.
        /// </summary>
        private void FocusCannonList(int id)
        {
            if (this._listCannonParam[id].entity == null)
            {
                this._statusVehicleDescription.HideAll();
            }
            else
            {
                this._statusVehicleDescription.SetUpWeapon(this._listCannonParam[id].entity);
                this._menuTitle.Change(this._listControllerCannon.GetNowSortName(0), 2);
                this.SetButtonGuide(WeaponCustomMenu.ButtonGuideType.CUSTOM);
                this._buttonGuide.SetTextGuide(1, this._listControllerCannon.GetNowSortName(1));
            }
        }
        /// <summary>
        /// Same construction as the cannon list, but the sort keys follow the machine-gun values
        /// from MakeWeaponList: VALUE_C is weight and VALUE_D is range, not magazine and weight.
        /// </summary>
        private void MakeMachineGunList()
        {
            this.MakeWeaponList(this._listMachineGunParam, this._listControllerMachineGun, MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN, ListController.FactorType.MENU_MACHINEGUN);
            List<ListControllerParameterBase> parameters = new List<ListControllerParameterBase>();
            parameters.AddRange(this._listMachineGunParam);
            this._listControllerMachineGun.SetMode(ListController.Mode.MAIN_MENU, false);
            this._listControllerMachineGun.Initialize(parameters, 0, 8, new ListController.DecideCallback(this.DecideMachineGunList), new ListController.CancelCallback(this.CancelMachineGunList), new ListController.FocusCallback(this.FocusMachineGunList), null, null, null);
            this._listControllerMachineGun.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));
            this._listControllerMachineGun.ClearSortType();
            this._listControllerMachineGun.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.ASCENDING));
            this._listControllerMachineGun.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.RANGE, UiUtils.OrderType.DESCENDING));
        }
        /// <summary>
        /// Same contract as the cannon handler, applied to the machine-gun rows.
        /// </summary>
        private void DecideMachineGunList(int id)
        {
            if (this._listMachineGunParam[id].entity == null)
                return;
            lastgroup = _listGroup.GetCurrentIndex();
            this._targetWeaponEntity = this._listMachineGunParam[id].entity;
            this.ChangeStep(WeaponCustomMenu.CustomStep.SELECT_CUSTOM_TYPE);
        }
        /// <summary>
        /// Leaves the screen from the machine-gun tab, popping the history entry pushed in Init.
        /// </summary>
        private void CancelMachineGunList(int id)
        {
            Singleton<MenuCursor>.Instance.MoveHistoryPop();
            this.OnCancel_Common();
        }
        /// <summary>
        /// Focus handling for the machine-gun rows, identical in effect to the cannon version.
        /// </summary>
        private void FocusMachineGunList(int id)
        {
            if (this._listMachineGunParam[id].entity == null)
            {
                this._statusVehicleDescription.HideAll();
            }
            else
            {
                this._statusVehicleDescription.SetUpWeapon(this._listMachineGunParam[id].entity);
                this._menuTitle.Change(this._listControllerMachineGun.GetNowSortName(0), 2);
                this.SetButtonGuide(WeaponCustomMenu.ButtonGuideType.CUSTOM);
                this._buttonGuide.SetTextGuide(1, this._listControllerMachineGun.GetNowSortName(1));
            }
        }
        /// <summary>
        /// Same construction and sort layout as the cannon list, because MakeWeaponList gives SE
        /// weapons the same value order as cannons.
        /// </summary>
        private void MakeSeList()
        {
            this.MakeWeaponList(this._listSeParam, this._listControllerSe, MmItemVehicleWeapon.VehicleWeaponType.SE, ListController.FactorType.MENU_SE);
            List<ListControllerParameterBase> parameters = new List<ListControllerParameterBase>();
            parameters.AddRange(this._listSeParam);
            this._listControllerSe.SetMode(ListController.Mode.MAIN_MENU, false);
            this._listControllerSe.Initialize(parameters, 0, 8, new ListController.DecideCallback(this.DecideSeList), new ListController.CancelCallback(this.CancelSeList), new ListController.FocusCallback(this.FocusSeList), null, null, null);
            this._listControllerSe.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));
            this._listControllerSe.ClearSortType();
            this._listControllerSe.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.VALUE_E, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.VALUE_E_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.ASCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.ATTACK, UiUtils.OrderType.DESCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.ASCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.MAGAZINE, UiUtils.OrderType.DESCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
            this._listControllerSe.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
        }
        /// <summary>
        /// Makes the chosen SE weapon the target, after ignoring the placeholder row.
        /// </summary>
        private void DecideSeList(int id)
        {
            if (this._listSeParam[id].entity == null)
                return;
            lastgroup = _listGroup.GetCurrentIndex();
            this._targetWeaponEntity = this._listSeParam[id].entity;
            this.ChangeStep(WeaponCustomMenu.CustomStep.SELECT_CUSTOM_TYPE);
        }
        /// <summary>
        /// Leaves the screen from the SE tab.
        /// </summary>
        private void CancelSeList(int id)
        {
            Singleton<MenuCursor>.Instance.MoveHistoryPop();
            this.OnCancel_Common();
        }
        /// <summary>
        /// Focus handling for the SE rows, matching the other weapon tabs.
        /// </summary>
        private void FocusSeList(int id)
        {
            if (this._listSeParam[id].entity == null)
            {
                this._statusVehicleDescription.HideAll();
            }
            else
            {
                this._statusVehicleDescription.SetUpWeapon(this._listSeParam[id].entity);
                this._menuTitle.Change(this._listControllerSe.GetNowSortName(0), 2);
                this.SetButtonGuide(WeaponCustomMenu.ButtonGuideType.CUSTOM);
                this._buttonGuide.SetTextGuide(1, this._listControllerSe.GetNowSortName(1));
            }
        }
        /// <summary>
        /// Builds the engine rows inline rather than through MakeWeaponList, taking every engine in
        /// the inventory with no type filter. Equipped engines get the EQUIP_EMARK row type and
        /// others MENU_ENGINE. Sort values are load capability×100, defence, weight×100, inventory
        /// order and -1. These match VALUE_A capacity, VALUE_B defence, VALUE_C weight and VALUE_D
        /// GET in the sort list below, which also starts with the NORMAL default order.
        /// </summary>
        private void MakeEngineList()
        {
            this._listEngineParam.Clear();
            List<ItemVehicleEngineEntity> list = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleEngineEntity>().Cast<ItemVehicleEngineEntity>().ToList<ItemVehicleEngineEntity>();
            this._listControllerEngine.gameObject.SetActive(true);
            int num = 0;
            using (List<ItemVehicleEngineEntity>.Enumerator enumerator = list.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    ItemVehicleEngineEntity current = enumerator.Current;
                    WeaponCustomMenu.EngineCustomListParam engineCustomListParam = new WeaponCustomMenu.EngineCustomListParam();
                    if (current.GetOwner() == null)
                        engineCustomListParam.Initialize(ListController.FactorType.MENU_ENGINE, current.MasterData.PublicName);
                    else
                        engineCustomListParam.Initialize(ListController.FactorType.EQUIP_EMARK, current.MasterData.PublicName);
                    // Float values are scaled and truncated to int for sorting: a load capability
                    // of 3.456 becomes 345, and a weight of 12.5 becomes 1250.
                    engineCustomListParam.SetSortValue((int)(current.LoadCapability * 100f), current.Defence, (int)(current.Weight * 100f), num, -1);
                    engineCustomListParam.SetSortText(current.MasterData.SortName);
                    engineCustomListParam.entity = current;
                    this._listEngineParam.Add(engineCustomListParam);
                    ++num;
                }
            }
            // An inventory without engines gets a single sealed placeholder row.
            this.SetEmptyWeaponParam(this._listEngineParam);
            List<ListControllerParameterBase> parameters = new List<ListControllerParameterBase>();
            parameters.AddRange(this._listEngineParam);
            this._listControllerEngine.SetMode(ListController.Mode.MAIN_MENU, false);
            this._listControllerEngine.Initialize(parameters, 0, 8, new ListController.DecideCallback(this.DecideEngineList), new ListController.CancelCallback(this.CancelEngineList), new ListController.FocusCallback(this.FocusEngineList), null, null, null);
            this._listControllerEngine.SetExtensionCallBack(new ListController.CallBack(this.LeftList), new ListController.CallBack(this.RightList));
            this._listControllerEngine.ClearSortType();
            this._listControllerEngine.AddSortType(ListController.SortType.NORMAL, UiUtils.GetSortName(UiUtils.SortType.DEFAULT, UiUtils.OrderType.DEFAULT));
            this._listControllerEngine.AddSortType(ListController.SortType.TEXT_A, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            this._listControllerEngine.AddSortType(ListController.SortType.TEXT_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            this._listControllerEngine.AddSortType(ListController.SortType.VALUE_D, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.ASCENDING));
            this._listControllerEngine.AddSortType(ListController.SortType.VALUE_D_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET, UiUtils.OrderType.DESCENDING));
            this._listControllerEngine.AddSortType(ListController.SortType.VALUE_A, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.ASCENDING));
            this._listControllerEngine.AddSortType(ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.CAPACITY, UiUtils.OrderType.DESCENDING));
            this._listControllerEngine.AddSortType(ListController.SortType.VALUE_B, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.ASCENDING));
            this._listControllerEngine.AddSortType(ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.DEFENSE, UiUtils.OrderType.DESCENDING));
            this._listControllerEngine.AddSortType(ListController.SortType.VALUE_C, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.ASCENDING));
            this._listControllerEngine.AddSortType(ListController.SortType.VALUE_C_REVERSE, UiUtils.GetSortName(UiUtils.SortType.WEIGHT, UiUtils.OrderType.DESCENDING));
        }
        /// <summary>
        /// Makes the chosen engine the target, after ignoring the placeholder row; the weapon
        /// target stays null from SelectWeapon.
        /// </summary>
        private void DecideEngineList(int id)
        {
            if (this._listEngineParam[id].entity == null)
                return;
            lastgroup = _listGroup.GetCurrentIndex();
            this._targetEngineEntity = this._listEngineParam[id].entity;
            this.ChangeStep(WeaponCustomMenu.CustomStep.SELECT_CUSTOM_TYPE);
        }
        /// <summary>
        /// Leaves the screen from the engine tab.
        /// </summary>
        private void CancelEngineList(int id)
        {
            Singleton<MenuCursor>.Instance.MoveHistoryPop();
            this.OnCancel_Common();
        }
        /// <summary>
        /// Shows the focused engine with the engine layout of the description panel, or hides it on
        /// the placeholder.
        /// </summary>
        private void FocusEngineList(int id)
        {
            if (this._listEngineParam[id].entity == null)
            {
                this._statusVehicleDescription.HideAll();
            }
            else
            {
                this._statusVehicleDescription.SetUpEngine(this._listEngineParam[id].entity);
                this._menuTitle.Change(this._listControllerEngine.GetNowSortName(0), 2);
                this.SetButtonGuide(WeaponCustomMenu.ButtonGuideType.CUSTOM);
                this._buttonGuide.SetTextGuide(1, this._listControllerEngine.GetNowSortName(1));
            }
        }
        /// <summary>
        /// Picks a price constant by defence band: below 100, 100–199, 200–299, 300–399, then the
        /// MAX constant for 400 and above. A defence of 250 reads WEAPON_CUSTOM_PRICE_200_299, and
        /// a negative defence falls into the first band. The value from Const.Get is cast to int.
        /// </summary>
        private int GetCommandPrice(int defencePower)
        {
            string id = "WEAPON_CUSTOM_PRICE_0_99";
            if (defencePower < 100)
                id = "WEAPON_CUSTOM_PRICE_0_99";
            else if (defencePower < 200)
                id = "WEAPON_CUSTOM_PRICE_100_199";
            else if (defencePower < 300)
                id = "WEAPON_CUSTOM_PRICE_200_299";
            else if (defencePower < 400)
                id = "WEAPON_CUSTOM_PRICE_300_399";
            else
                id = "WEAPON_CUSTOM_PRICE_MAX";
            return (int)Const.Get(id);
        }
        /// <summary>
        /// Builds the option rows for the current target. First come the STRENGTHEN recipes whose
        /// first material is the target's item id. Then come reinforcement and weight save priced
        /// by the target's defence band, a reset row when the step is not 0, and one row per alloy
        /// size the player holds. The list is initialized with handlers, including a function
        /// callback for the material popup, and its GameObject is left inactive for SelectMenu to
        /// show.
        /// </summary>
        private void MakeCustomList()
        {
            this._listCustomTypeParam.Clear();
            // Weapon and engine recipes are merged into one list and filtered only by item id
            // below.
            List<MmWeaponRecipe.Param> list = WeaponRecipe.GetCreateableListByWeapon(true);
            list.AddRange(WeaponRecipe.GetCreateableListByEngine(true));
            string itemId = "";
            int defence = 0;
            List<MmWeaponRecipe.Param> param = new List<MmWeaponRecipe.Param>();
            param.Clear();
            if (this._targetWeaponEntity != null)
            {
                itemId = this._targetWeaponEntity.MasterData.ItemId;
                defence = this._targetWeaponEntity.Defence;
            }
            else if (this._targetEngineEntity != null)
            {
                itemId = this._targetEngineEntity.MasterData.ItemId;
                defence = this._targetEngineEntity.Defence;
            }
            // A recipe matches when MaterialA equals the target's item id. One with an empty
            // MaterialB is kept only for an engine target. For example, a weapon recipe with
            // MaterialA set to the weapon's id and no MaterialB is skipped.
            foreach (MmWeaponRecipe.Param paramTemp in list)
            {
                if (paramTemp.MaterialA == itemId)
                {
                    string materialB = paramTemp.MaterialB;
                    if (string.IsNullOrEmpty(materialB))
                    {
                        if (this._targetEngineEntity != null)
                            param.Add(paramTemp);
                    }
                    else
                        param.Add(paramTemp);
                }
            }
            for (int index = 0; index < param.Count; ++index)
            {
                string message = TextUtils.GetMessage(this._customNameDictionary[WeaponCustomMenu.CustomType.STRENGTHEN]);
                string partName = "";
                if (this._targetWeaponEntity != null)
                    partName = Singleton<MasterManager>.Instance.ItemVehicleWeapons.Find(param[index].WeaponId).PublicName;
                else if (this._targetEngineEntity != null)
                    partName = Singleton<MasterManager>.Instance.ItemVehicleEngines.Find(param[index].WeaponId).PublicName;
                // When IsOverMaterialCount returns false, because some cost is not covered, the
                // part name is prefixed with a red colour tag; the row can still be chosen.
                if (param[index] != null && !this.IsOverMaterialCount(param[index]))
                    partName = UiUtils.GetTextColorTag(UiUtils.ColorType.RED) + partName;
                WeaponCustomMenu.CustomTypeListParam customTypeListParam = new WeaponCustomMenu.CustomTypeListParam();
                customTypeListParam.Initialize(ListController.FactorType.NAME_ONLY, partName + message);
                customTypeListParam.SetPrice(param[index].Money);
                customTypeListParam.customType = WeaponCustomMenu.CustomType.STRENGTHEN;
                customTypeListParam.modifyRecipeParam = param[index];
                this._listCustomTypeParam.Add(customTypeListParam);
            }
            // Reinforcement and weight save use the same defence band. The alloy rows are priced
            // with the MAX band constant whatever the defence.
            int commandPrice1 = this.GetCommandPrice(defence);
            int commandPrice2 = this.GetCommandPrice(defence);
            int undoPrice = (int)Const.Get("WEAPON_CUSTOM_PRICE_UNDO");
            int remodelPrice = (int)Const.Get("WEAPON_CUSTOM_PRICE_MAX");
            string message1 = TextUtils.GetMessage(this._customNameDictionary[WeaponCustomMenu.CustomType.REINFORCEMENT]);
            WeaponCustomMenu.CustomTypeListParam customTypeListParam1 = new WeaponCustomMenu.CustomTypeListParam();
            customTypeListParam1.Initialize(ListController.FactorType.NAME_ONLY, message1);
            customTypeListParam1.SetPrice(commandPrice1);
            customTypeListParam1.customType = WeaponCustomMenu.CustomType.REINFORCEMENT;
            string message2 = TextUtils.GetMessage(this._customNameDictionary[WeaponCustomMenu.CustomType.WEIGHT_SAVE]);
            WeaponCustomMenu.CustomTypeListParam customTypeListParam2 = new WeaponCustomMenu.CustomTypeListParam();
            customTypeListParam2.Initialize(ListController.FactorType.NAME_ONLY, message2);
            customTypeListParam2.SetPrice(commandPrice2);
            customTypeListParam2.customType = WeaponCustomMenu.CustomType.WEIGHT_SAVE;
            string message3 = TextUtils.GetMessage(this._customNameDictionary[WeaponCustomMenu.CustomType.UNDO]);
            WeaponCustomMenu.CustomTypeListParam customTypeListParam3 = new WeaponCustomMenu.CustomTypeListParam();
            customTypeListParam3.Initialize(ListController.FactorType.NAME_ONLY, message3);
            customTypeListParam3.SetPrice(undoPrice);
            customTypeListParam3.customType = WeaponCustomMenu.CustomType.UNDO;
            // Alloy labels end with the number of that alloy currently held, read from the
            // inventory at build time.
            string message4 = TextUtils.GetMessage(this._customNameDictionary[WeaponCustomMenu.CustomType.REMODELING_S]) + "[所持数:" + Singleton<GameManager>.Instance.GetInventoryItems("HOID_MOD_ALLOY_S").Count + "]";
            WeaponCustomMenu.CustomTypeListParam customTypeListParam4 = new WeaponCustomMenu.CustomTypeListParam();
            customTypeListParam4.Initialize(ListController.FactorType.NAME_ONLY, message4);
            customTypeListParam4.SetPrice(remodelPrice);
            customTypeListParam4.customType = WeaponCustomMenu.CustomType.REMODELING_S;
            string message5 = TextUtils.GetMessage(this._customNameDictionary[WeaponCustomMenu.CustomType.REMODELING_M]) + "[所持数:" + Singleton<GameManager>.Instance.GetInventoryItems("HOID_MOD_ALLOY_M").Count + "]";
            WeaponCustomMenu.CustomTypeListParam customTypeListParam5 = new WeaponCustomMenu.CustomTypeListParam();
            customTypeListParam5.Initialize(ListController.FactorType.NAME_ONLY, message5);
            customTypeListParam5.SetPrice(remodelPrice);
            customTypeListParam5.customType = WeaponCustomMenu.CustomType.REMODELING_M;
            string message6 = TextUtils.GetMessage(this._customNameDictionary[WeaponCustomMenu.CustomType.REMODELING_L]) + "[所持数:" + Singleton<GameManager>.Instance.GetInventoryItems("HOID_MOD_ALLOY_L").Count + "]";
            WeaponCustomMenu.CustomTypeListParam customTypeListParam6 = new WeaponCustomMenu.CustomTypeListParam();
            customTypeListParam6.Initialize(ListController.FactorType.NAME_ONLY, message6);
            customTypeListParam6.SetPrice(remodelPrice);
            customTypeListParam6.customType = WeaponCustomMenu.CustomType.REMODELING_L;
            // Row order: STRENGTHEN recipes, reinforcement, weight save, then the optional reset
            // and S, M and L alloy rows. Row ids index _listCustomTypeParam in this order.
            this._listCustomTypeParam.Add(customTypeListParam1);
            this._listCustomTypeParam.Add(customTypeListParam2);
            // The reset row appears only when the target's ReinforceStep is not 0.
            if (this._targetWeaponEntity != null)
            {
                if (this._targetWeaponEntity.ReinforceStep != 0)
                    this._listCustomTypeParam.Add(customTypeListParam3);
            }
            else if (this._targetEngineEntity != null && this._targetEngineEntity.ReinforceStep != 0)
                this._listCustomTypeParam.Add(customTypeListParam3);
            // Each alloy row appears only when at least one of that alloy is held, which
            // PayGoldAndMaterials relies on when it removes the first one.
            if (Singleton<GameManager>.Instance.GetInventoryItems("HOID_MOD_ALLOY_S").Count > 0)
                this._listCustomTypeParam.Add(customTypeListParam4);
            if (Singleton<GameManager>.Instance.GetInventoryItems("HOID_MOD_ALLOY_M").Count > 0)
                this._listCustomTypeParam.Add(customTypeListParam5);
            if (Singleton<GameManager>.Instance.GetInventoryItems("HOID_MOD_ALLOY_L").Count > 0)
                this._listCustomTypeParam.Add(customTypeListParam6);
            List<ListControllerParameterBase> parameters = new List<ListControllerParameterBase>();
            parameters.AddRange(this._listCustomTypeParam);
            this._listControllerCustomMenu.SetMode(ListController.Mode.MAIN_MENU, false);
            this._listControllerCustomMenu.Initialize(parameters, 0, 8, new ListController.DecideCallback(this.DecideMenu), new ListController.CancelCallback(this.CancelMenu), new ListController.FocusCallback(this.FocusMenu), new ListController.FunctionCallback(this.OpenMaterialMenu), null, null);
            // Left and right do nothing in the option list, unlike the part lists where they
            // switch tabs.
            this._listControllerCustomMenu.SetExtensionCallBack(new ListController.CallBack(this.dummyCallback), new ListController.CallBack(this.dummyCallback));
            this._listControllerCustomMenu.gameObject.SetActive(false);
        }
        /// <summary>
        /// Empty handler given to the option list for left and right input.
        /// </summary>
        private void dummyCallback()
        {
        }
        /// <summary>
        /// Moves to the previous tab, plays the cursor sound and replaces breadcrumb entry 1 with
        /// the new tab's title.
        /// </summary>
        private void LeftList()
        {
            this._listGroup.Back();
            
            AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
            this._menuTitle.Change(_listGroup.GetCurrentListTitle(), 1);
        }
        /// <summary>
        /// Moves to the next tab, with the same sound and breadcrumb update as LeftList.
        /// </summary>
        private void RightList()
        {
            this._listGroup.Next();
            AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
            this._menuTitle.Change(_listGroup.GetCurrentListTitle(), 1);

        }
        /// <summary>
        /// Copies the chosen row's recipe, type and price into the selection fields that OpenDialog
        /// and ApplyCustom read. If IsReinforceWeghtOver reports the change would push the
        /// equipping vehicle past its engine load capability, a fixed yes/no prompt comes first.
        /// Yes continues to OPEN_DIALOG, and No returns to part selection.
        /// </summary>
        private void DecideMenu(int id)
        {
            this._targetRecipeParam = this._listCustomTypeParam[id].modifyRecipeParam;
            this._selectedCustomType = this._listCustomTypeParam[id].customType;
            this._selectedCustomCommnandPrice = this._listCustomTypeParam[id].GetPrice();
            if (this.IsReinforceWeghtOver(this._selectedCustomType))
            {
                this._commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(this.gameObject);
                // The prompt text is a literal string, not a message key resolved through
                // TextUtils.
                this._commonDialogComponent.OpenYesNo("", "改造を行うと重量オーバーになり自走不能になりますが、よろしいですか？", new CommonDialog.Callback(this.DecideDialogReinforceWaightOver), new CommonDialog.Callback(this.CancelDialogReinforceWaightOver));
            }
            else
                this.ChangeStep(WeaponCustomMenu.CustomStep.OPEN_DIALOG);
        }
        private void DecideDialogReinforceWaightOver()
        {
            this.ChangeStep(WeaponCustomMenu.CustomStep.OPEN_DIALOG);
        }
        /// <summary>
        /// Declining the weight prompt returns to part selection, which clears the target and
        /// choice.
        /// </summary>
        private void CancelDialogReinforceWaightOver()
        {
            this.ChangeStep(WeaponCustomMenu.CustomStep.SELECT_WEAPON);
        }
        /// <summary>
        /// Cancel in the option list goes back to part selection and clears the selection.
        /// </summary>
        private void CancelMenu(int id)
        {
            this.ChangeStep(WeaponCustomMenu.CustomStep.SELECT_WEAPON);
        }
        /// <summary>
        /// Previews the focused option without touching the target, by working only on clones. A
        /// STRENGTHEN row compares a clone given the recipe's WeaponId against a plain clone, fills
        /// the materials panel with the recipe and price, and shows the UPGRADE guide. Other rows
        /// apply their change to one clone and compare it with an unchanged clone, then show
        /// price-only materials and the CANCEL_DECISION guide.
        /// </summary>
        private void FocusMenu(int id)
        {
            if (this._listCustomTypeParam[id].customType == WeaponCustomMenu.CustomType.STRENGTHEN)
            {
                if (this._targetWeaponEntity != null)
                {
                    ItemVehicleBase current = this._targetWeaponEntity.Clone(null);
                    ItemVehicleBase preview = this._targetWeaponEntity.Clone(this._listCustomTypeParam[id].modifyRecipeParam.WeaponId);
                    this._statusVehicleDescription.SetUpWeapon(preview, false, current);
                    this._materialsPanel.Initialize(preview, this._listCustomTypeParam[id].modifyRecipeParam, this._listCustomTypeParam[id].GetPrice());
                }
                else if (this._targetEngineEntity != null)
                {
                    ItemVehicleBase current = this._targetEngineEntity.Clone(null);
                    ItemVehicleBase preview = this._targetEngineEntity.Clone(this._listCustomTypeParam[id].modifyRecipeParam.WeaponId);
                    this._statusVehicleDescription.SetUpEngine(preview, false, current);
                    this._materialsPanel.Initialize(preview, this._listCustomTypeParam[id].modifyRecipeParam, this._listCustomTypeParam[id].GetPrice());
                }
                this.SetButtonGuide(WeaponCustomMenu.ButtonGuideType.UPGRADE);
            }
            else
            {
                // A target is set whenever this list has focus, because SELECT_CUSTOM_TYPE is
                // entered only after a part list's decide handler, or by returning from a dialog
                // or result with the target still held.
                ItemVehicleBase current = null;
                ItemVehicleBase preview = null;
                bool is_weapon = false;
                if (this._targetWeaponEntity != null)
                {
                    current = this._targetWeaponEntity.Clone(null);
                    preview = this._targetWeaponEntity.Clone(null);
                    is_weapon = true;
                }
                else if (this._targetEngineEntity != null)
                {
                    current = this._targetEngineEntity.Clone(null);
                    preview = this._targetEngineEntity.Clone(null);
                    is_weapon = false;
                }
                if (this._listCustomTypeParam[id].customType == WeaponCustomMenu.CustomType.REINFORCEMENT)
                {
                    // The preview step changes only when CanReinforceableTo allows it. At the
                    // limit the preview matches the current state, for example step 5 staying at 5
                    // when 6 is refused.
                    int step = preview.ReinforceStep + 1;
                    if (preview.CanReinforceableTo(step))
                        preview.Reinforce(step);
                }
                else if (this._listCustomTypeParam[id].customType == WeaponCustomMenu.CustomType.WEIGHT_SAVE)
                {
                    int step = preview.ReinforceStep - 1;
                    if (preview.CanReinforceableTo(step))
                        preview.Reinforce(step);
                }
                else if (this._listCustomTypeParam[id].customType == WeaponCustomMenu.CustomType.UNDO)
                {
                    // The reset preview goes straight to step 0 without a reachability test.
                    int step = 0;
                    preview.Reinforce(step);
                }
                else if (this._listCustomTypeParam[id].customType == WeaponCustomMenu.CustomType.REMODELING_S)
                {
                    preview.ApplyModAlloyS(1);
                }
                else if (this._listCustomTypeParam[id].customType == WeaponCustomMenu.CustomType.REMODELING_M)
                {
                    preview.ApplyModAlloyM(1);
                }
                else if (this._listCustomTypeParam[id].customType == WeaponCustomMenu.CustomType.REMODELING_L)
                {
                    preview.ApplyModAlloyL(1);
                }
                if (is_weapon)
                    this._statusVehicleDescription.SetUpWeapon(preview, false, current);
                else
                    this._statusVehicleDescription.SetUpEngine(preview, false, current);
                // Options other than STRENGTHEN have no recipe, so the materials panel gets only
                // the price.
                this._materialsPanel.Initialize(null, null, this._listCustomTypeParam[id].GetPrice());
                this.SetButtonGuide(WeaponCustomMenu.ButtonGuideType.CANCEL_DECISION);
            }
        }
        /// <summary>
        /// Reports whether a REINFORCEMENT or reset on an equipped part would make the owner
        /// heavier than its engine load capability. It clones the part, applies the new step and
        /// adds the weight difference to the owner's TotalWeight. For example, a total of 48.0, a
        /// difference of +1.5 and a capability of 49.0 gives 49.5 &gt; 49.0, so it returns true.
        /// Other types, unequipped parts and steps that CanReinforceableTo refuses all return
        /// false.
        /// </summary>
        private bool IsReinforceWeghtOver(WeaponCustomMenu.CustomType customType)
        {
            bool flag = false;
            if (customType == WeaponCustomMenu.CustomType.REINFORCEMENT || customType == WeaponCustomMenu.CustomType.UNDO)
            {
                if (this._targetWeaponEntity != null)
                {
                    if (this._targetWeaponEntity.GetOwner() != null)
                    {
                        VehicleEntity owner = this._targetWeaponEntity.GetOwner();
                        ItemVehicleWeaponEntity vehicleWeaponEntity = (ItemVehicleWeaponEntity)this._targetWeaponEntity.Clone(null);
                        // Reinforcement tests one step up, and a reset tests step 0.
                        int step = vehicleWeaponEntity.ReinforceStep + 1;
                        if (customType == WeaponCustomMenu.CustomType.UNDO)
                            step = 0;
                        if (vehicleWeaponEntity.CanReinforceableTo(step))
                        {
                            vehicleWeaponEntity.Reinforce(step);
                            float num1 = vehicleWeaponEntity.Weight - this._targetWeaponEntity.Weight;
                            float totalWeight = owner.TotalWeight;
                            float num2 = owner.EngineLoadCapability;
                            if (totalWeight + num1 > num2)
                                flag = true;
                        }
                    }
                }
                else if (this._targetEngineEntity != null && this._targetEngineEntity.GetOwner() != null)
                {
                    // Engine form of the same test; the capability is read from the owner before
                    // the engine is changed.
                    VehicleEntity owner = this._targetEngineEntity.GetOwner();
                    ItemVehicleEngineEntity vehicleEngineEntity = (ItemVehicleEngineEntity)this._targetEngineEntity.Clone(null);
                    int step = vehicleEngineEntity.ReinforceStep + 1;
                    if (customType == WeaponCustomMenu.CustomType.UNDO)
                        step = 0;
                    if (vehicleEngineEntity.CanReinforceableTo(step))
                    {
                        vehicleEngineEntity.Reinforce(step);
                        float num1 = vehicleEngineEntity.Weight - this._targetEngineEntity.Weight;
                        float totalWeight = owner.TotalWeight;
                        float num2 = owner.EngineLoadCapability;
                        if (totalWeight + num1 > num2)
                            flag = true;
                    }
                }
            }
            return flag;
        }
        /// <summary>
        /// Opens the material popup for a STRENGTHEN row using the recipe's two materials. Rows
        /// without a recipe ignore the function input. Both popup choices open the monster list for
        /// the chosen item, and cancel reactivates the option list.
        /// </summary>
        private void OpenMaterialMenu(int id)
        {
            if (this._listCustomTypeParam[id].modifyRecipeParam == null)
                return;
            this._popUpSelectMaterial.GetComponent<PopUpMaterials>().Open(this._listCustomTypeParam[id].modifyRecipeParam.MaterialA, this._listCustomTypeParam[id].modifyRecipeParam.MaterialB, new PopUpMaterials.Callback(this.MaterialMenuCallBackUp), new PopUpMaterials.Callback(this.MaterialMenuCallBackDown), new PopUpMaterials.Callback(this.MaterialMenuCallBackCancel));
        }
        private void MaterialMenuCallBackUp(string itemID)
        {
            this.OpenMonsterList(itemID);
        }
        private void MaterialMenuCallBackDown(string itemID)
        {
            this.OpenMonsterList(itemID);
        }
        /// <summary>
        /// Closing the popup hands input back to the option list.
        /// </summary>
        private void MaterialMenuCallBackCancel(string itemID)
        {
            this._listControllerCustomMenu.SetActive(true);
        }
        /// <summary>
        /// Hides this menu and opens the monster list prefab beside it under the same parent,
        /// placed at local origin. It filters the list to monsters that drop the chosen item and
        /// starts it from the current cursor position. This menu stays inactive until
        /// CancelMonsterList runs.
        /// </summary>
        private void OpenMonsterList(string itemID)
        {
            this.gameObject.SetActive(false);
            this._monsterSelect = Object.Instantiate<GameObject>(this._materialEnemyListObject, this.gameObject.transform.parent);
            LibraryMonster component = this._monsterSelect.transform.Find("LeftPanel/Library_Monster").gameObject.GetComponent<LibraryMonster>();
            this._monsterSelect.GetComponent<RectTransform>().localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            component.SetDropItemTarget(itemID);
            component.Initialize(null, Singleton<MenuCursor>.Instance.Current, new LibraryMonster.DecideCallback(this.DecideMonsterList), new LibraryMonster.DecideCallback(this.CancelMonsterList));
        }
        /// <summary>
        /// Choosing a monster has no effect; the list stays open until it is cancelled.
        /// </summary>
        private void DecideMonsterList(string id)
        {
        }
        /// <summary>
        /// Destroys the monster list, shows this menu again and hands input back to the option
        /// list.
        /// </summary>
        private void CancelMonsterList(string id)
        {
            if (this._monsterSelect != null)
                Object.Destroy(this._monsterSelect);
            this.gameObject.SetActive(true);
            this._listControllerCustomMenu.SetActive(true);
        }
        /// <summary>
        /// Returns true only when gold, both material counts, iron scrap weight and high-tech scrap
        /// weight each reach the recipe's amounts; any single shortfall gives false. For example,
        /// NumA 2 with one MaterialA held returns false even when everything else is covered.
        /// </summary>
        private bool IsOverMaterialCount(MmWeaponRecipe.Param recipeParam)
        {
            bool flag = true;
            if (Singleton<GameManager>.Instance.Gold < recipeParam.Money)
                flag = false;
            int count1 = Singleton<GameManager>.Instance.GetInventoryItems(recipeParam.MaterialA).Count;
            int count2 = Singleton<GameManager>.Instance.GetInventoryItems(recipeParam.MaterialB).Count;
            if (count1 < recipeParam.NumA)
                flag = false;
            if (count2 < recipeParam.NumB)
                flag = false;
            if (Singleton<GameManager>.Instance.GetAllIronScrapWeight() < recipeParam.IronScrap)
                flag = false;
            if (Singleton<GameManager>.Instance.GetAllHighTechScrapWeight() < recipeParam.HighTechScrap)
                flag = false;
            return flag;
        }
        /// <summary>
        /// Lists every shortage or limit that blocks the selected customization; an empty list lets
        /// OpenDialog ask for confirmation. STRENGTHEN repeats the IsOverMaterialCount checks,
        /// adding MATERIAL once for each short material. Other types check gold against the stored
        /// row price. Reinforcement and weight save also test whether the next step up or down is
        /// reachable. The reset and alloy types check only gold.
        /// </summary>
        private List<WeaponCustomMenu.WarningType> CheckMaterialInInventory()
        {
            List<WeaponCustomMenu.WarningType> warningTypeList = new List<WeaponCustomMenu.WarningType>();
            if (this._selectedCustomType == WeaponCustomMenu.CustomType.STRENGTHEN)
            {
                if (Singleton<GameManager>.Instance.Gold < this._targetRecipeParam.Money)
                    warningTypeList.Add(WeaponCustomMenu.WarningType.MONEY);
                int count1 = Singleton<GameManager>.Instance.GetInventoryItems(this._targetRecipeParam.MaterialA).Count;
                int count2 = Singleton<GameManager>.Instance.GetInventoryItems(this._targetRecipeParam.MaterialB).Count;
                if (count1 < this._targetRecipeParam.NumA)
                    warningTypeList.Add(WeaponCustomMenu.WarningType.MATERIAL);
                if (count2 < this._targetRecipeParam.NumB)
                    warningTypeList.Add(WeaponCustomMenu.WarningType.MATERIAL);
                if (Singleton<GameManager>.Instance.GetAllIronScrapWeight() < this._targetRecipeParam.IronScrap)
                    warningTypeList.Add(WeaponCustomMenu.WarningType.IRON_SCRAP);
                if (Singleton<GameManager>.Instance.GetAllHighTechScrapWeight() < this._targetRecipeParam.HighTechScrap)
                    warningTypeList.Add(WeaponCustomMenu.WarningType.HIGHTECH_SCRAP);
            }
            else
            {
                // The stored price is used rather than a fresh lookup, so it is the value shown on
                // the row when it was chosen.
                if (Singleton<GameManager>.Instance.Gold < this._selectedCustomCommnandPrice)
                    warningTypeList.Add(WeaponCustomMenu.WarningType.MONEY);
                if (this._selectedCustomType == WeaponCustomMenu.CustomType.REINFORCEMENT)
                {
                    if (this._targetWeaponEntity != null)
                    {
                        int step = this._targetWeaponEntity.ReinforceStep + 1;
                        if (!this._targetWeaponEntity.CanReinforceableTo(step))
                            warningTypeList.Add(WeaponCustomMenu.WarningType.REINFORCEMENT_MAX);
                    }
                    else if (this._targetEngineEntity != null)
                    {
                        int step = this._targetEngineEntity.ReinforceStep + 1;
                        if (!this._targetEngineEntity.CanReinforceableTo(step))
                            warningTypeList.Add(WeaponCustomMenu.WarningType.REINFORCEMENT_MAX);
                    }
                }
                if (this._selectedCustomType == WeaponCustomMenu.CustomType.WEIGHT_SAVE)
                {
                    if (this._targetWeaponEntity != null)
                    {
                        int step = this._targetWeaponEntity.ReinforceStep - 1;
                        if (!this._targetWeaponEntity.CanReinforceableTo(step))
                            warningTypeList.Add(WeaponCustomMenu.WarningType.WEIGHT_SAVE_MAX);
                    }
                    else if (this._targetEngineEntity != null)
                    {
                        int step = this._targetEngineEntity.ReinforceStep - 1;
                        if (!this._targetEngineEntity.CanReinforceableTo(step))
                            warningTypeList.Add(WeaponCustomMenu.WarningType.WEIGHT_SAVE_MAX);
                    }
                }
            }
            return warningTypeList;
        }

        /// <summary>
        /// Clears and refills one weapon tab's rows from every weapon in the inventory whose master
        /// type matches. Equipped weapons get the EQUIP_EMARK row type and others the tab's own
        /// type. Sort values depend on the weapon type, and the counter num rises only for matching
        /// weapons, so it gives the order within this tab. An empty result gets a sealed
        /// placeholder row.
        /// </summary>
        private void MakeWeaponList(List<WeaponCustomMenu.WeaponCustomListParam> listTargetParameter, ListController listController, MmItemVehicleWeapon.VehicleWeaponType weaponType, ListController.FactorType menuType)
        {
            listTargetParameter.Clear();
            List<ItemVehicleWeaponEntity> list = Singleton<GameManager>.Instance.GetInventoryItems<ItemVehicleWeaponEntity>().Cast<ItemVehicleWeaponEntity>().ToList<ItemVehicleWeaponEntity>();
            listController.gameObject.SetActive(true);
            int num = 0;
            foreach (ItemVehicleWeaponEntity vehicleWeaponEntity in list)
            {
                if (vehicleWeaponEntity.MasterData.Type == weaponType)
                {
                    WeaponCustomMenu.WeaponCustomListParam customListParam = new WeaponCustomMenu.WeaponCustomListParam();
                    if (vehicleWeaponEntity.GetOwner() == null)
                        customListParam.Initialize(menuType, vehicleWeaponEntity.MasterData.PublicName);
                    else
                        customListParam.Initialize(ListController.FactorType.EQUIP_EMARK, vehicleWeaponEntity.MasterData.PublicName);
                    customListParam.SetSortText(vehicleWeaponEntity.MasterData.SortName);
                    switch (vehicleWeaponEntity.MasterData.Type)
                    {
                        case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                            // Cannon order: attack, defence, magazine value, weight×100 truncated
                            // (7.25 becomes 725), then position. Machine guns put weight and range
                            // in the third and fourth places instead.
                            customListParam.SetSortValue(vehicleWeaponEntity.Attack, vehicleWeaponEntity.Defence, UiUtils.GetSortParamMagazine(vehicleWeaponEntity), (int)(vehicleWeaponEntity.Weight * 100f), num);
                            break;
                        case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                            customListParam.SetSortValue(vehicleWeaponEntity.Attack, vehicleWeaponEntity.Defence, (int)(vehicleWeaponEntity.Weight * 100f), (int)vehicleWeaponEntity.MasterData.RangeDistance, num);
                            break;
                        case MmItemVehicleWeapon.VehicleWeaponType.SE:
                            customListParam.SetSortValue(vehicleWeaponEntity.Attack, vehicleWeaponEntity.Defence, UiUtils.GetSortParamMagazine(vehicleWeaponEntity), (int)(vehicleWeaponEntity.Weight * 100f), num);
                            break;
                    }
                    customListParam.entity = vehicleWeaponEntity;
                    listTargetParameter.Add(customListParam);
                    ++num;
                }
            }
            this.SetEmptyWeaponParam(listTargetParameter);
        }
        /// <summary>
        /// Adds one sealed BLANK row, with a null entity and the weapon-empty message, when no
        /// weapon matched. The decide handlers skip it, and the focus handlers hide the description
        /// for it.
        /// </summary>
        private void SetEmptyWeaponParam(List<WeaponCustomMenu.WeaponCustomListParam> listWeaponParam)
        {
            if (listWeaponParam.Count != 0)
                return;
            string message = TextUtils.GetMessage(this._customMessageDictionary[WeaponCustomMenu.MessageType.WEAPON_EMPTY]);
            WeaponCustomMenu.WeaponCustomListParam customListParam = new WeaponCustomMenu.WeaponCustomListParam();
            customListParam.Initialize(ListController.FactorType.BLANK, message);
            customListParam.SetSeal(true);
            listWeaponParam.Add(customListParam);
        }
        /// <summary>
        /// Engine version of the placeholder, using the engine-empty message.
        /// </summary>
        private void SetEmptyWeaponParam(List<WeaponCustomMenu.EngineCustomListParam> listEngineParam)
        {
            if (listEngineParam.Count != 0)
                return;
            string message = TextUtils.GetMessage(this._customMessageDictionary[WeaponCustomMenu.MessageType.ENGINE_EMPTY]);
            WeaponCustomMenu.EngineCustomListParam engineCustomListParam = new WeaponCustomMenu.EngineCustomListParam();
            engineCustomListParam.Initialize(ListController.FactorType.BLANK, message);
            engineCustomListParam.SetSeal(true);
            listEngineParam.Add(engineCustomListParam);
        }
        /// <summary>
        /// Builds the confirmation text: the part's public name followed by the type's dialog
        /// message. STRENGTHEN also puts the confirmation message before the name, giving
        /// confirmation + name + dialog text.
        /// </summary>
        private string GetDialogMessage()
        {
            string str1 = "";
            string str3 = "";
            if (this._targetWeaponEntity != null)
                str1 = this._targetWeaponEntity.MasterData.PublicName;
            else if (this._targetEngineEntity != null)
                str1 = this._targetEngineEntity.MasterData.PublicName;
            string toMessage = TextUtils.GetMessage(this._customDialogDictionary[this._selectedCustomType]);
            switch (this._selectedCustomType)
            {
                case WeaponCustomMenu.CustomType.STRENGTHEN:
                    str3 = TextUtils.GetMessage(this._customMessageDictionary[WeaponCustomMenu.MessageType.CONFIRMATION]) + str1 + toMessage;
                    break;
                default:
                    str3 = str1 + toMessage;
                    break;
            }
            return str3;
        }
        /// <summary>
        /// Returns one warning text, chosen in this priority: materials, high-tech scrap, iron
        /// scrap, gold, reinforcement limit, weight-save limit. For example, a list holding MONEY
        /// and IRON_SCRAP yields the iron-scrap message, and a list with none of these yields an
        /// empty string.
        /// </summary>
        private string GetDialogWarningMessage(List<WeaponCustomMenu.WarningType> listWarning)
        {
            string str = "";
            if (listWarning.Contains(WeaponCustomMenu.WarningType.MATERIAL))
                str = TextUtils.GetMessage(this._customMessageDictionary[WeaponCustomMenu.MessageType.MATERIAL_EMPTY]);
            else if (listWarning.Contains(WeaponCustomMenu.WarningType.HIGHTECH_SCRAP))
                str = TextUtils.GetMessage(this._customMessageDictionary[WeaponCustomMenu.MessageType.HIGHTECH_SCRAP_EMPTY]);
            else if (listWarning.Contains(WeaponCustomMenu.WarningType.IRON_SCRAP))
                str = TextUtils.GetMessage(this._customMessageDictionary[WeaponCustomMenu.MessageType.IRON_SCRAP_EMPTY]);
            else if (listWarning.Contains(WeaponCustomMenu.WarningType.MONEY))
                str = TextUtils.GetMessage(this._customMessageDictionary[WeaponCustomMenu.MessageType.MONEY_EMPTY]);
            else if (listWarning.Contains(WeaponCustomMenu.WarningType.REINFORCEMENT_MAX))
                str = TextUtils.GetMessage(this._customMessageDictionary[WeaponCustomMenu.MessageType.REINFORCEMENT_MAX]);
            else if (listWarning.Contains(WeaponCustomMenu.WarningType.WEIGHT_SAVE_MAX))
                str = TextUtils.GetMessage(this._customMessageDictionary[WeaponCustomMenu.MessageType.WEIGHT_SAVE_MAX]);
            return str;
        }
        /// <summary>
        /// Steps dispatched by ChangeStep, in flow order.
        /// </summary>
        public enum CustomStep
        {
            SELECT_WEAPON,
            SELECT_CUSTOM_TYPE,
            OPEN_DIALOG,
            WAIT_DIALOG,
            APPLY_CUSTOM,
            RESULT,
        }
        /// <summary>
        /// Customization choices. NONE marks that nothing is chosen and has no entry in the message
        /// tables.
        /// </summary>
        public enum CustomType
        {
            STRENGTHEN,
            REINFORCEMENT,
            WEIGHT_SAVE,
            UNDO,
            REMODELING_S,
            REMODELING_M,
            REMODELING_L,
            NONE,
        }
        /// <summary>
        /// Keys into _customMessageDictionary.
        /// </summary>
        private enum MessageType
        {
            WEAPON_EMPTY,
            WEAPON_MAX,
            ENGINE_EMPTY,
            MATERIAL_EMPTY,
            MONEY_EMPTY,
            IRON_SCRAP_EMPTY,
            HIGHTECH_SCRAP_EMPTY,
            REINFORCEMENT_MAX,
            WEIGHT_SAVE_MAX,
            CONFIRMATION,
        }
        /// <summary>
        /// Produced by CheckMaterialInInventory and ranked by GetDialogWarningMessage.
        /// </summary>
        private enum WarningType
        {
            MONEY,
            IRON_SCRAP,
            HIGHTECH_SCRAP,
            MATERIAL,
            REINFORCEMENT_MAX,
            WEIGHT_SAVE_MAX,
        }
        /// <summary>
        /// Keys into _menuTitleDictionary for breadcrumb texts.
        /// </summary>
        private enum MenuTitleType
        {
            TOP,
            CANNON,
            MACHINE_GUN,
            SE,
            ENGINE,
        }
        /// <summary>
        /// Layouts accepted by SetButtonGuide.
        /// </summary>
        public enum ButtonGuideType
        {
            CANCEL_ONLY,
            CANCEL_DECISION,
            CUSTOM,
            UPGRADE,
            NONE,
        }
        /// <summary>
        /// Keys into _buttonGuideDictionary.
        /// </summary>
        public enum ButtonGuideMessage
        {
            DECISION,
            RETURN,
            SORT,
            DESCRIPTION,
        }
        /// <summary>
        /// Weapon list row; a null entity marks the empty-list placeholder.
        /// </summary>
        private class WeaponCustomListParam : ListControllerParameterBase
        {
            public ItemVehicleWeaponEntity entity;
        }
        /// <summary>
        /// Engine list row; a null entity marks the empty-list placeholder.
        /// </summary>
        private class EngineCustomListParam : ListControllerParameterBase
        {
            public ItemVehicleEngineEntity entity;
        }
        /// <summary>
        /// Option list row. Only STRENGTHEN rows carry a recipe; the other rows leave
        /// modifyRecipeParam null.
        /// </summary>
        private class CustomTypeListParam : ListControllerParameterBase
        {
            public WeaponCustomMenu.CustomType customType;
            public MmWeaponRecipe.Param modifyRecipeParam;
        }
    }
}
