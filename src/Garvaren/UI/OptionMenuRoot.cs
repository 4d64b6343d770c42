/*
 * Root option menu that lists the commands for the current scene and, for the chosen one, opens a
 * submenu, a dialog or the return-to-title flow. UpdateCommandList builds three lists that pair
 * each command with its localized label. MakeMenuList picks one list by scene ID and hands the
 * labels to the list module, and MenuSelect maps the selected index back through that same list.
 * The lifecycle stages set up the button guide and play the in and out animations. Changed system
 * settings are saved before the menu ends and before the game returns to the title.
 */
using Dogs.Core;
using Dogs.Fx;
using Garvaren.Core;
using Garvaren.Master;
using Garvaren.Sound;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Garvaren.UI
{
	public class OptionMenuRoot : MenuSequenceBase
	{
		/// <summary>
		/// A selection is identified by its position in the active list, not by these enum values,
		/// so the lists may hold any subset in any order.
		/// </summary>
		private enum OptionCommand
		{
			DISPLAY_SETTINGS,
			AUDIO_SETTINGS,
			BUTTON_SETTINGS,
			CONTROLLER_GUIDE,
			TUTORIAL_LIST,
			SAVE,
			LOAD,
			TITLE
		}

		[SerializeField]
		private MenuListModule _optionRootMenuList;

		[SerializeField]
		private MenuText _optionRootTitle;

		[SerializeField]
		private MenuText _optionRootSubTitle;

		[SerializeField]
		private Animator _menuInOutAnimator;

		private bool _iconFinish = false;

		List<KeyValuePair<OptionCommand, string>> _normalCommandList = new List<KeyValuePair<OptionCommand, string>>(10);

		List<KeyValuePair<OptionCommand, string>> _titleCommandList = new List<KeyValuePair<OptionCommand, string>>(10);

		List<KeyValuePair<OptionCommand, string>> _dungeonCommandList = new List<KeyValuePair<OptionCommand, string>>(10);

		/// <summary>
		/// The list chosen by MakeMenuList; MenuSelect indexes into it, so it must be the same list
		/// the module was last built from.
		/// </summary>
		private List<KeyValuePair<OptionCommand, string>> _commandList;

		/// <summary>
		/// Set once the return to title begins; it blocks further return requests and stops
		/// MenuUpdate, and nothing here clears it.
		/// </summary>
		private bool _isSceneChanging;

		private void Initialize()
        {
			UpdateCommandList();
		}

		public void UpdateCommandList()
        {
			// Clearing first keeps repeated calls, such as after a language change or on each
			// StartOptionMenu, from duplicating entries.
			_titleCommandList.Clear();
			_dungeonCommandList.Clear();
			_normalCommandList.Clear();

			// Only the title list offers display settings, and it has no tutorial, save, load or
			// return entries.
			_titleCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.DISPLAY_SETTINGS, (string)MasterManager.MessageTexts.Find("OPTION_DISPLAY_TITLE").Text));
			_titleCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.AUDIO_SETTINGS, (string)MasterManager.MessageTexts.Find("OPTION_AUDIO_TITLE").Text));
			_titleCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.BUTTON_SETTINGS, (string)MasterManager.MessageTexts.Find("OPTION_BUTTON_SETTINGS_TITLE").Text));
			_titleCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.CONTROLLER_GUIDE, (string)MasterManager.MessageTexts.Find("OPTION_CONTROLLER_TITLE").Text));

			_dungeonCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.AUDIO_SETTINGS, (string)MasterManager.MessageTexts.Find("OPTION_AUDIO_TITLE").Text));
			_dungeonCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.BUTTON_SETTINGS, (string)MasterManager.MessageTexts.Find("OPTION_BUTTON_SETTINGS_TITLE").Text));
			_dungeonCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.CONTROLLER_GUIDE, (string)MasterManager.MessageTexts.Find("OPTION_CONTROLLER_TITLE").Text));
			// The tutorial entry is added only after at least one tutorial has been opened, which
			// shifts the return-to-title entry in the dungeon list from index 3 to index 4.
			if (TutorialListMenu.GetOpenedTutorialCount() != 0)
			{
				_dungeonCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.TUTORIAL_LIST, (string)MasterManager.MessageTexts.Find("OPTION_TUTORIALLIST_TITLE").Text));
			}

			_dungeonCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.TITLE, (string)MasterManager.MessageTexts.Find("OPTION_RETURN_TITLE").Text));

			// Scenes other than title and dungeon get save and load at the top, giving 6 entries,
			// or 7 with the tutorial entry.
			_normalCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.SAVE, (string)MasterManager.MessageTexts.Find("SAVE_MENU_SAVE").Text));
			_normalCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.LOAD, (string)MasterManager.MessageTexts.Find("SAVE_MENU_LOAD").Text));
			_normalCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.AUDIO_SETTINGS, (string)MasterManager.MessageTexts.Find("OPTION_AUDIO_TITLE").Text));
			_normalCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.BUTTON_SETTINGS, (string)MasterManager.MessageTexts.Find("OPTION_BUTTON_SETTINGS_TITLE").Text));
			_normalCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.CONTROLLER_GUIDE, (string)MasterManager.MessageTexts.Find("OPTION_CONTROLLER_TITLE").Text));
			if (TutorialListMenu.GetOpenedTutorialCount() != 0)
			{
				_normalCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.TUTORIAL_LIST, (string)MasterManager.MessageTexts.Find("OPTION_TUTORIALLIST_TITLE").Text));
			}
			_normalCommandList.Add(new KeyValuePair<OptionCommand, string>(OptionCommand.TITLE, (string)MasterManager.MessageTexts.Find("OPTION_RETURN_TITLE").Text));
		}

		public void StartOptionMenu()
		{
			_iconFinish = false;
			UpdateCommandList();
			MakeMenuList();
			MenuManager.Instance.ChangeHUDVisible(false);
		}

		public void MakeMenuList()
		{
			List<MenuListModuleParameterBase> params_ = new List<MenuListModuleParameterBase>();

			_commandList = null;

			// Any scene ID other than TITLE or DUNGEON falls through to the normal list.
			if (MenuManager.Instance.GetSceneID() == MenuManager.SceneID.TITLE)
            {
				_commandList = _titleCommandList;
            }
			else if(MenuManager.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
            {
				_commandList = _dungeonCommandList;
            }
			else
			{
				_commandList = _normalCommandList;
			}


			for (int i = 0; i < _commandList.Count; i++)
			{
				// Every item shares the same two callbacks; MenuSelect treats the id it receives
				// as an index into _commandList, and cancel goes to Close.
				MenuListModuleParameterBase item = new MenuListModuleParameterBase();
				item.SetName(_commandList[i].Value);
				item.decideCallback = new MenuListModuleParameterBase.Callback(MenuSelect);
				item.cancelCallback = new MenuListModuleParameterBase.Callback(Close);
				params_.Add(item);
			}

			_optionRootMenuList.Initialize(params_);
		}

		public void OpenDisplaySettings()
		{
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.DISPLAY_SETTINGS, MenuManager.MenuOpenType.OVERRAY);
		}

		public void OpenAudioSettings()
		{
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.AUDIO_SETTINGS, MenuManager.MenuOpenType.OVERRAY);
		}

		public void OpenControllerGuide()
		{
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.CONTROLLER_GUIDE, MenuManager.MenuOpenType.OVERRAY);
		}

		public void OpenLoadMenu()
        {
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.SAVELOAD_ROOT, MenuManager.MenuOpenType.OVERRAY, "LOAD");
        }

		public void OpenSaveMenu()
		{
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.SAVELOAD_ROOT, MenuManager.MenuOpenType.OVERRAY, "SAVE");
		}

		public void OpenTutorialList()
		{
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.TUTORIAL_LIST, MenuManager.MenuOpenType.OVERRAY);
		}

		private void OpenReturnToTitleDialog()
		{
			// タイトルへ戻るダイアログの表示
			MenuManager.Instance.DialogOpen((string)MasterManager.MessageTexts.Find("OPTION_RETURN_TITLE_DIALOG").Text, ReturnToTitle, null, "CURSOR_DECIDE", "CURSOR_CANCEL");
		}

		private void OpenButtonSettings()
		{
			MenuManager.Instance.MenuOpen(MenuManager.MenuID.BUTTON_SETTINGS, MenuManager.MenuOpenType.OVERRAY);
		}

		private void ReturnToTitle()
		{
			// The button guide is closed even when a return is already under way, before the guard
			// returns.
			MenuManager.Instance.CloseButtonGuide();
			if (_isSceneChanging)
				return;

			_isSceneChanging = true;
			StartCoroutine(ReturnToTitleCoroutine());
		}

		private IEnumerator ReturnToTitleCoroutine()
		{
			WaitWhile fadeWaiting = new WaitWhile(() => SceneFadeManager.IsFading());

			// Unsaved system setting changes are written first, and the fade does not start until
			// both the save and the saving icon have finished.
			if (SystemConfig.IsSystemSaveDataChange())
			{
				yield return StartCoroutine(WaitSystemSave(null));
			}

			// Starts the fade-out, then waits while SceneFadeManager reports fading.
			SceneFadeManager.FadeOut(1f);

			yield return fadeWaiting;

			// Both effect systems are cleaned up before the title scene is entered.
			FxEmitter.CleanUp();
			Garvaren.Fx.FxManager.Instance.CleanUp();
			GameManager.BackToTitle();
		}

		public void MenuSelect(int id)
		{
			// The id maps through the active list; for example, in the title scene id 2 is
			// BUTTON_SETTINGS, while in the normal list it is AUDIO_SETTINGS.
			switch (_commandList[id].Key)
			{
				case OptionCommand.DISPLAY_SETTINGS:
					OpenDisplaySettings();
					break;
				case OptionCommand.AUDIO_SETTINGS:
					OpenAudioSettings();
					break;
				case OptionCommand.CONTROLLER_GUIDE:
					OpenControllerGuide();
					break;
				case OptionCommand.SAVE:
					OpenSaveMenu();
					break;
				case OptionCommand.LOAD:
					OpenLoadMenu();
					break;
				case OptionCommand.TITLE:
					OpenReturnToTitleDialog();
					break;
				case OptionCommand.TUTORIAL_LIST:
					OpenTutorialList();
					break;
				case OptionCommand.BUTTON_SETTINGS:
					OpenButtonSettings();
					break;
			}
		}

		public void Close(int id)
		{
			// Cancel from the list does nothing in the dungeon scene; there, closing is handled by
			// MenuUpdate instead.
			if (MenuManager.Instance.GetSceneID() != MenuManager.SceneID.DUNGEON)
			{
				MenuClose();
			}
		}

		/// <summary>
		/// Starts the system save, waits while a save or load is in progress, then while the saving
		/// icon menu is active, then runs the optional callback and waits one more frame.
		/// </summary>
		private IEnumerator WaitSystemSave(UnityAction callback)
		{
			SaveManager.SystemSave();

			WaitWhile saveWaiting = new WaitWhile(() => SaveManager.IsCurrentSaveLoad());
			WaitWhile iconWaiting = new WaitWhile(() => MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.SAVING_ICON));

			yield return saveWaiting;
			yield return iconWaiting;

			callback?.Invoke();

			yield return null;
		}

		private void FinishSavingIcon()
		{
			_iconFinish = true;
		}

		/// <summary>
		/// Rebuilds the lists so that the labels follow the new language, then refreshes both
		/// headings.
		/// </summary>
		public override void MenuChangeLanguage(Language lang)
		{
			UpdateCommandList();
			MakeMenuList();

			_optionRootTitle.text = (string)MasterManager.MessageTexts.Find("OPTION_ROOT_TITLE").Text;
			_optionRootSubTitle.text = (string)MasterManager.MessageTexts.Find("OPTION_ROOT_SUB_TITLE").Text;
		}

		public override void MenuInitualize()
		{
			Initialize();
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuStartWait()
		{
		}

		/// <summary>
		/// Sets up the decide and back guide, rebuilds the lists for the current scene, hides the
		/// HUD, and resets the cursor to the first item before advancing.
		/// </summary>
		public override void MenuStart()
		{
			MenuManager.Instance.OpenButtonGuide();
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.UpdateButtonGuide();
			StartOptionMenu();
			_optionRootMenuList.RequestCursorZeroPosition();
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuIn()
		{
			_menuInOutAnimator.SetTrigger("MenuIn");
			StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
				MenuManager.Instance.MenuSequenceNext(this)
			));
		}

		public override void MenuUpdate()
		{
			// Once the return to title has started, no input is read and the list is no longer
			// updated.
			if (_isSceneChanging)
				return;

			if(MenuManager.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
            {
				// The system menu button and keyboard cancel close the menu on press, while the
				// controller cancel button closes it on release.
				if(Input.GetButtonDown("OpenSystemMenu") || Input.GetButtonUp(GameManager.GetControllerButtonCancel()) || Input.GetButtonDown("Cancel KeyBoard"))
                {
					MenuClose();
                }
            }


			_optionRootMenuList.ModuleUpdate();
		}

		public override void MenuEnd()
		{
			// When system settings changed, the sequence advances only after the save and the
			// saving icon have finished; otherwise it advances at once.
			if(SystemConfig.IsSystemSaveDataChange())
            {
				StartCoroutine(WaitSystemSave(() => MenuManager.Instance.MenuSequenceNext(this)));
            }
			else
            {
				MenuManager.Instance.MenuSequenceNext(this);
			}
		}

		public override void MenuOut()
		{
			_menuInOutAnimator.SetTrigger("MenuOut");
			StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
				MenuManager.Instance.MenuSequenceNext(this)
			));
		}

		public override void MenuFinish()
		{
			// Restores the HUD that StartOptionMenu hid and closes the button guide.
			MenuManager.Instance.ChangeHUDVisible(true);
			MenuManager.Instance.CloseButtonGuide();
			MenuManager.Instance.MenuSequenceNext(this);
		}

		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}

		/// <summary>
		/// Sets the same decide and back guide that MenuStart sets.
		/// </summary>
		public override void ResumeMenuOverRay()
		{
			MenuManager.Instance.OpenButtonGuide();
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.UpdateButtonGuide();
		}
	}
}
