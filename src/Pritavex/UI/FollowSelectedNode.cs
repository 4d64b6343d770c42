using UnityEngine;

namespace Pritavex.UI
{
	/// <summary>
	/// Sits on a debug menu's list of nodes and keeps the selected node in view: Scroll moves the
	/// list so that the node with the given sibling index stands at the list's origin.
	/// </summary>
	public class FollowSelectedNode : MonoBehaviour
	{
		public void Scroll(int index)
		{
			if (index < 0 || index >= transform.childCount) return;
			Vector3 pos = transform.localPosition;
			pos.y = -transform.GetChild(index).localPosition.y;
			transform.localPosition = pos;
		}
	}
}
