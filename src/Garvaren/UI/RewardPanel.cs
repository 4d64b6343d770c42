/*
 * Fills the reward panel with the quest name and difficulty text. The first reward text gets the
 * quest's gold and item names, and the second gets the challenge item names.
 */
using System.Collections.Generic;
using UnityEngine;
using Dogs.Master;
using Dogs.Item;

namespace Garvaren.UI
{
    public class RewardPanel : MonoBehaviour
    {
        [SerializeField]
        [Header("クエスト名称")]
        private MenuText _questNameText = null;

        [SerializeField]
        [Header("難易度テキスト")]
        private MenuText _difficultyText = null;

        [SerializeField]
        [Header("報酬テキスト")]
        private MenuText[] _rewardText = null;

        /// <summary>
        /// 報酬の初期化
        /// </summary>
        public void Initialize(string questName, QuestDifficulty difficulty, List<ItemEntity> listQuestItemEntity, List<ItemEntity> listChallangeItemEntity, int rewardGold)
        {
            _rewardText[0].SetText("");

            _questNameText.SetText(questName);
            _difficultyText.SetText(UiUtils.GetQuestDifficultyText(difficulty));

            var rewardInfo = "";
            // For 500 gold and quest items A and B, the first text becomes "500G\nA\nB"; with no
            // quest items it ends at "500G\n".
            rewardInfo = rewardGold + "G" + "\n";
            rewardInfo += GetRewardItemNames(listQuestItemEntity);
            _rewardText[0].SetText(rewardInfo);
            var challengeRewardInfo = GetRewardItemNames(listChallangeItemEntity);
            // An empty challenge list shows the COMMON_NONE message instead of a blank;
            // _rewardText needs at least two entries.
            if (listChallangeItemEntity.Count == 0)
            {
                challengeRewardInfo = UiUtils.GetTextMessageMaster("COMMON_NONE");
            }
            _rewardText[1].SetText(challengeRewardInfo);
        }

        /// <summary>
        /// 報酬名を取得します
        /// </summary>
        private string GetRewardItemNames(List<ItemEntity> listItemEntity)
        {
            var text = "";
            var count = 0;
            foreach (var item in listItemEntity)
            {
                // count tracks the position so that the last name gets no trailing newline.
                count += 1;
                string modColorTextTop = string.Empty;
                string modColorTextBottom = string.Empty;
                // modから作った装備品はModスコアに応じて色を変更する
                if (item.ItemType == ItemType.WEAPON || item.ItemType == ItemType.PROTECTOR || item.ItemType == ItemType.COLLAR)
                {
                    // Weapons, protectors and collars are wrapped in a colour tag chosen from
                    // their total mod score and closed with </color>; other item types get no tag.
                    modColorTextTop = UiUtils.GetModTextColorTag(item.GetModTotalScore());
                    modColorTextBottom = "</color>";
                }
                if (count == listItemEntity.Count)
                {
                    text += modColorTextTop + item.PublicName + modColorTextBottom;
                }
                else
                {
                    text += modColorTextTop + item.PublicName + modColorTextBottom + "\n";
                }
            }
            return text;
        }
    }
}
