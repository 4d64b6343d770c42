// Stand-in for TextMeshPro's font and sprite assets (plain data assets; no glyph atlas is built).
using UnityEngine;

namespace TMPro
{
	public abstract class TMP_Asset : ScriptableObject { }

	public class TMP_FontAsset : TMP_Asset
	{
		/// <summary>Drops the dynamic glyph cache; there is none here.</summary>
		public void ClearFontAssetData(bool setAtlasSizeToZero = false) { }
	}

	public class TMP_SpriteAsset : TMP_Asset { }
}
