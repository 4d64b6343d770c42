/*
 * Wraps a MapNameController as a menu sequence step. Each sequence step advances at once. Show
 * forwards to the controller only for floor 1, and opening the main menu hides the banner. If the
 * controller reference is missing, Show and ForceDisable do nothing.
 */
using Garvaren.Core;
using UnityEngine;
using Dogs.Core;
using Garvaren.Master;
using Dogs.UI;
using UnityEngine.Events;
using Garvaren.UI;
using Dogs.Master;

namespace Garvaren.UI
{
	/// <summary>
	/// マップ名を表示するためのクラス
	/// </summary>
	public class MapTitle : MenuSequenceBase
	{
		[SerializeField]
		MapNameController _controller;


		/// <summary>
		/// 強制的にObjectを非表示にする。
		/// ゲームプレイ終了時に使用する
		/// </summary>
		public void ForceDisable ()
		{
			if(_controller == null) { return; }
			_controller.ForceDisable();
		}
		public void Show( string questId, int floorCount)
		{
			if (_controller == null) { return; }
			// Only the first floor shows the banner; entering floor 2, for example, does nothing.
			// No completion callback is passed.
			if (floorCount == 1)
			{
				_controller.Show(questId, floorCount, null);
			}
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

		public override void MenuFixedUpdate()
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

		public override void Refresh()
		{
			
		}
		
		public override void MainMenuOpen ()
		{
		
			// Hides the banner when the main menu opens, cutting short any animation in progress.
			ForceDisable();
		}
	}

}
