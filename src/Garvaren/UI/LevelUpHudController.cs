/*
 * Flashes a level-up image for about one second. SetLevelUpHud(true) arms a timer. MenuUpdate then
 * shows the image and counts the timer down each frame. When the timer runs out it clears the
 * flag, so the next update hides the image. Opening the main menu cancels a running flash at once.
 */
using Garvaren.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
	public class LevelUpHudController : MenuSequenceBase
	{
		[SerializeField]
		[UnityEngine.HeaderAttribute("レベルアップ文字オブジェクト")]

		private GameObject _levelUpImage;

		//　オブジェクトの表示フラグ
		private bool _dispFlag = false;
		// 表示時間
		private float _dispTime = 1.0f;
		// 初期化
		public void Initialize ()
		{
			return;
		}

		// -----------------
		// MenuSequenceBAse継承
		//------------------
		public override void MenuInitualize ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}
		public override void MenuStartWait ()
		{
			
		}

		public override void MenuStart ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuIn ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public void SetLevelUpHud ( bool setFlag)
		{
			_dispFlag = setFlag;
			if ( setFlag == true)
			{
				// Each new level-up restarts the full second, even when a flash is already
				// showing.
				_dispTime = 1.0f;
			}
		}

		public override void MenuUpdate ()
		{
			if ( _dispFlag == true )
			{
				_levelUpImage.SetActive (true);
				// Unscaled time keeps the countdown going even when Time.timeScale is zero or
				// reduced. At 60 fps the flash ends after about 60 frames.
				_dispTime -= UnityEngine.Time.unscaledDeltaTime;
				if (_dispTime < 0.0f)
				{
					_dispTime = 0.0f;
					SetLevelUpHud (false);
				}
			}
			else
			{
				_levelUpImage.SetActive (false);
			}
		}

		public override void MenuEnd ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuOut ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuFinish ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuDestroy ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MainMenuOpen()
		{
			if (_dispFlag == true)
			{
				// Hides the image at once, without waiting for the next MenuUpdate to do it.
				_dispFlag = false;
				_levelUpImage.SetActive (false);
			}
		}

		public override void MainMenuClose()
		{

		}
}
}
