// Stand-in for the UI renderer's output: the screen as text (what the canvases would draw, read by the start).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		static readonly Regex tags = new Regex("<[^<>]*>"), blanks = new Regex(@"\s*\n\s*");

		/// <summary>One line per drawn text (UI Text or TextMeshPro, active and enabled, under active and enabled
		/// canvases), "object: text", in drawing order: root canvases by sorting order, each in hierarchy order.</summary>
		public static List<string> ScreenText()
		{
			var lines = new List<string>();
			foreach (var comp in Drawn())
			{
				string text = comp is Graphic g && g.isActiveAndEnabled ? (g as Text)?.text ?? (g as TMPro.TMP_Text)?.text : null;
				text = blanks.Replace(tags.Replace(text ?? "", ""), " / ").Trim();
				if (text.Length > 0) lines.Add(comp.gameObject.name + ": " + (text.Length > 100 ? text.Substring(0, 100) + "..." : text));
			}
			return lines;
		}

		/// <summary>The components of active objects under active and enabled canvases, in drawing order.</summary>
		internal static IEnumerable<Component> Drawn()
		{
			var roots = live.Where(g => !g.destroyed && g.transform.par is null && g.activeSelf)
				.SelectMany(g => Canvases(g.transform)).OrderBy(c => c.sortingOrder).ToList();
			return roots.SelectMany(c => Draw(c.transform)).ToList();
		}

		// The top-most active canvases at or under t.
		static IEnumerable<Canvas> Canvases(Transform t)
		{
			var c = t.GetComponent<Canvas>();
			if (c != null) return c.enabled ? new[] { c } : Enumerable.Empty<Canvas>();
			return t.kids.Where(k => k.go.activeSelf).SelectMany(Canvases).ToArray();
		}

		static IEnumerable<Component> Draw(Transform t)
		{
			foreach (var comp in t.go.components)
			{
				if (comp is Canvas cv && !cv.enabled) yield break;
				yield return comp;
			}
			foreach (var k in t.kids) if (k.go.activeSelf) foreach (var comp in Draw(k)) yield return comp;
		}
	}
}
