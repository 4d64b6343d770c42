/*
 * Shows a row of button guide tags, each a button icon or key label with a caption, under a
 * generation point in the menu. MenuInitualize loads a sprite font for the guide type and then
 * unlocks the public methods. Callers register entries with SetButtonGuide and then draw them with
 * UpdateButtonGuide. Drawing consumes the registered list but keeps a snapshot that
 * ConvertButtonGuide can redraw. The overridden menu phases mostly just advance the MenuManager
 * sequence. MenuEnd also destroys the tags and drops every list.
 */
using System.Collections.Generic;
using Dogs.Core;
using Garvaren.Core;
using UnityEngine;


namespace Garvaren.UI
{
	/// <summary>
	/// ハドメニューのボタンガイド管理メニュー（リメイク版）
	/// </summary>
	public class ButtonGuideMenu : MenuSequenceBase
	{
		//機種タイプ
		public enum ButtonGuideType
		{
			NONE = 0,
			STEAM,
			NINTENDO,
			SONY,
		}

		//ボタンタイプ
		public enum ButtonIconType
		{
			TYPE_L = 0,
			TYPE_R,
			TYPE_ZL,
			TYPE_ZR,
			TYPE_X,
			TYPE_Y,
			TYPE_A,
			TYPE_B,
			TYPE_PLUS,
			TYPE_MINUS,
			TYPE_CROSS_UP,
			TYPE_CROSS_DOWN,
			TYPE_CROSS_LEFT,
			TYPE_CROSS_RIGHT
		}

		//ButtonGuideInfo
		private class ButtonGuideInfo
		{
			public ButtonIconType type;
			public string text;
			/// <summary>
			/// code holds a TextMesh Pro sprite tag that is drawn with _graphicFont. codeKeyboard
			/// holds the plain key label used for keyboard input.
			/// </summary>
			public string code;
			public string codeKeyboard;
		}

		[SerializeField] [Header("ボタンガイド生成位置")]
		private GameObject _genPoint;

		[SerializeField] [Header("ボタンガイドタグプレハブ")]
		private GameObject _buttonGuideTagPrefab;

		//フォントAsset
		private TMPro.TMP_SpriteAsset _graphicFont;

		//ボタンガイド表示オブジェクトリスト
		private List<ButtonGuideInfo> _listButtonGuideInfo = new List<ButtonGuideInfo>();
		private List<GameObject> _listButtonGuideObject = new List<GameObject>();
		/// <summary>
		/// Copy of the entries from the last draw. It is null until the first UpdateButtonGuide
		/// call and after any clear.
		/// </summary>
		private List<ButtonGuideInfo> _listButtonGuideInfoTemporary;

		//ボタンガイドタイプ
		private ButtonGuideType _buttonGuideType;

		//ボタンガイドタグ
		private Dictionary<ButtonGuideType, string> _graphicFontDictionary = new Dictionary<ButtonGuideType, string>()
		{
			{ ButtonGuideType.STEAM, "GraphicFont_Steam" },
			{ ButtonGuideType.NINTENDO, "GraphicFont_Switch" },
			{ ButtonGuideType.SONY, "GraphicFont_PS4" },
		};

		//ボタンガイドタグ
		private Dictionary<ButtonIconType, string> _buttonToIconCodeDictionary = new Dictionary<ButtonIconType, string>()
		{
			{ ButtonIconType.TYPE_L, "<sprite index=14>" },
			{ ButtonIconType.TYPE_R, "<sprite index=16>" },
			{ ButtonIconType.TYPE_ZL, "<sprite index=15>" },
			{ ButtonIconType.TYPE_ZR, "<sprite index=17>" },
			{ ButtonIconType.TYPE_X, "<sprite index=12>" },
			{ ButtonIconType.TYPE_Y, "<sprite index=13>" },
			{ ButtonIconType.TYPE_A, "<sprite index=10>" },
			{ ButtonIconType.TYPE_B, "<sprite index=11>" },
			{ ButtonIconType.TYPE_PLUS, "<sprite index=19>" },
			{ ButtonIconType.TYPE_MINUS, "<sprite index=18>" },
			{ ButtonIconType.TYPE_CROSS_UP, "<sprite index=24>" },
			{ ButtonIconType.TYPE_CROSS_RIGHT, "<sprite index=25>" },
			{ ButtonIconType.TYPE_CROSS_LEFT, "<sprite index=26>" },
			{ ButtonIconType.TYPE_CROSS_DOWN, "<sprite index=27>" },
		};

		//キーボード
		private Dictionary<ButtonIconType, string> _buttonToKeyBoardDictionary = new Dictionary<ButtonIconType, string>()
		{
			{ ButtonIconType.TYPE_L, "T" },
			{ ButtonIconType.TYPE_R, "Y" },
			{ ButtonIconType.TYPE_ZL, "G" },
			{ ButtonIconType.TYPE_ZR, "H" },
			{ ButtonIconType.TYPE_X, "Z" },
			{ ButtonIconType.TYPE_Y, "X" },
			{ ButtonIconType.TYPE_A, "F" },
			{ ButtonIconType.TYPE_B, "C" },
			{ ButtonIconType.TYPE_PLUS, "F1" },
			{ ButtonIconType.TYPE_MINUS, "F2" },
			{ ButtonIconType.TYPE_CROSS_UP, "W" },
			{ ButtonIconType.TYPE_CROSS_RIGHT, "D" },
			{ ButtonIconType.TYPE_CROSS_LEFT, "A" },
			{ ButtonIconType.TYPE_CROSS_DOWN, "S" },
		};

		//初期化処理済みフラグ
		private bool _Initialized;

		//キーボード入力か
		private bool _isKeyboardMode;

		/// <summary>
		/// 初期化
		/// </summary>
		public override void MenuInitualize()
		{
			// Turns off the menu in/out sound for this menu, through the base class flag.
			SetMenuInOutSeFlag(false);

			// GetButtonGuideType returns STEAM, which selects the font resource keyed by STEAM
			// below.
			_buttonGuideType = GetButtonGuideType();
			_isKeyboardMode = false;

			//フォントAsset
			if (_graphicFont == null)
			{
				// The font is loaded only once and reused on later initializations.
				_graphicFont = Resources.Load<TMPro.TMP_SpriteAsset>(_graphicFontDictionary[_buttonGuideType]);
				if (_graphicFont == null)
				{
					Debug.LogWarning("ButtonGuide GraphicFont Null. " + _buttonGuideType);
					// On a failed load this returns before setting _Initialized or advancing the
					// sequence. Every public method then stays a no-op.
					return;
				}
			}

			//リスト初期化
			_listButtonGuideInfo.Clear();
			_listButtonGuideObject.Clear();
			_listButtonGuideInfoTemporary = null;

			_Initialized = true;

			// Hands control to the next menu phase. Each phase override below does the same, so
			// the sequence keeps moving.
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>
		/// 表示ボタンガイドの登録
		/// </summary>
		/// <param name="type"></param>
		/// <param name="text"></param>
		public void SetButtonGuide(ButtonIconType type, string text)
		{
			if (!_Initialized)
			{
				return;
			}

			//スワップ対応
			ButtonIconType __code = type;
			// When buttons are swapped, A and B trade icons. The keyboard label below still uses
			// the type as requested, not the swapped one.
			if (GameManager.IsControllerButtonSwap())
			{
				if (type == ButtonIconType.TYPE_A) { __code = ButtonIconType.TYPE_B; }
				else if (type == ButtonIconType.TYPE_B) { __code = ButtonIconType.TYPE_A; }
			}

			ButtonGuideInfo __buttonGuideInfo = new ButtonGuideInfo();
			__buttonGuideInfo.type = __code;
			__buttonGuideInfo.text = text;
			// Every ButtonIconType value has an entry in both dictionaries, so these lookups find
			// a key for any enum value.
			__buttonGuideInfo.code = _buttonToIconCodeDictionary[__code];
			__buttonGuideInfo.codeKeyboard = _buttonToKeyBoardDictionary[type];
			_listButtonGuideInfo.Add(__buttonGuideInfo);
		}

		//ボタンガイドの設定
		public void ClearAllButtonGuide()
		{
			if (!_Initialized)
			{
				return;
			}

			//表示クリア
			ClearButtonGuide();

			//ガイドクリア
			_listButtonGuideInfo.Clear();
			_listButtonGuideInfoTemporary = null;
		}

		//ボタンガイドのView消去
		private void ClearButtonGuide()
		{
			if (!_Initialized)
			{
				return;
			}

			//UI一旦消去
			for (int __n = _listButtonGuideObject.Count - 1; __n >= 0; __n--)
			{
				// A Unity object that has already been destroyed compares equal to null, so stale
				// entries are skipped instead of being destroyed again.
				if (_listButtonGuideObject[__n] != null)
				{
					Destroy(_listButtonGuideObject[__n].gameObject);
				}
			}

			// The object list is emptied even though Destroy only takes effect at the end of the
			// frame.
			_listButtonGuideObject.Clear();
		}

		/// <summary>
		/// ボタンガイドアイテムを更新・表示する
		/// </summary>
		public void UpdateButtonGuide()
		{
			if (!_Initialized)
			{
				return;
			}

			//表示クリア
			ClearButtonGuide();

			//表示更新
			foreach (ButtonGuideInfo __buttonGuide in _listButtonGuideInfo)
			{
				GameObject __obj = Instantiate(_buttonGuideTagPrefab, _genPoint.transform);
				// The input source is checked per tag when drawing. A change of input device only
				// shows after the next redraw.
				if (MenuManager.Instance.IsLastInputFromKeyBoard())
				{
					__obj.GetComponent<ButtonGuideTag>().SetKeyboardButton(__buttonGuide.codeKeyboard, __buttonGuide.text, _graphicFont);
				}
				else
				{
					if (IsCirecleButton(__buttonGuide.type))
					{
						__obj.GetComponent<ButtonGuideTag>().SetCircleButton(__buttonGuide.code, __buttonGuide.text, _graphicFont);
					}
					else
					{
						__obj.GetComponent<ButtonGuideTag>().SetSquereButton(__buttonGuide.code, __buttonGuide.text, _graphicFont);
					}
				}

				_listButtonGuideObject.Add(__obj);
			}

			// The registered entries are moved into the snapshot and the live list is emptied.
			// Calling UpdateButtonGuide again without new SetButtonGuide calls therefore draws
			// nothing.
			_listButtonGuideInfoTemporary = new List<ButtonGuideInfo>(_listButtonGuideInfo);
			_listButtonGuideInfo.Clear();
		}

		//丸ボタンかの取得
		private bool IsCirecleButton(ButtonIconType type)
		{
			// The face buttons and the d-pad get the round frame. Plus and minus get it only for
			// NINTENDO, and every other button uses the square frame.
			bool __flag = false;

			//丸ボタンリスト
			if (type == ButtonIconType.TYPE_A || type == ButtonIconType.TYPE_B || type == ButtonIconType.TYPE_X ||
				type == ButtonIconType.TYPE_Y
				|| type == ButtonIconType.TYPE_CROSS_DOWN || type == ButtonIconType.TYPE_CROSS_LEFT || type == ButtonIconType.TYPE_CROSS_RIGHT ||
				type == ButtonIconType.TYPE_CROSS_UP)
			{
				__flag = true;
			}

			//スイッチ
			if (_buttonGuideType == ButtonGuideType.NINTENDO)
			{
				if (type == ButtonIconType.TYPE_PLUS || type == ButtonIconType.TYPE_MINUS)
				{
					__flag = true;
				}
			}

			return __flag;
		}


		public void SetVisible(bool setFlag)
		{
			// Toggles the whole menu object. The guide lists are left as they are.
			this.gameObject.SetActive(setFlag);
		}

		/// <summary>
		/// windowを閉じる
		/// </summary>
		public void CloseBottonGuide()
		{
			MenuClose();
		}

		//開始待ち
		public override void MenuStartWait()
		{
		}

		//開始
		public override void MenuStart()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		//表示処理
		public override void MenuIn()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		//更新
		public override void MenuUpdate()
		{
		}

		//退場開始
		public override void MenuEnd()
		{
			//ガイド解除
			ClearButtonGuide();
			// _listButtonGuideObject was already emptied by ClearButtonGuide. Clearing it here as
			// well covers the case where ClearButtonGuide returned early because the menu was
			// never initialized.
			_listButtonGuideInfo.Clear();
			_listButtonGuideObject.Clear();
			_listButtonGuideInfoTemporary = null;

			MenuManager.Instance.MenuSequenceNext(this);
		}

		//退場
		public override void MenuOut()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		//終了
		public override void MenuFinish()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}


		//メニュー削除
		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		//表示直後に呼ばれる関数
		public override void VisibleEnable()
		{
		}

		//非表示直前に呼ばれる関数
		public override void VisibleDisable()
		{
		}

		//ボタンガイドタイプの取得
		private ButtonGuideType GetButtonGuideType()
		{
			return ButtonGuideType.STEAM;
		}


		//ボタンガイドのコンバート
		private void ConvertButtonGuide()
		{
			if (_listButtonGuideInfoTemporary == null)
			{
				return;
			}

			// Restores the entries from the last draw and redraws them. The redraw uses the
			// current input source and empties the live list again.
			_listButtonGuideInfo = new List<ButtonGuideInfo>(_listButtonGuideInfoTemporary);
			UpdateButtonGuide();
		}

		private void LateUpdate()
		{
		}
	}

}
