/*
 * Display options menu with a resolution gauge and a full-screen/window selector, plus a
 * brightness setter. The menu sequence hooks each hand control back through MenuSequenceNext.
 * MenuInitualize wires the gauge and plate listeners, and MenuStart shows the back-button guide
 * and loads the current screen state into the controls. The resolution and screen-mode controls
 * are only filled on the title scene and are hidden elsewhere. The menu keeps the applied
 * resolution level and screen type in two fields. A change to either one calls SetResolution with
 * both, which picks a preset from the full-screen or window table at the same index.
 */
using Dogs.Core;
using Garvaren.Core;
using UnityEngine;

namespace Garvaren.UI
{
    public class DisplaySettingsMenu : OptionMenuBase
    {
        #region InspectorValues

        [SerializeField] private PlateGaugeController _resolutionGauge;
        [SerializeField] private MenuText _resolutionTitle;

        [SerializeField] private SelectPlateController _screenModePlate;
        [SerializeField] private MenuText _screenModeTitle;

        #endregion

        /// <summary>
        /// Holds the last applied mode, which ChangeScreenType compares against to skip calls that
        /// change nothing.
        /// </summary>
        private ScreenType _currentScreenType;
        /// <summary>
        /// Gauge index 0 to 4 of the applied resolution, shared by both preset tables and the label
        /// table.
        /// </summary>
        private int _currentResoltuionLevel;

        #region CONSTANZ

        private enum ScreenType
        {
            FULL_SCREEN,
            WINDOW
        }

        /// <summary>
        /// The full-screen table, window table and label table below are matched by index, so they
        /// must keep the same length and order.
        /// </summary>
        private MenuManager.ResolutionType[] _fullScreenResolutions = new MenuManager.ResolutionType[]
        {
            MenuManager.ResolutionType.FULLSCREEN_960x540,
            MenuManager.ResolutionType.FULLSCREEN_1280x720,
            MenuManager.ResolutionType.FULLSCREEN_1366x768,
            MenuManager.ResolutionType.FULLSCREEN_1600x900,
            MenuManager.ResolutionType.FULLSCREEN_1920x1080
        };
        
        private MenuManager.ResolutionType[] _windowResolutions = new MenuManager.ResolutionType[]
        {
            MenuManager.ResolutionType.WINDOW_960x540,
            MenuManager.ResolutionType.WINDOW_1280x720,
            MenuManager.ResolutionType.WINDOW_1366x768,
            MenuManager.ResolutionType.WINDOW_1600x900,
            MenuManager.ResolutionType.WINDOW_1920x1080,
        };

        /// <summary>
        /// Labels for the gauge, where index n names the size used by both preset tables at index
        /// n.
        /// </summary>
        private string[] _resolutions = new string[]
        {
            "960×540",
            "1280×720",
            "1366×768",
            "1600×900",
            "1920×1080"
        };

        #endregion
        
        #region menu sequence

        [SerializeField] private MenuText _menuTitle;
        [SerializeField] private MenuText _menuSubTitle;
        [SerializeField] private MenuText _brightnessTitle;
        
        /// <summary>
        /// Runs from MenuInitualize. Cancel on either control closes the menu, and value changes on
        /// the gauge or plate apply the setting at once.
        /// </summary>
        public void Initialize()
        {
            _resolutionGauge.OnCancel.AddListener(Close);
            _resolutionGauge.onValueChange.AddListener(ChangeResolution);
            _screenModePlate.onValueChange.AddListener(ChangeScreenType);
            _screenModePlate.OnCancel.AddListener(Close);
        }

        /// <summary>
        /// Used outside the title scene, so resolution and mode cannot be changed there.
        /// </summary>
        private void HideResoutionMenu()
        {
            _resolutionGauge.gameObject.SetActive(false);
            _screenModePlate.gameObject.SetActive(false);
        }

        // カーソル動作開始
        private void StartDisplaySettingsMenu()
        {
            // タイトル画面の場合のみ
            if (MenuManager.Instance.GetSceneID() == MenuManager.SceneID.TITLE)
            {
                // The labels are given to the gauge before it is initialized to the current level.
                _resolutionGauge.SetTexts(_resolutions);
                _resolutionGauge.lightOnOnePlate = true;
                
                // 解像度検索
                _currentResoltuionLevel = GetResolutionLevel();
                // ゲージ初期化
                _resolutionGauge.Initialize(_currentResoltuionLevel, false);
                
                // 画面モード検索
                if (Screen.fullScreen)
                {
                    // LEFT stands for full screen and RIGHT for window, the same mapping that
                    // ChangeScreenType reads back.
                    _screenModePlate.SetLevel(SelectPlateController.Plate.LEFT); // フルスクリーン
                    _currentScreenType = ScreenType.FULL_SCREEN;
                }
                else
                {
                    _screenModePlate.SetLevel(SelectPlateController.Plate.RIGHT); // ウィンドウ
                    _currentScreenType = ScreenType.WINDOW;
                }
            }
            else
            {
                HideResoutionMenu();
            }
            
            // This runs on every scene, including those where the resolution controls were hidden.
            _menuCursor.SetStickLeftRightCallBack(true);
        }

        #endregion
        
        #region callbacks

        // 解像度設定
        private void SetResolution(int level, ScreenType screen)
        {
            // The level indexes a preset table directly, so a level outside 0 to 4 throws
            // IndexOutOfRangeException.
            if (screen == ScreenType.FULL_SCREEN) // フルスクリーン
            {
                MenuManager.Instance.ChangeResolution(_fullScreenResolutions[level]); 
            }
            else if (screen == ScreenType.WINDOW) // ウィンドウスクリーン (ボーダレス)
            {
                MenuManager.Instance.ChangeResolution(_windowResolutions[level]); 
            }
        }
        
        // 解像度変更処理
        private void ChangeResolution(int level)
        {
            // A report of the level already applied is ignored, so no resolution change is sent.
            if (level == _currentResoltuionLevel) return;
            _currentResoltuionLevel = level;
            SetResolution(level, _currentScreenType);
        }
        
        // スクリーンモード変更処理
        private void ChangeScreenType(SelectPlateController.Plate plate)
        {
            // 遷移先のスクリーンタイプを取得する
            var nextScreenType = (ScreenType) (-1);
            // A plate other than LEFT or RIGHT leaves the -1 sentinel in place, which the next
            // check rejects.
            switch (plate)
            {
                case SelectPlateController.Plate.RIGHT: // 右のプレートがウィンドウ
                    nextScreenType = ScreenType.WINDOW;
                    break;
                case SelectPlateController.Plate.LEFT:
                    nextScreenType = ScreenType.FULL_SCREEN;
                    break; 
            }
            
            // 遷移先がない場合はリターン(入力不備)
            if (nextScreenType == (ScreenType) (-1)) return;
            // 現在と同じ場合
            if (nextScreenType == _currentScreenType) return;
            // 変更
            _currentScreenType = nextScreenType;
            // Switching mode keeps the current size. For example, level 2 while windowed becomes
            // FULLSCREEN_1366x768 when LEFT is chosen.
            SetResolution(_currentResoltuionLevel, nextScreenType);
        }

        // 解像度を画面サイズから検索する
        private int GetResolutionLevel()
        {
            // Only the width is checked, against the thresholds of the label table. A width of
            // 1440 gives level 2, and anything under 1280 falls to level 0.
            var nowWidthSize = Screen.width;
            if (nowWidthSize >= 1920)
            {
                return 4;
            }else if (nowWidthSize >= 1600)
            {
                return 3;
            }else if (nowWidthSize >= 1366)
            {
                return 2;
            }else if (nowWidthSize >= 1280)
            {
                return 1;
            }
            return 0;
        }
        
        /// <summary>
        /// A gauge level of 0 to 4 maps to a brightness of -2 to 2.
        /// </summary>
        const int brightnessOffset = 2;
        private int brightness;
        
        public void SetBrightNess(int level)
        {
            // Level 4 gives 2 and level 0 gives -2. Level 5 would give 3 and is rejected before
            // anything is stored or applied.
            var setLevel = level - brightnessOffset;
            if (setLevel < -brightnessOffset || setLevel > brightnessOffset)
            {
                return;
            }
            brightness = setLevel;
            SystemConfig.SetBrightness(setLevel);
        }

        #endregion
        
        #region callbacks

        // 閉じる
        public void Close(int id)
        {
            // Both Close overloads ignore their argument and exist to fit the signatures of the
            // two cancel events.
            MenuClose();
        }

        // 閉じる
        public void Close(MenuCursorTarget target)
        {
            MenuClose();
        }
        
        #endregion
        
        #region 言語変更

        /// <summary>
        /// Every label is looked up again by key from the message master, so text follows whatever
        /// language that master currently holds.
        /// </summary>
        public override void MenuChangeLanguage(Master.Language lang)
        {
            _menuTitle.text = MasterManager.MessageTexts.Find("OPTION_DISPLAY_TITLE").Text;
            _menuSubTitle.text = MasterManager.MessageTexts.Find("OPTION_DISPLAY_SUB_TITLE").Text;
            _brightnessTitle.text = MasterManager.MessageTexts.Find("OPTION_DISPLAY_BRIGHTNESS").Text;
            _resolutionTitle.text = MasterManager.MessageTexts.Find("OPTION_DISPLAY_RESOLUTION").Text;
            _screenModeTitle.text = MasterManager.MessageTexts.Find("OPTION_DISPLAY_SCREEN_MODE").Text;
            // The first text goes to the full-screen choice and the second to the window choice.
            _screenModePlate.SetValuText(
                MasterManager.MessageTexts.Find("OPTION_DISPLAY_FULLSCREEN").Text,
                MasterManager.MessageTexts.Find("OPTION_DISPLAY_WINDOW").Text
                );
        }

        #endregion


        #region MenuSequence
        /// <summary>
        /// Listeners are wired here, before MenuStart fills the controls.
        /// </summary>
        public override void MenuInitualize()
        {
            Initialize();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
            // none
        }

        public override void MenuStart()
        {
            MenuManager.Instance.OpenButtonGuide();
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
            MenuManager.Instance.UpdateButtonGuide();
            StartDisplaySettingsMenu();
            // Called after the controls are set, so input starts against the current values.
            CheckInput();
            MenuManager.Instance.MenuSequenceNext(this);
        }
                
        public override void MenuUpdate()
        {
            base.MenuUpdate();
        }

        public override void MenuEnd()
        {
            // The cursor lock is released before the sequence moves past the end step.
            ReleaseCursorLock();
            MenuManager.Instance.MenuSequenceNext(this);
        }
        
        public override void MenuFinish()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
        
        #endregion
    }
}
