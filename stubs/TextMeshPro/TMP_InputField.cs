// Stand-in for TextMeshPro's TMP_InputField (plain: keeps its text). The keyboard (EngineHost's "type:" entry) types
// into the field being edited or else, as a click on it does first, into the one drawn on top: the click starts the
// editing with the whole text selected (Unity's onFocusSelectAll), so the first character replaces it and the next
// go on at its end; DeactivateInputField, or the field's disabling, ends the editing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		[SerializeField] protected string m_Text = "";
		public string text { get => m_Text; set => m_Text = value ?? ""; }

		internal bool editing;
		bool allSelected;

		/// <summary>Ends the editing: typing goes on only after another click.</summary>
		public void DeactivateInputField(bool clearSelection = false) { editing = false; }

		void OnDisable() { editing = false; }

		internal void Type(string chars)
		{
			if (!editing) editing = allSelected = true;
			if (chars.Length > 0 && allSelected) { m_Text = ""; allSelected = false; }
			m_Text += chars;
		}
	}
}
