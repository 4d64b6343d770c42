/*
 * A system menu built from a prefab under a given root. Open instantiates it and stores it in a
 * static slot, then locks player control; OnDestroy releases that lock. Init builds the page lists
 * and places the menu cursor. ChangeMenu and ChangeMenu_Option move between pages: each hides
 * every page in its list and then shows one. The public On handlers write settings into
 * GameManager, show them on animators through the "Level" or "Onoff" parameters and post a cursor
 * sound. Update turns left/right input into single -1/+1 steps and routes them to the display or
 * audio handler whose row holds the cursor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Core;
using Pritavex.UI.MainMenu;
using TMPro;

namespace Pritavex.UI.SystemMenu
{
  /// <summary>
  /// Inherits _canvasGroup, _menuRoot, _onHideComplete and HideMenu from MenuBase. Open sets the
  /// first three before Init runs.
  /// </summary>
  public class SystemMenu : MenuBase
  {
    // 静的なインスタンス
    private static SystemMenu _instance;

    /**************************************/

    // 各メニュー
    [SerializeField] private GameObject _main;
    /// <summary>
    /// These five pages are the members of _allTitleMenuList. Any page passed to ChangeMenu is
    /// shown after all five are hidden.
    /// </summary>
    [SerializeField] private GameObject _quitGame;
    [SerializeField] private GameObject _tutorial;
    [SerializeField] private GameObject _option;
    [SerializeField] private GameObject _saveload;

    // オプションメニュー
    [SerializeField] private GameObject _optionMain;
    [SerializeField] private GameObject _optionGamePlay;
    [SerializeField] private GameObject _optionDisplay;
    [SerializeField] private GameObject _optionAudio;
    [SerializeField] private GameObject _optionController;

    /// <summary>
    /// Their starting active state comes from the prefab. Init records it, and OnOption_Controller
    /// restores it because OnCancel_Option turns both images off.
    /// </summary>
    [SerializeField] private GameObject _optionControllerImageNintendoSwitch;
    [SerializeField] private GameObject _optionControllerImagePS4;

    [SerializeField] private SystemMenuTutorial _systemMenuTutorial;

    /// <summary>
    /// Both lists are filled in Init, so ChangeMenu and ChangeMenu_Option must not run before Init.
    /// </summary>
    private List<GameObject> _allTitleMenuList;
    private List<GameObject> _allOptionMenuList;

    [SerializeField] private MenuCursorTarget _cursorMessageSpeed;
    [SerializeField] private Animator _animatorMessageSpeed;
    [SerializeField] private MenuCursorTarget _cursorDifficulty;
    [SerializeField] private Animator _animatorDifficulty;
    [SerializeField] private MenuCursorTarget _cursorVisual;
    [SerializeField] private Animator _animatorVisual;

    [SerializeField] private TextMeshProUGUI _optionGameModeText;
    [SerializeField] private GameObject _objectGameMode;

    [SerializeField] private GameObject[] _objectDifficultys;

    [SerializeField] private MenuCursorTarget _cursorReverseCameraYAxisFlag;
    [SerializeField] private Animator _animatorReverseCameraYAxisFlag;
    [SerializeField] private MenuCursorTarget _cursorReverseCameraXAxisFlag;
    [SerializeField] private Animator _animatorReverseCameraXAxisFlag;
    [SerializeField] private MenuCursorTarget _cursorResolution;
    [SerializeField] private Animator _animatorResolution;
    [SerializeField] private MenuCursorTarget _cursorBrightness;
    [SerializeField] private Animator _animatorBrightness;

    [SerializeField] private MenuCursorTarget _cursorSound;
    [SerializeField] private Animator _animatorSound;
    [SerializeField] private MenuCursorTarget _cursorBgmVolume;
    [SerializeField] private Animator _animatorBgmVolume;
    [SerializeField] private MenuCursorTarget _cursorSeVolume;
    [SerializeField] private Animator _animatorSeVolume;
    [SerializeField] private MenuCursorTarget _cursorVoiceVolume;
    [SerializeField] private Animator _animatorVoiceVolume;

    /// <summary>
    /// The row the cursor lands on when the menu first opens.
    /// </summary>
    [SerializeField] private MenuCursorTarget _titleMainDefaultCursorTarget;

    [SerializeField] private ButtonGuide _buttonGuide;

    /**************************************/

    public enum ButtonGuideMessage
    {
      DECISION = 0,
      RETURN,
    };

    /// <summary>
    /// Its enum values start at CANCEL_ONLY = 0, which is the default of _currentButtonGuideType.
    /// </summary>
    public enum ButtonGuideType
    {
      CANCEL_ONLY,
      CANCEL_DECISION,
      NONE
    };

    /// <summary>
    /// Holds the guide type last drawn, so SetButtonGuide can skip redrawing the same type. Before
    /// any call it reads CANCEL_ONLY, so a first request for CANCEL_ONLY would draw nothing.
    /// </summary>
    private ButtonGuideType _currentButtonGuideType;

    private bool _controllerImagePS4Active;
    private bool _controllerImageNintendoSwitchActive;

    /**************************************/

    [SerializeField] private MenuCursorTarget _quitGameDummy;

    /// <summary>
    /// Set once OnOption_QuitGame starts returning to the title. After that, OnCancel and further
    /// quit requests do nothing.
    /// </summary>
    private bool _returnToTitle;

    /// <summary>
    /// Filled in the constructor, so the RETURN and DECISION labels exist before any SetButtonGuide
    /// call that reads them.
    /// </summary>
    private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary;

    /**************************************/

    public static SystemMenu Open(Transform root, UnityAction callback = null)
    {
      // インスタンスを作成
      MenuCursor.Instance.LockUserInput();
      // Every call replaces the static _instance. User input stays locked from just before this
      // line until the menu is built and the cursor is placed.
      GameObject sub = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/SystemMenu"), root);
      _instance = sub.GetComponent<SystemMenu>();
      // The canvas starts fully transparent.
      _instance._canvasGroup.alpha = 0.0f;
      _instance._menuRoot = root;
      _instance._onHideComplete = callback;
      _instance.Init();
      // Player control stays locked for the menu's lifetime. OnDestroy unlocks it.
      CamController.Instance.LockPlayerControl();
      MenuCursor.Instance.UnlockUserInput();
      return _instance;
    }

    /// <summary>
    /// The lists must be built before MenuIn and before any page change. The cursor is placed last,
    /// after the pages exist.
    /// </summary>
    private void Init()
    {
      // The stored type starts at CANCEL_ONLY, so this NONE request does pass the equality check
      // and clears all six guide slots.
      SetButtonGuide(ButtonGuideType.NONE);

      _allTitleMenuList = new List<GameObject>();
      _allTitleMenuList.Add(_main);
      _allTitleMenuList.Add(_quitGame);
      _allTitleMenuList.Add(_tutorial);
      _allTitleMenuList.Add(_option);
      _allTitleMenuList.Add(_saveload);

      _allOptionMenuList = new List<GameObject>();
      _allOptionMenuList.Add(_optionMain);
      _allOptionMenuList.Add(_optionGamePlay);
      _allOptionMenuList.Add(_optionDisplay);
      _allOptionMenuList.Add(_optionAudio);
      _allOptionMenuList.Add(_optionController);

      _returnToTitle = false;

      // Records how the prefab set up the two controller images, before any handler changes them.
      _controllerImagePS4Active = _optionControllerImagePS4.activeSelf;
      _controllerImageNintendoSwitchActive = _optionControllerImageNintendoSwitch.activeSelf;

      MenuIn();

      // キーボードアサインのままゲーム開始すると
      // スティック入力のカーソル移動だがキーボードアサインはカーソルインジケータ表示が消えるなど
      // 問題があるので、新規にゲームを開始したときはスティック入力でのカーソル表示になるよう、初期値最適化する
      if (MenuCursor.Instance.Current)
      {
        MenuCursor.Instance.MoveInto(_titleMainDefaultCursorTarget); //最初のカーソルの初期位置を確定
      }
      else
      {
        MenuCursor.Instance.ResetCurrent(_titleMainDefaultCursorTarget); //最初のカーソルの初期位置が未確定なので確定する。
      }
    }

    // スティックを倒していないときはtrueにする
    // スティックの入力が1回のみになるよう、"_isStickNeutralRequired"で制御
    private const float GET_AXIS_EFFECTIVE_ANGLE = 0.5f;
    /// <summary>
    /// Latch for the analog stick. It is set when a tilt produces a step and cleared only when both
    /// axes return inside (-0.5, 0.5).
    /// </summary>
    private bool _isStickNeutralRequired = false;

    /// <summary>
    /// Example: holding the stick at -0.8 gives one -1 step. The latch then blocks further steps
    /// until the stick recentres. Button presses ignore the latch because GetButtonDown fires only
    /// once per press.
    /// </summary>
    private void Update()
    {
      // スティックの軸方向を動かしていないときフラグをfalseにする
      if (_isStickNeutralRequired && Input.GetAxis("Move Horizontal") < GET_AXIS_EFFECTIVE_ANGLE &&
        Input.GetAxis("Move Horizontal") > -GET_AXIS_EFFECTIVE_ANGLE &&
        Input.GetAxis("Move Vertical") < GET_AXIS_EFFECTIVE_ANGLE &&
        Input.GetAxis("Move Vertical") > -GET_AXIS_EFFECTIVE_ANGLE)
      {
        _isStickNeutralRequired = false;
      }

      // -1 for left, +1 for right, 0 for no step. Left is checked first, so it wins if both happen
      // in one frame.
      int isPush = 0;

      // 左入力
      if (Input.GetButtonDown("Cursor Left") ||
        (Input.GetAxis("Move Horizontal") < -GET_AXIS_EFFECTIVE_ANGLE &&
        !_isStickNeutralRequired))
      {
        // A left button press also sets the latch. A stick already tilted past the threshold then
        // gives no step until it recentres.
        isPush = -1;
        _isStickNeutralRequired = true;
      }

      // 右入力
      else if (Input.GetButtonDown("Cursor Right") ||
        (Input.GetAxis("Move Horizontal") > GET_AXIS_EFFECTIVE_ANGLE &&
        !_isStickNeutralRequired))
      {
        isPush = 1;
        _isStickNeutralRequired = true;
      }

      // ゲームプレイ設定では左右入力で処理するものがないので処理しない
      if (isPush != 0 && _optionGamePlay.activeSelf == false)
      {
        // ディスプレイ設定
        if (_optionDisplay.activeSelf == true)
        {
          // The cursor sits on only one row, so at most one of these handlers runs. For the camera
          // flags, a right step turns the flag on and a left step turns it off.
          if (MenuCursor.Instance.Current == _cursorReverseCameraYAxisFlag)
          {
            OnOption_Display_CameraY(isPush > 0);
          }
          else if (MenuCursor.Instance.Current == _cursorReverseCameraXAxisFlag)
          {
            OnOption_Display_CameraX(isPush > 0);
          }
          // Resolution and brightness get the raw ±1 step. Their handlers ignore a step that would
          // leave the allowed range.
          if (MenuCursor.Instance.Current == _cursorResolution)
          {
            OnOption_Display_Resolution(isPush);
          }
          else if (MenuCursor.Instance.Current == _cursorBrightness)
          {
            OnOption_Display_Brightness(isPush);
          }
        }

        //サウンド
        else if (_optionAudio.activeSelf == true)
        {
          // A right step turns sound on and a left step turns it off. The volume rows get the raw
          // step.
          if (MenuCursor.Instance.Current == _cursorSound)
          {
            OnOption_Audio_Sound(isPush > 0);
          }
          if (MenuCursor.Instance.Current == _cursorBgmVolume)
          {
            OnOption_Audio_BGM(isPush);
          }
          else if (MenuCursor.Instance.Current == _cursorSeVolume)
          {
            OnOption_Audio_SE(isPush);
          }
          else if (MenuCursor.Instance.Current == _cursorVoiceVolume)
          {
            OnOption_Audio_Voice(isPush);
          }
        }
      }
    }

    /// <summary>
    /// Every MenuCursor button press plays its sound automatically while this menu runs.
    /// </summary>
    public override void MenuStart()
    {
      MenuCursor.Instance.SetAutoButtonSoundPlay(true);
    }

    public override void MenuEnd()
    {
    }

    /// <summary>
    /// Matches the LockPlayerControl in Open, so destroying the menu always gives control back.
    /// </summary>
    protected override void OnDestroy()
    {
      CamController.Instance.UnlockPlayerControl();

      if (_instance)
      {
        _instance = null;
      }
    }

    /// <summary>
    /// Waits until SaveManager reports no save or load in progress, then switches to the given page
    /// and pops the cursor.
    /// </summary>
    private IEnumerator WaitSystemSave(GameObject menu)
    {
      yield return new WaitWhile(() =>
      {
        return SaveManager.IsCurrentSaveLoad();
      });

      ChangeMenu(menu);
      MenuCursor.Instance.MoveBack();
    }

    /// <summary>
    /// Writes the system save only if GameManager reports changed data. The coroutine runs either
    /// way, so the page switch also waits for any save that is already running.
    /// </summary>
    public void OnCancelWithSystemSave(GameObject menu)
    {
      if (GameManager.Instance.IsSystemSaveDataChange(true) == true)
      {
        SaveManager.SystemSave();
      }
      StartCoroutine(WaitSystemSave(menu));
    }

    /// <summary>
    /// Does nothing once the return to title has started, so the menu cannot be navigated while it
    /// closes.
    /// </summary>
    public void OnCancel(GameObject menu)
    {
      if (_returnToTitle == true)
      {
        return;
      }
      ChangeMenu(menu);
      MenuCursor.Instance.MoveBack();
    }

    private void OnCancel_Tutorial()
    {
      ChangeMenu(_main);
      MenuCursor.Instance.MoveBack();
    }

    public void OnBackToGame()
    {
      StartCoroutine(HideMenu());
    }

    /// <summary>
    /// RefreshContent(false) sets up the shared save/load page for loading. OnSave passes true.
    /// </summary>
    public void OnLoad()
    {
      _saveload.GetComponent<MenuSaveLoad>().RefreshContent(false);
      ChangeMenu(_saveload);
    }

    public void OnSave()
    {
      _saveload.GetComponent<MenuSaveLoad>().RefreshContent(true);
      ChangeMenu(_saveload);
    }

    public void OnTutorial()
    {
      _systemMenuTutorial.Init(OnCancel_Tutorial, _buttonGuide);
      ChangeMenu(_tutorial);
    }

    /// <summary>
    /// Selects the option main page first, so the option container never appears on a sub-page left
    /// over from an earlier visit.
    /// </summary>
    public void OnOption()
    {
      ChangeMenu_Option(_optionMain);
      ChangeMenu(_option);
    }

    public void OnQuitGame()
    {
      ChangeMenu(_quitGame);
    }

    // ゲームプレイ設定
    public void OnOption_GamePlay()
    {
      ChangeMenu_Option(_optionGamePlay);
      // The animators are reloaded from GameManager on each entry, so they show the stored values
      // rather than older UI state.
      _animatorMessageSpeed.SetInteger("Level", GameManager.Instance.MessageSpeed);
      _animatorDifficulty.SetInteger("Level", (int)GameManager.Instance.Difficulty);
      _animatorVisual.SetBool("Onoff", GameManager.Instance.VisualFlag);

      // When only EASY is unlocked, the difficulty, visual and game mode rows are hidden. The
      // message speed row loses its up and down links so the cursor cannot reach the hidden rows.
      if (GameManager.Instance.systemSaveData._selectMaxDifficulty == GameManager.SaveData.Difficulty.EASY)
      {
        _cursorDifficulty.gameObject.SetActive(false);
        _cursorVisual.gameObject.SetActive(false);

        //ゲームモードの初期設定
        _objectGameMode.SetActive(false);

        //カーソルの移動制限
        _cursorMessageSpeed.Up = null;
        _cursorMessageSpeed.Down = null;
      }
      else
      {
        // Hides the difficulty entries above the unlocked maximum, up to index 4. Example: a
        // maximum of 2 hides entries 3 and 4, so _objectDifficultys needs at least five elements.
        for (int i = (int)GameManager.Instance.systemSaveData._selectMaxDifficulty + 1; i <= 4; i++)
        {
          _objectDifficultys[i].SetActive(false);
        }
      }

      if (GameManager.Instance.SurvivalModeFlag == true)
      {
        _optionGameModeText.text = "サバイバル";
      }
      else
      {
        _optionGameModeText.text = "通常";
      }
    }

    // ディスプレイ設定
    public void OnOption_Display()
    {
      ChangeMenu_Option(_optionDisplay);
      _animatorReverseCameraYAxisFlag.SetBool("Onoff", GameManager.Instance.ReverseCameraYAxisFlag);
      _animatorReverseCameraXAxisFlag.SetBool("Onoff", GameManager.Instance.ReverseCameraXAxisFlag);
      _animatorResolution.SetInteger("Level", (int)GameManager.Instance.Resolution);
      // Brightness is stored from -2 to 2, while the animator level runs from 0 to 4. A brightness
      // of -2 maps to level 0.
      _animatorBrightness.SetInteger("Level", GameManager.Instance.Brightness + 2);
    }

    // サウンド設定
    public void OnOption_Audio()
    {
      ChangeMenu_Option(_optionAudio);
      // The stored volume is turned into a UiUtils level, and the animator gets that level's
      // integer value.
      _animatorBgmVolume.SetInteger("Level", (int)UiUtils.GetVolumeLevel(GameManager.Instance.BgmVolume));
      _animatorSeVolume.SetInteger("Level", (int)UiUtils.GetVolumeLevel(GameManager.Instance.SeVolume));
      _animatorVoiceVolume.SetInteger("Level", (int)UiUtils.GetVolumeLevel(GameManager.Instance.VoiceVolume));
    }

    // コントローラー設定
    public void OnOption_Controller()
    {
      ChangeMenu_Option(_optionController);
      // Brings back the prefab's original image states, which OnCancel_Option cleared when the
      // page was left.
      _optionControllerImagePS4.SetActive(_controllerImagePS4Active);
      _optionControllerImageNintendoSwitch.SetActive(_controllerImageNintendoSwitchActive);
    }

    /// <summary>
    /// The flag makes repeated requests during the transition do nothing. The cursor is parked on a
    /// dummy target before BackToTitle runs.
    /// </summary>
    public void OnOption_QuitGame()
    {
      if (_returnToTitle == true)
      {
        return;
      }
      _returnToTitle = true;
      MenuCursor.Instance.Move(_quitGameDummy);

      GameManager.Instance.BackToTitle();
    }

    // クレジット
    public void OnOption_Credits()
    {
      // The current row is saved in the cursor history. The current target is then cleared, so no
      // row takes input while the staff roll plays. The callback pops the history and moves back
      // to restore the row.
      MenuCursor.Instance.MoveInto(MenuCursor.Instance.Current);
      MenuCursor.Instance.MoveHistoryPush();
      MenuCursor.Instance.ResetCurrent(null);
      _optionMain.SetActive(false);
      SetButtonGuide(ButtonGuideType.NONE);
      StartCoroutine(OpenStaffRollCoroutine(() =>
      {
        _optionMain.SetActive(true);
        MenuCursor.Instance.MoveHistoryPop();
        MenuCursor.Instance.MoveBack();
      }));
    }

    // スタッフロールを開く
    private IEnumerator OpenStaffRollCoroutine(UnityAction completed)
    {
      // The staff roll speed comes from Const. The staff roll object is destroyed once IsFinish
      // reports true, and only then is the completion callback run.
      float progressSpeed = Const.Get("STAFFROLL_PROGRESS_SPEED_FAKE");
      StaffRoll staffRoll = StaffRoll.Open(progressSpeed, false);
      staffRoll.StartStaffRoll();
      yield return new WaitUntil(() =>
      {
        return staffRoll.IsFinish();
      });
      Destroy(staffRoll.gameObject);

      completed();
    }

    public void OnCancel_Option(GameObject menu)
    {
      // Both controller images are hidden when leaving any option sub-page, so they never show on
      // another page.
      _optionControllerImagePS4.SetActive(false);
      _optionControllerImageNintendoSwitch.SetActive(false);

      ChangeMenu_Option(menu);
      MenuCursor.Instance.MoveBack();
    }

    // ---------------------------------------------------
    // 設定系処理
    // 音は選択してる音が出るように、まず、変更してから音を鳴らす
    // ---------------------------------------------------

    // メッセージスピード
    public void OnOption_GamePlay_MessageSpeed(int addValue)
    {
      // Only a ±1 step past either end gets clamped. Example: speed 4 plus 1 gives 5, which is
      // clamped to 4, and the setting is still written and the sound still plays. Larger steps are
      // not clamped.
      int value = GameManager.Instance.MessageSpeed + addValue;
      if ((addValue == -1 && value == -1) || (addValue == 1 && value == 5))
      {
        value = Mathf.Clamp(value, 0, 4);
      }

      GameManager.Instance.ConfigMessageSpeed(value);
      _animatorMessageSpeed.SetInteger("Level", value);

      AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
    }

    // 難易度
    public void OnOption_GamePlay_Difficulty(int addValue)
    {
      // The range is 0 up to the unlocked maximum difficulty. A step out of range returns with no
      // change and no sound.
      int value = (int)GameManager.Instance.Difficulty + addValue;

      // 未開放の難易度には変更できない
      if ((value < 0) || ((int)GameManager.Instance.systemSaveData._selectMaxDifficulty < value))
      {
        return;
      }

      GameManager.Instance.ConfigDifficulty((GameManager.SaveData.Difficulty)value);
      _animatorDifficulty.SetInteger("Level", value);

      AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
    }

    // ビジュアル
    public void OnOption_GamePlay_Visual(bool old_image)
    {
      GameManager.Instance.ConfigVisualFlag(old_image);
      _animatorVisual.SetBool("Onoff", old_image);
      AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
    }

    // ゲームモード
    public void OnOption_GamePlay_GameMode()
    {
    }

    // カメラ反転Y
    public void OnOption_Display_CameraY(bool onoff)
    {
      GameManager.Instance.ConfigReverseCameraYAxisFlag(onoff);
      _animatorReverseCameraYAxisFlag.SetBool("Onoff", onoff);
      AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
    }

    // カメラ反転X
    public void OnOption_Display_CameraX(bool onoff)
    {
      GameManager.Instance.ConfigReverseCameraXAxisFlag(onoff);
      _animatorReverseCameraXAxisFlag.SetBool("Onoff", onoff);
      AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
    }

    // 解像度
    public void OnOption_Display_Resolution(int addValue)
    {
      int value = (int)GameManager.Instance.Resolution + addValue;
      // Resolution indices 0 to 4 are accepted. Anything else returns silently.
      if ((value < 0) || (4 < value))
      {
        return;
      }

      GameManager.Instance.ConfigResolution((GameManager.SystemSaveData.Resolution)value);
      _animatorResolution.SetInteger("Level", value);

      AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
    }

    // 明るさ
    public void OnOption_Display_Brightness(int addValue)
    {
      int value = GameManager.Instance.Brightness + addValue;
      // Example: brightness 2 plus 1 gives 3, which is rejected. Brightness 1 plus 1 gives 2,
      // which is stored and shown on the animator as level 4.
      if ((value < -2) || (2 < value))
      {
        return;
      }

      GameManager.Instance.ConfigBrightness(value);
      _animatorBrightness.SetInteger("Level", value + 2);

      AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
    }

    // サウンド出力設定
    public void OnOption_Audio_Sound(bool onoff)
    {
      // Only the animator changes here. No setting is written to GameManager and no sound is
      // posted.
      _animatorSound.SetBool("Onoff", onoff);
    }

    // BGM音量
    public void OnOption_Audio_BGM(int addValue)
    {
      // The stored volume goes to a level, is stepped by UiUtils, and goes back to a volume. Any
      // clamping at the ends happens inside GetVolumeLevelAdd.
      UiUtils.VolumeLevel value = UiUtils.GetVolumeLevelAdd(UiUtils.GetVolumeLevel(GameManager.Instance.BgmVolume), addValue);
      GameManager.Instance.ConfigBgmVolume(UiUtils.GetVolumeValue(value));
      _animatorBgmVolume.SetInteger("Level", (int)value);

      AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
    }

    // SE音量
    public void OnOption_Audio_SE(int addValue)
    {
      UiUtils.VolumeLevel value = UiUtils.GetVolumeLevelAdd(UiUtils.GetVolumeLevel(GameManager.Instance.SeVolume), addValue);
      GameManager.Instance.ConfigSeVolume(UiUtils.GetVolumeValue(value));
      _animatorSeVolume.SetInteger("Level", (int)value);

      AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
    }

    // ボイス音量
    public void OnOption_Audio_Voice(int addValue)
    {
      UiUtils.VolumeLevel value = UiUtils.GetVolumeLevelAdd(UiUtils.GetVolumeLevel(GameManager.Instance.VoiceVolume), addValue);
      GameManager.Instance.ConfigVoiceVolume(UiUtils.GetVolumeValue(value));
      _animatorVoiceVolume.SetInteger("Level", (int)value);

      AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);

      // After the cursor sound, one of these sample voice cues is played so the new voice volume
      // can be heard.
      string[] TestVoice =
      {
            "V_sys_9900_0010",
            "V_sys_9900_0020",
            "V_sys_9900_0030",
            "V_sys_9900_0040",
            "V_sys_9900_0050",
            "V_sys_9900_0060",
        };
      // Random.Range with integer bounds excludes the upper bound, so the index is 0 to 5.
      var cueId = TestVoice[UnityEngine.Random.Range(0, TestVoice.Length)];
      AkSoundEngine.PostEvent(cueId, CamController.Instance.Camera.gameObject);
    }

    // オプションメニュー切り替え
    private void ChangeMenu_Option(GameObject menu)
    {
      // Works even if the page is not in the list: every listed page is hidden and the given one
      // is still shown.
      foreach (GameObject target in _allOptionMenuList)
      {
        target.SetActive(false);
      }

      menu.SetActive(true);
    }

    // メニュー切り替え
    private void ChangeMenu(GameObject menu)
    {
      foreach (GameObject target in _allTitleMenuList)
      {
        target.SetActive(false);
      }

      menu.SetActive(true);
    }

    public void SetButtonGuide_CANCEL_DECISION()
    {
      SetButtonGuide(ButtonGuideType.CANCEL_DECISION);
    }

    public void SetButtonGuide_CANCEL_ONLY()
    {
      SetButtonGuide(ButtonGuideType.CANCEL_ONLY);
    }

    /// <summary>
    /// The guide has six slots, 0 to 5, and each branch sets all of them. Slot 0 is the B-icon
    /// return label and slot 1 is the A-icon decision label.
    /// </summary>
    private void SetButtonGuide(ButtonGuideType type)
    {
      // Skips the redraw when the type has not changed, so repeated calls from UI events cost
      // nothing.
      if (_currentButtonGuideType == type)
      {
        return;
      }

      _currentButtonGuideType = type;
      switch (type)
      {
        // Only slot 0 (return) is shown.
        case ButtonGuideType.CANCEL_ONLY:
          _buttonGuide.InitializeElement(
            0,
            true,
            _buttonGuideDictionary[ButtonGuideMessage.RETURN],
            UiUtils.IconType.TYPE_B);
          _buttonGuide.InitializeElement(1, false, "", "");
          _buttonGuide.InitializeElement(2, false, "", "");
          _buttonGuide.InitializeElement(3, false, "", "");
          _buttonGuide.InitializeElement(4, false, "", "");
          _buttonGuide.InitializeElement(5, false, "", "");
          break;
        // Slots 0 and 1 are shown: return and decision.
        case ButtonGuideType.CANCEL_DECISION:
          _buttonGuide.InitializeElement(
            0,
            true,
            _buttonGuideDictionary[ButtonGuideMessage.RETURN],
            UiUtils.IconType.TYPE_B);
          _buttonGuide.InitializeElement(
            1,
            true,
            _buttonGuideDictionary[ButtonGuideMessage.DECISION],
            UiUtils.IconType.TYPE_A);
          _buttonGuide.InitializeElement(2, false, "", "");
          _buttonGuide.InitializeElement(3, false, "", "");
          _buttonGuide.InitializeElement(4, false, "", "");
          _buttonGuide.InitializeElement(5, false, "", "");
          break;
        // All six slots are hidden. This case needs no dictionary labels.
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

    // Constructor
    public SystemMenu()
    {
      // The labels are fetched once, when the component is constructed, through
      // TextUtils.GetMessage.
      _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
    {
            { ButtonGuideMessage.DECISION       , TextUtils.GetMessage("ui_000_00_0086") },
            { ButtonGuideMessage.RETURN         , TextUtils.GetMessage("ui_000_00_0087") },
    };
    }
  }
}
