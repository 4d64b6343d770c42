/*
 * Turns a press of one named input button into a UnityEvent that carries this option's fixed
 * integer, ignoring presses in the first frames after the object is enabled.
 */
using System;

using UnityEngine;
using UnityEngine.UI;


namespace Pritavex.UI
{

	public class MessageSelect : MonoBehaviour
	{

		/// ウインドウ表示直後にButtonに触れても何も起こらない猶予時間
		private const int COUNT_SAFE_FRAME = 3;

		// ビュー
		[SerializeField]
		private Text _text = null;
		[SerializeField]
		private int _inputValue = 0;
		[SerializeField]
		private string _inputName;
		[SerializeField]
		private SelectInputEvent _onInput = null;
		
		/// <summary>
		/// Counts the frames since OnEnable; it is clamped at COUNT_SAFE_FRAME, so it stops at 3.
		/// </summary>
		private int _safeFrame = 0;

		private void OnEnable()
		{
			_safeFrame = 0;
		}

		private void Update()
		{
			_safeFrame = Mathf.Clamp(_safeFrame + 1, 0, COUNT_SAFE_FRAME);
			if (_safeFrame == COUNT_SAFE_FRAME && Input.GetButtonDown(_inputName)) {
				_onInput.Invoke(_inputValue);
			}
		}

		// ビューに文字を設定
		public void SetText(string text)
		{
			_text.text = text;
		}


		/// <summary>
		/// Serializable so that the int event can be wired up in the Inspector.
		/// </summary>
		[Serializable]
		public class SelectInputEvent : UnityEngine.Events.UnityEvent<int>
		{
		}
	}
}
