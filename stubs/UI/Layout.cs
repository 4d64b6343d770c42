// Stand-in for UnityEngine.UI's layout groups (plain: layout is a no-op).
namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public abstract class LayoutGroup : UIBehaviour
	{
		public virtual void CalculateLayoutInputHorizontal() { }
		public virtual void CalculateLayoutInputVertical() { }
		public virtual void SetLayoutHorizontal() { }
		public virtual void SetLayoutVertical() { }
	}

	public class VerticalLayoutGroup : LayoutGroup { }
}
