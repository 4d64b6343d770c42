/*
 * Pauses the game behind a blurred capture of the screen. Show captures the blur and locks player
 * control, waits 0.1 seconds of real time, then pauses system time and calls completed. Hide
 * undoes these steps at once.
 */
using System.Collections;
using Cinemachine;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI
{
    public class StaticBluredScreenController : Singleton<StaticBluredScreenController>
    {
        [SerializeField]
        private StaticBluredScreen _bluredScreen;

        public IEnumerator Show(UnityEngine.Events.UnityAction completed)
        {
            ShowMenuBlur(true);

            // Real time is used, so this wait passes whatever Time.timeScale is.
            yield return new WaitForSecondsRealtime(0.1f);

            TimeManager.SystemTime.Pause();

            // completed must not be null, because Invoke on null throws.
            completed.Invoke();
        }

        public void Hide(UnityEngine.Events.UnityAction completed)
        {
            ShowMenuBlur(false);

            TimeManager.SystemTime.Resume();

            completed.Invoke();
        }

        protected void ShowMenuBlur(bool isShow)
        {
            if (isShow)
            {
                _bluredScreen.Capture();
                CamController.Instance.LockPlayerControl();
            }
            else
            {
                _bluredScreen.Release();
                CamController.Instance.UnlockPlayerControl();
            }
        }
    }
}
