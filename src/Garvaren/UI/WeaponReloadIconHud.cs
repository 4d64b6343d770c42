/*
 * Drives three timed HUD markers: a reloading icon, a full-inventory tag and an item-count tag.
 * Callers set a display time through the SetDispTime methods, and each MenuUpdate counts every
 * timer down by unscaled time. Each object is shown while more than 0.01 s remain on its timer.
 * The three timers are independent of each other.
 */
using UnityEngine;

namespace Garvaren.UI
{
	public class WeaponReloadIconHud : MenuSequenceBase
	{
		[SerializeField]
		[Header("リロード中アイコン")]
		private GameObject _reloadIcon;
		[SerializeField]
		[Header("道具袋いっぱい短冊")]
		private GameObject _overInventroyTag;
		[SerializeField]
		[Header("アイテムいっぱい短冊")]
		private GameObject _overItemCountTag;

		private bool _Initialized;

		private float _dispTime;
		private bool _dispFlag;
		private float _dispTimeInventory;
		private bool _dispFlagInventory;
		private float _dispTimeItemCount;
		private bool _dispFlagItemCount;

		/// <summary>
		/// Starts with every marker hidden and every timer at zero, then advances the sequence.
		/// </summary>
		public override void MenuInitualize()
		{
			_Initialized = true;
			_dispFlag = false;
			_reloadIcon.SetActive(false);
			_dispTime = 0.0f;
			_dispFlagInventory = false;
			_overInventroyTag.SetActive(false);
			_dispTimeInventory = 0.0f;
			_dispFlagItemCount = false;
			_overItemCountTag.SetActive(false);
			_dispTimeItemCount = 0.0f;
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuStartWait()
		{
		}

		public override void MenuStart()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuIn()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>
		/// Each call ticks all three timers once.
		/// </summary>
		public override void MenuUpdate()
		{
			DisplayReloadIcon();
			DisplayOverInventory();
			DisplayOverItemCount();
		}

		private void DisplayReloadIcon()
		{
			// Unscaled time keeps the countdown running while Time.timeScale is 0. For example,
			// SetDispTime() sets 0.5, and the icon stays on until the value is 0.01 or less, about
			// 0.49 s later. The value is clamped so it does not go below 0.
			_dispTime -= Time.unscaledDeltaTime;
			if(_dispTime < 0.0f)
			{
				_dispTime = 0.0f;
			}
			if(_dispTime > 0.01f)
			{
				if(!_dispFlag)
				{
					_dispFlag = true;
				}
				_reloadIcon.SetActive(true);
			}
			else
			{
				if(_dispFlag)
				{
					_dispFlag = false;
				}
				_reloadIcon.SetActive(false);
			}
		}

		private void DisplayOverInventory()
		{
			// Same countdown as DisplayReloadIcon, applied to the full-inventory tag.
			_dispTimeInventory -= Time.unscaledDeltaTime;
			if(_dispTimeInventory < 0.0f)
			{
				_dispTimeInventory = 0.0f;
			}
			if(_dispTimeInventory > 0.01f)
			{
				if(!_dispFlagInventory)
				{
					_dispFlagInventory = true;
				}
				_overInventroyTag.SetActive(true);
			}
			else
			{
				if(_dispFlagInventory)
				{
					_dispFlagInventory = false;
				}
				_overInventroyTag.SetActive(false);
			}
		}

		private void DisplayOverItemCount()
		{
			// Same countdown, applied to the item-count tag.
			_dispTimeItemCount -= Time.unscaledDeltaTime;
			if(_dispTimeItemCount < 0.0f)
			{
				_dispTimeItemCount = 0.0f;
			}
			if(_dispTimeItemCount > 0.01f)
			{
				if(!_dispFlagItemCount)
				{
					_dispFlagItemCount = true;
				}
				_overItemCountTag.SetActive(true);
			}
			else
			{
				if(_dispFlagItemCount)
				{
					_dispFlagItemCount = false;
				}
				_overItemCountTag.SetActive(false);
			}
		}

		public override void MenuEnd()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuOut()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuFinish()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void VisibleEnable()
		{
		}

		public override void VisibleDisable()
		{
		}

		/// <summary>
		/// Replaces the remaining time rather than adding to it, so repeated calls keep the icon up
		/// until dispTime after the last call.
		/// </summary>
		public void SetDispTime(float dispTime = 0.5f)
		{
			_dispTime = dispTime;
		}

		/// <summary>
		/// Replaces the full-inventory tag's remaining time in the same way.
		/// </summary>
		public void SetDispTimeOverInventory(float dispTime = 0.5f)
		{
			_dispTimeInventory = dispTime;
		}

		/// <summary>
		/// Replaces the item-count tag's remaining time in the same way.
		/// </summary>
		public void SetDispTimeOverItemCount(float dispTime = 0.5f)
		{
			_dispTimeItemCount = dispTime;
		}
	}
}
