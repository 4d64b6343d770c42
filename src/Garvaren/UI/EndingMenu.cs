/*
 * Shows the ending text on a CanvasGroup that fades in over _fadeTime seconds, starting from
 * MenuStart. Input is accepted only after the fade-in. The first accepted press fades the group
 * out and then opens the save menu as an overlay with "SAVE". When the manager resumes this menu
 * from that overlay, ResumeMenuOverRay invokes the callback given to SetCallback.
 */
using System.Collections;
using UnityEngine;
using Garvaren.Core;
using Dogs.Core;

namespace Garvaren.UI
{
	public class EndingMenu : MenuSequenceBase
	{
		/// <summary>
		/// 終了時呼び出されるデリゲート
		/// </summary>
		public delegate void Callback();

		/// <summary>
		/// テロップ終了時に開かれるページへのポインタ
		/// </summary>
		protected Callback _callback;

		[SerializeField]
		[Header("エンディングテキスト")]
		private GameObject _text;
		/// <summary>
		/// Seconds for each fade. SetFadeTime affects a fade only if it is called before MenuStart
		/// or before the press that starts the fade-out.
		/// </summary>
		private float _fadeTime = 3.0f;
		private CanvasGroup _canvasGroup;
		/// <summary>
		/// False during the fade-in and again after the first accepted press, so repeated presses
		/// start only one fade-out.
		/// </summary>
		private bool _isCallbackExecutable;

		/// <summary>
		/// テロップが流れ終わった時呼び出すデリゲートのセット
		/// </summary>
		/// <param name="callback">デリゲート</param>
		public void SetCallback(Callback callback)
		{
			_callback = callback;
		}

		public void SetFadeTime(float fadeTime)
		{
			_fadeTime = fadeTime;
		}

		/// <summary>
		/// メニュー初期化
		/// </summary>
		public override void MenuInitualize()
		{
			SetMenuInOutSeFlag(false);

			if (null != _text)
			{
				_text.SetActive(true);
			}

			if(null == _canvasGroup)
			{
				_canvasGroup = GetComponent<CanvasGroup>();
			}


			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		/// <summary>
		/// メニュー開始前
		/// </summary>
		public override void MenuStartWait()
		{
		}

		/// <summary>
		/// メニュー開始
		/// </summary>
		public override void MenuStart()
		{
			if(_canvasGroup)
			{
				_canvasGroup.alpha = 0;
			}

			_isCallbackExecutable = false;
			StartCoroutine(FadeIn());

			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		private IEnumerator FadeIn()
		{
			var alphaValue = 0.0f;

			while (alphaValue < 0.99f)
			{
				// Alpha rises by deltaTime/_fadeTime each frame. With 3 seconds at 60 frames per
				// second the step is about 0.0056, so the loop ends after 179 frames, about three
				// seconds. A _fadeTime of 0 makes the step infinite, which the clamp turns into 1,
				// so the fade ends in one frame.
				alphaValue += Mathf.Clamp(Time.deltaTime / _fadeTime, 0, 1);

				_canvasGroup.alpha = alphaValue;

				yield return null;
			}
			
			_isCallbackExecutable = true;

			yield return null;
		}

		private IEnumerator FadeOut()
		{
			var alphaValue = 1.0f;

			while (alphaValue > 0.0f)
			{
				// The loop exits once alpha is at or below zero, and only then is the save menu
				// opened.
				alphaValue -= Mathf.Clamp(Time.deltaTime / _fadeTime, 0, 1);

				_canvasGroup.alpha = alphaValue;

				yield return null;
			}
			Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.SAVELOAD_ROOT, MenuManager.MenuOpenType.OVERRAY, "SAVE", null);
			yield return null;
		}

		/// <summary>
		/// メニューイン
		/// </summary>
		public override void MenuIn()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		/// <summary>
		/// メニュー更新
		/// </summary>
		public override void MenuUpdate()
		{
			if (Input.GetButtonDown ("Cancel") || Input.GetButtonDown ("Decide")
			  || Input.GetButtonDown ("Decide KeyBoard") || Input.GetButtonDown ("Cancel KeyBoard")
			     || (Input.GetMouseButtonDown (0) && !GameManager.IsGamePadMode ())) {
				if(_isCallbackExecutable)
				{
					_isCallbackExecutable = false;
					StartCoroutine(FadeOut());
				}
			}
		}

		/// <summary>
		/// メニュー終了
		/// </summary>
		public override void MenuEnd()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		/// <summary>
		/// メニューアウト
		/// </summary>
		public override void MenuOut()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		/// <summary>
		/// メニュー終了処理
		/// </summary>
		public override void MenuFinish()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuDestroy()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		/// <summary>
		/// メニュー表示有効時
		/// </summary>
		public override void VisibleEnable()
		{
		}

		/// <summary>
		/// メニュー表示無効時
		/// </summary>
		public override void VisibleDisable()
		{
		}

		public override void ResumeMenuOverRay()
		{
			if (_callback != null)
			{
				this._callback();
			}
		}
	}
}
