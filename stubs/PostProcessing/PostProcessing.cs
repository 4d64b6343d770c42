// Stand-in for Unity's Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): settings are kept, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
	/// <summary>A setting that applies only when overrideState is on.</summary>
	[Serializable]
	public class ParameterOverride<T>
	{
		public bool overrideState;
		public T value;

		public void Override(T value) { overrideState = true; this.value = value; }
	}

	[Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }

	public enum ScreenSpaceReflectionPreset { Lower, Low, Medium, High, Higher, Ultra, Overkill, Custom }

	[Serializable] public sealed class ScreenSpaceReflectionPresetParameter : ParameterOverride<ScreenSpaceReflectionPreset> { }

	/// <summary>One effect of a profile.</summary>
	public class PostProcessEffectSettings : ScriptableObject
	{
		public BoolParameter enabled = new BoolParameter { overrideState = true, value = true };
	}

	public sealed class AmbientOcclusion : PostProcessEffectSettings { }
	public sealed class AutoExposure : PostProcessEffectSettings { }
	public sealed class Bloom : PostProcessEffectSettings { }
	public sealed class ColorGrading : PostProcessEffectSettings { }
	public sealed class DepthOfField : PostProcessEffectSettings { }
	public sealed class MotionBlur : PostProcessEffectSettings { }
	public sealed class Vignette : PostProcessEffectSettings { }

	public sealed class ScreenSpaceReflections : PostProcessEffectSettings
	{
		public ScreenSpaceReflectionPresetParameter preset = new ScreenSpaceReflectionPresetParameter { value = ScreenSpaceReflectionPreset.Medium };
	}

	/// <summary>A set of effects; each kind at most once.</summary>
	public sealed class PostProcessProfile : ScriptableObject
	{
		public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

		/// <summary>The profile's effect of type T, or null when it has none.</summary>
		public T GetSetting<T>() where T : PostProcessEffectSettings
		{
			foreach (var s in settings)
				if (s is T t) return t;
			return null;
		}

		public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
		{
			outSetting = GetSetting<T>();
			return outSetting != null;
		}
	}

	/// <summary>Applies a profile to cameras in range. Here profile and sharedProfile are the same asset
	/// (a blank one when none is set), so changes through profile show through sharedProfile too.</summary>
	public sealed class PostProcessVolume : MonoBehaviour
	{
		public PostProcessProfile sharedProfile;

		public PostProcessProfile profile
		{
			get { return sharedProfile != null ? sharedProfile : sharedProfile = ScriptableObject.CreateInstance<PostProcessProfile>(); }
		}
	}

	/// <summary>Sits on a camera and would draw the volumes' effects.</summary>
	public sealed class PostProcessLayer : MonoBehaviour
	{
		public enum Antialiasing { None, FastApproximateAntialiasing, SubpixelMorphologicalAntialiasing, TemporalAntialiasing }

		public Antialiasing antialiasingMode;
	}
}
