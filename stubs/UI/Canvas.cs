// Stand-in for UnityEngine's Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility and UnityEngine.UI's CanvasScaler/GraphicRaycaster (plain: nothing is drawn or hit).
using UnityEngine;

namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public int sortingOrder { get; set; }

		/// <summary>The top-most Canvas among this one and its parents.</summary>
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (var t = transform.parent; t != null; t = t.parent)
				{
					var c = t.GetComponent<Canvas>();
					if (c != null) root = c;
				}
				return root;
			}
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		public float alpha { get => m_Alpha; set => m_Alpha = System.Math.Clamp(value, 0f, 1f); }
	}

	public sealed class CanvasRenderer : Component
	{
		/// <summary>The renderer's own alpha; nothing here fades it, so it stays opaque.</summary>
		public float GetAlpha() => 1f;
	}

	public static class RectTransformUtility
	{
		/// <summary>Through the camera when there is one; an overlay (null camera) maps world x/y straight to the screen.</summary>
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			Vector3 p = cam != null ? cam.WorldToScreenPoint(worldPoint) : worldPoint;
			return new Vector2(p.x, p.y);
		}

		/// <summary>Offset of the screen point from the rect's pivot, divided by the rect's scale (rotation ignored).</summary>
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			Vector3 pos = rect.position, scale = rect.lossyScale;
			localPoint = new Vector2(
				scale.x != 0f ? (screenPoint.x - pos.x) / scale.x : 0f,
				scale.y != 0f ? (screenPoint.y - pos.y) / scale.y : 0f);
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

		public ScaleMode uiScaleMode { get; set; }
		public Vector2 referenceResolution { get; set; } = new Vector2(800f, 600f);
		public ScreenMatchMode screenMatchMode { get; set; }
		public float referencePixelsPerUnit { get; set; } = 100f;
	}

	public class GraphicRaycaster : UIBehaviour { }
}
