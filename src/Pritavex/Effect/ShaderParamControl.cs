/*
 * Feeds the time of day and the ambient colour into the shader materials of this object's mesh or
 * particle renderer. Start waits for the GameManager singleton and registers Init as its listener.
 * Init collects the shared materials and notes whether any of them has _GameTime or _AmbientColor,
 * and only after that does Update write the values each frame.
 */
using System.Collections;
using UnityEngine;
using Pritavex.Core;

namespace Pritavex.Effect
{
    public class ShaderParamControl : MonoBehaviour
    {
        [SerializeField, Range(0f, 24f)] public float m_time; // 時間（時）
        [SerializeField] public Color m_ambient = Color.gray; // Ambientカラー
        [SerializeField] public AnimationCurve m_TimeCurve = null;

        private Material[] m_mtls = null;
        private MeshRenderer m_render = null;
        private bool m_has_time;
        private bool m_has_ambient;
        private bool m_initialized;

        IEnumerator Start()
        {
            yield return new WaitUntil(() => Singleton<GameManager>.Instance != null);
            Singleton<GameManager>.Instance.AddListener(Init);
        }

        void Init()
        {
            m_has_time = false;
            m_has_ambient = false;

            m_mtls = null;
            m_render = GetComponent<MeshRenderer>();
            if (m_render != null)
            {
                // These are the shared materials, so the values written in Update reach every
                // renderer that uses them.
                m_mtls = m_render.sharedMaterials;
            }
            else
            {
                var psr = GetComponent<ParticleSystemRenderer>();
                if (psr != null)
                {
                    m_mtls = psr.sharedMaterials;
                }
            }
            if (m_mtls != null)
            {
                foreach (var m in m_mtls)
                {
                    if (m != null)
                    {
                        // Each flag turns on if any material has the property, and the value is
                        // then written to all non-null materials.
                        if (!m_has_time)
                        {
                            m_has_time = m.HasProperty("_GameTime");
                        }
                        if (!m_has_ambient)
                        {
                            m_has_ambient = m.HasProperty("_AmbientColor");
                        }
                    }
                }
            }
            m_initialized = true;
        }

        void Update()
        {
            if (m_initialized && m_mtls != null)
            {
                // Time is converted to hours, e.g. 0.5 of the day gives 12 before GlobalParam
                // adjusts it; a non-empty curve then remaps those hours.
                var time = Singleton<GameManager>.Instance.CurrentTimeOfDay * 24f;
                time = GlobalParam.GetAdjustedTime(time);
                foreach (var m in m_mtls)
                {
                    if (m != null)
                    {
                        if (m_has_time)
                        {
                            var final_time = time;
                            if (m_TimeCurve != null && m_TimeCurve.length > 0)
                            {
                                final_time = m_TimeCurve.Evaluate(time);
                            }
                            m.SetFloat("_GameTime", final_time);
                        }
                        if (m_has_ambient)
                        {
                            // The colour comes from the scene's RenderSettings ambient sky colour.
                            m.SetColor("_AmbientColor", RenderSettings.ambientSkyColor);
                        }
                    }
                }
            }
        }
    }
}
