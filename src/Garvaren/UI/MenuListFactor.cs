/*
 * Drives one entry of a menu list. Each entry has normal, selected and suspended layers of
 * background and text, plus optional icons, and forwards directional, decide, cancel, focus and
 * four function inputs to callbacks as the entry's ID. Focus and Defocus switch the selected
 * layers and track a focus flag. Suspend and Resume act on that flag, and the ControlChange pair
 * saves and restores it across a switch of control mode. Subclasses fill extra text through
 * SetExtensionText.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    public class MenuListFactor:MonoBehaviour
    {
        // コールバックデリゲート
        public delegate void CallbackID(int id);

        /// <summary>
        /// Passed to every callback. It stays -1 until SetID is called.
        /// </summary>
        private int _factorID = -1;
        private string _name = "";
    

    [SerializeField]
        [Header("背景・通常")]
        private GameObject _backGroundNormal;
        [SerializeField]
        [Header("背景・選択時")]
        private GameObject _backGroundSelected;
        [SerializeField]
        [Header("背景・サスペンド時")]
        private GameObject _backGroundSuspend;
        [SerializeField]
        [Header("文字・通常")]
        private GameObject _textNormal;
        [SerializeField]
        [Header("文字・選択時")]
        private GameObject _textSelected;
        [SerializeField]
        [Header("文字・サスペンド時")]
        private GameObject _textSuspend;
        [SerializeField]
        [Header("アイコン・通常")]
        private GameObject _iconNormal;
        [SerializeField]
        [Header("アイコン・選択時")]
        private GameObject _iconSelected;

        /// <summary>
        /// Whether this entry currently shows the selected look. Suspend and Resume change visuals
        /// only while it is set.
        /// </summary>
        private bool _forcus = false;
        /// <summary>
        /// Focus state saved by ControlChangeDeforcus for ControlChangeForcus to restore.
        /// </summary>
        private bool _forcusBuckup = false;


         private CallbackID _callBackLeft = null;
        private CallbackID _callBackRight = null;
        private CallbackID _callBackUp = null;
        private CallbackID _callBackDown = null;
        private CallbackID _callBackCancel = null;
        private CallbackID _callBackDecide = null;
        private CallbackID _callBackFocus = null;
        private CallbackID _callBackFunction1 = null;
        private CallbackID _callBackFunction2 = null;
        private CallbackID _callBackFunction3 = null;
        private CallbackID _callBackFunction4 = null;

        public MenuListModuleParameterBase moduleParam;

        /// <summary>
        /// Hides the selected and suspended layers and clears both focus flags. Normal layers and
        /// icons are left as they are.
        /// </summary>
        public void Initualize()
        {
            _textSelected.SetActive(false);
            _backGroundSelected.SetActive(false);
            _backGroundSuspend.SetActive(false);
            _textSuspend.SetActive(false);
            _forcus = false;
            _forcusBuckup = false;
        }

        // IDを設定する
        public void SetID(int id)
        {
            _factorID = id;
        }

        //名前を設定する
        public void SetName(string name)
        {
            // The same name goes to all three text layers so it stays right after any state
            // switch. Each layer needs a MenuText component.
            _name = name;
            TMP_Text normalText = _textNormal.GetComponent<MenuText>();
            normalText.SetText(_name, true);
            TMP_Text selectedText = _textSelected.GetComponent<MenuText>();
            selectedText.SetText(_name, true);
            TMP_Text suspendText = _textSuspend.GetComponent<MenuText>();
            suspendText.SetText(_name, true);
        }

        //コールバックを設定する
        public void SetCallBack(CallbackID left, CallbackID right, CallbackID up, CallbackID down, CallbackID dicide, CallbackID cancel, CallbackID focus,
            CallbackID function1, CallbackID function2, CallbackID function3, CallbackID function4)
        {
            _callBackLeft = left;
            _callBackRight = right;
            _callBackUp = up;
            _callBackDown = down;
            _callBackDecide = dicide;
            _callBackCancel = cancel;
            _callBackFocus = focus;
            _callBackFunction1 = function1;
            _callBackFunction2 = function2;
            _callBackFunction3 = function3;
            _callBackFunction4 = function4;
        }

        //アイコンを設定する
        public void SetIcon(Sprite sprite)
        {
            // Enables both icons and gives them the same sprite, so the icon looks the same
            // whether or not the entry is selected.
            _iconNormal.SetActive(true);
            _iconSelected.SetActive(true);
            _iconNormal.GetComponent<Image>().sprite = sprite;
            _iconSelected.GetComponent<Image>().sprite = sprite;
        }



        /// <summary>
        /// Affects only a focused entry: the selected look is replaced by the suspended one, or
        /// removed entirely when enableSelectFactor is false.
        /// </summary>
        public void Suspend(bool enableSelectFactor = true)
        {
            if (_forcus)
            {
                _textSelected.SetActive(false);
                _backGroundSelected.SetActive(false);
                _backGroundSuspend.SetActive(enableSelectFactor);
                _textSuspend.SetActive(enableSelectFactor);
            }
        }

        /// <summary>
        /// A focused entry gets its selected look back. Outside gamepad mode, the suspended layers
        /// are hidden even on an unfocused entry.
        /// </summary>
        public void Resume()
        {
            if (_forcus)
            {
                _textSelected.SetActive(true);
                _backGroundSelected.SetActive(true);
                _backGroundSuspend.SetActive(false);
                _textSuspend.SetActive(false);
            }
            if (!Dogs.Core.GameManager.IsGamePadMode())
            {
                _backGroundSuspend.SetActive(false);
                _textSuspend.SetActive(false);
            }
        }


        /// <summary>
        /// ファクトリーのフォーカス取得時処理
        /// </summary>
        public void Focus()
        {
            // Turns on the selected layers and then reports the focus to the focus callback, if
            // one is set.
            _textSelected.SetActive(true);
            _backGroundSelected.SetActive(true);
            _forcus = true;
            if (_callBackFocus != null)
            {
                _callBackFocus(_factorID);
            }
        }

        /// <summary>
        /// ファクトリーのフォーカス失時処理
        /// </summary>
        public void Defocus()
        {
            // Clears only the selected layers and does not fire a callback.
            _textSelected.SetActive(false);
            _backGroundSelected.SetActive(false);
            _forcus = false;
        }

        // 決定した時の処理
        public void Decide()
        {
            if (_callBackDecide != null)
            {
                _callBackDecide(_factorID);
            }
        }

        // キャンセルした時の処理
        public void Cancel()
        {
            if (_callBackCancel != null)
            {
                _callBackCancel(_factorID);
            }
        }

        // 左を押した時の処理
        public void Left()
        {
            if (_callBackLeft != null)
            {
                _callBackLeft(_factorID);
            }
        }

        // 右を押した時の処理
        public void Right()
        {
            if (_callBackRight != null)
            {
                _callBackRight(_factorID);
            }
        }

        // 下を押した時の処理
        public void Down()
        {
            if (_callBackDown != null)
            {
                _callBackDown(_factorID);
            }
        }

        // 上を押した時の処理
        public void Up()
        {
            if (_callBackUp != null)
            {
                _callBackUp(_factorID);
            }
        }

        // ファンクション１を押した時の処理
        public void Function1()
        {
            if (_callBackFunction1 != null)
            {
                _callBackFunction1(_factorID);
            }
        }

        // ファンクション2を押した時の処理
        public void Function2()
        {
            if (_callBackFunction2 != null)
            {
                _callBackFunction2(_factorID);
            }
        }

        // ファンクション3を押した時の処理
        public void Function3()
        {
            if (_callBackFunction3 != null)
            {
                _callBackFunction3(_factorID);
            }
        }

        // ファンクション4を押した時の処理
        public void Function4()
        {
            if (_callBackFunction4 != null)
            {
                _callBackFunction4(_factorID);
            }
        }

        //コントロール切替時処理
        public void ControlChangeDeforcus()
        {
            // Call this before ControlChangeForcus. The focus state is saved first because Defocus
            // clears it.
            _forcusBuckup = _forcus;
            Defocus();
        }

        public void ControlChangeForcus()
        {
            // Focus fires the focus callback again. The saved flag is not cleared, so repeated
            // calls refocus until the next save or Initualize.
            if (_forcusBuckup) Focus();
        }

        //拡張テキストリストの設定
        public virtual void SetExtensionText(List<string> textList) 
        {
        }
    }
}
