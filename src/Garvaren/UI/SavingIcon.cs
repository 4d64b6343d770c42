/*
 * Shows a saving indicator through an Animator bool while a save or load runs, as a menu in the
 * MenuManager sequence. MenuInitualize fetches the Animator, MenuStart resets the timer and shows
 * the icon, and MenuUpdate closes the menu only once showMinTime seconds of unscaled time have
 * passed and SaveManager reports no save or load in progress. MenuEnd hides the icon, and
 * MenuFinish calls the sequence callback, if set, before advancing.
 */
using Dogs.Core;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;

namespace Garvaren.UI
{
    public class SavingIcon : MenuSequenceBase
    {
        /// <summary>
        /// Fetched from this GameObject in Initialize; Show and Hide need Initialize to have run
        /// first.
        /// </summary>
        private Animator _savingAnimator;

        private const string _showKey = "Show";

        private float timer;

        /// <summary>
        /// In seconds; keeps even a very short save visible for at least this long.
        /// </summary>
        private float showMinTime = 0.1f;

        public void Initialize()
        {
            _savingAnimator = GetComponent<Animator>();
        }

        public void Show()
        {
            _savingAnimator.SetBool(_showKey, true);
        }

        public void Hide()
        {
            _savingAnimator.SetBool(_showKey, false);
        }

        // ++++++++++++++++++++++++++++++++++++++++++++++++++++
        // MenuSequenceBase
        // ------------------------------------------------------------------
        // Public Functions
        // ------------------------------------------------------------------
        public override void MenuInitualize()
        {
            Initialize();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
            // nop
        }

        public override void MenuStart()
        {
            timer = 0.0f;
            Show();
            MenuManager.Instance.MenuSequenceNext(this);
        }
        public override void MenuIn()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            // Unscaled time, so a changed or zero timeScale does not slow or stop the minimum
            // display time.
            timer += Time.unscaledDeltaTime;
            if (timer < showMinTime)
            {
                return;
            }

            if (SaveManager.IsCurrentSaveLoad())
            {
                return;
            }

            MenuClose();
        }

        public override void MenuEnd()
        {
            Hide();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuFinish()
        {
            // ====================================================================
            // メニュー終了時の処理
            if (_sequenceCallback != null)
            {
                _sequenceCallback();
            }
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
    }
}
