/*
 * One bullet icon in the weapon HUD. FillBullet and EmptyBullet switch the filled image on or off
 * and record the result in IsBulletFilled. The RectTransform used by Width, SetWidth and SetScale
 * is fetched on first use and then kept.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
	public class WeaponStatusHudBullet : MonoBehaviour
	{
		[SerializeField]
		private Image _bulletImage;

		[SerializeField]
		private Image _emptyBulletImage;

		public bool IsBulletFilled { get; private set; }

		private RectTransform _rectTransform;

		public float Width
		{
			get
			{
				if (_rectTransform == null)
				{
					_rectTransform = GetComponent<RectTransform>();
				}
				return _rectTransform.sizeDelta.x;
			}
		}

		public void FillBullet()
		{
			_bulletImage.gameObject.SetActive(true);
			IsBulletFilled = true;
		}

		public void EmptyBullet()
		{
			_bulletImage.gameObject.SetActive(false);
			IsBulletFilled = false;
		}

		public void SetWidth(float width, bool localScale = true)
		{
			if (_rectTransform == null)
			{
				_rectTransform = GetComponent<RectTransform>();
			}
			// With localScale false, the width is divided by the x scale so that the scaled width
			// matches the argument. For example, scale 0.5 and width 10 give sizeDelta 20.
			if (localScale)
			{
				_rectTransform.sizeDelta = new Vector2(width, _rectTransform.sizeDelta.y);
			}
			else
			{
				_rectTransform.sizeDelta = new Vector2(width / _rectTransform.localScale.x, _rectTransform.sizeDelta.y);
			}
		}

		public void SetScale(float scale)
		{
			if (_rectTransform == null)
			{
				_rectTransform = GetComponent<RectTransform>();
			}
			_rectTransform.localScale = new Vector3(scale, scale, 1f);
		}

		public void SetSprite(Sprite sprite)
		{
			_bulletImage.sprite = sprite;
			// The filled and empty images always share the same sprite.
			_emptyBulletImage.sprite = sprite;
		}

		public void OnInActive()
		{
			// Resets the icon to filled. ClearBullet calls this just before hiding the icon.
			FillBullet();
		}
	}
}
