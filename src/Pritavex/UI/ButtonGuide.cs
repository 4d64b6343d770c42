using Pritavex.UI.MainMenu;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.Core;
using TMPro;

namespace Pritavex.UI
{
	/// <summary>
	/// ボタンガイドコントローラー
	/// </summary>
	public class ButtonGuide : MonoBehaviour
	{
		/// <summary>
		/// One guide row: a root object, icon and guide texts, a long-press sub text and icon
		/// images, all assigned in the inspector.
		/// </summary>
		[Serializable]
		public class ButtonGuideElement
		{
#region VAL
			[SerializeField] GameObject _rootObj = null; //ルートオブジェクト
			[SerializeField] TextMeshProUGUI _textIcon = null; //アイコンテキスト
			[SerializeField] TextMeshProUGUI _textGuide = null; //テキスト
			[SerializeField] TextMeshProUGUI _textGuideSub = null; //テキスト長押し
			[SerializeField] Image _imageIcon = null; //アイコン画像
			[SerializeField] Image _imageIconSub = null; //アイコン画像
#endregion VAL


			/// <summary>
			/// アイコン画像
			/// </summary>
			private enum IconImage
			{
				TYPE01,
				TYPE02,
				TYPE03,
				TYPE04,
			}


#region PUBLIC
			/// <summary>
			/// 初期化
			/// </summary>
			/// <param name="visible">表示フラグ</param>
			/// <param name="textIcon">ボタンアイコン</param>
			/// <param name="textGuide">説明文</param>
			public void Init( bool visible, string textIcon, string textGuide)
			{
				SetTextIcon( textIcon);
				SetTextGuide( textGuide);
				SetVisible( visible);
			}

			/// <summary>
			/// 表示フラグ設定
			/// </summary>
			/// <param name="visible">必要とするフラグ(True:表示/False:非表示)</param>
			public void SetVisible( bool visible)
			{
				_rootObj.gameObject.SetActive( visible);
			}

			/// <summary>
			/// ボタンアイコン設定
			/// </summary>
			/// <param name="text">必要とするテキスト</param>
			public void SetTextIcon( string text)
			{
				_textIcon.text = text;
			}

			/// <summary>
			/// 表示文設定
			/// </summary>
			/// <param name="text">必要とするテキスト</param>
			public void SetTextGuide( string text)
			{
				_textGuide.text = text;
			}

			/// <summary>
			/// 長押し表示設定
			/// </summary>
			/// <param name="active">SubUI表示フラグ</param>
			public void SetLongPress( bool active)
			{
				_textGuideSub.gameObject.SetActive( active);
			}

			/// <summary>
			/// アクティブか判断
			/// </summary>
			/// <returns></returns>
			public bool IsActive()
			{
				return _rootObj.activeSelf;
			}

			/// <summary>
			/// プラットフォームに応じた画像を設定
			/// </summary>
			/// <param name="type">アイコンの種類</param>
			/// <param name="buttonIconForSwitch">画像リスト for SW</param>
			/// <param name="buttonIconForPS4">画像リスト for PS</param>
			/// <param name="notSwapped">プラットフォームをスイッチしない</param>
			public void SetPlatformImage( UiUtils.IconType type, List<Sprite> buttonIconForSwitch, List<Sprite> buttonIconForPS4, bool notSwapped)
			{
				//リソース取得
				int iconId = (int) ConvertIconImageForSwitch( type);
				// iconId indexes the sprite list directly (TYPE01 is 0, TYPE02 is 1), so the
				// Switch list needs at least as many entries as the highest mapped value.
				Sprite image = buttonIconForSwitch[ iconId];

				//表示
				_imageIcon.sprite = image;
				// Resizes the image rect to the sprite's pixel size, so icons of different sizes
				// keep their own dimensions.
				_imageIcon.SetNativeSize();

				//サブ
				SetImageSub( type, buttonIconForSwitch, buttonIconForPS4);
			}
			
			/// <summary>
			/// サブ側の画像を非表示にする
			/// </summary>
			/// <param name="type">アイコンの種類</param>
			/// <param name="buttonIconForSwitch">画像リスト for SW</param>
			/// <param name="buttonIconForPS4">画像リスト for PS</param>
			void SetImageSub( UiUtils.IconType type, List<Sprite> buttonIconForSwitch, List<Sprite> buttonIconForPS4)
			{
				// The sub icon is always disabled here, whatever type and lists are passed.
				_imageIconSub.enabled = false;
			}
#endregion PUBLIC


#region PRIVATE
			/// <summary>
			/// IconType->IconImage
			/// SW側
			/// </summary>
			/// <param name="iconType"></param>
			/// <returns></returns>
			private IconImage ConvertIconImageForSwitch( Pritavex.UI.MainMenu.UiUtils.IconType iconType)
			{
				IconImage result;

				// Several buttons share one image slot. ZL/ZR use TYPE01; face buttons, plus and
				// minus use TYPE02.
				switch( iconType)
				{
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_ZL: result = IconImage.TYPE01; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_ZR: result = IconImage.TYPE01; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_X: result = IconImage.TYPE02; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_Y: result = IconImage.TYPE02; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_A: result = IconImage.TYPE02; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_B: result = IconImage.TYPE02; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_PLUS: result = IconImage.TYPE02; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_MINUS: result = IconImage.TYPE02; break;

					// Any icon type without a case throws instead of falling back to a default
					// sprite.
					default: throw new Exception( string.Format( "not found IconType '{0}'", iconType));
				}

                return result;
			}

			/// <summary>
			/// IconType->IconImage
			/// PS4側
			/// </summary>
			/// <param name="iconType"></param>
			/// <returns></returns>
			private IconImage ConvertIconImageForPS4( Pritavex.UI.MainMenu.UiUtils.IconType iconType)
			{
				IconImage result;

				switch( iconType)
				{
					// Same grouping as the Switch mapping, except that plus and minus use TYPE01
					// here.
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_ZL: result = IconImage.TYPE01; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_ZR: result = IconImage.TYPE01; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_X: result = IconImage.TYPE02; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_Y: result = IconImage.TYPE02; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_A: result = IconImage.TYPE02; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_B: result = IconImage.TYPE02; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_PLUS: result = IconImage.TYPE01; break;
					case Pritavex.UI.MainMenu.UiUtils.IconType.TYPE_MINUS: result = IconImage.TYPE01; break;

					default: throw new Exception( string.Format( "not found IconType '{0}'", iconType));
				}

                return result;
			}
#endregion PRIVATE

		}

#region VAL
		[Tooltip( "ボタンガイドリスト")]
		[SerializeField] List<ButtonGuideElement> _buttonGuideElements;
		[Tooltip( "画像リソース")]
		[SerializeField] List<Sprite> _buttonIconForSwitch;
		[SerializeField] List<Sprite> _buttonIconForPS4;
#endregion VAL


#region PUBLIC
		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="visible">表示フラグ一覧</param>
		/// <param name="textIcon">ボタンアイコン一覧</param>
		/// <param name="textGuide">説明文一覧</param>
		public void Initialize( List<bool> visible, List<string> textIcon, List<string> textGuide)
		{
			// The guide lists may be shorter than the element list; extra elements are hidden and
			// given empty texts. With 4 elements and 2 flags, elements 2 and 3 are hidden.
			for( int i = 0; i < _buttonGuideElements.Count; ++i)
			{
				//表示フラグ
				if( i < visible.Count)
				{
					SetVisibleElement( i, visible[i]);
				}
				else
				{
					SetVisibleElement( i, false);
				}

				//テキスト(アイコン)
				if( i < textIcon.Count)
				{
					SetTextIcon( i, textIcon[i]);
				}
				else
				{
					SetTextIcon( i, "");
				}

				//テキスト(詳細)
				if( i < textGuide.Count)
				{
					SetTextGuide( i, textGuide[i]);
				}
				else
				{
					SetTextGuide( i, "");
				}
				
				// すべての検証
				if( IsAllInactiveElement())
				{
					SetVisible( false);
				}
				else
				{
					SetVisible( true);
				}
			}
		}

		/// <summary>
		/// 個別初期化
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <param name="isShown">表示フラグ</param>
		/// <param name="textIcon">ボタンアイコン</param>
		/// <param name="textGuide">説明文</param>
		/// <param name="isLongPress">長押し可能フラグ</param>
		public void InitializeElement( int index, bool isShown, string textIcon = "", string textGuide = "", bool isLongPress = false)
		{
			// Init sets visibility before the all-inactive check below, so that check sees this
			// element's new state.
			_buttonGuideElements[index].Init( isShown, textIcon, textGuide);
			_buttonGuideElements[index].SetLongPress( isLongPress);

			// すべての検証
			if( IsAllInactiveElement())
			{
				SetVisible( false);
			}
			else
			{
				SetVisible( true);
			}
		}

		/// <summary>
		/// 個別初期化
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <param name="visible">表示フラグ</param>
		/// <param name="textIcon">ボタンアイコン</param>
		/// <param name="textGuide">説明文</param>
		/// <param name="iconType">アイコンタイプ type</param>
		/// <param name="isLongPress">長押し可能フラグ</param>
		/// <param name="notSwapped">プラットフォームをスイッチしない</param>
		public void InitializeElement( int index, bool visible, string textIcon, string textGuide, UiUtils.IconType iconType, bool isLongPress = false, bool notSwapped = false)
		{
			InitializeElement( index, visible, textIcon, textGuide, isLongPress); //通常通り
			SetImageIcon( index, iconType, notSwapped);
		}

		/// <summary>
		/// 個別初期化
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <param name="isShown">表示フラグ</param>
		/// <param name="textIcon">ボタンアイコン</param>
		/// <param name="textGuide">説明文</param>
		/// <param name="iconType">アイコンタイプ type</param>
		/// <param name="isLongPress">長押し可能フラグ</param>
		public void InitializeElement( int index, bool isShown, string textGuide, UiUtils.IconType iconType, bool isLongPress = false, bool notSwapped = false)
		{
			// The icon text is blanked first and then replaced by the platform key from the icon
			// type on the next lines.
			InitializeElement( index, isShown, "", textGuide, isLongPress); //通常通り
			SetImageIcon( index, iconType, notSwapped);
			SetTextIcon( index, iconType, notSwapped);
		}

		/// <summary>
		/// 個別初期化 in the item menu's form: icon is the UiUtils.IconType of the guide text, or the
		/// guide text that follows the icon text. Elements are never drawn grey or with an arrow.
		/// </summary>
		public void InitializeElement( int index, bool active, string text, object icon, bool isGrey = false, bool isArrow = false)
		{
			if( icon is UiUtils.IconType iconType) InitializeElement( index, active, text, iconType);
			else InitializeElement( index, active, text, (string)icon);
		}

		/// <summary>
		/// 表示フラグを設定
		/// </summary>
		/// <param name="visible">必要とするフラグ(TRUE:表示/FALSE:非表示)</param>
		public void SetVisible( bool visible)
		{						
			this.gameObject.SetActive( visible);
		}

		/// <summary>
		/// 表示エレメントを設定
		/// </summary>
		/// <param name="index">対象のエレメントのインデックス</param>
		/// <param name="visible">必要とするフラグ(TRUE:表示/FALSE:非表示)</param>
		public void SetVisibleElement( int index, bool visible)
		{
			_buttonGuideElements[index].SetVisible( visible);

			// すべての検証
			if( visible == false)
			{
				if( IsAllInactiveElement())
				{
					SetVisible( false);
				}
			}
		}

		/// <summary>
		/// ボタンアイコンを設定
		/// </summary>
		/// <param name="index">対象のエレメントのインデックス</param>
		/// <param name="text">対象のテキスト</param>
		public void SetTextIcon( int index, string text)
		{
			_buttonGuideElements[index].SetTextIcon( text);
		}

		/// <summary>
		/// ボタンアイコンを設定
		/// </summary>
		/// <param name="index">対象のエレメントのインデックス</param>
		/// <param name="iconType">アイコンの種類</param>
		public void SetTextIcon( int index, Pritavex.UI.MainMenu.UiUtils.IconType iconType, bool notSwapped)
		{
			// notSwapped is passed through, so the key may differ from the platform default.
			var key = Pritavex.UI.MainMenu.UiUtils.GetButtonIconName( iconType, notSwapped);
			_buttonGuideElements[ index].SetTextIcon( key);
		}

		/// <summary>
		/// 表示文を設定
		/// </summary>
		/// <param name="index">対象のエレメントのインデックス</param>
		/// <param name="text">対象のテキスト</param>
		public void SetTextGuide( int index, string text)
		{
			_buttonGuideElements[index].SetTextGuide( text);
		}

		/// <summary>
		/// 画像をプラットフォームに応じて設定
		/// </summary>
		/// <param name="index"></param>
		/// <param name="iconType"></param>
		/// <param name="notSwapped">プラットフォームをスイッチしない</param>
		public void SetImageIcon( int index, Pritavex.UI.MainMenu.UiUtils.IconType iconType, bool notSwapped)
		{
			_buttonGuideElements[index].SetPlatformImage( iconType, _buttonIconForSwitch, _buttonIconForPS4, notSwapped);
		}
#endregion PUBLIC


#region PRIVATE
		/// <summary>
		/// 全ガイドがアクティブか
		/// </summary>
		private bool IsAllActiveElement()
		{
			return _buttonGuideElements.All( x => x.IsActive());
		}

		/// <summary>
		/// 全ガイドが非アクティブか
		/// </summary>
		private bool IsAllInactiveElement()
		{
			// With an empty element list All returns true, so the guide counts as all inactive and
			// gets hidden.
			return _buttonGuideElements.All( x => !x.IsActive());
		}
#endregion PRIVATE
	}
}
