/*
 * Builds and runs the quest departure list opened from the camp menu. MakeQuestList reads the
 * quest master and the story flags, unlocks quests whose prerequisites are cleared, and fills a
 * list module whose rows call back here on focus, decide and cancel. Deciding a row stores its
 * quest ID in _decidedQuestID, checks equipment and player count, and then opens a confirmation
 * overlay. The YES handler initializes the dungeon, updates departure flags and moves to the next
 * scene, while NO clears the stored ID. Each lifecycle override hands control back through
 * MenuSequenceNext, and the in and out phases first wait for their animator.
 */
using System.Collections.Generic;
using Dogs.Character;
using Dogs.Master;
using Dogs.Map;
using Dogs.Quest;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Dogs.Core;
using Garvaren.Core;
using Dogs.DLC;
using System;
using Dogs.Item;

namespace Garvaren.UI
{
    //実行画面 > キャンプメニュー > 出撃メニュー
    public class CampMenuQuest : MenuSequenceBase
    {
        [SerializeField, Header("リストモジュール")]
        MenuListModule _menuListModule;
        [SerializeField, Header("クエスト詳細パネル")]
        QuestDescription _questDescription;
        [SerializeField, Header("メニューリストの位置決めコンポーネント")]
        MenuListPosition _menuListPosition;
        [SerializeField, Header("メニュー出し入れアニメーター")]
        Animator _menuInOutAnimator;

        /// <summary>
        /// Master quest rows, fetched again on every MakeQuestList call.
        /// </summary>
        IReadOnlyList<MmQuest.Param> _questList;

        /// <summary>
        /// Per-row list data that carries the quest ID. The decide and focus callbacks look it up
        /// by row index.
        /// </summary>
        public class MenuListModuleParamQuest : MenuListModuleParameterBase
        {
            public string questID;
            public bool equipmentRestruction; //ストーリー上装備を一度に入れ替える必要のあるクエスト情報フラグ
        }
        /// <summary>
        /// Rows in display order. The index the list module passes to the callbacks is an index
        /// into this list, so it must stay in step with the list handed to Initialize.
        /// </summary>
        List<MenuListModuleParamQuest> _listParameterQuest = new List<MenuListModuleParamQuest>();

        /// <summary>
        /// Quest chosen in DecideCallBack and read by DialogCallBackYES after the confirmation
        /// dialog. DialogCallBackNO resets it to null.
        /// </summary>
        string _decidedQuestID = null;

        //リストパラメータの作成
        void MakeQuestList()
        {
            // Rebuilt from scratch each time the menu starts, so flag changes made since the last
            // visit show up in the rows.
            _listParameterQuest.Clear();
            _questList = MasterManager.MmQuests.List;
            // Read once per build. Any value of 1 or more turns the entry for EarlyAccessQuestID
            // into a placeholder row.
            int earlyAccessMode = Const.GetInt("EARLY_ACCESS_MODE");
            string EarlyAccessQuestID = "QUEST_320";
            ///////////////////////////////////////////////
            //強制開示クエスト対応
            ///////////////////////////////////////////////
            string FSF_QUEST_360 = "SF_QUEST_360";
            string FSF_QUEST_400 = "SF_QUEST_400";
            // When the first flag has reached 3 and the second is still 0, the second is raised to
            // 1. This happens before the loop reads it as "SF_" + "QUEST_400", so that quest can
            // be listed in this same pass.
            if (FlagManager.GetIntegerFlag(FSF_QUEST_360) == 3 && FlagManager.GetIntegerFlag(FSF_QUEST_400) == 0)
            {
                FlagManager.SetFlag(FSF_QUEST_400, 1);
            }
            ///////////////////////////////////////////////
            //先行アクセスクエスト対応
            ///////////////////////////////////////////////
            for (int i = _questList.Count - 1; i >= 0; i--)
            {
                // Walks the master list backwards, so the menu shows the last master quest first.
                // With five quests, the rows come from indices 4, 3, 2, 1, 0 in that order. The
                // flag read here decides visibility and the NEW or CLEAR mark.
                int _openQuestFlg = FlagManager.GetIntegerFlag("SF_" + _questList[i].QuestId);
                //前提クエストクリアによる強制開示
                if (_questList[i].OpenQuestsId != null && _questList[i].OpenQuestsId.Length > 0)
                {
                    //全てのクエストをクリアしているか判定
                    bool clear = true;
                    // Every listed prerequisite must have a flag of 3 or more. The loop does not
                    // break early, so any single value below 3 leaves clear false. An empty or
                    // null prerequisite array skips this block entirely.
                    for (int n = 0; n < _questList[i].OpenQuestsId.Length; n++)
                    {
                        if (FlagManager.GetIntegerFlag("SF_" + _questList[i].OpenQuestsId[n]) < 3)
                        {
                            clear = false;
                        }
                    }

                    //全てのクエストをクリアしている場合、
                    if (clear)
                    {
                        string _tmpKey = "SF_" + _questList[i].QuestId;
                        int _tmpValue = FlagManager.GetIntegerFlag(_tmpKey);
                        //未選択の場合
                        if (0 == _tmpValue)
                        {
                            // Only a flag of 0 is raised to 1, and a quest already at a higher
                            // value keeps its value. The flag is read back so the visibility test
                            // below uses the updated value.
                            FlagManager.SetFlag(_tmpKey, 1);
                            _openQuestFlg = FlagManager.GetIntegerFlag(_tmpKey);
                            Debug.Log("クエスト強制開示：" + _tmpKey);
                        }
                    }
                }

                // Quests with a flag of 0 or less are hidden, except the first master entry, which
                // goes on to the checks below even at 0. The DLC and QUEST_000 checks can still
                // drop it.
                if (_openQuestFlg <= 0 && i != 0)
                    continue;

                //パラメータ格納
                MenuListModuleParamQuest data = new MenuListModuleParamQuest();
                //先行アクセス
                if ((earlyAccessMode >= 1) && (_questList[i].QuestId == EarlyAccessQuestID))
                {
                    // The placeholder row takes its name from a message text and uses the
                    // early-access callbacks. Focus hides the description panel and decide only
                    // shows a notice, so this quest can't be started from the list. It also skips
                    // the DLC test and the NEW and CLEAR marks.
                    data.SetName(MasterManager.MessageTexts.Find("EARLY_ACCESS_FINAL_QUEST").Text);
                    data.questID = _questList[i].QuestId;
                    data.decideCallback = new MenuListModuleParameterBase.Callback(EarlyAccessDeicideCallBack);
                    data.focusCallback = new MenuListModuleParameterBase.Callback(EarlyAccessFocusCallBack);
                    data.cancelCallback = new MenuListModuleParameterBase.Callback(CloseCallBack);
                    _listParameterQuest.Add(data);

                    continue;
                }

                if (!string.IsNullOrEmpty(_questList[i].NeedDLCFlagId))
                {
                    Debug.Log("必要DLCクエストID:" + _questList[i].NeedDLCFlagId);
                    // A quest that names a DLC flag is listed only when DLCManager reports that
                    // flag as enabled. A null or empty ID means there is no DLC requirement.
                    if (DLCManager.IsFlagEnable(_questList[i].NeedDLCFlagId))
                    {
                        //必要なDLCが有効になっていた場合、
                    }
                    else
                    {
                        //必要なDLCが有効になっていなかった場合は無視
                        continue;
                    }
                }


                // Regular rows: deciding runs the equipment, player-count and confirmation steps,
                // and focus fills the description panel.
                data.SetName(_questList[i].QuestName);
                data.questID = _questList[i].QuestId;
                data.equipmentRestruction = _questList[i].EquipmentRestruction;
                data.decideCallback = new MenuListModuleParameterBase.Callback(DecideCallBack);
                data.cancelCallback = new MenuListModuleParameterBase.Callback(CloseCallBack);
                data.focusCallback = new MenuListModuleParameterBase.Callback(ForcusCallBack);
                data.function2CallBack = null;
                data.function3CallBack = null;
                // NEWマーク表示
                if (_openQuestFlg == (int)QuestFlag.NEW)
                {
                    // The NEW and CLEAR marks are both keyed off the same flag value, so a row
                    // gets at most one of them.
                    data.extensionText.Add(QuestMenuListFactor._newKey);
                }
                // CLEARマーク表示
                if (_openQuestFlg == (int)QuestFlag.CLEAR)
                {
                    data.extensionText.Add(QuestMenuListFactor._clearKey);
                }

                // QUEST_000 is built like any other row but is never added to the list, so it
                // never appears.
                if (data.questID != "QUEST_000") //ドッグボーン見つからずクエストはデータの削除有り体験版対応
                {
                    _listParameterQuest.Add(data);
                }
            }
            // Copied into a base-typed list for Initialize. The order matches _listParameterQuest,
            // which keeps the callback indices aligned with the rows.
            List<MenuListModuleParameterBase> baseList = new List<MenuListModuleParameterBase>();
            baseList.AddRange(_listParameterQuest);
            _menuListModule.Initialize(baseList);
        }

        public override void MenuInitualize()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
        public override void MenuStartWait()
        {
        }
        /// <summary>
        /// Shows the list module and positions it before the rows are built, then sets the decide
        /// and back button labels.
        /// </summary>
        public override void MenuStart()
        {
            _menuListModule.gameObject.SetActive(true);
            _menuListPosition.ShowPosition1();
            MakeQuestList();

            MenuManager.Instance.OpenButtonGuide();
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);

            MenuManager.Instance.UpdateButtonGuide();

            MenuManager.Instance.MenuSequenceNext(this);
        }
        public override void MenuIn()
        {
            // Triggers the in animation. The sequence advances only when WaitAnimation runs its
            // callback.
            _menuInOutAnimator.SetTrigger("MenuIn");
            StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
            {
                MenuManager.Instance.MenuSequenceNext(this);
            }));
        }
        public override void MenuUpdate()
        {
            // Drives the list each frame. The focus, decide and cancel callbacks below are invoked
            // from here.
            _menuListModule.ModuleUpdate();
        }
        public override void MenuEnd()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
        public override void MenuOut()
        {
            _menuInOutAnimator.SetTrigger("MenuOut");
            // Same pattern as MenuIn: the sequence advances only after the out animation has been
            // waited on.
            StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
            {
                MenuManager.Instance.MenuSequenceNext(this);
            }));
        }
        public override void MenuFinish()
        {
            // Closes the button guide opened in MenuStart before the sequence continues.
            MenuManager.Instance.CloseButtonGuide();
            MenuManager.Instance.MenuSequenceNext(this);
        }
        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// Receives the selected row index. The ID is stored first so that both early exits can
        /// route through DialogCallBackNO, which clears it. A quest flagged for equipment
        /// restructuring is refused with an OK dialog while any weapon, protector, collar or
        /// accessory is held.
        /// </summary>
        void DecideCallBack(int id)
        {
            _decidedQuestID = _listParameterQuest[id].questID;
            //装備を所持している場合
            if (_listParameterQuest[id].equipmentRestruction && HasEquipment())
            {
                //「装備を入れ替えましょう」
                MenuManager.Instance.DialogOpenOK(UiUtils.GetTextMessageMaster("QUEST_MENU_EQUIPMENT_RESTRUCTION_DIALOG"), new MenuDialog.Callback(DialogCallBackNO), "CURSOR_DECIDE");
                return;
            }

            // The player count is set from the quest before the comparison. When the quest needs
            // more players than DungeonManager reports, an OK dialog shows the current count and
            // the departure stops.
            MmQuest.Param quest = MasterManager.MmQuests.Dict[_listParameterQuest[id].questID];
            DungeonManager.SetQuestPlayerCount(_listParameterQuest[id].questID);
            if (quest.PlayerCount > DungeonManager.GetPlayerCount())
            {
                MenuManager.Instance.DialogOpenOK("プレイヤー数が足りない：" + DungeonManager.GetPlayerCount(), new MenuDialog.Callback(DialogCallBackNO), "CURSOR_DECIDE");
                return;
            }
            ///////////////////
            MenuDialogQuest.MenuDialogQuestParam param = new MenuDialogQuest.MenuDialogQuestParam(
                                   (string)MasterManager.MessageTexts.Find("QUEST_MENU_DIALOG").Text,         //クエスト許可確認
                                   GameManager.GetActivePc().CharacterId,    //キャラID
                                   new MenuDialog.Callback(DialogCallBackYES),  //はい
                                   new MenuDialog.Callback(DialogCallBackNO),    //いいえ
                                   true);
            // Opens the confirmation dialog as an overlay. YES continues in DialogCallBackYES, and
            // NO clears the stored ID.
            MenuManager.Instance.MenuOpen(MenuManager.MenuID.DIALOG_QUEST, MenuManager.MenuOpenType.OVERRAY, param);
        }

        private bool HasEquipment()
        {
            // Returns true on the first inventory entry whose type is an equipment type. Any other
            // types, or an empty inventory, give false.
            IReadOnlyList<InventoryManager.InventoryInfo> inventory = InventoryManager.Instance.GetAllInventoryInfo();
            foreach (InventoryManager.InventoryInfo invenData in inventory)
            {
                ItemType type = invenData.type;
                switch (type)
                {
                    case ItemType.WEAPON:
                    case ItemType.PROTECTOR:
                    case ItemType.COLLAR:
                    case ItemType.ACCESSORY:
                        return true;
                    default:
                        break;
                }
            }

            //新規開始時の初期装備品以外所持していない場合
            return false;
        }

        //先行アクセス決定時コールバック
        void EarlyAccessDeicideCallBack(int id)
        {
            // The placeholder quest never reaches the departure flow. The notice dialog's close
            // handler clears _decidedQuestID, which this path never set.
            MenuManager.Instance.DialogOpenOK((string)MasterManager.MessageTexts.Find("EARLY_ACCESS_DIALOG_STAY_TUNE").Text, new MenuDialog.Callback(DialogCallBackNO), "CURSOR_DECIDE");
        }
        //先行アクセスフォーカス時コールバック
        void EarlyAccessFocusCallBack(int id)
        {
            // Hides the description panel because the placeholder row has no quest details to
            // show.
            _questDescription.gameObject.SetActive(false);
        }

        //クエストフォーカス時
        void ForcusCallBack(int id)
        {
            _questDescription.gameObject.SetActive(true);
            // Uses the same row index as DecideCallBack to find the quest ID shown in the
            // description panel.
            _questDescription.SetQuestMasterData(_listParameterQuest[id].questID);
        }

        void DialogCallBackYES()
        {
            //出撃
            MmQuest.Param quest = null;
            // Looks up the quest stored by DecideCallBack. The dungeon row supplies the floor
            // count used for the random seed, which stays 1 when the dungeon entry is null.
            MmQuest.Param param = MasterManager.MmQuests.Dict[_decidedQuestID];
            if (param != null)
            {
                quest = param;
            }
            string tmpDungeonID = param.DungeonId;
            MmDungeon.Param dungeon = MasterManager.Dungeons.Dict[tmpDungeonID];
            int floorNum = 1;
            if (dungeon != null)
            {
                floorNum = dungeon.FloorNum;
            }
            // The active character's rush power is reset to 0 before each departure.
            GameManager.GetActivePc().RushPower = 0;
            if (quest != null)
            {
                SoundManager.Instance.PlayVoice("VOICE_ROAR");
                MenuManager.Instance.CloseButtonGuide();

                ///////////////////////////////////////////////
                //決定したクエストIDを記憶
                ///////////////////////////////////////////////
                DungeonManager.InitializeRandomSeed(floorNum);
                // The random seed has just been initialized from the floor count; the quest ID is
                // now handed to DungeonManager.
                DungeonManager.InitializeQuest(_decidedQuestID);
                //NEW状態のクエストを出撃済みにする
                if (FlagManager.GetIntegerFlag("SF_" + _decidedQuestID) == 1)
                {
                    // A quest flag that is still 1 moves to 2 on departure. Other values are left
                    // as they are.
                    FlagManager.SetFlag("SF_" + _decidedQuestID, 2);
                }
                if (0 != FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001"))
                {
                    //消耗品の所持数を3個に調整
                    foreach (InventoryManager.InventoryInfo invenData in InventoryManager.Instance.GetInventoryInfo(ItemType.DISPOSABLE))
                    {
                        // With the extension flag set, every disposable stack above 3 is reduced
                        // one removal at a time. A count of 5 gives tmpDivideNum 2, so
                        // GetInventoryItem is called twice and 3 remain. Counts of 3 or less are
                        // untouched.
                        int tmpDivideNum = invenData.count - 3;
                        if (0 < tmpDivideNum)
                        {
                            for (int i = tmpDivideNum; i > 0; i--)
                            {
                                InventoryManager.Instance.GetInventoryItem(invenData, true);
                            }
                        }
                    }
                }
                //新展開の場合、フラグを管理しておく
                CheckShopFlag();

                //犬舎NEW装飾フラグの設定解除
                CheckDogViewDecorationNew();

                // Called after all flag and inventory updates, so they are already applied when
                // the scene changes.
                MenuManager.Instance.NextSceneCallBack();
            }
        }

        private void CheckShopFlag()
        {
            try
            {
                // Builds the keys SF_SHOP_LINEUP_LV1 through SF_SHOP_LINEUP_LV7 (i = 3 gives
                // SF_SHOP_LINEUP_LV3) and moves each flag that is 1 to 2. Other values are left
                // unchanged, and any exception is swallowed so the departure continues.
                string baseFlagKey = "SF_SHOP_LINEUP_LV";
                System.Text.StringBuilder stb = new System.Text.StringBuilder();
                for (int i = 1; i <= 7; i++) //ShopLinupLv 1 ～ 7
                {
                    stb.Clear();
                    stb.Append(baseFlagKey);
                    stb.Append(i.ToString());
                    string targetFlagKey = stb.ToString(); //売り切れフラグ

                    if (FlagManager.GetIntegerFlag(targetFlagKey) == 1) //売り切れ初期化フラグがON
                    {
                        FlagManager.SetFlag(targetFlagKey, 2); //クエストに出発したので、売り切れフラグOn
                    }
                }
            }
            catch (Exception)
            {
                //必ずLvは7つあるので、問題ない
            }
        }

        //犬舎NEW装飾フラグの設定解除
        private void CheckDogViewDecorationNew()
        {
            // Clears the NEW state of every dog-view decoration type that currently has it, using
            // the master list as the set of types to check.
            foreach (MmDogViewImageData.Param dogViewData in MasterManager.DogViewImageData.List)
            {
                if (MenuManager.Instance.IsDogViewDecorationNew(dogViewData.DogViewDecorationType))
                {
                    MenuManager.Instance.SetDogViewDecorationNew(dogViewData.DogViewDecorationType, false);
                }
            }
        }

        void DialogCallBackNO()
        {
            // Drops the pending selection. The NO answer, the refusal dialogs and the early-access
            // notice all route here.
            _decidedQuestID = null;
        }

        void OtherCallBack(int id)
        {
        }

        void CloseCallBack(int id)
        {
            // Cancel on any row closes this menu through the base class.
            base.MenuClose();
        }

        void ShowNextPage(int id)
        {
        }
    }
}
