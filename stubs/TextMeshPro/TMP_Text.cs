// Stand-in for TextMeshPro's text components (TMP_Text, TextMeshProUGUI, VertexGradient): they keep what is set; drawing is a no-op.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	[Serializable]
	public struct VertexGradient
	{
		public Color topLeft, topRight, bottomLeft, bottomRight;

		public VertexGradient(Color topLeft, Color topRight, Color bottomLeft, Color bottomRight)
		{
			this.topLeft = topLeft; this.topRight = topRight; this.bottomLeft = bottomLeft; this.bottomRight = bottomRight;
		}
	}

	public abstract class TMP_Text : MaskableGraphic
	{
		const float FontSize = 36f;
		static TMP_FontAsset s_defaultFont;
		static readonly Regex s_tags = new Regex("<[^<>]*>");

		[SerializeField] protected string m_text = "";
		[SerializeField] protected TMP_FontAsset m_fontAsset;
		[SerializeField] protected Material m_fontMaterial;
		[SerializeField] protected VertexGradient m_fontColorGradient;
		[SerializeField] protected TMP_SpriteAsset m_spriteAsset;

		public virtual string text { get => m_text; set => m_text = value ?? ""; }
		public void SetText(string sourceText, bool syncTextInputBox = true) => text = sourceText;

		public float alpha
		{
			get => color.a;
			set { var c = color; c.a = value; color = c; }
		}

		/// <summary>The font asset; a component that was given none uses one shared default, as TextMeshPro takes its settings' default.</summary>
		public TMP_FontAsset font
		{
			get
			{
				if (m_fontAsset != null) return m_fontAsset;
				if (s_defaultFont == null) s_defaultFont = ScriptableObject.CreateInstance<TMP_FontAsset>();
				return s_defaultFont;
			}
			set => m_fontAsset = value;
		}

		/// <summary>The material set, else (as TextMeshPro does) an instance made once from the font's material.</summary>
		public virtual Material fontMaterial
		{
			get
			{
				if (m_fontMaterial == null) m_fontMaterial = new Material((Shader)null) { name = font.name + " Material (Instance)" };
				return m_fontMaterial;
			}
			set => m_fontMaterial = value;
		}
		public VertexGradient colorGradient { get => m_fontColorGradient; set => m_fontColorGradient = value; }
		public TMP_SpriteAsset spriteAsset { get => m_spriteAsset; set => m_spriteAsset = value; }

		/// <summary>Estimate: half an em per character of the longest line (rich-text tags left out).</summary>
		public float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (var line in Lines()) longest = Math.Max(longest, line.Length);
				return longest * FontSize * 0.5f;
			}
		}

		/// <summary>Estimate: 1.2 em per line; empty text takes no room.</summary>
		public float preferredHeight => Lines().Length * FontSize * 1.2f;

		string[] Lines()
		{
			string plain = s_tags.Replace(text ?? "", "");
			return plain.Length == 0 ? Array.Empty<string>() : plain.Split('\n');
		}

		/// <summary>Drawing: no-op.</summary>
		public void ForceMeshUpdate() { }
		protected void UpdateFontAsset() { }
	}

	public class TextMeshProUGUI : TMP_Text { }
}
