/*
 * Runs the map menu as a single shared instance: Load instantiates the prefab once and keeps it
 * inactive, and Open reparents it under a given root, resets it and runs Init. Init drives a small
 * step machine in ChangeStep, starting at INIT, which builds a TRAVEL/QUEST toggle, previews the
 * travel list and calls MenuIn, then parks at MAP_OR_QUEST. Focusing a toggle swaps the preview
 * and title, deciding one moves to TRAVEL_LIST or QUEST_LIST, and cancelling runs HideMenu, which
 * calls MenuOut and then the callback passed to Open. Each step also picks a button-guide layout
 * through SetButtonGuide, which only rewrites the guide when the layout differs from the last one.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Core;

namespace Pritavex.UI.MainMenu {
    /// <summary>
    /// マップメニュー
    /// </summary>
    public class MapMenu : MenuBase {
        #region 定数定義

        /// <summary>
        /// ボタンガイド種別
        /// </summary>
        public enum ButtonGuideType {
            /// <summary>
            /// Layouts for SetButtonGuide; each value maps to a fixed arrangement of the six guide
            /// slots, and NONE switches them all off.
            /// </summary>
            CANCEL_ONLY = 0,
            CANCEL_DECISION,
            TRAVEL,
            QUEST,
            NONE
        }
        /// <summary>
        /// Keys into _buttonGuideDictionary, whose texts are looked up once, when the instance is
        /// constructed.
        /// </summary>
        public enum ButtonGuideMessage {
            DECISION = 0,
            RETURN,
            TRAVEL,
            FOLLOW,
            DESCRIPTION,
            DETAILS,
        }
        /// <summary>
        /// マップクエストステップ
        /// </summary>
        public enum MenuMapQuestStep {
            /// <summary>
            /// 初期化
            /// </summary>
            INIT = 0,
            /// <summary>
            /// マップ・クエストを選択
            /// </summary>
            MAP_OR_QUEST,
            /// <summary>
            /// トラベルリスト
            /// </summary>
            TRAVEL_LIST,
            /// <summary>
            /// クエストリスト
            /// </summary>
            QUEST_LIST,
            /// <summary>
            /// テストリスト
            /// </summary>
            TEST_LIST
        }
        /// <summary>
        /// メニュー名
        /// </summary>
        public enum TitleType {
            /// <summary>
            /// Keys into _menuTitleDictionary; TRAVEL is the title set on open and whenever the
            /// travel toggle is focused.
            /// </summary>
            TRAVEL = 0,
            QUEST
        }
        #endregion // 定数定義

        #region プレハブ定義

        /// <summary>
        /// プレハブ
        /// </summary>
        private static GameObject mapPrefab = null;

        #endregion // プレハブ定義

        #region パブリック変数定義

        /// <summary>
        /// インスタンスゲームオブジェクト
        /// </summary>
        private static GameObject _instanceGameObject = null;

        /// <summary>
        /// インスタンス
        /// </summary>
        private static MapMenu _instance = null;
        /// <summary>Set by Open; runs once the menu has closed.</summary>
        private UnityAction finishCallback;

        /// <summary>
        /// リストコントローラ
        /// </summary>
        [SerializeField, Header("リストコントローラ")]
        private ListController _listController;

        /// <summary>
        /// トグルコントローラ
        /// </summary>
        [SerializeField, Header("トグルコントローラ")]
        private ToggleListController _toggleController;

        /// <summary>
        /// トラベル文字
        /// </summary>
        [SerializeField, Header("トラベル-文字")]
        private GameObject _titleTravel = null;

        /// <summary>
        /// クエスト文字
        /// </summary>
        [SerializeField, Header("クエスト-文字")]
        private GameObject _titleQuest = null;

        /// <summary>
        /// トラベルカテゴリ
        /// </summary>
        [SerializeField, Header("トラベル")]
        private MenuTravelCategory _menuTravel;

        /// <summary>
        /// クエストカテゴリ
        /// </summary>
        [SerializeField, Header("クエスト")]
        private MenuQuestCategory _menuQuest;

        #endregion // パブリック変数定義

        #region プライベート変数定義

        /// <summary>
        /// 現在の状態
        /// </summary>
        private MenuMapQuestStep _step = MenuMapQuestStep.INIT;

        /// <summary>
        /// ボタンガイド
        /// </summary>
        [SerializeField, Header("ボタンガイド")]
        private ButtonGuide _buttonGuide = null;

        /// <summary>
        /// 現在のボタンの状態
        /// </summary>
        private ButtonGuideType _currentButtonGuideType = ButtonGuideType.NONE;

        /// <summary>
        /// ボタンガイドテキスト
        /// </summary>
        private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
        {
            {ButtonGuideMessage.DECISION, TextUtils.GetMessage("ui_000_00_0086")},
            {ButtonGuideMessage.RETURN, TextUtils.GetMessage("ui_000_00_0087")},
            {ButtonGuideMessage.TRAVEL, TextUtils.GetMessage("ui_130_10_0010")},
            {ButtonGuideMessage.FOLLOW, TextUtils.GetMessage("ui_100_00_0013")},
            {ButtonGuideMessage.DESCRIPTION, TextUtils.GetMessage("ui_000_00_0088")},
            {ButtonGuideMessage.DETAILS, TextUtils.GetMessage("ui_000_00_0089")},
        };

        /// <summary>
        /// メニュータイトル
        /// </summary>
        [SerializeField, Header("メニュータイトル")]
        private MenuTitle _menuTitle = null;

        /// <summary>
        /// 遷移先のメニュータイトルテキスト
        /// </summary>
        private Dictionary<TitleType, string> _menuTitleDictionary = new Dictionary<TitleType, string>()
        {
            {TitleType.TRAVEL, TextUtils.GetMessage("ui_130_00_0000")},
            {TitleType.QUEST, TextUtils.GetMessage("ui_130_00_0001")},
        };

        #endregion // プライベート変数定義

        #region 標準メソッド

        /// <summary>
        /// ロード
        /// </summary>
        public static void Load() {
            // プレハブのロード
            if (mapPrefab == null) mapPrefab = Resources.Load<GameObject>("Prefabs/Map/Map");

            // インスタンスゲームオブジェクト生成
            if (_instanceGameObject == null) {
                // Built at most once; later calls reuse this object, so instance state such as the
                // current step and guide layout carries over between openings until Init resets
                // it.
                _instanceGameObject = Instantiate(mapPrefab);
                _instanceGameObject.name = "UI_MAINMENU_MAP";
                _instanceGameObject.SetActive(false);

                // インスタンス取得
                _instance = _instanceGameObject.GetComponent<MapMenu>();
            }
        }

        /// <summary>
        /// オープン
        /// </summary>
        public static MapMenu Open(Transform root, UnityAction callback)
        {
            // Open needs Load to have run first, since it dereferences _instanceGameObject and
            // _instance without a null check; input stays locked while the menu is rebuilt below.
            MenuCursor.Instance.LockUserInput();
            _instanceGameObject.transform.SetParent(root);
            // SetParent keeps the world transform by default, which can leave a local scale other
            // than 1 under the new root; resetting it makes the menu use its prefab size.
            _instanceGameObject.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
            _instanceGameObject.SetActive(true);
            // Starts fully transparent before Init, whose INIT step then calls MenuIn.
            _instance._canvasGroup.alpha = 0;
            _instance._menuRoot = root;
            _instance.finishCallback = callback;
            _instance.Init();
            MenuCursor.Instance.UnlockUserInput();

            return _instance;
        }

        /// <summary>
        /// ボタンガイドの表示を切り替え
        /// </summary>
        /// <param name="type"></param>
        private void SetButtonGuide(ButtonGuideType type) {
            // Skips the rewrite when the layout is unchanged. Because the field starts as NONE,
            // the NONE request in the first Init does nothing, and the guide is first written by
            // the CANCEL_DECISION that the INIT step sets.
            if (_currentButtonGuideType == type) return;

            _currentButtonGuideType = type;
            // Every case sets all six slots, switching unused ones off, so no text or icon from
            // the previous layout is left showing.
            switch (type) {
                case ButtonGuideType.CANCEL_ONLY:
                    // キャンセルのみ
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
                    _buttonGuide.InitializeElement(1, false);
                    _buttonGuide.InitializeElement(2, false);
                    _buttonGuide.InitializeElement(3, false);
                    _buttonGuide.InitializeElement(4, false);
                    _buttonGuide.InitializeElement(5, false);
                    break;
                case ButtonGuideType.CANCEL_DECISION:
                    // キャンセル決定
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A);
                    _buttonGuide.InitializeElement(2, false);
                    _buttonGuide.InitializeElement(3, false);
                    _buttonGuide.InitializeElement(4, false);
                    _buttonGuide.InitializeElement(5, false);
                    break;
                case ButtonGuideType.TRAVEL:
                    // トラベル
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.TRAVEL], UiUtils.IconType.TYPE_A);
                    _buttonGuide.InitializeElement(2, false);
                    _buttonGuide.InitializeElement(3, false);
                    _buttonGuide.InitializeElement(4, false);
                    _buttonGuide.InitializeElement(5, false);
                    break;
                // The quest layout uses four slots and moves RETURN from slot 0 to slot 2, after
                // the description and follow entries.
                case ButtonGuideType.QUEST:
                    // クエスト
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.DESCRIPTION], UiUtils.IconType.TYPE_ZR);
                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.FOLLOW], UiUtils.IconType.TYPE_Y);
                    _buttonGuide.InitializeElement(2, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
                    _buttonGuide.InitializeElement(3, true, _buttonGuideDictionary[ButtonGuideMessage.DETAILS], UiUtils.IconType.TYPE_A);
                    _buttonGuide.InitializeElement(4, false);
                    _buttonGuide.InitializeElement(5, false);
                    break;
                case ButtonGuideType.NONE:
                    _buttonGuide.InitializeElement(0, false);
                    _buttonGuide.InitializeElement(1, false);
                    _buttonGuide.InitializeElement(2, false);
                    _buttonGuide.InitializeElement(3, false);
                    _buttonGuide.InitializeElement(4, false);
                    _buttonGuide.InitializeElement(5, false);
                    break;
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init() {
            // The title is reset to a single travel entry and the step forced back to INIT, so
            // reopening the menu starts from the toggle rather than from whatever list was open
            // when it last closed.
            SetButtonGuide(ButtonGuideType.NONE);
            _menuTitle.Clear();
            _menuTitle.Add(_menuTitleDictionary[TitleType.TRAVEL]);
            SetStep(MenuMapQuestStep.INIT);
            ChangeStep();
        }

        /// <summary>
        /// メニュー開始
        /// </summary>
        public override void MenuStart() {
            MenuCursor.Instance.SetAutoButtonSoundPlay(true);
        }

        /// <summary>
        /// メニュー終了
        /// </summary>
        public override void MenuEnd() {
        }

        /// <summary>
        /// 削除コールバック
        /// </summary>
        protected override void OnDestroy() {
            if(_instance) {
                _instance = null;
            }
        }
        #endregion // 標準メソッド

        #region パブリックメソッド

        /// <summary>
        /// ステップを変更
        /// </summary>
        /// <param name="setStep"></param>
        public void SetStep(MenuMapQuestStep setStep) {
            _step = setStep;
        }

        /// <summary>
        /// ステップを操作する
        /// </summary>
        public void ChangeStep() {
            // SetStep only records the step; nothing happens until this runs, so callers set the
            // step and then call it, as DecideMapToggle does.
            switch (_step) {
                case MenuMapQuestStep.INIT:
                    _menuTravel.InitializeTravelList(null);
                    InitializeToggle();
                    _menuQuest.SetQuestInformationVisible(false);
                    _menuQuest.SetVisible(false);
                    SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
                    _menuTitle.Change(_menuTitleDictionary[TitleType.TRAVEL], 0);
                    MenuIn();
                    // INIT advances the stored step to MAP_OR_QUEST without running it; the toggle
                    // was already activated by InitializeToggle above.
                    SetStep(MenuMapQuestStep.MAP_OR_QUEST);
                    break;
                case MenuMapQuestStep.MAP_OR_QUEST:
                    _menuQuest.SetQuestInformationVisible(false);
                    SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
                    _toggleController.SetActive(true);
                    break;

                // Entering a list disables the toggle, and the list now receives the menu title,
                // where the previews in INIT and FocusMapToggle pass null.
                case MenuMapQuestStep.TRAVEL_LIST:
                    _toggleController.SetActive(false);
                    _menuTravel.InitializeTravelList(_menuTitle);
                    // When the last scene name is "IB" the guide shows only return, without the
                    // travel action on A.
                    if (GameManager.Instance.LastSceneName == "IB")
                        SetButtonGuide(ButtonGuideType.CANCEL_ONLY);
                    else
                        SetButtonGuide(ButtonGuideType.TRAVEL);
                    _menuQuest.SetQuestInformationVisible(false);
                    break;
                case MenuMapQuestStep.QUEST_LIST:
                    _toggleController.SetActive(false);
                    _menuQuest.InitializeQuestList(_buttonGuide, _menuTitle);
                    SetButtonGuide(ButtonGuideType.QUEST);
                    break;
                // TEST_LIST, like any other unhandled step, does nothing.
                default:
                    return;
            }
        }

        #endregion // パブリックメソッド

        #region プライベートメソッド
        /// <summary>
        /// Builds the two-entry toggle; TRAVEL is added first and QUEST second, and the decide and
        /// focus callbacks treat id 0 as travel and any other id as quest.
        /// </summary>
        private void InitializeToggle() {
            List<ToggleListControllerParameterBase> parameters = new List<ToggleListControllerParameterBase>();
            ToggleListControllerParameterBase param1 = new ToggleListControllerParameterBase();
            param1.type = ToggleFactor.IconType.TRAVEL;
            param1.name = "TRAVEL";
            parameters.Add(param1);
            ToggleListControllerParameterBase param2 = new ToggleListControllerParameterBase();
            param2.type = ToggleFactor.IconType.QUEST;
            param2.name = "QUEST";
            parameters.Add(param2);

            _toggleController.Initialize(parameters, DecideMapToggle, CancelMapToggle, FocusMapToggle);
            _toggleController.SetActive(true);
        }

        /// <summary>
        /// Records the chosen list as the step and runs it straight away; for example id 1 leads to
        /// QUEST_LIST, which disables the toggle and opens the quest list with the button guide.
        /// </summary>
        private void DecideMapToggle(int id) {
            if (id == 0) {
                SetStep(MenuMapQuestStep.TRAVEL_LIST);
            } else {
                SetStep(MenuMapQuestStep.QUEST_LIST);
            }
            ChangeStep();
        }

        /// <summary>
        /// キャンセルイベント
        /// </summary>
        /// <param name="id"></param>
        private void CancelMapToggle(int id)
        {
            // Cancelling from the toggle closes the whole menu; the id is not used.
            StartCoroutine(HideMenu());
        }

        /// <summary>
        /// フォーカスイベント
        /// </summary>
        /// <param name="id"></param>
        private void FocusMapToggle(int id)
        {
            // Focus only previews: the list for the focused id is built with null title and guide,
            // the other category is hidden, the title text switches, and the toggle is set active
            // again at the end.
            if (id == 0) {
                _menuTravel.InitializeTravelList(null);
                _menuQuest.SetVisible(false);
                _menuQuest.SetQuestInformationVisible(false);
                _menuTitle.Change(_menuTitleDictionary[TitleType.TRAVEL], 0);
            } else {
                _menuQuest.InitializeQuestList(null, null);
                _menuTravel.SetVisible(false);
                // Quest information is shown in the quest preview but hidden in INIT, MAP_OR_QUEST
                // and TRAVEL_LIST.
                _menuQuest.SetQuestInformationVisible(true);
                _menuTitle.Change(_menuTitleDictionary[TitleType.QUEST], 0);
            }
            _toggleController.SetActive(true);
        }
        /// <summary>
        /// メニューを閉じる
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator HideMenu()
        {
            // Input stays locked until MenuOut has finished, the callback from Open has run and
            // the cursor has moved back; a null callback is skipped.
            MenuCursor.Instance.LockUserInput();
            yield return StartCoroutine(MenuOut(null));
            finishCallback?.Invoke();
            MenuCursor.Instance.MoveBack();
            MenuCursor.Instance.UnlockUserInput();
        }

        /// <summary>
        /// 非表示にする
        /// </summary>
        public static void Deactivate()
        {
            // Does nothing if Load has never created the instance.
            if (_instanceGameObject != null)
                _instanceGameObject.SetActive(false);
        }

        #endregion // プライベートメソッド
    }
}
