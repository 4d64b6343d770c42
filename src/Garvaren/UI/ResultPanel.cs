/*
 * Fills one text with either a fixed result string or a built list of challenge messages followed
 * by reward item names.
 */
using System.Collections.Generic;
using UnityEngine;
using Dogs.Item;

namespace Garvaren.UI
{
    public class ResultPanel : MonoBehaviour
    {
        [SerializeField]
        [Header("")]
        private MenuText _resultText = null;

        public void InitializeResult()
        {
            _resultText.SetText("リザルト内容を表示");
        }

        public void SetDummyText(List<string> listDummyMessage, List<ItemEntity> listRewardItem)
        {
            // For messages A and B with items X and Y, the text becomes
            // "チャレンジ結果\nA\nB\n報酬アイテム\nX/Y/". Every name is followed by a slash, including the
            // last.
            string dummyText = "";
            dummyText = "チャレンジ結果\n";
            foreach (var dummyMessage in listDummyMessage)
            {
                dummyText += dummyMessage + "\n";
            }
            dummyText += "報酬アイテム\n";
            foreach (var dummyRewardItem in listRewardItem)
            {
                dummyText += dummyRewardItem.PublicName + "/";
            }

            _resultText.SetText(dummyText);
        }
    }

}
