/*
 * Sets the guide labels for the circle and cross buttons once at Start, swapping the execute and
 * cancel texts when GameManager reports the PS4 button swap.
 */
using Pritavex.Core;
using TMPro;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
    public class OptionControllerGuidePS4Swap : MonoBehaviour
	{
		[SerializeField]
		[Header("○ボタンのテキスト")]
		TextMeshProUGUI _textCircleButton;
		[SerializeField]
		[Header("☓ボタンのテキスト")]
		TextMeshProUGUI _textCrossButton;


		//開始時に、ボタン入れ替えと、それに伴う各文字入れ替えを行う
		void Start()
		{
			//＊＊＊startで行うのは、Fadeが抜けて開始し終わってからフラグが常に立たない問題が発生するため＊＊＊//
			//＊＊＊全体的にUI初期化時には問題を引き起こすので、ボタン交換フラグはFadeからbuildしている＊＊＊//
			if (Singleton<GameManager>.Instance.IsSwappedForPS4Button())
			{
				// Swapped layout: circle cancels and cross executes.
				this._textCircleButton.text = "キャンセル（もどる）";
				this._textCrossButton.text = "実行";
			}
			else
			{
				this._textCircleButton.text = "実行";
				this._textCrossButton.text = "キャンセル（もどる）";
			}
		}
	}
}
