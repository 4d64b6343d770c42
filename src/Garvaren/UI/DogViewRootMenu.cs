/*
 * Top-level dog view menu offering three commands: change background, change frame, and close. The
 * command list is built lazily from message texts, and Initialize turns it into list rows in the
 * same order, so a decided row index maps straight back to CommandList. Choosing a change command
 * opens the image config menu as an overlay and passes the matching image type as the third
 * MenuOpen argument.
 */
using System.Collections.Generic;
using Dogs;
using Garvaren.Core;
using Dogs.Core;
using Dogs.Master;

namespace Garvaren.UI
{
	public class DogViewRootMenu : MenuSequenceBase
	{
		private enum DogViewRootCommand
		{
			BG_CHANGE,
			FRAME_CHANGE,
			CLOSE,
		}

		[UnityEngine.SerializeField]
		private MenuListModule _menuList;

		/// <summary>
		/// Built on first access and reused afterwards; the menu rows follow this order.
		/// </summary>
		private List<KeyValuePair<DogViewRootCommand, string>> _commandList;
		private List<KeyValuePair<DogViewRootCommand, string>> CommandList 
		{ 
			get 
			{ 
				if(_commandList == null)
				{
					_commandList = new List<KeyValuePair<DogViewRootCommand, string>>()
					{
						new KeyValuePair<DogViewRootCommand, string>(
						DogViewRootCommand.BG_CHANGE,
						UiUtils.GetTextMessageMaster("DOG_VIEW_CHANGE_BG")),
						new KeyValuePair<DogViewRootCommand, string>(
						DogViewRootCommand.FRAME_CHANGE,
						UiUtils.GetTextMessageMaster("DOG_VIEW_CHANGE_FRAME")),
						new KeyValuePair<DogViewRootCommand, string>(
						DogViewRootCommand.CLOSE,
							UiUtils.GetTextMessageMaster("COMMON_CLOSE")),
					};
				}
				return _commandList;
			} 
		}

		private void Initialize()
		{
			var menuItems = new List<MenuListModuleParameterBase>();
			foreach (var command in CommandList)
			{
				var menuParam = new MenuListModuleParameterBase();
				menuParam.SetName(command.Value);
				menuParam.decideCallback = OnDecide;
				menuParam.cancelCallback = OnCancel;
				// Both change commands get the new marker when any decoration in the master list
				// is new, and Close never does; this is decided once, when MenuInitualize calls
				// Initialize.
				if (command.Key != DogViewRootCommand.CLOSE && NewDogViewDecorationExist())
				{
					menuParam.extensionText.Add(QuestMenuListFactor._newKey);
				}
				menuItems.Add(menuParam);
			}
			_menuList.Initialize(menuItems, 3, true);
		}
		private void OnDecide(int id)
		{
			// id is the row index, which equals the CommandList index because Initialize adds one
			// row per command in order.
			switch (CommandList[id].Key)
			{
				case DogViewRootCommand.BG_CHANGE:
					MenuManager.Instance.MenuOpen(MenuManager.MenuID.DOG_VIEW_IMAGE_CONFIG, MenuManager.MenuOpenType.OVERRAY, MmDogViewImageData.DogViewImageType.BG);
					break;
				case DogViewRootCommand.FRAME_CHANGE:
					MenuManager.Instance.MenuOpen(MenuManager.MenuID.DOG_VIEW_IMAGE_CONFIG, MenuManager.MenuOpenType.OVERRAY, MmDogViewImageData.DogViewImageType.FRAME);
					break;
				case DogViewRootCommand.CLOSE:
					// Deciding Close does the same as cancelling.
					OnCancel(0);
					break;
				default:
					break;
			}
		}

		private void OnCancel(int id)
		{
			MenuClose();
		}

		/// <summary>
		/// Stops at the first new decoration; an empty master list gives false.
		/// </summary>
		private bool NewDogViewDecorationExist()
		{
			var isNew = false;
			foreach(var backgroundData in MasterManager.DogViewImageData.List)
			{
				var decoration = backgroundData.DogViewDecorationType;
				if (MenuManager.Instance.IsDogViewDecorationNew(decoration))
				{
					isNew = true;
					break;
				}
			}
			return isNew;
		}

		#region 共通処理
		/// <summary>メニュー初期化処理</summary>
		public override void MenuInitualize()
		{
			Initialize();
			MenuManager.Instance.MenuSequenceNext(this);
		}
		/// <summary>スタート待機処理</summary>
		public override void MenuStartWait()
		{

		}
		/// <summary>開始処理</summary>
		public override void MenuStart()
		{
			// Shows the button guide with decide and back labels and refreshes it before
			// advancing.
			MenuManager.Instance.OpenButtonGuide();
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
			MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
			MenuManager.Instance.UpdateButtonGuide();

			MenuManager.Instance.MenuSequenceNext(this);
		}
		/// <summary>導入処理</summary>
		public override void MenuIn()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
		/// <summary>実行処理</summary>
		public override void MenuUpdate()
		{
			_menuList.ModuleUpdate();
		}
		/// <summary>退出処理</summary>
		public override void MenuOut()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
		/// <summary>終了処理</summary>
		public override void MenuEnd()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
		/// <summary>完了処理</summary>
		public override void MenuFinish()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
		/// <summary>破棄実行処理</summary>
		public override void MenuDestroy()
		{
			MenuManager.Instance.MenuSequenceNext(this);
		}
		#endregion
	}
}
