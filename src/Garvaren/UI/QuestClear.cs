/*
 * Plays the quest clear animation and reports its end once through a callback. Show stores the
 * callback, plays a roar voice and starts a coroutine that waits a frame, activates the animator
 * object, waits another frame, then polls until the first layer's normalized time reaches 1.
 * ForceDisable stops the coroutine, hides the object and invokes the callback. It is reached from
 * three places: the coroutine's end, the decide button in MenuUpdate, and the main menu opening.
 */
using Dogs.Core;
using Garvaren.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Garvaren.UI
{
    /// <summary>
    /// クエストクリア演出
    /// </summary>
    public class QuestClear : MenuSequenceBase
    {
        [SerializeField] private Animator _animator;

        /// <summary>
        /// Callback held from Show until ForceDisable takes and clears it.
        /// </summary>
        private UnityAction _completed;

        /// <summary>
        /// Kept so ForceDisable can stop the animation early.
        /// </summary>
        private Coroutine _animation;

        /// <summary>
        /// 処理を中断させて演出終了させる
        /// </summary>
        public void ForceDisable()
        {
            // Without an animator, nothing is hidden and no stored callback is invoked.
            if (_animator == null)
            {
                return;
            }

            // Can run from the animation end, from the decide button or when the main menu opens;
            // the callback is cleared so it fires only once, and the animator object is hidden.
            if (_animation != null)
            {
                StopCoroutine(_animation);
                _animation = null;
            }

            _animator.gameObject.SetActive(false);

            var completed = _completed;
            _completed = null;
            // Invoked after the object is hidden, so the callback already sees the animation
            // ended.
            completed?.Invoke();
        }

        public void Show(UnityAction completed)
        {
            if (_animator == null)
            {
                return;
            }

            // Stores the callback before starting, so any of the three end paths can deliver it.
            _completed = completed;
            Singleton<SoundManager>.Instance.PlayVoice("VOICE_ROAR");
            _animation = StartCoroutine(StartAnimation());
        }

        /// <summary>
        /// 演出スタート
        /// </summary>
        private IEnumerator StartAnimation()
        {
            yield return StartShow();

            ForceDisable();
        }

        private IEnumerator StartShow()
        {
            // Waits one frame before activating the animator object.
            yield return null;

            _animator.gameObject.SetActive(true);

            // One more frame with the object active before reading its state info.
            yield return null;

            // normalizedTime reaches 1 when the first pass of the current state on layer 0
            // completes.
            while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return null;
            }
        }

        /// <summary>
        /// シーケンス開始時。 
        /// </summary>
        public override void MenuInitualize()
        {
            // Starts hidden, so MenuUpdate's active check ignores the decide button until Show
            // runs.
            _animator.gameObject.SetActive(false);
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {

        }

        /// <summary>
        /// シーケンス開始。
        /// </summary>
        public override void MenuStart()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// シーケンス開始。
        /// </summary>
        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            // The decide button skips the animation only while it is visible.
            if (_animator.gameObject.activeSelf && Input.GetButtonDown(GameManager.GetControllerButtonDecide()))
            {
                ForceDisable();
            }
        }

        public override void MenuFixedUpdate()
        {

        }

        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// シーケンス完了。
        /// </summary>
        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void Refresh()
        {

        }

        /// <summary>
        /// メインメニュー開いた
        /// </summary>
        public override void MainMenuOpen()
        {
            // Opening the main menu ends the animation at once and still invokes the stored
            // callback.
            ForceDisable();
        }
    }
}
