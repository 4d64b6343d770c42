/*
 * Drives one status row made up of a title, a value and a delta text. SetDiff turns a DiffParam
 * into a marker string, prefixed by the numeric difference when there is one, and a matching
 * color. Every setter compares before assigning, so repeated calls with the same content leave the
 * texts untouched. ClearTexts and the value-only SetValues reset the delta to an empty white text.
 */
using System.Text;

using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// アイテムの説明文管理クラス
    /// </summary>
    public class ItemDescriptionUnit : MonoBehaviour
    {
        /// <summary>
        /// ステータスの比較
        /// </summary>
        public enum StatusDiff
        {
            /// <summary>
            /// Selects the delta marker and color in SetDiff: UP and DOWN are colored, while EVEN
            /// and NONE stay white.
            /// </summary>
            UP,
            DOWN,
            EVEN,
            NONE
        }

        [SerializeField] MenuText _title;
        [SerializeField] MenuText _value;
        [SerializeField] MenuText _delta;

        // 上昇時固定文字
        private static readonly string upDelta = "▲";
        // 低下時固定文字
        private static readonly string downDelta = "▼";
        // 変化なしの場合固定文字
        private static readonly string hyphen = " - ";
        // スペースの固定文字
        private static readonly string space = " ";

        private static readonly float compareThresHold = 0.001f;
        private static readonly float floorDigit = 1000f;

        // 上昇時の色
        private static readonly Color upColor = new Color(45f / 255f, 255f / 255f, 255f / 255f);
        // 低下時の色
        private static readonly Color downColor = new Color(255f / 255f, 45f / 255f, 45f / 255f);

        /// <summary>
        /// Reused by every SetDiff call on this instance and cleared at the start of each call.
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// テキストをクリア
        /// </summary>
        public void ClearTexts()
        {
            // Empty title, empty value and a white empty delta together leave the row blank.
            SetTitle(string.Empty);
            SetValues(string.Empty);
            ClearDiff(_delta);
        }

        /// <summary>
        /// ステータスレーンのタイトルセット
        /// </summary>
        /// <param name="title">設定テキスト</param>
        public void SetTitle(string title)
        {
            // Assigns only when the text differs, so unchanged content is never written again.
            if (_title.text != title)
            {
                _title.text = title;
            }
        }

        /// <summary>
        /// ステータスレーンの値セット
        /// </summary>
        /// <param name="value">設定テキスト</param>
        public void SetValue(string value)
        {
            if (_value.text != value)
            {
                _value.text = value;
            }
        }

        /// <summary>
        /// ステータスレーンの値と比較セット
        /// </summary>
        /// <param name="value">設定テキスト</param>
        public void SetValues(string value, EquipItemDescriptionBase.DiffParam diffParam)
        {
            // The value is written before the delta, and each part does its own change check.
            SetValue(value);
            SetDiff(_delta, diffParam);
        }

        /// <summary>
        /// ステータスレーンの値セット
        /// </summary>
        /// <param name="value">設定テキスト</param>
        public void SetValues(string value)
        {
            SetValue(value);
            ClearDiff(_delta);
        }

        /// <summary>
        /// ステータスの比較テキストをクリア
        /// </summary>
        /// <param name="text">設定テキスト</param>
        public void ClearDiff(MenuText text)
        {
            // Resets both the text and the color, so a row that showed a red DOWN marker returns
            // to plain white.
            if (text.text != string.Empty)
            {
                text.text = string.Empty;
            }
            if (text.color != Color.white)
            {
                text.color = Color.white;
            }
        }

        /// <summary>
        /// ステータスの比較テキストセット
        /// </summary>
        /// <param name="text">設定テキスト</param>
        /// <param name="diffParam">ステータスの比較カラー</param>
        public void SetDiff(MenuText text, EquipItemDescriptionBase.DiffParam diffParam)
        {
            // Every StatusDiff value sets diff below. Colors other than UP and DOWN stay white.
            string diff = null;
            Color color = Color.white;

            switch (diffParam.diff)
            {
                case StatusDiff.UP:
                    diff = upDelta;
                    color = upColor;
                    break;
                case StatusDiff.DOWN:
                    diff = downDelta;
                    color = downColor;
                    break;
                case StatusDiff.EVEN:
                    diff = hyphen;
                    break;
                case StatusDiff.NONE:
                    diff = string.Empty;
                    break;
            }

            stringBuilder.Clear();
            // 差が発生している場合
            if (diffParam.diffValue != 0 && diffParam.diff != StatusDiff.NONE)
            {
                stringBuilder.Append(diffParam.diffValue.ToString());
                stringBuilder.Append(space);
            }
            stringBuilder.Append(diff);
            diff = stringBuilder.ToString();

                // The built string replaces the text only when it differs from what is shown.
                if (text.text != diff)
            {
                text.text = diff;
            }
            if (text.color != color)
            {
                text.color = color;
            }
        }
    }
}
