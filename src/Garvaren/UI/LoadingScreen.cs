/*
 * Spins a loading icon for as long as this component updates, and passes straight through each
 * menu sequence step. Close asks the base class to close the menu.
 */
using Garvaren.Core;
using UnityEngine;

namespace Garvaren.UI
{
	public class LoadingScreen : MenuSequenceBase
	{
		// ロード中アイコン
		[SerializeField]
		[UnityEngine.HeaderAttribute("ロード中アイコン")]
		GameObject _loadingIcon;
		// ロード中サークルの回転速度
		[SerializeField]
		[UnityEngine.HeaderAttribute("ロード中サークルの回転速度(秒間)")]
		private float _rotatingVelocity = 60.0f;

		/// <summary>
		/// This is Unity's per-frame Update, so the spin does not depend on which menu phase is
		/// active.
		/// </summary>
		public void Update()
		{
			// Unity's object check also treats a destroyed icon as missing.
			if (_loadingIcon)
			{ 
				// Rotates about Z by _rotatingVelocity degrees per second of unscaled time, so the
				// spin continues when timeScale is zero. At the default of 60, the icon makes one
				// full turn every 6 seconds.
				_loadingIcon.transform.Rotate(new Vector3(0f, 0f, _rotatingVelocity * Time.unscaledDeltaTime));
			}
		}

		public void Close()
		{
			MenuClose();
		}

		// -----------------
		// MenuSequenceBAse継承
		//------------------
		public override void MenuInitualize()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}
		public override void MenuStartWait()
		{

		}

		public override void MenuStart()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuIn()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuUpdate()
		{

		}

		public override void MenuEnd()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuOut()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuFinish()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuDestroy()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void VisibleEnable()
		{
			 
		}

		public override void VisibleDisable()
		{
			 
		}
	}
}
