/*
 * Shows a back icon over the active menu and closes that menu when the icon is clicked or Escape
 * is released. While a MenuManager exists, Update checks conditions each frame and hides the icon
 * in gamepad mode, when no menu is open, when a dialog is open, or when the active menu is in the
 * non-closable list built in Start. Otherwise it shows the icon, tints it from the hover flag kept
 * by the pointer handlers, and handles input. A callback set through SetCallBack runs in place of
 * the default close for one press and is then cleared.
 */
using DG.Tweening;
using Dogs.Core;
using Garvaren.Core;
using Garvaren.UI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

//メニュー閉じるボタンの機能　
public class MenuCloseButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    //戻る機能のないメニューID
    private List<MenuManager.MenuID> _listNotCloseID = new List<MenuManager.MenuID>();

    //戻るアイコン
    [SerializeField, Header("戻るアイコン")]
    private GameObject _closeIcon;

    //戻るアイコンイメージ
    [SerializeField, Header("戻るアイコンイメージ")]
    private Image _closeIconImage;

    //アイコンのマウスインカラー
    private Color _enterMouseIconColor;

    //アイコンのマウスアウトカラー
    private Color _exitMouseIconColor;

    //コールバック領域
    private CloseButtonCallBack _buttonCallBack;
    /// <summary>
    /// Signature of a one-shot handler that runs instead of MenuManager's ActiveMenuClose on the
    /// next close press.
    /// </summary>
    public delegate void CloseButtonCallBack();

    //マウスが上にあるか？
    private bool _onMouse = false;


    /// <summary>
    /// Needed only for IPointerDownHandler; the click is detected by polling Input in Update.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {

    }

    public void OnPointerUp(PointerEventData eventData)
    {

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Hover flag that Update reads both for the tint and for choosing whether a click or
        // Escape counts.
        _onMouse = false;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _onMouse = true;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Menus listed here never show the icon; IsNotCloseMenu checks whether any of them is the
        // active menu.
        _listNotCloseID.Clear();
        _listNotCloseID.Add(MenuManager.MenuID.TITLE);
        _listNotCloseID.Add(MenuManager.MenuID.CAMP_ROOT);
        _listNotCloseID.Add(MenuManager.MenuID.DIALOG);
        _listNotCloseID.Add(MenuManager.MenuID.DIALOG_OK);
        _listNotCloseID.Add(MenuManager.MenuID.DIALOG_VALUE);
        _listNotCloseID.Add(MenuManager.MenuID.DIALOG_LIST);
        _listNotCloseID.Add(MenuManager.MenuID.DIALOG_LIST);
        _listNotCloseID.Add(MenuManager.MenuID.DIALOG_QUEST);
        _listNotCloseID.Add(MenuManager.MenuID.MESSAGE_WINDOWS);
        _listNotCloseID.Add(MenuManager.MenuID.RESULT_ROOT);
        _listNotCloseID.Add(MenuManager.MenuID.ENDING_TEXT);

        // Full white when hovered and 80% grey when not; alpha stays at 1 in both cases.
        _enterMouseIconColor = new Color(1f, 1f, 1f, 1f);
        _exitMouseIconColor = new Color(0.8f, 0.8f, 0.8f, 1f);
    }

    // Update is called once per frame
    void Update()
    {
        //メニューマネジャーがある場合
        if (MenuManager.Instance != null)
        {
            //ゲームパッドモードの場合
            if (GameManager.IsGamePadMode())
            {
                //アイコンは無視
                _closeIcon.SetActive(false);
                // Each early return leaves the icon hidden and skips input handling for that
                // frame, so Escape does nothing in these states either.
                return;
            }

            //メニューにアクティブメニューがない場合
            if (MenuManager.Instance.IsActiveMenuOpen() == false)
            {
                _closeIcon.SetActive(false);
                return;
            }

            //ダイアログが生きている場合はみえなくする
            if (MenuManager.Instance.IsDialogOpen() == true)
            {
                _closeIcon.SetActive(false);
                return;
            }
            

            //閉じれないメニューが生きている場合もアイコン表示しない
            if (IsNotCloseMenu() == true)
            {
                _closeIcon.SetActive(false);
                return;
            }

            //アイコンを表示する
            _closeIcon.SetActive(true);

            //アイコンを最前面に移動する
            this.gameObject.transform.SetSiblingIndex(30000);

            //マウスが上にない場合
            if (_onMouse == false)
            {
                //アイコンの色を低く
                _closeIconImage.color = _exitMouseIconColor;
            }
            else
            {
                _closeIconImage.color = _enterMouseIconColor;
            }

            //戻るアイコンをみたら
            if (_closeIcon.activeSelf == true)
            {
                // Input depends on hover. While hovered, only a left click pressed this frame
                // counts; while not hovered, only an Escape release counts. So Escape is ignored
                // while the pointer is over the icon.
                if (_onMouse == true)
                {
                    // Button 0 is the left mouse button; GetMouseButtonDown is true only in the
                    // frame the press began.
                    if (Input.GetMouseButtonDown(0) == true)
                    {
                        //コールバックが存在する場合はコールバックを呼んで終了
                        if (_buttonCallBack != null)
                        {
                            _buttonCallBack();
                            // Cleared after one use, so the next press falls back to closing the
                            // active menu unless SetCallBack is called again.
                            _buttonCallBack = null;
                        }
                        else
                        {
                            MenuManager.Instance.ActiveMenuClose();
                        }
                    }
                }
                else
                {
                    //エスケープで戻る機能
                    if (Input.GetKeyUp(KeyCode.Escape) == true)
                    {
                        //コールバックが存在する場合はコールバックを呼んで終了
                        if (_buttonCallBack != null)
                        {
                            _buttonCallBack();
                            _buttonCallBack = null;
                        }
                        else
                        {
                            MenuManager.Instance.ActiveMenuClose();
                        }
                    }
                }

            }
        }
    }

    //閉じれないメニューがあるか？
    private bool IsNotCloseMenu()
    {
        // Stops at the first listed ID that MenuManager reports as active and returns true;
        // returns false when none is active.
        bool flag = false;
        //閉じれないメニューリストのIDのいずれかが最前面であれば
        foreach (MenuManager.MenuID id in _listNotCloseID)
        {
            if (MenuManager.Instance.IsActiveMenuID(id) == true)
            {
                flag = true;
                break;
            }
        }
        return flag;
    }

    public void SetCallBack(CloseButtonCallBack callBack)
    {
        // Replaces any earlier callback; passing null restores the default close.
        _buttonCallBack = callBack;
    }

}
