/*
 * Shows the character picture for a message. It looks up the message's image id in the master data
 * and takes the sprite from the atlas. It remembers the last id shown, and ClearImage resets that
 * memory along with the sprite.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using UnityEngine.Events;

using Pritavex.Core;
using Pritavex.Master;
using Pritavex.UI.MainMenu;

namespace Pritavex.UI
{
	public class CallMessageWindow : MessageWindow
	{
		[SerializeField] SpriteAtlas _messageCoontrllerTexturesAtlas;
		[SerializeField] Image _image;
		[SerializeField] Sprite _defaultImage;
		private string _lastImageId = null;

		//キャラクター画像を表示
		public void ShowImage( string messageId, UnityEngine.Events.UnityAction<bool> completed)
		{
			var textEntity = MasterManager.Instance.MessageTexts.Find(messageId);
			string spriteId = textEntity.ImageId;

			if( spriteId != null && spriteId.Length > 0)
			{
				spriteId = UiUtils.GetCharactorSpriteName( spriteId, false);
			}

			// When the id matches the previous one, the current sprite is kept and only an empty
			// id hides the image. After ClearImage, an empty id also lands here.
			if( _lastImageId == spriteId)
			{
				if( spriteId == null || spriteId.Length <= 0)
				{
					_image.gameObject.SetActive( false);
				}

				completed?.Invoke( true);
			}
			else if( spriteId == null || spriteId.Length <= 0) // ImageId null
			{
				_image.gameObject.SetActive( false);

				_lastImageId = spriteId;

				completed?.Invoke( true);
			}
			else
			{
				_image.gameObject.SetActive(true);

				//今回のIDを記録
				_lastImageId = spriteId;

				_image.sprite = _messageCoontrllerTexturesAtlas.GetSprite( spriteId);

				//表示完了
				completed?.Invoke( true);
			}
		}

		public void ClearImage()
		{
			_lastImageId = "";
			_image.sprite = _defaultImage;
		}
	}
}
