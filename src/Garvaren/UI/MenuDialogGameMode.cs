/*
 * Game-mode dialog whose startup data supplies a normal-mode callback, run by Yes, and a hard-core
 * callback, run by No. Unlike the base, MenuStart always puts the cursor on Yes and does not clear
 * highlights in mouse mode. Its texts come from the master message table on each language change.
 */
using UnityEngine;
using TMPro;
using Garvaren.Core;
using Garvaren.Master;
using Dogs.Core;

namespace Garvaren.UI
{
	public class MenuDialogGameMode : MenuDialog
	{
		public class MenuDialogGameModeParam
		{
			public Callback normalModeCallback;
			public Callback hardCoreModeCallback;

			public MenuDialogGameModeParam( Callback normalModeCallback , Callback hardCoreModeCallback )
			{
				this.normalModeCallback = normalModeCallback;
				this.hardCoreModeCallback = hardCoreModeCallback;
			}
		}

		[SerializeField]
		private MenuText _title = null;
		[SerializeField]
		private MenuText _subTitle = null;
		[SerializeField]
		private MenuText _headerNormal = null;
		[SerializeField]
		private MenuText _headerHardCore = null;
		[SerializeField]
		private MenuText _descriptionNormal = null;
		[SerializeField]
		private MenuText _descriptionHardCore = null;
		
		public override void MenuStart()
		{
			// _startUpData must be a MenuDialogGameModeParam; any other object gives null here,
			// and the next line throws.
			MenuDialogGameModeParam param = _startUpData as MenuDialogGameModeParam;
			SetCallback(param.normalModeCallback, param.hardCoreModeCallback);

			if (_canvasGroup == null)
			{
				_canvasGroup = GetComponent<CanvasGroup>();
			}

			_canvasGroup.alpha = 0;

			_lasControlModeGamePad = GameManager.IsGamePadMode();
			_menuCursor.ForceMove(_cursorTargetYes);

			MenuManager.Instance.MenuSequenceNext(this);
		}
		

		/// <summary>
		/// Closes without running either mode callback.
		/// </summary>
		public void Cancel()
		{
			MenuClose();
		}

		/// <summary>
		/// Unlike the base's alpha-based Focus/Defocus, these overloads drive an Animator "Active"
		/// bool.
		/// </summary>
		public void Focus( Animator animator )
		{
			animator.SetBool("Active", true);
		}

		public void Defocus( Animator animator )
		{
			animator.SetBool("Active", false);
		}

		public override void MenuChangeLanguage(Language lang)
		{
			_title.text =
				( string )MasterManager.MessageTexts.Find("GAME_MODE_SELECT_TITLE").Text;
			_subTitle.text =
				( string )MasterManager.MessageTexts.Find("GAME_MODE_SELECT_SUB_TITLE").Text;
			_headerNormal.text =
				( string )MasterManager.MessageTexts.Find("GAME_MODE_NORMAL").Text;
			_headerHardCore.text =
				( string )MasterManager.MessageTexts.Find("GAME_MODE_HARD_CORE").Text;
			_descriptionNormal.text =
				( string )MasterManager.MessageTexts.Find("GAME_MODE_NORMAL_DESCRIPTION").Text;
			_descriptionHardCore.text =
				( string )MasterManager.MessageTexts.Find("GAME_MODE_HARD_CORE_DESCRIPTION").Text;
		}
	}
}
