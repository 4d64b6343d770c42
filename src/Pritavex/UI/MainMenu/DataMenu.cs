/*
 * Runs the main menu's data screen as one cached instance that switches among achievement, wanted
 * info and library pages. Load builds the instance once from a Resources prefab and leaves it
 * inactive. Open reparents it, stores the close callback in aoz and runs Init, which resets the
 * title, button guide, page list and right panels, then shows the menu and places the cursor. UI
 * event handlers show one page at a time through HideAllMenuObj and set the matching title and
 * button guide. Cancelling at the top level closes the menu through the HideMenu coroutine, which
 * then invokes the stored callback.
 */
using System.Collections;
using System.Collections.Generic;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Pritavex.UI.MainMenu
{
	public class DataMenu : MenuBase
	{
        // 何を表示しているか判別用
        private enum MessageType
        {
            ACHIEVE = 0,    // ミッション
            WANTED_INFO,    // 懸賞金情報
            LIBRARY,        // 図鑑（モンスター、武器類）
            MONSTER_DATA,   // モンスターデータ
            VEHICLE_DATA,   // 装備データ
            HUMAN_DATA,     // 人武器
        }

        // ボタンガイド判別用
        private enum ButtonGuideType
        {
            /// <summary>
            /// Value 0, so a newly constructed DataMenu's _currentButtonGuideType starts here, and
            /// the first SetButtonGuide(NONE) call in Init is not skipped.
            /// </summary>
            CANCEL_ONLY = 0, // 戻るボタンだけ登録
            CANCEL_DECISION, // 戻る、決定ボタン登録
            /// <summary>
            /// Uses the same return-only layout as CANCEL_ONLY. Because it is a separate value,
            /// switching between the two still passes the early-return check and updates the
            /// tracked type.
            /// </summary>
            WANTED,          // 懸賞金と同じものを装備中の場合
            MONSTER_DATA,    // モンスターデータ
            VEHICLE_DATA,    // 装備データ
            NONE,            // 空のボタンガイド
        }

        // ボタンガイドメッセージ
        private enum ButtonGuideMessage
        {
            DECISION = 0, // 決定
            RETURN,       // 戻る
            SORT,         // ソート
        }

        // リソースプレハブ
        private static GameObject dataPrefab;
		/// <summary>
		/// Static and shared across opens. Load fills it once, and Open and Deactivate use it, so
		/// Load must run before Open.
		/// </summary>
		private static GameObject _instanceGameObject;

		/// <summary>
		/// The DataMenu component on _instanceGameObject, taken in Load. Open configures the menu
		/// through this reference.
		/// </summary>
		private static DataMenu _instance;
		/// <summary>Set by Open; runs once the menu has closed.</summary>
		private UnityAction aoz;

		[SerializeField]
		private MenuCursorTarget _defaultCursorTarget;

		[SerializeField]
		private GameObject _achieveMenuObj;

		[SerializeField]
		private GameObject _wantedInfoMenuObj;

		[SerializeField]
		private GameObject _libraryMenuObj_Category;

		[SerializeField]
		private GameObject _libraryMenuObj_Monster;

		[SerializeField]
		private GameObject _libraryMenuObj_VehicleWeapon;

		[SerializeField]
		private GameObject _libraryMenuObj_HumanWeapon;

		// 以下右パネル系
		[SerializeField]
		private GameObject _rightPanelWantedInfo;

		[SerializeField]
		private GameObject _rightPanelMonsterData;

		[SerializeField]
		private GameObject _rightPanelVehicleDescription;

		[SerializeField]
		private GameObject _rightPanelHumanDescription;

		/// <summary>
		/// Rebuilt from the six page fields on every Init. HideAllMenuObj loops over it, so Init
		/// must run before any page switch.
		/// </summary>
		private List<GameObject> _allMenuObjList;

		// ボタンガイドメッセージ格納用
		private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
		{
            { ButtonGuideMessage.DECISION, TextUtils.GetMessage("ui_000_00_0086") },
            { ButtonGuideMessage.RETURN, TextUtils.GetMessage("ui_000_00_0087") },
            { ButtonGuideMessage.SORT, TextUtils.GetMessage("ui_000_00_0085") },
        };

        /// <summary>
        /// Has six elements, indices 0 to 5, which SetButtonGuide rewrites as a set.
        /// </summary>
        [SerializeField]
		private ButtonGuide _buttonGuide;

        /// <summary>
        /// The type most recently applied by SetButtonGuide. OnDecideLibraryCategory sets it to
        /// NONE directly to control whether the next SetButtonGuide call rewrites the guide.
        /// </summary>
        private ButtonGuideType _currentButtonGuideType;

        // タイトル部
        [SerializeField]
        private MenuTitle _menuTitle;

        // タイトルメッセージ格納用
        private Dictionary<MessageType, string> _createMessageDictionary = new Dictionary<MessageType, string>()
        {
            { MessageType.ACHIEVE, TextUtils.GetMessage("ui_140_00_0000") },
            { MessageType.WANTED_INFO, TextUtils.GetMessage("ui_140_00_0003") },            // "懸賞金情報"
            { MessageType.LIBRARY, TextUtils.GetMessage("ui_140_00_0002") },                // "図鑑"
            { MessageType.MONSTER_DATA, TextUtils.GetMessage("ui_140_30_0010") },           // "モンスターデータ"
            { MessageType.VEHICLE_DATA, TextUtils.GetMessage("ui_140_30_0012") },           // "装備データ"
            { MessageType.HUMAN_DATA, TextUtils.GetMessage("ui_140_30_0014") }              // "人武器データ"
        };

        /// <summary>
        /// Each step runs only when its cached value is null, so repeated calls reuse the same
        /// prefab and the same instance. The new instance is left inactive until Open.
        /// </summary>
        public static void Load()
        {
            if (dataPrefab == null)
            {
                dataPrefab = Resources.Load<GameObject>("Prefabs/Data/Data");
            }

            if (_instanceGameObject == null)
            {
                GameObject gameObject = Instantiate(dataPrefab);
                gameObject.name = "UI_MAINMENU_DATA";
                gameObject.SetActive(false);
                _instance = gameObject.GetComponent<DataMenu>();
                _instanceGameObject = gameObject;
            }
        }

        /// <summary>
        /// Input stays locked while the instance is reparented, rescaled to 1 and initialised, and
        /// is unlocked before returning. The callback is stored and invoked later by HideMenu.
        /// </summary>
        public static DataMenu Open(Transform root, UnityAction callback)
        {
            Singleton<MenuCursor>.Instance.LockUserInput();

            _instanceGameObject.transform.SetParent(root);
            _instanceGameObject.GetComponent<RectTransform>().localScale = new Vector3(1f, 1f, 1f);
            _instanceGameObject.SetActive(true);

            // The canvas starts fully transparent before Init calls MenuIn.
            _instance._canvasGroup.alpha = 0f;
            _instance._menuRoot = root;
            _instance.aoz = callback;

            _instance.Init();

            Singleton<MenuCursor>.Instance.UnlockUserInput();

            return _instance;
        }

        // ボタンガイドに登録する状態変更
        private void SetButtonGuide(ButtonGuideType type)
        {
            // 同じものならば設定しない
            if (_currentButtonGuideType == type) return;
            _currentButtonGuideType = type;

            // Each case rewrites all six elements, so no text or icon from the previous layout
            // remains. Enabled entries fill from index 0 upward; for example, MONSTER_DATA puts
            // sort at 0 and return at 1.
            switch (type)
            {
                // 戻るボタンだけのガイドを表示する
                case ButtonGuideType.CANCEL_ONLY:
                case ButtonGuideType.WANTED:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                    _buttonGuide.InitializeElement(1, false, "", "", false);
                    _buttonGuide.InitializeElement(2, false, "", "", false);
                    _buttonGuide.InitializeElement(3, false, "", "", false);
                    _buttonGuide.InitializeElement(4, false, "", "", false);
                    _buttonGuide.InitializeElement(5, false, "", "", false);
                    break;

                    // ソートボタンと戻るボタン
                case ButtonGuideType.MONSTER_DATA:
                case ButtonGuideType.VEHICLE_DATA:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.SORT], UiUtils.IconType.TYPE_X, false);
                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                    _buttonGuide.InitializeElement(2, false, "", "", false);
                    _buttonGuide.InitializeElement(3, false, "", "", false);
                    _buttonGuide.InitializeElement(4, false, "", "", false);
                    _buttonGuide.InitializeElement(5, false, "", "", false);
                    break;

                // 戻るボタンと決定ボタンの2つを表示する
                case ButtonGuideType.CANCEL_DECISION:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
                    _buttonGuide.InitializeElement(2, false, "", "", false);
                    _buttonGuide.InitializeElement(3, false, "", "", false);
                    _buttonGuide.InitializeElement(4, false, "", "", false);
                    _buttonGuide.InitializeElement(5, false, "", "", false);
                    break;

                case ButtonGuideType.NONE:
                    _buttonGuide.InitializeElement(0, false, "", "", false);
                    _buttonGuide.InitializeElement(1, false, "", "", false);
                    _buttonGuide.InitializeElement(2, false, "", "", false);
                    _buttonGuide.InitializeElement(3, false, "", "", false);
                    _buttonGuide.InitializeElement(4, false, "", "", false);
                    _buttonGuide.InitializeElement(5, false, "", "", false);
                    break;
            }
        }

        /// <summary>
        /// Resets every piece of page state, so each Open starts from the achievements title with
        /// all pages and right panels hidden.
        /// </summary>
        private void Init()
		{
            // ボタンガイド、初期化
            SetButtonGuide(ButtonGuideType.NONE);

            // タイトルの初期化
            _menuTitle.Clear();

            // 実績表示から開始するので、ここで文言変更しておく
            _menuTitle.Add(_createMessageDictionary[MessageType.ACHIEVE]);

            // A new list is created on each call, so repeated opens do not add duplicate entries.
            _allMenuObjList = new List<GameObject>();
			_allMenuObjList.Add(_achieveMenuObj);
			_allMenuObjList.Add(_wantedInfoMenuObj);
			_allMenuObjList.Add(_libraryMenuObj_Category);
			_allMenuObjList.Add(_libraryMenuObj_Monster);
			_allMenuObjList.Add(_libraryMenuObj_VehicleWeapon);
			_allMenuObjList.Add(_libraryMenuObj_HumanWeapon);

			HideAllMenuObj();

			// 右パネルを非表示にする
			_rightPanelWantedInfo.SetActive(false);
			_rightPanelMonsterData.SetActive(false);
			_rightPanelVehicleDescription.SetActive(false);
			_rightPanelHumanDescription.SetActive(false);

			MenuIn();
			// If the cursor already has a current target, it moves into this menu's default
			// target; otherwise the default target becomes the current one.
			if (Singleton<MenuCursor>.Instance.Current)
			{
				Singleton<MenuCursor>.Instance.MoveInto(_defaultCursorTarget);
			}
			else
			{
				Singleton<MenuCursor>.Instance.ResetCurrent(_defaultCursorTarget);
			}
		}

		public override void MenuStart()
		{
			// Paired with the HideRequest in MenuEnd.
			Singleton<LightControllerForUI3DModels>.Instance.ShowRequest();
			Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
		}

		public override void MenuEnd()
		{
			Singleton<LightControllerForUI3DModels>.Instance.HideRequest();
		}

		protected override void OnDestroy()
		{
			if (_instance)
				_instance = null;
		}

		public void OnCancel_Common()
		{
			// StartCoroutine runs on this component, so the menu's GameObject must be active at
			// this point.
			StartCoroutine(HideMenu());
		}

        // サブメニューを開いた時の処理
        public void OnFocusSubMenu_Common(GameObject targetMenuObj)
		{
			// Hides every page first so that only the target page is visible.
			HideAllMenuObj();
			targetMenuObj.SetActive(true);

            if(targetMenuObj.GetComponent<WantedInfomation>() != null)
            {
                // Passes true here, while OnDecideSubMenu_WantedInfo re-initialises the same
                // component with false when an item is decided.
                targetMenuObj.GetComponent<WantedInfomation>().Initialize(this, Singleton<MenuCursor>.Instance.Current, true);
                SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
                // Change with index 0 replaces the top-level title entry. The library handlers use
                // Add to append a second level instead.
                _menuTitle.Change(_createMessageDictionary[MessageType.WANTED_INFO], 0);
            }
            else if(targetMenuObj.GetComponent<AchieveInfomation>() != null)
            {
                targetMenuObj.GetComponent<AchieveInfomation>().Initialize(this, Singleton<MenuCursor>.Instance.Current, true);

                // トロフィーを有効化したため、簡易実績から参照する場合は決定無効
                SetButtonGuide(ButtonGuideType.CANCEL_ONLY);
                _menuTitle.Change(_createMessageDictionary[MessageType.ACHIEVE], 0);
            }
            else
            {
                SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
                _menuTitle.Change(_createMessageDictionary[MessageType.LIBRARY], 0);
            }
        }

		public void OnDecideSubMenu_Common()
		{
		}

		// 懸賞金情報の決定
		public void OnDecideSubMenu_WantedInfo(GameObject targetMenuObj)
		{
            // Does nothing if the target has no WantedInfomation component.
            if (targetMenuObj.GetComponent<WantedInfomation>() != null)
            {
                targetMenuObj.GetComponent<WantedInfomation>().Initialize(this, Singleton<MenuCursor>.Instance.Current, false);

                // 決定がないボタンガイドに切り替える
                SetButtonGuide(ButtonGuideType.WANTED);
            }
		}

		public void OnCancelListItem_WantedInfo()
		{
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		public void OnFocusLibraryCategory()
		{
            // カテゴリにフォーカスがあたっている時はこれ
            SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
        }
        
        public void OnDecideLibraryCategory(GameObject targetMenuObj)
		{
			// Same page switch as OnFocusSubMenu_Common, but the library handlers below append to
			// the title instead of replacing it.
			HideAllMenuObj();
			targetMenuObj.SetActive(true);

			if (targetMenuObj.GetComponent<LibraryMonster>() != null)
			{
                _menuTitle.Add(_createMessageDictionary[MessageType.MONSTER_DATA]);
                // Setting NONE first forces the next SetButtonGuide call to rewrite all six
                // elements, even if MONSTER_DATA was already the tracked type.
                _currentButtonGuideType = ButtonGuideType.NONE;
                SetButtonGuide(ButtonGuideType.MONSTER_DATA);
                targetMenuObj.GetComponent<LibraryMonster>().Initialize(this, Singleton<MenuCursor>.Instance.Current, null, null, null, _menuTitle, _buttonGuide);
			}
			else if (targetMenuObj.GetComponent<LibraryVehicleWeapon>() != null)
			{
                _menuTitle.Add(_createMessageDictionary[MessageType.VEHICLE_DATA]);
                _currentButtonGuideType = ButtonGuideType.NONE;
                SetButtonGuide(ButtonGuideType.VEHICLE_DATA);
                targetMenuObj.GetComponent<LibraryVehicleWeapon>().Initialize(this, Singleton<MenuCursor>.Instance.Current, _menuTitle, _buttonGuide);
			}
			else if (targetMenuObj.GetComponent<LibraryHumanWeapon>() != null)
			{
                _menuTitle.Add(_createMessageDictionary[MessageType.HUMAN_DATA]);
                // No SetButtonGuide call follows here. The elements are left as they are, but
                // because the tracked type is NONE, any later call with another type rewrites
                // them.
                _currentButtonGuideType = ButtonGuideType.NONE;
                targetMenuObj.GetComponent<LibraryHumanWeapon>().Initialize(this, Singleton<MenuCursor>.Instance.Current, _menuTitle, _buttonGuide);
			}
		}

		public void OnCancelLibraryCategory()
		{
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		public void OnCancelListItem_LibrarySubTab()
		{
			// Returns from a library list to the category page before the cursor moves back.
			HideAllMenuObj();
			_libraryMenuObj_Category.SetActive(true);
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		public void OnCancelListItem_LibraryListItem()
		{
			Singleton<MenuCursor>.Instance.MoveBack();
		}

		private void HideAllMenuObj()
		{
			// Expects every entry to be non-null; the list holds whatever the serialized page
			// fields reference.
			foreach (GameObject item in _allMenuObjList)
			{
				item.SetActive(false);
			}
		}

		/// <summary>
		/// Input stays locked from the start of MenuOut until after the callback and the cursor
		/// MoveBack, so no input reaches the menu while it is closing.
		/// </summary>
		protected override IEnumerator HideMenu()
		{
            Singleton<MenuCursor>.Instance.LockUserInput();

            yield return StartCoroutine(MenuOut());

			// The callback runs only after MenuOut has finished and before the cursor moves back.
			if (aoz != null)
			{
				aoz();
			}

			Singleton<MenuCursor>.Instance.MoveBack();

            Singleton<MenuCursor>.Instance.UnlockUserInput();
        }

        public static void Deactivate()
        {
            // ロード中などに使用される
            if (_instanceGameObject != null)
            {
                // Only deactivates the instance. The cached object and component are kept, so a
                // later Open can reuse them without another Load.
                _instanceGameObject.SetActive(false);
            }
        }
    }
}
