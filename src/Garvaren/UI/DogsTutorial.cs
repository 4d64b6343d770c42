/*
 * Shows one tutorial or journal page from the Tutorials master. The page id arrives either as the
 * menu's startup data, read when MenuStart calls Initialized, or through OpenMenu. Setup then
 * picks the layout by whether the entry has an image, points the base text target at the matching
 * description, and starts the message with MenuClose as its completion callback. MenuIn and
 * MenuOut play animator triggers and advance the MenuManager sequence only after the animation
 * finishes. On MenuFinish the close callback runs, and F_<id>_OPENED is set to 1 when the flag
 * master defines it and it is still 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Garvaren.Core;
using Garvaren.Library;
using Dogs.Core;
using Dogs.Master;

namespace Garvaren.UI
{
	public class DogsTutorial : MessageWindowsBase
	{
		[SerializeField]
		[Header("メニューイン・アウトアニメーション")]
		private Animator _animator;

		[Header("チュートリアル")]
		[SerializeField]
		private GameObject _tutorialRoot;
		[SerializeField]
		private MenuText _tutorialTitle;
		[SerializeField]
		private MenuText _tutorialDescription;
		[SerializeField]
		private Image _tutorialImage;
		[SerializeField]
		private MenuText[] _tutorialCommandList;

		[Header("ジャーナル")]
		[SerializeField]
		private GameObject _journalRoot;
		[SerializeField]
		private MenuText _journalTitle;
		[SerializeField]
		private MenuText _journalDescription;

		private enum Type
		{
			TUTORIAL,
			JOURNAL
		}

		private void Initialized()
		{
			// The as cast yields null for startup data of any other type, and Setup is then
			// skipped.
			var id = this._startUpData as string;
			this._tutorialId = id;
			if (!string.IsNullOrEmpty(id))
			{
				this.Setup(id);
			}
			if (this._nextController != null)
			{
				this._nextController.Init();
			}
			base.SetMenuInOutSeFlag(false);
			this._menuCursor.SetInputLock();
			var tmpSpriteAsset = default(TMPro.TMP_SpriteAsset);
			// Only the STEAM entry of _graphicFontDictionary is loaded. If the asset is missing,
			// the method returns after the warning and the command texts keep their current sprite
			// asset.
			tmpSpriteAsset = Resources.Load<TMPro.TMP_SpriteAsset>(this._graphicFontDictionary[ButtonGuideMenu.ButtonGuideType.STEAM]);
			if (tmpSpriteAsset == null) {
				Debug.LogWarning("ButtonGuide GraphicFont Null. ");
				return;
			}
			foreach (var menuText in this._tutorialCommandList) {
				menuText.spriteAsset = tmpSpriteAsset;
			}
			// On PS4 the description text also gets this sprite asset; on other platforms it keeps
			// its own.
			if (GameManager.IsPlayStation4Platform()) {
				this._tutorialDescription.spriteAsset = tmpSpriteAsset;
			}
		}

		private void Setup(string id)
		{
			var param = MasterManager.Tutorials.Find(id);
			// An entry with no image becomes a journal page, with title and message only and no
			// image or command list.
			if (string.IsNullOrEmpty(param.Image))
			{
				this.SetRectTransform(DogsTutorial.Type.JOURNAL);
				this.SetJournalTitle(param.Title);
				this.SetTextMessage(DogsTutorial.Type.JOURNAL);
			}
			else
			{
				this.SetRectTransform(DogsTutorial.Type.TUTORIAL);
				this.SetImage(param.Image);
				this.SetTutorialTitle(param.Title);
				this.SetTutorialCommandList(param.CommandList);
				// SetTextMessage must run before ShowText, because it chooses which description
				// text the base class writes the message into.
				this.SetTextMessage(DogsTutorial.Type.TUTORIAL);
			}
			this.ShowText(UiUtils.ReplaceButtonText(param.Message), true, "", new Callback(this.MenuClose));
		}

		private void SetTutorialTitle(string text)
		{
			this._tutorialTitle.SetText(text, true);
		}

		private void SetJournalTitle(string text)
		{
			this._journalTitle.SetText(text, true);
		}

		private void SetTextMessage(DogsTutorial.Type type)
		{
			if (type != DogsTutorial.Type.TUTORIAL)
			{
				if (type == DogsTutorial.Type.JOURNAL)
				{
					this._textMessage = this._journalDescription;
				}
			}
			else
			{
				this._textMessage = this._tutorialDescription;
			}
		}

		private void SetTutorialCommandList(string commandText)
		{
			// Each line fills one command slot in order. Slots past the last line and slots for
			// empty lines are cleared, and extra lines are dropped. With four slots, the text A,
			// blank line, B gives A, empty, B, empty, where A and B are first passed through
			// SwapTutorialCommandTag.
			string[] array = commandText.Split(new char[]
			{
				'\n'
			});
			for (int i = 0; i < this._tutorialCommandList.Length; i++)
			{
				if (i >= array.Length)
				{
					this._tutorialCommandList[i].text = string.Empty;
				}
				else if (!string.IsNullOrEmpty(array[i]))
				{
					this._tutorialCommandList[i].text = UiUtils.SwapTutorialCommandTag(array[i]);
				}
				else
				{
					this._tutorialCommandList[i].text = string.Empty;
				}
			}
		}

		private void SetImage(string imageName)
		{
			// The image stays hidden until the asset loader hands back a sprite; a null result
			// leaves it hidden.
			this._tutorialImage.gameObject.SetActive(false);

			AssetUtils.LoadAsset<Sprite>(imageName, delegate(Sprite sprite)
			{
				if (sprite != null)
				{
					this._tutorialImage.sprite = sprite;
					this._tutorialImage.gameObject.SetActive(true);
				}
			}, false, true);
		}

		private void SetRectTransform(DogsTutorial.Type type)
		{
			if (type != DogsTutorial.Type.TUTORIAL)
			{
				if (type == DogsTutorial.Type.JOURNAL)
				{
					this._tutorialRoot.SetActive(false);
					this._journalRoot.SetActive(true);
				}
			}
			else
			{
				this._tutorialRoot.SetActive(true);
				this._journalRoot.SetActive(false);
			}
		}

		/// <summary>
		/// Runs Setup at once with the given id. The stored callback is invoked from MenuFinish.
		/// </summary>
		public void OpenMenu(string id, Callback closeCallback)
		{
			this._closeCallback = closeCallback;
			this._tutorialId = id;
			this.Setup(id);
		}

		public void OnCancel()
		{
		}

		public override void MenuInitualize()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuStartWait()
		{
		}

		public override void MenuStart()
		{
			this.Initialized();
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuIn()
		{
			this._animator.SetTrigger("MenuIn");
			base.StartCoroutine(this.WaitAnimation(this._animator, delegate
			{
				Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
			}));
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
			this._animator.SetTrigger("MenuOut");
			base.StartCoroutine(this.WaitAnimation(this._animator, delegate
			{
				Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
			}));
		}

		public override void MenuFinish()
		{
			// The close callback runs before the flag is written. Both callbacks are then cleared
			// so a later opening does not reuse them.
			if (this._closeCallback != null)
			{
				this._closeCallback();
			}
			this._openCallback = null;
			this._closeCallback = null;
			// The flag name is built from the tutorial id; for example, TUTORIAL_MAINMENU gives
			// F_TUTORIAL_MAINMENU_OPENED. It is written only when the flag master contains it, and
			// only from 0 to 1.
			string text = "F_" + this._tutorialId + "_OPENED";
			if (MasterManagerBase.Flags.Dict.ContainsKey(text))
			{
				int integerFlag = FlagManager.GetIntegerFlag(text);
				if (integerFlag == 0)
				{
					int integerFlag2 = FlagManager.GetIntegerFlag(text);
					FlagManager.SetFlag(text, 1);
				}
			}
			else
			{
				bool defaultOpenFlag = MasterManager.Tutorials.Find(this._tutorialId).DefaultOpenFlag;
			}
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		public override void MenuDestroy()
		{
			Singleton<MenuManager>.Instance.MenuSequenceNext(this, null, null);
		}

		/// <summary>
		/// Maps button guide types to Resources paths of TextMeshPro sprite assets. Initialized
		/// reads only the STEAM key.
		/// </summary>
		private Dictionary<ButtonGuideMenu.ButtonGuideType, string> _graphicFontDictionary = new Dictionary<ButtonGuideMenu.ButtonGuideType, string>
		{
			{
				ButtonGuideMenu.ButtonGuideType.STEAM,
				"GraphicFont_Steam"
			},
			{
				ButtonGuideMenu.ButtonGuideType.NINTENDO,
				"GraphicFont_Switch"
			},
			{
				ButtonGuideMenu.ButtonGuideType.SONY,
				"GraphicFont_PS4"
			}
		};

		/// <summary>
		/// Set by Initialized or OpenMenu, and read by MenuFinish to build the opened flag name.
		/// </summary>
		private string _tutorialId;
	}
}
