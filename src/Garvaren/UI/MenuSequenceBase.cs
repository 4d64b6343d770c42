/*
 * Base MonoBehaviour for menus that MenuManager steps through a fixed set of stages. Each public
 * MSB_ method is the entry point for one stage: it writes the stage name into an optional
 * TextMeshPro label on the same object, then calls the matching virtual hook. The default hooks
 * hand control back through MenuManager.MenuSequenceNext, either at once (MenuInitualize) or after
 * an unscaled half-second delay via DelaySequenceNext, so an override takes over making that call
 * itself. MSB_Initualize must run before MSB_Update because it creates the MenuCursorBase that
 * MSB_Update uses without a null check. MenuClose records a close request in _closeFlag, and
 * MSB_StartWait and MSB_Start clear it again.
 */
using System.Collections;
using Dogs.Core;
using Garvaren.Core;
using UnityEngine;
using UnityEngine.Events;

namespace Garvaren.UI
{
    /// <summary>
    /// メニュー用シーケンス基底
    /// </summary>
    public class MenuSequenceBase : MonoBehaviour
    {
        /// <summary>
        /// Set in the inspector; MSB_Initualize force-moves the new cursor here only after
        /// MenuInitualize has run.
        /// </summary>
        [SerializeField]
        [Header("カーソル初期位置")] private MenuCursorTarget _firstCursor;    // カーソル初期位置

        // メニューID
        private MenuManager.MenuID _menuID;

        // メニューシーケンスモード
        private SequenceType _sequenceType = SequenceType.INIT;

        // メニュー閉じるコマンドを押下したか
        private bool _closeFlag = false;

        // メニュー・アウトSE再生（画面挙動SE以外からの呼び出される時のみ 再生フラグが立ちます）
        private bool _menuInOutSePlay = true;

        private bool _cursorLock = false;         // カーソルロックフラグ

        /// <summary>
        /// Stays null until MSB_Initualize adds the component, so a stage call that reaches
        /// MSB_Update earlier would throw.
        /// </summary>
        public MenuCursorBase _menuCursor = null;

        /// <summary>
        /// スタートアップデータ
        /// </summary>
        protected object _startUpData = null;
        /// <summary>
        /// Holds the label's original text, captured once at initialisation; every stage writes
        /// this value plus a suffix, so the label never accumulates suffixes.
        /// </summary>
        private string _baseName;
        private TMPro.TextMeshProUGUI _textText;

        /// <summary>
        /// Stored by MSB_Start and possibly null; this class never invokes it, which leaves it to
        /// subclasses.
        /// </summary>
        protected MenuManager.MenuSequenceCallback _sequenceCallback;

        // HUD表示かの判定
        private bool _hudMode = false;

        /// <summary>
        /// シーケンスタイプ
        /// </summary>
        public enum SequenceType
        {
            INIT,
            START_WAIT,
            START,
            IN,
            UPDATE,
            END,
            OUT,
            FINISH,
            DESTROY,
        }

        /// <summary>
        /// メニューIDを取得
        /// </summary>
        /// <returns>メニューID</returns>
        public MenuManager.MenuID GetMenuID()
        {
            return _menuID;
        }

        /// <summary>
        /// シーケンスモードを取得
        /// </summary>
        /// <returns>シーケンスモード</returns>
        public SequenceType GetNowSequenceType()
        {
            return _sequenceType;
        }

        //
        // HUD表示はメニューイン・アウトのSEを再生しない
        //
        public void SetHudMode()
        {
            _hudMode = true;
        }

        //
        // State変更
        //
        public void SetSequenceType(SequenceType setType)
        {
            _sequenceType = setType;
        }

        //　MenuSequence側共通初期化
        public void MSB_Initualize(MenuManager.MenuID menuID)
        {
            // Returns null when the object has no TextMeshProUGUI; every stage checks _textText
            // before writing, so the label is optional.
            _textText = this.gameObject.GetComponent<TMPro.TextMeshProUGUI>();
            if (_textText != null) {
                _baseName = _textText.text;
                _textText.text = _baseName + ":Initualize";
            }

            // Adds a fresh MenuCursorBase on every call, so initialising the same object twice
            // leaves two cursor components on it.
            _menuCursor = this.gameObject.AddComponent<MenuCursorBase>();
            _menuCursor.Initualize();

            _menuID = menuID;
            _cursorLock = false;
            // The default MenuInitualize calls MenuSequenceNext before the ForceMove below, so the
            // advance is requested before the cursor reaches _firstCursor.
            MenuInitualize();

            _menuCursor.ForceMove(_firstCursor);
        }

        public void MSB_StartWait()
        {
            if (_textText != null) {
                _textText.text = _baseName + ":MenuStartWait";
            }
            // 強制終了されたままになっていた場合を考慮して初期化する
            _closeFlag = false;
            MenuStartWait();
        }

        public void MSB_Start(object startUpData = null, MenuManager.MenuSequenceCallback callback = null)
        {
            if (_textText != null) {
                _textText.text = _baseName + ":MenuStart";
            }
            _startUpData = startUpData;
            // Both values are stored before MenuStart runs, so an override can read them; both
            // default to null when a caller omits them.
            _sequenceCallback = callback;

            // 強制終了されたままになっていた場合を考慮して初期化する
            _closeFlag = false;
            MenuStart();
        }

        public void MSB_Update()
        {
            if (_textText != null) {
                // Current is null until the cursor has a target, in which case the label shows
                // only the stage name.
                if (_menuCursor.Current != null) {
                    _textText.text = _baseName + ":MenuUpdate" + " カーソル位置" + _menuCursor.Current.gameObject.name;
                } else {
                    _textText.text = _baseName + ":MenuUpdate";
                }
            }
            // A locked cursor only skips cursor movement; MenuUpdate still runs, so the default
            // cancel-to-close keeps working while locked.
            if (_cursorLock == false) {
                _menuCursor.CursorUpdate();
            }
            MenuUpdate();
        }

        public void MSB_FixedUpdate()
        {
            MenuFixedUpdate();
        }

        public void MSB_MenuEnd()
        {
            if (_textText != null) {
                _textText.text = _baseName + ":MenuEnd";
            }
            MenuEnd();
        }

        public void MSB_MenuIn()
        {
            if(_textText != null) {
                _textText.text = _baseName + ":MenuIn";
            }
            MenuIn();
        }
        private void MSB_PlayMenuInSe()
        {
            // SetHudMode is one-way: no method clears _hudMode, so a HUD menu stays silent for the
            // rest of its life.
            if(_hudMode == false && _menuInOutSePlay == true) {
                Singleton<SoundManager>.Instance.PlaySe("MENU_IN", SoundManager.SeType.COMMON);
            }
        }
        public void SetMenuInOutSeFlag(bool setFlag)
        {
            _menuInOutSePlay = setFlag;
        }

        public void MSB_MenuOut()
        {
            if (_textText != null) {
                _textText.text = _baseName + ":MenuOut";
            }
            MenuOut();
        }

        private void MSB_PlayMenuOutSe()
        {
            if (_hudMode == false && _menuInOutSePlay == true) {
                Singleton<SoundManager>.Instance.PlaySe("MENU_OUT", SoundManager.SeType.COMMON);
            }
        }

        public void MSB_MenuFinish()
        {
            if (_textText != null) {
                _textText.text = _baseName + ":MenuFinish";
            }
            MenuFinish();
        }

        public void MSB_MenuDestroy()
        {
            if (_textText != null) {
                _textText.text = _baseName + ":MenuDestroy";
            }
            MenuDestroy();
        }

        // 強制的にメニュー閉じる
        public void ForceMenuClose()
        {
            MenuClose();
        }

        /// <summary>
        /// メニュー閉じる
        /// </summary>
        protected void MenuClose()
        {
            // A repeated close only logs a warning and then proceeds, so MenuSequenceNext is
            // requested again.
            if (_closeFlag == true) {
                Debug.LogWarning("MenuSequenceBase Error! MenuClose Repeated. GameObject:" + this.gameObject.name);
            }
            _closeFlag = true;
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public bool IsCloseCommand()
        {
            return _closeFlag;
        }

        /// <summary>
        /// Counts down with unscaledDeltaTime, so the delay still elapses when Time.timeScale is 0.
        /// At 60 fps the default 0.5 s is about 30 frames. A time of 0 or less skips the loop, and
        /// the advance happens inside the StartCoroutine call.
        /// </summary>
        public IEnumerator DelaySequenceNext(float time = 0.5f)
        {
            float delayWait = time;
            while (delayWait > 0.0f)
            {
                delayWait -= Time.unscaledDeltaTime;
                yield return null;
            }

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// Animatorのアニメーション終了のWait
        /// </summary>
        protected IEnumerator WaitAnimation(UnityEngine.Animator animator, UnityAction action)
        {
            // Skipping one frame lets the Animator apply a trigger set just before this call;
            // otherwise the state info could still describe the previous, finished state with
            // normalizedTime at or above 1, and the action would fire at once.
            yield return null;

            // Reads layer 0 only. In a looping state normalizedTime keeps growing past 1, so the
            // action fires at the end of the first loop.
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return null;
            }

            action();
        }

        /// 以下、仮想関数
        public virtual void MenuInitualize()
        {
            // The default initialisation has no work, so it asks to advance at once.
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }
        public virtual void MenuStartWait()
        {
        }
        /*
		 * メニュー開始時に基本呼ばれる関数
		 */
        public virtual void MenuStart()
        {
            // The default start, and likewise in, end, out, finish and destroy, waits 0.5 s of
            // unscaled time and then advances.
            StartCoroutine(DelaySequenceNext());
        }
        /*
         * メニューが開かれて、アニメーション等が終わった時に呼ばれる関数
         */
        public virtual void MenuIn()
        {
            StartCoroutine(DelaySequenceNext());
        }
        /*
         * 毎フレーム呼ばれる関数（ビジー・アウト）
         */
        public virtual void MenuUpdate()
        {
            // Pressing the controller cancel button closes the menu; an override that replaces
            // MenuUpdate loses this unless it calls the base.
            if ( Input.GetButtonDown( GameManager.GetControllerButtonCancel() ) ) {
                MenuClose();
            }
        }
        /*
         * 物理エンジン演算
         */
        public virtual void MenuFixedUpdate()
        {
        }
        /*
         * UISequenceがメニューから兄弟移動する時に
         * メニューを閉じるアニメーション等が終わった時に呼ばれる関数
         */
        public virtual void MenuEnd()
        {
            StartCoroutine(DelaySequenceNext());
        }
        /*
         * メニューが閉じて中のアニメーション等が終わった時に呼ばれる関数
         */
        public virtual void MenuOut()
        {
            StartCoroutine(DelaySequenceNext());
        }
        /*
         * 設定上外しかたした時に、呼ばれる関数
         */
        public virtual void MenuFinish()
        {
            StartCoroutine(DelaySequenceNext());
        }
        /*
         * 削除
         */
        public virtual void MenuDestroy()
        {
            // 破棄された時（シーン切り替え時・強制的に外した時）アニメーションやWait処理中の場合コールバックが帰ってこない問題に対応
            StartCoroutine(DelaySequenceNext());
        }

        public virtual void LockCursor()
        {
            _cursorLock = true;
        }

        public virtual void UnLockCursor()
        {
            _cursorLock = false;
        }

        public virtual void VisibleEnable()
        {
            this.gameObject.SetActive(true);
        }

        public virtual void VisibleDisable()
        {
            // Deactivating the GameObject also stops coroutines running on it, including a pending
            // DelaySequenceNext or WaitAnimation, so no advance is requested for that stage.
            this.gameObject.SetActive(false);
        }

        //更新処理（メニュー中に情報が変わった時に使う）
        public virtual void Refresh()
        {
        }

        // メインメニューが開かれた時に呼ばれる
        public virtual void MainMenuOpen()
        {
        }

        // メインメニューが閉じられた時に呼ばれる
        public virtual void MainMenuClose()
        {
        }

        // 言語が切り替わった時に呼ばれる関数
        public virtual void MenuChangeLanguage(Master.Language lang)
        {
        }

        // オーバーレイメニューとスタックで重なっているメニューのインポートから戻る時に呼ばれる
        public virtual void ResumeMenuOverRay()
        {
        }
    }
}
