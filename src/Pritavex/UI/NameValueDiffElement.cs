/*
 * Shows a labelled number with an optional arrow-marked change, built from one of two Resources
 * prefabs. The float overload of CreateNameValueDiffElement formats the value and the change with
 * one shared format string and picks the change colour from the change's sign. The string overload
 * uses its texts and colours as given.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace Pritavex.UI {
	public class NameValueDiffElement : MonoBehaviour {
		
		static readonly string FULL_RESOURCE_PATH = "ui_elements/ui_name_value_diff_element";
		static readonly string NODIFF_RESOURCE_PATH = "ui_elements/ui_name_value_element";

		[SerializeField]
		private TextMeshProUGUI _name = null;
		[SerializeField]
		private TextMeshProUGUI _value = null;
		[SerializeField]
		private TextMeshProUGUI _diff = null;

		public void SetValues(string format, string name, float value, float diff, Color baseColor, Color diffColor) {
			string baseText = _value.text = string.Format(format, value);
			string diffText = "";
			// A zero change leaves the change text empty; otherwise the arrow goes in front of the
			// format, e.g. "{0:F1}" with -2.5 gives "↓2.5".
			if (diff != 0) {
				if(diff > 0) {
					diffText = string.Format("↑" + format, Mathf.Abs(diff));
				} else {
					diffText = string.Format("↓" + format, Mathf.Abs(diff));
				}
			}
			SetValues(name, baseText, diffText, baseColor, diffColor);
		}

		public void SetValues(string name, string value, string diff, Color baseColor, Color diffColor) {
			_name.text = name;
			_value.text = value;
			_diff.text = diff;

			_name.color = baseColor;
			_value.color = baseColor;
			_diff.color = diffColor;
		}

		public static NameValueDiffElement CreateNameValueDiffElement(string name, float value, float diff, string format, Color color, Color increaseColor, Color decreaseColor, int increaseSign, Transform parent = null, bool hideDiff = false) {
			// hideDiff picks the prefab without the change field; either prefab has to carry this
			// component, because GetComponent's result is used without a check.
			GameObject obj = Instantiate<GameObject>(Resources.Load<GameObject>(hideDiff ? NODIFF_RESOURCE_PATH : FULL_RESOURCE_PATH));
			if (parent != null) {
				// Passing false keeps the prefab's local position, rotation and scale instead of
				// its world placement.
				obj.transform.SetParent(parent, false);
			}
			NameValueDiffElement element = obj.GetComponent<NameValueDiffElement>();
			element.SetValues(format, name, value, diff, color, element.GetDiffColor(diff, increaseSign, increaseColor, decreaseColor));
			return element;
		}

		public static NameValueDiffElement CreateNameValueDiffElement(string name, string value, string diff, Color color, Color diffColor, Transform parent = null, bool hideDiff = false) {
			GameObject obj = Instantiate<GameObject>(Resources.Load<GameObject>(hideDiff ? NODIFF_RESOURCE_PATH : FULL_RESOURCE_PATH));
			if (parent != null) {
				obj.transform.SetParent(parent, false);
			}
			NameValueDiffElement element = obj.GetComponent<NameValueDiffElement>();
			element.SetValues(name, value, diff, color, diffColor);
			return element;
		}

		/// <summary>
		/// An increaseSign above 0 gives a rise increaseColor and a fall decreaseColor; a sign of 0
		/// or less swaps them. A change of exactly 0 takes the fall branch.
		/// </summary>
		private Color GetDiffColor(float diff, int increaseSign, Color increaseColor, Color decreaseColor) {
			if(diff > 0) {
				return increaseSign > 0 ? increaseColor : decreaseColor;
			} else {
				return increaseSign > 0 ? decreaseColor : increaseColor;
			}
		}

	}
}
