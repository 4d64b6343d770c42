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
			var roots = live.Where(g => !g.destroyed && g.transform.par is null && g.activeSelf)
				.SelectMany(g => Canvases(g.transform)).OrderBy(c => c.sortingOrder).ToList();
			foreach (var c in roots) Draw(c.transform, lines);
			return lines;
		}

		// The top-most active canvases at or under t.
		static IEnumerable<Canvas> Canvases(Transform t)
		{
			var c = t.GetComponent<Canvas>();
			if (c != null) return c.enabled ? new[] { c } : Enumerable.Empty<Canvas>();
			return t.kids.Where(k => k.go.activeSelf).SelectMany(Canvases).ToArray();
		}

		static void Draw(Transform t, List<string> lines)
		{
			foreach (var comp in t.go.components)
			{
				if (comp is Canvas cv && !cv.enabled) return;
				string text = comp is Graphic g && g.isActiveAndEnabled ? (g as Text)?.text ?? (g as TMPro.TMP_Text)?.text : null;
				text = blanks.Replace(tags.Replace(text ?? "", ""), " / ").Trim();
				if (text.Length > 0) lines.Add(t.go.name + ": " + (text.Length > 100 ? text.Substring(0, 100) + "..." : text));
			}
			foreach (var k in t.kids) if (k.go.activeSelf) Draw(k, lines);
		}
	}
}
