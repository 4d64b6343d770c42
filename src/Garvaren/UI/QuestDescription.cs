/*
 * Fills a quest-detail menu from master data for one quest ID: name, difficulty, floor progress,
 * clear conditions, reward items, challenge conditions and rewards, base and bounty gold, spawned
 * enemies and the equipment-restriction notice. The menu sequence passes the quest ID in through
 * _startUpData. MenuStart calls SetQuestMasterData and then ChangeHUDVisible, and MenuEnd calls
 * ChangeHUDVisible again. Reward IDs are resolved by GetRewardItemName. The static
 * GetQuestAchievement builds the clear-condition text from the quest ID alone. Fixed-size text
 * slot arrays are filled in index order and blanked past the data, and slot 0 shows the shared
 * none message when a list is empty.
 */
using System.Collections.Generic;
using System.Text;
using Dogs.Core;
using Dogs.Map;
using Dogs.Master;
using Garvaren.Core;
using TMPro;
using UnityEngine;

namespace Garvaren.UI
{
    /// <summary>
    /// Lifecycle overrides that report back do so with MenuSequenceNext(this); MenuStartWait and
    /// MenuUpdate do nothing.
    /// </summary>
    public class QuestDescription : MenuSequenceBase
    {
        [SerializeField] private MenuText _questName;
        [SerializeField] private MenuText _questDifficulty;
        [SerializeField] private MenuText _achievementCondition;
        [SerializeField] private MenuText _floor;
        [SerializeField] private MenuText _rewardGold;
        [SerializeField] private MenuText _wantedGold;

        /// <summary>
        /// Data beyond a slot array's length is not shown, and surplus slots are blanked;
        /// _challengeConditions and _challengeRewards are walked together up to the shorter of the
        /// two lengths.
        /// </summary>
        [SerializeField] private MenuText[] _rewardItems;
        [SerializeField] private MenuText[] _challengeConditions;
        [SerializeField] private MenuText[] _challengeRewards;
        [SerializeField] private MenuText[] _spwanEnemies;

        [SerializeField] private MenuText _questDescription;
        [SerializeField] GameObject _equipmentRestructionTextRoot;

        /// <summary>
        /// Text of COMMON_NONE, looked up on the first SetQuestMasterData call and reused
        /// afterwards; the wanted-gold fallback looks it up directly instead.
        /// </summary>
        private string noneMessage;

        private const string goldUnit = "G";
        private const string floorUnit = "F";
        private const string slash = "/";
        private const string leftBlanket = "(";
        private const string rightBlanket = ")";
        private const string fontSizeTag = "\n<size=80%>";
        private const string plus = "+";

        /// <summary>
        /// Challenge type whose text takes an enemy name from SelectString instead of a numeric
        /// threshold; SetQuestMasterData also uses it to find the bounty.
        /// </summary>
        private const string killWanted = "KILL_WANTED";
        /// <summary>
        /// One StringBuilder is reused and cleared before each new text, so the floor text is
        /// written out before the challenge loop clears it.
        /// </summary>
        public void SetQuestMasterData(string QuestID)
        {
            var stringBuilder = new StringBuilder();
            var questParam = MasterManager.MmQuests.Find(QuestID);

            var dungeon = MasterManager.Dungeons.Find(questParam.DungeonId);
            _questName.SetText(questParam.QuestName);
            //着手メニューの場合の説明文は初見・クリア済みの区別をせずクエストの簡易説明文を表示する
            _questDescription.SetText(questParam.QuestDescription);
            _questDifficulty.text = UiUtils.GetQuestDifficultyText(questParam.Difficulty);

            // Inside a dungeon the current floor is shown as GetNowFloor() + 1 before the total,
            // so a value of 2 in a 10-floor dungeon gives "3F/10F"; in other scenes only "10F"
            // appears.
            if (Singleton<MenuManager>.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
            {
                stringBuilder.Append(DungeonManager.GetNowFloor() + 1);
                stringBuilder.Append(floorUnit);
                stringBuilder.Append(slash);
            }
            stringBuilder.Append(dungeon.FloorNum);
            stringBuilder.Append(floorUnit);
            _floor.text = stringBuilder.ToString();
            if (string.IsNullOrEmpty(noneMessage))
            {
                noneMessage = MasterManager.MessageTexts.Find("COMMON_NONE").Text;
            }
            // The static helper reads the quest again by its ID rather than using questParam.
            _achievementCondition.text = GetQuestAchievement(QuestID);
            // With 2 reward items and 4 slots, slots 0 and 1 get names and slots 2 and 3 are
            // emptied; with 5 items only the first 4 are shown.
            for (int rewardCount = 0; rewardCount < _rewardItems.Length; rewardCount++)
            {
                if (rewardCount < questParam.RewardItems.Length)
                {
                    _rewardItems[rewardCount].text = GetRewardItemName(questParam.RewardItems[rewardCount]);
                }
                else
                {
                    _rewardItems[rewardCount].text = "";
                }
            }
            // Runs after the loop has blanked every slot, so slot 0 ends up with the none text.
            if (questParam.RewardItems.Length == 0)
            {
                _rewardItems[0].text = noneMessage;
            }
            // When completing the challenges is mandatory, they appear in the achievement text
            // instead, so every slot here is blanked and slot 0 later gets the none text.
            for (int challengeCount = 0; challengeCount < _challengeConditions.Length && challengeCount < _challengeRewards.Length; challengeCount++)
            {
                if (challengeCount < questParam.ChallengesInfo.Length && questParam.IsChallengeMissionMustCompleted == false)
                {
                    // challengeThreshold is the shared field list, cleared so it holds only this
                    // challenge's threshold for GetTextSwapValues.
                    challengeThreshold.Clear();
                    challengeThreshold.Add(questParam.ChallengesInfo[challengeCount].ThresHold);
                    var challengeMessage = UiUtils.GetChallengeQuestMessage(questParam.ChallengesInfo[challengeCount].TypeId, true);
                    string challengeText = null;
                    if (questParam.ChallengesInfo[challengeCount].TypeId == killWanted)
                    {
                        var value = questParam.ChallengesInfo[challengeCount].SelectString;
                        challengeText = UiUtils.GetTextSwapStrings(challengeMessage, new [] {MasterManager.Enemies.Find(value).Name});
                    }
                    else
                    {
                        challengeText = UiUtils.GetTextSwapValues(challengeMessage, challengeThreshold);
                    }
                    _challengeConditions[challengeCount].text = challengeText;
                    // The reward reads "item", "item/goldG" or, with no item, the gold plus "G";
                    // for example an item with 300 gold gives "name/300G" and 300 gold alone gives
                    // "300G". A RewardGold of 0 leaves gold null.
                    string item = null;
                    string gold = null;
                    if (!string.IsNullOrEmpty(questParam.ChallengesInfo[challengeCount].RewardItem))
                    {
                        item = GetRewardItemName(questParam.ChallengesInfo[challengeCount].RewardItem);
                    }
                    if (questParam.ChallengesInfo[challengeCount].RewardGold != 0)
                    {
                        var value = questParam.ChallengesInfo[challengeCount].RewardGold;
                        gold = value.ToString();
                    }
                    stringBuilder.Clear();
                    stringBuilder.Append(item);
                    if (string.IsNullOrEmpty(item))
                    {
                        stringBuilder.Append(gold);
                        stringBuilder.Append(goldUnit);
                    }
                    else if (!string.IsNullOrEmpty(gold))
                    {
                        stringBuilder.Append(slash);
                        stringBuilder.Append(gold);
                        stringBuilder.Append(goldUnit);
                    }
                    _challengeRewards[challengeCount].text = stringBuilder.ToString();
                }
                else
                {
                    _challengeConditions[challengeCount].text = string.Empty;
                    _challengeRewards[challengeCount].text = string.Empty;
                }
            }
            // Covers both the no-challenge case and the mandatory case, since mandatory challenges
            // were blanked in the loop.
            if (questParam.ChallengesInfo.Length == 0 || questParam.IsChallengeMissionMustCompleted)
            {
                _challengeConditions[0].text = noneMessage;
            }
            stringBuilder.Clear();
            // Base gold is written even when it is 0, as "0G".
            stringBuilder.Append(questParam.RewardGold);
            stringBuilder.Append(goldUnit);
            _rewardGold.text = stringBuilder.ToString();

            // Each KILL_WANTED challenge whose SelectString is a key in the wanted table sets the
            // bounty, so if several match the last one wins; an unknown key leaves wanted null.
            string wanted = null;
            foreach(var v in questParam.ChallengesInfo)
            {
                if(v.TypeId == killWanted)
                {
                    var value = v.SelectString;
                    if(MasterManager.Wanteds.Dict.ContainsKey(value))
                    {
                        wanted = MasterManager.Wanteds.Find(value).PrizeMoney.ToString();
                    }
                }
            }
            stringBuilder.Clear();
            if (!string.IsNullOrEmpty(wanted))
            {
                stringBuilder.Append(wanted);
                stringBuilder.Append(goldUnit);
                _wantedGold.SetText(stringBuilder.ToString());
            }
            else
            {
                _wantedGold.SetText(MasterManager.MessageTexts.Find("COMMON_NONE").Text);
            }

            // Same pattern as the reward slots: enemy names from the enemy table, surplus slots
            // blanked, and slot 0 set to the none text when no enemies are listed.
            for (int spawnCount = 0; spawnCount < _spwanEnemies.Length; spawnCount++)
            {
                if (spawnCount < questParam.SpawnEnemies.Length)
                {
                    _spwanEnemies[spawnCount].text = MasterManager.Enemies.Find(questParam.SpawnEnemies[spawnCount]).Name;
                }
                else
                {
                    _spwanEnemies[spawnCount].text = string.Empty;
                }
            }
            if (questParam.SpawnEnemies.Length == 0)
            {
                _spwanEnemies[0].text = noneMessage;
            }
            // The notice root is active only while the quest flags an equipment restriction, and
            // is turned off again for quests without one.
            if (questParam.EquipmentRestruction)
            {
                _equipmentRestructionTextRoot.SetActive(true);
            }
            else
            {
                _equipmentRestructionTextRoot.SetActive(false);
            }
        }

        /// <summary>
        /// Scratch list reused per challenge by SetQuestMasterData and cleared before each use;
        /// GetQuestAchievement is static and builds its own local list.
        /// </summary>
        private List<int> challengeThreshold = new List<int>();

        /// <summary>
        /// Joins condition texts, each followed by "・", and always ends with the default
        /// achievement message. Mandatory challenges come first, then the event item. For example,
        /// one mandatory challenge plus an event item gives "challenge・get item・default", and a
        /// quest with neither gives only the default text.
        /// </summary>
        public static string GetQuestAchievement(string questId)
        {
            var questParam = MasterManager.MmQuests.Find(questId);
            string str = null;

            if (questParam.IsChallengeMissionMustCompleted)
            {
                foreach (var info in questParam.ChallengesInfo)
                {
                    List<int> challengeThreshold = new List<int>();
                    challengeThreshold.Add(info.ThresHold);
                    string buff = null;
                    if (info.TypeId == killWanted)
                    {
                        var value = info.SelectString;
                        buff = UiUtils.GetTextSwapStrings(UiUtils.GetChallengeQuestMessage(info.TypeId, true)
                       , new[] { MasterManager.Enemies.Find(value).Name });
                    }
                    else
                    {
                        buff = UiUtils.GetTextSwapValues(UiUtils.GetChallengeQuestMessage(info.TypeId, true), challengeThreshold);
                    }
                    str = str + buff + "・";
                }
            }

            if (!string.IsNullOrEmpty(questParam.EventItemId))
            {
                // These two event item IDs get a fixed message, while any other ID gets the
                // get-item message filled with that item's public name.
                if (questParam.EventItemId == "DOID_EXTEND_ITEM_001" ||
                    questParam.EventItemId == "DOID_EXTEND_ITEM_002")
                {
                    //生存クエスト
                    str = str + MasterManager.MessageTexts.Find("QUEST_MENU_HELP_SURVIOVR").Text + "・";
                }
                else
                {
                    str = str + UiUtils.GetTextSwapStrings(MasterManager.MessageTexts.Find("QUEST_MENU_GET_ITEM").Text, new[] { MasterManager.Items.Find(questParam.EventItemId).PublicName }) + "・";
                }
            }
            // Every appended part already ends with "・", so adding the default text keeps a
            // separator between the parts.
            if (string.IsNullOrEmpty(str))
            {
                str = MasterManager.MessageTexts.Find("QUEST_MENU_ACHIEVEMENT_DEFAULT").Text;
            }
            else
            {
                str += MasterManager.MessageTexts.Find("QUEST_MENU_ACHIEVEMENT_DEFAULT").Text;
            }

            return str;
          

        }

        /// <summary>
        /// Checks plain items first, then item lotteries, then fixed lotteries. A lottery whose
        /// base lot has exactly one entry shows that item's name, and any other count shows the
        /// random-reward message. An ID in none of these tables, or an item lottery whose base lot
        /// is missing, yields an empty string.
        /// </summary>
        private string GetRewardItemName(string rewardItemId)
        {
            string itemName = string.Empty;

            if (MasterManager.Items.Dict.ContainsKey(rewardItemId))
            {
                itemName = MasterManager.Items.Find(rewardItemId).PublicName;
            }
            else if (MasterManager.ItemLotteries.Dict.ContainsKey(rewardItemId))
            {
                var baseItemLotId = MasterManager.ItemLotteries.Find(rewardItemId).BaseItemLotId;
                if (MasterManager.BaseItemLotteries.Dict.ContainsKey(baseItemLotId))
                {
                    var itemLots = MasterManager.BaseItemLotteries.Find(baseItemLotId).ItemLots;
                    if (itemLots.Count == 1)
                    {
                        itemName = MasterManager.Items.Find(itemLots[0].ItemId).PublicName;
                    }
                    else
                    {
                        itemName = UiUtils.GetTextMessageMaster("QUEST_MENU_REWARD_RANDOM");
                    }
                }
            }
            else if (MasterManager.FixLotteries.Dict.ContainsKey(rewardItemId))
            {
                // A fixed lottery is shown as the public name of its base item.
                itemName = MasterManager.Items.Find(MasterManager.FixLotteries.Find(rewardItemId).BaseItemId).PublicName;
            }

            return itemName;
        }

        public override void MenuInitualize()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
        }
        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// The as cast gives null when _startUpData is not a string, and that null is passed on as
        /// the quest ID.
        /// </summary>
        public override void MenuStart()
        {
            var questId = _startUpData as string;

            SetQuestMasterData(questId);
            // Paired with the call in MenuEnd, so the two calls bracket the time this menu is
            // shown.
            Singleton<MenuManager>.Instance.ChangeHUDVisible();

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
        }
        public void OnCancel()
        {
            MenuClose();
        }

        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.ChangeHUDVisible();

            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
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
