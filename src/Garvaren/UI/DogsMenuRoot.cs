/*
 * Runs the in-dungeon pause menu. MenuInitualize builds the command rows: equip, item, and quest
 * retire unless SF_EXTEND_FLAG_001 is set. MenuStart fills the quest description, gold plate and
 * progress lines, and MenuUpdate passes input to the list module and closes the menu on the menu
 * or cancel buttons. Row decisions come back through DecideCallBack, which moves to another menu
 * or opens a retire confirmation. Confirming sets the retired flag, which blocks further
 * decisions, and sends the player to town. Every lifecycle step except MenuStartWait and
 * MenuUpdate advances the MenuManager sequence as soon as it runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dogs.Core;
using Garvaren.Core;
using Garvaren.Library;
using Dogs.Map;

namespace Garvaren.UI
{
	public class DogsMenuRoot : MenuSequenceBase
	{
		[SerializeField] [Header("リストモジュール")]
		private MenuListModule _menuListModule;
		[SerializeField] [Header("クエスト詳細")]
		private QuestDescription _questDescription;
		[SerializeField] [Header("所持金プレート")]
		private GoldPlateController _goldPlateController;
		[SerializeField] [Header("クエスト進行状況テキスト")]
		private MenuText[] questProgressTexts;
		[SerializeField] [Header("クエスト進行状況ルート")]
		private GameObject questProgressRoot;

		/// <summary>
		/// Set once the retire dialog is confirmed. DecideCallBack ignores every row decision while
		/// it is true, and MenuInitualize resets it.
		/// </summary>
		private bool retired = false;

		/// <summary>
		/// Values match the row order built in MenuInitualize: equip first, item second, retire
		/// third. RESULT and DROP_TEST have no case in DecideCallBack and fall through to default.
		/// </summary>
		private enum CommandType
		{
			EQUIP = 0,
			ITEM = 1,
			RETURN = 2,
			RESULT = 4,
			DROP_TEST = 5,
		}

		public override void MenuInitualize ()
		{
			List<string> names = new List<string> ();
			names.Add (UiUtils.GetTextMessageMaster ("EQUIP_MENU_TITLE"));
			names.Add (UiUtils.GetTextMessageMaster ("ITEM_MENU_TITLE"));

			// The retire row is added only while this flag is 0, so when the flag is set the list
			// has just two rows.
			if (FlagManager.GetIntegerFlag ("SF_EXTEND_FLAG_001") == 0) {
				names.Add (UiUtils.GetTextMessageMaster ("IN_GAME_MENU_QUEST_RETIRE"));
			}

			List<MenuListModuleParameterBase> rows = new List<MenuListModuleParameterBase> ();
			for (int i = 0; i < names.Count; i++) {
				MenuListModuleParameterBase menuListModuleParameterBase = new MenuListModuleParameterBase ();
				menuListModuleParameterBase.SetName (names [i]);
				menuListModuleParameterBase.decideCallback = new MenuListModuleParameterBase.Callback(this.DecideCallBack);
				menuListModuleParameterBase.cancelCallback = null;
				menuListModuleParameterBase.focusCallback = null;
				menuListModuleParameterBase.function1CallBack = null;
				menuListModuleParameterBase.function2CallBack = null;
				menuListModuleParameterBase.function3CallBack = null;
				rows.Add (menuListModuleParameterBase);
			}
			// The list stays hidden here. MenuStart shows it and moves the cursor back to the
			// first row.
			this._menuListModule.Initialize (rows, 10, true);
			this._menuListModule.gameObject.SetActive (false);

			retired = false;

			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuStartWait ()
		{
		}

		public override void MenuStart ()
		{
			this._menuListModule.gameObject.SetActive (true);
			this._menuListModule.RequestCursorZeroPosition ();
			this._questDescription.SetQuestMasterData (DungeonManager.GetLastPlayDungeonQuestID ());
			this._goldPlateController.UpdateGold ();
			this._goldPlateController.UpdateDogTag ();
			this.SetQuestProcessTexts ();
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuIn ()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext (this, null, null);
		}

		public override void MenuUpdate ()
		{
			// While the machine gun equip tutorial has been shown, the main menu tutorial has not,
			// and SF_QUEST_010 is below 3, each frame requests the tutorial window and skips list
			// input and closing. DogsTutorial.MenuFinish sets F_TUTORIAL_MAINMENU_OPENED to 1 for
			// tutorial id TUTORIAL_MAINMENU when that flag exists, which ends this branch.
			int integerFlag = FlagManager.GetIntegerFlag ("F_TUTORIAL_MACHINEGUN_A_EQUIP_OPENED");
			int integerFlag2 = FlagManager.GetIntegerFlag ("SF_QUEST_010");
			int integerFlag3 = FlagManager.GetIntegerFlag ("F_TUTORIAL_MAINMENU_OPENED");
			if (integerFlag != 0 && integerFlag2 < 3 && integerFlag3 == 0) {
				Singleton<MenuManager>.Instance.OpenTutorialWindow ("TUTORIAL_MAINMENU", null);
			} else {
				this._menuListModule.ModuleUpdate ();
				// Controller cancel reacts on release, while the menu button and keyboard cancel
				// react on press.
				if (Input.GetButtonDown ("OpenMainMenu")
				    || Input.GetButtonUp (GameManager.GetControllerButtonCancel ())
				     || Input.GetButtonDown ("Cancel KeyBoard"))
				{
					MenuClose ();
				}
			}

			// The gold and dog tag plates refresh every frame, whether or not the tutorial branch
			// ran.
			this._goldPlateController.UpdateGold ();
			this._goldPlateController.UpdateDogTag ();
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

		private void DecideCallBack (int id)
		{
			CommandType commandType = (CommandType)id;
			// After a confirmed retire, no row can open another menu or a second dialog.
			if (retired)
				return;
			switch (commandType) {
			case CommandType.EQUIP:
				Singleton<MenuManager>.Instance.MenuMove (MenuManager.MenuID.WEAPON_EQUIP, false);
				return;
			case CommandType.ITEM:
				Singleton<MenuManager>.Instance.MenuMove (MenuManager.MenuID.ITEM, false);
				return;
			case CommandType.RETURN:
				// Yes runs RetireQuestCallBackYes; No does nothing and leaves the menu open.
				Singleton<MenuManager>.Instance.DialogOpen (UiUtils.GetTextMessageMaster ("IN_GAME_MENU_QUEST_RETIRE_DIALOG"), new MenuDialog.Callback (this.RetireQuestCallBackYes), new MenuDialog.Callback (this.RetireQuestCallBackNo), "MUTE", "CURSOR_CANCEL");
				return;
			default:
				return;
			}
		}

		private void DialogCallBackTestYES ()
		{
			Debug.LogWarning ("DIALIG_CALLBACK_YES");
		}

		private void DialogCallBackTestNO ()
		{
			Debug.LogWarning ("DIALIG_CALLBACK_NO");
		}

		private void RetireQuestCallBackYes ()
		{
			// retired is set first, so any decision that arrives while the menu closes is ignored.
			// The player is made invincible before the move to town.
			retired = true;
			GameManager.GetActivePc ().Brain.SetInvincible (true);
			SoundManager instance = Singleton<SoundManager>.Instance;
			instance.PlayVoice ("VOICE_SMALL_SCREAM");
			MenuClose ();
			Singleton<MenuManager>.Instance.GotoTown ();
			
		}

		private void RetireQuestCallBackNo ()
		{
			return;
		}

		private void OtherCallBack (int id)
		{
		}

		private void CloseCallBack (int id)
		{
			this.MenuClose ();
		}

		private void SetQuestProcessTexts ()
		{
			// A null list hides the root and leaves the old texts in place. An empty list hides
			// the root but still blanks every slot. Lines beyond the slot count are dropped; with
			// three slots and two lines, slot 2 is set to empty.
			List<string> upperTexts = DungeonManager.GetQuestProgressText ();
			if (upperTexts == null) {
				this.questProgressRoot.SetActive (false);
				return;
			}
			if (upperTexts.Count == 0) {
				this.questProgressRoot.SetActive (false);
			} else {
				this.questProgressRoot.SetActive (true);
			}
			for (int i = 0; i < this.questProgressTexts.Length; i++) {
				if (i < upperTexts.Count) {
					this.questProgressTexts [i].text = upperTexts [i];
				} else {
					this.questProgressTexts [i].text = string.Empty;
				}
			}
		}
	}
}
