// Stand-in for TextMeshPro's TMP_InputField (plain: keeps its text; no keyboard editing).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_InputField : Selectable
	{
		[SerializeField] protected string m_Text = "";
		public string text { get => m_Text; set => m_Text = value ?? ""; }

		/// <summary>Ends editing; nothing is being edited here.</summary>
		public void DeactivateInputField(bool clearSelection = false) { }
	}
}
