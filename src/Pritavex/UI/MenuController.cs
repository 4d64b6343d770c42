/*
 * Opens and closes the main menu as a single instance. Opening pauses system time, locks player
 * control and opens the default tab. Closing closes every tab under the header and undoes the
 * pause and lock. The menu starts closed. In Update, a debug button combination toggles either the
 * debug logger or the menu.
 */
using Pritavex.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI
{
    public class MenuController : Singleton<MenuController>
    {
        //==============================================================
        // SERIALIZE FIELDS
        //==============================================================

        [SerializeField]
        Transform _header;  // ヘッダーのゲームオブジェクト
        [SerializeField]
        Transform _content; // メニュー内容のゲームオブジェクト
        [SerializeField]
        MenuTab _defaultTab;

        //==============================================================
        // PROPERTIES
        //==============================================================

        public bool IsOpened { get; private set; }

        //==============================================================
        // PUBLIC METHODS
        //==============================================================

        protected virtual void Start ()
        {
            Close(); //起動時はメニュー非表示
        }

        public void Update()
        {
            // Both debug actions need the OnDebug button held while the other button is pressed.
            if (Input.GetButton("OnDebug"))
            {
                if(Input.GetButtonDown("DebugLog"))
                {
                    Debugging.Logger logger = Debugging.Logger.Instance;
                    logger?.gameObject.SetActive(!logger.gameObject.activeSelf);
                }
                // While the action menu is open, this combination does nothing.
                if (Input.GetButtonDown("DebugMenu"))
                {
                    // ユーザー操作禁止中は開けない・ただし閉じられる
                    //CHECK:ダメージを受けて退避された直後にOkボタンが押されてしまうと、メニューが開いたままになる
                    //setterで制御する現状ならば、ここでタイミングを検査する必要がなく工夫をかける必要がない
                    if (!GameManager.Instance.IsUserControlLocked || IsOpened)
                        if (!ActionMenu.Instance.IsOpened)
                            OpenClose();
                }
            }
        }

        /// <summary>
        /// メニューを開く
        /// </summary>
        public void Open()
        {
            // The menu does not open before save data is initialized.
            if (GameManager.IsSaveDataInitialized)
            {
                // Pause and lock happen only on the closed-to-open transition, so calling Open
                // again does not repeat them. Close's single resume and unlock then balance them.
                if (!IsOpened)
                {
                    TimeManager.SystemTime.Pause();
                    GameManager.Instance.LockPlayerControl();
                }

                IsOpened = true;

                // ヘッダーとメニュー内容のオン/オフを切り替える
                _header.gameObject.SetActive(IsOpened);
                _content.gameObject.SetActive(IsOpened);
                GetComponent<Image>().enabled = true;
                _defaultTab?.Open ();
            }
        }

        /// <summary>
        /// メニューを閉じる
        /// </summary>
        public void Close ()
        {
            // Time resumes and control unlocks only if the menu was open, so the Close call from
            // Start leaves time and control as they were.
            if (IsOpened)
            {
                TimeManager.SystemTime.Resume();
                GameManager.Instance.UnlockPlayerControl();
            }
            foreach (Transform child in _header)
            {
                child.GetComponent<MenuTab> ()?.Close ();
            }
            IsOpened = false;

            // ヘッダーとメニュー内容のオン/オフを切り替える
            _header.gameObject.SetActive (IsOpened);
            _content.gameObject.SetActive (IsOpened);
            // The Image on this object is switched together with the header and content.
            GetComponent<Image> ().enabled = false;
        }

        public void OpenClose()
        {
            if (IsOpened) {
                Close();
            } else {
                Open();
            }
        }
    }
}
