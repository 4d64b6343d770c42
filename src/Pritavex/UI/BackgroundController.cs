/*
 * Singleton that shows one full-screen background sprite loaded through Addressables, with an
 * Animator fading it in and out. Show counts each request; when the background is hidden or hiding
 * it loads and shows the new sprite, when the same resource is already up it completes at once,
 * and otherwise it hides, swaps and shows. Hide plays the hide animation, releases the sprite and
 * deactivates the object unless a Show came in meanwhile. Each step waits by polling until the
 * animator reaches keepShow or keepHide.
 */
using System.Collections;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Pritavex.Library;

namespace Pritavex.UI
{
    public class BackgroundController : Singleton<BackgroundController>
    {
        [SerializeField] Animator _animator = null;
        [SerializeField] Image _image = null;
        [SerializeField] UiCameraController _uiCamera = null;

        Texture _texture = null;
        string _lastResourceName = null;
        Sprite _lastSprite = null;
        /// <summary>
        /// Increases on every Show and is never reset; Hide compares it against a snapshot.
        /// </summary>
        int _showRequests = 0;

        protected override void Awake()
        {
            base.Awake();
            // The object starts inactive after the singleton setup in base.Awake.
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 任意の背景画像を表示します
        /// </summary>
        /// <param name="resourceName">背景画像のリソース名</param>
        /// <param name="completed">背景画像が表示されたときのコールバック</param>
        public void Show(string resourceName, UnityAction completed)
        {
            _showRequests++;
            gameObject.SetActive(true);

            var state = _animator.GetCurrentAnimatorStateInfo(0);
            // When hidden or hiding, the sprite is loaded and shown without a hide step first.
            if (state.IsName("keepHide") || state.IsName("toHide")) {
                StartCoroutine(ReplaceResource(resourceName, (replaced) => {
                    StartCoroutine(StartShow(completed));
                }));
            }
            else {
                // In any other state, a request for the current resource completes immediately
                // with no animation.
                if (_lastResourceName == resourceName) {
                    completed?.Invoke();
                }
                else {
                    StartCoroutine(StartHide(() => {
                        StartCoroutine(ReplaceResource(resourceName, (replaced) => {
                            StartCoroutine(StartShow(completed));
                        }));
                    }));
                }
            }
        }

        /// <summary>
        /// 背景画像を非表示にします
        /// </summary>
        /// <param name="completed">非表示になったときのコールバック</param>
        public void Hide(UnityAction completed)
        {
            // The object must be active for its coroutines to run; it is deactivated again only
            // after completed has been called, and only if no Show was requested meanwhile.
            gameObject.SetActive(true);
            // Example: Hide takes the snapshot 3; a Show during the hide raises the counter to 4,
            // so the object stays active.
            var requests = _showRequests;
            StartCoroutine(StartHide(() => {
                completed?.Invoke();
                if (requests == _showRequests) {
                    gameObject.SetActive(false);
                }
            }));
        }

        IEnumerator StartShow(UnityAction done)
        {
            // Waits one frame before setting the animator parameter.
            yield return null;

            _animator.SetBool("Show", true);
            yield return WaitAnimation("keepShow");

            done?.Invoke();
        }

        IEnumerator StartHide(UnityAction done)
        {
            yield return null;

            _animator.SetBool("Show", false);
            yield return WaitAnimation("keepHide");

            // Releasing the sprite and clearing the name means that a later Show of the same
            // resource loads it again.
            if (null != _lastSprite) {
                Addressables.Release(_lastSprite);
                _lastSprite = null;
            }
            _lastResourceName = null;
            done?.Invoke();
        }

        IEnumerator ReplaceResource(string resourceName, UnityAction<bool> done)
        {
            // The same resource name completes with false and does not wait for the animator.
            if (_lastResourceName == resourceName) {
                done?.Invoke(false);
            }
            else {
                // The old sprite is released only after the hidden state is reached, so it is not
                // released while still on screen.
                yield return WaitAnimation("keepHide");

                if (null != _lastSprite) {
                    Addressables.Release(_lastSprite);
                    _lastSprite = null;
                }

                AssetUtils.LoadAsset(resourceName, (Sprite sprite) => {
                    _lastResourceName = resourceName;
                    _lastSprite = sprite;
                    _image.sprite = sprite;
                    done?.Invoke(true);
                });
            }
        }

        IEnumerator WaitAnimation(string finalState)
        {
            // Checks every frame and ends only once the current state on layer 0 has the given
            // name.
            yield return new WaitWhile(() => !_animator.GetCurrentAnimatorStateInfo(0).IsName(finalState));
        }
    }
}
