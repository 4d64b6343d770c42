// Stand-in for UnityEngine.UI's graphics (UIBehaviour, Graphic, Image, RawImage, Text): they keep what is set; drawing is a no-op.
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void OnDestroy() { }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.EventSystems;

	/// <summary>Mesh builder handed to OnPopulateMesh; nothing is drawn, so it holds no vertices.</summary>
	public class VertexHelper
	{
		public void Clear() { }
	}

	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;
		static Material s_defaultMaterial;

		public virtual Color color { get => m_Color; set => m_Color = value; }

		/// <summary>The material set, else the shared default UI material.</summary>
		public virtual Material material
		{
			get
			{
				if (m_Material != null) return m_Material;
				// The default material here has no shader, unlike Unity's default UI material,
				// which uses the UI shader.
				if (s_defaultMaterial == null) s_defaultMaterial = new Material((Shader)null) { name = "Default UI Material" };
				return s_defaultMaterial;
			}
			set => m_Material = value;
		}
		public RectTransform rectTransform => transform as RectTransform;

		/// <summary>The nearest Canvas on this object or its parents.</summary>
		public Canvas canvas
		{
			get
			{
				// A disabled Canvas is also returned here, while Unity's Graphic skips canvases
				// that are not active and enabled.
				for (var t = transform; t != null; t = t.parent)
				{
					var c = t.GetComponent<Canvas>();
					if (c != null) return c;
				}
				return null;
			}
		}

		public CanvasRenderer canvasRenderer
		{
			get
			{
				var r = GetComponent<CanvasRenderer>();
				return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
			}
		}

		/// <summary>Layout: no-op.</summary>
		public virtual void SetNativeSize() { }
		protected virtual void OnPopulateMesh(VertexHelper vh) => vh.Clear();
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		[SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
		[SerializeField] int m_FillOrigin;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = System.Math.Clamp(value, 0f, 1f); }
		public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
		public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }
	}

	public class RawImage : MaskableGraphic
	{
		[SerializeField] Texture m_Texture;
		public Texture texture { get => m_Texture; set => m_Texture = value; }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}
}
