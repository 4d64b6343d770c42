/*
 * A text-only UI element whose text and colour are set from code. Two factory methods load a
 * header or value prefab from Resources, optionally parent it, and set its text in white.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI
{
    /// <summary>
    /// コード設定のみの値要素。
    /// </summary>
    public class SimpleValueElement : MonoBehaviour
    {
        [SerializeField]
        TextMeshProUGUI _text;


        static readonly string HEADER_RESOURCE_PATH = "ui_elements/ui_header_element";
        static readonly string VALUE_RESOURCE_PATH = "ui_elements/ui_value_element";

        static readonly Color DEFAULT_COLOR = Color.white;

        /// <summary>
        /// A null colour means the default white, so leaving it out also resets any colour set
        /// earlier.
        /// </summary>
        public void SetValues(string text, Color? color = null)
        {
            _text.text = text;
            _text.color = (color.HasValue) ? color.Value : DEFAULT_COLOR;
        }

        public static SimpleValueElement CreateHeaderElement(string text, Transform parent = null)
        {
            // The prefab at this path must carry a SimpleValueElement for GetComponent to return
            // one.
            var go = Instantiate(Resources.Load<GameObject>(HEADER_RESOURCE_PATH));
            if(parent != null)
            {
                // Passing false keeps the prefab's local position, rotation and scale under the
                // new parent.
                go.transform.SetParent(parent, false);
            }
            
            var item = go.GetComponent<SimpleValueElement>();
            item.SetValues(text);

            return item;
        }

        public static SimpleValueElement CreateValueElement(string text, Transform parent = null)
        {
            var go = Instantiate(Resources.Load<GameObject>(VALUE_RESOURCE_PATH));
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }

            var item = go.GetComponent<SimpleValueElement>();
            item.SetValues(text);

            return item;
        }
    }
}
