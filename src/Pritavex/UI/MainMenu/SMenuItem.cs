/*
 * A menu entry that copies _title into its text on Awake and starts unfocused. The Focus property
 * stores the selected state and switches the focus image's highlight on or off.
 */
using UnityEngine;

using Pritavex.Core;
using TMPro;
using UnityEngine.UI;

namespace Pritavex.UI.MainMenu
{
	public class SMenuItem : MonoBehaviour
	{
		// タイトル/ラベル
		[SerializeField]
		public string _title;

		// テキスト
		[SerializeField]
		public TextMeshProUGUI _text;
		
		// フォーカスイメージ
		[SerializeField]
		public Image _focusImage;
		
		// 選択されているかの状態フラグ
		bool _selected = false;

		// 初期化
		void Awake()
		{
			_text.text = _title;
			OnDefocus();
		}

		// フォーカスの状態のセットと取得(ボタン表現のフォーカスと合わせる)
		public bool Focus
		{
			set{ 
				_selected = value;
				if( _selected)
					OnFocus();
				else
					OnDefocus();
			}
			get{ return _selected; }
		}

		// フォーカス時
		private void OnFocus()
		{
                        // Orange (red 1, green 0.5, blue 0) at full alpha. The defocused color
                        // differs only in alpha 0, so only visibility changes.
                        _focusImage.color = new Color( 1f, 1.0f*0.5f, 0f/255f, 1.0f);
		}
		// 非フォーカス時
		private void OnDefocus()
		{
                       _focusImage.color = new Color( 1f, 1.0f*0.5f, 0f/255f, 0.0f);
		}
	} 
}
