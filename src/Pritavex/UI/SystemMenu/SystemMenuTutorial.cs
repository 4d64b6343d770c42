/*
 * Runs a tutorial menu: a list of tutorial titles and, once one is chosen, a paged message viewer.
 * Init builds the list from _tutorial, enters it with the menu cursor and pushes cursor history.
 * Choosing an entry calls StartTutorial, which locks cursor input, starts the chosen tutorial at
 * page 0 and switches to TUTORIAL_VIEW. From then on, Update reads the decide, right and left
 * buttons directly to turn pages, and ends the tutorial after the last page. Cancelling the list
 * calls HideMenu, which pops the cursor history and runs the completion callback given to Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Core;
using Pritavex.UI.MainMenu;

namespace Pritavex.UI.SystemMenu
{
    /// <summary>
    /// チュートリアル画面
    /// </summary>
    public class SystemMenuTutorial : MonoBehaviour
    {
        /// <summary>
        /// Chooses which of the B (return) and A (decision) guide elements SetButtonGuide shows;
        /// the shoulder elements are always hidden.
        /// </summary>
        public enum ButtonGuideType
        {
            /// <summary>
            /// 戻る
            /// </summary>
            CANCEL_ONLY = 0,
            /// <summary>
            /// 次へ
            /// </summary>
            DECISION_ONLY = 1,
            /// <summary>
            /// 戻る 次へ
            /// </summary>
            CANCEL_DECISION = 2,
            /// <summary>
            /// ボタンガイド非表示
            /// </summary>
            NONE = 3
        }

        /// <summary>
        /// Keys into _buttonGuideDictionary for the two guide captions.
        /// </summary>
        public enum ButtonGuideMessage
        {
            DECISION = 0,
            RETURN = 1,
        }
        
        /// <summary>
        /// Update acts only in TUTORIAL_VIEW; in SELECT, input is handled by the list controller.
        /// </summary>
        private enum State
        {
            /// <summary>
            /// 選択画面
            /// </summary>
            SELECT = 0,
            /// <summary>
            /// チュートリアルメッセージ表示中
            /// </summary>
            TUTORIAL_VIEW = 1
        }
        
        /// <summary>
        /// One tutorial: an ordered array of message IDs, one per page, filled in the inspector.
        /// The first ID also supplies the title shown in the list.
        /// </summary>
        [System.Serializable]
        public class SystemMenuTutorialParam
        {
            /// <summary>
            /// Must hold at least one ID, because MakeList calls GetTextTitle, which reads index 0,
            /// for every tutorial.
            /// </summary>
            public string[] _messageId;

            private TutorialMessageWindow _tutorialWindow;
            private Animator _animator;
            /// <summary>
            /// Index into _messageId of the page being shown; it is set by SetUp.
            /// </summary>
            private int currentPage;

            /// <summary>
            /// 初期化
            /// </summary>
            /// <param name="tutorialMessageWindow"> 表示ウィンドウ </param>
            /// <param name="animator"> アニメーター </param>
            public void Init(TutorialMessageWindow tutorialMessageWindow, Animator animator)
            {
                _tutorialWindow = tutorialMessageWindow;
                _animator = animator;
                // Every Init restarts at page 0, so reopening a tutorial always starts from its
                // first page.
                SetUp(0);
            }

            /// <summary>
            /// ウィンドウセットアップ
            /// </summary>
            /// <param name="page"> 何ページ目か(メッセージ配列の頭から何番目か) </param>
            public void SetUp(int page)
            {
                // The page must be a valid index; NextPage and PrevPage rely on Update checking
                // IsLastPage and IsFirstPage first.
                var msgId = _messageId[page];
                var message = TextUtils.GetMessage(msgId);
                // Placeholders are resolved with the GameManager message variables before the
                // window is touched.
                var text = TextBuilder(message, Singleton<GameManager>.Instance.MessageVariables);

                _tutorialWindow.ClearText();
                // Title, page, text and the show animation are applied only inside the ShowImage
                // callback, after the text has been cleared.
                _tutorialWindow.ShowImage(msgId, (replaced) =>
                {
                    _tutorialWindow.SetTitle(msgId);
                    _tutorialWindow.SetPage(msgId);
                    _tutorialWindow.SetText(text);
                    Show();
                });
                // currentPage is updated right away, not in the callback, so IsLastPage and
                // IsFirstPage already reflect the new page while the image is still being
                // prepared.
                currentPage = page;
            }

            /// <summary>
            /// ページ送りに伴うセットアップ(順送り)
            /// </summary>
            public void NextPage()
            {
                // Triggers the out animation; the in animation is triggered later by SetUp's
                // window callback.
                Hide();
                SetUp(currentPage + 1);
            }

            /// <summary>
            /// ページ送りに伴うセットアップ(逆送り)
            /// </summary>
            public void PrevPage()
            {
                Hide();
                SetUp(currentPage - 1);
            }

            /// <summary>
            /// 表示
            /// </summary>
            private void Show()
            {
                _animator.SetTrigger(MenuDefines.MenuInAnimationName);
            }

            /// <summary>
            /// 非表示
            /// </summary>
            public void Hide()
            {
                _animator.SetTrigger(MenuDefines.MenuOutAnimationName);
            }

            /// <summary>
            /// 最終ページかどうか
            /// </summary>
            public bool IsLastPage()
            {
                // For three IDs the last index is 2, so page 2 returns true; >= also treats any
                // index past the end as last.
                return currentPage >= _messageId.Length - 1;
            }

            /// <summary>
            /// 先頭ページかどうか
            /// </summary>
            /// <returns></returns>
            public bool IsFirstPage()
            {
                return currentPage == 0;
            }

            /// <summary>
            /// タイトルテキストの取得
            /// メニュー表示用
            /// </summary>
            /// <returns></returns>
            public string GetTextTitle()
            {
                // The list title is taken from the first page's message ID.
                return TextUtils.GetTitle(_messageId[0]);
            }

            /// <summary>
            /// テキスト変換
            /// </summary>
            /// <param name="message"></param>
            /// <param name="strDict"></param>
            /// <returns></returns>
            string TextBuilder(string message, Dictionary<int, string> strDict = null)
            {
                // Repeatedly finds the first single-digit "<n>" token, looks n up in strDict and
                // replaces every occurrence of that token, until no token remains. For example,
                // "Hi <1>, <1>!" with {1: "Hero"} becomes "Hi Hero, Hero!". "<12>" is not matched
                // because only one digit may sit between the brackets. Each digit found must be a
                // key in strDict, or the indexer throws.
                if (strDict != null)
                {
                    string str;
                    while (!string.IsNullOrEmpty(str = System.Text.RegularExpressions.Regex.Match(message, "<[0-9]>").Value))
                    {
                        // Character 1 of a token such as "<3>" is the digit between the brackets.
                        string rep = strDict[int.Parse(str.Substring(1, 1))];
                        message = message.Replace(str, rep);
                    }
                }
                return message;
            }
        }

        /// <summary>
        /// チュートリアルパラメータ
        /// </summary>
        [Tooltip("チュートリアルリスト")]
        [SerializeField] private List<SystemMenuTutorialParam> _tutorial;

        /// <summary>
        /// 実際に表示するウィンドウ
        /// </summary>
        [SerializeField] private TutorialMessageWindow _tutorialWindow;

        /// <summary>
        /// アニメーター
        /// メニューを消すのに使う
        /// </summary>
        [SerializeField] private Animator _animator;

        /// <summary>
        /// Shown behind the tutorial while it is displayed and hidden again in EndTutorial.
        /// </summary>
        [SerializeField] GameObject _blackBackGround;

        /// <summary>
        /// リストコントローラ
        /// </summary>
        [Header("リストコントローラ")]
        [SerializeField] private ListController _listController;

        /// <summary>
        /// 状態
        /// </summary>
        private State state;

        /// <summary>
        /// 選択インデックス
        /// </summary>
        private int _selectIndex;

        /// <summary>
        /// 初期化時ボタンが押されっぱなしになる事象の応急処置
        /// 初回のみボタンを離した検出に使用する
        /// </summary>
        private bool _isButtonNeutralRequired;

        /// <summary>
        /// メニュー終了時のコールバック
        /// </summary>
        private UnityAction _callBack;

        /// <summary>
        /// ボタンガイド
        /// </summary>
        private ButtonGuide _buttonGuide;

        /// <summary>
        /// ボタンガイド文字
        /// </summary>
        private readonly Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
        {
            { ButtonGuideMessage.DECISION, TextUtils.GetMessage("ui_000_00_0086") },
            { ButtonGuideMessage.RETURN, TextUtils.GetMessage("ui_000_00_0087") },
        };

        /// <summary>
        /// Every case sets all six elements, so no caption from a previous guide remains visible;
        /// hidden elements get empty strings. Unlisted values leave the guide unchanged.
        /// </summary>
        void SetButtonGuide(ButtonGuideType type)
        {
            switch (type)
            {
                case ButtonGuideType.CANCEL_ONLY:
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_B, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_A, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_R1, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_L1, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_R2, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_L2, false, "", "");
                    break;
                case ButtonGuideType.CANCEL_DECISION:
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_B, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_A, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A);
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_R1, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_L1, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_R2, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_L2, false, "", "");
                    break;
                case ButtonGuideType.DECISION_ONLY:
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_B, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_A, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A);
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_R1, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_L1, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_R2, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_L2, false, "", "");
                    break;
                case ButtonGuideType.NONE:
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_B, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_A, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_R1, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_L1, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_R2, false, "", "");
                    _buttonGuide.InitializeElement((int)UiUtils.ElementType.TYPE_L2, false, "", "");
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 初期化開始
        /// UI初期化のために呼ばれる関数
        /// </summary>
        public void Init(UnityAction completed, ButtonGuide buttonGuide)
        {
            // _buttonGuide must be set here before StartTutorial or EndTutorial, because both call
            // SetButtonGuide.
            _callBack = completed;
            _buttonGuide = buttonGuide;
            MakeList();

            // The cursor enters the list, and the history is pushed so that the pop in HideMenu
            // returns the cursor to where it was before the menu opened.
            Singleton<MenuCursor>.Instance.MoveInto(_listController.gameObject.GetComponent<MenuCursorTarget>());
            Singleton<MenuCursor>.Instance.MoveHistoryPush();
            _listController.SetActive(true);
        }

        /// <summary>
        /// チュートリアル開始
        /// </summary>
        /// <param name="id"> 選ばれたメッセージ配列のインデックス </param>
        public void StartTutorial(int id)
        {
            // Cursor input is locked because pages are turned by Update polling Input directly;
            // EndTutorial unlocks it.
            Singleton<MenuCursor>.Instance.LockUserInput();
            _selectIndex = id;
            _blackBackGround.SetActive(true);
            SetButtonGuide(ButtonGuideType.DECISION_ONLY);
            // id is the list index, which matches _tutorial order because MakeList adds one entry
            // per tutorial in order.
            _tutorial[_selectIndex].Init(_tutorialWindow, _animator);
            // 次へボタンと離したタイミングを検知し、 +1 が行われるのを防ぐ
            _isButtonNeutralRequired = true;
            //メッセージ表示状態へ
            state = State.TUTORIAL_VIEW;
        }

        /// <summary>
        /// チュートリアル終了
        /// </summary>
        private void EndTutorial()
        {
            // Leaves the method at once when already in SELECT, so the tutorial state is restored
            // at most once per tutorial.
            if (state == State.SELECT)
            {
                return;
            }
            state = State.SELECT;
            _tutorial[_selectIndex].Hide();
            _blackBackGround.SetActive(false);
            // Back on the list, the guide shows both return and decision.
            SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
            Singleton<MenuCursor>.Instance.UnlockUserInput();
        }

        /// <summary>
        /// リスト作成
        /// </summary>
        void MakeList()
        {
            var listControllerParameter = new List<ListControllerParameterBase>();
            foreach (var tutorial in _tutorial)
            {
                ListControllerParameterBase parameter = new ListControllerParameterBase();
                parameter.Initialize(type: ListController.FactorType.NAME_ONLY,
                                     nameText: tutorial.GetTextTitle(),
                                     digit: -1,
                                     coefficient: -1,
                                     limit: 0,
                                     isDisable: false);
                listControllerParameter.Add(parameter);
            }
            // When no tutorials are configured, a single disabled "Error" entry is added so the
            // list is never empty.
            if (listControllerParameter.Count == 0)
            {
                ListControllerParameterBase parameter = new ListControllerParameterBase();
                parameter.Initialize(type: ListController.FactorType.NAME_ONLY,
                                     nameText: "Error",
                                     digit: -1,
                                     coefficient: -1,
                                     limit: 0,
                                     isDisable: true); ;
                listControllerParameter.Add(parameter);
            }

            _listController.SetMode(ListController.Mode.MAIN_MENU, false);
            // StartTutorial and HideMenu are passed as the list's two int callbacks; selecting an
            // entry reaches StartTutorial with that entry's index.
            _listController.Initialize(listControllerParameter, 0, 8, StartTutorial, HideMenu);
            _listController.SetExtensionCallBack(Dummy, Dummy); // 存在しないボタンのコールバックを指定
        }

        /// <summary>
        /// ダミー
        /// </summary>
        void Dummy() { }

        /// <summary>
        /// 終了
        /// </summary>
        /// <param name="id"></param>
        void HideMenu(int id)
        {
            // Pops the history pushed in Init before handing control back through the completion
            // callback.
            Singleton<MenuCursor>.Instance.MoveHistoryPop();
            _callBack();
        }

        /// <summary>
        /// 更新
        /// </summary>
        void Update()
        {
            switch (state)
            {
                case State.SELECT:
                    break;
                case State.TUTORIAL_VIEW:
                    // Decide and Cursor Right both advance a page.
                    if (Input.GetButtonDown(MenuDefines.SelectableAnimationNameDecide) || Input.GetButtonDown("Cursor Right"))
                    {
                        // 直前までのフレームでボタンを押していないと、初回呼び出し時ボタンを離したとみなさない
                        // メインメニューから離しただけで、このコードが瞬間的に呼ばれることが発生していた。
                        if (_isButtonNeutralRequired)
                        {
                            // Trace: StartTutorial sets the gate, so a decide press seen in the
                            // same Update as the selection is ignored. The next frame with no page
                            // button down clears the gate, and only then is a press acted on.
                            return;
                        }
                        // The gate is re-armed after each handled press, so every page turn needs
                        // a separate button-down after at least one frame with no press.
                        _isButtonNeutralRequired = true;
                        if (_tutorial[_selectIndex].IsLastPage())
                        {
                            // Advancing past the last page closes the tutorial instead of calling
                            // NextPage.
                            EndTutorial();
                        }
                        else
                        {
                            _tutorial[_selectIndex].NextPage();
                        }
                    }
                    else if (Input.GetButtonDown("Cursor Left"))
                    {
                        if (_isButtonNeutralRequired)
                        {
                            return;
                        }
                        _isButtonNeutralRequired = true;
                        // On the first page a left press is still consumed and re-arms the gate,
                        // but the page does not change.
                        if (!_tutorial[_selectIndex].IsFirstPage())
                        {
                            _tutorial[_selectIndex].PrevPage();
                        }
                    }
                    else
                    {
                        // Any frame with none of the three buttons newly pressed clears the gate.
                        _isButtonNeutralRequired = false;
                    }
                    break;
                default:
                    // Reached only for a state value that is not one of the two defined members.
                    throw new System.Exception();
            }
        }
    }
}
