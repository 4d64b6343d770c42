/*
 * Builds the quest section of the map menu. It has three tabbed lists for main, sub and mini
 * quests, filled from the quest master and the quest flags, and a checkpoint list that opens when
 * a quest is decided. InitializeQuestList must run first: it stores the button guide and menu
 * title, fills the three lists, and registers them with the list group in that order. Each list
 * controller then calls back into the Decide, Cancel, Focus and Follow handlers here, which update
 * the information window, the menu title, the map icons and the active-quest state in GameManager.
 * The cursor fields _questLastSelectIndex and _lastSelect are shared by all three tabs and bring
 * the cursor back to its place when a checkpoint list closes.
 */
using Pritavex.Core;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// メインメニューのクエストのカテゴリー
    /// </summary>
    public class MenuQuestCategory : MonoBehaviour
    {
        // ====================================================
        // 定義
        // ====================================================

        /// <summary>
        /// ボタンガイド(表示するボタンの状態)
        /// </summary>
        public enum ButtonGuideType
        {
            /// <summary>
            /// Each value selects one fixed layout of the six button guide slots in SetButtonGuide;
            /// NONE is also the cached value that InitializeQuestList resets to.
            /// </summary>
            CANCEL_ONLY,        //キャンセルボタンのみ

            CANCEL_DECISION,    //決定ボタン　キャンセルボタン　を表示

            TRAVEL,				//ジャンプ　キャンセルボタン　を表示

            QUEST,              //次のページ①　次のページ②　キャンセルボタン　決定ボタンを表示

            NONE,               //背景以外を表示しない
        }

        /// <summary>
        /// Keys of _buttonGuideDictionary, whose labels are fetched through TextUtils.GetMessage
        /// when the component instance is created.
        /// </summary>
        public enum ButtonGuideMessage
        {
            DECISION,       //決定

            RETURN,         //戻る

            TRAVEL,         //この場所に移動

            FOLLOW,         //追跡

            DESCRIPTION,    //解説

            DETAILS,        //詳細
        }

        /// <summary>
        /// どのクエストを表示しているのか
        /// </summary>
        public enum TitleType
        {
            /// <summary>
            /// Keys of _menuTitleDictionary; each Focus handler picks one of these to rename the
            /// menu title for its tab.
            /// </summary>
            MAIN,   //メインクエスト

            SUB,    //サブクエスト

            MINI,   //ミニクエスト
        }

        // ====================================================
        // 非公開メンバ変数
        // ====================================================

        /// クエストリストデータ(メイン)
        private class ListControllerParamQuest : ListControllerParameterBase
        {
            /// クエストID
            public string questID;

            /// クエスト名
            public string questName;

            /// チェックポイント名
            public string checkPointName;

            /// 説明
            public string descriptionText;

            /// クリアフラグ
            public bool clearFlag;

            /// 追跡できるかどうか
            public bool canFollow;

            /// クエストマスタ
            public Master.IQuestGuideMaster questMaster;
        }

        // ====================================================
        // 非公開メンバ変数
        // ====================================================

        [SerializeField]
        [Header("マップメニュールート")]
        private MapMenu _mapMenu = null;

        [SerializeField]
        [Header("リストのタブ表示")]
        private GameObject _tabObject = null;

        [SerializeField]
        [Header("リスト表示コントローラ-メイン")]
        private ListController _listControllerMain;

        [SerializeField]
        [Header("リスト表示コントローラ-サブ")]
        private ListController _listControllerSub;

        [SerializeField]
        [Header("リスト表示コントローラ-ミニ")]
        private ListController _listControllerMini;

        [SerializeField]
        [Header("リスト表示コントローラチェックポイント")]
        private ListController _listControllerCheckPoint;

        /// <summary>
        /// Holds the three quest list controllers as tabs with indices 0 main, 1 sub and 2 mini, in
        /// the order InitializeQuestList adds them; _lastSelect stores one of these indices.
        /// </summary>
        [SerializeField]
        [Header("リストグループ")]
        private ListControllerGroup _listGroup;

        [SerializeField]
        [Header("タブ-メイン")]
        private GameObject _tabObjectMain;

        [SerializeField]
        [Header("タブ-サブ")]
        private GameObject _tabObjectSub;

        [SerializeField]
        [Header("タブ-ミニ")]
        private GameObject _tabObjectMini;

        [SerializeField]
        [Header("クエスト情報ウィンドウ")]
        private QuestInformation _questInformation;

        [SerializeField]
        [Header("アイコンジェネレータ")]
        private MapPointGenerator _mapPointGenerator;

        [SerializeField]
        [Header("ゾーン明滅コントローラ")]
        private MapZoneController _mapZoneController;

        /// <summary>
        /// Shown only while a checkpoint list is open, with the decided quest's name in
        /// _textQuestTitle.
        /// </summary>
        [SerializeField]
        [Header("クエスト名オブジェクト")]
        private GameObject _questTitleObjct;

        [SerializeField]
        [Header("クエスト名")]
        private TextMeshProUGUI _textQuestTitle;

        ////// ------------

        private ButtonGuide _buttonGuide = null;

        /// <summary>
        /// Last layout applied to the button guide. SetButtonGuide skips the update when asked for
        /// the same type again, so right after InitializeQuestList resets this to NONE, a call with
        /// NONE changes nothing on screen.
        /// </summary>
        private ButtonGuideType _currentButtonGuideType = ButtonGuideType.NONE;

        // 表示テキスト
        private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
        {
            {ButtonGuideMessage.DECISION,	 TextUtils.GetMessage("ui_000_00_0086")},       // 決定

            {ButtonGuideMessage.RETURN,		 TextUtils.GetMessage("ui_000_00_0087")},       // 戻る

            {ButtonGuideMessage.TRAVEL,      TextUtils.GetMessage("ui_130_10_0010")},       // この場所に移動

            {ButtonGuideMessage.FOLLOW,       TextUtils.GetMessage("ui_100_00_0013")},      // 追跡

            {ButtonGuideMessage.DESCRIPTION,        TextUtils.GetMessage("ui_000_00_0088")},            // 次のページ(解説)

            {ButtonGuideMessage.DETAILS,       TextUtils.GetMessage("ui_000_00_0089")},         // 次のページ(詳細)
        };

        ////// ---------------

        private MenuTitle _menuTitle = null;

        // 表示テキスト
        private Dictionary<TitleType, string> _menuTitleDictionary = new Dictionary<TitleType, string>()
        {
            {TitleType.MAIN,         TextUtils.GetMessage("ui_130_20_0010")},

            {TitleType.SUB,         TextUtils.GetMessage("ui_130_20_0011")},

            {TitleType.MINI,         TextUtils.GetMessage("ui_130_20_0012")}
        };

        /// <summary>
        /// コントローラのカーソル位置記憶用
        /// クエスト一覧用
        /// </summary>
        private int _questLastSelectIndex = 0;

        // クエスト決定の時に利用するカーソルの位置を記録する変数
        private int _lastSelect = 0;

        // クエストリストデータ
        private List<ListControllerParamQuest> _questListData = new List<ListControllerParamQuest>();

        // クエストリストデータ
        private List<ListControllerParamQuest> _questListDataSub = new List<ListControllerParamQuest>();


        // クエストリストデータ
        private List<ListControllerParamQuest> _questListDataMini = new List<ListControllerParamQuest>();

        // チェックポイントのリストデータ
        private List<ListControllerParamQuest> _checkPointListData = new List<ListControllerParamQuest>();

        /// <summary>
        /// ボタンガイドの表示状態を設定
        /// </summary>
        /// <param name="type">ボタンガイドタイプ</param>
        private void SetButtonGuide(ButtonGuideType type)
        {
            // Without a button guide from InitializeQuestList, every layout change is ignored and
            // the cached type stays as it was.
            if (_buttonGuide == null)
            {
                // ボタンガイドが見つからないので終了
                return;
            }

            if (_currentButtonGuideType != type)
            {
                // ボタンガイドを変更する
                _currentButtonGuideType = type;

                // Every case sets all six slots from 0 to 5, so no slot keeps a label from the
                // previous layout.
                switch (type)
                {
                case ButtonGuideType.CANCEL_ONLY:
                    // Slot 0 holds the return button on the B icon in every layout except QUEST,
                    // which moves return to slot 2.
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);

                    _buttonGuide.InitializeElement(1, false, "", "");

                    _buttonGuide.InitializeElement(2, false);

                    _buttonGuide.InitializeElement(3, false);

                    _buttonGuide.InitializeElement(4, false);

                    _buttonGuide.InitializeElement(5, false);
                    break;

                case ButtonGuideType.CANCEL_DECISION:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);

                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A);

                    _buttonGuide.InitializeElement(2, false);

                    _buttonGuide.InitializeElement(3, false);

                    _buttonGuide.InitializeElement(4, false);

                    _buttonGuide.InitializeElement(5, false);
                    break;

                case ButtonGuideType.TRAVEL:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B);

                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.TRAVEL], UiUtils.IconType.TYPE_A);

                    _buttonGuide.InitializeElement(2, false,"","");

                    _buttonGuide.InitializeElement(3, false, "", "");

                    _buttonGuide.InitializeElement(4, false);

                    _buttonGuide.InitializeElement(5, false);
                    break;

                case ButtonGuideType.QUEST:
                    // QUEST fills four slots: description on ZR, follow on Y, return on B and
                    // details on A.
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
        }

        /// <summary>
        /// クエストのカテゴリー全体の表示状態を変更する
        /// </summary>
        /// <param name="visibleFlag">表示状態</param>
        public void SetVisible(bool visibleFlag)
        {
            // Hides or shows all four list controllers, the tab row and the quest title object
            // together; the quest information window is left as it is.
            _listControllerMain.gameObject.SetActive(visibleFlag);
            _listControllerSub.gameObject.SetActive(visibleFlag);
            _listControllerMini.gameObject.SetActive(visibleFlag);
            _listControllerCheckPoint.gameObject.SetActive(visibleFlag);
            _tabObject.SetActive(visibleFlag);
            _questTitleObjct.SetActive(visibleFlag);
        }

        /// <summary>
        /// クエストのリストを作成する
        /// </summary>
        /// <param name="buttonGuide">ボタンガイドのオブジェクト</param>
        /// <param name="menuTitle">メニューのタイトル部分のオブジェクト</param>
        public void InitializeQuestList(ButtonGuide buttonGuide = null, MenuTitle menuTitle = null)
        {
            // Either argument may be null. A null button guide turns SetButtonGuide into a no-op,
            // and a null menu title skips every title change in this class.
            _buttonGuide = buttonGuide;

            // ボタンガイドをクリア
            _currentButtonGuideType = ButtonGuideType.NONE;

            _menuTitle = menuTitle;
            // Pushes the main-quest title; the Focus handlers later rename it per tab, and
            // CancelQuest removes it again.
            if (_menuTitle)
            {
                _menuTitle.Add(_menuTitleDictionary[TitleType.MAIN]);
            }

            // データをクリア
            _questListData.Clear();
            // The checkpoint list is not cleared here, because SetCheckPointData clears it each
            // time a quest is decided.
            _questListDataSub.Clear();
            _questListDataMini.Clear();

            _tabObject.SetActive(true);

            // メインクエストリスト
            MakeMainQuestList();

            // サブクエストリスト
            MakeSubQuestList();

            // ミニクエストリスト
            MakeMiniQuestList();

            // Tabs are added as main, sub, mini, so group indices 0, 1 and 2 follow that order,
            // and Open(0) starts on the main tab.
            _listGroup.Initialize(null);
            _listGroup.AddListGroup(_listControllerMain, _tabObjectMain);
            _listGroup.AddListGroup(_listControllerSub, _tabObjectSub);
            _listGroup.AddListGroup(_listControllerMini, _tabObjectMini);
            _listGroup.Open(0);

            _questInformation.SetVisible(true);

            _listControllerMain.SetActive(true);
            // The checkpoint list stays hidden until a quest is decided.
            _listControllerCheckPoint.gameObject.SetActive(false);
        }

        /// <summary>
        /// メインクエストリスト
        /// </summary>
        private void MakeMainQuestList()
        {
            // The controller is switched on while it is filled and switched off again at the end;
            // which list finally shows is left to the list group.
            _listControllerMain.gameObject.SetActive(true);

            // Set when the quest flag manager is missing, so the placeholder entry shows the flag
            // error text instead of the normal empty message.
            bool errorFlag = false;

            // Walks every quest in the master. SetQuestData keeps only those whose quest guide
            // type is MAIN, so the sub and mini builders scan the same keys with other types.
            Dictionary<string, Master.IQuestGuideMaster>.KeyCollection keys = Singleton<MasterManager>.Instance.Quests.Keys;
            foreach (string key in keys)
            {
                Master.IQuestGuideMaster value = Singleton<MasterManager>.Instance.Quests[key];

                // クエストフラグがなければ飛ばす
                if (Singleton<QuestFlagManager>.Instance == null)
                {
                    errorFlag = true;
                }
                else
                { 
                    // A quest enters the list only once its release flag at bit 0 is set.
                    if (Singleton<QuestFlagManager>.Instance.GetQuestReleaseFlag(key, 0))
                    {
                        SetQuestData(value, key, _questListData, Master.MmQuestGuide.QuestGuideType.MAIN); 
                    }
                }



            }


            // 表示するクエストがない場合はみたことないクエスト情報を見せる
            if (_questListData.Count == 0)
            {
                // An empty list gets exactly one placeholder entry, so the controller always has
                // at least one row.
                SetDummyData(_questListData, errorFlag);
            }

            // Copies the entries into the base-class list that the controller takes, keeping the
            // order of _questListData, so row ids index straight into it.
            List<ListControllerParameterBase> questListData = new List<ListControllerParameterBase>();
            foreach (ListControllerParamQuest questElement in _questListData)
            {
                questListData.Add(questElement);
            }

            _listControllerMain.SetMode(ListController.Mode.MAIN_MENU, false);
            // The main list reopens at _questLastSelectIndex. Any Decide handler or CancelQuest
            // may have set that value, including from the sub or mini tab. The sub and mini lists
            // always start at row 0.
            _listControllerMain.Initialize(questListData, _questLastSelectIndex, 8, DecideMainQuest, CancelQuest, FocusMainQuest, FollowMainQuest, null, TriggerCallBack);
            // TabLeft and TabRight are wired to every quest list, so the L and R buttons switch
            // tabs from any of them.
            _listControllerMain.SetExtensionCallBack(TabLeft, TabRight);
            _listControllerMain.gameObject.SetActive(false);

        }

        /// <summary>
        /// クエスト情報のオン・オフ
        /// </summary>
        /// <param name="id"></param>
        private void TriggerCallBack(int id)
        {
            
            // アクティブならオフ、オフなら、オン
            if (_questInformation.gameObject.activeSelf)
            {
                // Toggles the window's GameObject directly, unlike SetQuestInformationVisible,
                // which goes through QuestInformation.SetVisible.
                _questInformation.gameObject.SetActive(false);
            }
            else
            {
                _questInformation.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// サブクエストリスト
        /// </summary>
        private void MakeSubQuestList()
        {
            _listControllerSub.gameObject.SetActive(true);

            bool errorFlag = false;


            // Same scan and release check as the main list, with SUB as the guide type passed to
            // SetQuestData.
            Dictionary<string, Master.IQuestGuideMaster>.KeyCollection keys = Singleton<MasterManager>.Instance.Quests.Keys;
            foreach (var key in keys)
            {
                Master.IQuestGuideMaster value = Singleton<MasterManager>.Instance.Quests[key];

                // クエストフラグがなければ飛ばす
                if (Singleton<QuestFlagManager>.Instance == null)
                {
                    errorFlag = true;
                }
                else
                {
                    if (Singleton<QuestFlagManager>.Instance.GetQuestReleaseFlag(key, 0))
                    {
                        SetQuestData(value, key, _questListDataSub,Master.MmQuestGuide.QuestGuideType.SUB); 
                    }
                }



            }


            // 表示するクエストがない場合はみたことないクエスト情報を見せる
            if (_questListDataSub.Count == 0)
            {
                SetDummyData(_questListDataSub, errorFlag);
            }

            List<ListControllerParameterBase> questListData = new List<ListControllerParameterBase>();

            // AddRange upcasts each entry, so row ids from the controller index _questListDataSub
            // in this same order.
            questListData.AddRange(_questListDataSub);

            _listControllerSub.SetMode(ListController.Mode.MAIN_MENU, false);
            _listControllerSub.Initialize(questListData, 0, 8, DecideSubQuest, CancelQuest, FocusSubQuest, FollowSubQuest, null, TriggerCallBack);
            _listControllerSub.SetExtensionCallBack(TabLeft, TabRight);
            _listControllerSub.gameObject.SetActive(false);
        }

        /// <summary>
        /// ミニクエストリスト
        /// </summary>
        private void MakeMiniQuestList()
        {
            _listControllerMini.gameObject.SetActive(true);

            bool errorFlag = false;

            Dictionary<string, Master.IQuestGuideMaster>.KeyCollection keys = Singleton<MasterManager>.Instance.Quests.Keys;
            foreach (var key in keys)
            {
                Master.IQuestGuideMaster value = Singleton<MasterManager>.Instance.Quests[key];

                // クエストフラグがなければ飛ばす
                if (Singleton<QuestFlagManager>.Instance == null)
                {
                    errorFlag = true;
                }
                else
                {
                    if (Singleton<QuestFlagManager>.Instance.GetQuestReleaseFlag(key, 0))
                    {
                        // SetQuestData keeps only quests whose guide type is MINI.
                        SetQuestData(value, key, _questListDataMini, Master.MmQuestGuide.QuestGuideType.MINI); 
                    }
                }

            }


            // 表示するクエストがない場合はみたことないクエスト情報を見せる
            if (_questListDataMini.Count == 0)
            {
                SetDummyData(_questListDataMini, errorFlag);
            }

            List<ListControllerParameterBase> questListData = new List<ListControllerParameterBase>();

            questListData.AddRange(_questListDataMini);

            _listControllerMini.SetMode(ListController.Mode.MAIN_MENU, false);
            // Starts at row 0, like the sub list.
            _listControllerMini.Initialize(questListData, 0, 8, DecideMiniQuest, CancelQuest, FocusMiniQuest, FollowMiniQuest, null, TriggerCallBack);
            _listControllerMini.SetExtensionCallBack(TabLeft, TabRight);
            _listControllerMini.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rボタンを押した時に動くコールバック
        /// </summary>
        private void TabRight()
        {
            // Moves to the next tab in the group, then posts the cursor sound through the Wwise
            // sound engine on the camera's GameObject.
            _listGroup.Next();
            AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        /// <summary>
        /// Lボタンを押した時に動くコールバック
        /// </summary>
        private void TabLeft()
        {
            // Same as TabRight, but moves to the previous tab.
            _listGroup.Back();
            AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        /// <summary>
        /// 正常かどうかチェック（仮）を除く
        /// </summary>
        /// <param name="text">チェックするテキスト</param>
        /// <returns>エラーかどうか</returns>
        private bool IsErrorText(string text)
        {
            // Returns true when the text contains the full-width marker "（仮）" or the upper-case
            // substring "ERROR" anywhere in it; any other text returns false.
            bool errorFlag = false;


            // エラーケース
            if (text.IndexOf("（仮）") != -1)
            {

                errorFlag = true;
            }
            else if (text.IndexOf("ERROR") != -1)
            {
                errorFlag = true;
            }

            return errorFlag;
        }

        /// <summary>
        /// 通常のクエスト設定
        /// </summary>
        /// <param name="questMaster"></param>
        /// <param name="questID"></param>
        /// <param name="listData"></param>
        /// <param name="type"></param>
        private void SetQuestData(Master.IQuestGuideMaster questMaster, string questID, List<ListControllerParamQuest> listData,Master.MmQuestGuide.QuestGuideType type)
        {

            ListControllerParamQuest questListParam = new ListControllerParamQuest();

            string questName = questMaster.QuestName;


            // The guide type is looked up by quest id in QuestGuides, and a quest of any other
            // type is dropped without adding anything to the list.
            if (Singleton<MasterManager>.Instance.QuestGuides.Find(questID).questType == type)
            {


                // 初期化処理
                questListParam.Initialize(ListController.FactorType.NAME_ONLY, questName);

                // パラメータ設定
                questListParam.questID = questID;
                // The row label and questName both come from the master's QuestName; the empty
                // checkPointName marks this as a quest row rather than a checkpoint.
                questListParam.questName = questName;
                questListParam.checkPointName = "";
                questListParam.descriptionText = questMaster.Description;
                questListParam.questMaster = questMaster;
                // Every real quest can be followed; only the placeholder from SetDummyData sets
                // this to false.
                questListParam.canFollow = true;

                // 追跡フラグを設定
                questListParam.SetFollow(Singleton<GameManager>.Instance.IsActiveQuest(questID));

                // クリアフラグを設定
                if (Singleton<QuestFlagManager>.Instance.GetQuestClearFlag(questID, 0))
                {
                    // The clear state is read from bit 0, the same bit used for the release check.
                    questListParam.SetQuestClear(true);
                }

                // リストに追加
                listData.Add(questListParam);
            }
        }

        /// <summary>
        /// チェックポイントの設定
        /// </summary>
        /// <param name="questMaster"></param>
        private void SetCheckPointData(Master.IQuestGuideMaster questMaster)
        {
            //ここにチェックポイント
            _checkPointListData.Clear();

            // Every checkpoint row carries the parent quest name, which FocusCheckPoint shows as
            // the header line.
            string questName = questMaster.QuestName;
            List<Master.MmQuestGuide.CheckPoint> checkPointList = new List<Master.MmQuestGuide.CheckPoint>();

            foreach (Master.ICheckPointMaster eachCheckPoint in questMaster.CheckPoints)
            {
                // Each checkpoint is cast to the concrete MmQuestGuide.CheckPoint so the loop
                // below can read Bit, MenuIconPosID and Description.
                checkPointList.Add((Master.MmQuestGuide.CheckPoint)eachCheckPoint);

            }

            foreach (Master.MmQuestGuide.CheckPoint eachCheckPoint in checkPointList)
            {
                ListControllerParamQuest checkPointListParam = new ListControllerParamQuest();


                string checkPointName = eachCheckPoint.QuestName;

                // クエストオンになっているか確認
                if (Singleton<QuestFlagManager>.Instance.GetQuestReleaseFlag(questMaster.QuestId, eachCheckPoint.Bit))
                {
                    // A released checkpoint gets a leading full-width space, and that indented
                    // text becomes both the row label and checkPointName.
                    checkPointName = "　" + checkPointName;

                    // 初期化処理
                    checkPointListParam.Initialize(ListController.FactorType.NAME_ONLY, checkPointName);

                    // パラメータ設定
                    checkPointListParam.questID = eachCheckPoint.MenuIconPosID; //QuestIDの場所にmenuIconPosIDを指定
                    checkPointListParam.questName = questName;
                    checkPointListParam.checkPointName = checkPointName;
                    checkPointListParam.descriptionText = eachCheckPoint.Description;

                    // クリアフラグを設定
                    if (Singleton<QuestFlagManager>.Instance.GetQuestClearFlag(questMaster.QuestId, eachCheckPoint.Bit))
                    {
                        checkPointListParam.SetQuestClear(true);
                    }

                    // Rows follow the order of questMaster.CheckPoints, and only released
                    // checkpoints are kept; MakeCheckPointList then drops the first kept row, so
                    // three released checkpoints yield two visible rows.
                    _checkPointListData.Add(checkPointListParam);
                }
            }
        }
        /// <summary>
        /// データが作られなかった時用ダミーデータを作る
        /// </summary>
        /// <param name="listData"></param>
        private void SetDummyData(List<ListControllerParamQuest> listData, bool errorFlag)
        {

            // Normal text for an empty list, replaced by the flag error text when errorFlag is
            // set.
            string dummyText = "まだ何も、始まっていない";

            if (errorFlag == true)
            {
                dummyText = "Error:クエストフラグが取得できませんでした"; 
            }
            // The row label uses dummyText, while questName below always holds the normal empty
            // message, so focusing the placeholder shows that message even in the error case.
            ListControllerParamQuest dummyListParam = new ListControllerParamQuest();

            // 初期化処理
            dummyListParam.Initialize(ListController.FactorType.NAME_ONLY, dummyText, false, 0, 0, 0, true, false);

            // パラメータ設定
            dummyListParam.questName = "まだ何も、始まっていない";
            dummyListParam.checkPointName = "";
            dummyListParam.descriptionText = "";
            // The placeholder gets no questID and no questMaster.
            dummyListParam.canFollow = false;

            // リストに追加
            listData.Add(dummyListParam);
        }

        /// <summary>
        /// メインクエスト部決定
        /// </summary>
        /// <param name="id"></param>
        public void DecideMainQuest(int id)
        {
            //クエストのカーソル記録用
            _questLastSelectIndex = id;
            // The current tab index is saved so the list group can reopen the same tab when the
            // checkpoint list closes or turns out to be empty.
            _lastSelect = _listGroup.GetCurrentIndex();

            _listControllerMain.gameObject.SetActive(false);

            //チェックポイントのデータを作る
            SetCheckPointData(_questListData[id].questMaster);

            //チェックポイントのリストを作る
            MakeCheckPointList();
            // With no checkpoint rows left, the quest tab is reopened at once, and the title and
            // tab row stay as they were.
            if (_checkPointListData.Count == 0)
            {
                _listGroup.Open(_lastSelect);
                return;
            }

            //タイトルバーにクエスト名を表示する
            _textQuestTitle.text = _questListData[id].questName;
            // The title appears and the tab row hides only when a checkpoint list was actually
            // built.
            _questTitleObjct.SetActive(true);

            //メインクエスト部分のタブオフ
            _tabObject.SetActive(false);
        }

        /// <summary>
        /// サブクエスト部決定
        /// </summary>
        /// <param name="id"></param>
        public void DecideSubQuest(int id)
        {
            //クエストのカーソル記録用
            _questLastSelectIndex = id;
            // Same flow as DecideMainQuest, reading rows from _questListDataSub.
            _lastSelect = _listGroup.GetCurrentIndex();

            _listControllerSub.gameObject.SetActive(false);

            //チェックポイントのデータを作る
            SetCheckPointData(_questListDataSub[id].questMaster);

            //チェックポイントのリストを作る
            MakeCheckPointList();
            if (_checkPointListData.Count == 0)
            {
                _listGroup.Open(_lastSelect);
                return;
            }

            //タイトルバーにクエスト名を表示する
            _textQuestTitle.text = _questListDataSub[id].questName;
            _questTitleObjct.SetActive(true);

            //メインクエスト部分のタブオフ
            _tabObject.SetActive(false);
        }

        /// <summary>
        /// ミニクエスト部決定
        /// </summary>
        /// <param name="id"></param>
        public void DecideMiniQuest(int id)
        {
            //クエストのカーソル記録用
            _questLastSelectIndex = id;
            // Same flow as DecideMainQuest, reading rows from _questListDataMini.
            _lastSelect = _listGroup.GetCurrentIndex();

            _listControllerMini.gameObject.SetActive(false);

            //チェックポイントのデータを作る
            SetCheckPointData(_questListDataMini[id].questMaster);

            //チェックポイントのリストを作る
            MakeCheckPointList();
            if (_checkPointListData.Count == 0)
            {
                _listGroup.Open(_lastSelect);
                return;
            }

            //タイトルバーにクエスト名を表示する
            _textQuestTitle.text = _questListDataMini[id].questName;
            _questTitleObjct.SetActive(true);

            //メインクエスト部分のタブオフ
            _tabObject.SetActive(false);
        }

        /// <summary>
        /// チェックポイントのリストを作る
        /// </summary>
        private void MakeCheckPointList()
        {
            //先頭のデータを削除する
            _checkPointListData.RemoveAt(0);

            //もしチェックポイントが何もなかったらリストを作らない
            if (_checkPointListData.Count == 0)
            {
                // Returns without activating the checkpoint list. The caller reopens the quest
                // list tab in that case.
                return;
            }

            // Example: a quest with one released checkpoint leaves an empty list once the first
            // row is removed, so this method returns early and the Decide handler reopens the
            // quest tab.
            _listControllerCheckPoint.gameObject.SetActive(true);

            List<ListControllerParameterBase> checkPointListData = new List<ListControllerParameterBase>();

            checkPointListData.AddRange(_checkPointListData);

            _listControllerCheckPoint.SetMode(ListController.Mode.MAIN_MENU, false);
            // No follow handler is passed, so checkpoints cannot be followed; the cancel handler,
            // CancelCheckPoint, returns to the quest tabs.
            _listControllerCheckPoint.Initialize(checkPointListData, 0, 8, DecideCheckPoint, CancelCheckPoint, FocusCheckPoint, null, null,TriggerCallBack);
            _listControllerCheckPoint.SetActive(true);
        }

        /// <summary>
        /// キャンセル
        /// </summary>
        public void CancelQuest(int id)
        {
            // Stores the row the cursor was on, so the main list opens there on the next
            // InitializeQuestList.
            _questLastSelectIndex = id;

            //メインメニューに戻るかどうか
            _mapMenu.SetStep(MapMenu.MenuMapQuestStep.MAP_OR_QUEST);
            // Puts the map menu back to its MAP_OR_QUEST step, which ChangeStep then applies.
            _mapMenu.ChangeStep();

            if (_menuTitle)
            {
                // Pops the title entry that InitializeQuestList pushed.
                _menuTitle.RemoveLastTitle();
            }
        }

        /// <summary>
        /// クエストの説明欄更新(メイン)
        /// </summary>
        public void FocusMainQuest(int id)
        {
            // Refreshes the information window, then renames the title entry at the LAST_PREV
            // position to the main-quest title.
            FocusQuest(_questListData, id);

            if (_menuTitle)
            {
                _menuTitle.Change(_menuTitleDictionary[TitleType.MAIN], MenuTitle.HistoryPosition.LAST_PREV);
            }
        }

        /// <summary>
        /// クエストの説明欄更新(サブ)
        /// </summary>
        public void FocusSubQuest(int id)
        {
            FocusQuest(_questListDataSub, id);
            if (_menuTitle)
            {
                // Same as FocusMainQuest, with the sub-quest title.
                _menuTitle.Change(_menuTitleDictionary[TitleType.SUB], MenuTitle.HistoryPosition.LAST_PREV);
            }
        }

        /// <summary>
        /// クエストの説明欄更新(ミニ)
        /// </summary>
        public void FocusMiniQuest(int id)
        {
            FocusQuest(_questListDataMini, id);
            if (_menuTitle)
            {
                // Same as FocusMainQuest, with the mini-quest title.
                _menuTitle.Change(_menuTitleDictionary[TitleType.MINI], MenuTitle.HistoryPosition.LAST_PREV);
            }
        }

        /// <summary>
        /// クエストの説明欄更新
        /// </summary>
        /// <param name="id">id</param>
        private void FocusQuest(List<ListControllerParamQuest> listData, int id)
        {
            // The header line stays empty for quest rows; FocusCheckPoint fills it with the parent
            // quest name instead.
            QuestInformationParameterBase questInformationParam = new QuestInformationParameterBase();

            // パラメータ設定
            questInformationParam.Initialize("", listData[id].questName, listData[id].descriptionText);

            // クエスト情報更新
            _questInformation.Initialize(questInformationParam);
        }

        /// <summary>
        ///追跡ボタンを押したときの処理(メイン)
        /// </summary>
        /// <param name="id">現在地のID</param>
        public void FollowMainQuest(int id)
        {
            // Passes in the controller that owns the row, so its follow icon can be updated.
            FollowQuest(_questListData, id, _listControllerMain);
        }

        /// <summary>
        ///追跡ボタンを押したときの処理(サブ)
        /// </summary>
        /// <param name="id">現在地のID</param>
        public void FollowSubQuest(int id)
        {
            FollowQuest(_questListDataSub, id, _listControllerSub);
        }

        /// <summary>
        ///追跡ボタンを押したときの処理(ミニ)
        /// </summary>
        /// <param name="id">現在地のID</param>
        public void FollowMiniQuest(int id)
        {
            FollowQuest(_questListDataMini, id, _listControllerMini);
        }


        /// <summary>
        ///追跡ボタンを押したときの処理
        /// </summary>
        /// <param name="listData">各配信リスト</param>
        /// <param name="id">現在地のID</param>
        /// <param name="listController">リストコントローラ</param>
        private void FollowQuest(List<ListControllerParamQuest> listData, int id, ListController listController)
        {
            // 現在の状態の逆を設定する
            if (listData[id].IsFollow())
            {
                // Flips the follow flag stored on the row data.
                listData[id].SetFollow(false);
            }
            else
            {
                listData[id].SetFollow(true);
            }

            // Tells GameManager the new state; SetQuestData reads it back through IsActiveQuest
            // the next time the lists are built.
            Singleton<GameManager>.Instance.ActivateQuest(listData[id].questID, listData[id].IsFollow());

            // リストコントローラの設定も反映する
            listController.SetFollowIcon(id, listData[id].IsFollow());
        }

        /// <summary>
        /// チェックポイントの決定処理
        /// </summary>
        /// <param name="id"></param>
        public void DecideCheckPoint(int id)
        {
       
        }

        /// <summary>
        /// キャンセルボタンを押したときの処理
        /// </summary>
        /// <param name="id">現在地のID</param>
        public void CancelCheckPoint(int id)
        {
            //リストを見れないように
            _listControllerCheckPoint.SetActive(false);
            // Both the controller's own active state and its GameObject are turned off.
            _listControllerCheckPoint.gameObject.SetActive(false);

            //タイトルバーのクエスト名削除
            _textQuestTitle.text = "";
            // Clears and hides the title bar that the Decide handler filled.
            _questTitleObjct.SetActive(false);

            //メインクエスト部分のタブオン
            _tabObject.SetActive(true);

            //カーソルを以前の位置に戻す
            _listGroup.Open(_lastSelect);

            // Restores the quest-tab button layout that FocusCheckPoint replaced with CANCEL_ONLY.
            SetButtonGuide(ButtonGuideType.QUEST);
        }

        /// <summary>
        /// チェックポイントの説明欄更新
        /// </summary>
        /// <param name="id">id</param>
        public void FocusCheckPoint(int id)
        {
            // Shows the parent quest name, the indented checkpoint name and the checkpoint
            // description. On these rows questID holds the checkpoint's MenuIconPosID, and that id
            // is what the icon generator and zone controller receive below.
            QuestInformationParameterBase questInformationParam = new QuestInformationParameterBase();

            // パラメータ設定
            questInformationParam.Initialize(_checkPointListData[id].questName, _checkPointListData[id].checkPointName, _checkPointListData[id].descriptionText);

            // クエスト情報更新
            _questInformation.Initialize(questInformationParam);

            //ボタンガイド
            SetButtonGuide(ButtonGuideType.CANCEL_ONLY);

            // IDを取る
            string questId = _checkPointListData[id].questID;

            // クエストのアイコンだけ見えるようにする
            _mapPointGenerator.SetQuestPointIconVisible(questId);

            // ゾーンのみ点滅するようにする
            _mapZoneController.SetQuestZone(_checkPointListData[id].questID);
        }


        /// <summary>
        /// クエストインフォメーションウィンドウの表示・非表示
        /// </summary>
        /// <param name="setFlag"></param>
        public void SetQuestInformationVisible(bool setFlag)
        {
            // Uses QuestInformation.SetVisible, whereas TriggerCallBack toggles the window's
            // GameObject directly.
            _questInformation.SetVisible(setFlag);
        }
    }
}
