/*
 * Holds one guide tag. Each Set method shows exactly one of three frames (square, circle or
 * keyboard) and writes the button text and caption. The sprite asset on the button text is
 * replaced only when one is passed.
 */
using UnityEngine;

namespace Garvaren.UI
{
	/// <summary>
	/// ボタンガイドタグのView生成
	/// </summary>
	public class ButtonGuideTag :  MonoBehaviour
	{
		[SerializeField] [Header("説明テキスト")]
		private MenuText _infoText;

		[SerializeField] [Header("ボタンテキスト")]
		private MenuText _buttonText;

		[SerializeField] [Header("角アイコン")]
		private GameObject _buttonSquere;

		[SerializeField] [Header("丸アイコン")]
		private GameObject _buttonCircle;
		
		[SerializeField] [Header("キーボードアイコン")]
		private GameObject _buttonKeyboard;


		/// <summary>
		/// 角ボタン表示の設定
		/// </summary>
		/// <param name="buttonText">アイコンのテキスト</param>
		/// <param name="infoText">説明テキスト</param>
		/// <param name="spriteAsset">スプライトアセット</param>
		public void SetSquereButton(string buttonText, string infoText, TMPro.TMP_SpriteAsset spriteAsset = null)
		{
			// A null asset leaves whatever sprite asset the button text already had.
			if (spriteAsset != null)
			{
				_buttonText.spriteAsset = spriteAsset;
			}

			// Only one of the three frames is active after any Set call, so a reused tag never
			// shows two frames.
			_buttonSquere.SetActive(true);
			_buttonCircle.SetActive(false);
			_buttonKeyboard.SetActive(false);
			_infoText.SetText(infoText);
			_buttonText.SetText(buttonText);
		}

		/// <summary>
		/// 丸ボタン表示の設定
		/// </summary>
		/// <param name="buttonText">アイコンのテキスト</param>
		/// <param name="infoText">説明テキスト</param>
		/// <param name="spriteAsset">スプライトアセット</param>
		public void SetCircleButton(string buttonText, string infoText, TMPro.TMP_SpriteAsset spriteAsset = null)
		{
			if (spriteAsset != null)
			{
				_buttonText.spriteAsset = spriteAsset;
			}

			_buttonSquere.SetActive(false);
			_buttonCircle.SetActive(true);
			_buttonKeyboard.SetActive(false);
			_infoText.SetText(infoText);
			_buttonText.SetText(buttonText);
		}
		
		
		/// <summary>
		/// Same steps as the other setters, but the keyboard frame is shown. The button text is a
		/// plain key label rather than a sprite tag.
		/// </summary>
		public void SetKeyboardButton(string buttonText, string infoText, TMPro.TMP_SpriteAsset spriteAsset = null)
		{
			if (spriteAsset != null)
			{
				_buttonText.spriteAsset = spriteAsset;
			}

			_buttonSquere.SetActive(false);
			_buttonCircle.SetActive(false);
			_buttonKeyboard.SetActive(true);
			_infoText.SetText(infoText);
			_buttonText.SetText(buttonText);
		}

		/// <summary>
		/// ボタンのテキスト変更
		/// </summary>
		/// <param name="buttonText"></param>
		public void SetButtonText(string buttonText)
		{
			// Changes only the button label. The frames and caption from the last Set call stay as
			// they were.
			_buttonText.SetText(buttonText);
		}


		void Start()
		{
		}

		void Update()
		{
		}
	}
}
