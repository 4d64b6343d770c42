/*
 * Plays an Animator's slide-in and slide-out triggers and reports when each one has finished.
 * StartIn and StartOut refuse to run on an inactive object, without an Animator, or while either
 * transition is still running. Otherwise they store the callback and start a coroutine that waits
 * two frames, sets the trigger, waits a fixed real-time duration, marks the transition done and
 * calls back. OnDisable ends any transition in progress early, so its callback still runs.
 */
using System.Collections;
using UnityEngine;

namespace Pritavex.UI
{
    public class MenuSlideInOut : MonoBehaviour
    {
        public delegate void Callback();

        [SerializeField]
        [Header("イン時間")]
        private float _inTime = 1.0f;
        [SerializeField]
        [Header("イントリガー名")]
        private string _inTriggerName = "In";
        [SerializeField]
        [Header("アウト時間")]
        private float _outTime = 1.0f;
        [SerializeField]
        [Header("アウトトリガー名")]
        private string _outTriggerName = "Out";
        [SerializeField] private Animator _animator;
        private Callback _callBackOut;              // アウト完了時のコールバック
        private Callback _callBackIn;               // イン完了時のコールバック
        /// <summary>
        /// Both flags start true, meaning nothing is running; IsFinish requires both.
        /// </summary>
        private bool _finishSlideIn = true;			// イン完了フラグ
        private bool _finishSlideOut = true;		// アウト完了フラグ
        [SerializeField]
        [Header("アウト開始と同時に消すオブジェクト")]
        private GameObject _outDisableObject;


        /// <summary>
		/// イン開始
		/// </summary>
		/// <param name="callBack">_callBackIn</param>
		public void StartIn(Callback callBack = null)
        {
            // Unity cannot start coroutines on an inactive object, so the call is ignored.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (_animator == null)
            {
                Debug.LogWarning("MenuSlideInOut animater is null.");
                return;
            }

            if (!IsFinish())
            {
                return; // インアウト完了してないなら実行しない
            }

            _finishSlideIn = false;
            // Replaces any earlier callback; passing null means there is no callback.
            _callBackIn = callBack;
            StartCoroutine(SlideInWait());
        }

        /// <summary>
        /// アウト開始
        /// </summary>
        /// <param name="callBack">_callBackOut</param>
        public void StartOut(Callback callBack = null)
        {
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (_animator == null)
            {
                Debug.LogWarning("MenuSlideInOut animater is null.");
                return;
            }

            if (!IsFinish())
            {
                return; // インアウト完了してないなら実行しない
            }

            _finishSlideOut = false;
            _callBackOut = callBack;
            StartCoroutine(SlideOutWait());
        }

        private IEnumerator SlideInWait()
        {
            // 2フレーム待つ
            yield return null;
            yield return null;
            // The trigger fires on the third frame after the start call.
            _animator.SetTrigger(_inTriggerName);
            // 時間待つ
            yield return new WaitForSecondsRealtime(_inTime);
            _finishSlideIn = true;				// イン完了
            if (_callBackIn != null)			// コールバック呼び出し
            {
                _callBackIn();
            }
        }

        private IEnumerator SlideOutWait()
        {
            // 2フレーム待つ
            yield return null;
            yield return null;
            _animator.SetTrigger(_outTriggerName);
            // This object is switched off as the out animation starts, not after it ends.
            if (_outDisableObject != null)
            {
                _outDisableObject.SetActive(false);
            }
            // 時間待つ
            yield return new WaitForSecondsRealtime(_outTime);
            _finishSlideOut = true;             // アウト完了
            if (_callBackOut != null)           // コールバック呼び出し
            {
                _callBackOut();
            }
        }

        /// <summary>
        /// Stopping the coroutines would leave a transition unfinished, so each pending flag is set
        /// and its callback is called here. A later StartIn or StartOut is then not blocked.
        /// </summary>
        private void OnDisable()
        {
            StopAllCoroutines();
            if (!_finishSlideIn)
            {
                _finishSlideIn = true;
                if (_callBackIn != null)
                {
                    _callBackIn();
                }
            }
            if (!_finishSlideOut)
            {
                _finishSlideOut = true;
                if (_callBackOut != null)
                {
                    _callBackOut();
                }
            }
        }

        /// <summary>
        /// インが完了したか
        /// </summary>
        public bool IsFinishIn()
        {
            return _finishSlideIn;
        }

        /// <summary>
        /// アウトが完了したか
        /// </summary>
        public bool IsFinishOut()
        {
            return _finishSlideOut;
        }

        /// <summary>
        /// インアウトが完了したか
        /// </summary>
        public bool IsFinish()
        {
            bool finish = false;
            // インアウト共に終わっている
            if (_finishSlideIn && _finishSlideOut)
            {
                finish = true;
            }

            return finish;
        }
    }
}
