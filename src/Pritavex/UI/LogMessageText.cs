/*
 * Shows one log line in a timed sequence: fade in, stay, fade out, collapse its height, move to
 * the end of its parent's children, then report through FinishedEvent. Show starts the sequence
 * only when none is running, and IsVisible is true until the coroutine clears _action. Start
 * caches the text component and the full height, then deactivates the object, so Show relies on
 * Start having run first.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using System.Collections;
using EasingLerps;

namespace Pritavex.UI
{
	[RequireComponent(typeof(TextMeshProUGUI))]
	public class LogMessageText : MonoBehaviour
	{
		/// <summary>
		/// All durations are in seconds, about 3.8 s from Show to finish, plus any frame overshoot.
		/// </summary>
		private static readonly float SHOW_DURATION = 0.5f;
		private static readonly float STAY_DURATION = 2.0f;
		private static readonly float HIDE_DURATION = 1.0f;
		private static readonly float SCROLL_DURATION = 0.3f;

		public UnityAction<LogMessageText> FinishedEvent = null;

		public TextMeshProUGUI TextMesh { get { return _text; } }
		public bool IsVisible { get { return (_action != null); } }

		private TextMeshProUGUI _text = null;
		private IEnumerator _action = null;
		/// <summary>
		/// The full height is recorded once in Start. The scroll step shrinks the line from this
		/// height and then restores it.
		/// </summary>
		private float _height = 0f;

		private void Start()
		{
			_text = GetComponent<TextMeshProUGUI>();
			gameObject.SetActive(false);
			//サイズを保存
			RectTransform rt = this.GetComponent<RectTransform>();
			_height = rt.rect.height;
		}

		public void Show(string message, Color color)
		{
			// If a sequence is already running, the new message is dropped, not queued.
			if(_action == null)
			{
				_text.text = message;
				_text.color = color;
				gameObject.SetActive(true);

				_action = ShowCoroutine();
				StartCoroutine(_action);
			}
		}

		/// <summary>
		/// 表示状態
		/// </summary>
		/// <returns></returns>
		private IEnumerator ShowCoroutine()
		{
			/*フェードイン*/
			float time = 0f;
			while(time < SHOW_DURATION)
			{
				// Clamping makes the last step reach progress 1 exactly, which ends the loop with
				// alpha at its final value.
				time = Mathf.Clamp(time + Time.deltaTime, 0f, SHOW_DURATION);
				float progress = (time / SHOW_DURATION);
				_text.alpha = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseIn, progress, 0f, 1f, 1f);
				yield return new WaitForEndOfFrame();
			}
			/*待機*/
			yield return new WaitForSeconds(STAY_DURATION);
			/*フェードアウト*/
			time = 0f;
			while(time < HIDE_DURATION)
			{
				time = Mathf.Clamp(time + Time.deltaTime, 0f, HIDE_DURATION);
				float progress = (time / HIDE_DURATION);
				// The 1 and -1 arguments run the alpha down from 1, mirroring the 0 and 1 of the
				// fade-in.
				_text.alpha = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseOut, progress, 1f, -1f, 1f);
				yield return new WaitForEndOfFrame();
			}
			/*スクロール*/
			{
				RectTransform rt = this.GetComponent<RectTransform>();
				time = 0f;
				while(time < SCROLL_DURATION)
				{
					time = Mathf.Clamp(time + Time.deltaTime, 0f, SCROLL_DURATION);
					float progress = (time / SCROLL_DURATION);
					float size = Easing.EasingLerp(Easing.EaseFunc.Sine, Easing.EaseType.EaseOut, progress, 1f, -1f, 1f);
					// At progress 1 the size reaches 0, so the line has fully collapsed before it
					// moves.
					rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size * _height);
					yield return new WaitForEndOfFrame();
				}

                //一番後ろへ送る
				rt.SetSiblingIndex(rt.parent.childCount - 1);
				// The height is restored after the move so the line is full size again when it is
				// reused.
				rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _height);

				gameObject.SetActive(false);

				// FinishedEvent must be assigned before the sequence ends. _action is cleared only
				// after this call, so a Show called from the handler is ignored.
				FinishedEvent.Invoke(this);
				_action = null;
			}
		}
	}
}
