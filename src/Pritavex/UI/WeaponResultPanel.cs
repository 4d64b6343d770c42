/*
 * Result panel that shows itself, plays the rarity star animation for either an engine or a
 * weapon, and moves the menu cursor onto itself. Decide or Cancel then start a two-second unscaled
 * delay, after which the panel hides and calls the stored callback. Once closing has begun,
 * further presses are ignored through _finishResult.
 */
using System.Collections;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.UI
{
    public class WeaponResultPanel : MonoBehaviour
    {
        private Callback _callback;
        private bool _finishResult = false;
        [SerializeField]
        private StatusVehicleDescription _statusVehicleDescription;
        private float _waitTime = 0f;
        /// <summary>
        /// Clears the finished flag so the panel can be shown again. rarityCount is passed on as
        /// the zero-based star trigger index.
        /// </summary>
        public void Initialize (Callback callBack, int rarityCount, bool engineFlag) {
            this._callback = callBack;
            this._finishResult = false;
            this.gameObject.SetActive(true);
            if ((_statusVehicleDescription != null)) { 
                if ((engineFlag == true)) {
                    this._statusVehicleDescription.StartAnimationEngineStar(rarityCount);
                }
                else {
                    this._statusVehicleDescription.StartAnimationWeaponStar(rarityCount);
                }
            }
            Singleton<MenuCursor>.Instance.Move(this.gameObject.GetComponent<MenuCursorTarget>());
        }
        public void Decide() {
            if ((this._finishResult == true)) { 
                return;
            }
            // The coroutine is started by name, so this string must match the coroutine method's
            // name.
            this.StartCoroutine("DlayClose");
        }
        public void Cancel() {
            if ((this._finishResult == true)) {
                return;
            }
            this.StartCoroutine("DlayClose");
        }
        private IEnumerator DlayClose() {
            this._finishResult = true;
            // The wait starts from zero on every close, so a reused panel waits the full delay again.
            this._waitTime = 0f;
            // Unscaled time keeps counting while the game is paused.
            while (this._waitTime < 2.0) {
                this._waitTime += Time.unscaledDeltaTime;
                yield return null;
            }
            this.gameObject.SetActive(false);
            // The callback runs only after the panel is deactivated.
            this._callback();
        }
        public delegate void Callback();
    }
}
