using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

[RequireComponent(typeof(PostProcessVolume))]
public class PlatformDefaultPostProcess : MonoBehaviour
{
	[SerializeField]
	private PostProcessSet m_switch;

	[SerializeField]
	private PostProcessSet m_ps4;

	[SerializeField]
	private PostProcessSet m_steam;


	private PostProcessVolume m_volume;
	private PostProcessProfile m_profile;

	private Bloom m_bloom;
	private DepthOfField m_depthOfField;
	private AmbientOcclusion m_ambientOcclusion;
	private MotionBlur m_motionBlur;
	private ColorGrading m_colorGrading;
	private Vignette m_vignette;

	void Start()
	{
		m_volume = GetComponent<PostProcessVolume>();
		m_profile = m_volume.profile;

		m_bloom             = m_profile.GetSetting<Bloom>();
		m_depthOfField      = m_profile.GetSetting<DepthOfField>();
		m_ambientOcclusion  = m_profile.GetSetting<AmbientOcclusion>();
		m_motionBlur        = m_profile.GetSetting<MotionBlur>();
		m_colorGrading      = m_profile.GetSetting<ColorGrading>();
		m_vignette			= m_profile.GetSetting<Vignette>();

		#if UNITY_SWITCH && !UNITY_EDITOR
			Set(m_switch);
		#elif UNITY_PS4 && !UNITY_EDITOR
			Set(m_ps4);
		#else
			Set(m_steam);
		#endif
	}

	private void Set(PostProcessSet set)
	{
		Set(m_bloom,			set.bloom);
		Set(m_depthOfField,		set.depthOfField);
		Set(m_ambientOcclusion,	set.ambientOcclusion);
		Set(m_motionBlur,		set.motionBlur);
		Set(m_colorGrading,		set.colorGrading);
		Set(m_vignette,			set.vignette);
	}

	private void Set(PostProcessEffectSettings settings, bool enabled)
	{
		if(settings != null) settings.enabled.Override(enabled);
	}

	[System.Serializable]
	private class PostProcessSet
	{
		public bool bloom;
		public bool depthOfField;
		public bool ambientOcclusion;
		public bool motionBlur;
		public bool colorGrading;
		public bool vignette;
	}
}
