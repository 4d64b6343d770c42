/*
 * Lists the tutorials the player has opened and lets one be viewed again. On each MenuStart the
 * entries are rebuilt from the tutorial master. It keeps entries not marked to skip that are
 * either open by default or whose registered opened flag equals 1. When none qualify, a single
 * placeholder entry is shown instead. Deciding opens the tutorial window for the chosen entry's
 * id. Outside the dungeon, cancel on the list closes the menu; in the dungeon, MenuUpdate polls
 * input and closes it. GetOpenedTutorialCount counts entries with the same filter.
 */
using Dogs.Core;
using Garvaren.Core;
using Garvaren.Master;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Garvaren.UI
{
	/// <summary>
	/// チュートリアル一覧メニュー
	/// </summary>
	public class TutorialListMenu : OptionMenuBase
	{
		/// <summary>
		/// 表示中のチュートリアルデータ
		/// </summary>
		private class TutorialMenuListParam : MenuListModuleParameterBase
		{
			/// <summary>
			/// Left unset on the placeholder entry shown when no tutorial qualifies.
			/// </summary>
			public string tutorialId;
		}

        private List<TutorialMenuListParam> _tutorials = new List<TutorialMenuListParam>();

		/// <summary>
		/// リストモジュール
		/// </summary>
		[SerializeField]
		MenuListModule _tutorialMenuList;

		/// <summary>
		/// チュートリアルのタイトル
		/// </summary>
		[SerializeField]
		MenuText _title;

		void Initialize()
		{
		}

		/// <summary>
		/// Uses the same filter as TutorialListMenuStart, so the count matches the entries shown;
		/// change the two together.
		/// </summary>
		public static int GetOpenedTutorialCount()
		{
			int returnValue = 0;
			foreach (var param in MasterManager.Tutorials.List)
			{
				if (param.SkipTutorialList) continue;
				// For a tutorial id JUMP the flag name is "F_JUMP_OPENED".
				string openFlag = "F_" + param.TutorialId + "_OPENED";
				// A tutorial is counted only if it is open by default or its flag is registered in
				// the flag master and reads 1.
				if (MasterManager.Flags.Dict.ContainsKey(openFlag) || param.DefaultOpenFlag)
				{
					if (FlagManager.GetIntegerFlag(openFlag) == 1 || param.DefaultOpenFlag)
					{
						returnValue++;
					}
				}
			}
			return returnValue;
		}

        /// <summary>
        /// チュートリアルリストのメニュー開始
        /// </summary>
        void TutorialListMenuStart()
        {
            var tutorialList = MasterManager.Tutorials.List;

            MenuListModuleParameterBase.Callback callbackOpenTutorial = OpenTutorial;
            MenuListModuleParameterBase.Callback callbackClose = Close;

            _tutorials = new List<TutorialMenuListParam>();

            foreach (var param in tutorialList)
            {
                if (param.SkipTutorialList) continue;
                string openFlag = "F_" + param.TutorialId + "_OPENED";
                if (MasterManager.Flags.Dict.ContainsKey(openFlag) || param.DefaultOpenFlag)
                {
                    if (FlagManager.GetIntegerFlag(openFlag) == 1 || param.DefaultOpenFlag)
                    {
                        var item = new TutorialMenuListParam();
                        item.tutorialId = param.TutorialId;
                        item.SetName(param.Title);
                        item.decideCallback = callbackOpenTutorial;
                        item.cancelCallback = callbackClose;
                        _tutorials.Add(item);
                    }
                }
            }

            // The placeholder has a cancel handler but no decide handler, so OpenTutorial is never
            // wired to it.
            if (_tutorials.Count == 0)
            {
                var item = new TutorialMenuListParam();

                item.SetName(MasterManager.MessageTexts.Find("COMMON_LIST_NULL").Text);
                item.cancelCallback = callbackClose;

                _tutorials.Add(item);
            }

            List<MenuListModuleParameterBase> listParam = new List<MenuListModuleParameterBase>();
            listParam.AddRange(_tutorials);

            // The module receives the entries in _tutorials order, which OpenTutorial relies on
            // when it indexes by id.
            _tutorialMenuList.Initialize(listParam, 10, false);
        }

        void OpenTutorial(int id)
		{
            // The id is the entry's position, which matches _tutorials because listParam was
            // filled from it in order.
            Singleton<MenuManager>.Instance.OpenTutorialWindow(_tutorials[id].tutorialId);
		}
		
		void Close(int id)
		{
			// In the dungeon, cancel from the list does nothing here; MenuUpdate handles closing
			// instead.
			if (Singleton<MenuManager>.Instance.GetSceneID() != MenuManager.SceneID.DUNGEON) MenuClose();
		}

        public override void MenuChangeLanguage(Language lang)
        {
        }

        public override void MenuInitualize()
		{
			Initialize();
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
		}

        public override void MenuStartWait()
        {
        }

		public override void MenuStart()
		{
            // Rebuilt on every start, so tutorials opened since the last visit appear.
            TutorialListMenuStart();
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
		}

		public override void MenuUpdate()
		{
			_tutorialMenuList.ModuleUpdate();
			// In the dungeon, the menu closes on the system-menu button down, the controller
			// cancel button up, or the keyboard cancel button down.
			if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
			{
				//メニューキャンセル
				if (UnityEngine.Input.GetButtonDown("OpenSystemMenu") || UnityEngine.Input.GetButtonUp(GameManager.GetControllerButtonCancel()) || UnityEngine.Input.GetButtonDown("Cancel KeyBoard"))
				{
					MenuClose();
				}
			}
		}

        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }
    }
}
