using TMPro;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// Plain holder for a quest's title, subtitle and explanation, read by
    /// QuestInformation.Initialize.
    /// </summary>
    public class QuestInformationParameterBase
    {
        private string _title;
        private string _subTitle;
        private string _explanation;

        /// <summary>
        /// 目標
        /// </summary>
        public string Title => _title;

        /// <summary>
        /// 具体的な目標
        /// </summary>
        public string SubTitle => _subTitle;

        /// <summary>
        /// 目標の説明
        /// </summary>
        public string Explanation => _explanation;

        /// <summary>
        /// 初期化
        /// 目標、具体的な目標、目標の説明を受け取りパラメータ格納クラスの初期化を短縮
        /// </summary>
        /// <param name="title">目標</param>
        /// <param name="subTitle">具体的な目標</param>
        /// <param name="explanation">説明</param>
        public void Initialize(string title, string subTitle, string explanation)
        {
            // Every field is replaced at once; a null argument is stored as is.
            _title = title;
            _subTitle = subTitle;
            _explanation = explanation;
        }

        /// <summary>
        /// 目標のセッター
        /// </summary>
        /// <param name="title">格納する目標</param>
        public void SetTitle(string title)
        {
            _title = title;
        }

        /// <summary>
        /// 具体的な目標を格納
        /// </summary>
        /// <param name="subTitle">格納する具体的な目標</param>
        public void SetSubTitle(string subTitle)
        {
            _subTitle = subTitle;
        }

        /// <summary>
        /// 目標の詳細な説明を格納
        /// </summary>
        /// <param name="explanation">格納する説明</param>
        public void SetExplanation(string explanation)
        {
            _explanation = explanation;
        }
    }

    /// <summary>
    /// クエストの目標を表示するUI
    /// </summary>
    public class QuestInformation : MonoBehaviour
    {
        /// <summary>
        /// メニューのアニメーション
        /// </summary>
        [SerializeField] private MenuSlideInOut menuSlideInOut;
        /// <summary>
        /// テキスト(タイトル)
        /// </summary>
        [SerializeField] private TextMeshProUGUI _textTittle;

        /// <summary>
        /// テキスト(サブタイトル)
        /// </summary>
        [SerializeField] private TextMeshProUGUI _textSubTittle;

        /// <summary>
        /// テキスト(説明)
        /// </summary>
        [SerializeField] private TextMeshProUGUI _textDescription;

        /// <summary>
        /// カンバスグループ
        /// </summary>
        [SerializeField] private CanvasGroup _canvasGroup;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize(QuestInformationParameterBase questInformationParameterBase)
        {
            // Only copies the current values; later setter calls on the parameter object do not
            // reach the shown text.
            _textTittle.text = questInformationParameterBase.Title;
            _textSubTittle.text = questInformationParameterBase.SubTitle;
            _textDescription.text = questInformationParameterBase.Explanation;
        }

        /// <summary>
        /// 表示の切り替え
        /// </summary>
        /// <param name="visible">表示するかどうか</param>
        public void SetVisible(bool visible)
        {
            if (visible)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// アウトアニメーション終了
        /// </summary>
        public void OutFinish()
        {
            // Deactivates the panel once the out animation finishes, separately from SetVisible.
            gameObject.SetActive(false);
        }
    }
}
