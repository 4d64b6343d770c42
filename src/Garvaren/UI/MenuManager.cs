/*
 * Creates, opens, closes and destroys every menu, dialog and HUD prefab instance, and runs the
 * scene transitions that rebuild them. InitSceneMenuList records which prefab belongs to which
 * scene and canvas. InitializeSceneMenu then destroys the instances that are not kept across
 * scenes, instantiates the new scene's set inactive, and auto-opens some of them. MenuOpen,
 * HudOpen and the Dialog* methods activate an instance and hand it to MenuSequenceNext, a state
 * machine that moves a menu one step per call; its last step hides the menu and resumes any menu
 * stacked under an overlay. Update drives the open dialog, or else the active menu, plus every
 * open HUD, and pauses dungeon play while a menu or dialog is open.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Garvaren.UI
{
	using ScriptEngine = Garvaren.ScriptEngine.EventScriptEngine;
	/// <summary>
	/// メニュー全体を管理するマネージャー
	/// UIの行き来＜MenuSequenceBase＞を見よ
	/// (メニュー、HUD、他半透明キャンバスSystemモード時のメニュー)
	/// ポーズメニューやフィールド開いた画面に直積UI置くときとかはいらん
	/// </summary>
	public class MenuManager : Core.Singleton<MenuManager>
	{
		/// <summary>
		/// メインメニューキャンバスモード
		/// </summary>
		public enum CanvasID : int {
			/// <summary>
			/// Each value picks the parent canvas and the parameter list that a registered menu
			/// goes into, as RegistrationMenuParameter does. HudOpen accepts only HUD and HUD_TEXT
			/// records, while MenuOpen accepts any canvas except HUD.
			/// </summary>
			MAIN = 0,	//!< メインメニューラベルのキャンバスオブジェクト
			HUD,		//!< 常時表示のHUDラベルのキャンバスオブジェクト
			SYSTEM,		//!< 半透明でその他設定させるラベルのキャンバスオブジェクト(Menuという名前が入っているオブジェクト)
			HUD_TEXT,	//!< 常時表示のHUDラベルのキャンバスオブジェクト(文字列のみ)
		};

		/// <summary>
		/// メニューID　※シーンごとに展開するだけで破棄はどこにいても削除
		/// ★は常時保持オブジェクト
		/// </summary>
		public enum MenuID : int {
			/// <summary>
			/// IsNotDeleteMenu decides which ids survive a scene change, not the ★ marks. It keeps
			/// SAVELOAD_ROOT, DEBUG_ROOT, DIALOG, DIALOG_OK, DIALOG_VALUE, TUTORIAL,
			/// MESSAGE_WINDOWS, INVENTORY_MANAGEMENT and BUTTON_GUIDE; every other instance is
			/// destroyed by each InitializeSceneMenu call.
			/// </summary>
			ROOT,				//!< メインメニュー
			/// CAMP
			TITLE,				//!< 拠点(タイトル)メニュー
			ITEM,				//!< 所持品メニュー
			ITEM_DESCRIPTION,	//!< アイテム詳細メニュー
			ITEM_STORAGE,		//!< アイテム倉庫メニュー
			ITEM_COMPARE,		//!< アイテムコンパメニュー
			ITEM_COMPARE_THREE_TO_ONE,		//!< アイテムコンパメニュー('三つを一つに')
			WEAPON_EQUIP,		//!< 武器装備メニュー
			CAMP_ROOT,			//!< 拠点メニュー
			CAMP_QUEST,			//!< 拠点探索選択メニュー
			QUEST_DESCRIPTION,	//!< 探索ミッション詳細表示メニュー
			DOG_HOUSE,			//!< 犬舎と内部犬選択メニュー
			DOG_VIEW_ROOT,		//!< 犬舎カメラメニュー
			DOG_VIEW_IMAGE_CONFIG,	//!< 犬舎ビジュアル設定
			SHOP_ROOT,			//!< ショップ基本メニュー
			SHOP_BUY,			//!< ショップメニュー(BUY)
			SHOP_SELL,			//!< ショップメニュー(SELL)
			SHOP_EXCHANGE,		//!< ショップメニュー(EXCHANGE)
			RESULT_ROOT,		//!< 踏破後リザルト基本メニュー
			CUSTOMIZE_SHOP_ROOT,//!< 改造ショップ基本メニュー
			CUSTOMIZE_SHOP,		//!< 改造ショップメニュー
			ITEM_LOT,			//!< アイテム出し入れ用メニュー
			LOTTERY_DESCRIPTION,//!< 賭博解説用メニュー

			/// システムメニュー系
			SAVELOAD_ROOT,		//!< セーブ/ロードメニュー ★は常時保持オブジェクト
			DEBUG_ROOT,			//!< デバッグメニュー ★
			DIALOG,				//!< YESNOダイアログ ★
			DIALOG_OK,			//!< OKダイアログ ★
			DIALOG_VALUE,		//!< 値入れ替えダイアログ	★汎用
			DIALOG_LIST,		//!< リスト切り替えダイアログ	汎用
			DIALOG_QUEST,		//!< リスト切り替えダイアログ(ミッション向け)	汎用
			DIALOG_GAME_MODE,	//!< ゲーム難易度決定メニュー 汎用

			/// HUD
			HUD_PLAYER_STATUS,	//!< プレイヤーHUD
			HUD_CAMP_STATUS,	//!< 所持G表示用HUD
			HUD_ITEM_GET,		//!< アイテム取得用HUD
			HUD_DISPOSABLE_ITEM,//!< 消耗品状態表示用HUD
			HUD_LEVEL_UP,		//!< レベルアップ表示用HUD
			HUD_DROP_ITEM,		//!< ドロップアイテムネームタグ
			HUD_DAMAGE_POPUP,	//!< ダメージポップアップ
			HUD_WEAPON_WARNING,	//!< 武器装備警告アイコン表示
			HUD_TARGET_MARKER,	//!< 敵ターゲットアイコン表示
			HUD_MAP_TITLE,		//!< ダンジョン出入り時のHUD
			HUD_ENEMY_HP,		//!< 敵の体力バー
			HUD_QUEST_CLEAR,	//!< クエストクリアフカセル演出
			HUD_QUEST_ACHIEVEMENT, //!< クエスト達成HUD表示
			HUD_OPENING,		//!< クエスト中開幕演出
			INVENTORY_MANAGEMENT,	//!< 所得アイテム管理 ★常時セーブロード可能

			/// 設定メニュー
			TUTORIAL,			//!< チュートリアルウィンドウ ★
			MESSAGE_WINDOWS,	//!< 定型メッセージウィンドウ ★
			OPTION,				//!< オプションメニュー
			AUDIO_SETTINGS,		//!< オーディオ設定メニュー
			DISPLAY_SETTINGS,	//!< ディスプレイ設定メニュー
			LANGUAGE_SETTINGS,	//!< 言語設定メニュー
			BUTTON_SETTINGS,	//!< ボタン設定メニュー
			CONTROLLER_GUIDE,	//!< (メニュー中でのみ)操作方法ガイドメニュー
			TUTORIAL_LIST,		//!< チュートリアル確認メニュー
			BUTTON_GUIDE,		//!< ボタンガイド ★常時保持オブジェクト
			SAVING_ICON,		//!< セーブ用アイコン

			LOADING_SCREEN,		//!< ロード時表示スクリーン用ローディング

			GAME_OVER,			//!< ゲームオーバー時メニュー

			ENDING_TEXT,		//!< エンディング用スタッフテキスト

			/// <summary>
			/// NONE has no entry in InitSceneMenuList, so FindMenuParameter returns null for it and
			/// the open methods log a warning and return.
			/// </summary>
			NONE,	//!< 存在しないメニュー
		};

		/// <summary>
		/// メニューの開き方の種類
		/// </summary>
		public enum MenuOpenType : int {
			/// <summary>
			/// NORMAL opens only when no menu is active. OVERRAY opens only on top of an active
			/// menu, pushing that menu onto _listOverayBackUpMenu so that the DESTROY step of
			/// MenuSequenceNext can resume it.
			/// </summary>
			NORMAL = 0,		//!< 単一画面遷移タイプ
			OVERRAY,		//!< オーバーレイで画面を遷移するタイプ
		};

		/// <summary>
		/// Scene種類
		/// </summary>
		public enum SceneID : int {
			/// <summary>
			/// _targetSceneID holds the scene being set up and _nowSceneID the scene whose setup
			/// has finished. TITLE, CAMP, DUNGEON, RESULT, ENDING and DOG_VIEW have entries in
			/// InitSceneMenuList, and NONE tags the SYSTEM canvas entries that belong to no single
			/// scene.
			/// </summary>
			TITLE,		//!< タイトル
			CAMP,		//!< 拠点
			DUNGEON,	//!< ダンジョン
			RESULT,		//!< 踏破後結果表示
			ENDING,		//!< エンディング
			THANK_YOU,	//!< 体験版向けThankYouForPlaying.scene
			DOG_VIEW,	//!< 展示犬舎
			NONE,			//!< 不明Scene
		}

		/// <summary>
		/// 解像度の種類
		/// </summary>
		public enum ResolutionType : int {
			/// <summary>
			/// ChangeResolution maps each value to a width, a height and a fullscreen flag through
			/// its switch. The ordinal values carry no size; the five FULLSCREEN sizes repeat as
			/// WINDOW sizes.
			/// </summary>
			FULLSCREEN_960x540 = 0,
			FULLSCREEN_1280x720,
			FULLSCREEN_1366x768,
			FULLSCREEN_1600x900,
			FULLSCREEN_1920x1080,
			WINDOW_960x540,
			WINDOW_1280x720,
			WINDOW_1366x768,
			WINDOW_1600x900,
			WINDOW_1920x1080,
		}

		/// <summary>
		/// ディレクトリ中でのMenu管理のパラメータ
		/// </summary>
		public class MenuManagerParameter
		{
			/// <summary>
			/// One record per registered menu. PrefabLoad fills the id, canvas, prefab and
			/// targetTransform, and PrefabInstantiate later sets instance, MsbComponent and
			/// priority. While instance is null, the open methods return without doing anything.
			/// </summary>
			public MenuID menuID;	//!< MenuID
			public CanvasID canvasID;	//!< キャンバスの種類
			public int priority;	//!< Hierarchy順序

			public GameObject prefab;		//!< プレハブ
			public Transform targetTransform;	//!< 生成場所
			public GameObject instance;	//!< プレハブ生成後インスタンス
			public MenuSequenceBase MsbComponent;	//!< メニュー中でのプログラム
		};

		/// <summary>
		/// 生成時のプレハブ、場所等のデータ保持
		/// 遷移データを作る→プレハブをロード
		/// →プレハブをインスタンス化した状態でSceneMenuDataのリストに保持→シーン開始時オブジェクトのアクティブ切り替えのみ
		/// </summary>
		private class SceneMenuData
		{
			/// <summary>
			/// Registration data only, built by InitSceneMenuList. Nothing is loaded until
			/// InitializeSceneMenu or TestInitialize turns the matching entries into
			/// MenuManagerParameter records. The same menuID may appear once per scene, for example
			/// OPTION for TITLE, CAMP and DUNGEON, because the scene lookup filters by scene.
			/// </summary>
			public MenuID menuID;			//!< 識別用ID
			public string prefabName;		//!< リソースファイル名
			public CanvasID canvasID;		//!< キャンバスモード
			public SceneID sceneID;			//!< シーン変更時配置するシーン
			public bool autoOpen;			//!< 開いた状態にするフラグ
			public int priority;	//!< Hierarchy順序
		};

		/// <summary>
		/// MenuSequenceCallback reaches MSB_Start through MenuOpen and MenuSequenceNext.
		/// NextSceneCallback is stored by SetNextSceneCallBack and fired once by NextSceneCallBack.
		/// </summary>
		public delegate void MenuSequenceCallback();	//!< メニューシーケンス確定時コールバック
		public delegate void NextSceneCallback();	//!< シーン変更時コールバック

		//***************************************************
		// メンバ変数
		//***************************************************
		/// <summary>
		/// 移動履歴(戻るで使用)
		/// </summary>
		private List<MenuID> _listMoveHistory = new List<MenuID>();

		/// <summary>
		/// 常時読み込んでおくリソース
		/// 注：所持アイテムリスト　その他
		/// </summary>
		[SerializeField, Header("常時保持リスト")]
		private List<MenuID> _listAlwaysMenu = new List<MenuID>();

		/// <summary>
		/// メニューパラメータリスト-メイン用
		/// </summary>
		private List<MenuManagerParameter> _listParameterMain = new List<MenuManagerParameter>();

		/// <summary>
		/// メニューパラメータリスト-HUD用
		/// </summary>
		private List<MenuManagerParameter> _listParameterHUD = new List<MenuManagerParameter>();

		/// <summary>
		/// メニューパラメータリスト-System用
		/// </summary>
		private List<MenuManagerParameter> _listParameterSystem = new List<MenuManagerParameter>();

		/// <summary>
		/// メニューパラメータリスト-文字列HUD用
		/// </summary>
		private List<MenuManagerParameter> _listParameterHUDText = new List<MenuManagerParameter>();

		/// <summary>
		/// シーンごとのメニューデータリスト
		/// </summary>
		private List<SceneMenuData> _listSceneMenuData = new List<SceneMenuData>();

		/// <summary>
		/// 現在のシーン
		/// </summary>
		private SceneID _nowSceneID = SceneID.NONE;

		/// <summary>
		/// 初期化対象のシーン
		/// </summary>
		private SceneID _targetSceneID = SceneID.NONE;

		/// <summary>
		/// マウスクリック時の効果
		/// </summary>
		[SerializeField, Header("マウスクリック時の効果")]
		private GameObject _mouseClickPrefab;

		/// <summary>
		/// オーバレイで開いている画面を保持
		/// </summary>
		private List<MenuSequenceBase> _listOverayBackUpMenu = new List<MenuSequenceBase>();

		/// <summary>
		/// 開いているHUDを保持
		/// </summary>
		private List<MenuSequenceBase> _listHudMenu = new List<MenuSequenceBase>();

		/// <summary>
		/// MainメニューCanvasオブジェクト
		/// </summary>
		[SerializeField, Header("MainMenu用Canvasオブジェクト")]
		private GameObject _mainMenuCanvas;

		/// <summary>
		/// HUDメニューCanvasオブジェクト
		/// </summary>
		[SerializeField, Header("HUD用Canvasオブジェクト")]
		private GameObject _hudCanvas;

		/// <summary>
		/// SystemメニューCanvasオブジェクト
		/// </summary>
		[SerializeField, Header("System用Canvasオブジェクト")]
		private GameObject _systemCanvas;

		/// <summary>
		/// HUDメニューCanvasオブジェクト
		/// </summary>
		[SerializeField, Header("文字列HUD用Canvasオブジェクト")]
		private GameObject _hudTextCanvas;

		/// <summary>
		/// 汎用半透明黒背景
		/// </summary>
		[SerializeField, Header("汎用半透明黒背景")]
		private GameObject _backGroundBlack;

		/// <summary>
		/// 汎用エフェクト用背景
		/// </summary>
		[SerializeField, Header("汎用エフェクト用背景")]
		private GameObject _backGroundEffect;

		/// <summary>
		/// デバッグ用テキスト
		/// </summary>
		[SerializeField, Header("デバッグ用テキスト")]
		private TMPro.TextMeshProUGUI _debugText;

		/// <summary>
		/// 拠点に帰った時表示するチュートリアルのID
		/// </summary>
		private string _tutorialId = "";

		/// <summary>
		/// 拠点に帰った時再生するスクリプトID
		/// </summary>
		private string _returnScript = "";

		/// <summary>
		/// 現在のアクティブ状態メニュー
		/// </summary>
		private MenuSequenceBase _activeMenu;

		/// <summary>
		/// 演出の切れ目等でのボタン無効動作の抑制のための遷移中フラグ
		/// </summary>
		private bool _nowMoveSequance = false;

		/// <summary>
		/// ダイアログ表示中Menuオブジェクト
		/// </summary>
		private MenuSequenceBase _activeDialog;

		/// <summary>
		/// 汎用メニュー閉じるボタンクラス
		/// </summary>
		[SerializeField, Header("汎用メニュー閉じるボタン")]
		private MenuCloseButton _menuCloseButton;

		/// <summary>
		/// シーン変更時のコールバック
		/// </summary>
		private NextSceneCallback _nextSceneCallBack;

		/// <summary>
		/// マネージャの初期化が完了時のフラグ
		/// </summary>
		private bool _initialized = false;

		/// <summary>
		/// プレイ中の操作ロックフラグ
		/// </summary>
		private bool _pauseInGame = false;

		/// <summary>
		/// シーン変更中フラグ
		/// </summary>
		private bool _sceneChange = false;

		/// <summary>
		/// 戻りスクリプト再生中フラグ
		/// </summary>
		private bool _playingReturnScript = false;

		/// <summary>
		/// 次のシーン入室時BGM変更抑止フラグ
		/// </summary>
		private bool _skipBgmPlay = false;

		/// <summary>
		/// ハードコアモードを使用するかのフラグ
		/// </summary>
		public bool HardCoreMode = false;

		/// <summary>
		/// インタラクト可能オブジェクト近くのアイコン表示ボタンガイド取得用
		/// </summary>
		private InteractIconButtonGuide _interactIcon;

		/// <summary>
		/// メニューを開てから閉じるまでプレイヤー操作ができないようにするフラグ
		/// </summary>
		private bool _menuCloseLock = false;

		/// <summary>
		/// HUD表示フラグ
		/// </summary>
		private bool _debugHudVisible = true;

		/// <summary>
		/// デバッグ用ログ窓表示フラグ
		/// </summary>
		private bool _debugLoggerVisible = true;

		/// <summary>
		/// 現在の解像度
		/// </summary>
		private ResolutionType _resolutionType = ResolutionType.WINDOW_1920x1080;

		/// <summary>
		/// デバッグ用のログ窓オブジェクト
		/// </summary>
		private GameObject _debugLoggerObject;
		/// <summary>
		/// ChangeLoggerVisible looks this object up by name only when the reference is null, and
		/// shows or hides it together with _debugLoggerObject.
		/// </summary>
		private GameObject _debugGraphyObject;

		//***************************************************
		// クエスト終了等で使用するフラグ
		//***************************************************
		private bool _gotoResult = false;

		//***************************************************
		// 着弾時の揺れ
		//***************************************************
		private bool _shakeCamera = false;

		/// <summary>
		/// 指定したメニューのデータを追加する
		/// </summary>
		/// <param name="menuID">識別用ID</param>
		/// <param name="prefabName">リソースファイル名</param>
		/// <param name="canvasID">キャンバスモード</param>
		/// <param name="sceneID">シーン変更時配置するシーン</param>
		/// <param name="autoOpen">開いた状態にするフラグ</param>
		private void AddSceneMenuData(MenuID menuID, string prefabName, CanvasID canvasID, SceneID sceneID, bool autoOpen = false, int priority = 100)
		{
			// Appends without checking for an existing entry. If one id were registered twice for
			// one scene, it would be loaded twice, and FindMenuParameter would return the later
			// record. The default priority of 100 later becomes a sibling index through
			// SetMenuPriority.
			SceneMenuData param = new SceneMenuData();

			param.menuID = menuID;
			param.prefabName = prefabName;
			param.canvasID = canvasID;
			param.sceneID = sceneID;
			param.autoOpen = autoOpen;
			param.priority = priority;

			_listSceneMenuData.Add(param);
		}

		/// <summary>
		/// 指定したメニューのデータを追加する(ＨＵＤ以外)
		/// </summary>
		/// <param name="menuID">識別用ID</param>
		/// <param name="prefabName">リソースファイル名</param>
		/// <param name="canvasID">キャンバスモード</param>
		/// <param name="sceneID">シーン変更時配置するシーン</param>
		private void AddSceneMenuData(MenuID menuID, string prefabName, CanvasID canvasID, SceneID sceneID, int priority)
		{
			// Overload for entries that start hidden. InitSceneMenuList uses it for every menu
			// that is not auto-opened, passing only the sibling priority.
			AddSceneMenuData(menuID, prefabName, canvasID, sceneID, false, priority);
		}

		/// <summary>
		/// 指定シーンのメニューリストを取得する
		/// </summary>
		/// <param name="targetSceneID">取得対象のシーンID</param>
		/// <returns>対象シーン時の表示メニューデータリスト</returns>
		private List<SceneMenuData> GetSceneMenuData(SceneID targetSceneID)
		{
			// Filters by scene only, so entries registered under SceneID.NONE (the SYSTEM menus)
			// never come back from this call; InitializeSceneMenu reaches them through
			// GetCanvasMenuData. The result keeps registration order.
			List<SceneMenuData> listData = new List<SceneMenuData>();
			foreach (SceneMenuData data in _listSceneMenuData) {
				if (data.sceneID == targetSceneID) {
					listData.Add(data);
				}
			}
			return listData;
		}

		/// <summary>
		/// 指定キャンバスのメニューリストを取得する
		/// </summary>
		/// <param name="targetCanvasID">取得対象のキャンバスID</param>
		/// <returns>指定した表示メニューデータリスト</returns>
		private List<SceneMenuData> GetCanvasMenuData(CanvasID targetCanvasID)
		{
			// Filters by canvas whatever the scene. With the current registrations, the SYSTEM
			// query returns the fourteen SceneID.NONE entries.
			List<SceneMenuData> listData = new List<SceneMenuData>();
			foreach (SceneMenuData data in _listSceneMenuData) {
				if (data.canvasID == targetCanvasID) {
					listData.Add(data);
				}
			}
			return listData;
		}

		/// <summary>
		/// 開始処理
		/// </summary>
		private void Start() {
		}

		/// <summary>
		/// 初期化
		/// </summary>
		public void Initialize() {
			// Rebuilds the registration table from scratch, so a second call does not duplicate
			// entries; no instances are created here. _initialized is set last, and until then
			// Update, FixedUpdate and the open methods return at once.
			_listSceneMenuData.Clear();
			InitSceneMenuList();
			Core.Singleton<InventoryManager>.Instance.Initialize();
			//InteractIconButtonGuide追加
			GameObject interactIconObject = GameObject.FindGameObjectWithTag("InteractIcon");
			// FindGameObjectWithTag returns null when no object carries the tag, and _interactIcon
			// then stays unset.
			if (interactIconObject != null) {
				_interactIcon = interactIconObject.GetComponent<InteractIconButtonGuide>();
			}

			//基本設定の言語・解像度を初期化
			LanguageAndResolutionInitialize();

			// The controller button swap depends on the highest difficulty reached. At NORMAL it
			// is on only when the platform check on the next line passes; at HELL it is always
			// off; any other difficulty leaves the current setting as it is.
			if (Dogs.Core.SystemConfig.MaxDifficulty == Dogs.Core.GameSaveData.Difficulty.NORMAL) {
				if (Dogs.Core.GameManager.IsSteamPlatform()) {
					Dogs.Core.GameManager.SetControllerButtonSwap(true);
				} else {
					Dogs.Core.GameManager.SetControllerButtonSwap(false);
				}
			} else if (Dogs.Core.SystemConfig.MaxDifficulty == Dogs.Core.GameSaveData.Difficulty.HELL) {
				Dogs.Core.GameManager.SetControllerButtonSwap(false);
			}

			// _skipBgmPlay is a one-shot flag raised by SetSkipBgmPlay and consumed only in the
			// camp branch of InitializeSceneMenuCallBack. Starting it false lets the camp BGM play
			// normally until a skip is requested.
			_skipBgmPlay = false;

			//最低解像度のRenderTextureが表示されないので解像度を表示してないとき変える
			if (Screen.width < 960 || Screen.height < 540) {
				// Example: an 800x600 window fails the width test and is forced to a 960x540
				// window, which also sets _resolutionType to WINDOW_960x540.
				ForceChangeMinimumResolution();
			}

			_initialized = true;
		}

		public void SetButtonSwap() {
		}

		/// <summary>
		/// セーブデータがないときに言語と解像度を初期化する。
		/// 言語はビルドROMタイプとシステム言語から決定する。
		/// </summary>
		private void LanguageAndResolutionInitialize() {
			// Runs its body only when no save exists. If any of the three slots has a header, the
			// method returns before touching language or resolution, so settings already saved are
			// not overwritten.
			var save1header = Core.SaveManager.GetSaveDataHeader(0);
			var save2header = Core.SaveManager.GetSaveDataHeader(1);
			var save3header = Core.SaveManager.GetSaveDataHeader(2);
			if (save1header != null || save2header != null || save3header != null) {
				return;
			}
			//セーブデータがないときは以下のコードを実行する。
			int romType = Dogs.Core.Const.GetInt("BUILD_ROM_TYPE");
			// BUILD_ROM_TYPE selects the language rule. 0 follows the system language with English
			// as fallback; 1 forces Japanese; 2 follows the system language among Korean and the
			// two Chinese scripts, with Simplified Chinese as fallback; 3 forces English; any
			// other value leaves the language unchanged. Example: type 2 on an English system
			// takes the default branch and sets CHN_S.
			switch (romType) {
				case 0: {
						//言語はシステム言語に依存
						switch (Application.systemLanguage) {
							case SystemLanguage.Japanese:
								Dogs.Core.SystemConfig.SetLanguage(Master.Language.JPN);  //!< 日本語
								break;

							case SystemLanguage.English:
								Dogs.Core.SystemConfig.SetLanguage(Master.Language.ENG);  //!< 英語
								break;

							case SystemLanguage.Korean:
								Dogs.Core.SystemConfig.SetLanguage(Master.Language.KOR);  //!< 韓国語
								break;

							case SystemLanguage.ChineseSimplified:
								Dogs.Core.SystemConfig.SetLanguage(Master.Language.CHN_S);  //!< 中国語(簡体)
								break;

							case SystemLanguage.ChineseTraditional:
								Dogs.Core.SystemConfig.SetLanguage(Master.Language.CHN);    //!< 中国語(繁体)
								break;

							default:
								Dogs.Core.SystemConfig.SetLanguage(Master.Language.ENG);	//!< 海外設定-申請に合わせ英語にする
								break;
						}
					}
					break;

				case 1: {
						Dogs.Core.SystemConfig.SetLanguage(Master.Language.JPN);	//!< 日本語
					}
					break;

				case 2: {
						//言語はシステム言語に依存
						switch (Application.systemLanguage) {
							case SystemLanguage.Korean:
								Dogs.Core.SystemConfig.SetLanguage(Master.Language.KOR);  //!< 韓国語
								break;

							case SystemLanguage.ChineseSimplified:
								Dogs.Core.SystemConfig.SetLanguage(Master.Language.CHN_S);  //!< 中国語(簡体)
								break;

							case SystemLanguage.ChineseTraditional:
								Dogs.Core.SystemConfig.SetLanguage(Master.Language.CHN);    //!< 中国語(繁体)
								break;

							default:
								Dogs.Core.SystemConfig.SetLanguage(Master.Language.CHN_S);	//!< 海外設定-申請に合わせ中国語にする
								break;
						}
					}
					break;
				case 3: {
						Dogs.Core.SystemConfig.SetLanguage(Master.Language.ENG);	//!<英語
					}
					break;

				default: {
					}
					break;
			}

			// Reached for every ROM type once no save exists. ChangeResolution returns early when
			// the type equals _resolutionType, and that field starts at this same type. So this
			// call has an effect only if the screen is below 960x540 or the type was changed
			// earlier.
			ChangeResolution(ResolutionType.WINDOW_1920x1080);
		}

		/// <summary>
		/// テスト用に初期ロードを全部ロードする
		/// </summary>
		public void TestInitialize() {
			// Builds only the CAMP scene's menus. It skips the deletion pass, the SYSTEM canvas
			// menus, auto-open and sound setup. Menus such as DIALOG therefore have no record
			// after this call, and DialogOpen finds nothing to show.
			Debug.LogWarning( ">>>>MenuManagerをテスト初期化しました");
			_listSceneMenuData.Clear();
			InitSceneMenuList();

			List<SceneMenuData> listData = GetSceneMenuData(SceneID.CAMP);
			foreach (SceneMenuData data in listData) {
				PrefabLoad(data.menuID, data.canvasID, data.prefabName);
				PrefabInstantiate(data.menuID);
			}
			_initialized = true;
		}

		/// <summary>
		/// シーン初期化時に呼ぶメニューの初期化
		/// </summary>
		public void InitializeSceneMenu(SceneID sceneID) {
			// InitializeSceneMenuCallBack reads _targetSceneID, and for TITLE it may run later,
			// when the asynchronous sound load completes. Until then _nowSceneID still names the
			// previous scene.
			_targetSceneID = sceneID;
			// Walks every MenuID, NONE included; MenuDelete ignores ids that have no record. Ids
			// on the IsNotDeleteMenu list survive, except when entering TITLE, where every
			// instance is destroyed and rebuilt.
			foreach (MenuID menuID in System.Enum.GetValues(typeof(MenuID))) {
				if (IsNotDeleteMenu(menuID) == false) {
					MenuDelete(menuID);
				} else {
					//タイトルでは常時保持するメニューも削除する
					if (sceneID == SceneID.TITLE) {
						MenuDelete(menuID);
					}
				}
			}

			//常時必要オブジェクト追加
			List<SceneMenuData> listSystemData = GetCanvasMenuData(CanvasID.SYSTEM);
			// SYSTEM menus are created only if absent. Kept ones such as DIALOG or TUTORIAL are
			// found by FindMenuParameter and skipped. ITEM_LOT, LOTTERY_DESCRIPTION, SAVING_ICON,
			// DIALOG_LIST, DIALOG_QUEST and DIALOG_GAME_MODE were just deleted, so they are
			// instantiated again on every scene change.
			foreach (SceneMenuData data in listSystemData) {
				NotFoundMenuInstantiate(data.menuID, CanvasID.SYSTEM, data.prefabName, data.priority);
			}

			// Scene menus are always loaded and instantiated fresh. This relies on the deletion
			// pass above having removed any earlier record with the same id, because PrefabLoad
			// appends. BUTTON_GUIDE is a TITLE entry on the keep list, so once rebuilt at TITLE it
			// survives later scene changes.
			List<SceneMenuData> listData = GetSceneMenuData(sceneID);
			foreach (SceneMenuData data in listData) {
				PrefabLoad(data.menuID, data.canvasID, data.prefabName);
				PrefabInstantiate(data.menuID, data.priority);

				//必要なら開けて表示
				if (data.autoOpen) {
					// Auto-opened MAIN entries (CAMP_ROOT, RESULT_ROOT) become the active menu,
					// and HUD and HUD_TEXT entries open as HUDs. A SYSTEM entry with autoOpen set
					// would be instantiated but not opened.
					if(data.canvasID == CanvasID.MAIN) {
						MenuOpen(data.menuID);
					} else if (data.canvasID == CanvasID.HUD) {
						HudOpen(data.menuID);
					} else if (data.canvasID == CanvasID.HUD_TEXT) {
						HudOpen(data.menuID);
					}
				}
			}

			// TITLE loads sounds asynchronously and finishes setup in the callback. Other scenes
			// load synchronously and call the callback directly, so for them setup is complete
			// when this method returns.
			if (sceneID == SceneID.TITLE) {
				Core.Singleton<SoundManager>.Instance.SoundResourcesLoadAsync(InitializeSceneMenuCallBack);
			} else {
				Core.Singleton<SoundManager>.Instance.SoundResourcesLoad();
				InitializeSceneMenuCallBack();
			}
		}

		/// <summary>
		/// Second half of scene setup. Until it runs, _sceneChange, _menuCloseLock, _nowSceneID and
		/// the move history still reflect the previous scene; it resets the two flags, publishes
		/// _targetSceneID and clears the history.
		/// </summary>
		private void InitializeSceneMenuCallBack() {
			//サウンド初期化
			Core.Singleton<SoundManager>.Instance.Initialize();

			//ハードコアモード開始時はフラグを立てる
			if (HardCoreMode) {
				// HardCoreMode is a one-shot request: the persistent flag is written and the
				// public field reset, so a later scene change does not write the flag again.
				Core.FlagManager.SetFlag("SF_EXTEND_FLAG_001", 1);
				HardCoreMode = false;
			}

			//拠点移動ごとに消耗品削除
			if (_targetSceneID == SceneID.CAMP) {
				// Each arrival at CAMP removes every inventory item of type EVENT. Walking
				// backwards keeps the remaining indices valid even if the returned list is the
				// inventory's own list.
				var listAllInventryItem = Core.Singleton<InventoryManager>.Instance.GetInventoryItems(Dogs.Master.ItemType.EVENT);
				for (int i = listAllInventryItem.Count - 1; i >= 0; --i) {
					Core.Singleton<InventoryManager>.Instance.RemoveInventoryItem(listAllInventryItem[i]);

				}
			}

			// Picks the scene BGM. Scenes without a case, such as DUNGEON, keep whatever BGM is
			// already playing.
			switch (_targetSceneID) {
				case SceneID.TITLE: {
						Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.M15_TITLE, false);
						break;
					}
				case SceneID.CAMP: {
					//拠点ではフラグでBGM変更
						int questStartable = Core.FlagManager.GetIntegerFlag("SF_QUEST_000");
						var lastQuestId = Dogs.Map.DungeonManager.GetLastPlayDungeonQuestID();
						// A pending skip request is consumed only when the last quest was
						// QUEST_360, and the BGM is left as is. Otherwise no change is requested
						// while SF_QUEST_000 is 0, and above that later quest flags win. Example:
						// SF_QUEST_260 = 3 gives M18_CAMP03; SF_QUEST_260 = 2 with SF_QUEST_140 =
						// 3 gives M17_CAMP02; both at 2 or below gives M16_CAMP01.
						if (lastQuestId == "QUEST_360" && _skipBgmPlay == true) {
							_skipBgmPlay = false;
						} else {
							if (questStartable != 0) {
								if (Core.FlagManager.GetIntegerFlag("SF_QUEST_260") > 2) {
									//クエスト260クリア後
									Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.M18_CAMP03, false);
								} else if (Core.FlagManager.GetIntegerFlag("SF_QUEST_140") > 2) {
									//クエスト140クリア後
									Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.M17_CAMP02, false);
								} else {
									//クエスト探索解禁後
									Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.M16_CAMP01, false);
								}
							}
						}

						// Runs on every camp arrival, so every cleared quest that names a
						// decoration gets its decoration bit set each time the camp loads.
						SetEarlyAccessDogViewDecoration();
						break;
					}
				case SceneID.RESULT: {
						Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE, false);
						break;
					}
				case SceneID.ENDING: {
						Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.M14_ENDING, false);
						break;
					}
				case SceneID.THANK_YOU: {
						Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.M16_CAMP01, false);
						break;
					}
				case SceneID.DOG_VIEW: {
						Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.BGM_RANDOM, false);
						break;
					}
					default: {
						break;
					}
			}

			//プレイヤーのボイスリソースを読み込む
			if (_targetSceneID != SceneID.TITLE) {
				// Voice data is loaded for the active character in every scene but TITLE; at TITLE
				// GetActivePc is not called at all.
				string playerID = Dogs.Core.GameManager.GetActivePc().CharacterId;
				var playerType = Core.Singleton<SoundManager>.Instance.GetVoiceType();
				Core.Singleton<SoundManager>.Instance.VoiceResourceLoad(playerID, playerType);
			}

			//タイトルではHUDキャンバスを表示する
			if (_targetSceneID == SceneID.TITLE) {
				// Only TITLE turns the HUD canvas on here. Other scenes keep whatever
				// SetHudCanvasVisible last set.
				SetHudCanvasVisible(true);
			}

			_sceneChange = false;

			_menuCloseLock = false;

			//開始したシーンを保存する。
			_nowSceneID = _targetSceneID;

			//遷移履歴削除
			_listMoveHistory.Clear();

			// The unload comes last, after the old instances were destroyed and the new prefabs
			// loaded. Resources.UnloadUnusedAssets frees only assets that no live object still
			// references.
			StartCoroutine(MenuResourceUnload());
		}

		/// <summary>
		/// 削除しないメニューか
		/// </summary>
		/// <param name="menuID">メニュID</param>
		/// <returns>削除しないフラグ</returns>
		private bool IsNotDeleteMenu(MenuID menuID) {
			//常時削除しないメニュ
			bool deleteFlag = false;
			// Despite the names deleteMenu and deleteFlag, the list holds the ids to keep, and
			// true means keep. The list is rebuilt on each call, once per MenuID value during
			// InitializeSceneMenu.
			List<MenuID> deleteMenu = new List<MenuID>();
			deleteMenu.Add(MenuID.SAVELOAD_ROOT);
			deleteMenu.Add(MenuID.DIALOG);
			deleteMenu.Add(MenuID.DIALOG_OK);
			deleteMenu.Add(MenuID.DEBUG_ROOT);
			deleteMenu.Add(MenuID.DIALOG_VALUE);
			deleteMenu.Add(MenuID.TUTORIAL);
			deleteMenu.Add(MenuID.MESSAGE_WINDOWS);
			deleteMenu.Add(MenuID.INVENTORY_MANAGEMENT);
			//常時保持オブジェクトを追加
			deleteMenu.Add(MenuID.BUTTON_GUIDE);

			foreach (MenuID id in deleteMenu) {
				if (id == menuID) {
					deleteFlag = true;
					break;
				}
			}
			return deleteFlag;
		}

		/// <summary>
		/// ロード済みのメニューはシーン移動時もう一度インスタンス化する必要はない
		/// </summary>
		/// <param name="menuID">紐付けて登録するメニューID</param>
		/// <param name="canvasID">データ保持上登録するキャンパス</param>
		/// <param name="prefabName">プレハブのファイル名</param>
		private void NotFoundMenuInstantiate(MenuID menuID, CanvasID canvasID, string prefabName, int priority) {

			// The lookup keeps a kept SYSTEM menu from being registered a second time. A second
			// record would leave two instances of one id on the canvas.
			var parameter = FindMenuParameter(menuID);
			if (parameter == null) {
				PrefabLoad(menuID, canvasID, prefabName);
				PrefabInstantiate(menuID, priority);
			}
		}

		public IEnumerator MenuResourceUnload() {
			// Yielding the AsyncOperation ends the coroutine when Unity finishes unloading. The
			// caller starts it and does not wait for it.
			yield return Resources.UnloadUnusedAssets();
		}

		/// <summary>
		/// フローメニューの場合はデータ生成時から読み込みリストに入れておいてインスタンス化し
		/// シーン移動のたびオンオフをアクティブ化させる
		/// 共通UIの場合はキャンバスオブジェクトは別に保持しておきそちらにblitさせる
		/// </summary>
		/// <param name="menuID">列挙体</param>
		/// <param name="canvasID">メインか常時表示を選ぶ</param>
		/// <param name="prefabName">プレハブ名前</param>
		public void PrefabLoad(MenuID menuID, CanvasID canvasID, string prefabName) {
			// Only registers; the instance stays null until PrefabInstantiate runs. Resources.Load
			// returns null for a name with no matching resource, and that null is stored as the
			// prefab.
			GameObject prefab = Resources.Load<GameObject>(prefabName);

			MenuManagerParameter param = new MenuManagerParameter();
			param.menuID = menuID;
			param.canvasID = canvasID;
			param.prefab = prefab;
			param.instance = null;

			RegistrationMenuParameter(canvasID, param);
		}

		/// <summary>
		/// 指定したメニューのプレハブのインスタンスを生成する
		/// </summary>
		/// <param name="menuID">メニューID</param>
		/// <param name="priority">表示優先順位</param>
		public void PrefabInstantiate(MenuID menuID, int priority = 100) {
			// Must follow PrefabLoad for the same id, because the lookup returns the last record
			// with that id. The instance is created under the canvas chosen at registration, given
			// its MenuID through MSB_Initualize, then deactivated, so nothing shows until an open
			// method activates it. priority is only stored here; the sibling index changes when
			// SetMenuPriority runs.
			MenuManagerParameter param = FindMenuParameter(menuID);
			GameObject instance = Instantiate(param.prefab, param.targetTransform);
			param.instance = instance;
			param.MsbComponent = instance.GetComponent<MenuSequenceBase>();
			param.MsbComponent.MSB_Initualize(menuID);
			param.priority = priority;
			param.instance.SetActive(false);	//!< 生成タイミングは最初非アクテイブ
		}

		/// <summary>
		/// 生成したMenuManagerParameterをメインかオーバレイかで別のリストに登録する
		/// </summary>
		/// <param name="canvasID">キャンバスオブジェクト</param>
		/// <param name="param">メニューマネージャパラメータ</param>
		private void RegistrationMenuParameter(CanvasID canvasID, MenuManagerParameter param) {
			// The canvas chosen here becomes the Instantiate parent. The list decides which of
			// FindMenuParameter's four sources holds the record and whether HUDVisibleNotice
			// reaches it.
			if (canvasID == CanvasID.MAIN) {
				param.targetTransform = _mainMenuCanvas.transform;
				_listParameterMain.Add(param);
			} else if (canvasID == CanvasID.HUD) {
				param.targetTransform = _hudCanvas.transform;
				_listParameterHUD.Add(param);
			} else if (canvasID == CanvasID.SYSTEM) {
				param.targetTransform = _systemCanvas.transform;
				_listParameterSystem.Add(param);
			} else if (canvasID == CanvasID.HUD_TEXT) {
				param.targetTransform = _hudTextCanvas.transform;
				_listParameterHUDText.Add(param);
			}
		}

		/// <summary>
		/// メニューパラメータデータを取得する
		/// </summary>
		/// <param name="menuID">取得対象の列挙型</param>
		/// <returns>パラメータデータ</returns>
		private List<MenuManagerParameter> m_listParamAll = new List<MenuManagerParameter>(100);
		/// <summary>
		/// Searches the Main, HUD, System and HUD_TEXT records in that order and returns the last
		/// match, or null. Example: if one id were in both the Main and System lists, the System
		/// record would win. m_listParamAll is a scratch buffer cleared and refilled on every call.
		/// </summary>
		private MenuManagerParameter FindMenuParameter(MenuID menuID) {
			MenuManagerParameter data = null;

			m_listParamAll.Clear();
			m_listParamAll.AddRange(_listParameterMain);
			m_listParamAll.AddRange(_listParameterHUD);
			m_listParamAll.AddRange(_listParameterSystem);
			m_listParamAll.AddRange(_listParameterHUDText);

			foreach (MenuManagerParameter param in m_listParamAll) {
				if (param.menuID == menuID) {
					data = param;
				}
			}

			return data;
		}

		/// <summary>
		/// 保持している操作メニュのデータを削除する
		/// </summary>
		/// <param name="menuID">削除するメニューID</param>
		private void DeleteMenuParameter(MenuID menuID) {
			// Removes the id from every list, so it works whatever canvas the id was registered
			// under.
			RemoveMenuParameter(menuID, _listParameterMain);
			RemoveMenuParameter(menuID, _listParameterHUD);
			RemoveMenuParameter(menuID, _listParameterSystem);
			RemoveMenuParameter(menuID, _listParameterHUDText);
		}

		/// <summary>
		/// リストから同一IDの削除を行う
		/// </summary>
		/// <param name="menuID">メニューID</param>
		/// <param name="listParam">メニューパラメータリスト</param>
		private void RemoveMenuParameter(MenuID menuID, List<MenuManagerParameter> listParam) {
			// Walks backwards so that removing index i does not skip the next element. Each
			// matching record also drops its component from the open-HUD list and the overlay
			// stack.
			for (int i = listParam.Count - 1; i >= 0; --i) {
				if (listParam[i].menuID == menuID) {
					RemoveActiveHud(listParam[i].MsbComponent);
					RemoveActiveOverray(listParam[i].MsbComponent);
					listParam.Remove(listParam[i]);
				}
			}
		}

		/// <summary>
		/// 指定したコンポーネントをアクティブなHUD参照リストから削除する
		/// </summary>
		/// <param name="param">対象コンポーネント</param>
		private void RemoveActiveHud(MenuSequenceBase param) {
			// List.Remove deletes the first equal entry. One call per match found in the backward
			// loop therefore removes every occurrence of the component.
			for (int i = _listHudMenu.Count - 1; i >= 0; --i) {
				if (_listHudMenu[i] == param) {
					_listHudMenu.Remove(param);
				}
			}
		}

		/// <summary>
		/// 指定したコンポーネントをアクティブなオーバレイ参照リストから削除する
		/// </summary>
		/// <param name="param">対象コンポーネント</param>
		private void RemoveActiveOverray(MenuSequenceBase param) {
			// Same removal pattern as RemoveActiveHud, applied to the stack of menus waiting under
			// an overlay.
			for (int i = _listOverayBackUpMenu.Count - 1; i >= 0; --i) {
				if (_listOverayBackUpMenu[i] == param) {
					_listOverayBackUpMenu.Remove(param);
				}
			}
		}

		/// <summary>
		/// 次のメニュシーケンスに移行するメニューを開いた時にComponenetを動かす(フローの場合はこれを使え)
		/// 表示やオブジェクトアクティブ制御は明示しないと動かない仕様。
		/// </summary>
		/// <param name="menuSequence">メニューコンポーネント</param>
		/// <param name="startUpData">初期表示するときに渡すデータ</param>
		/// <param name="callback">シーケンス終了時のコールバック</param>
		public void MenuSequenceNext(MenuSequenceBase menuSequence, object startUpData = null, MenuSequenceCallback callback = null) {
			// Each call moves the menu one step: INIT → START_WAIT → START → IN → UPDATE → END →
			// OUT → FINISH → DESTROY → START_WAIT, calling the menu's MSB_ hook for the new step.
			// The state is set before the hook runs, so a hook that calls back here advances from
			// the new state. START_WAIT is where DESTROY leaves a closed menu, and
			// MenuCloseSequence waits for it.
			MenuSequenceBase.SequenceType nowSequence = menuSequence.GetNowSequenceType();

			switch (nowSequence) {
				case MenuSequenceBase.SequenceType.INIT: {
						//初期状態
						menuSequence.SetSequenceType(MenuSequenceBase.SequenceType.START_WAIT);
						//新シーケンスを進める
						menuSequence.MSB_StartWait();
						break;
					}

				case MenuSequenceBase.SequenceType.START_WAIT: {
						menuSequence.SetSequenceType(MenuSequenceBase.SequenceType.START);
						menuSequence.MSB_Start(startUpData, callback);
						break;
					}

				case MenuSequenceBase.SequenceType.START: {
						// Opening ROOT tells every open HUD that the main menu opened. The FINISH
						// step sends the matching MainMenuClose to the HUDs open at that time.
						if (menuSequence.GetMenuID() == MenuID.ROOT) {
							foreach (MenuSequenceBase data in _listHudMenu) {
								data.MainMenuOpen();
							}
						}

						//操作手段がキーボードだったら選択アイテムを外す。
						if (Dogs.Core.GameManager.IsGamePadMode() == false) {
							// With mouse or keyboard input, cursor focus on the active menu is
							// cleared before the menu animates in. With a gamepad the focus is
							// kept.
							ForceDefocusActiveMenu();
						}

						menuSequence.SetSequenceType(MenuSequenceBase.SequenceType.IN);
						//新シーケンスを進める
						menuSequence.MSB_MenuIn();
						break;
					}

				case MenuSequenceBase.SequenceType.IN: {
						// IN → UPDATE runs no hook. From UPDATE on, Update() calls MSB_Update each
						// frame on the active dialog or menu, and the next call here starts the
						// END step.
						menuSequence.SetSequenceType(MenuSequenceBase.SequenceType.UPDATE);
						break;
					}

				case MenuSequenceBase.SequenceType.UPDATE: {
						menuSequence.SetSequenceType(MenuSequenceBase.SequenceType.END);
						//新シーケンスを進める
						menuSequence.MSB_MenuEnd();
						break;
					}

				case MenuSequenceBase.SequenceType.END: {
						menuSequence.SetSequenceType(MenuSequenceBase.SequenceType.OUT);
						//新シーケンスを進める
						menuSequence.MSB_MenuOut();
						break;
					}

				case MenuSequenceBase.SequenceType.OUT: {
						menuSequence.SetSequenceType(MenuSequenceBase.SequenceType.FINISH);
						//新シーケンスを進める
						menuSequence.MSB_MenuFinish();
						break;
					}

				case MenuSequenceBase.SequenceType.FINISH: {
						if (menuSequence.GetMenuID() == MenuID.ROOT) {
							foreach (MenuSequenceBase data in _listHudMenu) {
								data.MainMenuClose();
							}
						}

						menuSequence.SetSequenceType(MenuSequenceBase.SequenceType.DESTROY);
						//新シーケンスを進める
						menuSequence.MSB_MenuDestroy();
						break;
					}

				case MenuSequenceBase.SequenceType.DESTROY: {
						// Every close sets _menuCloseLock. In the dungeon, IsMenuCloseLock reports
						// it until Update sees the cancel button released with no menu active, or
						// the next scene setup clears it.
						_menuCloseLock = true;

						//データはのこして非表示に
						menuSequence.SetSequenceType(MenuSequenceBase.SequenceType.START_WAIT);
						// The closing component is matched in order: the active dialog, then an
						// open HUD, and otherwise the active menu. Only that last path touches
						// _activeMenu and the overlay stack.
						if (_activeDialog == menuSequence) {
							_activeDialog.gameObject.SetActive(false);
							_activeDialog.VisibleDisable();
							_activeDialog = null;
						} else if (_listHudMenu.Contains(menuSequence) == true) {
							menuSequence.gameObject.SetActive(false);
							menuSequence.VisibleDisable();
							_listHudMenu.Remove(menuSequence);
						} else {
							DisableActiveMenu();
							// _activeMenu is cleared only when the menu reports IsCloseCommand().
							// The close-button callback is reset on every close of this kind.
							if (_activeMenu.IsCloseCommand() == true) {
								_activeMenu = null;
							}

							//メニュースライド開く、ステータス開く、と閉じる処理が分散するのでまとめておくタイミング。
							SetCloseButtonCallBack(null);

							//オーバレイしてたら戻る
							if (_listOverayBackUpMenu.Count > 0) {
								// Overlays unwind last in, first out. Example: with CAMP_ROOT
								// active, MESSAGE_WINDOWS opened as an overlay leaves the stack as
								// [CAMP_ROOT]; when MESSAGE_WINDOWS reaches DESTROY, CAMP_ROOT is
								// popped back into _activeMenu and told to resume.
								_activeMenu = _listOverayBackUpMenu[_listOverayBackUpMenu.Count - 1];
								_listOverayBackUpMenu.RemoveAt(_listOverayBackUpMenu.Count - 1);
								_activeMenu.ResumeMenuOverRay();
							}
						}
						break;
					}

				default: {
						break;
					}
			}

		}

		/// <summary>
		/// クエスト移動中等でメニュを閉じさせない用のコード
		/// </summary>
		/// <returns></returns>
		public bool IsMenuCloseLock() {
			// Outside the dungeon this returns false whatever _menuCloseLock holds.
			if (_nowSceneID == SceneID.DUNGEON) {
				return _menuCloseLock;
			}
			return false;
		}

		/// <summary>
		/// 指定したHUDメニューを開く
		/// HUDメニュー時常時管理リストに入れておく
		/// シーケンス制はアクティブメニューと同じ
		/// しかしメニュはない
		/// </summary>
		/// <param name="menuID">メニューID</param>
		public void HudOpen(MenuID menuID) {
			// Returns without effect in these cases: before Initialize, for an unregistered id
			// (with a warning), for a registered id with no instance, and for a HUD already in
			// _listHudMenu. A MAIN or SYSTEM record is also passed over by the canvas check below.
			if (_initialized == false) {
				return;
			}
			var param = FindMenuParameter(menuID);
			if (param == null) {
				Debug.LogWarning("MenuManager.HudOpen() MenuParameter NotFound.");
				return;
			}

			if (param.instance == null) {
				//シーン中起動しないが存在するメニューControl
				return;
			}
			//すでに起動済みのメニューは開かない
			foreach (var data in _listHudMenu) {
				if (data.GetMenuID() == menuID) {
					return;
				}
			}

			// The component joins _listHudMenu before the first MenuSequenceNext call, so
			// UpdateHUD and the DESTROY step can find it. Unlike MenuOpen, this adds no history
			// entry and leaves _activeMenu alone.
			var listParam = GetAllMenuManegerParamList();
			foreach (var param2 in listParam) {
				if (param2.menuID == menuID) {
					if (param2.canvasID == CanvasID.HUD || param2.canvasID == CanvasID.HUD_TEXT) {
						param2.instance.SetActive(true);
						param2.MsbComponent.VisibleEnable();
						param2.MsbComponent.SetHudMode();
						_listHudMenu.Add(param2.MsbComponent);

						MenuSequenceNext(param2.MsbComponent);

						//表示優先度
						SetMenuPriority(param2.menuID, param2.priority);
					}
				}
			}
		}

		/// <summary>
		/// Toggles the whole HUD canvas object, apart from the per-HUD visibility that
		/// HUDVisibleNotice sets.
		/// </summary>
		public void SetHudCanvasVisible(bool visibleFlag) {
			if (_hudCanvas != null) {
				_hudCanvas.SetActive(visibleFlag);
			}
		}

		/// <summary>
		/// 指定したメニューを開く
		/// 同時にオープンモードで開く
		/// </summary>
		/// <param name="menuID">メニューID</param>
		public void MenuOpen(MenuID menuID, MenuOpenType openType = MenuOpenType.NORMAL, object startUpData = null, MenuSequenceCallback callback = null) {
			// Refuses, in order: before Initialize, unregistered id (with a warning), no instance,
			// NORMAL while a menu is active, OVERRAY with nothing active, and an id that is
			// already the active menu. Example: with CAMP_ROOT active, MenuOpen(SHOP_ROOT) in
			// NORMAL mode returns without effect, while OVERRAY mode opens SHOP_ROOT on top.
			if (_initialized == false) {
				return;
			}
			var param = FindMenuParameter(menuID);
			if (param == null) {
				Debug.LogWarning("MenuManager.MenuOpen() MenuParameter NotFound.");
				return;
			}

			if (param.instance == null) {
				//シーン中起動しないが存在するメニューControl
				return;
			}

			//通常オープンでアクティブなメニューがある場合は開かない
			if (openType == MenuOpenType.NORMAL && _activeMenu != null) {
				return;
			}

			//オーバレイのタイミングで何もなかった場合は開かない
			if (openType == MenuOpenType.OVERRAY && _activeMenu == null) {
				return;
			}

			if (_activeMenu != null && _activeMenu.GetMenuID() == menuID) {
				//同じ項目は二度開けないようにする項目
				return;
			}

			// Any canvas but HUD is accepted, so SYSTEM menus such as TUTORIAL and MESSAGE_WINDOWS
			// open as the active menu. The previous active menu is pushed before _activeMenu is
			// replaced, and the id is appended to _listMoveHistory.
			var listParam = GetAllMenuManegerParamList();
			foreach (var param2 in listParam) {
				if (param2.menuID == menuID) {
					if (param2.canvasID != CanvasID.HUD) {
						if (openType == MenuOpenType.OVERRAY) {
							_listOverayBackUpMenu.Add(_activeMenu);
						}

						param2.instance.SetActive(true);
						param2.MsbComponent.VisibleEnable();

						_activeMenu = param2.MsbComponent;
						MenuSequenceNext(_activeMenu, startUpData, callback);

						//Hierarchyの並び順を指定する
						SetMenuPriority(param2.menuID, param2.priority);

						//遷移履歴に追加(戻るで使いまっせ)
						_listMoveHistory.Add(param2.menuID);
					}
				}
			}
		}

		/// <summary>
		/// 指定したメインメニューを開く　※戻るのみ
		/// </summary>
		/// <param name="menuID">メニューID</param>
		/// <param name="backFlag">戻るフラグ</param>
		public void MenuMove(MenuID menuID, bool backFlag = false) {
			// Replaces the active menu with another instead of stacking it, as for a tab change.
			// It needs an active menu in UPDATE, no stacked overlays, no move already running and
			// a different id; if any check fails, it returns without effect.
			if (_initialized == false) {
				return;
			}
			var param = FindMenuParameter(menuID);
			if (param == null) {
				Debug.LogWarning("MenuManager.MenuMove() MenuParameter NotFound.");
				return;
			}

			if (param.instance == null) {
				//シーン中起動しないが存在するメニューControl
				return;
			}

			//閉じたときは移動無効
			if (_activeMenu == null) {
				return;
			}

			if (_activeMenu != null && _activeMenu.GetMenuID() == menuID) {
				//同じ項目は二度開けないようにする項目
				return;
			}

			//オーバレイだけ機能取り上げ。オーバレイしながらタブを切り替えるのは戻りシーケンスに不具合が起こるため。
			if (_listOverayBackUpMenu.Count > 0) {
				return;
			}

			//更新中以外は移動しない
			if (_activeMenu.GetNowSequenceType() != MenuSequenceBase.SequenceType.UPDATE) {
				return;
			}

			//遷移中は移動しない
			if (_nowMoveSequance) {
				return;
			}

			// _nowMoveSequance goes up before the close starts and comes down only at the end of
			// MenuCloseSequence, blocking further MenuMove and MenuBack calls during the
			// hand-over.
			_nowMoveSequance = true;

			var listParam = GetAllMenuManegerParamList();
			foreach (var param2 in listParam) {
				if (param2.menuID == menuID) {
					//先に今のメニューを閉じる
					if (_activeMenu != null) {
						// ForceMenuClose starts the old menu's closing steps. MenuCloseSequence
						// then waits for it to reach START_WAIT before activating the new menu.
						_activeMenu.ForceMenuClose();
					}

					StartCoroutine(MenuCloseSequence(param2, backFlag));
				}
			}
		}

		/// <summary>
		/// メニュー終了時次のステートマシンを動かすまでの遅延シーケンス
		/// </summary>
		/// <returns></returns>
		public IEnumerator MenuCloseSequence(MenuManagerParameter param, bool backFlag = false) {
			// Polls once per frame until the outgoing menu rests in START_WAIT. It then opens the
			// target the way MenuOpen does, except that no overlay is pushed and, for a back move,
			// no history entry is added.
			if (_activeMenu != null) {
				while (_activeMenu.GetNowSequenceType() != MenuSequenceBase.SequenceType.START_WAIT) {
					yield return null;
				}
			}
			param.instance.SetActive(true);
			param.MsbComponent.VisibleEnable();

			_activeMenu = param.MsbComponent;
			MenuSequenceNext(_activeMenu);

			//Hierarchyの並び順を指定する
			SetMenuPriority(param.menuID, param.priority);

			//遷移履歴に追加(戻るで使いまっせ)
			if (backFlag == false) {
				_listMoveHistory.Add(param.menuID);
			}

			_nowMoveSequance = false;
		}

		/// <summary>
		/// 戻る専用メニュー(お試し)
		/// メニュー移動の遷移と同じように表示する(なので初期化はタブである必要がある)
		/// </summary>
		private void MenuBack() {
			//戻れない時は戻さない
			if (_listMoveHistory.Count == 0) {
				return;
			}

			//演出が終わってない時は戻らない
			if (_nowMoveSequance) {
				return;
			}

			//戻るメニューを一度削除
			if (_listMoveHistory.Count > 0) {
				// The last history entry is the menu on screen, so it is dropped first and the new
				// last entry becomes the destination. Example: [ITEM, WEAPON_EQUIP] becomes [ITEM]
				// and MenuMove(ITEM, true) runs without adding an entry. With a single entry, the
				// history empties and nothing moves.
				_listMoveHistory.RemoveAt(_listMoveHistory.Count - 1);
			}

			if (_listMoveHistory.Count > 0) {
				MenuID menuID = _listMoveHistory[_listMoveHistory.Count - 1];

				Debug.LogWarning("戻る:" + menuID);
				MenuMove(menuID, true);
				return;
			}
		}

		/// <summary>
		/// 全メニュリストを取得する
		/// </summary>
		/// <returns>全メニュリスト</returns>
		private List<MenuManagerParameter> GetAllMenuManegerParamList() {
			// Returns a new list on each call, in the same Main, HUD, System, HUD_TEXT order as
			// FindMenuParameter, so callers can iterate it while the underlying lists change.
			List<MenuManagerParameter> listParam = new List<MenuManagerParameter>();
			listParam.AddRange(_listParameterMain);
			listParam.AddRange(_listParameterHUD);
			listParam.AddRange(_listParameterSystem);
			listParam.AddRange(_listParameterHUDText);
			return listParam;
		}
		/// <summary>
		/// 指定したメニューを閉じる
		/// </summary>
		/// <param name="menuID">メニューID</param>
		private void MenuEnd(MenuID menuID) {
			MenuDelete(menuID);
		}

		/// <summary>
		/// Menuの下の汎用UIをコントロールする
		/// </summary>
		public void SetCommonBackGroundBlack(bool setFlag, bool alphaFlag = true, float alphaValue = 0.5f) {
			// With alphaFlag set, the black overlay uses alphaValue (0.5 by default, half
			// transparent). Without it the overlay is fully opaque and alphaValue is ignored. With
			// no background object assigned, nothing happens.
			if (_backGroundBlack != null) {
				_backGroundBlack.SetActive(setFlag);
				if (alphaFlag) {
					_backGroundBlack.GetComponent<Image>().color = new Color(0f, 0f, 0f, alphaValue);
				} else {
					_backGroundBlack.GetComponent<Image>().color = new Color(0f, 0f, 0f, 1f);
				}
			}
		}

		public bool IsActiveCommonBackGroundBlack() {
			if (_backGroundBlack == null) {
				return false;
			}
			return _backGroundBlack.activeSelf;
		}

		/// <summary>
		/// Menuの下の汎用UIエフェクト背景をコントロールする
		/// </summary>
		/// <param name="setFlag">アクティブにするフラグ</param>
		/// <param name="sprite">画像データ</param>
		/// <param name="scale">エフェクトのスケール</param>
		/// <param name="alpha">背景のアルファ</param>
		public void SetCommonEffectSprite(bool setFlag, Sprite sprite, float scale = 1f, float alpha = 1.0f) {
			// The sprite is drawn untinted with the given alpha and scaled uniformly in x and y,
			// with z fixed at 1. Example: scale 2 and alpha 0.5 give a double-size,
			// half-transparent image.
			if (_backGroundEffect != null) {
				_backGroundEffect.SetActive(setFlag);
				var image = _backGroundEffect.GetComponent<Image>();
				image.sprite = sprite;
				image.color = new Color(1f, 1f, 1f, alpha);
				var rtEffect = _backGroundEffect.GetComponent<RectTransform>();
				rtEffect.localScale = new Vector3(scale, scale, 1f);
			}
		}

		/// <summary>
		/// Hierachy上で指定したUIの優先順位を設定する
		/// </summary>
		public void SetMenuPriority(MenuID menuID, int prioirtyIndex) {
			// The priority is used as the sibling index under the canvas. Unity UI draws later
			// siblings on top, so a higher index sits above lower ones, and an index past the last
			// child places the object last.
			var param = FindMenuParameter(menuID);
			if (param != null) {
				if (param.instance != null) {
					param.instance.transform.SetSiblingIndex(prioirtyIndex);
				}
			}
		}

		/// <summary>
		/// Hierachy上で指定したUIの位置を設定
		/// </summary>
		public void SetMenuPosition(MenuID menuID, Vector3 pos) {
			// Sets the root RectTransform's localPosition, which is relative to its canvas.
			// Ignored when the menu has no record or no instance.
			var param = FindMenuParameter(menuID);
			if (param != null) {
				if (param.instance != null) {
					var rt = param.instance.GetComponent<RectTransform>();
					rt.localPosition = new Vector3(pos.x, pos.y, pos.z);
				}
			}
		}

		/// <summary>
		/// アクティブなメニューをオフにする
		/// </summary>
		private void DisableActiveMenu() {
			// Hides the record whose component is _activeMenu by deactivating its GameObject and
			// calling VisibleDisable. The record stays registered.
			var listParam = GetAllMenuManegerParamList();
			foreach (var param in listParam) {
				if (param.MsbComponent == _activeMenu) {
					param.instance.SetActive(false);
					param.MsbComponent.VisibleDisable();
				}
			}
		}

		/// <summary>
		/// A null list hides every HUD and HUD_TEXT menu; otherwise the listed ids are left as they
		/// are. Example: passing [HUD_PLAYER_STATUS] hides every other HUD.
		/// </summary>
		public void DisableAllHud(List<MenuID> listExceptionMenuID) {
			var listParam = GetAllMenuManegerParamList();
			foreach (var param in listParam) {
				if (param.canvasID == CanvasID.HUD || param.canvasID == CanvasID.HUD_TEXT) {
					if (listExceptionMenuID == null) {
						param.instance.SetActive(false);
						param.MsbComponent.VisibleDisable();
					} else if (!listExceptionMenuID.Contains(param.menuID)) {
						param.instance.SetActive(false);
						param.MsbComponent.VisibleDisable();
					}
				}
			}
		}

		/// <summary>
		/// Calls Refresh on every registered HUD and HUD_TEXT component, open or not.
		/// </summary>
		public void RefreshAllHud() {
			var listParam = GetAllMenuManegerParamList();
			foreach (var param in listParam) {
				if (param.canvasID == CanvasID.HUD || param.canvasID == CanvasID.HUD_TEXT) {
					param.MsbComponent.Refresh();
				}
			}
		}

		/// <summary>
		/// 指定したメニューを削除する
		/// </summary>
		/// <param name="menuID">メニューのID</param>
		public void MenuDelete(MenuID menuID) {
			// Destroys the instance, clears _activeMenu if it pointed at this menu, and removes
			// the record from every list, which also drops it from the HUD list and the overlay
			// stack. An unregistered id is ignored.
			var param = FindMenuParameter(menuID);

			if (param != null) {
				if (param.instance != null) {
					Destroy(param.instance);
				}

				//アクティブにしているのを消す処理
				if (_activeMenu == param.MsbComponent) {
					_activeMenu = null;
				}

				DeleteMenuParameter(param.menuID);
			}
		}

		/// <summary>
		/// 表示切り替えテスト
		/// </summary>
		private void SetVisible() {
		}

		//***************************************************
		// HUD系
		//***************************************************
		/// <summary>
		/// アイテム取得HUDを表示する。
		/// </summary>
		/// <param name="item">表示するアイテム</param>
		public void ItemGet(Dogs.Item.ItemEntity item) {
			if (_initialized == false) {
				return;
			}
			// Queues the item on the item-get HUD through Reserve. With no HUD_ITEM_GET record,
			// which exists only in the dungeon registrations, the item is simply not shown.
			var param = FindMenuParameter(MenuID.HUD_ITEM_GET);
			if (param != null) {
				ItemGetHudController handle = param.MsbComponent as ItemGetHudController;
				if (handle != null) {
					handle.Reserve(item);
				}
			}
		}

		public void GoldGet(int goldCount) {
			if (_initialized == false) {
				return;
			}
			var param = FindMenuParameter(MenuID.HUD_ITEM_GET);
			if (param != null) {
				ItemGetHudController handle = param.MsbComponent as ItemGetHudController;
				if (handle != null) {
					// Gold reuses the item-get HUD with a text label: 150 becomes "150G", typed as
					// MONEY with no weapon category.
					handle.Reserve(goldCount + "G", Dogs.Master.ItemType.MONEY, Dogs.Master.WeaponCategoly.NOT_WEAPON, 0, null);
				}
			}
		}
		//***************************************************
		// 共通メニュー系
		//***************************************************
		/// <summary>
		/// YESNO型のダイアログを開く
		/// </summary>
		/// <param name="messageText">メッセージ</param>
		///<param name="yesCallback">YESを選択したときのコールバック</param>
		///<param name="noCallback">NOを選択したときのコールバック</param>
		/// <param name="yesDecideSeId">YES選択時のOKサウンド。</param>
		/// <param name="noDecideSeId">NO選択時のOKサウンド。</param>
		public void DialogOpen(string messageText, MenuDialog.Callback yesCallback, MenuDialog.Callback noCallback, string yesDecideSeId = "CURSOR_DECIDE", string noDecideSeId = "CURSOR_CANCEL") {
			// Only one dialog can be open at a time. While _activeDialog is set, further requests
			// are dropped, not queued. The dialog is kept apart from _activeMenu, so it opens over
			// a menu without touching the overlay stack, and Update drives the dialog instead of
			// the menu while it is open.
			if (_initialized == false) {
				return;
			}
			//ダイアログ重複対策
			if (_activeDialog != null) {
				return;
			}

			var listParam = GetAllMenuManegerParamList();
			foreach (var param in listParam) {
				if (param.menuID == MenuID.DIALOG) {
					param.instance.SetActive(true);
					param.MsbComponent.VisibleEnable();
					_activeDialog = param.MsbComponent;

					var dialog = _activeDialog as MenuDialog;
					dialog.SetCallback(yesCallback, noCallback);
					dialog.SetTextMessage(messageText);
					// SetMenuPriority runs before MenuSequenceNext, so the dialog already has its
					// draw position when its start hook runs.
					dialog.SetDecideSonudId(yesDecideSeId, noDecideSeId);

					//Hierarchyの並び順を指定する
					SetMenuPriority(param.menuID, param.priority);
					MenuSequenceNext(_activeDialog);
				}
			}
		}

		/// <summary>
		/// Same flow as DialogOpen, with one callback and an empty cancel sound id. okCallback may
		/// be null.
		/// </summary>
		public void DialogOpenOK(string messageText, MenuDialog.Callback okCallback = null, string yesDecideSeId = "CURSOR_DECIDE") {
			if (_initialized == false) {
				return;
			}
			//ダイアログ重複対策
			if (_activeDialog != null) {
				return;
			}

			var listParam = GetAllMenuManegerParamList();
			foreach (var param in listParam) {
				if (param.menuID == MenuID.DIALOG_OK) {
					param.instance.SetActive(true);
					param.MsbComponent.VisibleEnable();
					_activeDialog = param.MsbComponent;

					var dialog = _activeDialog as MenuDialog;
					dialog.SetCallback(okCallback);
					dialog.SetTextMessage(messageText);
					dialog.SetDecideSonudId(yesDecideSeId, "");

					//Hierarchyの並び順を指定する
					SetMenuPriority(param.menuID, param.priority);
					MenuSequenceNext(_activeDialog);
				}
			}
		}

		/// <summary>
		/// ダイアログ出し入れ用
		/// </summary>
		/// <param name="messageText">メッセージ</param>
		/// <param name="okCallback">YESを選択したときのコールバック</param>
		/// <param name="min">数値の最低値</param>
		/// <param name="max">数値の最大値</param>
		/// <param name="price">最大数時の価格</param>
		public void DialogOpenValue(string messageText, MenuDialogValue.Callback okCallback, int min = 0, int max = 99, int price = 0, string yesDecideSeId = "CURSOR_DECIDE", string noDecideSeId = "CURSOR_CANCEL") {
			// Forwards with no cancel callback.
			DialogOpenValue(messageText, okCallback, null, min, max, price, yesDecideSeId, noDecideSeId);
		}

		/// <summary>
		/// ダイアログ出し入れ用
		/// </summary>
		/// <param name="messageText">メッセージ</param>
		/// <param name="okCallback">決定時処理コールバック</param>
		/// <param name="noCallback">キャンセル時処理コールバック</param>
		/// <param name="min">数値の最低値</param>
		/// <param name="max">数値の最大値</param>
		/// <param name="price">最大数時の価格</param>
		public void DialogOpenValue(string messageText,
									MenuDialogValue.Callback okCallback, MenuDialogValue.Callback noCallback,
									int min = 0, int max = 99, int price = 0,
									string yesDecideSeId = "CURSOR_DECIDE", string noDecideSeId = "CURSOR_CANCEL") {
			// Same single-dialog guard as DialogOpen. min and max go to SetlimitValue and price to
			// SetPriceValue before the dialog starts.
			if (_initialized == false) {
				return;
			}
			//ダイアログ重複対策
			if (_activeDialog != null) {
				return;
			}

			var listParam = GetAllMenuManegerParamList();
			foreach (var param in listParam) {
				if (param.menuID == MenuID.DIALOG_VALUE) {
					param.instance.SetActive(true);
					param.MsbComponent.VisibleEnable();
					_activeDialog = param.MsbComponent;

					var dialog = _activeDialog as MenuDialogValue;
					dialog.SetCallback(okCallback, noCallback);
					dialog.SetTextMessage(messageText);
					dialog.SetlimitValue(min, max);
					dialog.SetPriceValue(price);
					dialog.SetDecideSonudId(yesDecideSeId, noDecideSeId);

					//Hierarchyの並び順を指定する
					SetMenuPriority(param.menuID, param.priority);
					MenuSequenceNext(_activeDialog);
				}
			}
		}

		/// <summary>
		/// メッセージウィンドウを開く
		/// </summary>
		/// <param name="callback"></param>
		public void OpenMessageWindow(MessageWindowsBase.Callback callback, bool playMenuInOutSe = true, MessageWindow.WindowType windowType = MessageWindow.WindowType.NORMAL) {
			//拠点でのみ背景を消す
			if (_nowSceneID == SceneID.CAMP) {
				// In the camp, the CAMP_ROOT instance is deactivated while the message shows and
				// reactivated by CloseMessageWindow. This relies on CAMP_ROOT being registered and
				// instantiated for CAMP.
				var param2 = FindMenuParameter(MenuID.CAMP_ROOT);
				param2.instance.SetActive(false);
			}

			var param = FindMenuParameter(MenuID.MESSAGE_WINDOWS);
			if (param != null) {
				MessageWindow handle = param.MsbComponent as MessageWindow;
				if (handle != null) {
					handle.SetPlayMenuInOutSe(playMenuInOutSe);
					handle.SetWindowType(windowType);
					// With nothing open, the window opens as the active menu; otherwise it opens
					// as an overlay, so the current menu resumes when it closes. The callback goes
					// to the component through OpenMenu after MenuOpen.
					if (_activeMenu == null) {
						MenuOpen(MenuID.MESSAGE_WINDOWS, MenuOpenType.NORMAL);
					} else {
						MenuOpen(MenuID.MESSAGE_WINDOWS, MenuOpenType.OVERRAY);
					}
					handle.OpenMenu(callback);
				}
			}
		}

		/// <summary>
		/// メッセージウィンドウのテキストを更新する
		/// </summary>
		/// <param name="messageID">文言検索ID又はスクリプトエンジン実行中ならタグ</param>
		/// <param name="immediate">一文字ずつ</param>
		/// <param name="callback">コールバック</param>
		/// <param name="faceImageName">喋っているキャラの画像名</param>
		public void UpdateMessageWindow(string messageID, bool immediate, MessageWindowsBase.Callback callback, string faceImageName = null, bool portraitMove = true) {
			// The speaker face is set before the text update, so both change in the same call.
			// faceImageName defaults to null.
			var param = FindMenuParameter(MenuID.MESSAGE_WINDOWS);
			if (param != null) {
				MessageWindow handle = param.MsbComponent as MessageWindow;
				if (handle != null) {
					handle.SetImageFace(faceImageName);
					handle.UpdateText(messageID, immediate, callback, portraitMove);
				}
			}
		}

		/// <summary>
		/// メッセージウィンドウを閉じる
		/// </summary>
		/// <param name="callback"></param>
		public void CloseMessageWindow(MessageWindowsBase.Callback callback) {
			// HideMenu receives the callback first, and in the camp the background menu is
			// reactivated right after that call.
			var param = FindMenuParameter(MenuID.MESSAGE_WINDOWS);
			if (param != null) {
				MessageWindow handle = param.MsbComponent as MessageWindow;
				if (handle != null) {
					handle.HideMenu(callback);
				}
			}
			//拠点では背景を戻す
			if (_nowSceneID == SceneID.CAMP) {
				var param2 = FindMenuParameter(MenuID.CAMP_ROOT);
				param2.instance.SetActive(true);
			}
		}

		/// <summary>
		/// 指定した状態に背景を変更する
		/// </summary>
		/// <param name="color">色</param>
		public void SetMessageBackGround(Color color) {
			var param = FindMenuParameter(MenuID.MESSAGE_WINDOWS);
			if (param != null) {
				MessageWindow handle = param.MsbComponent as MessageWindow;
				if (handle != null) {
					// Clears, recolours and shows the message background, in that order.
					handle.ClearBackGround(null);
					handle.SetColorBackGround(color, null);
					handle.SetVisibleBackGround(true, null);
				}
			}
		}

		/// <summary>
		/// Half-transparent black, alpha 0.5.
		/// </summary>
		public void SetMessageBackGroundBlack() {
			SetMessageBackGround(new Color(0f, 0f, 0f, 0.5f));
		}

		/// <summary>
		/// Hides the background without clearing its colour.
		/// </summary>
		public void ClearMessageBackGroundBlack() {
			var param = FindMenuParameter(MenuID.MESSAGE_WINDOWS);
			if (param != null) {
				MessageWindow handle = param.MsbComponent as MessageWindow;
				if (handle != null) {
					handle.SetVisibleBackGround(false, null);
				}
			}
		}

		/// <summary>
		/// チュートリアルウィンドウを開く
		/// </summary>
		/// <param name="id">ID</param>
		/// <param name="callback">終了時のコールバック</param>
		public void OpenTutorialWindow(string id, MessageWindowsBase.Callback callback = null) {
			// Chooses NORMAL or OVERRAY the same way OpenMessageWindow does, then hands the
			// tutorial id to the component.
			if (_activeMenu == null) {
				MenuOpen(MenuID.TUTORIAL, MenuOpenType.NORMAL);
			} else {
				MenuOpen(MenuID.TUTORIAL, MenuOpenType.OVERRAY);
			}

			var param = FindMenuParameter(MenuID.TUTORIAL);
			if (param != null) {
				DogsTutorial handle = param.MsbComponent as DogsTutorial;
				if (handle != null) {
					handle.OpenMenu(id, callback);
				}
			}
		}
		/// <summary>
		/// チュートリアルウィンドウがアクティブか
		/// </summary>
		/// <returns>アクティブフラグ</returns>
		public bool IsActiveTutorialWindow() {
			// True only while TUTORIAL is the active menu. A tutorial sitting under an overlay
			// counts as not active.
			var param = FindMenuParameter(MenuID.TUTORIAL);
			if (param == null) {
				return false;
			}
			if (_activeMenu == param.MsbComponent) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// ボタンガイドを再度開く
		/// </summary>
		public void OpenButtonGuide() {
			// The guide is a HUD, so it goes through HudOpen and is skipped if it is already open.
			HudOpen(MenuID.BUTTON_GUIDE);

		}

		/// <summary>
		/// ボタンガイドを閉じる
		/// </summary>
		public void CloseButtonGuide() {
			// This and the button-guide methods below act on the BUTTON_GUIDE record when present,
			// and do nothing when it is absent or its component is another type.
			var param = FindMenuParameter(MenuID.BUTTON_GUIDE);
			if (param != null) {
				ButtonGuideMenu handle = param.MsbComponent as ButtonGuideMenu;
				if (handle != null) {
					handle.CloseBottonGuide();
				}
			}
		}

		/// <summary>
		/// ボタンガイドを指定した状態に変更する
		/// </summary>
		/// <param name="type">ボタンの種類</param>
		/// <param name="text">説明テキスト</param>
		public void SetButtonGuide(ButtonGuideMenu.ButtonIconType type, string text) {
			var param = FindMenuParameter(MenuID.BUTTON_GUIDE);
			if (param != null) {
				ButtonGuideMenu handle = param.MsbComponent as ButtonGuideMenu;
				if (handle != null) {
					handle.SetButtonGuide(type, text);
				}
			}
		}

		/// <summary>
		/// ボタンガイドを更新する
		/// </summary>
		public void UpdateButtonGuide() {
			var param = FindMenuParameter(MenuID.BUTTON_GUIDE);
			if (param != null) {
				ButtonGuideMenu handle = param.MsbComponent as ButtonGuideMenu;
				if (handle != null) {
					handle.UpdateButtonGuide();
				}
			}
		}

		/// <summary>
		/// ボタンガイドを指定した状態を非表示にする
		/// </summary>
		public void ClearButtonGuide() {
			var param = FindMenuParameter(MenuID.BUTTON_GUIDE);
			if (param != null) {
				ButtonGuideMenu handle = param.MsbComponent as ButtonGuideMenu;
				if (handle != null) {
					handle.ClearAllButtonGuide();
				}
			}
		}

		/// <summary>
		/// セレクトウィンドウを開く
		/// </summary>
		/// <param name="messageText">メッセージ</param>
		/// <param name="callback">クリックしたとき呼ばれるコールバック(検索用のキー文字列を返す)</param>
		public void OpenSelectionWindow(List<string> messageText, SelectionMenu.Callback callback) {
		}

		/// <summary>
		/// Refreshes all four disposable-item slots (up, down, left, right) in one call.
		/// </summary>
		public void UpdateDisposbaleItemuHud() {
			MenuManagerParameter param = FindMenuParameter(MenuID.HUD_DISPOSABLE_ITEM);
			if (param != null) {
				DisposableItemHud handle = param.MsbComponent as DisposableItemHud;
				if (handle != null) {
					handle.UpdateSlot(Dogs.Character.CharacterEntity.DisposableItemSlot.UP);
					handle.UpdateSlot(Dogs.Character.CharacterEntity.DisposableItemSlot.DOWN);
					handle.UpdateSlot(Dogs.Character.CharacterEntity.DisposableItemSlot.LEFT);
					handle.UpdateSlot(Dogs.Character.CharacterEntity.DisposableItemSlot.RIGHT);
				}
			}
		}

		/// <summary>
		/// マップ名のHUDを表示する
		/// </summary>
		/// <param name="questID">クエストID</param>
		/// <param name="floorCount">階層</param>
		public void OpenFloorCountHud(string questID, int floorCount) {
			// Both HUDs show floorCount plus one: a floorCount of 0 displays as 1.
			MenuManagerParameter paramMap = FindMenuParameter(MenuID.HUD_MAP_TITLE);
			if (paramMap != null) {
				(paramMap.MsbComponent as MapTitle).Show(questID, floorCount+1);
			}

			MenuManagerParameter param = FindMenuParameter(MenuID.HUD_PLAYER_STATUS);
			if (param != null) {
				(param.MsbComponent as PlayerStatusHudController).SetFloorCount(floorCount+1);
			}
		}

		/// <summary>
		/// クエストクリア演出を開始する
		/// </summary>
		public void OpenQuestClearHud(UnityEngine.Events.UnityAction completed) {
			MenuManagerParameter param = FindMenuParameter(MenuID.HUD_QUEST_CLEAR);
			if (param != null) {
				(param.MsbComponent as QuestClear).Show(completed);
			}
		}

		/// <summary>
		/// 開幕演出を開始する。
		/// 表示開始時呼び出し
		/// </summary>
		public void OpenOpeningHud() {
			// HUD_OPENING is registered without autoOpen, so it stays hidden until this call opens
			// it.
			HudOpen(MenuID.HUD_OPENING);
		}

		/// <summary>
		/// 現在のシーンのシーンIDを返す
		/// </summary>
		/// <returns>SceneID</returns>
		public SceneID GetSceneID() {
			return _nowSceneID;
		}


		/// <summary>
		/// エンディングでテキストを開く
		/// </summary>
		public void OpenEndingText(EndingMenu.Callback callback, float fadeTime) {
			// Works only in the ENDING scene. The callback and fade time are set before MenuOpen,
			// so they are in place when the start step runs. MenuOpen uses NORMAL, so nothing
			// opens while another menu is active.
			if(_nowSceneID != SceneID.ENDING) {
				return;
			}
			MenuManagerParameter param = FindMenuParameter(MenuID.ENDING_TEXT);
			if (param != null) {
				EndingMenu handle = param.MsbComponent as EndingMenu;
				if (handle != null) {
					handle.SetCallback(callback);
					handle.SetFadeTime(fadeTime);
					MenuOpen(MenuID.ENDING_TEXT);
				}
			}
		}

		public void SetNextSceneCallBack(NextSceneCallback callBack) {
			_nextSceneCallBack = callBack;
		}

		/// <summary>
		/// One-shot: the stored callback is cleared after it runs, and a call with nothing stored
		/// is ignored.
		/// </summary>
		public void NextSceneCallBack() {
			if(_nextSceneCallBack == null) {
				return;
			}
			_nextSceneCallBack();
			_nextSceneCallBack = null;
		}

		/// <summary>
		/// ※ここから下は常にHUD表示のための処理
		/// </summary>
		/// <summary>
		/// HUDのUpdate処理
		/// </summary>
		private void UpdateHUD() {
			// Every open HUD is updated each frame whatever its sequence state. The active menu,
			// by contrast, gets MSB_Update only in UPDATE.
			foreach (MenuSequenceBase obj in _listHudMenu) {
				if (obj != null) {
					obj.MSB_Update();
				}
			}
		}

		/// <summary>
		/// HUDのFixedUpdate処理
		/// </summary>
		private void FiexedUpdateHUD() {
			foreach (MenuSequenceBase obj in _listHudMenu) {
				if (obj != null) {
					obj.MSB_FixedUpdate();
				}
			}
		}

		/// <summary>
		/// Per-frame order: skip while fading or blacked out, release _menuCloseLock, show the
		/// mouse-click effect, then update the dialog if one is open, otherwise the active menu,
		/// otherwise watch the menu-opening buttons. Pause handling and HUD updates come last.
		/// </summary>
		private void Update() {
			if (_initialized == false) {
				return;
			}

			//画面遷移演出中は毎フレーム次のステート調べる処理は無視
			if (Core.SceneFadeManager.IsFading()) {
				return;
			}

			//シーン変更時は無視
			if (Core.SceneFadeManager.IsBlackOut()) {
				return;
			}

			// IsMenuCloseLock therefore stays true from a menu closing until the cancel button is
			// next released with no menu active.
			if (_activeMenu == null && Input.GetButtonUp(Dogs.Core.GameManager.GetControllerButtonCancel())) {
				_menuCloseLock = false;
			}

			//マウス操作時はクリック位置にエフェクトを出す
			if (Dogs.Core.GameManager.IsGamePadMode() == false) {
				// With mouse or keyboard input, every left-button release spawns a click effect,
				// including clicks over menus.
				if (Input.GetMouseButtonUp(0)) {
					StartCoroutine(MouseClickIconPrint());
				}
			}

			DetectKeyBoardInput();

			// A dialog takes precedence: while one is open, the menu under it gets no MSB_Update.
			if (_activeDialog != null) {
				if (_activeDialog.GetNowSequenceType() == MenuSequenceBase.SequenceType.UPDATE) {
					_activeDialog.MSB_Update();
				}
			} else if (_activeMenu != null) {
				if (_activeMenu.GetNowSequenceType() == MenuSequenceBase.SequenceType.UPDATE) {
					_activeMenu.MSB_Update();
				}
			} else {
				//メニューが開いていない時はボタン入力でメニューを開く
				if (Input.GetButtonDown("OpenMainMenu")) {
					// The main menu opens only in the dungeon, and not during the goal animation,
					// the first quest, a map event or while the player is dead. The system menu
					// drops the first-quest condition. The debug menu opens on button release in
					// any scene.
					if (_nowSceneID == SceneID.DUNGEON && Dogs.Map.DungeonManager.IsGoalDungeon()) {
						Debug.LogWarning("クリアアニメーション中");
					} else if (_nowSceneID == SceneID.DUNGEON && Dogs.Map.DungeonManager.IsFirstQuest() == false &&
						   Dogs.Core.GameManager.GetActivePc().IsDead() == false && Dogs.Map.DungeonManager.IsMapInEventPlay() == false && _activeMenu == null) {
						MenuOpen(MenuID.ROOT);
						//HUDにメインメニューを開いたことを通知
						foreach (var param in _listHudMenu) {
							param.MainMenuOpen();
						}
					}
				} else if (Input.GetButtonDown("OpenSystemMenu")) {
					if (_nowSceneID == SceneID.DUNGEON) {
						if (Dogs.Map.DungeonManager.IsGoalDungeon()) {
							Debug.LogWarning("クリアアニメーション中");
						} else if (Dogs.Core.GameManager.GetActivePc().IsDead() == false && Dogs.Map.DungeonManager.IsMapInEventPlay() == false && _activeMenu == null) {
							MenuOpen(MenuID.OPTION);
						}
					}
				} else if (Input.GetButtonUp("DebugMenu")) {
					MenuOpen(MenuID.DEBUG_ROOT);
				}
			}

			//ポーズ処理と戻り処理
			InputLockInGame();

			//HUDの更新
			UpdateHUD();
		}

		/// <summary>
		/// デバッグメニューが開いていたら強制的に閉じる処理
		/// メニューのコマンド呼び出し専用
		/// </summary>
		public void CloseDebugMenu() {
			// Acts only when the active menu is a DebugMenuRoot.
			var debug = _activeMenu as DebugMenuRoot;
			if (debug != null) {
				debug.DebugMenuForceClose();
			}
		}

		/// <summary>
		/// デバッグメニューが開いているか
		/// </summary>
		/// <returns></returns>
		public bool IsDebugMenuOpen() {
			if (_activeMenu == null) {
				return false;
			}
			var insAD = _activeMenu as DebugMenuRoot;
			if (insAD != null) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// FixedUpdate処理
		/// </summary>
		private void FixedUpdate() {
			// Unlike Update, this checks only for an active fade, not for blackout.
			if (_initialized == false) {
				return;
			}
			//画面遷移演出中は毎フレーム次のステート調べる処理は無視
			if (Core.SceneFadeManager.IsFading()) {
				return;
			}

			FiexedUpdateHUD();
		}

		/// <summary>
		/// メニューを開けた際ゲーム内を静止させる処理
		/// </summary>
		/// <returns></returns>
		private void InputLockInGame(bool force_unlock = false) {
			//ダンジョン内で呼び出されていたら。
			if (_nowSceneID == SceneID.DUNGEON) {
				//強制アンロック
				if (force_unlock) {
					// Dungeon only. force_unlock releases the pause unconditionally. Otherwise the
					// pause follows whether a menu or dialog is open, but it is neither taken nor
					// released while _sceneChange is set. The pause uses SystemTime, separate from
					// the InGameTime that the transition coroutines pause.
					if (_pauseInGame) {
						_pauseInGame = false;
						Dogs.Core.GameManager.UnlockPlayerControl();
						Core.TimeManager.SystemTime.Resume();
					}
				} else if (_activeMenu != null || _activeDialog != null) {
					//シーケンスは止めず行動をロックする
					if (_pauseInGame == false && _sceneChange == false) {
						_pauseInGame = true;
						Dogs.Core.GameManager.LockPlayerControl();
						Core.TimeManager.SystemTime.Pause();
					}
				} else if (_pauseInGame && _sceneChange == false) {
					_pauseInGame = false;
					Dogs.Core.GameManager.UnlockPlayerControl();
					Core.TimeManager.SystemTime.Resume();
				}
			}
		}

		/// <summary>
		/// 復活処理用
		/// </summary>
		public void ResumeLockInGame() {
			// Called before scene changes (GotoTitle, GotoTown, GotoResult) to drop a menu pause.
			// Once _sceneChange is set, the normal path in InputLockInGame no longer releases it.
			if (IsLockInGame()) {
				InputLockInGame(true);
			}
		}

		/// <summary>
		/// ロック中かを返すよ
		/// </summary>
		/// <returns></returns>
		public bool IsLockInGame() {
			return _pauseInGame;
		}

		/// <summary>
		/// HUDを隠す
		/// </summary>
		public void ChangeHUDVisible() {
			// Flips the flag and applies it; the bool overload sets the flag directly.
			if (_debugHudVisible == false) {
				_debugHudVisible = true;
			} else {
				_debugHudVisible = false;
			}

			HUDVisibleNotice();
		}

		/// <summary>
		/// HUDを隠す
		/// </summary>
		public void ChangeHUDVisible(bool visible) {

			_debugHudVisible = visible;

			HUDVisibleNotice();
		}

		public void ChangeLanguage(Master.Language lang) {
			// Forwards to every registered menu, open or closed, so hidden instances already show
			// the new language when opened.
			var processMenuList = GetAllMenuManegerParamList();
			foreach (MenuManagerParameter param in processMenuList) {
				param.MsbComponent.MenuChangeLanguage(lang);
			}
		}

		/// <summary>
		/// HUDの非表示処理を通知する
		/// </summary>
		private void HUDVisibleNotice() {
			// Only VisibleEnable and VisibleDisable are used. GameObject active states and
			// _listHudMenu are left alone, so hidden HUDs keep receiving updates.
			foreach (MenuManagerParameter param in _listParameterHUD) {
				if (_debugHudVisible == true) {
					param.MsbComponent.VisibleEnable();
				} else {
					param.MsbComponent.VisibleDisable();
				}
			}
			foreach (MenuManagerParameter param in _listParameterHUDText) {
				if (_debugHudVisible == true) {
					param.MsbComponent.VisibleEnable();
				} else {
					param.MsbComponent.VisibleDisable();
				}
			}
		}
		public void ShowSavingIcon(MenuManager.MenuSequenceCallback callback= null) {
		}

		public void HideSavingIcon() {
		}

		/// <summary>
		/// デバッグ用ログ窓の表示を切り替える
		/// </summary>
		public void ChangeLoggerVisible() {
			// The objects are looked up by name only while the cached reference is null. Both
			// follow one visibility flag, which starts true, so the first call hides them.
			if (_debugLoggerVisible == false) {
				_debugLoggerVisible = true;
			} else {
				_debugLoggerVisible = false;
			}

			if (_debugLoggerObject == null) {
				_debugLoggerObject = GameObject.Find("[Logger]");
			}

			if (_debugLoggerObject != null) {
				_debugLoggerObject.SetActive(_debugLoggerVisible);
			}

			if (_debugGraphyObject == null) {
				_debugGraphyObject = GameObject.Find("[Graphy]");
			}

			if (_debugGraphyObject != null) {
				_debugGraphyObject.SetActive(_debugLoggerVisible);
			}
		}

		/// <summary>
		/// Showing sets a display time of 0.5 and hiding sets 0; the over-inventory and
		/// over-item-count variants below use 0.8. The direct cast throws InvalidCastException if
		/// the HUD_WEAPON_WARNING component is another type.
		/// </summary>
		public void WeaponReloadWarning(bool dispFlag) {
			MenuManagerParameter param = FindMenuParameter(MenuID.HUD_WEAPON_WARNING);
			if (param != null) {
				WeaponReloadIconHud rwh = (WeaponReloadIconHud)param.MsbComponent;
				if (dispFlag) {
					rwh.SetDispTime(0.5f);
				} else {
					rwh.SetDispTime(0f);
				}
			}
		}

		public void OverInventoryWarning(bool dispFlag) {
			MenuManagerParameter param = FindMenuParameter(MenuID.HUD_WEAPON_WARNING);
			if (param != null) {
				WeaponReloadIconHud rwh = (WeaponReloadIconHud)param.MsbComponent;
				if (dispFlag) {
					rwh.SetDispTimeOverInventory(0.8f);
				} else {
					rwh.SetDispTimeOverInventory(0f);
				}
			}
		}

		public void OverItemCountWarning(bool dispFlag) {
			MenuManagerParameter param = FindMenuParameter(MenuID.HUD_WEAPON_WARNING);
			if (param != null) {
				WeaponReloadIconHud rwh = (WeaponReloadIconHud)param.MsbComponent;
				if (dispFlag) {
					rwh.SetDispTimeOverItemCount(0.8f);
				} else {
					rwh.SetDispTimeOverItemCount(0f);
				}
			}
		}

		/// <summary>
		/// ドロップアイテムのネームタグを生成する
		/// </summary>
		public void CreateDropItemNameTag(GameObject targetObj, Dogs.Item.ItemEntity itemEntity) {
			// Delegates to the drop-item HUD, which is registered only for the dungeon.
			var param = FindMenuParameter(MenuID.HUD_DROP_ITEM);
			if (param != null) {
				(param.MsbComponent as DropItemMenu).CreateDropItemNameTag(targetObj, itemEntity);
			}
		}
		/// <summary>
		/// ダメージポップアップを生成する
		/// </summary>
		/// <param name="targetObj"></param>
		public void CreateDamagePopup(GameObject targetObj, int damage, UiUtils.ColorType color, bool isDamageReduction = false) {
			// Both overloads fill the extra arguments with an empty label, NORMAL colour and no
			// buff process type. One anchors the popup to a GameObject, the other to a position.
			var param = FindMenuParameter(MenuID.HUD_DAMAGE_POPUP);
			if (param != null) {
				(param.MsbComponent as DamagePopupMenu).CreateDamagePopup(targetObj, damage, color, isDamageReduction, "", UiUtils.ColorType.NORMAL, Dogs.Master.MmBuff.ProcessType.NONE);
			}
		}

		public void CreateDamagePopup(Vector3 targetPos, int damage, UiUtils.ColorType color, bool isDamageReduction = false) {
			var param = FindMenuParameter(MenuID.HUD_DAMAGE_POPUP);
			if (param != null) {
				(param.MsbComponent as DamagePopupMenu).CreateDamagePopup(targetPos, damage, color, isDamageReduction, "", UiUtils.ColorType.NORMAL, Dogs.Master.MmBuff.ProcessType.NONE);
			}
		}
		/// <summary>
		/// 文字列のポップアップを生成する
		/// </summary>
		/// <param name="textMessage"></param>
		public void CreateStringPopup(GameObject targetObj, string textMessage, UiUtils.ColorType color) {
			// Same defaults as CreateDamagePopup. The position overload also passes false for the
			// flag before the buff type.
			var param = FindMenuParameter(MenuID.HUD_DAMAGE_POPUP);
			if (param != null) {
				(param.MsbComponent as DamagePopupMenu).CreateStringPopup(targetObj, textMessage, color, Dogs.Master.MmBuff.ProcessType.NONE);
			}
		}

		public void CreateStringPopup(Vector3 targetPos, string textMessage, UiUtils.ColorType color) {
			var param = FindMenuParameter(MenuID.HUD_DAMAGE_POPUP);
			if (param != null) {
				(param.MsbComponent as DamagePopupMenu).CreateStringPopup(targetPos, textMessage, color, false, Dogs.Master.MmBuff.ProcessType.NONE);
			}
		}

		/// <summary>
		/// 敵のHUDを生成する。
		/// </summary>
		/// <param name="target"></param>
		public void CreateEnemyHud(Dogs.Character.CharacterEntity entity, GameObject target, bool isBossEnemy) {
			// Delegates to the enemy HP HUD; isBossEnemy is passed through unchanged.
			var param = FindMenuParameter(MenuID.HUD_ENEMY_HP);
			if (param != null) {
				(param.MsbComponent as EnemyHpDisplayMenu).CreateHpHud(entity, target, isBossEnemy);
			}
		}

		/// <summary>
		/// 敵に接近したときに座標を合わせてターゲットUIを表示する
		/// </summary>
		/// <param name="targetObj">ロックオン対象</param>
		/// <param name="manualLock">手動ロックフラグ</param>
		public void SetLockOnTarget(GameObject targetObj, bool manualLock = true) {
			// The target is locked first; manualLock then picks the MANUAL marker style, otherwise
			// AUTO.
			var param = FindMenuParameter(MenuID.HUD_TARGET_MARKER);
			if (param != null) {
				var temp = (TargetMarkerMenu)param.MsbComponent;
				temp.LockonTarget(targetObj);
				if (manualLock) {
					temp.ChangeType(TargetMarkerMenu.MarkerType.MANUAL);
				} else {
					temp.ChangeType(TargetMarkerMenu.MarkerType.AUTO);
				}
			}
		}
		/// <summary>
		///　ターゲットUIを非表示にする
		/// </summary>
		public void UnLockOnTarget() {
			var param = FindMenuParameter(MenuID.HUD_TARGET_MARKER);
			if (param != null) {
				var temp = (TargetMarkerMenu)param.MsbComponent;
				temp.UnlockTarget();
			}
		}

		/// <summary>
		/// RenderTextureをメニュー表示する
		/// </summary>
		/// <returns></returns>
		///
		public RenderTextureController CreateRenderTexture(Transform parent, int sizeX, int sizeY) {
			// The controller is instantiated under the SYSTEM canvas from the
			// RenderTextureController resource and given a texture of sizeX by sizeY.
			RenderTextureController cameraController = Instantiate(Resources.Load<GameObject>("RenderTextureController"), _systemCanvas.transform).GetComponent<RenderTextureController>();
			Vector2 size = new Vector2(sizeX, sizeY);
			cameraController.CreateRenderTexuture(size);
			return cameraController;
		}

		/// <summary>
		/// タイトルに戻る
		/// </summary>
		public void GotoTitle() {
			// Order matters: the menu pause is released before _sceneChange is set, because
			// InputLockInGame stops changing the pause once the flag is up.
			// InitializeSceneMenuCallBack clears the flag in the new scene.
			Core.Singleton<MenuManager>.Instance.ResumeLockInGame();
			_sceneChange = true;
			StartCoroutine(GotoTitleCoroutine());
		}

		/// <summary>
		/// 拠点に戻る
		/// </summary>
		public void GotoTown() {
			// Same order as GotoTitle: release the menu pause, raise _sceneChange, then start the
			// transition coroutine.
			Core.Singleton<MenuManager>.Instance.ResumeLockInGame();
			_sceneChange = true;
			StartCoroutine(GotoTownCoroutine());
		}

		/// <summary>
		/// 拠点に戻るタイミングで再生する
		/// チュートリアルを設定する
		/// </summary>
		/// <param name="tutorialID"></param>
		public void SetReturnTownTutorialID(string tutorialID) {
			_tutorialId = tutorialID;
		}

		/// <summary>
		/// チュートリアルを表示する予約がされているか
		/// </summary>
		/// <returns></returns>
		public bool IsReturnTownTutorial() {
			// Any non-empty id counts as a pending tutorial; OpenReturnTownTutorial clears it.
			if (_tutorialId != "") {
				return true;
			}
			return false;
		}

		/// <summary>
		/// ダンジョンから再生するスクリプトか
		/// </summary>
		public void SetReturnScriptID(string scriptName) {
			_returnScript = scriptName;
		}

		/// <summary>
		/// セットされたスクリプトがあるかどうか
		/// </summary>
		/// <returns></returns>
		public bool IsReturnScriptRequired() {
			if(_returnScript != "") {
				return true;
			}
			return false;
		}

		/// <summary>
		/// セットされたチュートリアルを表示する
		/// </summary>
		public void OpenReturnTownTutorial() {
			// Opens as an overlay with the id as start-up data, so it needs an active menu.
			// Without one, MenuOpen returns, and the id is still cleared on the next line.
			Core.Singleton<MenuManager>.Instance.MenuOpen(MenuID.TUTORIAL, MenuOpenType.OVERRAY, _tutorialId, null);
			_tutorialId = "";
		}

		/// <summary>
		/// セットされたスクリプトを再生する
		/// </summary>
		public void OpenReturnScript() {
			// _playingReturnScript stops a second call from starting the script again while it
			// runs. The completion callback clears both the script id and the flag, then starts an
			// autosave.
			if (!_playingReturnScript && !string.IsNullOrEmpty(_returnScript)) {
				_playingReturnScript = true;
				ScriptEngine.Call(_returnScript, (returnCode) => {
					_returnScript = "";
					_playingReturnScript = false;

					//拠点に帰還した後でのオートセーブ
					CampAutoSave();
				});
			}
		}

		/// <summary>
		/// 戻りスクリプト再生中か
		/// </summary>
		/// <returns></returns>
		public bool IsPlayingReturnScript() {
			return _playingReturnScript;
		}

		private void CampAutoSave() {
			StartCoroutine(Dogs.Core.GameManager.AutoSave(false));
		}

		/// <summary>
		/// リザルト画面に移行する
		/// </summary>
		public void GotoResult() {
			//ダブルコールさせない
			if (_gotoResult == true) {
				// _gotoResult blocks repeat calls until GotoResultCoroutine finishes. GoalDungeon
				// is called before the transition starts.
				return;
			}
			Dogs.Map.DungeonManager.GoalDungeon();
			Core.Singleton<MenuManager>.Instance.ResumeLockInGame();
			_sceneChange = true;
			_gotoResult = true;
			StartCoroutine(GotoResultCoroutine());
		}

		/// <summary>
		/// メインHUDをレベルアップ時レベルアップHUDに変更
		/// </summary>
		public void SetLevelUpHud() {
			MenuManagerParameter param = FindMenuParameter(MenuID.HUD_LEVEL_UP);
			if (param != null) {
				(param.MsbComponent as LevelUpHudController).SetLevelUpHud(true);
			}
		}

		/// <summary>
		/// ダンジョン内で次の階層に進む処理
		/// </summary>
		public void GotoDownFloor() {
			StartCoroutine(GotoDownFloorCoroutine());
		}

		/// <summary>
		/// 一つ前の階層に戻る
		/// マップが一番上の場合は拠点に戻るか、どうか確認するダイアログがでる
		/// </summary>
		public void GotoUpFloor() {
			// On the first floor, going up leaves the dungeon, so a confirm dialog is shown. YES
			// runs BackToCampYes and NO does nothing. DialogOpen drops the request if another
			// dialog is already open.
			if (Dogs.Map.DungeonManager.IsFirstFloor() == true) {
				Core.Singleton<MenuManager>.Instance.DialogOpen("拠点に戻りますか？",
					BackToCampYes, BackToCampNo);
			} else {
				StartCoroutine(GotoUpFloorCoroutine());
			}
		}

		/// <summary>
		/// 探索中再開
		/// </summary>
		public void RedumeDungeon() {
			// Raises _sceneChange so the menu pause logic stays still during the reload. The
			// coroutine re-runs InitializeSceneMenu for DUNGEON, and its callback clears the flag.
			_sceneChange = true;
			StartCoroutine(RedumeDungeonCoroutine());
		}

		/// <summary>
		/// 「拠点に戻りますか？」ダイアログでYESを選択した時の処理
		/// </summary>
		private void BackToCampYes() {
			// Unity's implicit bool on the component is false when no DogBrain is attached. The
			// dog is made invincible before GotoTown starts.
			var dogBrain = Dogs.Core.GameManager.GetPlayerGameObject(0).GetComponent<Dogs.Character.DogBrain>();
			if (dogBrain) {
				//リザルト中犬の死ぬアニメーションをまたないために無敵にする
				dogBrain.SetInvincible(true);
			}
			Core.Singleton<MenuManager>.Instance.GotoTown();
		}

		/// <summary>
		/// 「拠点に戻りますか？」ダイアログでNOを選択した時の処理
		/// </summary>
		private void BackToCampNo() {
		}

		/// <summary>
		/// ダンジョン再突入
		/// </summary>
		public void GotoDungeon() {
			StartCoroutine(GotoDungeonCoroutine());
		}
		/// <summary>
		/// Fades out, resets the active character, mutes BGM on the two platforms checked,
		/// initializes the floor, loads the dungeon scene and builds its menus. Unlike the other
		/// transitions, it neither locks control nor pauses in-game time.
		/// </summary>
		private IEnumerator GotoDungeonCoroutine() {
			//フェードアウトを開始する
			Core.SceneFadeManager.FadeOut(1.0f);

			//フェードを待つ
			yield return new WaitWhile(
				() => Core.SceneFadeManager.IsFading()
				);

			ReadyToDungeon();

			//STEAM以外はBGMがないほうがいい
			//STEAM以外の場合フェード後にいったん消す
			if (Dogs.Core.GameManager.IsNintendoSwitchPlatform() == true ||
				Dogs.Core.GameManager.IsPlayStation4Platform() == true) {
				// On the two platforms checked, BGM is cross-faded to mute. The coroutine waits
				// one frame for the cross-fade to begin and then until it ends, so the next scene
				// loads in silence. The other transitions repeat this block.
				Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE, false);
				yield return null;
				//消した音楽再生始まるまで待機
				while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
					yield return null;
				}
			}

			//次の階層を初期化
			yield return Dogs.Map.DungeonManager.InitializeFloor();
			
			//ダンジョンに移動
			AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("dungeon", LoadSceneMode.Single);

			while (!asyncLoad.isDone) {
				yield return null;
			}
			//メニューを初期化する
			Core.Singleton<MenuManager>.Instance.InitializeSceneMenu(SceneID.DUNGEON);
		}

		/// <summary>
		/// ダンジョン探索前に各種パラメータを初期化する
		/// </summary>
		private void ReadyToDungeon() {
			Dogs.Core.GameManager.GetActivePc().Reset();
		}

		/// <summary>
		/// 拠点に戻るコルーチン
		/// </summary>
		private IEnumerator GotoTownCoroutine() {
			//シーン移動中はゲーム内時間を止める
			Core.TimeManager.InGameTime.Pause();
			//シーン切り替え中は操作をロックする
			Dogs.Core.GameManager.LockPlayerControl();

			// Control stays locked and in-game time paused for the whole transition. Any jingle,
			// wanted-kill sound or cross-fade in progress must finish before the fade starts.
			while (Core.Singleton<SoundManager>.Instance.IsJinglePlaying()) {
				yield return null;
			}

			while (Core.Singleton<SoundManager>.Instance.IsPlayWantedKill()) {
				yield return null;
			}

			while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
				yield return null;
			}

			//フェードアウトを開始する
			Core.SceneFadeManager.FadeOut(1.0f);

			//フェードを待つ
			yield return new WaitWhile(
				() => Core.SceneFadeManager.IsFading()
				);

			// Holds one more second on the black screen after the fade completes.
			yield return new WaitForSeconds(1.0f);

			//STEAM以外はBGMがないほうがいい
			//STEAM以外の場合フェード後にいったん消す
			if (Dogs.Core.GameManager.IsNintendoSwitchPlatform() == true ||
				Dogs.Core.GameManager.IsPlayStation4Platform() == true) {
				Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE, false);
				yield return null;
				//消した音楽再生始まるまで待機
				Debug.LogWarning("STEAM以外の場合まず無音にする");
				while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
					yield return null;
				}
			}

			//拠点に移動
			AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Camp", LoadSceneMode.Single);
			while (!asyncLoad.isDone) {
				yield return null;
			}

			// One frame passes after the asynchronous load before control is unlocked and in-game
			// time resumes.
			yield return null;
			Dogs.Core.GameManager.UnlockPlayerControl();
			Core.TimeManager.InGameTime.Resume();
		}

		/// <summary>
		/// クエスト終了時の処理
		/// </summary>
		/// <returns></returns>
		private IEnumerator GotoResultCoroutine() {
			//シーン移動中はゲーム内時間を止める
			Core.TimeManager.InGameTime.Pause();
			//シーン切り替え中は操作をロックする
			Dogs.Core.GameManager.LockPlayerControl();

			while (Core.Singleton<SoundManager>.Instance.IsJinglePlaying()) {
				//終了ジングルが再生中は待つ
				yield return null;
			}
			while (Core.Singleton<SoundManager>.Instance.IsPlayWantedKill()) {
				//ウォンテッドジングルが再生中は待つ
				yield return null;
			}
			while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
				//クロスフェード中は待つ
				yield return null;
			}

			//フェードアウトを開始する
			Core.SceneFadeManager.FadeOut(1.0f);

			//フェードを待つ
			yield return new WaitWhile(
				() => Core.SceneFadeManager.IsFading()
				);

			yield return new WaitForSeconds(1.0f);

			//STEAM以外はBGMがないほうがいい
			//STEAM以外の場合フェード後にいったん消す
			if (Dogs.Core.GameManager.IsNintendoSwitchPlatform() == true ||
				Dogs.Core.GameManager.IsPlayStation4Platform() == true) {
				Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE, false);
				yield return null;
				//消した音楽再生始まるまで待機
				Debug.LogWarning("STEAM以外の場合まず無音にする");
				while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
					yield return null;
				}
			}

			// A non-zero SAMPLE_PLAY_MODE with QUEST_110 as the last quest loads the
			// ThankYouForPlaying scene; every other case loads Result.
			int migakuban = Dogs.Core.Const.GetInt("SAMPLE_PLAY_MODE");
			string lastQuestId = Dogs.Map.DungeonManager.GetLastPlayDungeonQuestID();
			AsyncOperation asyncLoad;
			if (migakuban != 0 && lastQuestId == "QUEST_110") {
				//体験版で最終クエストを終えたらThankYouForPlayingシーンを開く
				asyncLoad = SceneManager.LoadSceneAsync("ThankYouForPlaying", LoadSceneMode.Single);
			} else {
				//リザルトに移動
				asyncLoad = SceneManager.LoadSceneAsync("Result", LoadSceneMode.Single);
			}
			while (!asyncLoad.isDone) {
				yield return null;
			}

			yield return null;

			Dogs.Core.GameManager.UnlockPlayerControl();
			Core.TimeManager.InGameTime.Resume();

			// Reset only after the new scene has loaded, so GotoResult calls made during the
			// transition are ignored.
			_gotoResult = false;
		}

		/// <summary>
		/// タイトルに戻るコルーチン
		/// </summary>
		private IEnumerator GotoTitleCoroutine() {
			//シーン移動中はゲーム内時間を止める
			Core.TimeManager.InGameTime.Pause();
			//シーン切り替え中は操作をロックする
			Dogs.Core.GameManager.LockPlayerControl();

			// Same waits as GotoTownCoroutine, plus an extra 0.5-second wait after muting on the
			// two platforms checked. The scene is loaded with the synchronous LoadScene, which
			// Unity completes on the next frame, so one frame is yielded before control is
			// unlocked.
			while (Core.Singleton<SoundManager>.Instance.IsJinglePlaying()) {
				yield return null;
			}

			while (Core.Singleton<SoundManager>.Instance.IsPlayWantedKill()) {
				yield return null;
			}

			while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
				yield return null;
			}

			//フェードアウトを開始する
			Core.SceneFadeManager.FadeOut(1.0f);

			//フェードを待つ
			yield return new WaitWhile(
				() => Core.SceneFadeManager.IsFading()
				);

			yield return new WaitForSeconds(1.0f);

			//STEAM以外はBGMがないほうがいい
			//STEAM以外の場合フェード後にいったん消す
			if (Dogs.Core.GameManager.IsNintendoSwitchPlatform() == true ||
				Dogs.Core.GameManager.IsPlayStation4Platform() == true) {
				Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE, false);
				yield return null;
				//消した音楽再生始まるまで待機
				yield return new WaitForSeconds(0.5f);

				while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
					yield return null;
				}
			}

			//タイトルに移動
			SceneManager.LoadScene("Title", LoadSceneMode.Single);
			yield return null;

			Dogs.Core.GameManager.UnlockPlayerControl();
			Core.TimeManager.InGameTime.Resume();
		}

		/// <summary>
		/// 次の階層に進むコルーチン
		/// </summary>
		private IEnumerator GotoDownFloorCoroutine() {
			//シーン移動中はゲーム内時間を止める
			Core.TimeManager.InGameTime.Pause();
			//シーン切り替え中は操作をロックする
			Dogs.Core.GameManager.LockPlayerControl();

			//フェードアウトを開始する
			Core.SceneFadeManager.FadeOut(1.0f);

			//フェードを待つ
			yield return new WaitWhile(
				() => Core.SceneFadeManager.IsFading()
				);

			//STEAM以外はBGMがないほうがいい
			//STEAM以外の場合フェード後にいったん消す
			if (Dogs.Core.GameManager.IsNintendoSwitchPlatform() == true ||
				Dogs.Core.GameManager.IsPlayStation4Platform() == true) {
				Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE, false);
				yield return null;
				//消した音楽再生始まるまで待機
				while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
					yield return null;
				}
			}

			// The floor index advances before InitializeFloor builds the floor. InitializeFloor is
			// awaited as a nested coroutine before the scene loads.
			Dogs.Map.DungeonManager.GotoNextFloor(false);

			//次の階層を初期化
			yield return Dogs.Map.DungeonManager.InitializeFloor();

			//次の階層に移動
			AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("dungeon", LoadSceneMode.Single);
			while (!asyncLoad.isDone) {
				yield return null;
			}
			Dogs.Core.GameManager.UnlockPlayerControl();
			Core.TimeManager.InGameTime.Resume();
		}


		/// <summary>
		/// 一つ前の階層に戻る
		/// </summary>
		private IEnumerator GotoUpFloorCoroutine() {
			//シーン移動中はゲーム内時間を止める
			Core.TimeManager.InGameTime.Pause();
			//シーン切り替え中は操作をロックする
			Dogs.Core.GameManager.LockPlayerControl();

			//フェードアウトを開始する
			Core.SceneFadeManager.FadeOut(1.0f);

			//フェードを待つ
			yield return new WaitWhile(
				() => Core.SceneFadeManager.IsFading()
				);

			//STEAM以外はBGMがないほうがいい
			//STEAM以外の場合フェード後にいったん消す
			if (Dogs.Core.GameManager.IsNintendoSwitchPlatform() == true ||
				Dogs.Core.GameManager.IsPlayStation4Platform() == true) {
				Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE, false);
				yield return null;
				//消した音楽再生始まるまで待機
				while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
					yield return null;
				}
			}

			//前の階層できるかチェック
			if(Dogs.Map.DungeonManager.BackToPreviousFloor(false) == true) {
				//前の階層を初期化
				yield return Dogs.Map.DungeonManager.InitializeFloor();

				//前の階層に移動
				AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("dungeon", LoadSceneMode.Single);
				while (!asyncLoad.isDone) {
					yield return null;
				}
			}
			// When BackToPreviousFloor returns false, no scene is loaded, but control and in-game
			// time are still restored.
			Dogs.Core.GameManager.UnlockPlayerControl();
			Core.TimeManager.InGameTime.Resume();
		}

		/// <summary>
		/// 探索を再開するときの処理
		/// </summary>
		private IEnumerator RedumeDungeonCoroutine() {
			//シーン移動中はゲーム内時間を止める
			Core.TimeManager.InGameTime.Pause();
			//シーン切り替え中は操作をロックする
			Dogs.Core.GameManager.LockPlayerControl();

			//フェードアウトを開始する
			Core.SceneFadeManager.FadeOut(1.0f);

			//フェードを待つ
			yield return new WaitWhile(
				() => Core.SceneFadeManager.IsFading()
				);

			//STEAM以外はBGMがないほうがいい
			//STEAM以外の場合フェード後にいったん消す
			if (Dogs.Core.GameManager.IsNintendoSwitchPlatform() == true ||
				Dogs.Core.GameManager.IsPlayStation4Platform() == true) {
				Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE, false);
				yield return null;
				//消した音楽再生始まるまで待機
				while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
					yield return null;
				}
			}

			//次の階層を初期化
			yield return  Dogs.Map.DungeonManager.InitializeFloor();


			//ダンジョンに移動
			AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("dungeon", LoadSceneMode.Single);
			while (!asyncLoad.isDone) {
				yield return null;
			}
			//メニューを初期化する
			InitializeSceneMenu(SceneID.DUNGEON);
			Dogs.Core.GameManager.UnlockPlayerControl();
			Core.TimeManager.InGameTime.Resume();
		}

		/// <summary>
		/// 展示犬舎に移行する
		/// </summary>
		public void GoToDogView() {
			_sceneChange = true;
			StartCoroutine(GotoDogViewCoroutine());
		}

		/// <summary>
		/// 展示犬舎に移行するコルーチン
		/// </summary>
		private IEnumerator GotoDogViewCoroutine() {
			//シーン移動中はゲーム内時間を止める
			Core.TimeManager.InGameTime.Pause();
			//シーン切り替え中は操作をロックする
			Dogs.Core.GameManager.LockPlayerControl();

			//フェードアウトを開始する
			Core.SceneFadeManager.FadeOut(1.0f);

			//フェードを待つ
			yield return new WaitWhile(
				() => Core.SceneFadeManager.IsFading()
				);

			//STEAM以外はBGMがないほうがいい
			//STEAM以外の場合フェード後にいったん消す
			if (Dogs.Core.GameManager.IsNintendoSwitchPlatform() == true ||
				Dogs.Core.GameManager.IsPlayStation4Platform() == true) {
				Core.Singleton<SoundManager>.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.BGM_MUTE, false);
				yield return null;
				//消した音楽再生始まるまで待機
				while (Core.Singleton<SoundManager>.Instance.IsCorssFading()) {
					yield return null;
				}
			}

			//展示犬舎に移動
			AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("DogView", LoadSceneMode.Single);
			while (!asyncLoad.isDone) {
				yield return null;
			}
			yield return null;
			Dogs.Core.GameManager.UnlockPlayerControl();
			Core.TimeManager.InGameTime.Resume();
		}

		/// <summary>
		/// 指定したメニューがアクティブメニューかを返す
		/// </summary>
		/// <param name="menuID">取得対象</param>
		/// <returns>アクティブフラグ</returns>
		public bool IsActiveMenuID(MenuID menuID) {
			// Compares with the active menu only; dialogs, HUDs and menus under an overlay don't
			// count.
			if (_activeMenu == null) {
				return false;
			}
			if (_activeMenu.GetMenuID() == menuID) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// 解像度を変更する。
		/// </summary>
		/// <param name="type">解像度のタイプ</param>
		public void ChangeResolution(ResolutionType type) {
			//最低解像度チェック
			if (Screen.width < 960 || Screen.height < 540) {
				// A screen below 960x540 is forced to the minimum window and the requested type is
				// dropped. Otherwise a request equal to _resolutionType is ignored. Example:
				// WINDOW_1366x768 ends in Screen.SetResolution(1366, 768, false).
				ForceChangeMinimumResolution();
				return;
			}

			if (type == _resolutionType) {
				return;
			}
			_resolutionType = type;
			Vector2 resolution = new Vector2(1280f, 720f);
			bool fullscreen = false;
			switch (type) {
				case ResolutionType.FULLSCREEN_960x540:
					resolution = new Vector2(960f, 540f);
					fullscreen = true;
					break;
				case ResolutionType.FULLSCREEN_1280x720:
					resolution = new Vector2(1280f, 720f);
					fullscreen = true;
					break;
				case ResolutionType.FULLSCREEN_1366x768:
					resolution = new Vector2(1366f, 768f);
					fullscreen = true;
					break;
				case ResolutionType.FULLSCREEN_1600x900:
					resolution = new Vector2(1600f, 900f);
					fullscreen = true;
					break;
				case ResolutionType.FULLSCREEN_1920x1080:
					resolution = new Vector2(1920f, 1080f);
					fullscreen = true;
					break;
				case ResolutionType.WINDOW_960x540:
					resolution = new Vector2(960f, 540f);
					fullscreen = false;
					break;
				case ResolutionType.WINDOW_1280x720:
					resolution = new Vector2(1280f, 720f);
					fullscreen = false;
					break;
				case ResolutionType.WINDOW_1366x768:
					resolution = new Vector2(1366f, 768f);
					fullscreen = false;
					break;
				case ResolutionType.WINDOW_1600x900:
					resolution = new Vector2(1600f, 900f);
					fullscreen = false;
					break;
				case ResolutionType.WINDOW_1920x1080:
					resolution = new Vector2(1920f, 1080f);
					fullscreen = false;
					break;
				default:
					resolution = new Vector2(960f, 540f);
					fullscreen = false;
					break;

			}
			Screen.SetResolution((int)resolution.x, (int)resolution.y, fullscreen);
		}

		/// <summary>
		/// 起動時最低解像度であることを確認するコード
		/// </summary>
		public void ForceChangeMinimumResolution() {
			// Keeps _resolutionType in step with the forced size, so a later request for
			// WINDOW_960x540 counts as no change.
			Screen.SetResolution(960, 540, false);
			_resolutionType = ResolutionType.WINDOW_960x540;
			Debug.LogWarning("ChangeMinimumResolution");
		}

		//***************************************************
		// ダメージポップアップ(アニメーションSE再生テスト用)
		//***************************************************
		public void DamagePopUpTest(int count) {
			StartCoroutine(DamagePopUpCroutine(count));
		}

		private IEnumerator DamagePopUpCroutine(int count) {
			Debug.LogWarning("DAMAGE_POP_TEST_START");
			// Spawns one popup per frame, numbered 1, 2, 3 and so on, for 60 × count seconds of
			// unscaled time, so pausing game time does not stop it. Example: count 2 runs for 120
			// seconds, about 7200 popups at 60 fps.
			float waitTime = 60.0f * count;
			int genCount = 1;
			while (waitTime > 0f) {
				GameObject playerTarget = Dogs.Core.GameManager.GetPlayerGameObject(0);
				Core.Singleton<MenuManager>.Instance.CreateDamagePopup(playerTarget, genCount, UiUtils.ColorType.NORMAL, false);
				genCount++;
				waitTime -= Time.unscaledDeltaTime;
				yield return null;
			}
			Debug.LogWarning("DAMAGE_POP_TEST_END");
			yield return null;
		}

		/// <summary>
		/// デバッグ用の文字表示処理
		/// </summary>
		private void DebugCodeDisplay() {
			// Writes the move history to the debug text; for example, [CAMP_ROOT, SHOP_ROOT]
			// becomes "HistoryList: CAMP_ROOT, SHOP_ROOT,".
			string moveHistory = "HistoryList:";
			foreach (var history in _listMoveHistory) {
				moveHistory += " " + history + ",";
			}
			_debugText.text = moveHistory;
		}

		//***************************************************
		// ソート更新関係
		//***************************************************
		private Dictionary<string, UiUtils.SortType> _dictionarySortType = new Dictionary<string, UiUtils.SortType>();

		/// <summary>
		/// ソートの切り替えに必要なデータをセット
		/// </summary>
		public void SetListSortType(string key, UiUtils.SortType type) {
			// Replaces any earlier value for the key. GetListSortType indexes the dictionary
			// directly and throws KeyNotFoundException for a key never set, so check
			// IsRegisteredListSortType first.
			if (_dictionarySortType.ContainsKey(key)) {
				_dictionarySortType.Remove(key);
			}
			_dictionarySortType.Add(key, type);
		}
		/// <summary>
		/// ソートの切り替えに必要なデータをセット済みか
		/// </summary>
		public bool IsRegisteredListSortType(string key) {
			return _dictionarySortType.ContainsKey(key);
		}

		/// <summary>
		/// ソートデータを取得する
		/// </summary>
		/// <returns>ソートデータ</returns>
		public UiUtils.SortType GetListSortType(string key) {
			return _dictionarySortType[key];
		}

		/// <summary>
		/// アクティブ状態のメニューを閉じる
		/// プレイヤーの死亡演出とかの時にやる
		/// ただし、オーバレイ有無基準で閉じるから　アクティブだけ閉じた状態の戻りで不具合が発生
		/// </summary>
		public void ActiveMenuClose() {
			// Closes only the active menu. Menus waiting under overlays are left in place, and the
			// most recent one resumes when the closing menu reaches DESTROY.
			if (_activeMenu != null) {
				_activeMenu.ForceMenuClose();
			}
		}

		/// <summary>
		/// ダイアログ開いている確認用
		/// </summary>
		/// <returns></returns>
		public bool IsDialogOpen() {
			if (_activeDialog != null) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// アクティブ中か
		/// </summary>
		/// <returns></returns>
		public bool IsActiveMenuOpen() {
			if (_activeMenu == null) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// 現在のUIパーツのフォーカスを強制的に消す
		/// </summary>
		public void ForceDefocusActiveMenu() {
			if (_activeMenu != null) {
				// Defocuses every MenuCursorTarget under the active menu's instance.
				// GetComponentsInChildren skips inactive children by default, so those keep their
				// focus state.
				var cs = FindMenuParameter(_activeMenu.GetMenuID()).instance.GetComponentsInChildren<MenuCursorTarget>();
				foreach (var temp in cs) {
					temp.ForceDefocus();
				}
			}
		}

		/// <summary>
		/// メニュー閉じるボタンのコールバックをセットする
		/// </summary>
		public void SetCloseButtonCallBack(MenuCloseButton.CloseButtonCallBack callBack) {
			// The DESTROY step passes null here, so a close-button callback lasts only until the
			// active menu closes.
			if(_menuCloseButton != null) {
				_menuCloseButton.SetCallBack(callBack);
			}
		}

		/// <summary>
		/// カメラを揺らす処理
		/// </summary>
		public void ShakeCamera() {
			// _shakeCamera drops new requests while a shake runs. The coroutine clears it when it
			// ends or when no player object exists.
			if(_shakeCamera == true) {
				return;
			}
			_shakeCamera = true;
			StartCoroutine(ShakeCameraCoroutine());
		}

		/// <summary>
		/// 着弾時に揺れになるエフェクト
		/// </summary>
		/// <returns></returns>
		private IEnumerator ShakeCameraCoroutine() {
			Camera cam = Camera.main;
			// The camera's offset from the player is measured once. For 20 frames the camera then
			// follows the player at that offset, with up to ±0.1 of random jitter on x and y and
			// none on z, and at the end it is set back to the exact offset. Example: camera (0,
			// 10, -5) and player (2, 0, 0) give offset (-2, 10, -5).
			Vector3 startPos = cam.gameObject.transform.position;
			//ゲーム開始時はマネージャーInitialize()の関係でタグが検索できない
			GameObject playerObject = Dogs.Core.GameManager.GetPlayerGameObject(0);
			if(playerObject == null) {
				_shakeCamera = false;
				yield break;
			}
			Vector3 playerPos = Dogs.Core.GameManager.GetPlayerGameObject(0).transform.position;
			Vector3 posAjast = startPos - playerPos;
			int shakeCount = 20;
			while (shakeCount > 0) {
				//念のためすり抜け対策
				if(cam == null || playerObject == null) {
					break;
				}
				cam.gameObject.transform.position = new Vector3(
					playerObject.transform.position.x + posAjast.x + Random.Range(-0.1f, 0.1f),
					playerObject.transform.position.y + posAjast.y + Random.Range(-0.1f, 0.1f),
					playerObject.transform.position.z + posAjast.z);
				shakeCount--;
				yield return null;
			}

			//念のためすり抜け対策
			if (cam != null && playerObject != null) {
				cam.gameObject.transform.position = new Vector3(
					playerObject.transform.position.x + posAjast.x,
					playerObject.transform.position.y + posAjast.y,
					playerObject.transform.position.z + posAjast.z);
			}

			_shakeCamera = false;
			yield return null;
		}

		/// <summary>
		/// マウスのクリックした位置にマークを作るエフェクト生成
		/// </summary>
		private IEnumerator MouseClickIconPrint() {
			// The icon spawns at the mouse position under the SYSTEM canvas and uses unscaled
			// time, so it animates during a pause. wait grows by 2 per second and size by 4, so
			// the icon lives about 0.5 s and ends near 2× scale, fully transparent; at 60 fps that
			// is about 30 frames.
			GameObject iconObject = Instantiate(_mouseClickPrefab, Input.mousePosition, Quaternion.identity, _systemCanvas.transform);
			float wait = 0.0f;
			float size = 0.0f;
			RectTransform rt = iconObject.GetComponent<RectTransform>();
			Image iconImage = iconObject.GetComponent<Image>();
			while (wait < 1.0f) {
				wait += Time.unscaledDeltaTime * 2.0f;
				size += Time.unscaledDeltaTime * 4.0f;
				rt.localScale = new Vector3(size, size, 1.0f);
				iconImage.color = new Color(1.0f, 1.0f, 1.0f, 1.0f - wait);
				yield return null;
			}
			Destroy(iconObject);
			yield return null;
		}

		/// <summary>
		/// 次のシーン入室時ＢＧＭの変更を抑止する
		/// </summary>
		public void SetSkipBgmPlay() {
			// Only a camp arrival whose last quest is QUEST_360 consumes this flag; in every other
			// case it stays set until Initialize clears it.
			_skipBgmPlay = true;
		}

		/// <summary>
		/// 武器を未装備にして武器を削除する
		/// *ストーリー進行上一度しかしないが冗長なので関数化
		/// </summary>
		/// <param name="deleteWeapon"></param>
		public void UnEquipAndDeleteWeapon(bool deleteWeapon = true) {
			// Clears the three weapon slots, the protector, the collar and the first accessory.
			// Each equipped item is unequipped and, when deleteWeapon is true, removed from the
			// inventory. EquipEmptyWeapon runs at the end whatever was equipped.
			Dogs.Character.CharacterEntity pc = Dogs.Core.GameManager.GetActivePc();
			List<Dogs.Character.CharacterEntity.EquipSlot> equipList = new List<Dogs.Character.CharacterEntity.EquipSlot>();
			equipList.Clear();
			equipList.Add(Dogs.Character.CharacterEntity.EquipSlot.WEAPON_CENTER);
			equipList.Add(Dogs.Character.CharacterEntity.EquipSlot.WEAPON_LEFT);
			equipList.Add(Dogs.Character.CharacterEntity.EquipSlot.WEAPON_RIGHT);
			equipList.Add(Dogs.Character.CharacterEntity.EquipSlot.PROTECTOR);
			equipList.Add(Dogs.Character.CharacterEntity.EquipSlot.COLLAR);
			equipList.Add(Dogs.Character.CharacterEntity.EquipSlot.ACCESSORY_1);

			for (int i = 0; i < equipList.Count; ++i) {
				Dogs.Item.ItemEntity equipMedal = pc.GetEquipment(equipList[i], true);
				if (equipMedal != null) {
					pc.Unequip(equipList[i]);
					if (deleteWeapon == true) {
						Core.Singleton<InventoryManager>.Instance.RemoveInventoryItem(equipMedal);
					}
				}
			}

			UiUtils.EquipEmptyWeapon(pc);
		}

		/// <summary>
		/// ゲームオーバーメニューを取得する
		/// </summary>
		/// <returns>success==ゲームオーバーメニュー、fail==null</returns>
		public GameOverMenu GetGameOverMenuComponent() {
			// Null when GAME_OVER has no record (it is registered only for the dungeon) or its
			// component is not a GameOverMenu.
			MenuManagerParameter param = FindMenuParameter(MenuID.GAME_OVER);
			if (param != null) {
				return param.MsbComponent as GameOverMenu;
			}
			return null;
		}

		//***************************************************
		// 展示犬舎関係
		//***************************************************
		/// <summary>
		/// 展示犬舎飾り種類(値はビット位置)
		/// </summary>
		public enum DogViewDecoration {
			/// <summary>
			/// Each value is a bit position in an int flag, so TypeA is mask 1 and TypeU is mask 1
			/// &lt;&lt; 20. SetEarlyAccessDogViewDecoration parses quest data against these member
			/// names.
			/// </summary>
			TypeA = 0,
			TypeB = 1,
			TypeC = 2,
			TypeD = 3,
			TypeE = 4,
			TypeF = 5,
			TypeG = 6,
			TypeH = 7,
			TypeI = 8,
			TypeJ = 9,
			TypeK = 10,
			TypeL = 11,
			TypeM = 12,
			TypeN = 13,
			TypeO = 14,
			TypeP = 15,
			TypeQ = 16,
			TypeR = 17,
			TypeS = 18,
			TypeT = 19,
			TypeU = 20,
		}

		/// <summary>
		/// 展示犬舎の飾りを開放する
		/// </summary>
		/// <param name="dogViewBit">開放する飾りの種類</param>
		/// <param name="setFlag">開放フラグ</param>
		public void SetDogViewDecoration(DogViewDecoration dogViewBit, bool setFlag) {
			// SF_EXTEND_FLAG_003 stores the unlocked decorations and SF_EXTEND_FLAG_004, used
			// below, the ones still marked new, one bit per DogViewDecoration.
			FlagChangeBit("SF_EXTEND_FLAG_003", dogViewBit, setFlag);
		}

		/// <summary>
		/// 展示犬舎の飾りが開放されているか
		/// </summary>
		/// <param name="dogViewBit">確認する飾りの種類</param>
		/// <returns>success==開放されている、false==開放されていない</returns>
		public bool IsDogViewDecoration(DogViewDecoration dogViewBit) {
			return IsFlagBit("SF_EXTEND_FLAG_003", dogViewBit);
		}

		/// <summary>
		/// 展示犬舎の新規飾りを開放する
		/// </summary>
		/// <param name="dogViewBit">開放する飾りの種類</param>
		/// <param name="setFlag">開放フラグ</param>
		public void SetDogViewDecorationNew(DogViewDecoration dogViewBit, bool setFlag) {
			FlagChangeBit("SF_EXTEND_FLAG_004", dogViewBit, setFlag);
		}

		/// <summary>
		/// 展示犬舎の飾りが新規開放されているか
		/// </summary>
		/// <param name="dogViewBit">確認する飾りの種類</param>
		/// <returns>success==開放されている、false==開放されていない</returns>
		public bool IsDogViewDecorationNew(DogViewDecoration dogViewBit) {
			return IsFlagBit("SF_EXTEND_FLAG_004", dogViewBit);
		}

		/// <summary>
		/// 各種ビット型フラグのチェンジ
		/// </summary>
		/// <param name="flagName">対象のフラグ</param>
		/// <param name="dogViewBit">開放する飾りの種類</param>
		/// <param name="setFlag">開放フラグ</param>
		private void FlagChangeBit(string flagName, DogViewDecoration dogViewBit, bool setFlag) {
			// Read-modify-write on the integer flag: only the chosen bit changes, and the other
			// bits are written back unchanged.
			int bitCount = (int)dogViewBit;
			int flagBit = Core.FlagManager.GetIntegerFlag(flagName);
			ChangeBit(ref flagBit, bitCount, setFlag);
			Core.FlagManager.SetFlag(flagName, flagBit);
		}

		/// <summary>
		/// 各種ビット型フラグのチェック
		/// </summary>
		/// <param name="flagName">確認するフラグ</param>
		/// <param name="dogViewBit">確認する飾りの種類</param>
		/// <returns>success==開放されている false==開放されていない</returns>
		private bool IsFlagBit(string flagName, DogViewDecoration dogViewBit) {
			int bitCount = (int)dogViewBit;
			int flagBit = Core.FlagManager.GetIntegerFlag(flagName);
			return CheckBit(flagBit, bitCount);
		}

		/// <summary>
		/// ビット型のフラグ変更
		/// </summary>
		/// <param name="src">元のフラグ</param>
		/// <param name="bitCount">フラグ</param>
		/// <param name="setFlag">設定フラグ</param>
		private void ChangeBit(ref int src, int bitCount, bool setFlag) {
			// Example: src 5 (binary 101) with bit 1 set gives 7 (111); src 5 with bit 2 cleared
			// gives 1 (001).
			int mask = 1 << bitCount;
			src = setFlag ? (src | mask) : (src & ~mask);
		}

		/// <summary>
		/// ビットのチェック
		/// </summary>
		/// <param name="src">対象のフラグ</param>
		/// <param name="bitCount">確認したいフラグ</param>
		/// <returns>success==フラグたってる false==フラグたってない</returns>
		private bool CheckBit(int src, int bitCount) {
			// Example: src 5 with bit 2 gives mask 4, and 5 & 4 = 4, so true; bit 1 gives 5 & 2 =
			// 0, so false.
			int mask = 1 << bitCount;
			if ((src & mask) == mask) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// 早期アクセスキャンペーン向け処理
		/// クリア済みクエストの犬飾りのフラグが立っていなかった場合、追加する処理
		/// </summary>
		private void SetEarlyAccessDogViewDecoration() {
			// For each quest whose SF_ flag is 3 or more and that names a decoration, the
			// decoration is unlocked; it is marked new only if it was not unlocked before.
			// Enum.Parse throws ArgumentException when the stored name is not a DogViewDecoration
			// member.
			foreach (var questList in Dogs.Core.MasterManager.MmQuests.List) {
				//クリア済みクエストの犬舎オープンフラグが立っていなければ立てる
				int clearFlag = Core.FlagManager.GetIntegerFlag("SF_" + questList.QuestId);
				if (clearFlag >= 3 && string.IsNullOrEmpty(questList.OpenDogViewDataId) == false) {
					DogViewDecoration dogViewType = (DogViewDecoration)System.Enum.Parse(typeof(DogViewDecoration), questList.OpenDogViewDataId);
					if (Core.Singleton<MenuManager>.Instance.IsDogViewDecoration(dogViewType) == false) {
						Core.Singleton<MenuManager>.Instance.SetDogViewDecorationNew(dogViewType, true);
					}
					Core.Singleton<MenuManager>.Instance.SetDogViewDecoration(dogViewType, true);
				}
			}
		}


		//***************************************************
		// DLC系
		//***************************************************
		//キー　犬ID　値　フラグのKEY
		private Dictionary<string, string> _dictDogDLC = new Dictionary<string, string>();
		/// <summary>
		/// DLC用の犬を追加する
		/// </summary>
		public void AddDlcChacacter() {
			// Maps each master character whose DLC flag is enabled to that flag; Dictionary.Add
			// throws ArgumentException if two such rows share a PcId. Characters already among
			// GetAllCharacterEntities are left alone, and the rest are added through
			// AddDogCharacter.
			_dictDogDLC.Clear();

			foreach (Dogs.Master.MmCharacter.Param param in Dogs.Core.MasterManager.Characters.List) {
				//必要なDLCフラグが発見できた場合
				if (!string.IsNullOrEmpty(param.NeedDLCFlagId) && Dogs.DLC.DLCManager.IsFlagEnable(param.NeedDLCFlagId) == true) {
					_dictDogDLC.Add(param.PcId, param.NeedDLCFlagId);
				}
			}

			foreach (KeyValuePair<string, string> keyValue in _dictDogDLC) {
				bool registerdFlag = false;
				foreach (Dogs.Character.CharacterEntity playableEntity in Dogs.Core.GameManager.GetAllCharacterEntities()) {
					if (playableEntity.CharacterId == keyValue.Key) {
						registerdFlag = true;
					}
				}

				//すでにデータにPC犬が入っている場合は、追加しないのが正しい
				if (registerdFlag == false) {
					if (Dogs.DLC.DLCManager.IsFlagEnable(keyValue.Value)) {
						Debug.Log("DLC犬追加:"+keyValue.Key);
						Dogs.Core.GameManager.AddDogCharacter(keyValue.Key);
					}
				} else {
					Dogs.DLC.DLCManager.IsFlagEnable(keyValue.Value);
				}
			}
		}
		//***************************************************
		//　ボタンガイド関係
		//***************************************************
		private bool _lastInputKeyBoard = false;
		private float _inputKeyBoardWait = 0.0f;

		/// <summary>
		/// 最近の入力はキーボードだったか
		/// </summary>
		/// <returns></returns>
		public bool IsLastInputFromKeyBoard() {
			return _lastInputKeyBoard;
		}

		/// <summary>
		/// 最近の入力がキーボードだったか検査する
		/// </summary>
		private void DetectKeyBoardInput() {
		}

		/// <summary>
		/// シーンごとのメニューデータを登録する
		/// </summary>
		private void InitSceneMenuList() {

			//システム系
			AddSceneMenuData(MenuID.SAVELOAD_ROOT,				"SaveLoadRootMenu",					CanvasID.SYSTEM,	SceneID.NONE, 1);
			// Priorities are sibling indexes within one canvas, numbered from 1 in each block.
			// SYSTEM entries use SceneID.NONE and are created by InitializeSceneMenu whatever the
			// scene; the others load only for their own scene.
			AddSceneMenuData(MenuID.DEBUG_ROOT,					"DebugRootMenu",					CanvasID.SYSTEM,	SceneID.NONE, 2);
			AddSceneMenuData(MenuID.INVENTORY_MANAGEMENT,		"InventroyItemManagement",			CanvasID.SYSTEM,	SceneID.NONE, 3);
			AddSceneMenuData(MenuID.DIALOG,						"MenuDialog",						CanvasID.SYSTEM,	SceneID.NONE, 4);
			AddSceneMenuData(MenuID.DIALOG_OK,					"MenuDialogOK",						CanvasID.SYSTEM,	SceneID.NONE, 5);
			AddSceneMenuData(MenuID.DIALOG_VALUE,				"MenuDialogValue",					CanvasID.SYSTEM,	SceneID.NONE, 6);
			AddSceneMenuData(MenuID.DIALOG_LIST,				"MenuDialogList",					CanvasID.SYSTEM,	SceneID.NONE, 7);
			AddSceneMenuData(MenuID.DIALOG_QUEST,				"MenuDialogQuest",					CanvasID.SYSTEM,	SceneID.NONE, 8);
			AddSceneMenuData(MenuID.TUTORIAL,					"DogsTutorial",						CanvasID.SYSTEM,	SceneID.NONE, 9);
			AddSceneMenuData(MenuID.MESSAGE_WINDOWS,			"MessageWindow",					CanvasID.SYSTEM,	SceneID.NONE, 10);
			AddSceneMenuData(MenuID.ITEM_LOT,					"ItemLotMenu",						CanvasID.SYSTEM,	SceneID.NONE, 11);
			AddSceneMenuData(MenuID.LOTTERY_DESCRIPTION,		"LotteryDescription",				CanvasID.SYSTEM,	SceneID.NONE, 12);
			AddSceneMenuData(MenuID.SAVING_ICON,				"SavingIcon",						CanvasID.SYSTEM,	SceneID.NONE, 13);
			AddSceneMenuData(MenuID.DIALOG_GAME_MODE,			"MenuDialogGameMode",				CanvasID.SYSTEM,	SceneID.NONE, 14);

			//SYSTEM系-常時起動
			AddSceneMenuData(MenuID.BUTTON_GUIDE,				"ButtonGuideMenu",					CanvasID.HUD,		SceneID.TITLE, 1);
			//タイトル用
			AddSceneMenuData(MenuID.TITLE,						"TitleRootMenu",					CanvasID.MAIN,		SceneID.TITLE, 1);
			// The settings menus are registered separately for TITLE, CAMP and DUNGEON, each with
			// its own priority, so each scene builds its own instance.
			AddSceneMenuData(MenuID.LANGUAGE_SETTINGS,			"LanguageSettingsMenu",				CanvasID.MAIN,		SceneID.TITLE, 2);
			AddSceneMenuData(MenuID.OPTION,						"OptionRootMenu",					CanvasID.MAIN,		SceneID.TITLE, 3);
			AddSceneMenuData(MenuID.AUDIO_SETTINGS,				"AudioSettingsMenu",				CanvasID.MAIN,		SceneID.TITLE, 4);
			AddSceneMenuData(MenuID.CONTROLLER_GUIDE,			"ControllerGuideMenu",				CanvasID.MAIN,		SceneID.TITLE, 5);
			AddSceneMenuData(MenuID.DISPLAY_SETTINGS,			"DisplaySettingsMenu",				CanvasID.MAIN,		SceneID.TITLE, 6);
			AddSceneMenuData(MenuID.BUTTON_SETTINGS,			"ButtonSettings",					CanvasID.MAIN,		SceneID.TITLE, 7);
			AddSceneMenuData(MenuID.TUTORIAL_LIST,				"TutorialListMenu",					CanvasID.MAIN,		SceneID.TITLE, 8);
			//拠点用
			AddSceneMenuData(MenuID.CAMP_ROOT,					"CampRootMenu",						CanvasID.MAIN,		SceneID.CAMP, true, 1);
			// CAMP_ROOT, on the line above, is the camp's only auto-opened MAIN menu. It becomes
			// _activeMenu on arrival, so other camp menus must open as overlays or through
			// MenuMove.
			AddSceneMenuData(MenuID.SHOP_ROOT,					"ShopRootMenu",						CanvasID.MAIN,		SceneID.CAMP, 2);
			AddSceneMenuData(MenuID.SHOP_BUY,					"ShopBuyMenu",						CanvasID.MAIN,		SceneID.CAMP, 3);
			AddSceneMenuData(MenuID.SHOP_SELL,					"ShopSellMenu",						CanvasID.MAIN,		SceneID.CAMP, 4);
			AddSceneMenuData(MenuID.SHOP_EXCHANGE,				"ShopExchangeMenu",					CanvasID.MAIN,		SceneID.CAMP, 5);
			AddSceneMenuData(MenuID.CUSTOMIZE_SHOP_ROOT,		"CustomizeShopMenuRoot",			CanvasID.MAIN,		SceneID.CAMP, 6);
			AddSceneMenuData(MenuID.CUSTOMIZE_SHOP,				"CustomizeShopMenu",				CanvasID.MAIN,		SceneID.CAMP, 7);
			AddSceneMenuData(MenuID.CAMP_QUEST,					"CampQuestMenu",					CanvasID.MAIN,		SceneID.CAMP, 8);
			AddSceneMenuData(MenuID.ITEM_STORAGE,				"ItemStorage",						CanvasID.MAIN,		SceneID.CAMP, 9);
			AddSceneMenuData(MenuID.DOG_HOUSE,					"DogHouseMenu",						CanvasID.MAIN,		SceneID.CAMP, 10);
			AddSceneMenuData(MenuID.WEAPON_EQUIP,				"PlayerEquipWeaponMenu",			CanvasID.MAIN,		SceneID.CAMP, 11);
			AddSceneMenuData(MenuID.ITEM,						"DogsItemMenu",						CanvasID.MAIN,		SceneID.CAMP, 12);
			AddSceneMenuData(MenuID.ITEM_COMPARE,				"ItemCompareMenu",					CanvasID.MAIN,		SceneID.CAMP, 13);
			AddSceneMenuData(MenuID.OPTION,						"OptionRootMenu",					CanvasID.MAIN,		SceneID.CAMP, 14);
			AddSceneMenuData(MenuID.AUDIO_SETTINGS,				"AudioSettingsMenu",				CanvasID.MAIN,		SceneID.CAMP, 15);
			AddSceneMenuData(MenuID.CONTROLLER_GUIDE,			"ControllerGuideMenu",				CanvasID.MAIN,		SceneID.CAMP, 16);
			AddSceneMenuData(MenuID.DISPLAY_SETTINGS,			"DisplaySettingsMenu",				CanvasID.MAIN,		SceneID.CAMP, 17);
			AddSceneMenuData(MenuID.BUTTON_SETTINGS,			"ButtonSettings",					CanvasID.MAIN,		SceneID.CAMP, 18);
			AddSceneMenuData(MenuID.TUTORIAL_LIST,				"TutorialListMenu",					CanvasID.MAIN,		SceneID.CAMP, 19);
			AddSceneMenuData(MenuID.ITEM_DESCRIPTION,			"DogsItemDescription",				CanvasID.MAIN,		SceneID.CAMP, 20);
			AddSceneMenuData(MenuID.ITEM_COMPARE_THREE_TO_ONE,	"ItemCompareMenuThreeToOne",		CanvasID.MAIN,		SceneID.CAMP, 21);
			//HUD系
			AddSceneMenuData(MenuID.HUD_CAMP_STATUS,			"CampStatusHUD",					CanvasID.HUD,		SceneID.CAMP, true, 1);
			//展示犬舎用
			AddSceneMenuData(MenuID.DOG_VIEW_ROOT,				"DogViewRootMenu",					CanvasID.MAIN,		SceneID.DOG_VIEW, 1);
			AddSceneMenuData(MenuID.DOG_VIEW_IMAGE_CONFIG,		"DogViewImageConifgMenu",			CanvasID.MAIN,		SceneID.DOG_VIEW, 2);
			//ダンジョン用
			AddSceneMenuData(MenuID.ROOT,						"RootMenu",							CanvasID.MAIN,		SceneID.DUNGEON, 1);
			AddSceneMenuData(MenuID.WEAPON_EQUIP,				"PlayerEquipWeaponMenu",			CanvasID.MAIN,		SceneID.DUNGEON, 2);
			AddSceneMenuData(MenuID.ITEM,						"DogsItemMenu",						CanvasID.MAIN,		SceneID.DUNGEON, 3);
			AddSceneMenuData(MenuID.ITEM_DESCRIPTION,			"DogsItemDescription",				CanvasID.MAIN,		SceneID.DUNGEON, 4);
			AddSceneMenuData(MenuID.ITEM_COMPARE,				"ItemCompareMenu",					CanvasID.MAIN,		SceneID.DUNGEON, 5);
			AddSceneMenuData(MenuID.OPTION,						"OptionRootMenu",					CanvasID.MAIN,		SceneID.DUNGEON, 6);
			AddSceneMenuData(MenuID.AUDIO_SETTINGS,				"AudioSettingsMenu",				CanvasID.MAIN,		SceneID.DUNGEON, 7);
			AddSceneMenuData(MenuID.CONTROLLER_GUIDE,			"ControllerGuideMenu",				CanvasID.MAIN,		SceneID.DUNGEON, 8);
			AddSceneMenuData(MenuID.DISPLAY_SETTINGS,			"DisplaySettingsMenu",				CanvasID.MAIN,		SceneID.DUNGEON, 9);
			AddSceneMenuData(MenuID.BUTTON_SETTINGS,			"ButtonSettings",					CanvasID.MAIN,		SceneID.DUNGEON, 10);
			AddSceneMenuData(MenuID.TUTORIAL_LIST,				"TutorialListMenu",					CanvasID.MAIN,		SceneID.DUNGEON, 11);
			//HUD系
			AddSceneMenuData(MenuID.HUD_ENEMY_HP,				"EnemyHpDisplayMenu",				CanvasID.HUD,		SceneID.DUNGEON, true, 1);
			AddSceneMenuData(MenuID.HUD_TARGET_MARKER,			"TargetMarkerMenu",					CanvasID.HUD,		SceneID.DUNGEON, true, 2);
			AddSceneMenuData(MenuID.HUD_PLAYER_STATUS,			"PlayerStatusHud",					CanvasID.HUD,		SceneID.DUNGEON, true, 3);
			AddSceneMenuData(MenuID.HUD_QUEST_ACHIEVEMENT,		"QuestAchievementHud",				CanvasID.HUD,		SceneID.DUNGEON, true, 4);
			AddSceneMenuData(MenuID.HUD_ITEM_GET,				"ItemGetHud",						CanvasID.HUD,		SceneID.DUNGEON, true, 5);
			AddSceneMenuData(MenuID.HUD_LEVEL_UP,				"LevelUpHud",						CanvasID.HUD,		SceneID.DUNGEON, true, 6);
			AddSceneMenuData(MenuID.HUD_DISPOSABLE_ITEM,		"DisposbaleItemuHud",				CanvasID.HUD,		SceneID.DUNGEON, true, 7);
			AddSceneMenuData(MenuID.HUD_WEAPON_WARNING,			"WeaponReloadIconHud",				CanvasID.HUD,		SceneID.DUNGEON, true, 8);
			AddSceneMenuData(MenuID.HUD_MAP_TITLE,				"MapTitle",							CanvasID.HUD,		SceneID.DUNGEON, true, 9);
			AddSceneMenuData(MenuID.HUD_QUEST_CLEAR,			"QuestClear",						CanvasID.HUD,		SceneID.DUNGEON, true, 10);
			AddSceneMenuData(MenuID.HUD_OPENING,				"OpeningHud",						CanvasID.HUD,		SceneID.DUNGEON, 11);
			AddSceneMenuData(MenuID.GAME_OVER,					"GameOverMenu",						CanvasID.HUD,		SceneID.DUNGEON, 12);
			//HUDTEXT系
			AddSceneMenuData(MenuID.HUD_DROP_ITEM, "DropItemMenu", CanvasID.HUD_TEXT,	SceneID.DUNGEON, true, 1);	//ドロップアイテムネームタグ
			AddSceneMenuData(MenuID.HUD_DAMAGE_POPUP, "DamagePopupMenu", CanvasID.HUD_TEXT, SceneID.DUNGEON, true, 2);	//ダメージポップアップ


			// RESULT_ROOT auto-opens as the result scene's active menu. ENDING_TEXT waits for
			// OpenEndingText.
			AddSceneMenuData(MenuID.RESULT_ROOT, "ResultRootMenu", CanvasID.MAIN, SceneID.RESULT, true, 1);
			AddSceneMenuData(MenuID.ENDING_TEXT, "EndingMenu", CanvasID.MAIN, SceneID.ENDING, 1);
		}
	}
}
