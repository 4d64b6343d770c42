/*
 * Runs the title screen: it waits until master data and any save data are ready, builds the lists
 * of menu panels, fades in, and then hands input to the shared MenuCursor, whose targets call the
 * public On* handlers. ChangeMenu and ChangeMenu_Option hide every panel in the title list or the
 * option list and then show the requested one, so InitTitleMain must fill both lists before any
 * handler runs. Option handlers write each setting through GameManager and copy it into an
 * Animator parameter so the widget matches the stored value. Leaving a panel through
 * OnCancelWithSystemSave may start a system save, and the menu switch waits until that save
 * finishes. The button-guide section turns a guide type into the contents of six ButtonGuide
 * slots.
 */
using System.Collections;
using System.Collections.Generic;

using Cinemachine;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Pritavex.Core;
using Pritavex.Map;
using Pritavex.Master;
using Pritavex.UI.MainMenu;

namespace Pritavex.UI
{
    public class TitleController : MonoBehaviour
    {
        /// <summary>
        /// Both waits are checked again every frame. Initialisation and the fade therefore never
        /// run before master data has loaded and, when a save exists, before SaveManager reports
        /// ready. With no save data the second condition holds at once.
        /// </summary>
        private IEnumerator Start()
        {
            // マスターデータの読み込みまで待つ.
            yield return new WaitUntil(() => Singleton<MasterManager>.Instance != null && Singleton<MasterManager>.Instance.IsCompleted);

            // セーブデータがある場合はセーブ/ロードデータが準備できるまで待つ.
            // セーブデータがない場合は初期化済みなので処理しない.
            yield return new WaitUntil(() => !SaveManager.IsSaveDataPresence() || SaveManager.IsReady());

            // タイトルメインの初期化.
            this.InitTitleMain();

            FieldController.InitPostEffectSettings();

            // The scene fade is started without waiting for it. The coroutine then waits on
            // FadeSystem's 2-second fade-in, so the cursor is placed only after that fade ends.
            SceneFadeManager.FadeIn();
            yield return Singleton<FadeSystem>.Instance.FadeIn(2f);

            Singleton<MenuCursor>.Instance.ResetCurrent(_initialCursorPosition);

            // The command guide singleton may be absent here, hence the null check. It is forced
            // hidden while the title is shown and released again in OnDisable.
            if (Singleton<FieldCommandGuide>.Instance != null){
                Singleton<FieldCommandGuide>.Instance.ForceHidden = true;
            }
            // Automatic button sounds start off on the title. The sub-menu handlers turn them on,
            // and ChangeMenu turns them off again when it returns to the panel named "Main".
            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(false);
 
       }
        /// <summary>
        /// Undoes the ForceHidden set in Start, with the same null check, so the guide can appear
        /// once this object is disabled.
        /// </summary>
        private void OnDisable(){
            if (Singleton<FieldCommandGuide>.Instance != null){
                Singleton<FieldCommandGuide>.Instance.ForceHidden = false;
            }
        }

        [SerializeField]
        private MenuCursorTarget _initialCursorPosition;

        #region Title Main

        // すべてのメニューリスト.
        [SerializeField]
        private GameObject _title;
        [SerializeField]
        private GameObject _main;
        [SerializeField]
        private GameObject _load;
        [SerializeField]
        private GameObject _option;
        [SerializeField]
        private GameObject _titleLanguage;
        [SerializeField]
        private GameObject _quitGame;
        [SerializeField]
        private GameObject _optionMain;
        [SerializeField]
        private GameObject _optionGamePlay;
        [SerializeField]
        private GameObject _optionDisplay;
        [SerializeField]
        private GameObject _optionAudio;
        [SerializeField]
        private GameObject _optionController;
        [SerializeField]
        private GameObject _optionControllerImagePS4;
        [SerializeField]
        private GameObject _optionControllerImageNintendoSwitch;
        /// <summary>
        /// These hold the active state of the two controller images as set up in the scene,
        /// captured once in InitTitleMain. OnCancel_Option hides both images and
        /// OnOption_Controller restores these values.
        /// </summary>
        private bool _controllerImagePS4Active;
        private bool _controllerImageNintendoSwitchActive;

        /// <summary>
        /// ChangeMenu toggles these panels. The list includes _modeSelect, so mode select is
        /// handled as a title-level panel.
        /// </summary>
        private List<GameObject> _allTitleMenuList;
        private List<GameObject> _allOptionMenuList;

        // タイトルメインの初期化.
        private void InitTitleMain(){
            // ChangeMenu and ChangeMenu_Option loop over these lists. Until this runs the lists
            // are null, and a foreach over null throws, so no menu change may happen first.
            _allTitleMenuList = new List<GameObject>();
            _allTitleMenuList.Add(_title);
            _allTitleMenuList.Add(_main);
            _allTitleMenuList.Add(_load);
            _allTitleMenuList.Add(_option);
            _allTitleMenuList.Add(_titleLanguage);
            _allTitleMenuList.Add(_quitGame);
            _allTitleMenuList.Add(_modeSelect);

            _allOptionMenuList = new List<GameObject>();
            _allOptionMenuList.Add(_optionMain);
            _allOptionMenuList.Add(_optionGamePlay);
            _allOptionMenuList.Add(_optionDisplay);
            _allOptionMenuList.Add(_optionAudio);
            _allOptionMenuList.Add(_optionController);

            // Captured before anything in this class deactivates the images, so the values reflect
            // the scene setup.
            _controllerImagePS4Active = _optionControllerImagePS4.activeSelf;
            _controllerImageNintendoSwitchActive = _optionControllerImageNintendoSwitch.activeSelf;

            // _currentButtonGuideType starts at the enum's first member, CANCEL_ONLY. NONE
            // therefore differs from it, and this call always applies and clears all six slots.
            this.SetButtonGuide(ButtonGuideType.NONE);
        }

        [SerializeField]
        private MenuCursorTarget _titleMainDefaultCursorTarget;

        [SerializeField]
        private MenuCursorTarget _continueCursorTarget;
        [SerializeField]
        private MenuCursorTarget _loadCursorTarget;
        [SerializeField]
        private MenuCursorTarget _newGameCursorTarget;
        [SerializeField]
        private MenuCursorTarget _optionCursorTarget;
        [SerializeField]
        private MenuCursorTarget _quitGameCursorTarget;

        public void OnTitle()
        {
            // The save-present flag decides both the first cursor target and which entries are
            // visible.
            var current = Pritavex.Core.SaveManager.IsSaveDataPresence();

            MenuCursorTarget next;

            AkSoundEngine.PostEvent("Play_Decide", Singleton<CamController>.Instance.Camera.gameObject);

            // With a save, the cursor starts on Continue, Continue's Up goes to Option and New
            // Game's Up goes to Load. Without one, it starts on New Game, and New Game and Option
            // are linked Up and Down directly, skipping the hidden entries.
            if (current){
                next = _continueCursorTarget;
                _continueCursorTarget.Up = _optionCursorTarget;
                _newGameCursorTarget.Up = _loadCursorTarget;
            } else {
                next = _newGameCursorTarget;
                _newGameCursorTarget.Up = _optionCursorTarget;
                _optionCursorTarget.Down = _newGameCursorTarget;
            }
            // Continue and Load stay active only while save data exists.
            _continueCursorTarget.gameObject.SetActive(current);
            _loadCursorTarget.gameObject.SetActive(current);

            this.ChangeMenu(_main);

            // The cursor is reset onto the entry chosen above only after _main has been shown.
            Singleton<MenuCursor>.Instance.ResetCurrent(next);
        }

        [SerializeField]
        private MenuCursorTarget _cursorLoad;
        [SerializeField]
        private Animator _animatorLoad;

        public void OnContinue()
        {
            AkSoundEngine.PostEvent("Play_Load", Singleton<CamController>.Instance.Camera.gameObject);

            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);    // サウンド再設定
            // -1 means no slot has been found yet. latestDate starts at DateTime.MinValue so that
            // any real header time beats it.
            int latestSaveSlot = -1;
            bool dlcStatus = false;
            System.DateTime latestDate = System.DateTime.MinValue;
            
            // Checks slots 0 through 9 and skips any slot whose header is null.
            for(int i = 0; i < 10; i++){
                SaveManager.SaveDataHeader header = SaveManager.GetSaveDataHeader(i);
                if (header != null){
                    // The comparison is strict, so when two slots share the newest time the lower
                    // slot number wins. dlcStatus always comes from the header of the slot that
                    // won.
                    if(header.m_time > latestDate){
                        latestDate = header.m_time;
                        latestSaveSlot = i;
                        dlcStatus = header.CheckDLC();
                    }
                }
            }

            // If no header was found, nothing happens beyond the sound already posted.
            if (latestSaveSlot != -1){
                // When the newest save fails CheckDLC, a popup with the master message is opened
                // under the GameObject named "TitleMain" and no loading happens.
                if(!dlcStatus){
                     MmMessageText.Param param = MasterManager.Instance.MessageTexts.Find("MSGID_SAVEDATA_DISABLE_BY_DLC");
                     GameObject wrappedOrigParent = GameObject.Find("TitleMain");
                     PopupDialog.Open(param.TextSelectLanguage, true, wrappedOrigParent);
                }else{
                    // The cursor is cleared before GameManager starts loading the chosen slot.
                    Singleton<MenuCursor>.Instance.ResetCurrent(null);
                    Singleton<GameManager>.Instance.InitializeWithSaveData(latestSaveSlot);
                }
            }    

        }



        [SerializeField]
        private MenuCursorTarget _cursorReverseCameraYAxisFlag;
        [SerializeField]
        private Animator _animatorReverseCameraYAxisFlag;
    

        public void OnLoad(){

            AkSoundEngine.PostEvent("Play_Decide", Singleton<CamController>.Instance.Camera.gameObject);

            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);    // サウンド再設定.

            this.SetButtonGuide_CANCEL_DECISION();

            // The save/load panel's content is refreshed before the panel is shown.
            _load.GetComponent<MenuSaveLoad>().RefreshContent(false);

            this.ChangeMenu(_load);
        }

        [SerializeField]
        private GameObject _modeSelect;

        public void OnNewGame(){
              AkSoundEngine.PostEvent("Play_NewGameStart", Singleton<CamController>.Instance.Camera.gameObject);
              
            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);    // サウンド再設定.
              AkSoundEngine.PostEvent("Play_NewGameStart", Singleton<CamController>.Instance.Camera.gameObject);

           
            Singleton<MenuCursor>.Instance.ResetCurrent(null);
            // If the highest selectable difficulty is still NORMAL, mode select is skipped: the
            // cursor is cleared, a new game is initialised and the map jumps to "OP" / "OP_0010".
            // Otherwise the mode-select panel is shown instead.
            if(GameManager.Instance.systemSaveData._selectMaxDifficulty == GameManager.SaveData.Difficulty.NORMAL){
                 Singleton<MenuCursor>.Instance.ResetCurrent(null);
                Singleton<GameManager>.Instance.InitializeAsNewGame();
                MapJumpManager.Instance.Jump("OP", "OP_0010");
                return;
            }
            this.ChangeMenu(_modeSelect);

        }

        [SerializeField]
        private MenuCursorTarget _cursorMessageSpeed;
        [SerializeField]
        private Animator _animatorMessageSpeed;
        [SerializeField]
        private MenuCursorTarget _cursorDifficulty;
        [SerializeField]
        private Animator _animatorDifficulty;

        [SerializeField]
        private MenuCursorTarget _cursorReverseCameraXAxisFlag;
        [SerializeField]
        private Animator _animatorReverseCameraXAxisFlag;

        [SerializeField]
        private MenuCursorTarget _cursorResolution;
        [SerializeField]
        private Animator _animatorResolution;
        [SerializeField]
        private MenuCursorTarget _cursorBrightness;
        [SerializeField]
        private Animator _animatorBrightness;
        [SerializeField]
        private MenuCursorTarget _cursorSound;
        [SerializeField]
        private Animator _animatorSound;
        [SerializeField]
        private MenuCursorTarget _cursorBgmVolume;
        [SerializeField]
        private Animator _animatorBgmVolume;
        [SerializeField]
        private MenuCursorTarget _cursorSeVolume;
        [SerializeField]
        private Animator _animatorSeVolume;
        [SerializeField]
        private MenuCursorTarget _cursorVoiceVolume;
        [SerializeField]
        private Animator _animatorVoiceVolume;


        public void OnOption()
        {
            // The option list is switched to its main page first, and then the title list shows
            // the option panel. The panel therefore always opens on the main page, whatever
            // sub-page was last visible.
            AkSoundEngine.PostEvent("Play_Decide", Singleton<CamController>.Instance.Camera.gameObject);

            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);    // サウンド再設定.
            // Option画面表示.
            this.ChangeMenu_Option(_optionMain);
            // マーカーが表示されているメニューリストを非表示にする
            this.ChangeMenu(_option);
        }

        public void OnLanguage()
        {
            // Option画面言語表示
            this.ChangeMenu(_titleLanguage);
            
        }

        public void OnQuitGame()
        {
            // quit画面表示.
            this.ChangeMenu(_quitGame);
           
        }

        public void OnOption_GamePlay()
        {
            // Each option page switches the option list first and then pushes the stored values
            // into its Animators, so the widgets show the current settings.
            this.ChangeMenu_Option(_optionGamePlay);

            // 初期値反映.
            _animatorMessageSpeed.SetInteger("Level", Singleton<GameManager>.Instance.MessageSpeed);

            _animatorDifficulty.SetInteger("Level", (int)Singleton<GameManager>.Instance.Difficulty);
        }

        public void OnOption_Display()
        {
            this.ChangeMenu_Option(_optionDisplay);

            // 初期値反映.
            _animatorReverseCameraYAxisFlag.SetBool("Onoff", Singleton<GameManager>.Instance.ReverseCameraYAxisFlag);
            _animatorReverseCameraXAxisFlag.SetBool("Onoff", Singleton<GameManager>.Instance.ReverseCameraXAxisFlag);

            _animatorResolution.SetInteger("Level", (int)Singleton<GameManager>.Instance.Resolution);

            // Brightness is stored in the range -2 to 2, but the Animator level runs from 0 to 4.
            // For example, a brightness of -1 is shown as level 1.
            _animatorBrightness.SetInteger("Level", Singleton<GameManager>.Instance.Brightness + 2);
        }

        public void OnOption_Audio()
        {
            this.ChangeMenu_Option(_optionAudio);

            // 初期値反映.
            _animatorBgmVolume.SetInteger("Level", (int)UiUtils.GetVolumeLevel(Singleton<GameManager>.Instance.BgmVolume));
            _animatorSeVolume.SetInteger("Level", (int)UiUtils.GetVolumeLevel(Singleton<GameManager>.Instance.SeVolume));
            _animatorVoiceVolume.SetInteger("Level", (int)UiUtils.GetVolumeLevel(Singleton<GameManager>.Instance.VoiceVolume));
        }

        public void OnOption_Controller()
        {
            this.ChangeMenu_Option(_optionController);
            // Restores the visibility captured in InitTitleMain, which OnCancel_Option may have
            // turned off.
            _optionControllerImagePS4.SetActive(_controllerImagePS4Active);
            _optionControllerImageNintendoSwitch.SetActive(_controllerImageNintendoSwitchActive);
        }

        // クレジット.

        public void OnOption_Credits()
        {
            // The current cursor position is entered and pushed onto the move history before the
            // cursor is cleared. The completion callback pops that history and moves back, so the
            // push and the pop form a pair around the staff roll.
            Singleton<MenuCursor>.Instance.MoveInto(Singleton<MenuCursor>.Instance.Current);
            Singleton<MenuCursor>.Instance.MoveHistoryPush();
            Singleton<MenuCursor>.Instance.ResetCurrent(null);
            // The guide is cleared and the option main page is hidden while the staff roll is on
            // screen.
            this.SetButtonGuide(ButtonGuideType.NONE);
            _optionMain.SetActive(false);

            StartCoroutine(OpenStaffRollCoroutine(() =>
            {
                // Runs only after the staff roll reports it has finished. It shows the option page
                // again before restoring the cursor.
                _optionMain.SetActive(true);

                Singleton<MenuCursor>.Instance.MoveHistoryPop();
                Singleton<MenuCursor>.Instance.MoveBack();
            }));
        }

        private IEnumerator OpenStaffRollCoroutine(UnityEngine.Events.UnityAction completed)
        {
            // The staff roll speed is read from the constant "STAFFROLL_PROGRESS_SPEED_FAKE" and
            // passed to StaffRoll.Open.
            var staffRollVelocity = Const.Get("STAFFROLL_PROGRESS_SPEED_FAKE");
            var staffRoll = UI.MainMenu.StaffRoll.Open(staffRollVelocity, false);
            staffRoll.StartStaffRoll();

            // IsFinish is checked every frame. The staff roll object is destroyed before the
            // callback runs.
            yield return new WaitUntil(() => staffRoll.IsFinish());

            // 終了処理.
            Destroy(staffRoll.gameObject);

            completed.Invoke();
        }


        #endregion

#region ---- OnClick ----

        private void ChangeMenu_Option(GameObject menu)
        {
            // Hides every option page and then shows the one requested. The requested menu is
            // expected to be one of these pages or a panel shown alongside them.
            foreach (var list in _allOptionMenuList){
                list.SetActive(false);
            }
            menu.SetActive(true);
        }

        // セーブデータ がロード（書き込み）完了するまでまで待つ.
        private IEnumerator WaitSystemSave(GameObject menu)
        {
            // セーブ中は別の処理を行わない.
            yield return new WaitWhile(() => SaveManager.IsCurrentSaveLoad());
            
            // Reached only once SaveManager no longer reports a save or load in progress. Only
            // then does the panel switch and the cursor move back.
            this.ChangeMenu(menu);
            Singleton<MenuCursor>.Instance.MoveBack();
        }
        
        // セーブデータを書き込みしてメニューを閉じる.
        public void OnCancelWithSystemSave(GameObject menu)
        {
            // すでにセーブ/ロード中でも念のため呼び出しておく.
            if (GameManager.Instance.IsSystemSaveDataChange()){
                // A system save is started only when GameManager reports changed system data. The
                // wait coroutine is started in every case, so the menu still changes after any
                // save or load that is already running finishes.
                SaveManager.SystemSave();
            }

            StartCoroutine(this.WaitSystemSave(menu));
        }

        public void OnCancel(GameObject menu)
        {
            // Unlike OnCancelWithSystemSave, this switches the panel and moves the cursor back at
            // once, without saving.
            this.ChangeMenu(menu);
            Singleton<MenuCursor>.Instance.MoveBack();
        }

        private void ChangeMenu(GameObject menu)
        {
            // Returning to the panel named "Main" turns automatic button sounds off again,
            // matching the state set in Start.
            if (menu.name == "Main")
            {
                Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(false);    // サウンド再設定
            }
            foreach ( var list in _allTitleMenuList){
                list.SetActive(false);
            }
            menu.SetActive(true);

        }

        public void OnOption_GamePlay_MessageSpeed(int addValue)
        {
            // The speed range is 0 to 4. A value that would step past either end is clamped back.
            int value = GameManager.Instance.MessageSpeed + addValue;

            // For example, at speed 0 an addValue of -1 gives -1, which is clamped to 0; at speed
            // 4 an addValue of +1 gives 5, which is clamped to 4. Any other result is used as it
            // is.
            if ((addValue == -1 && value == -1) || (addValue == 1 && value == 5))
            {
                value = Mathf.Clamp(value, 0, 4);
            }

            GameManager.Instance.ConfigMessageSpeed(value);
            _animatorMessageSpeed.SetInteger("Level", value);

                AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        public void OnOption_GamePlay_Difficulty(int addValue)
        {
            int value = ((int)GameManager.Instance.Difficulty) + addValue;
            // Values outside 0 to 4 return early, so at either end the setting, the Animator and
            // the cursor sound are all left unchanged.
            if (value < 0 || value > 4) return;
            GameManager.Instance.ConfigDifficulty((GameManager.SaveData.Difficulty)value);
            _animatorDifficulty.SetInteger("Level", value);
                AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        public void OnOption_GamePlay_GameMode()
        {
        }

        public void OnOption_Display_CameraY(bool onoff)
        {
            GameManager.Instance.ConfigReverseCameraYAxisFlag(onoff);
            _animatorReverseCameraYAxisFlag.SetBool("Onoff", onoff);
            AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        public void OnOption_Display_CameraX(bool onoff)
        {
            GameManager.Instance.ConfigReverseCameraXAxisFlag(onoff);
            _animatorReverseCameraXAxisFlag.SetBool("Onoff", onoff);
            AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        public void OnOption_Display_Resolution(int addValue)
        {
            int value = ((int)GameManager.Instance.Resolution) + addValue;
            // Same bounds as difficulty: the resolution index must stay within 0 to 4, otherwise
            // nothing is changed and no sound plays.
            if (value < 0 || value > 4) return;
            GameManager.Instance.ConfigResolution((GameManager.SystemSaveData.Resolution)value);
                _animatorResolution.SetInteger("Level", value);
                AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        public void OnOption_Display_Brightness(int addValue)
        {
            int value = GameManager.Instance.Brightness + addValue;
            // Brightness steps are limited to -2 through 2. The Animator level below adds 2, so it
            // runs from 0 to 4.
            if (value < -2 || value > 2)
                return;
            GameManager.Instance.ConfigBrightness(value);

                _animatorBrightness.SetInteger("Level", value + 2);
                AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        public void OnOption_Audio_Sound(bool onoff)
        {
            _animatorSound.SetBool("Onoff", onoff);
                AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        public void OnOption_Audio_BGM(int addValue)
        {
            // The stored volume is turned into a level, stepped by addValue through
            // GetVolumeLevelAdd, and turned back into a volume value for GameManager. The Animator
            // receives the stepped level.
            var valueLevel = UiUtils.GetVolumeLevelAdd(UiUtils.GetVolumeLevel(GameManager.Instance.BgmVolume), addValue);
            GameManager.Instance.ConfigBgmVolume(UiUtils.GetVolumeValue(valueLevel));
            _animatorBgmVolume.SetInteger("Level", (int)valueLevel);
                AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        public void OnOption_Audio_SE(int addValue)
        {
            var valueLevel = UiUtils.GetVolumeLevelAdd(UiUtils.GetVolumeLevel(GameManager.Instance.SeVolume), addValue);
            GameManager.Instance.ConfigSeVolume(UiUtils.GetVolumeValue(valueLevel));
            _animatorSeVolume.SetInteger("Level", (int)valueLevel);
                AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
        }

        public void OnOption_Audio_Voice(int addValue)
        {
            var valueLevel = UiUtils.GetVolumeLevelAdd(UiUtils.GetVolumeLevel(GameManager.Instance.VoiceVolume), addValue);
            GameManager.Instance.ConfigVoiceVolume(UiUtils.GetVolumeValue(valueLevel));
            _animatorVoiceVolume.SetInteger("Level", (int)valueLevel);
                AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);

            string se;
            // The integer overload of Random.Range excludes its upper bound, so 0 to 5 pick one of
            // the six voice events. Each voice-volume change thus plays a sample at the new
            // volume.
            switch (UnityEngine.Random.Range(0, 6))
            {
                case 0: se = "V_sys_9900_0010"; break;
                case 1: se = "V_sys_9900_0020"; break;
                case 2: se = "V_sys_9900_0030"; break;
                case 3: se = "V_sys_9900_0040"; break;
                case 4: se = "V_sys_9900_0050"; break;
                case 5: se = "V_sys_9900_0060"; break;
                default: se = "V_sys_9900_0010"; break;
            }
            AkSoundEngine.PostEvent(se, Singleton<CamController>.Instance.Camera.gameObject);

        }

        public void OnCancel_Option(GameObject menu)
        {
            // Both controller images are hidden when leaving an option page. OnOption_Controller
            // brings them back from the captured values.
            _optionControllerImagePS4.SetActive(false);
            _optionControllerImageNintendoSwitch.SetActive(false);
            this.ChangeMenu_Option(menu);
            Singleton<MenuCursor>.Instance.MoveBack();
        }

#endregion ---- OnClick ----


#region ---- ButtonGuide ----

        /// <summary>
        /// Chooses which of the first two guide slots are used. NONE clears them all.
        /// </summary>
        public enum ButtonGuideType
        {
            CANCEL_ONLY,
            DECISION_ONLY,
            CANCEL_DECISION,
            NONE,
        }

        public enum ButtonGuideMessage
        {
            DECISION,
            RETURN,
        }

        /// <summary>
        /// Holds the last type applied, so SetButtonGuide can skip a request that matches it.
        /// </summary>
        private ButtonGuideType _currentButtonGuideType;

        [SerializeField]
        private ButtonGuide _buttonGuide;

        /// <summary>
        /// This is a field initializer, so both texts are looked up through TextUtils.GetMessage
        /// once, when the component is constructed, not each time the guide changes.
        /// </summary>
        private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
        {
            { ButtonGuideMessage.DECISION, Pritavex.Core.TextUtils.GetMessage("ui_000_00_0086") },
            { ButtonGuideMessage.RETURN  , Pritavex.Core.TextUtils.GetMessage("ui_000_00_0087") },
        };

        public void SetButtonGuide_CANCEL_DECISION()
        {
            SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
        }

        public void SetButtonGuide_CANCEL_ONLY()
        {
            SetButtonGuide(ButtonGuideType.CANCEL_ONLY);
        }


        public void SetButtonGuide_DECISION_ONLY()
        {
            SetButtonGuide(ButtonGuideType.DECISION_ONLY);
        }

        private void SetButtonGuide(ButtonGuideType type)
        {
            // A request matching the current type returns early and rewrites no slots.
            if (_currentButtonGuideType == type)
            {
                return;
            }

            _currentButtonGuideType = type;

            switch (this._currentButtonGuideType)
            {
                case ButtonGuideType.CANCEL_ONLY:
                    // Slots 0 to 5 are always all written. Used slots get text and an icon type,
                    // and unused slots are switched off with empty strings. With both labels
                    // shown, RETURN with TYPE_B is in slot 0 and DECISION with TYPE_A is in slot
                    // 1.
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.RETURN], UiUtils.IconType.TYPE_B, false);
                    _buttonGuide.InitializeElement(1, false, "", "", false);
                    _buttonGuide.InitializeElement(2, false, "", "", false);
                    _buttonGuide.InitializeElement(3, false, "", "", false);
                    _buttonGuide.InitializeElement(4, false, "", "", false);
                    _buttonGuide.InitializeElement(5, false, "", "", false);
                    break;
                case ButtonGuideType.DECISION_ONLY:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A, false);
                    _buttonGuide.InitializeElement(1, false, "", "", false);
                    _buttonGuide.InitializeElement(2, false, "", "", false);
                    _buttonGuide.InitializeElement(3, false, "", "", false);
                    _buttonGuide.InitializeElement(4, false, "", "", false);
                    _buttonGuide.InitializeElement(5, false, "", "", false);
                    break;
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
                default:
                    break;
            }
        }
#endregion ---- ButtonGuide ----
    }
}
