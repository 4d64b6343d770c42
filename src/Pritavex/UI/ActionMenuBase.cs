/*
 * Base for the battle action menus. ActionMenuRoot calls Initialize with a list controller, the
 * shared SelectionInfo and the acting human, plus decide and cancel callbacks. Initialize stores
 * these, then hands off to the subclass's InitActionMenu, which fills the list and wires Decide
 * and Cancel to it. Exit deactivates the menu and remembers the cursor so the next opening can
 * restore it. The class also keeps, per character and riding state, the last command chosen.
 */
using Pritavex.Character;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Pritavex.UI
{
public class ActionMenuBase : MonoBehaviour
{
    //各ランドコアのアクションメニューを用意しそのクラスで各ボタンで呼ばれるのを実装するスクリプト
    // *****各アクションメニューのスクリプトはこのActionMenuBaseから継承してinitializeからスタートさせる
    [SerializeField,Header("からっぽ警告文言")]
    private string _cautionMessage = "EMPTY";

    //コールバックをActionMenuRootでセットする
    //Decide
    public delegate void ActionMenuRootDecideCallBack(ActionMenuRoot.MenuListType type, int cursorId = 0, bool backFlag = false);
    /// <summary>
    /// Subclasses call this to move to another menu list, passing the list type and the cursor
    /// index.
    /// </summary>
    protected ActionMenuRootDecideCallBack _decideCallBack;

    public delegate void ActionMenuRootCancelCallBack(int id);
    protected ActionMenuRootCancelCallBack _cancelCallBack;

    public delegate void ActionMenuRootFocusCallBack(int id);
    /// <summary>
    /// Nothing in these files assigns this callback.
    /// </summary>
    protected ActionMenuRootFocusCallBack _forCallBack;


    //リストのプレイヤープレハブ
    protected ListController _listController;

    protected ActionMenu.MenuMode _mode;

    //戦闘指示戦闘中に使う指示を作るためのインフォメーション。
    protected SelectionInfo _info;

    //指示を出すキャラクター
    protected HumanEntity _humanEntity;

    //カーソルの場所を保存する
    protected int _cursorPositon;
    //有効な間はActionMenuUpdateを呼ぶ
    protected bool _active;

    //何かを前の画面に戻すときにのための引き継ぎ変数。
    protected ActionType _actionTypeBackUp;

    [SerializeField, Header("インフォメーション表示用コンポーネント")]
    protected ActionMenuInformation _InformationComponent;
    [SerializeField, Header("警告表示用コンポーネント")]
    protected ActionMenuEmptyCaution _cautionComponent;

    /// <summary>
    /// One remembered choice, keyed by character ID and whether that character was riding.
    /// </summary>
    private class PlayerSelectCommand
    {
        // 憑依者ID //
        public string                pcID;

        // （前回選択）種類 //
        public ActionMenuRoot.MenuListType commandType;

        // 選択したコマンド名等 //
        public string commandID;

        // 搭乗状態 //
        public bool ridingVehicle;
    }

    // 前回選択したコマンド //
    private List<PlayerSelectCommand> _ListPlayerCommand = new List<PlayerSelectCommand>();


    /// <summary>
    /// The info argument is passed by ref, but only the reference is kept. Changes to _info's
    /// fields are therefore seen by the caller, while a reassignment of the caller's variable is
    /// not.
    /// </summary>
    public void Initialize(ListController controller, ActionMenu.MenuMode mode, int cursorPositon, ref SelectionInfo info, HumanEntity humanEntity, ActionMenuRootDecideCallBack callback, ActionMenuRootCancelCallBack cancelCallback)
    {
        _listController = controller;

        _info = info;

        _humanEntity = humanEntity;

        _mode = mode;

        _active = true;

        _decideCallBack = callback;

        _cancelCallBack = cancelCallback;

        // Passing -1 reopens at the cursor row saved by the last Exit. That row is 0 if Exit has
        // never run.
        if (cursorPositon == -1)
        {
            _cursorPositon = _lastCursorPositon;
        }
        else
        {
            _cursorPositon = cursorPositon;
        }

        // Snapshot of the action type on entry, kept so a later screen can restore it when the
        // player backs out.
        _actionTypeBackUp = _info.actionType;

        //①空の警告表示コンポーネントをへ外から空文字を用意する
        if (_cautionComponent != null)
        {
            _cautionComponent.SetMessage(_cautionMessage);
        }

        //②仮のリストでとりあえず初期化しておく

        InitActionMenu();

    }

    //継承先でInitActionMenuを上書きして使う。
    //リストコントローラーでどのように初期化するかを書いてるよ
    protected virtual void InitActionMenu()
    {
        // Default list of five placeholder rows, used only by subclasses that do not override
        // InitActionMenu.
        List<ListControllerParameterBase> test = new List<ListControllerParameterBase>();

        for (int i = 0; i < 5; i++)
        {
            ListControllerParameterBase tempListControllerPerametar = new ListControllerParameterBase();

            tempListControllerPerametar.Initialize(ListController.FactorType.NONE, "データ未初期化", false, -1, -1, 0);

            test.Add(tempListControllerPerametar);
        }

        // The 8 passed here matches the value ActionMenuCommand also uses when it initializes its
        // list.
        _listController.Initialize(test, _cursorPositon, 8, Decide, Cancel);
    }

    private void Update()
    {
        //有効な間はActionMenuUpdateを呼ぶ
        if (_active)
        {
            // ActionMenuUpdate stops after Exit until Initialize makes the menu active again.
            ActionMenuUpdate();
        }
    }

    // 継承先で上書きして使う //
    protected virtual void ActionMenuUpdate() { }
    // 継承先で上書きして使う //
    protected virtual void Decide(int id) { }
    // 継承先で上書きして使う //
    protected virtual void Cancel(int id) { }

    protected virtual void Focus(int id) { }

    //乗り降りの切り替えを反映した搭乗状態を返す
    protected bool IsVehicleRiding()
    {

        if (_humanEntity != null
         && _info != null)
        {
            // XOR applies a pending board or leave toggle. For example, a riding character with
            // changeBoarding true counts as not riding.
            return _humanEntity.IsRiding ^ _info.changeBoarding;
        }
        else
        {
            return false;
        }
    }
    public string GetCautionMessage()
    {
        return _cautionMessage;
    }

    //メニューを閉じる際に呼ぶ関数
    public void Exit(int id, bool infoPanelClose = true)
    {
        //Infomationのコンポーネントがセットされているならインフォウィンドも閉じる
        if (_InformationComponent != null)
        {
            if (infoPanelClose)
            {
                _InformationComponent.ForceClose();
            }
        }

        _active = false;
        // The row on exit becomes the starting cursor the next time Initialize gets -1.
        _lastCursorPositon = id;
    }

    //カーソル位置保存用変数
    protected int _lastCursorPositon;
    private bool _informationPanelFlag;


    protected void ClearSelectCommand()
    {
        _ListPlayerCommand.Clear();
    }

    protected void SetLastSelectCommand(HumanEntity humanEntity, ActionMenuRoot.MenuListType commandType, string comandID = "")
    {
        PlayerSelectCommand temp = new PlayerSelectCommand();

        temp.pcID = humanEntity.PcId;
        temp.commandType = commandType;
        temp.commandID = comandID;
        temp.ridingVehicle = humanEntity.IsRiding;

        foreach (var check in _ListPlayerCommand)
        {
            // Matching ignores commandType, so a character holds one entry per riding state, and a
            // new choice replaces the old one whatever its type.
            if (temp.pcID == check.pcID && temp.ridingVehicle == check.ridingVehicle)
            {
                _ListPlayerCommand.Remove(check);
                break;
            }
        }

        _ListPlayerCommand.Add(temp);
    }

    protected string GetLastSelectCommand(HumanEntity humanEntity, ActionMenuRoot.MenuListType commandType)
    {
        if (humanEntity == null)
        {
            return "";
        }

        string returnComand = "";

        foreach (var check in _ListPlayerCommand)
        {
            // If several entries match, the last one in the list wins. With no match, or a null
            // human, the result is an empty string.
            if (humanEntity.PcId == check.pcID && commandType == check.commandType && humanEntity.IsRiding == check.ridingVehicle)
            {
                {
                    returnComand = check.commandID;
                }
            }
        }

        return returnComand;
    }
}
}
