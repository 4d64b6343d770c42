/*
 * Runs the camp's root command menu. MakeListCommond builds the rows from the CampCommand values,
 * keeping only those whose unlock flags allow them. It marks rows NEW based on their flags, on new
 * shop items and on new dog-view decorations. Deciding a row suspends the list, opens the matching
 * submenu as an overlay and clears that command's flag state, and ResumeMenuOverRay later restores
 * the list and the button guide. MenuUpdate does nothing while another menu is active or a return
 * script plays, handles the first-visit equipment reset and the return-town tutorial, and
 * otherwise keeps the list, HUD and guide visible.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using Garvaren.Core;
using Dogs.Core;
using Dogs.Character;
using Dogs.Item;
using Dogs.Master;

namespace Garvaren.UI
{
    //キャンプメニュー
    public class CampMenuRoot : MenuSequenceBase
    {

        /// <summary>
        /// Declaration order is list order. Enum.GetValues returns these by underlying value, and
        /// the seven values run 0 to 6 in the order written, so DUNGEON is always the first row
        /// shown.
        /// </summary>
        enum CampCommand
        {
            DUNGEON = 0,
            BREEDER,
            SHOP,
            CUSTOM,
            STORAGE,
            SAVE,
            OPTION,
        }

        [SerializeField, Header("リストモジュール")]
        MenuListModule _menuListModule;
        [SerializeField, Header("Tipsタイトル")]
        MenuText _tipsTitle;
        [SerializeField, Header("Tips本文")]
        MenuText _tipsDescription;

        /// <summary>
        /// 表示項目リスト
        /// </summary>
        List<CampCommand> listCommand = new List<CampCommand>();
        bool _tutorialDisplay = false;

        /// <summary>
        /// Hides the list and HUD while the rows are built. The completion callback runs
        /// synchronously at the end of MakeListCommond, so the sequence advances before
        /// AddDlcChacacter is called.
        /// </summary>
        public override void MenuInitualize()
        {
            SetMenuInOutSeFlag(false);
            _menuListModule.gameObject.SetActive(false);
            MenuManager.Instance.SetHudCanvasVisible(false);
            MakeListCommond(
            () =>
            {
                MenuManager.Instance.MenuSequenceNext(this);
            }
            );
            MenuManager.Instance.AddDlcChacacter();
        }
        public override void MenuStartWait()
        {
        }

        string OPENING_MESSAGE_ID = "main_event_0020_0030";
        public override void MenuStart()
        {
            // When a return script is required, the list, HUD and guide stay hidden here.
            // MenuUpdate shows them later, once no script is playing and neither the black
            // background nor a fade is active.
            if (MenuManager.Instance.IsReturnScriptRequired() == false)
            {
                _menuListModule.gameObject.SetActive(true);
                MenuManager.Instance.SetHudCanvasVisible(true);
                MenuManager.Instance.OpenButtonGuide();
                UpdateButtonGuide();
            }
            MenuManager.Instance.MenuSequenceNext(this);
        }
        public override void MenuIn()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
        public override void MenuUpdate()
        {
            // Does nothing unless CAMP_ROOT is the active menu ID, so this root ignores input
            // while another menu is active.
            if (MenuManager.Instance.IsActiveMenuID(MenuManager.MenuID.CAMP_ROOT) == false)
            {
                return;
            }
            if (MenuManager.Instance.IsPlayingReturnScript() == true)
            {
                return;
            }
            // First visit after the opening: equipment is reset and the flag is set to 1 so this
            // runs only once. That frame returns without updating the list.
            if (FlagManager.GetIntegerFlag("SF_OPENING_000") == 0) //オープニングスクリプトがみられていない場合
            {
                UnEquipFirstQuest(); //ファーストクエスト時の装備を所持していない場合、削除する
                FlagManager.SetFlag("SF_OPENING_000", 1);
                return;
            }

            // The tutorial takes this frame instead of the list. Whether it comes back on later
            // frames depends on IsReturnTownTutorial.
            if (MenuManager.Instance.IsReturnTownTutorial())
            {
                MenuManager.Instance.OpenReturnTownTutorial();
                return;
            }

            //帰還後チュートリアルスクリプトを考慮
            if ((MenuManager.Instance.IsActiveCommonBackGroundBlack() == false) && (SceneFadeManager.IsFading() == false)) //DOG HOUSEに移動したときはCommonBackGroundBlackがRootのSequenceでENDFINISHされている。
            {
                // Visibility is re-applied every frame once no black background or fade is active.
                // This also covers the case where MenuStart left the list hidden for a return
                // script.
                _menuListModule.gameObject.SetActive(true);
                MenuManager.Instance.SetHudCanvasVisible(true);
                MenuManager.Instance.OpenButtonGuide();
                UpdateButtonGuide();
            }

            // List input runs on every frame that passes the checks above, even when the black
            // background or a fade has stopped the list from being re-shown.
            _menuListModule.ModuleUpdate();
        }
        public override void MenuEnd()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
        public override void MenuOut()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
        public override void MenuFinish()
        {
            MenuManager.Instance.CloseButtonGuide();
            // Closes the guide that MenuStart, MenuUpdate or ResumeMenuOverRay opened.
            MenuManager.Instance.MenuSequenceNext(this);
        }
        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void ResumeMenuOverRay()
        {
            // Undoes the Suspend(true) made in DecideCallBack, then rebuilds the button guide.
            _menuListModule.Resume();

            MenuManager.Instance.OpenButtonGuide();
            UpdateButtonGuide();
        }

        void DecideCallBack(int id)
        {
            // The row index maps directly into listCommand, which MakeListCommond filled in the
            // same order as the rows. The list is suspended before the overlay opens, and
            // ResumeMenuOverRay resumes it.
            CampCommand command = listCommand[id];
            _menuListModule.Suspend(true);

            switch (command)
            {
                case CampCommand.BREEDER:
                    MenuManager.Instance.MenuOpen(MenuManager.MenuID.DOG_HOUSE, MenuManager.MenuOpenType.OVERRAY);
                    break;

                case CampCommand.SHOP:
                    MenuManager.Instance.MenuOpen(MenuManager.MenuID.SHOP_ROOT, MenuManager.MenuOpenType.OVERRAY);
                    break;

                case CampCommand.CUSTOM:
                    MenuManager.Instance.MenuOpen(MenuManager.MenuID.CUSTOMIZE_SHOP_ROOT, MenuManager.MenuOpenType.OVERRAY);
                    break;

                case CampCommand.STORAGE:
                    MenuManager.Instance.MenuOpen(MenuManager.MenuID.ITEM_STORAGE, MenuManager.MenuOpenType.OVERRAY);
                    break;

                case CampCommand.DUNGEON:
                    MenuManager.Instance.MenuOpen(MenuManager.MenuID.CAMP_QUEST, MenuManager.MenuOpenType.OVERRAY);
                    break;

                case CampCommand.SAVE:
                    // SAVE is the only command that passes an extra argument: the string "SAVE"
                    // given as the save/load menu's parameter.
                    MenuManager.Instance.MenuOpen(MenuManager.MenuID.SAVELOAD_ROOT, MenuManager.MenuOpenType.OVERRAY, "SAVE");
                    break;

                case CampCommand.OPTION:
                    MenuManager.Instance.MenuOpen(MenuManager.MenuID.OPTION, MenuManager.MenuOpenType.OVERRAY);
                    break;
            }

            //NEWマーククリア
            SetCommondOpenFlagValue(command, (int)FlagManager.StoryFlg.CLEARED);
        }

        /// <summary>
        /// フォーカスされた時の処理
        /// </summary>
        /// <param name="id"></param>
        void FocusCallBack(int id)
        {
            // Uses the same index mapping as DecideCallBack. The title comes from GetCommandName
            // and the body from a message text chosen per command.
            CampCommand command = listCommand[id];

            _tipsTitle.SetText(GetCommandName(command));

            string description = string.Empty;
            switch (command)
            {
                case CampCommand.DUNGEON:
                    description = MasterManager.MessageTexts.Find("QUEST_MENU_DESCRIPTION").Text;
                    break;
                case CampCommand.BREEDER:
                    description = MasterManager.MessageTexts.Find("CAMP_DOG_HOUSE_DESCRIPTION").Text;
                    break;
                case CampCommand.SHOP:
                    description = MasterManager.MessageTexts.Find("SHOP_MENU_DESCRIPTION").Text;
                    break;
                case CampCommand.CUSTOM:
                    description = MasterManager.MessageTexts.Find("CUSTOMIZE_SHOP_DESCRIPTION").Text;
                    break;
                case CampCommand.STORAGE:
                    description = MasterManager.MessageTexts.Find("STORAGE_DESCRIPTION").Text;
                    break;
                case CampCommand.SAVE:
                    description = MasterManager.MessageTexts.Find("SAVE_MENU_DESCRIPTION").Text;
                    break;
                case CampCommand.OPTION:
                    description = MasterManager.MessageTexts.Find("OPTION_DESCRIPTION").Text;
                    break;
                default:
                    // Every CampCommand value has its own case, so this fallback text appears only
                    // for a value outside the enum.
                    description = "課題";
                    break;
            }
            _tipsDescription.SetText(description);
        }

        void DialogCallBackYES()
        {
        }
        void DialogCallBackNO()
        {
        }

        void OtherCallBack(int id)
        {
        }

        void CloseCallBack(int id)
        {
            MenuClose();
        }

        /// <summary>
        /// ファーストクエスト時の装備を所持していない場合、削除する
        /// </summary>
        private void UnEquipFirstQuest()
        {
            //全部外す
            MenuManager.Instance.UnEquipAndDeleteWeapon(true);
            // After the unequip above, and only with the extension flag set, the player receives 3
            // of one item plus BULLET_INITIAL copies of each of three others. For example, a
            // BULLET_INITIAL of 5 adds 3 + 15 items.
            CharacterEntity player = GameManager.GetActivePc();

            if (0 != FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001")) //拡張データ初期武器対応
            {
                //プレイヤー購入部分
                for (int i = 0; i < 3; i++)
                {
                    ItemEntity boughtItem = new ItemEntity("DOID_EXTEND_ITEM_020");
                    // One new ItemEntity is created per call, so each unit goes through
                    // SendToInventoryAutoDivide on its own.
                    InventoryManager.Instance.SendToInventoryAutoDivide(boughtItem);
                }
                //火炎瓶LV9貸与部分
                int tmpBulletNum = Const.GetInt("BULLET_INITIAL");
                List<string> tmpLentIDArray = new List<string>()
                                  {
                                      "DOID_EXTEND_ITEM_021",               //キンキン爆弾
                                      "DOID_EXTEND_ITEM_022",                  //ドカン爆弾
                                      "DOID_EXTEND_ITEM_023"    //スモーク爆弾
                                  };
                foreach (string tmpLentID in tmpLentIDArray)
                {
                    for (int i = 0; i < tmpBulletNum; i++)
                    {
                        ItemEntity boughtItem = new ItemEntity(tmpLentID);
                        InventoryManager.Instance.SendToInventoryAutoDivide(boughtItem);
                    }
                }
            }
            // Experience is zeroed whether or not the extension flag is set.
            player.ZeroClearExp();
        }

        ///<summary>
        ///キャンプコマンド表示名の取得
        ///</summary>
        private string GetCommandName(CampCommand command)
        {
            // Maps each command to its title message. The result is used both for the row names
            // and for the tips title.
            switch (command)
            {
                case CampCommand.BREEDER: return UiUtils.GetTextMessageMaster("CAMP_DOG_HOUSE_TITLE");
                case CampCommand.SHOP: return UiUtils.GetTextMessageMaster("SHOP_MENU_TITLE");
                case CampCommand.CUSTOM: return UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_TITLE");
                case CampCommand.STORAGE: return UiUtils.GetTextMessageMaster("COMMON_STORAGE");
                case CampCommand.SAVE: return UiUtils.GetTextMessageMaster("SAVE_MENU_SAVE");
                case CampCommand.OPTION: return UiUtils.GetTextMessageMaster("OPTION_ROOT_TITLE");
                case CampCommand.DUNGEON: return UiUtils.GetTextMessageMaster("QUEST_MENU_TITLE");
            }

            // Reached only for a value outside the enum, since every declared command has a case.
            return "[Error] " + command.ToString();
        }

        /// <summary>
        /// リスト生成
        /// </summary>
        private void MakeListCommond(UnityEngine.Events.UnityAction complete)
        {
            // Rebuilt from the enum on each call. In the code here this happens only in
            // MenuInitualize, so unlock and NEW flag changes appear when the menu is initialized
            // again.
            listCommand.Clear();
            foreach (CampCommand command in System.Enum.GetValues(typeof(CampCommand)))
            {
                if (CommondOpenFlag(command))
                {
                    listCommand.Add(command);
                }
            }

            List<MenuListModuleParameterBase> listParameter = new List<MenuListModuleParameterBase>();
            for (int i = 0; i < listCommand.Count; i++)
            {
                MenuListModuleParameterBase data = new MenuListModuleParameterBase();
                data.SetName(GetCommandName(listCommand[i]));
                data.decideCallback = new MenuListModuleParameterBase.Callback(DecideCallBack);
                // Cancel maps to OtherCallBack, which does nothing, so the back button can't close
                // the root list. The button guide matches this by showing only the decide button.
                data.cancelCallback = new MenuListModuleParameterBase.Callback(OtherCallBack);
                data.focusCallback = new MenuListModuleParameterBase.Callback(FocusCallBack);
                data.function1CallBack = null;
                data.function2CallBack = null;
                //NEWマークフラグ処理
                int value = GetCommondOpenFlagValue(listCommand[i]);
                if (value == (int)FlagManager.StoryFlg.NEW)
                {
                    data.extensionText.Add(QuestMenuListFactor._newKey);
                }
                // NEWマーク表示対象有り
                if ((false == data.extensionText.Contains(QuestMenuListFactor._newKey)) && (listCommand[i] == CampCommand.SHOP) && (UiUtils.NewShopItemExist()))
                {
                    data.extensionText.Add(QuestMenuListFactor._newKey);
                }
                // NEWマーク表示対象有り
                if (listCommand[i] == CampCommand.BREEDER && NewDogViewDecorationExist())
                {
                    data.extensionText.Add(QuestMenuListFactor._newKey);
                }

                data.function3CallBack = null;
                listParameter.Add(data);
            }
            // The menu ID is set before Initialize, and the completion callback runs only after
            // both.
            _menuListModule.SetMenuID(MenuManager.MenuID.CAMP_ROOT);
            _menuListModule.Initialize(listParameter);
            complete();
        }

        /// <summary>
        /// Only dog house, shop, customize shop and storage are gated; each is listed once its flag
        /// is at least 1. DUNGEON, SAVE and OPTION are always listed.
        /// </summary>
        private bool CommondOpenFlag(CampCommand command)
        {
            switch (command)
            {
                case CampCommand.BREEDER:
                    return (1 <= FlagManager.GetIntegerFlag("SF_CAMP_OPEN_DOGHOUSE"));

                case CampCommand.SHOP:
                    return (1 <= FlagManager.GetIntegerFlag("SF_CAMP_OPEN_SHOP"));

                case CampCommand.CUSTOM:
                    return (1 <= FlagManager.GetIntegerFlag("SF_CAMP_OPEN_CUSTOMIZE_SHOP"));

                case CampCommand.STORAGE:
                    return (1 <= FlagManager.GetIntegerFlag("SF_CAMP_OPEN_STORAGE"));
            }
            return true;
        }

        /// <summary>
        /// フラグ値取得情報
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private int GetCommondOpenFlagValue(CampCommand command)
        {
            // Returns the raw flag for the four gated commands. The rest report CLEARED, so they
            // never carry a NEW mark.
            switch (command)
            {
                case CampCommand.BREEDER:
                    return FlagManager.GetIntegerFlag("SF_CAMP_OPEN_DOGHOUSE");

                case CampCommand.SHOP:
                    return FlagManager.GetIntegerFlag("SF_CAMP_OPEN_SHOP");

                case CampCommand.CUSTOM:
                    return FlagManager.GetIntegerFlag("SF_CAMP_OPEN_CUSTOMIZE_SHOP");

                case CampCommand.STORAGE:
                    return FlagManager.GetIntegerFlag("SF_CAMP_OPEN_STORAGE");
            }
            return (int)FlagManager.StoryFlg.CLEARED;
        }
        /// <summary>
        /// フラグ値設定
        /// </summary>
        /// <param name="command"></param>
        /// <param name="value"></param>
        private void SetCommondOpenFlagValue(CampCommand command, int value)
        {
            // Commands without a flag fall through untouched, so deciding DUNGEON, SAVE or OPTION
            // writes nothing.
            switch (command)
            {
                case CampCommand.BREEDER:
                    FlagManager.SetFlag("SF_CAMP_OPEN_DOGHOUSE", value);
                    break;

                case CampCommand.SHOP:
                    FlagManager.SetFlag("SF_CAMP_OPEN_SHOP", value);
                    break;

                case CampCommand.CUSTOM:
                    FlagManager.SetFlag("SF_CAMP_OPEN_CUSTOMIZE_SHOP", value);
                    break;

                case CampCommand.STORAGE:
                    FlagManager.SetFlag("SF_CAMP_OPEN_STORAGE", value);
                    break;
            }
        }

        private void UpdateButtonGuide()
        {
            // Cleared first so that no label from a submenu stays behind. Only the decide button
            // is listed because cancel does nothing on this menu.
            MenuManager.Instance.ClearButtonGuide();
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, UiUtils.GetTextMessageMaster("COMMON_BUTTON_DECIDE"));
            MenuManager.Instance.UpdateButtonGuide();
        }

        ///<summary>
        ///犬舎にNEW表示対象の装飾情報がある場合、trueを返す
        ///</summary>
        private bool NewDogViewDecorationExist()
        {
            // Stops at the first decoration type that is still new. The quest menu's departure
            // flow clears these marks, after which this returns false.
            foreach (MmDogViewImageData.Param dogViewData in MasterManager.DogViewImageData.List)
            {
                if (MenuManager.Instance.IsDogViewDecorationNew(dogViewData.DogViewDecorationType))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
