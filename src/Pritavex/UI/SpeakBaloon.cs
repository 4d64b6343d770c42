/*
 * A speech balloon that turns to face the camera every frame and shows or hides itself through
 * coroutines that switch its scale between one and zero. A static counter shared by all balloons
 * is raised by Lock and lowered by Unlock. While it is above zero, it hides every balloon whose
 * ForceShow is not set. PermitActivate allows or denies a single balloon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.Core;

namespace Pritavex.UI
{
    /// <summary>
    /// 会話吹き出し
    /// </summary>
    public class SpeakBaloon : MonoBehaviour
    {
        static int _lock;
        static bool ShutUpAll => _lock > 0;
        public bool ForceShow { get; set; }

        static readonly float MAGNITUDE_THRESHOLD = 3f;

        void Start()
        {
            // Starts hidden at zero scale, which matches _showing = false.
            transform.localScale = Vector3.zero;
            _showing = false;
            _animation = null;
            _permitShow = true;
        }

        /// <summary>
        /// Holds the running show or hide coroutine; while it is non-null, Update starts no other,
        /// so the two never overlap.
        /// </summary>
        IEnumerator _animation;
        bool _showing;
        bool _permitShow;

        void Update()
        {
            transform.LookAt(CamController.Instance.Camera.transform, Vector3.up);

            bool isNear = false;

            // && binds tighter than ||, so ForceShow alone is enough to show the balloon.
            if (ForceShow || !ShutUpAll && _permitShow && isNear)
            {
                if (!_showing && _animation == null)
                {
                    _animation = ShowCoroutine();
                    StartCoroutine(_animation);
                }
            }

            // This condition is the exact negation of the show condition, so in any frame at most
            // one branch can start a coroutine.
            if (!ForceShow && (ShutUpAll || !_permitShow || !isNear))
            {
                if (_showing && _animation == null)
                {
                    _animation = HideCoroutine();
                    StartCoroutine(_animation);
                }
            }
        }

        IEnumerator ShowCoroutine()
        {
            yield return StartCoroutine(ShowEffect());
            // The flags change only after the effect has finished.
            _showing = true;
            _animation = null;
        }

        IEnumerator HideCoroutine()
        {
            yield return StartCoroutine(HideEffect());
            _showing = false;
            _animation = null;
        }

        public static void Lock() => _lock++;
        public static void Unlock() => _lock--;

        public void PermitActivate(bool active)
        {
            _permitShow = active;
        }

        public void UpdateText(string msgId)
        {
        }

        /// <summary>
        /// Overridable; the base version switches the scale at once and then waits one frame.
        /// </summary>
        protected virtual IEnumerator ShowEffect()
        {
            transform.localScale = Vector3.one;
            yield return null;
        }

        protected virtual IEnumerator HideEffect()
        {
            transform.localScale = Vector3.zero;
            yield return null;
        }
    }
}
