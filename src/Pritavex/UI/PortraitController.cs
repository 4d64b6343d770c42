/*
 * Shows one character portrait sprite loaded through Addressables and animates it in and out with
 * the animator's boolean "Show". Show first hides the current portrait if a different one is
 * requested, then swaps the sprite and plays the show animation; asking for the portrait already
 * on screen only calls back. _lastResourceName and _lastSprite record the loaded sprite, which is
 * released before a new one loads or when the portrait is hidden. The object stays inactive
 * between Hide and the next Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using Pritavex.Core;
using Pritavex.Library;


namespace Pritavex.UI
{
    public class PortraitController : Singleton<PortraitController> {
        private const int PARAMETER_TYPE_HIDE = 0;
        private const int PARAMETER_TYPE_SHOW = 1;
        
        [SerializeField]
		private Animator _animator = null;
        [SerializeField]
        private Image _image = null;


		private Texture _texture;
        private string _lastResourceName;
        private Sprite _lastSprite;

        protected override void Awake()
        {
            base.Awake();

            // Stays inactive until the first Show call.
            gameObject.SetActive(false);
        }

		public void Show(string resourceName, UnityAction completed)
        {
            // Unity cannot start a coroutine on an inactive object, so the object is activated
            // before StartCoroutine; Hide does the same.
            gameObject.SetActive(true);
            // コルーチンを開始
            StartCoroutine(ShowCoroutine(resourceName, completed));
        }


        private IEnumerator ShowCoroutine(string resourceName, UnityAction completed)
        {
            AnimatorStateInfo currStateInfo = _animator.GetCurrentAnimatorStateInfo(0);
            // keepHide and toHide mean the portrait is hidden or becoming hidden, so no extra hide
            // is needed before the swap.
            if (currStateInfo.IsName("keepHide") || currStateInfo.IsName("toHide"))
            {
                // Hideだったら直接すり替えたあとShowする

                // sprite置き換え
                yield return ReplaceResource(resourceName);

                // 表示開始する
                yield return StartShow();
            }
            else if(_lastResourceName != resourceName)
            {
                // Hide以外だったらいったん全部Hideしてからすり替える

                // 非表示化を待つ
                yield return StartHide();

                // spirte置き換え
                yield return ReplaceResource(resourceName);

                // 表示開始する
                yield return StartShow();
            }

            // 完了通知があったら返す
            completed?.Invoke();
        }

		public void Hide(UnityAction completed)
		{
            gameObject.SetActive(true);
            // コルーチンを開始
            StartCoroutine(StartHide(() => { completed.Invoke(); gameObject.SetActive(false); } ));
		}

        private IEnumerator StartShow()
        {
            // 1Frame後に実行
            yield return null;

            // アニメーション開始
            _animator.SetBool("Show", true);
            yield return WaitAnimation("keepShow");

            // 完了
        }

        private IEnumerator StartHide(UnityAction completed = null)
        {
            // 1Frame後に実行
            yield return null;

            // アニメーション開始
            _animator.SetBool("Show", false);
            yield return WaitAnimation("keepHide");

            // spriteをクリアする
            if(_lastSprite != null)
            {
                Addressables.Release(_lastSprite);
                _lastSprite = null;
            }

            // Forgetting the name makes the next Show load the sprite again, even for the same
            // resource.
            _lastResourceName = null;

            // 完了通知があったらやったよと通知する
            completed?.Invoke();
        }

        private IEnumerator ReplaceResource(string resourceName)
        {
            if(_lastResourceName != resourceName) {
                // 非表示化状態を待つ
                yield return WaitAnimation("keepHide");

                if(_lastSprite != null) {
                    Addressables.Release(_lastSprite);
                    _lastSprite = null;
                }

                bool loaded = false;

                AssetUtils.LoadAsset<Sprite>(resourceName, (Sprite sprite) => {
                    _lastResourceName = resourceName;
                    _lastSprite = sprite;
                    _image.sprite = sprite;

                    loaded = true;
                }, true, true);

                // Resumes once the load callback has set the sprite.
                yield return new WaitUntil(()=>loaded);
            }
        }

        private IEnumerator WaitAnimation(string finalState) {
            // Polls each frame until layer 0 is in finalState; if it already is, this returns at
            // once.
            yield return new WaitWhile(() => !_animator.GetCurrentAnimatorStateInfo(0).IsName(finalState));
        }
    }
}
