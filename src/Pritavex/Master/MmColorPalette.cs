/*
 * Holds colour palettes per target chassis. Each Param lists ColorInfo entries, and each entry
 * stores albedo, dark albedo, broken and UI colours as 0–255 integer channels, plus camo hue,
 * saturation and value floats. Each colour is converted to a Unity Color on first read and cached
 * for later reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{ 
public class MmColorPalette : MasterData<MmColorPalette.Param>
{
	[System.Serializable]
	public class ColorInfo
	{
		[SerializeField]
		private int _albedoColorR;

		[SerializeField]
		private int _albedoColorG;

		[SerializeField]
		private int _albedoColorB;

		/// <summary>
		/// Not marked SerializeField, so it only serves as a runtime cache and starts empty; the
		/// same holds for the other three Color? fields.
		/// </summary>
		private Color? _albedoColor;

		[SerializeField]
		private int _albedoColorDarkR;

		[SerializeField]
		private int _albedoColorDarkG;

		[SerializeField]
		private int _albedoColorDarkB;

		private Color? _albedoColorDark;

		[SerializeField]
		private float _camoHue;

		[SerializeField]
		private float _camoSaturation;

		[SerializeField]
		private float _camoValue;

		[SerializeField]
		private int _brokenColorR;

		[SerializeField]
		private int _brokenColorG;

		[SerializeField]
		private int _brokenColorB;

		private Color? _brokenColor;

		[SerializeField]
		private int _uiColorR;

		[SerializeField]
		private int _uiColorG;

		[SerializeField]
		private int _uiColorB;

		private Color? _uiColor;

		public int AlbedoColorR => _albedoColorR;
		public int AlbedoColorG => _albedoColorG;
		public int AlbedoColorB => _albedoColorB;
		public Color AlbedoColor
		{
			get
			{
				// Each channel is divided by 255f, so (255, 128, 0) gives about (1, 0.502, 0),
				// with alpha 1 from the three-argument Color constructor. Values outside 0–255 are
				// not clamped.
				if (!_albedoColor.HasValue)
					_albedoColor = new Color(_albedoColorR / 255f, _albedoColorG / 255f, _albedoColorB / 255f);
				// The cache is filled once; later reads skip the division.
				return _albedoColor.Value;
			}
		}
		public int AlbedoColorDarkR => _albedoColorDarkR;
		public int AlbedoColorDarkG => _albedoColorDarkG;
		public int AlbedoColorDarkB => _albedoColorDarkB;
		public Color AlbedoColorDark
		{
			get
			{
				// Same lazy conversion and caching as AlbedoColor.
				if (!_albedoColorDark.HasValue)
					_albedoColorDark = new Color(_albedoColorDarkR / 255f, _albedoColorDarkG / 255f, _albedoColorDarkB / 255f);
				return _albedoColorDark.Value;
			}
		}
		/// <summary>
		/// Camo values are stored and returned as given, with no conversion or range check.
		/// </summary>
		public float CamoHue => _camoHue;
		public float CamoSaturation => _camoSaturation;
		public float CamoValue => _camoValue;
		public int BrokenColorR => _brokenColorR;
		public int BrokenColorG => _brokenColorG;
		public int BrokenColorB => _brokenColorB;
		public Color BrokenColor
		{
			get
			{
				// Same lazy conversion for the broken colour.
				if (!_brokenColor.HasValue)
					_brokenColor = new Color(_brokenColorR / 255f, _brokenColorG / 255f, _brokenColorB / 255f);
				return _brokenColor.Value;
			}
		}
		public int UiColorR => _uiColorR;
		public int UiColorG => _uiColorG;
		public int UiColorB => _uiColorB;
		public Color UiColor
		{
			get
			{
				// Same lazy conversion for the UI colour.
				if (!_uiColor.HasValue)
					_uiColor = new Color(_uiColorR / 255f, _uiColorG / 255f, _uiColorB / 255f);
				return _uiColor.Value;
			}
		}

		/// <summary>
		/// Stores raw channels only; the Color caches stay empty until each getter's first call.
		/// </summary>
		public ColorInfo(
			int albedoColorR,
			int albedoColorG,
			int albedoColorB,
			int albedoColorDarkR,
			int albedoColorDarkG,
			int albedoColorDarkB,
			float camoHue,
			float camoSaturation,
			float camoValue,
			int brokenColorR,
			int brokenColorG,
			int brokenColorB,
			int uiColorR,
			int uiColorG,
			int uiColorB
		)
		{
			_albedoColorR = albedoColorR;
			_albedoColorG = albedoColorG;
			_albedoColorB = albedoColorB;
			_albedoColorDarkR = albedoColorDarkR;
			_albedoColorDarkG = albedoColorDarkG;
			_albedoColorDarkB = albedoColorDarkB;
			_camoHue = camoHue;
			_camoSaturation = camoSaturation;
			_camoValue = camoValue;
			_brokenColorR = brokenColorR;
			_brokenColorG = brokenColorG;
			_brokenColorB = brokenColorB;
			_uiColorR = uiColorR;
			_uiColorG = uiColorG;
			_uiColorB = uiColorB;
		}
	}

	[System.Serializable]
	public class Param : IMasterDataParam
	{
		[SerializeField]
		private string _targetChassisId;

		[SerializeField]
		private List<ColorInfo> _colorInfos;

		/// <summary>
		/// Id and TargetChassisId return the same field.
		/// </summary>
		public string Id => _targetChassisId;
		public string TargetChassisId => _targetChassisId;
		public IReadOnlyList<ColorInfo> ColorInfos => _colorInfos;

		/// <summary>
		/// The given list is stored as is and exposed read-only through ColorInfos.
		/// </summary>
		public Param(string targetChassisId, List<ColorInfo> infos)
		{
			_targetChassisId = targetChassisId;
			_colorInfos = infos;
		}
	}
}
}
