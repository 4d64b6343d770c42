using System.Collections.Generic;
using Dogs.Master;
using UnityEngine;

namespace Garvaren.UI
{
    public class QuestPanel : MonoBehaviour
    {
        [SerializeField,Header("クエスト名称")]
        private MenuText _questNameText;

        [SerializeField, Header("難易度テキスト")]
        private MenuText _difficultyText;

        [SerializeField, Header("チャレンジテキスト")]
        private MenuText[] _challangeText;


        /// <summary>
        /// リザルトパネルの初期化
        /// </summary>
        /// <param name="questName">クエスト名称</param>
        /// <param name="difficulty">クエスト難易度</param>
        /// <param name="listClearChallange">クリアしたチャレンジ情報</param>
        public void Initialize(bool clearFlag,string questName, QuestDifficulty difficulty, List<string> listClearChallange)
        {
            // Every line is emptied first, so lines past the new list show nothing from an earlier
            // result.
            for (int i = 0; i < _challangeText.Length; i++)
            {
                _challangeText[i].SetText("");
            }

            _questNameText.SetText(questName);
            _difficultyText.SetText(UiUtils.GetQuestDifficultyText(difficulty));

            if (clearFlag)
            {
                _challangeText[0].SetText(UiUtils.GetTextMessageMaster("RESULT_QUEST_CLEAR") + "：" + UiUtils.GetTextMessageMaster("RESULT_SUCCESS"));
            }
            else
            {
                _challangeText[0].SetText(UiUtils.GetTextMessageMaster("RESULT_QUEST_CLEAR") + "：" + UiUtils.GetTextMessageMaster("RESULT_FAILED"));
            }

            int index = 1;
            foreach (var challange in listClearChallange)
            {
                _challangeText[index].SetText(challange);
                index++;
            }
        }
    }
}
