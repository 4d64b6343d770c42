/*
 * Builds and runs the title screen's command list. At initialization it chooses which commands
 * appear, based on whether a readable save exists and on the build ROM type, then turns them into
 * localized entries for the list module. The module reports focus and decide events by index.
 * FocusCallBack and DecideCallBack map that index back through listCommand to update the tips
 * panel or open dialogs and overlay menus. Continuing loads the newest save in a coroutine, closes
 * the menu and then goes to the dungeon or the town. Lifecycle steps hand control back through
 * MenuSequenceNext, and the button guide is refilled on start, on resume and on a language change.
 */
using Dogs.Core;
using Dogs.Master;
using Garvaren.Core;
using Garvaren.Master;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Garvaren.UI
{
    public class TitleMenuRoot : MenuSequenceBase
    {
        /// <summary>
        /// コマンド
        /// </summary>
        private enum TitleCommand : int
        {
            /// <summary>
            /// The numeric values do not set the display order; entries appear in the order they
            /// are appended to listCommand.
            /// </summary>
            NEW_GAME = 0,
            CONTINUE,
            LOAD,
            OPTION,
            LANGUAGE,
            QUIT,
        }

        /// <summary>
        /// リストモジュール
        /// </summary>
        [SerializeField, Header("リストモジュール")]
        MenuListModule _menuListModule;

        /// <summary>
        /// Both tips texts are rewritten by UpdateTips whenever the list focus moves.
        /// </summary>
        [SerializeField, Header("Tipsタイトル")]
        private MenuText _tipsTitle;

        [SerializeField, Header("Tips本文")]
        private MenuText _tipsDescription;

        /// <summary>
        /// コマンドリスト
        /// </summary>
        List<TitleCommand> listCommand = new List<TitleCommand>(5);

        /// <summary>
        /// 言語選択のロック
        /// </summary>
        private bool _sealLanguageSelect;

        /// <summary>
        /// 言語変更時にメニューリストを作り直す
        /// </summary>
        /// <param name="lang"></param>
        public override void MenuChangeLanguage(Language lang)
        {
            // The list is rebuilt so each entry name is resolved again through GetCommandName in
            // the new language; the guide text is refreshed too.
            MakeMenuList();
            UpdateButtonGuide();
        }

        /// <summary>
        /// メニュー初期化
        /// </summary>
        public override void MenuInitualize()
        {
            // CONTINUE and LOAD are offered only when some slot's save header can be read, and
            // they are added first so they lead the list. With no saves the list is NEW_GAME,
            // OPTION, optionally LANGUAGE, then QUIT.
            if (GetNewestSaveData() >= 0)
            {
                listCommand.Add(TitleCommand.CONTINUE);
                listCommand.Add(TitleCommand.LOAD);
            }
            listCommand.Add(TitleCommand.NEW_GAME);
            listCommand.Add(TitleCommand.OPTION);

            // The build ROM type decides whether LANGUAGE appears and whether language selection
            // is sealed.
            int romType = Const.GetInt("BUILD_ROM_TYPE");
            
            // Types 0 and 2 add LANGUAGE and leave it unsealed. Types 1 and 3 leave it out and set
            // the seal. Any other value leaves it out without sealing.
            switch (romType)
            {
                case 0://通常版
                    listCommand.Add(TitleCommand.LANGUAGE);
                    _sealLanguageSelect = false;
                    break;
                case 1://クローズド
                    _sealLanguageSelect = true;
                    break;
                case 2://ローカライズ版
                    listCommand.Add(TitleCommand.LANGUAGE);
                    _sealLanguageSelect = false;
                    break;
                case 3://反転版
                    _sealLanguageSelect = true;
                    break;
                default:
                    _sealLanguageSelect = false;
                    break;
            }

            // QUIT is appended last, so it is always the final entry.
            listCommand.Add(TitleCommand.QUIT);

            // The entries are built now, but the list object stays hidden until MenuStart
            // activates it.
            MakeMenuList();
            _menuListModule.gameObject.SetActive(false);
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        private void MakeMenuList()
        {
            // A fresh parameter list is built on each call. Every entry shares the same decide and
            // focus handlers, which receive the entry's index, so the module list must follow
            // listCommand's order exactly.
            List<MenuListModuleParameterBase> list = new List<MenuListModuleParameterBase>();

            for (int i = 0; i < listCommand.Count; i++)
            {
                MenuListModuleParameterBase param = new MenuListModuleParameterBase();

                param.SetName(GetCommandName(listCommand[i]));
                param.decideCallback = new MenuListModuleParameterBase.Callback(DecideCallBack);
                // No handlers are attached for cancel or the three function buttons.
                param.cancelCallback = null;
                param.focusCallback = new MenuListModuleParameterBase.Callback(FocusCallBack);
                param.function1CallBack = null;
                param.function2CallBack = null;
                param.function3CallBack = null;

                list.Add(param);
            }

            _menuListModule.Initialize(list, 10);
        }

        /// <summary>
        /// メニュー開始待機
        /// </summary>
        public override void MenuStartWait()
        {
        }

        /// <summary>
        /// メニュー開始
        /// </summary>
        public override void MenuStart()
        {
            // Shows the list, opens the button guide and fills it, then advances the sequence.
            _menuListModule.gameObject.SetActive(true);
            Singleton<MenuManager>.Instance.OpenButtonGuide();
            UpdateButtonGuide();
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// 入場演出
        /// </summary>
        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニューアップデート
        /// </summary>
        public override void MenuUpdate()
        {
            // Cursor movement and selection are handled by the list module every frame.
            _menuListModule.ModuleUpdate();
        }

        /// <summary>
        /// 退場演出
        /// </summary>
        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニュー終了
        /// </summary>
        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニュー終了待機
        /// </summary>
        public override void MenuFinish()
        {
            // Closes the button guide that MenuStart opened before the sequence moves on.
            Singleton<MenuManager>.Instance.CloseButtonGuide();
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニュー破棄
        /// </summary>
        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニューリスト復帰時
        /// </summary>
        public override void ResumeMenuOverRay()
        {
            // Reopens and refills the button guide in the same way as MenuStart.
            Singleton<MenuManager>.Instance.OpenButtonGuide();
            UpdateButtonGuide();
        }

        /// <summary>
        /// フォーカス
        /// </summary>
        /// <param name="id">選択肢ID</param>
        private void FocusCallBack(int id)
        {
            // The id is the entry's position in listCommand; with a save present, id 0 is CONTINUE
            // and id 2 is NEW_GAME.
            TitleCommand command = listCommand[id];
            UpdateTips(command);
        }

        /// <summary>
        /// 決定時
        /// </summary>
        /// <param name="id">コマンドID</param>
        private void DecideCallBack(int id)
        {
            TitleCommand command = listCommand[id];

            switch (command)
            {
                //ニューゲーム
                case TitleCommand.NEW_GAME:
                    // The dialog parameter takes the No handler first and the Yes handler second.
                    // Both handlers set HardCoreMode and then call NextSceneCallBack.
                    MenuDialogGameMode.MenuDialogGameModeParam dialogParam = new MenuDialogGameMode.MenuDialogGameModeParam(new MenuDialog.Callback(HardCoreNo), new MenuDialog.Callback(HardCoreYes));
                    Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.DIALOG_GAME_MODE, MenuManager.MenuOpenType.OVERRAY, dialogParam);
                    break;

                //つづきからあそぶ
                case TitleCommand.CONTINUE:
                    OnContinue();
                    break;

                //ロード
                case TitleCommand.LOAD:
                    // Opens the save/load overlay with the "LOAD" argument.
                    Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.SAVELOAD_ROOT, MenuManager.MenuOpenType.OVERRAY, "LOAD");
                    break;

                //オプション
                case TitleCommand.OPTION:
                    Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.OPTION, MenuManager.MenuOpenType.OVERRAY);
                    break;

                //言語設定
                case TitleCommand.LANGUAGE:
                    if (_sealLanguageSelect)
                    {
                        // Suspending the list stops it from taking input while the dialog is open.
                        // DialogCallBackNO resumes it, and the Yes path quits the game.
                        _menuListModule.Suspend(true);
                        Singleton<MenuManager>.Instance.DialogOpen(MasterManager.MessageTexts.Find("TITLE_MENU_QUIT_DIALOG").Text, new MenuDialog.Callback(DialogCallBackYES), new MenuDialog.Callback(DialogCallBackNO), "CURSOR_DECIDE", "CURSOR_CANCEL");
                    }
                    else
                    {
                        Singleton<MenuManager>.Instance.MenuOpen(MenuManager.MenuID.LANGUAGE_SETTINGS, MenuManager.MenuOpenType.OVERRAY);
                    }
                    break;

                //やめる
                case TitleCommand.QUIT:
                    // The list is suspended until the dialog answers; No resumes it through
                    // DialogCallBackNO.
                    _menuListModule.Suspend(true);
                    Singleton<MenuManager>.Instance.DialogOpen(MasterManager.MessageTexts.Find("TITLE_MENU_QUIT_DIALOG").Text, new MenuDialog.Callback(DialogCallBackYES), new MenuDialog.Callback(DialogCallBackNO), "CURSOR_DECIDE", "CURSOR_CANCEL");
                    break;
            }
        }

        /// <summary>
        /// ハードコアでプレイ
        /// </summary>
        private void HardCoreYes()
        {
            // The mode flag is stored before the scene transition is requested.
            Singleton<MenuManager>.Instance.HardCoreMode = true;
            Singleton<MenuManager>.Instance.NextSceneCallBack();
        }

        /// <summary>
        /// ハードコアでプレイ
        /// </summary>
        private void HardCoreNo()
        {
            Singleton<MenuManager>.Instance.HardCoreMode = false;
            Singleton<MenuManager>.Instance.NextSceneCallBack();
        }

        /// <summary>
        /// ダイアログで終了
        /// </summary>
        private void DialogCallBackYES()
        {
            GameManager.QuitGame();
        }

        /// <summary>
        /// ダイアログで終了
        /// </summary>
        private void DialogCallBackNO()
        {
            // Returns input to the list that was suspended when the dialog opened.
            _menuListModule.Resume();
        }

        /// <summary>
        /// その他
        /// </summary>
        /// <param name="id">選択肢のID</param>
        private void OtherCallBack(int id)
        {
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        /// <param name="id">選択肢のID</param>
        private void CloseCallBack(int id)
        {
            MenuClose();
        }

        /// <summary>
        /// つづきをあそぶ
        /// </summary>
        private void OnContinue()
        {
            // The newest slot is looked up again at the moment of selection, and loading runs as a
            // coroutine because it yields.
            StartCoroutine(LoadSaveData(GetNewestSaveData()));
        }

        /// <summary>
        /// データロードと遷移
        /// </summary>
        /// <returns></returns>
        private IEnumerator LoadSaveData(int slot)
        {
            // Waits for save-data initialization to finish before any of the following steps run.
            yield return GameManager.InitializeWithSaveData(slot);
            GameManager.FixExceptionDLCDog();

            // The inventory's stack item master is refreshed after loading and before the menu
            // closes.
            Singleton<InventoryManager>.Instance.UpdateStackItemMaster();

            MenuClose();

            // Chooses the destination from the loaded data: resume the dungeon when required,
            // otherwise go to town.
            if (GameManager.IsRequiredToRedumeDungeon())
            {
                Singleton<MenuManager>.Instance.RedumeDungeon();
            }
            else
            {
                Singleton<MenuManager>.Instance.GotoTown();
            }
        }

        /// <summary>
        /// 最新のセーブデータを探す
        /// </summary>
        /// <returns>-1 = セーブデータが無い場合</returns>
        private int GetNewestSaveData()
        {
            // Stays -1 when no slot header can be read.
            int returnValue = -1;

            List<SaveManager.Slot> listSlot = new List<SaveManager.Slot>();
            // Slots are checked in the order AutoSave, Slot_1, Slot_2.
            listSlot.Add(SaveManager.Slot.AutoSave);
            listSlot.Add(SaveManager.Slot.Slot_1);
            listSlot.Add(SaveManager.Slot.Slot_2);

            // DateTime.MinValue marks that no readable slot has been seen yet.
            DateTime dtBase = DateTime.MinValue;

            foreach (var v in listSlot)
            {
                try
                {
                    // When a slot's header cannot be read, this access throws
                    // NullReferenceException; the catch below swallows it, so that slot is
                    // skipped.
                    DateTime dt = SaveManager.GetSaveDataHeader((int)v).m_time;

                    if (dtBase == DateTime.MinValue)
                    {
                        dtBase = dt;
                        returnValue = (int)v;
                    }
                    else
                    {
                        // Only a strictly later time replaces the best slot, so on equal times the
                        // earlier slot in order wins. Example: AutoSave 10:00, Slot_1 unreadable,
                        // Slot_2 12:00 returns Slot_2's number.
                        if (dt > dtBase)
                        {
                            dtBase = dt;
                            returnValue = (int)v;
                        }
                    }
                }
                catch (NullReferenceException)
                {
                    //nullだったらスルーする
                }
            }

            return returnValue;
        }

        /// <summary>
        /// コマンドの表示名を取得
        /// </summary>
        /// <param name="command">コマンド</param>
        /// <returns>表示名</returns>
        private LocalizableString GetCommandName(TitleCommand command)
        {
            LocalizableString name;

            switch (command)
            {
                case TitleCommand.NEW_GAME:
                    name = MasterManager.MessageTexts.Find("TITLE_MENU_NEWGAME").Text;
                    break;
                case TitleCommand.CONTINUE:
                    name = MasterManager.MessageTexts.Find("TITLE_MENU_CONTINUE").Text;
                    break;
                case TitleCommand.LOAD:
                    name = MasterManager.MessageTexts.Find("SAVE_MENU_LOAD").Text;
                    break;
                case TitleCommand.OPTION:
                    name = MasterManager.MessageTexts.Find("OPTION_ROOT_TITLE").Text;
                    break;
                case TitleCommand.LANGUAGE:
                    name = MasterManager.MessageTexts.Find("LANGUAGE_MENU_TITLE").Text;
                    break;
                case TitleCommand.QUIT:
                    name = MasterManager.MessageTexts.Find("TITLE_MENU_QUIT").Text;
                    break;
                default:
                    // Fallback name for a command that has no case above.
                    name = new LocalizableString("Error:jpn", "Error:eng", "Error:chn", "Error:kor", "");
                    break;
            }

            return name;
        }

        /// <summary>
        /// ボタンガイドを更新
        /// </summary>
        private void UpdateButtonGuide()
        {
            // The guide is cleared first, so only the decide button is shown after the update.
            Singleton<MenuManager>.Instance.ClearButtonGuide();

            //決定
            Singleton<MenuManager>.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, UiUtils.GetTextMessageMaster("COMMON_BUTTON_DECIDE"));

            Singleton<MenuManager>.Instance.UpdateButtonGuide();
        }

        /// <summary>
        /// Tipsを更新
        /// </summary>
        private void UpdateTips(TitleCommand command)
        {
            // The tips title reuses the same localized name that the list entry shows.
            _tipsTitle.SetText(GetCommandName(command));
            string description;
            switch (command)
            {
                case TitleCommand.NEW_GAME:
                    description = UiUtils.GetTextMessageMaster("TITLE_MENU_NEWGAME_DESCRIPTION");
                    break;
                case TitleCommand.CONTINUE:
                    description = UiUtils.GetTextMessageMaster("TITLE_MENU_CONTINUE_DESCRIPTION");
                    break;
                case TitleCommand.LOAD:
                    description = UiUtils.GetTextMessageMaster("TITLE_MENU_LOAD_DESCRIPTION");
                    break;
                case TitleCommand.OPTION:
                    description = UiUtils.GetTextMessageMaster("TITLE_MENU_OPTION_DESCRIPTION");
                    break;
                case TitleCommand.LANGUAGE:
                    description = UiUtils.GetTextMessageMaster("TITLE_MENU_LANGUAGE_DESCRIPTION");
                    break;
                case TitleCommand.QUIT:
                    description = UiUtils.GetTextMessageMaster("TITLE_MENU_QUIT_DESCRIPTION");
                    break;
                default:
                    // Fallback text for a command with no description case.
                    description = new LocalizableString("Error:jpn", "Error:eng", "Error:chn", "Error:kor", "");
                    break;
            }

            _tipsDescription.SetText(description);
        }
    }
}
