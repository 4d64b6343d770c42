/*
 * Drives the new-game setup screen. Start limits the difficulty choices to the highest one
 * recorded in system save data, resets the three choices and shows a single decide hint. Menu
 * callbacks change the game mode, difficulty and visual mode, mirroring each into its animator and
 * playing a cursor sound. The choices live in public static fields, so they outlive this
 * component. OnDecide starts a new game and jumps to the configured scene and point, and IsEnd
 * reports on a static state that OnDestroy sets to Done.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using TMPro;
using UnityEngine.UI;
using Pritavex;
using Pritavex.Core;
using Pritavex.UI;
using Pritavex.UI.MainMenu;

// スタートゲームのときのUIを作る

namespace Pritavex.UI
{
public class GameConfig : MonoBehaviour
{
    public enum ButtonGuideMessage
    {
        DECISION
    }

    [SerializeField]
    string _sceneName = "OP";
    [SerializeField]
    string _pointName = "OP_0010";
    [SerializeField]
    GameObject _settingModeSelect;
    [SerializeField]
    GameObject _settingGameMode;
    [SerializeField]
    GameObject _settingDifficulty;
    [SerializeField]
    GameObject[] _settingDifficultys;
    [SerializeField]
    GameObject _settingVisual;
    [SerializeField]
    MenuCursorTarget _settingGameMode_CT;
    [SerializeField]
    MenuCursorTarget _settingDifficulty_CT;
    [SerializeField]
    MenuCursorTarget _settingVisual_CT;
    [SerializeField]
    Animator _animatorGameMode;
    [SerializeField]
    Animator _animatorDifficulty;
    [SerializeField]
    Animator _animatorVisual;

    [SerializeField]
    GameObject _settingName;
    [SerializeField]
    TMP_InputField _inputField;
    [SerializeField]
    MenuCursorTarget _nameCursorTarget;
    [SerializeField]
    GameObject _ConfirmDialog;
    [SerializeField]
    Animator _animatorConfirmDialog;
    [SerializeField]
    TextMeshProUGUI _confirm_Name;

    int _sel_max_dif;

    enum State
    {
        None = 0
        , Preparation
        , EffLine
        , DrawPanel
        , Finish
        , Done
    }
    /// <summary>
    /// Static, so IsEnd can be called without an instance; IsEnd returns true for None and Done and
    /// false for the four states between them.
    /// </summary>
    static State _state = State.None;

    /// <summary>
    /// Static results of this screen, reset on every Start; setting_Difficulty stays between 0 and
    /// the unlocked maximum.
    /// </summary>
    public static bool setting_GameMode = false;
    public static int setting_Difficulty = 0;
    public static bool setting_VisualMode = false;
    /// <summary>
    /// Built by the field initializer, so the message is looked up when the component is created,
    /// not in Start.
    /// </summary>
    private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary 
        = new Dictionary<ButtonGuideMessage, string>()
        {
        {ButtonGuideMessage.DECISION, TextUtils.GetMessage("ui_000_00_0086")},
        };

    [SerializeField] private ButtonGuide _buttonGuide;

    public void SetButtonGuide()
    {
        _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.DECISION], UiUtils.IconType.TYPE_A);
        _buttonGuide.InitializeElement(1, false, "", "");
        _buttonGuide.InitializeElement(2, false, "", "");
        _buttonGuide.InitializeElement(3, false, "", "");
        _buttonGuide.InitializeElement(4, false, "", "");
        _buttonGuide.InitializeElement(5, false, "", "");
    }

    void Start()
    {
        var target = _settingGameMode_CT;
        // Example: with a saved maximum of 2, entries 3 and 4 are deactivated and the difficulty
        // starts at 2. The loop indexes up to 4, so _settingDifficultys needs at least five
        // entries.
        _sel_max_dif = (int)Singleton<GameManager>.Instance.systemSaveData._selectMaxDifficulty;
        for (int i = _sel_max_dif + 1; i <= 4; ++i)
        {
            _settingDifficultys[i].SetActive(false);
        }
        setting_GameMode = false;
        setting_Difficulty = _sel_max_dif;
        setting_VisualMode = false;
        SetAnim();

        SetButtonGuide();

        Singleton<MenuCursor>.Instance.ResetCurrent(target);
    }

    void SetAnim()
    {
        _animatorGameMode.SetBool("Onoff",setting_GameMode);
        _animatorDifficulty.SetInteger("Level", setting_Difficulty);
        _animatorVisual.SetBool("Onoff", setting_VisualMode);
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        _state = State.Done;
    }


    public void OnGameMode_GameMode(bool survival)
    {
        setting_GameMode = survival;
        _animatorGameMode.SetBool("Onoff", survival);
        AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
    }

    /// <summary>
    /// Steps the difficulty by addValue and ignores any step that would leave the range 0 to
    /// _sel_max_dif, with no animation or sound. At 2 with a maximum of 2, +1 gives 3, which is
    /// dropped.
    /// </summary>
    public void OnGameMode_Difficulty(int addValue)
    {
        var temp = setting_Difficulty + addValue;
        if (temp < 0 || _sel_max_dif < temp) { return; }

        setting_Difficulty = temp;
        _animatorDifficulty.SetInteger("Level", temp);
        AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
    }

    public void OnGameMode_Visual(bool old_image)
    {
        setting_VisualMode = old_image;
        _animatorVisual.SetBool("Onoff", old_image);
        AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
    }

    /// <summary>
    /// Clears the menu cursor target first, then sets up the new game before jumping to _sceneName
    /// and _pointName.
    /// </summary>
    public void OnDecide()
    {
        Singleton<MenuCursor>.Instance.ResetCurrent(null);
        Singleton<GameManager>.Instance.InitializeAsNewGame();

        Singleton<MapJumpManager>.Instance.Jump(_sceneName, _pointName, null, true);
    }

    public static bool IsEnd()
    {
        switch (_state)
        {
        case State.None:
            return true;
        case State.Preparation:
        case State.EffLine:
        case State.DrawPanel:
        case State.Finish:
            return false;
        case State.Done:
            return true;
        default:
            return true;
        }
    }
}
}
