/*
 * Runs the garage screen where the player picks a vehicle and buys changes to it: changing or
 * closing weapon mounts, opening or closing chip sockets, and raising or lowering chassis
 * reinforcement. Open instantiates the prefab, and Init builds the vehicle list. Every later
 * screen change goes through ChangeStep, which picks a handler by CustomStep value to show or
 * rebuild the matching lists. List callbacks store the chosen target, command and price in shared
 * fields and then move to OPEN_DIALOG, whose price confirmation leads to APPLY_CUSTOM. ApplyCustom
 * changes the VehicleEntity, charges gold and returns to SELECT_CUSTOM, so the lists are rebuilt
 * from the changed vehicle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using static Pritavex.UI.ListController;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Holds its live instance in a static field. The instance fields carry the selection state
    /// shared by list callbacks, dialog callbacks and ApplyCustom, so each new decision overwrites
    /// the previous one.
    /// </summary>
    public class VehicleCustomMenu : MenuBase
    {
        /// <summary>
        /// ChangeStep has a case for each value except WAIT_DIALOG, and its RESULT case does
        /// nothing, so moving to either of those only refreshes the money plate and records the
        /// step.
        /// </summary>
        public enum CustomStep{
            SELECT_VEHICLE,               //車種選択
            SELECT_CUSTOM,                //改造項目選択
            SELECT_MOUNT_COSTOM,          //マウント改造
            SELECT_SOCKET_COSTOM,         //ソケット改造
			UNEQUIP_THREE_SLOT_CHIP,		//3スロット埋め込みチップを外すか問い合わせ
            OPEN_DIALOG,                  //改造ダイアログ
			WAIT_DIALOG,				//ダイアログ待機中
            APPLY_CUSTOM,                 //改造反映
            RESULT                        //改造結果
        }
        
        /// <summary>
        /// TYPE values label rows that show the current state of a mount or socket. COMMAND values
        /// and the CHASSIS values name purchasable actions, and they are the cases ApplyCustom
        /// switches on.
        /// </summary>
        private enum CommandType{
            SOOKCET_TYPE_OPEN,      //ソケット
            SOOKCET_TYPE_CLOSE,     //ソケットが閉じてる
            SOOKCET_COMMAND_OPEN,   //ソケットを開く
            SOOKCET_COMMAND_CLOSE,  //ソケットを閉じる
            MOUNT_TYPE_CANNON,      //マウント
            MOUNT_TYPE_MACHINEGUN,  //マウント
            MOUNT_TYPE_SE,          //マウント
            MOUNT_TYPE_NONE,         //マウントが閉じてる
            MOUNT_COMMAND_CANNON,      //カノンマウント改造 
            MOUNT_COMMAND_MACHINEGUN,  //マシンガンマウント改造 
            MOUNT_COMMAND_SE,          //ＳＥマウント改造
            MOUNT_COMMAND_CLOSE,       //マウントを閉じる
            CHASSIS_REINFORCEMENT,     //シャーシ改造：補強
            CHASSIS_WEIGHT_SAVE,       //シャーシ改造：軽量化
            CHASSIS_UNDO,               //シャーシ改造：補強をやめる
        }
        
        /// <summary>
        /// Several can apply at once. OpenDialog shows a warning for only one of them, checking
        /// MONEY first, then REINFORCEMENT_MAX, then WEIGHT_SAVE_MAX.
        /// </summary>
        private enum ErrorType{
            MONEY,                  //お金なし
            REINFORCEMENT_MAX,      //補強最大
            WEIGHT_SAVE_MAX,        //軽量化最大
        }
        
        /// <summary>
        /// Keys of _menuTitleDictionary, used for the breadcrumb title and the titles of the three
        /// grouped lists.
        /// </summary>
        private enum MenuTitleType{
            TOP,                        //トップメニュー
            WEAPON_MOUNT,               //マウントメニュー
            CHIP_SOCKET,                //チップソケットメニュー
            CHASSIS_MENU,               //シャーシメニュー
        }
        
        /// <summary>
        ///  シングルトン
        /// </summary>
        private static VehicleCustomMenu _instance = null;
        [SerializeField]
        private MenuCursorTarget _defaultCursorTarget;
        /// <summary>
        /// リスト：クルマ改造
        /// </summary>
        [SerializeField, Header("リストコントローラ：クルマ改造リスト")]
        private ListController _listControllerVehicle;   
        /// <summary>
        /// 兵器マウントリスト
        /// </summary>
        [SerializeField, Header("リストコントローラ：兵器マウントリスト")]
        private ListController _listControllerWeaponMount;
        /// <summary>
        /// チップ改造リスト
        /// </summary>
        [SerializeField, Header("リストコントローラ：チップソケットリスト")]
        private ListController _listControllerChipSocket;
        /// <summary>
        /// シャシー項目リスト
        /// </summary>
        [SerializeField, Header("リストコントローラ：シャシー項目リスト")]
        private ListController _listControllerChassisMenu;
        /// <summary>
        /// 兵器マウント改造
        /// </summary>
        [SerializeField, Header("リストコントローラ：兵器マウントターゲット")]
        private ListController _listControllerWeaponMountTarget;
        /// <summary>
        /// 兵器マウントメニュー
        /// </summary>
        [SerializeField, Header("リストコントローラ：兵器マウント項目リスト")]
        private ListController _listControllerWeaponMountMenu;
        /// <summary>
        /// ソケットチップ改造
        /// </summary>
        [SerializeField, Header("リストコントローラ：チップソケットターゲット")]
        private ListController _listControllerChipSocketTarget;
        /// <summary>
        /// ソケットチップメニュー
        /// </summary>
        [SerializeField, Header("リストコントローラ：チップソケット項目リスト")]
        private ListController _listControllerChipSocketMenu;
        /// <summary>
        /// 兵器マウントタブ
        /// </summary>
        [SerializeField, Header("兵器マウントタブ")]
        private GameObject _weaponMountActive;          //兵器マウントリスト選択物
        /// <summary>
        /// チップソケットタブ
        /// </summary>
        [SerializeField, Header("チップソケットタブ")]
        private GameObject _chipSocketActive;           //チップソケットリスト選択物
        /// <summary>
        /// シャーシタブ
        /// </summary>
        [SerializeField, Header("シャーシタブ")]
        private GameObject _chassisSocketActive;        //シャーシリスト選択物
        /// <summary>
        /// リストコントローラグループ
        /// </summary>
        [SerializeField, Header("リストコントローラグループ")]
        private ListControllerGroup _listGroup;          //リスト類は分割してるのでグループに読み込む形
        /// <summary>
        /// お金所持表示
        /// </summary>
        [SerializeField, Header("お金所持表示")]
        private GarageMoneyPlate _moneyPlate;
        /// <summary>
        /// 戦車データ表示
        /// </summary>
        [SerializeField, Header("戦車データ表示")]
        private StatusVehicleData _statusVehicleData;
        /// <summary>
        /// コマンドの名前たち
        /// </summary>
        private Dictionary<CommandType, string> _commnandNameDictionary = new Dictionary<CommandType, string>
        {
            {CommandType.SOOKCET_TYPE_OPEN      ,  "ui_230_20_0000" }, 
            {CommandType.SOOKCET_TYPE_CLOSE     ,  "ui_230_20_0001" },  
            {CommandType.SOOKCET_COMMAND_OPEN   ,  "ui_230_20_0002" },  
            {CommandType.SOOKCET_COMMAND_CLOSE  ,  "ui_230_20_0003" },  
            {CommandType.MOUNT_TYPE_CANNON      ,  "ui_000_00_0003" },  
            {CommandType.MOUNT_TYPE_MACHINEGUN  ,  "ui_000_00_0004" }, 
            {CommandType.MOUNT_TYPE_SE          ,  "ui_000_00_0005" }, 
            {CommandType.MOUNT_TYPE_NONE        ,  "ui_230_20_0007" }, 
            {CommandType.MOUNT_COMMAND_CANNON   ,  "ui_000_00_0003" },  
            {CommandType.MOUNT_COMMAND_MACHINEGUN,  "ui_000_00_0004" },  
            {CommandType.MOUNT_COMMAND_SE       ,  "ui_000_00_0005" },  
            {CommandType.MOUNT_COMMAND_CLOSE    ,  "ui_230_20_0011" },  
            {CommandType.CHASSIS_REINFORCEMENT  ,  "ui_230_20_0012" }, 
            {CommandType.CHASSIS_WEIGHT_SAVE    ,  "ui_230_20_0013" },   
            {CommandType.CHASSIS_UNDO           ,  "ui_230_20_0014" },   
        };
        /// <summary>
        /// 確認ダイアログの名前
        /// </summary>
        private Dictionary<CommandType, string> _customDialogDictionary = new Dictionary<CommandType, string>
        {
            {CommandType.MOUNT_COMMAND_CANNON   ,  "ui_230_20_0020" },  
            {CommandType.MOUNT_COMMAND_MACHINEGUN,  "ui_230_20_0021" },  
            {CommandType.MOUNT_COMMAND_SE       ,  "ui_230_20_0022" },  
            {CommandType.MOUNT_COMMAND_CLOSE    ,  "ui_230_20_0023" },  
            {CommandType.SOOKCET_COMMAND_OPEN   ,  "ui_230_20_0024" },  
            {CommandType.SOOKCET_COMMAND_CLOSE  ,  "ui_230_20_0025" },  
            {CommandType.CHASSIS_REINFORCEMENT  ,  "ui_230_20_0026" }, 
            {CommandType.CHASSIS_WEIGHT_SAVE    ,  "ui_230_20_0027" },   
            {CommandType.CHASSIS_UNDO           ,  "ui_230_20_0028" },   
        };
        /// <summary>
        /// 警告ダイアログの名前
        /// </summary>
        private Dictionary<ErrorType, string> _warningDialogDictionary = new Dictionary<ErrorType, string>
        {
            {ErrorType.MONEY                    , "ui_230_20_0030" },
            {ErrorType.REINFORCEMENT_MAX        , "ui_230_20_0031" },
            {ErrorType.WEIGHT_SAVE_MAX          , "ui_230_20_0032" },
        };
        /// <summary>
        /// クルマ改造リスト
        /// </summary>
        private List<ListControllerParameterVehicleCustom> _listVehicleCustom = new List<ListControllerParameterVehicleCustom>();
        /// <summary>
        /// 兵器マウントリスト
        /// </summary>
        private List<ListControllerParameterMountCustom> _listMountCustom = new List<ListControllerParameterMountCustom>();
        /// <summary>
        /// ソケットチップリスト
        /// </summary>
        private List<ListControllerParameterSokcetCustom> _listSocketCustom = new List<ListControllerParameterSokcetCustom>();
        /// <summary>
        /// シャーシ改造リスト
        /// </summary>
        private List<ListControllerParameterChassisCustom> _listChassisCustom = new List<ListControllerParameterChassisCustom>();
        /// <summary>
        /// マウント改造リスト
        /// </summary>
        private List<ListControllerParameterMountCommand> _listMountCommand = new List<ListControllerParameterMountCommand>();
        /// <summary>
        /// ソケット改造リスト
        /// </summary>
        private List<ListControllerParameterSocketCommand> _listSocketCommand = new List<ListControllerParameterSocketCommand>();
        
        /// <summary>
        /// 改造ステップ
        /// </summary>
        private CustomStep _customStep;
        /// <summary>
        /// 選択した改造
        /// </summary>
        private CommandType _selectedCustomCommand;
        /// <summary>
        /// 選択した改造のコスト
        /// </summary>
        private int _selectedCustomCommnandPrice;
        /// <summary>
        /// ターゲット番号
        /// </summary>
        private int _selectedCustomID = -1;   
        /// <summary>
        /// 改造対象
        /// </summary>
        private VehicleEntity _targetVehicleEntity;
        /// <summary>
        /// 改造対象マウント
        /// </summary>
        private VehicleMountEntity _targetWeaponMountEntity;
        /// <summary>
        /// 改造している最中のマウント
        /// </summary>
        private MmItemVehicleWeapon.VehicleWeaponType _mountCustomType;
        /// <summary>
        /// 改造対象ソケット
        /// </summary>
        private VehicleSocketEntity _targetChipSocketEntity;
        /// <summary>
        /// ソケットを開くか閉じるかのフラグ
        /// </summary>
        private bool _socketCustomType;
        /// <summary>
        /// ３スロット埋め込みになっているかのチェックと外したかの確認用
        /// </summary>
        private ItemVehicleTraitChipEntity _targetThreeSocketChipEntity;
        /// <summary>
        /// チップの解除を予約しておくフラグ
        /// </summary>
        private bool _reserveUneqipChip;
        /// <summary>
        /// 共通ダイアログ
        /// </summary>
        private CommonDialogForIB _commonDialogComponent;  
		/// <summary>
		/// Pending, delayed status refresh started by FocusVehicle. It is kept so the next focus
		/// change can stop it before starting its own.
		/// </summary>
		private Coroutine _updateCoroutine;
    	/// <summary>
        /// 最後に開いた状態にあったリストグループ
        /// </summary>
		private int lastgroup;
        /// <summary>
        /// ボタンガイドのテキスト
        /// </summary>
        [SerializeField, Header("ボタンガイド")]
        private ButtonGuide _buttonGuide;
        //---------------------------------------------------------------------
        public enum ButtonGuideType
        {
            CANCEL_ONLY,            //キャンセルのみ
            CANCEL_DECISION,        //決定とキャンセル
            SELECT_VEHICLE,         //車選択中
            NONE,                   //何もしない
        }
        
        public enum ButtonGuideMessage
        {
            DECISION,                   //決定
            RETURN,                     //戻る
            SORT                        //ソート
        }     
        
        /// <summary>
        /// The message lookups run in the field initializer, so these texts are fetched once when
        /// the component is created, not each time the guide is redrawn.
        /// </summary>
        private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>
        {
            { ButtonGuideMessage.DECISION,   TextUtils.GetMessage("ui_000_00_0086") },
            { ButtonGuideMessage.RETURN,   TextUtils.GetMessage("ui_000_00_0087") },
            { ButtonGuideMessage.SORT,   TextUtils.GetMessage("ui_000_00_0085") },
        };  
        
        /// <summary>
        /// Starts at the enum's zero value, CANCEL_ONLY. SetButtonGuide skips a request equal to
        /// the current value, so Init's first request for NONE is drawn.
        /// </summary>
        private ButtonGuideType _currentButtonGuideType;
        
        /// <summary>
        /// メニュータイトル
        /// </summary>
        [SerializeField, Header("メニュータイトル")]
        private MenuTitle _menuTitle;
        /// <summary>
        /// メニュータイトルの名前リスト
        /// </summary>
        private Dictionary<MenuTitleType, string> _menuTitleDictionary = new Dictionary<MenuTitleType, string>
        {
            { MenuTitleType.TOP,            TextUtils.GetMessage("ui_230_00_0002") },
            { MenuTitleType.WEAPON_MOUNT,   TextUtils.GetMessage("ui_000_00_0006") },
            { MenuTitleType.CHIP_SOCKET,    TextUtils.GetMessage("ui_000_00_0007") },
            { MenuTitleType.CHASSIS_MENU,   TextUtils.GetMessage("ui_000_00_0200") },
        };         
        
        //-------------------------------------------------------------------------------
        //  Method
        //-------------------------------------------------------------------------------
        
        /// <summary>
        /// インスタンス取得
        /// </summary>
        public static VehicleCustomMenu Open(Transform root, UnityAction callback)
        {
            // User input stays locked while the prefab is instantiated and Init builds the lists
            // and sets the first step; it is unlocked only afterwards.
            Singleton<MenuCursor>.Instance.LockUserInput();
            
            // Each call instantiates a fresh copy under root and stores it in the static
            // _instance.
            _instance = Instantiate(Resources.Load<GameObject>("Prefabs/Garage/VehicleCustom"), root).GetComponent<VehicleCustomMenu>();
            // The canvas starts fully transparent. _canvasGroup, _menuRoot and _onHideComplete are
            // inherited from MenuBase, and the callback is kept as the hide-complete handler.
            _instance._canvasGroup.alpha = 0f;
            _instance._menuRoot = root;
            _instance._onHideComplete = callback;
            _instance.Init();
            
            Singleton<MenuCursor>.Instance.UnlockUserInput();
            return _instance;
        }
        /// <summary>
        /// ボタンガイドを表示
        /// </summary>
        public void SetButtonGuide(ButtonGuideType type)
        {
            // Redraws only when the requested type differs from the current one, so repeated calls
            // from step handlers do nothing.
            if( _currentButtonGuideType != type ){
                _currentButtonGuideType = type;
                switch (type){
                    case ButtonGuideType.NONE:
                        // Each type sets all six slots, 0 to 5, and hides the ones it does not
                        // use, so no label from an earlier type stays on screen.
                        _buttonGuide.InitializeElement(0, false, "", "", false);
                        _buttonGuide.InitializeElement(1, false, "", "", false);
                        _buttonGuide.InitializeElement(2, false, "", "", false);
                        _buttonGuide.InitializeElement(3, false, "", "", false);
                        _buttonGuide.InitializeElement(4, false, "", "", false);
                        _buttonGuide.InitializeElement(5, false, "", "", false);
                        break;
						
                    case ButtonGuideType.CANCEL_ONLY:
                        _buttonGuide.InitializeElement(0, true,  _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(1, false, "", "", false);
                        _buttonGuide.InitializeElement(2, false, "", "", false);
                        _buttonGuide.InitializeElement(3, false, "", "", false);
                        _buttonGuide.InitializeElement(4, false, "", "", false);
                        _buttonGuide.InitializeElement(5, false, "", "", false);
                        break;
						
                    case ButtonGuideType.CANCEL_DECISION:
                        _buttonGuide.InitializeElement(0, true,  _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(1, true,  _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
                        _buttonGuide.InitializeElement(2, false, "", "", false);
                        _buttonGuide.InitializeElement(3, false, "", "", false);
                        _buttonGuide.InitializeElement(4, false, "", "", false);
                        _buttonGuide.InitializeElement(5, false, "", "", false);
                        break;
						
                    // SelectVehicle and FocusVehicle later replace slot 0's text with the vehicle
                    // list's current sort name.
                    case ButtonGuideType.SELECT_VEHICLE:
                        _buttonGuide.InitializeElement(0, true,  _buttonGuideDictionary[ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X, false, false);
                        _buttonGuide.InitializeElement(1, true,  _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false, false);
                        _buttonGuide.InitializeElement(2, true,  _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false, false);
                        _buttonGuide.InitializeElement(3, false, "", "", false);
                        _buttonGuide.InitializeElement(4, false, "", "", false);
                        _buttonGuide.InitializeElement(5, false, "", "", false);
                        break;
						
                    default:
                        break;
                }
            }
        }
        
        /// <summary>
        /// Titles for the three grouped lists. LeftList and RightList later copy the current list's
        /// title into the breadcrumb.
        /// </summary>
        private void SetListTitle()
        {
            _listControllerWeaponMount.SetTitle(_menuTitleDictionary[MenuTitleType.WEAPON_MOUNT]);
            _listControllerChipSocket.SetTitle(_menuTitleDictionary[MenuTitleType.CHIP_SOCKET]);
            _listControllerChassisMenu.SetTitle(_menuTitleDictionary[MenuTitleType.CHASSIS_MENU]);
        }
        
        /// <summary>
        /// 初期化を行う
        /// </summary>
        private void Init()
        {
            //ボタンガイド初期化
            SetButtonGuide(ButtonGuideType.NONE);
            
            //メニュータイトル
            _menuTitle.Clear();
                        
            //イン処理
            MenuIn();
            
            //戦車リスト選択
            MenuCursor.Instance.MoveInto(_listControllerVehicle.gameObject.GetComponent<MenuCursorTarget>());
            // CancelVehicle pops this history entry before the menu hides, so the cursor history
            // stays balanced.
            MenuCursor.Instance.MoveHistoryPush();
            
            // The money plate is optional in the prefab, and every use of it in this class checks
            // for null first.
            if(_moneyPlate != null) {
                _moneyPlate.Initialize();
            }
            
            //リスト作成
            MakeVehicleList();
            
            // The three lists are registered in the order mount, socket, chassis. lastgroup stores
            // the group's current index and passes it back to Open.
            _listGroup.Initialize(null);
            _listGroup.AddListGroup(_listControllerWeaponMount, _weaponMountActive);
            _listGroup.AddListGroup(_listControllerChipSocket,  _chipSocketActive);
            _listGroup.AddListGroup(_listControllerChassisMenu, _chassisSocketActive);
            // The grouped lists stay hidden until SelectCostom calls Open on the group after a
            // vehicle is chosen.
            _listGroup.SetVisible(false);
            
            //ステップ変更
            ChangeStep(CustomStep.SELECT_VEHICLE);
            
        }
        
        /// <summary>
        /// メニューの開始処理
        /// </summary>
        public override void MenuStart()
        {
            //メニュー用ModelRenderを有効化
            LightControllerForUI3DModels.Instance.ShowRequest();
            
            MenuCursor.Instance.SetAutoButtonSoundPlay(true);
        }
        
        /// <summary>
        /// メニュー終了処理
        /// </summary>
        public override void MenuEnd()
        {
            //メニュー用ModelRenderを無効化
            LightControllerForUI3DModels.Instance.HideRequest();
        }  
        
        protected override void OnDestroy()
        {
            // Unity's bool conversion is false for a destroyed object. The static is cleared here
            // so that a later Open starts from null.
            if((bool)_instance) {
                _instance = null;
            }
        }
        
        public void OnCancel_Common()
        {
            // HideMenu is inherited from MenuBase, and the callback given to Open is stored for it
            // as _onHideComplete.
            StartCoroutine(HideMenu());
        }
        
        public void OnCancel_MoveBack()
        {
            MenuCursor.Instance.MoveBack();
        }
        
        //-------------------------------------------------------------------------------
        //  UI
        //-------------------------------------------------------------------------------
        /// <summary>
        /// ステップ変更
        /// </summary>
        private void ChangeStep(CustomStep step)
        {
            // The handler for the new step runs first, then the money plate is refreshed, and only
            // then is the step recorded. Handlers therefore still see the previous value of
            // _customStep.
            switch (step){
                case CustomStep.SELECT_VEHICLE:
                    SelectVehicle();
                    break;
                    
                case CustomStep.SELECT_CUSTOM:
                    SelectCostom();
                    break;
                    
                case CustomStep.SELECT_MOUNT_COSTOM:
                    MountCustomSelect();
                    break;
                    
                case CustomStep.SELECT_SOCKET_COSTOM:
                    SocketCustomSelect();
                    break;
					
				case CustomStep.UNEQUIP_THREE_SLOT_CHIP:
					SelectThreeSlotChipUnEquip();
					break;

                case CustomStep.OPEN_DIALOG:
					OpenDialog();
                    break;

                case CustomStep.APPLY_CUSTOM:
					ApplyCustom();
                    break;

                case CustomStep.RESULT:
                    break;
            }
            
            // This refresh runs on every step change, so the displayed gold follows
            // PayGoldAndMaterials, which runs just before ApplyCustom moves back to SELECT_CUSTOM.
            if(_moneyPlate != null) {
                _moneyPlate.UpdateMoneyAndScrap();
            }
            _customStep = step;
        }  
        /// <summary>
        /// 戦車リストの表示
        /// </summary>
        private void SelectVehicle(){
            // Returning to vehicle selection clears the chosen vehicle, mount, socket, price and
            // saved list index. _selectedCustomCommand and _selectedCustomID keep their old values
            // until the next decision overwrites them.
            _targetVehicleEntity                = null;
            _targetWeaponMountEntity            = null;
            _targetChipSocketEntity            = null;
			lastgroup							= 0;
            _selectedCustomCommnandPrice        = 0;
            
            // Both the GameObject and the list's own active state are set, because SelectCostom
            // only deactivates the GameObject.
            _listControllerVehicle.gameObject.SetActive(true);
            _listControllerVehicle.SetActive(true);
            _listGroup.SetVisible(false);
            
            // The breadcrumb is rebuilt with two entries: the top title, then the vehicle list's
            // current sort name at index 1, which FocusVehicle updates.
            _menuTitle.Clear();
            _menuTitle.Add(_menuTitleDictionary[MenuTitleType.TOP]);
            _menuTitle.Add(_listControllerVehicle.GetNowSortName(0));
            
            SetButtonGuide(ButtonGuideType.SELECT_VEHICLE);
            _buttonGuide.SetTextGuide(0, _listControllerVehicle.GetNowSortName(1));
            
        }
        /// <summary>
        /// 改造リスト作成
        /// </summary>
        private void SelectCostom(){
            
            // Hides the vehicle list and all four mount and socket detail lists. This step is
            // reached from vehicle selection, from the detail menus and after a purchase, so any
            // of them may be showing.
            _listControllerVehicle.gameObject.SetActive(false);
            _listControllerWeaponMountMenu.gameObject.SetActive(false);
            _listControllerChipSocketMenu.gameObject.SetActive(false);
            _listControllerWeaponMountTarget.gameObject.SetActive(false);
            _listControllerChipSocketTarget.gameObject.SetActive(false);
            
			SetListTitle();
            
            // All three lists are rebuilt from the current _targetVehicleEntity, and then the
            // group reopens lastgroup. After ApplyCustom they show the vehicle's new mounts,
            // sockets and reinforcement.
            MakeWeaponMountList();
            MakeChipScoketList();
            MakeChassisMenuList();
            
			
            //前回開いてたリスト
            _listGroup.Open(lastgroup);
            
            SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
            
        }
        /// <summary>
        /// マウント変更項目を表示
        /// </summary>
        private void MountCustomSelect()
        {
			// The current group index is saved before the group is hidden, so SelectCostom can
			// reopen the same list after the mount menu closes.
			lastgroup = _listGroup.GetCurrentIndex();
			_listGroup.SetVisible(false);
            
			// The target list shows the one mount being changed, and the menu list below it offers
			// the other mount types with prices. Only the menu list is set active.
			_listControllerWeaponMountTarget.gameObject.SetActive(true);
			MakeMountCustomTargetList();
            
            _listControllerWeaponMountMenu.gameObject.SetActive(true);
			MakeMountCustomMenuList(); 
			_listControllerWeaponMountMenu.SetActive(true);
        }
        /// <summary>
        /// ソケット変更項目を表示
        /// </summary>
        private void SocketCustomSelect()
        {
			// Same pattern as MountCustomSelect but for a socket: save the group index, hide the
			// group, then show the one-row target list and the command list.
			lastgroup = _listGroup.GetCurrentIndex();
			_listGroup.SetVisible(false);
            
			_listControllerChipSocketTarget.gameObject.SetActive(true);
			MakeSocketCustomTargetList();
            
			_listControllerChipSocketMenu.gameObject.SetActive(true);
			MakeSocketCustomMenuList();
			_listControllerChipSocketMenu.SetActive(true);
			
        }
		/// <summary>
		/// ダイアログを開いてよいか
		/// </summary>
		private void OpenDialog()
		{
			// Errors are checked only when the dialog is about to open, using the price and
			// command stored by the last decide callback.
			var errorTypeList = GetErrorTypeList();
			//エラーがないなら、改造ダイアログ表示
			if (errorTypeList.Count == 0) {
			
				//文言を作成
				var dialofMessage = GetDialogMessage();
                
				//ダイアログを開く
                _commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(gameObject);
				// Shop-style yes/no dialog showing the stored price. Yes leads to APPLY_CUSTOM,
				// and No leads back to SELECT_CUSTOM.
				_commonDialogComponent.OpenYesNo_Shop("", dialofMessage, _selectedCustomCommnandPrice, DialogYes, DialogNo);
			}
			//エラーがあるなら警告ダイアログ表示
			else{
				//ダイアログを開く
                _commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(gameObject);
				// Only one warning is shown, even when several errors apply. Closing it returns to
				// SELECT_CUSTOM through DialogNo, and nothing is applied or charged.
				if (errorTypeList.IndexOf(ErrorType.MONEY) != -1)
                    _commonDialogComponent.OpenCaution("", TextUtils.GetMessage(_warningDialogDictionary[ErrorType.MONEY]), DialogNo);
				//改造値が最大になっている
				else if (errorTypeList.IndexOf(ErrorType.REINFORCEMENT_MAX) != -1)
                    _commonDialogComponent.OpenCaution("", TextUtils.GetMessage(_warningDialogDictionary[ErrorType.REINFORCEMENT_MAX]), DialogNo);
				//軽量化値が最大になっている
				else if (errorTypeList.IndexOf(ErrorType.WEIGHT_SAVE_MAX) != -1)
                    _commonDialogComponent.OpenCaution("", TextUtils.GetMessage(_warningDialogDictionary[ErrorType.WEIGHT_SAVE_MAX]), DialogNo);
			}
		}
		/// <summary>
		/// ダイアログのYesが押される
		/// </summary>
		private void DialogYes(){
			// The purchase itself happens inside ApplyCustom, which ends by switching back to
			// SELECT_CUSTOM.
			ChangeStep(CustomStep.APPLY_CUSTOM);
		}
		/// <summary>
		/// ダイアログのNOが押される
		/// </summary>
		private void DialogNo(){
			// Rebuilds the lists and reopens the last grouped list without changing the vehicle.
			ChangeStep(CustomStep.SELECT_CUSTOM);
		}
        /// <summary>
        /// 改造しようとしているマウントのIDを返す
        /// </summary>
		private int GetUnequipMentMountId()
		{
			// Compares each mount row by reference and returns the index of the last matching row.
			// That index equals the mount's index because MakeWeaponMountList adds one row per
			// mount in order. If no row matches, the result stays 0.
			int unquipMountId = 0;
			for (int i = 0; i < _listMountCustom.Count; i++)
			{
				if (_targetWeaponMountEntity == _listMountCustom[i].mountEntity)
				{
					unquipMountId = i;
				}
			}
			return unquipMountId;
		}
        
        /// <summary>
        /// 最大ＳＰまで回復している状態にする
        /// </summary>
        private void HealVehicleSpMax(){
            
            // In survival mode SP is only lowered to the new maximum: for example, Sp 120 with
            // SpMax 100 becomes 100, while Sp 80 stays 80. Outside survival mode SP is always set
            // to the maximum.
            if(Pritavex.Core.Singleton<GameManager>.Instance.SurvivalModeFlag){
                if(_targetVehicleEntity != null && _targetVehicleEntity.Sp > _targetVehicleEntity.SpMax){
                    _targetVehicleEntity.Sp = _targetVehicleEntity.SpMax;
                }
            }else{
                if(_targetVehicleEntity != null){
                    _targetVehicleEntity.Sp = _targetVehicleEntity.SpMax;
                }
            }
        }
        
		/// <summary>
		/// 戦車の改造データの適用
		/// </summary>
		private void ApplyCustom(){
			// Picks the branch for the command stored by the decide callback. Each branch changes
			// the vehicle and then asks the status display to refresh.
			switch (_selectedCustomCommand)
			{
				//ソケットを開閉する命令
				case CommandType.SOOKCET_COMMAND_OPEN:
				case CommandType.SOOKCET_COMMAND_CLOSE:
                    
					// A three-slot chip reserved by SelectThreeSlotChipUnEquip or its dialog is
					// removed before the socket changes state, and the flag is cleared so it is
					// not acted on again.
					if(_reserveUneqipChip){
						UnequipThreeSocketChip(_targetThreeSocketChipEntity);
						_reserveUneqipChip = false;
					}
					
					//ソケットを開閉
					_targetChipSocketEntity.ChangeSocketState(_socketCustomType);

                    //最大ＳＰまで回復しておく
                    HealVehicleSpMax();

                    _statusVehicleData.UpdateParameter(true);
					break;
				//マウントを変更する命令
				case CommandType.MOUNT_COMMAND_CANNON:
				case CommandType.MOUNT_COMMAND_MACHINEGUN:
				case CommandType.MOUNT_COMMAND_SE:
				case CommandType.MOUNT_COMMAND_CLOSE:
					//マウントを変更する
					int unquipMountId = GetUnequipMentMountId();
					// The weapon on the mount is unequipped by mount index, and the display
					// refreshed, before ChangeMountType runs.
					_targetVehicleEntity.UnequipWeapon(unquipMountId);
                    _statusVehicleData.UpdateParameter(true);

					// Logs the chassis weight just before and just after the type change, tagged
					// with the command.
					Debug.LogWarning(">マウント変更重量直前:" + _targetVehicleEntity.ChassisWeight + "   コマンドタイプ:" + _selectedCustomCommand);
					_targetWeaponMountEntity.ChangeMountType(_mountCustomType);
					Debug.LogWarning(">マウント変更重量直後:" + _targetVehicleEntity.ChassisWeight + "   コマンドタイプ:" + _selectedCustomCommand);
                    
                    //最大ＳＰまで回復しておく
                    HealVehicleSpMax();
                    
                    _statusVehicleData.UpdateParameter(true);
					break;
                //補強する命令
				case CommandType.CHASSIS_REINFORCEMENT:
					
					// +1 raises reinforcement one step only if the vehicle allows it.
					// GetErrorTypeList has already stopped this case with REINFORCEMENT_MAX before
					// the dialog.
					ApplyReinforceStep(1);                
                    //最大ＳＰまで回復しておく
                    HealVehicleSpMax();
                    
                    _statusVehicleData.UpdateParameter(true);
					break;
                //軽量化する命令
				case CommandType.CHASSIS_WEIGHT_SAVE:
                    
					// -1 lowers the step for weight saving, checked in the same way through
					// WEIGHT_SAVE_MAX.
					ApplyReinforceStep(-1);
                    //最大ＳＰまで回復しておく
                    HealVehicleSpMax();
                    
                    _statusVehicleData.UpdateParameter(true);
					break;
                //補強しない命令
				case CommandType.CHASSIS_UNDO:
					// 0 resets reinforcement directly, with no limit check.
					ApplyReinforceStep(0);                    
                    //最大ＳＰまで回復しておく
                    HealVehicleSpMax();                    
                    _statusVehicleData.UpdateParameter(true);
					break;
                    
				default: break;
			}

			//プレイヤーから金を引く
			PayGoldAndMaterials();

            //SEを鳴らす
            AkSoundEngine.PostEvent("Play_Remodering", Pritavex.Core.Singleton<CamController>.Instance.Camera.gameObject);
			
			// Runs after the gold is charged and the sound is posted. Going back to SELECT_CUSTOM
			// rebuilds all three lists from the changed vehicle.
			ChangeStep(CustomStep.SELECT_CUSTOM);
		}
		/// <summary>
		/// 補強ステップを適用
		/// </summary>
		private void ApplyReinforceStep(int nextStep)
		{
			//０の場合は補強を解除する
			if (nextStep == 0) {
				// A value of 0 goes straight to Reinforce(0), whatever the current step. Any other
				// value is added to ReinforceStep and applied only if IsReinforceableTo allows it.
				// For example, step 2 with +1 tries 3, and step 0 with -1 tries -1.
				_targetVehicleEntity.Reinforce(nextStep);
				return;
			}
			//次の段階の補強値を求める
			int nextReinforceStep = _targetVehicleEntity.ReinforceStep + nextStep;
			//次の段階が充足可能なら
			if (_targetVehicleEntity.IsReinforceableTo(nextReinforceStep))
				_targetVehicleEntity.Reinforce(nextReinforceStep);
		}
		/// <summary>
		/// プレイヤーから金を引く
		/// </summary>
		private void PayGoldAndMaterials()
		{
			// Charges the stored price, then sets the first-modification flag.
			Singleton<GameManager>.Instance.PayGold(_selectedCustomCommnandPrice);
			Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_MOD_FIRST_TIME");
			
			//「 SF_MOD_MONEY_COUNT : 改造に使った金額」を更新
			int currentScrapCount = Singleton<GameManager>.Instance.GetIntegerFlag("SF_MOD_MONEY_COUNT");
			// Adds the price to the running total: a stored total of 1200 plus a price of 300 is
			// saved as 1500.
			int newScrapCount = currentScrapCount + _selectedCustomCommnandPrice;
			Singleton<GameManager>.Instance.SetFlag("SF_MOD_MONEY_COUNT",
														   newScrapCount);
			LikeabilityUtils.UpdateLikeability("PC010");
		}
        
        /// <summary>
        /// クルマリストの作成
        /// </summary>
        private void MakeVehicleList()
        {
            _listControllerVehicle.gameObject.SetActive(true);
            
            //クルマデータの取得
            var vehicleEntities = Singleton<GameManager>.Instance.GetAllVehicleEntities(false);
            //---------------------------------------------------------------------
            //リストデータのクリア
            _listVehicleCustom.Clear();
            
            //車リストの作成
            int count = 0;
            // Adds one row per vehicle, in the order GameManager returns them. count is each row's
            // position in that order.
            foreach (var entity in vehicleEntities) {
                ListControllerParameterVehicleCustom listData = new ListControllerParameterVehicleCustom();
                listData.Initialize(ListController.FactorType.NAME_ONLY, entity.VehicleName, false, -1, -1, 0, false, false);
                listData.vehicleEntity = entity;
                // Value A is the master data's BaseHp, listed under the base SP sort names. Value
                // B is the position, so sorting by B restores the order GameManager returned.
                listData.SetSortValue(entity.MasterData.BaseHp, count, -1, -1, -1);
                listData.SetSortText(entity.MasterData.SortName, "", "", "", "");
                count++;
                _listVehicleCustom.Add(listData);
            }
            
            // With no vehicles, a single blank placeholder row is added. Its vehicleEntity stays
            // null, which DecideVehicle and FocusVehicle check for.
            if(_listVehicleCustom.Count == 0){
                SetDummyData();
            }
            //---------------------------------------------------------------------
            //リストを操作可能にする
            List<ListControllerParameterBase> listData2 = new List<ListControllerParameterBase>();
            // The rows are copied into a list of the base type, because List<T> is invariant and
            // Initialize takes base-class rows.
            listData2.AddRange(_listVehicleCustom);
            
            // Six sort modes are registered in ascending/descending pairs: by sort name, by value
            // A and by value B.
            _listControllerVehicle.ClearSortType();
            _listControllerVehicle.AddSortType(   ListController.SortType.TEXT_A,          UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.ASCENDING));
            _listControllerVehicle.AddSortType(   ListController.SortType.TEXT_A_REVERSE,  UiUtils.GetSortName(UiUtils.SortType.JAPANESE_SYLLABARY, UiUtils.OrderType.DESCENDING));
            _listControllerVehicle.AddSortType(   ListController.SortType.VALUE_A,         UiUtils.GetSortName(UiUtils.SortType.BASE_SP,            UiUtils.OrderType.ASCENDING));
            _listControllerVehicle.AddSortType(   ListController.SortType.VALUE_A_REVERSE, UiUtils.GetSortName(UiUtils.SortType.BASE_SP,            UiUtils.OrderType.DESCENDING));
            _listControllerVehicle.AddSortType(   ListController.SortType.VALUE_B,         UiUtils.GetSortName(UiUtils.SortType.GET,                UiUtils.OrderType.ASCENDING));
            _listControllerVehicle.AddSortType(   ListController.SortType.VALUE_B_REVERSE, UiUtils.GetSortName(UiUtils.SortType.GET,                UiUtils.OrderType.DESCENDING));
            
            _listControllerVehicle.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerVehicle.Initialize(listData2, 0, 8, DecideVehicle, CancelVehicle, FocusVehicle, null, null, null);
            // Left and right do nothing on the vehicle list. The grouped lists get LeftList and
            // RightList instead.
            _listControllerVehicle.SetExtensionCallBack(DummyCallBack, DummyCallBack);
			
        }
        
        /// <summary>
        /// 戦車決定処理
        /// </summary>
        private void DecideVehicle(int id)
        {
            // The placeholder row has no vehicle, so deciding on it is ignored.
            if(_listVehicleCustom[id].vehicleEntity == null){
                return;
            }
            
            _targetVehicleEntity     = _listVehicleCustom[id].vehicleEntity;
            ChangeStep(CustomStep.SELECT_CUSTOM);
            
            // The last breadcrumb entry, the sort name, is replaced with the vehicle's name, and
            // the weapon-mount title is appended.
            _menuTitle.Change(_listVehicleCustom[id].vehicleEntity.VehicleName, _menuTitle.GetCount()-1);
            _menuTitle.Add(_menuTitleDictionary[MenuTitleType.WEAPON_MOUNT]);
        }
        
        /// <summary>
        /// 戦車リストのキャンセル処理
        /// </summary>
        private void CancelVehicle(int id)
        {
            // Pops the history entry pushed in Init, then hides the whole menu.
            MenuCursor.Instance.MoveHistoryPop();
            OnCancel_Common();
        }
        
        /// <summary>
        /// 戦車リストのフォーカス
        /// </summary>
        private void FocusVehicle(int id)
        {
            VehicleEntity entity = _listVehicleCustom[id].vehicleEntity;
            
            // The placeholder row has no status to show.
            if(entity == null){
                return;
            }
            
            // Any pending refresh for the previously focused vehicle is stopped, so only the
            // vehicle focused last is drawn.
            if( _updateCoroutine != null ){
                StopCoroutine(_updateCoroutine);
            }
                    
            _updateCoroutine = StartCoroutine(VehicleParamUpdate(entity));
            
            // Runs only when SelectVehicle has built the two-entry breadcrumb. The sort name at
            // index 1 and guide slot 0 are refreshed in case the sort changed.
            if(_menuTitle.GetCount() > 1){
                _menuTitle.Change(_listControllerVehicle.GetNowSortName(0), 1);
                _buttonGuide.SetTextGuide(0, _listControllerVehicle.GetNowSortName(1));
            }
        }
        
		/// <summary>
        /// 戦車ステータスの反映処理
        /// </summary>
		private IEnumerator VehicleParamUpdate(VehicleEntity entity){                
			
			float paramUpdateWaitTime = 0f; 
			// Waits half a second of unscaled time, so it still counts when the time scale is 0.
			// Scrolling quickly restarts the wait on each row, and only the row focused last is
			// loaded.
			while(paramUpdateWaitTime < 0.5f){			//０・５秒以内にフォーカスが移動した場合は更新せず上書きする
				paramUpdateWaitTime+=Time.unscaledDeltaTime;
				yield return null;
			}
						
            _statusVehicleData.SetUpParameter(entity, false, false);
			
			yield return null;
		}
		
        /// <summary>
        /// 拡張コールバックのダミー
        /// </summary>
        private void DummyCallBack()
        {
                    
        }
        
        /// <summary>
        /// 改造する場所のリスト作成
        /// </summary>
        private void MakeWeaponMountList()
        {
            // Returns early and leaves the list as it was when no vehicle is chosen;
            // MakeChipScoketList does the same.
            if(_targetVehicleEntity == null){
                Debug.LogWarning("MakeWeaponSocketList VehicleEntity is NULL");
                return;
            }
            
            //リストデータのクリア
            _listMountCustom.Clear();
            
            var mounts = _targetVehicleEntity.Mounts;
            // One row per mount in the vehicle's order, so a row index equals the mount index used
            // by GetUnequipMentMountId and the status display.
            for(int i = 0; i < mounts.Count; i++){
                ListControllerParameterMountCustom listData = new ListControllerParameterMountCustom();
                
                if(mounts[i].Type == MmItemVehicleWeapon.VehicleWeaponType.CANNON){
                    string text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_TYPE_CANNON]);
                    listData.Initialize(ListController.FactorType.NAME_ONLY, text, false, -1, -1, 0, false, false);
                    
                }else if(mounts[i].Type == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN){
                    string text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_TYPE_MACHINEGUN]);
                    listData.Initialize(ListController.FactorType.NAME_ONLY, text, false, -1, -1, 0, false, false);
                    
                }else if(mounts[i].Type == MmItemVehicleWeapon.VehicleWeaponType.SE){
                    string text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_TYPE_SE]);
                    listData.Initialize(ListController.FactorType.NAME_ONLY, text, false, -1, -1, 0, false, false);
                    
                }else if(mounts[i].Type == MmItemVehicleWeapon.VehicleWeaponType.NONE){
                    string text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_TYPE_NONE]);
                    listData.Initialize(ListController.FactorType.NAME_ONLY, text, false, -1, -1, 0, false, false);
                    
                }
                
                // Every mount row gets the MOUNT background with -1, while the one-row target list
                // passes the mount's index plus one.
                listData.SetBgName("MOUNT", -1);
                listData.mountEntity = mounts[i];
                
                _listMountCustom.Add(listData);
            }
            //---------------------------------------------------------------------
            //リストを操作可能にする
            List<ListControllerParameterBase> listData2 = new List<ListControllerParameterBase>();
            listData2.AddRange(_listMountCustom);
            
            _listControllerWeaponMount.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerWeaponMount.Initialize(listData2, 0, 8, DecideWeaponMount, CancelWeaponMount, FocusWeaponMount, null, null, null);
            // Left and right on the mount, socket and chassis lists switch between the three
            // grouped lists.
            _listControllerWeaponMount.SetExtensionCallBack(LeftList, RightList);
            
        }
        /// <summary>
        /// マウント改造リスト決定
        /// </summary>
        private void DecideWeaponMount(int id)
        {
            if(_listMountCustom[id].mountEntity == null){
                return;
            }
            
            _targetWeaponMountEntity = _listMountCustom[id].mountEntity;
            // The row index is kept as the mount index, used for the target list's background.
            _selectedCustomID = id;
            ChangeStep(CustomStep.SELECT_MOUNT_COSTOM);
        }
        
        /// <summary>
        /// 兵器のキャンセル命令
        /// </summary>
        private void CancelWeaponMount(int id)
        {
            // Clears the cannon-mount highlight before leaving. Cancel here goes back to vehicle
            // selection, not to an earlier list.
            _statusVehicleData.SetSelectCannonMount(-1);
            ChangeStep(VehicleCustomMenu.CustomStep.SELECT_VEHICLE);
        }
        
        /// <summary>
        /// 兵器にフォーカス中
        /// </summary>
        private void FocusWeaponMount(int id)
        {
            // Passes the row index, which is the mount's index, to the status display for the
            // matching weapon type. A closed mount clears the cannon highlight instead.
            switch(_listMountCustom[id].mountEntity.Type)
            {
                case MmItemVehicleWeapon.VehicleWeaponType.NONE:
                    _statusVehicleData.SetSelectCannonMount(-1);
                    break;
                
                case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
                    _statusVehicleData.SetSelectCannonMount(id);
                    break;
                    
                case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
                    _statusVehicleData.SetSelectMachineGunMount(id);
                    break;
                    
                case MmItemVehicleWeapon.VehicleWeaponType.SE:
                    _statusVehicleData.SetSelectSeMount(id);
                    break;
            }
        }
        
        /// <summary>
        /// 改造する場所のリスト作成
        /// </summary>
        private void MakeChipScoketList()
        {
            if(_targetVehicleEntity == null){
                Debug.LogWarning("MakeWeaponSocketList VehicleEntity is NULL");
                return;
            }
            
            //リストデータのクリア
            _listSocketCustom.Clear();
            
            var sockets = _targetVehicleEntity.Sockets;
            // One row per socket, labelled by whether it is open. The row index is the socket
            // index later passed to SeachThreeSocketChip.
            for(int i = 0; i < sockets.Count; i++){
                ListControllerParameterSokcetCustom listData = new ListControllerParameterSokcetCustom();

                if(sockets[i].IsOpen){
                    string text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.SOOKCET_TYPE_OPEN]);
                    listData.Initialize(ListController.FactorType.NAME_ONLY, text, false, -1, -1, 0, false, false);
                    
                }else{
                    string text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.SOOKCET_TYPE_CLOSE]);
                    listData.Initialize(ListController.FactorType.NAME_ONLY, text, false, -1, -1, 0, false, false);
                }
                listData.SetBgName("SOCKET", -1);
                // The socket entity is kept on the row so DecideChipSocket can read it back by row
                // index.
                listData.socketEntity = sockets[i];
                
                _listSocketCustom.Add(listData);
            }
            //---------------------------------------------------------------------
            //リストを操作可能にする
            List<ListControllerParameterBase> listData2 = new List<ListControllerParameterBase>();
            listData2.AddRange(_listSocketCustom);
            
            _listControllerChipSocket.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerChipSocket.Initialize(listData2, 0, 8, DecideChipSocket, CancelChipSocket, FocusChipSocket, null, null, null);
            _listControllerChipSocket.SetExtensionCallBack(LeftList, RightList);            
            
        }	

        /// <summary>
        /// ソケットのリスト決定
        /// </summary>
        private void DecideChipSocket(int id)
        {
            if(_listSocketCustom[id].socketEntity == null){
                return;
            }
            
            _targetChipSocketEntity = _listSocketCustom[id].socketEntity;
            // Stored as the socket index for SeachThreeSocketChip and for the status preview in
            // SelectThreeSlotChipUnEquip.
            _selectedCustomID = id;
            ChangeStep(CustomStep.SELECT_SOCKET_COSTOM);
        }
        
        /// <summary>
        /// ソケットのキャンセル命令
        /// </summary>
        private void CancelChipSocket(int id)
        {
            // Cancel on any of the three grouped lists returns to vehicle selection.
            ChangeStep(VehicleCustomMenu.CustomStep.SELECT_VEHICLE);
        }
        
        /// <summary>
        /// ソケットにフォーカス中
        /// </summary>
        private void FocusChipSocket(int id)
        {
        }
        /// <summary>
        ///守備力からコマンドの料金を決定する
        /// </summary>
        private int GetCommandPrice(int defencePower)
        {
            // The price band depends on defence in steps of 100: 150 uses
            // VEHICLE_CUSTOM_PRICE_100_199, and 400 or more uses VEHICLE_CUSTOM_PRICE_MAX.
            // Negative values fall into the first band.
            string priceConsKey = "VEHICLE_CUSTOM_PRICE_0_99";
            if(defencePower < 100){
                priceConsKey = "VEHICLE_CUSTOM_PRICE_0_99";
                
            }else if(defencePower < 200){
                priceConsKey = "VEHICLE_CUSTOM_PRICE_100_199";
                
            }else if(defencePower < 300){
                priceConsKey = "VEHICLE_CUSTOM_PRICE_200_299";
                
            }else if(defencePower < 400){
                priceConsKey = "VEHICLE_CUSTOM_PRICE_300_399";
                
            }else{
                priceConsKey = "VEHICLE_CUSTOM_PRICE_MAX";
            }
            
            // The result of Const.Get is truncated to int.
            return (int)Const.Get(priceConsKey);
        }
        /// <summary>
        /// シャーシ改造リスト作成
        /// </summary>
        private void MakeChassisMenuList()
        {
            //料金
            int chassisReinforcementPrice = GetCommandPrice(_targetVehicleEntity.Defence);
            // Reinforcement and weight saving use the same defence-based price. Removing
            // reinforcement has its own fixed constant.
            int chassisWeightSavePrice = GetCommandPrice(_targetVehicleEntity.Defence);
            int chassisCancelPrice = (int)Const.Get("VEHICLE_CUSTOM_PRICE_UNDO");
            
            //リストデータのクリア
            _listChassisCustom.Clear();
            //補強
            string text  = TextUtils.GetMessage(_commnandNameDictionary[CommandType.CHASSIS_REINFORCEMENT]);
            ListControllerParameterChassisCustom reinforcementListData = new ListControllerParameterChassisCustom();
            reinforcementListData.Initialize(ListController.FactorType.NAME_ONLY, text, false, -1, -1, 0, false, false);
            reinforcementListData.SetPrice(chassisReinforcementPrice);
            // Each row carries its command, so DecideChassisMenu and FocusChassisMenu can read it
            // by row index.
            reinforcementListData.commandType = CommandType.CHASSIS_REINFORCEMENT;
            _listChassisCustom.Add(reinforcementListData);
            //軽量化
            string text2  = TextUtils.GetMessage(_commnandNameDictionary[CommandType.CHASSIS_WEIGHT_SAVE]);
            ListControllerParameterChassisCustom weightSaveListData = new ListControllerParameterChassisCustom();
            weightSaveListData.Initialize(ListController.FactorType.NAME_ONLY, text2, false, -1, -1, 0, false, false);
            weightSaveListData.SetPrice(chassisWeightSavePrice);
            weightSaveListData.commandType = CommandType.CHASSIS_WEIGHT_SAVE;
            _listChassisCustom.Add(weightSaveListData);
            //補強の解除
            string text3  = TextUtils.GetMessage(_commnandNameDictionary[CommandType.CHASSIS_UNDO]);
            ListControllerParameterChassisCustom undoListData = new ListControllerParameterChassisCustom();
            undoListData.Initialize(ListController.FactorType.NAME_ONLY, text3, false, -1, -1, 0, false, false);
            undoListData.SetPrice(chassisCancelPrice);
            undoListData.commandType = CommandType.CHASSIS_UNDO;
            // Without this row the list has two entries, and indices 0 and 1 remain reinforcement
            // and weight saving in _listChassisCustom.
            if(_targetVehicleEntity != null && _targetVehicleEntity.ReinforceStep != 0){
			//現在補強している場合のみリストを表示する
                _listChassisCustom.Add(undoListData);
            }
            
            
            
            //---------------------------------------------------------------------
            //リストを操作可能にする
            List<ListControllerParameterBase> listData = new List<ListControllerParameterBase>();
            listData.AddRange(_listChassisCustom);
            
            _listControllerChassisMenu.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerChassisMenu.Initialize(listData, 0, 8, DecideChassisMenu, CancelChassisMenu, FocusChassisMenu, null, null, null);
            _listControllerChassisMenu.SetExtensionCallBack(LeftList, RightList);     
        }        
        
        private void DecideChassisMenu(int id)
        {
            // The current group is saved here because chassis commands go straight to a dialog,
            // without passing through MountCustomSelect or SocketCustomSelect, which would
            // otherwise save it.
            lastgroup = _listGroup.GetCurrentIndex();
            _selectedCustomCommand = _listChassisCustom[id].commandType;
            _selectedCustomCommnandPrice = _listChassisCustom[id].GetPrice();
            //補強する場合に重量オーバーになるかのチェック
            if (_selectedCustomCommand == CommandType.CHASSIS_REINFORCEMENT){
                //さらに変えても重量オーバーになる
                if( _statusVehicleData.UpdateParameterReinforce(1)){
                    //確認ダイアログ開く
                    _commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(gameObject);
                    // Shown when UpdateParameterReinforce(1) returns true. Yes continues to
                    // OPEN_DIALOG, and No returns to vehicle selection.
                    _commonDialogComponent.OpenYesNo("", "補強を行うと重量オーバーになり自走不能になりますが、よろしいですか？", DecideDialogReinforceWaightOver, CancelDialogReinforceWaightOver);
                }else{
                    //ダイアログ開く
					ChangeStep(CustomStep.OPEN_DIALOG);
                }
            }else{
                //ダイアログを開く
				ChangeStep(CustomStep.OPEN_DIALOG);
            }
        }
        
        private void CancelChassisMenu(int id)
        {
            ChangeStep(VehicleCustomMenu.CustomStep.SELECT_VEHICLE);
        }
        
        private void FocusChassisMenu(int id)
        {
            // Focusing a row already stores its command and price. It also previews the row on the
            // status display with +1, -1 or 0, the same steps ApplyReinforceStep receives.
            _selectedCustomCommand = _listChassisCustom[id].commandType;
            _selectedCustomCommnandPrice = _listChassisCustom[id].GetPrice();
            
            if(_selectedCustomCommand == CommandType.CHASSIS_REINFORCEMENT){
                
                _statusVehicleData.UpdateParameterReinforce(1);
                
            }else if(_selectedCustomCommand == CommandType.CHASSIS_WEIGHT_SAVE){
                
                _statusVehicleData.UpdateParameterReinforce(-1);
                
            }else{
                
                _statusVehicleData.UpdateParameterReinforce(0);
            }
        }
            
        private void DecideDialogReinforceWaightOver()
        {
            //ダイアログ開く
            ChangeStep(CustomStep.OPEN_DIALOG);
        }
        
        private void CancelDialogReinforceWaightOver()
        {
            // Declining the weight warning returns all the way to vehicle selection.
            ChangeStep(CustomStep.SELECT_VEHICLE);
        }
        
        /// <summary>
        /// マウント改造リスト作成
        /// </summary>
        private void MakeMountCustomMenuList()
        {
            //コマンドと改造後のマウント
            var commandTypeAndTargetMountDictionary = new Dictionary<CommandType, MmItemVehicleWeapon.VehicleWeaponType>
            {
                {CommandType.MOUNT_COMMAND_CANNON   ,  Master.MmItemVehicleWeapon.VehicleWeaponType.CANNON      },  
                {CommandType.MOUNT_COMMAND_MACHINEGUN  ,  Master.MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN  }, 
                {CommandType.MOUNT_COMMAND_SE   ,  Master.MmItemVehicleWeapon.VehicleWeaponType.SE      }, 
                {CommandType.MOUNT_COMMAND_CLOSE   ,  Master.MmItemVehicleWeapon.VehicleWeaponType.NONE  },
            };
			//料金
			int cannonMountCustomPrice    = (int)(Const.Get("MOUNT_CUSTOM_PRICE_CHANGE"));
			// All three type changes share one price constant. When the mount is closed they use
			// the open price instead, and closing always uses the close price.
			int machineGunMountCustomPrice = (int)(Const.Get("MOUNT_CUSTOM_PRICE_CHANGE"));
			int seMountCustomPrice        = (int)(Const.Get("MOUNT_CUSTOM_PRICE_CHANGE"));
			int closeMountCustomPrice     = (int)(Const.Get("MOUNT_CUSTOM_PRICE_CLOSE"));
            // For example, a closed mount offers cannon, machine gun and SE rows, each at
            // MOUNT_CUSTOM_PRICE_OPEN, and no close row.
            if(_targetWeaponMountEntity.Type == MmItemVehicleWeapon.VehicleWeaponType.NONE){
                //今決定しているマウントが閉じてるなら、開ける料金
    			cannonMountCustomPrice    = (int)(Const.Get("MOUNT_CUSTOM_PRICE_OPEN"));
    			machineGunMountCustomPrice = (int)(Const.Get("MOUNT_CUSTOM_PRICE_OPEN"));
    			seMountCustomPrice        = (int)(Const.Get("MOUNT_CUSTOM_PRICE_OPEN"));
    			closeMountCustomPrice     = (int)(Const.Get("MOUNT_CUSTOM_PRICE_CLOSE"));
            }
            //リストデータのクリア
            _listMountCommand.Clear();
            
            //カノンマウント
            string textCannon  = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_COMMAND_CANNON]);
            ListControllerParameterMountCommand listDataCannon = new ListControllerParameterMountCommand();
            listDataCannon.Initialize(ListController.FactorType.NAME_ONLY, textCannon, false, -1, -1, 0, false, false);
            listDataCannon.SetPrice(cannonMountCustomPrice);
            listDataCannon.commandType = CommandType.MOUNT_COMMAND_CANNON;
            // mountCustomType is the type ApplyCustom gives the mount; DecideMountCustom copies it
            // into _mountCustomType.
            listDataCannon.mountCustomType = commandTypeAndTargetMountDictionary[CommandType.MOUNT_COMMAND_CANNON];
            //マシンガンマウント
            string textMachinGun  = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_COMMAND_MACHINEGUN]);
            ListControllerParameterMountCommand listDataMachinGun = new ListControllerParameterMountCommand();
            listDataMachinGun.Initialize(ListController.FactorType.NAME_ONLY, textMachinGun, false, -1, -1, 0, false, false);
            listDataMachinGun.SetPrice(machineGunMountCustomPrice);
            listDataMachinGun.commandType = CommandType.MOUNT_COMMAND_MACHINEGUN;
            listDataMachinGun.mountCustomType = commandTypeAndTargetMountDictionary[CommandType.MOUNT_COMMAND_MACHINEGUN];
            //ＳＥマウント
            string textSE  = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_COMMAND_SE]);
            ListControllerParameterMountCommand listDataSE = new ListControllerParameterMountCommand();
            listDataSE.Initialize(ListController.FactorType.NAME_ONLY, textSE, false, -1, -1, 0, false, false);
            listDataSE.SetPrice(seMountCustomPrice);
            listDataSE.commandType = CommandType.MOUNT_COMMAND_SE;
            listDataSE.mountCustomType = commandTypeAndTargetMountDictionary[CommandType.MOUNT_COMMAND_SE];
            //マウントの解除
            string textClose  = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_COMMAND_CLOSE]);
            ListControllerParameterMountCommand listDataClose = new ListControllerParameterMountCommand();
            listDataClose.Initialize(ListController.FactorType.NAME_ONLY, textClose, false, -1, -1, 0, false, false);
            listDataClose.SetPrice(closeMountCustomPrice);
            listDataClose.commandType = CommandType.MOUNT_COMMAND_CLOSE;
            listDataClose.mountCustomType = commandTypeAndTargetMountDictionary[CommandType.MOUNT_COMMAND_CLOSE];
            
            //マウントが違うなら候補に出す
            if(_targetWeaponMountEntity.Type != MmItemVehicleWeapon.VehicleWeaponType.CANNON){
                // The mount's current type is left out. A machine-gun mount, for example, offers
                // cannon, SE and close, so every mount type yields three rows.
                _listMountCommand.Add(listDataCannon);
            }
            if(_targetWeaponMountEntity.Type != MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN){
                _listMountCommand.Add(listDataMachinGun);
            }
            if(_targetWeaponMountEntity.Type != MmItemVehicleWeapon.VehicleWeaponType.SE){
                _listMountCommand.Add(listDataSE);
            }
            if(_targetWeaponMountEntity.Type != MmItemVehicleWeapon.VehicleWeaponType.NONE){
                _listMountCommand.Add(listDataClose);
            }
            
                        
            //---------------------------------------------------------------------
            //リストを操作可能にする
            List<ListControllerParameterBase> listData = new List<ListControllerParameterBase>();
            listData.AddRange(_listMountCommand);
            
            _listControllerWeaponMountMenu.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerWeaponMountMenu.Initialize(listData, 0, 8, DecideMountCustom, CancelMountCustom, FocusMountCustom, null, null, null);
            _listControllerWeaponMountMenu.SetExtensionCallBack(DummyCommand, DummyCommand);     
        }
        
        private void DecideMountCustom(int id)
        {
            // Computed before the checks, because the weight preview needs the mount's index.
            int unquipMountId = GetUnequipMentMountId();
            _selectedCustomCommand = _listMountCommand[id].commandType;
            _selectedCustomCommnandPrice = _listMountCommand[id].GetPrice();
            // All three values are copied from the row before any dialog opens, and ApplyCustom
            // later reads them from the fields.
            _mountCustomType = _listMountCommand[id].mountCustomType;
            
            //閉じてるマウントを開く場合、重量オーバーになるかのチェック
            if(_targetWeaponMountEntity.Type == MmItemVehicleWeapon.VehicleWeaponType.NONE){
                //さらに変えても重量オーバーになる
                if (_statusVehicleData.UpdateParameterMountOpen(true, unquipMountId))
                {
                    //ダイアログを出す
                    _commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(gameObject);
                    // Only opening a closed mount is checked for weight, and this warning appears
                    // when UpdateParameterMountOpen returns true. Yes goes on to the price dialog,
                    // and No returns to SELECT_CUSTOM.
                    _commonDialogComponent.OpenYesNo("", "改造を行うと重量オーバーになり自走不能になりますが、よろしいですか？", DicideDialogMountWaightOver, CancelDialogMountWaightOver);
                }else{
                //　ダイアログ開く
			ChangeStep(CustomStep.OPEN_DIALOG);
                }
            }else{
                //ダイアログを開く
				ChangeStep(CustomStep.OPEN_DIALOG);
            }
        }
        
        /// <summary>
        /// Cancel from the mount command list returns to SELECT_CUSTOM, which reopens the group
        /// index saved by MountCustomSelect.
        /// </summary>
        private void CancelMountCustom(int id)
        {
            ChangeStep(CustomStep.SELECT_CUSTOM);
        }
        
        private void FocusMountCustom(int id)
        {
        }
        
		private void DicideDialogMountWaightOver()
        {
			ChangeStep(CustomStep.OPEN_DIALOG);
        }
        
        private void CancelDialogMountWaightOver()
        {
			ChangeStep(CustomStep.SELECT_CUSTOM);
        }
        
        /// <summary>
        ///ソケット改造リスト作成
        /// </summary>
        private void MakeSocketCustomMenuList()
        {
            //コマンドと改造後のソケット状態
            var commandTypeAndTargetSocketDictionary = new Dictionary<CommandType, bool>
            {
                {CommandType.SOOKCET_COMMAND_OPEN    ,  true                      },  
                {CommandType.SOOKCET_COMMAND_CLOSE   ,  false                     }, 
            };
			//料金 	
			int openSocketCustomPrice  = (int)(Const.Get("SOCKET_CUSTOM_PRICE_OPEN"));
			int closeSocketCustomPrice = (int)(Const.Get("SOCKET_CUSTOM_PRICE_CLOSE"));
                        

            //リストデータのクリア
            _listSocketCommand.Clear();
            
            // Exactly one row is built: open for a closed socket, close for an open one.
            // socketCustomType true means open, and that value is what ChangeSocketState later
            // receives.
            if(_targetChipSocketEntity.IsOpen == false){
            //ソケットを開く
            string textOpen  = TextUtils.GetMessage(_commnandNameDictionary[CommandType.SOOKCET_COMMAND_OPEN]);
            ListControllerParameterSocketCommand listDataOpen = new ListControllerParameterSocketCommand();
            listDataOpen.Initialize(ListController.FactorType.NAME_ONLY, textOpen, false, -1, -1, 0, false, false);
            listDataOpen.SetPrice(openSocketCustomPrice);
            listDataOpen.commandType = CommandType.SOOKCET_COMMAND_OPEN;
            listDataOpen.socketCustomType = commandTypeAndTargetSocketDictionary[CommandType.SOOKCET_COMMAND_OPEN];
            listDataOpen.SetBgName("SOCKET", -1);
            _listSocketCommand.Add(listDataOpen);
            }else{
            //ソケットを閉じる
            string textClose = TextUtils.GetMessage(_commnandNameDictionary[CommandType.SOOKCET_COMMAND_CLOSE]);
            ListControllerParameterSocketCommand listDataClose = new ListControllerParameterSocketCommand();
            listDataClose.Initialize(ListController.FactorType.NAME_ONLY, textClose, false, -1, -1, 0, false, false);
            listDataClose.SetPrice(closeSocketCustomPrice);
            listDataClose.commandType = CommandType.SOOKCET_COMMAND_CLOSE;
            listDataClose.socketCustomType = commandTypeAndTargetSocketDictionary[CommandType.SOOKCET_COMMAND_CLOSE];
            listDataClose.SetBgName("SOCKET", -1);
            _listSocketCommand.Add(listDataClose);                
            }
            
            //---------------------------------------------------------------------
            //リストを操作可能にする
            List<ListControllerParameterBase> listData = new List<ListControllerParameterBase>();
            listData.AddRange(_listSocketCommand);
            
            _listControllerChipSocketMenu.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerChipSocketMenu.Initialize(listData, 0, 8, DecideSocketCustom, CancelSocketCustom, FocusSocketCustom, null, null, null);
            _listControllerChipSocketMenu.SetExtensionCallBack(DummyCommand, DummyCommand);     
        }

        private void DecideSocketCustom(int id)
        {
                _selectedCustomCommand = _listSocketCommand[id].commandType;
                _selectedCustomCommnandPrice = _listSocketCommand[id].GetPrice();

                _socketCustomType = _listSocketCommand[id].socketCustomType;
                // _selectedCustomID is the socket index set by DecideChipSocket. If a three-slot
                // chip covers that socket, the chip question comes before the price dialog.
                if(SeachThreeSocketChip(_selectedCustomID)){
                    ChangeStep(CustomStep.UNEQUIP_THREE_SLOT_CHIP);
                }else{
                    ChangeStep(CustomStep.OPEN_DIALOG);
                }
                
        }		
		/// <summary>
		/// 着脱する事になったソケットに3ソケット埋め込みチップが埋め込まれているか
		/// </summary>
		private bool SeachThreeSocketChip(int socketID)
		{
			bool returnValue = false;
			int	threeSocketChipPlacement = -1;	//３スロットチップが埋め込まれている場所
			//--------------------------------------------------
			//埋め込まれてるチップを返す時に、外した状況を作らないので
			//わざわざ、GetTraitChip()してません
			var socketChips = _targetVehicleEntity.GetAllTraitChip(true);
			// Both are reset at every socket decision, so a reservation left by an earlier
			// cancelled attempt is dropped.
			_targetThreeSocketChipEntity = null;
			_reserveUneqipChip = false;
			for (int i = 0; i < socketChips.Count; i++)
			{
				// Scans all chip slots. When more than one three-slot chip is present, the last
				// one found is kept.
				if (socketChips[i] != null && UiUtils.Is3Socket(socketChips[i].MasterData.ItemId))
				{
					threeSocketChipPlacement = i;
					_targetThreeSocketChipEntity = socketChips[i];
				}
			}
			//--------------------------------------------------
			if (threeSocketChipPlacement != -1)
			{
				// Treats the chip as covering its own slot and the two after it, so this is true
				// when the socket is 0 to 2 places after the chip. A chip at slot 2 matches
				// sockets 2, 3 and 4 (differences 0, -1, -2) but not socket 1 (1) or socket 5
				// (-3).
				var slotChangeChip = threeSocketChipPlacement - socketID;
				if (0 >= slotChangeChip && slotChangeChip > -3)
				{
					returnValue = true;
				}
			}
			return returnValue;
		}
		/// <summary>
		/// 渡された3ソケットチップを外す
		/// </summary>
		private void UnequipThreeSocketChip(ItemVehicleTraitChipEntity socketChipEntity)
		{
			// Finds the chip by reference in the same full slot list and unequips it by that slot
			// index.
			var socketChips = _targetVehicleEntity.GetAllTraitChip(true);
			for (int i = 0; i < socketChips.Count; i++)
			{
				if (socketChips[i] == socketChipEntity)
				{
					_targetVehicleEntity.UnequipTraitChip(i);
				}
			}
		}
        private void CancelSocketCustom(int id)
        {
            ChangeStep(VehicleCustomMenu.CustomStep.SELECT_CUSTOM);
        }
        
        private void FocusSocketCustom(int id)
        {
        }
        
		/// <summary>
		/// 適応しようとしているチップを外す
		/// </summary>
		private void SelectThreeSlotChipUnEquip()
		{
            
			// With no chip found, this logs and returns without changing step, so the menu stays
			// where it was.
			if (_targetThreeSocketChipEntity == null)
			{
				Debug.LogWarning("SelectThreeSlotChipUnEquip Target is null.");
				return;
			}
			//外す場合に、本数が変わるか
			if(_statusVehicleData.UpdateParameterRemoveItem(StatusVehicleData.ItemType.CHIP, _selectedCustomID, 0, 0, 0))
            {
				_commonDialogComponent = UiUtils.InstantiateCommonDialogForIB(gameObject);
				// UpdateParameterRemoveItem previews removing the chip at the socket index; when
				// it returns true the player is warned first. Yes reserves the removal, and No
				// returns to SELECT_SOCKET_COSTOM.
				_commonDialogComponent.OpenYesNo("", "ソケットを閉じると特性チップが外れ自走不能になりますが、よろしいですか？",DialogThreeSocketCallBackYes, DialogThreeSocketCallBackNo);
			}
			else
			{
				// Here too the chip removal is only reserved; ApplyCustom removes it after the
				// price and confirmation dialog is accepted.
				_reserveUneqipChip = true;
				ChangeStep(CustomStep.OPEN_DIALOG);
			}
		}
		private void DialogThreeSocketCallBackYes()
		{
			_reserveUneqipChip = true;
			ChangeStep(CustomStep.OPEN_DIALOG);
		}
		private void DialogThreeSocketCallBackNo()
		{
			_reserveUneqipChip = false;
			// Going back to SELECT_SOCKET_COSTOM rebuilds the socket target and command lists for
			// the same socket.
			ChangeStep(CustomStep.SELECT_SOCKET_COSTOM);
		}
        
        /// <summary>
        /// マウント改造対象リスト作成
        /// </summary>
        private void MakeMountCustomTargetList()
        {
            //リストデータのクリア
            List<ListControllerParameterBase> listData = new List<ListControllerParameterBase>();
            
            string text  = "";
            if(_targetWeaponMountEntity.Type == MmItemVehicleWeapon.VehicleWeaponType.CANNON){
                text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_TYPE_CANNON]);
                    
            }else if(_targetWeaponMountEntity.Type == MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN){
                text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_TYPE_MACHINEGUN]);
                    
            }else if(_targetWeaponMountEntity.Type == MmItemVehicleWeapon.VehicleWeaponType.SE){
                text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_TYPE_SE]);
                    
            }else if(_targetWeaponMountEntity.Type == MmItemVehicleWeapon.VehicleWeaponType.NONE){
                text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.MOUNT_TYPE_NONE]);
                    
            }
                
            ListControllerParameterBase listDataItem = new ListControllerParameterBase();
            listDataItem.Initialize(ListController.FactorType.NAME_ONLY, text, false, -1, -1, 0, false, false);
            // The one-row list shows the mount's current type, with its background index set to
            // the mount index plus one.
            listDataItem.SetBgName("MOUNT", _selectedCustomID+1);
                
            listData.Add(listDataItem);
            
            // A single row with no callbacks, so this list is display only.
            _listControllerWeaponMountTarget.Initialize(listData, 0, 1, null, null, null, null, null, null);

        }
        /// <summary>
        /// ソケット改造対象リスト作成
        /// </summary>
        private void MakeSocketCustomTargetList()
        {
            //リストデータのクリア
            List<ListControllerParameterBase> listData = new List<ListControllerParameterBase>();
            
            string text  = "";
            if(_targetChipSocketEntity.IsOpen){
                text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.SOOKCET_TYPE_OPEN]);
            }else{
                text = TextUtils.GetMessage(_commnandNameDictionary[CommandType.SOOKCET_TYPE_CLOSE]);
            }
                
            ListControllerParameterBase listDataItem = new ListControllerParameterBase();
            listDataItem.Initialize(ListController.FactorType.NAME_ONLY, text, false, -1, -1, 0, false, false);
            // Same as the mount target list: current open or closed state, with background index
            // set to the socket index plus one.
            listDataItem.SetBgName("SOCKET", _selectedCustomID+1);
                
            listData.Add(listDataItem);
            
            _listControllerChipSocketTarget.Initialize(listData, 0, 1, null, null, null, null, null, null);

        }  

        
        //-------------------------------------------------------------------------------
        //  Dialog
        //-------------------------------------------------------------------------------
        /// <summary>
        /// 確認ダイアログのメッセージを返す
        /// </summary>
        private string GetDialogMessage()
        {
			// A command with no confirmation text gives an empty message and logs a warning.
			if (_customDialogDictionary.ContainsKey(_selectedCustomCommand) == false) {
				Debug.LogWarning("GetDialogMessage Key NotFound.");
				return "";
			}
			// For example, a price of 300 gives "300Ｇ" followed by the localised confirmation
			// text.
			return _selectedCustomCommnandPrice + "Ｇ" + TextUtils.GetMessage(_customDialogDictionary[_selectedCustomCommand]);
        }
		                
        //-------------------------------------------------------------------------------
        //  Utility
        //-------------------------------------------------------------------------------
        
        /// <summary>
        /// 左リストへの移動
        /// </summary>
        private void LeftList()
        {
            // Clears the cannon-mount highlight, moves the group one list back, plays the cursor
            // sound and puts the new list's title in the last breadcrumb entry. RightList does the
            // same but moves forward.
            _statusVehicleData.SetSelectCannonMount(-1);
            _listGroup.Back();
            AkSoundEngine.PostEvent("Play_Cursor", Pritavex.Core.Singleton<CamController>.Instance.Camera.gameObject);
            _menuTitle.Change(_listGroup.GetCurrentListTitle(), _menuTitle.GetCount()-1);
        }
        /// <summary>
        /// 右リストへの移動
        /// </summary>
        private void RightList()
        {
            _statusVehicleData.SetSelectCannonMount(-1);
            _listGroup.Next();
            AkSoundEngine.PostEvent("Play_Cursor", Pritavex.Core.Singleton<CamController>.Instance.Camera.gameObject);
            _menuTitle.Change(_listGroup.GetCurrentListTitle(), _menuTitle.GetCount()-1);
        }
        /// <summary>
        /// ダミー命令
        /// </summary>
        private void DummyCommand()
        {
            
        }
        
        
        /// <summary>
        /// エラータイプのリストを返す。
        /// </summary>
        private List<ErrorType> GetErrorTypeList()
        {
            List<ErrorType> errorTypeList = new List<ErrorType>();
            //お金がない
            if(Pritavex.Core.Singleton<GameManager>.Instance.Gold < _selectedCustomCommnandPrice){
                // 500 gold against a price of 800 adds MONEY, while a price equal to the gold is
                // allowed.
                errorTypeList.Add(ErrorType.MONEY);
            }
            //補強ダイアログが選択されている
            if( _selectedCustomCommand == CommandType.CHASSIS_REINFORCEMENT ){
                int nextReinforceStep = _targetVehicleEntity.ReinforceStep + 1;
                // Reinforcement is checked against the step one above the current one, and weight
                // saving against the step one below, the same targets ApplyReinforceStep uses.
                if (!_targetVehicleEntity.IsReinforceableTo(nextReinforceStep))
                    errorTypeList.Add(ErrorType.REINFORCEMENT_MAX);
            }
            //軽量化ダイアログが選択されている
            if( _selectedCustomCommand == CommandType.CHASSIS_WEIGHT_SAVE ){
                int nextReinforceStep = _targetVehicleEntity.ReinforceStep - 1;
                if (!_targetVehicleEntity.IsReinforceableTo(nextReinforceStep))
                    errorTypeList.Add(ErrorType.WEIGHT_SAVE_MAX);
            }
            // An empty list lets OpenDialog show the purchase dialog.
            return errorTypeList;
        }
        
        /// <summary>
        /// ダミーデータをセット
        /// </summary>
        private void SetDummyData()
        {
        //選択できる車がない場合の表示
            ListControllerParameterVehicleCustom listData = new ListControllerParameterVehicleCustom();
            listData.Initialize(ListController.FactorType.BLANK, "選択可能な車がありません", true, -1, -1, 0, false, false);
            _listVehicleCustom.Add(listData);
        }
        
        /// <summary>
        /// Each row class adds to the list's base parameter the entity or command that the decide
        /// and focus callbacks read back by row index.
        /// </summary>
        private class ListControllerParameterVehicleCustom: ListControllerParameterBase
        {
            public VehicleEntity vehicleEntity;
        }
        private class ListControllerParameterMountCustom: ListControllerParameterBase
        {
            public VehicleMountEntity mountEntity;
        }
        private class ListControllerParameterSokcetCustom: ListControllerParameterBase
        {
            public VehicleSocketEntity socketEntity;
        }
        private class ListControllerParameterChassisCustom: ListControllerParameterBase
        {
            public CommandType commandType;
        }
        private class ListControllerParameterMountCommand: ListControllerParameterBase
        {
            public CommandType commandType;
            /// <summary>
            /// The mount type that ApplyCustom will set.
            /// </summary>
            public MmItemVehicleWeapon.VehicleWeaponType mountCustomType;
        }
        private class ListControllerParameterSocketCommand: ListControllerParameterBase
        {
            public CommandType commandType;
            public bool socketCustomType;
        }
    }
}
