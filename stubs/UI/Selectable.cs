// Stand-in for UnityEngine.UI's Selectable and Toggle (plain: they keep what is set).
using UnityEngine;

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
	}

	public class Toggle : Selectable
	{
		[SerializeField] bool m_IsOn;
		public bool isOn { get => m_IsOn; set => m_IsOn = value; }
	}
}
