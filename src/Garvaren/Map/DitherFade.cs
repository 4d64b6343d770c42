/*
 * Fades a hierarchy out by adding a component at runtime; FadeOut attaches it with alpha 1, and
 * each frame Update lowers alpha over the fade time and writes it to "_DitherAlpha" on every
 * material in the hierarchy.
 */
using UnityEngine;
using Cinemachine;
using Garvaren.Core;

namespace Garvaren.Map
{
    public class DitherFade : MonoBehaviour
    {
        public float m_fade_time;
        public float m_time;
        public float m_alpha;

        private void SetAlpha(GameObject obj, float alpha)
        {
            // Reading materials gives this renderer its own material instances, so the fade leaves
            // shared materials unchanged.
            MeshRenderer mesh = obj.GetComponent<MeshRenderer>();
            if (mesh != null)
            {
                Material[] mtls = mesh.materials;
                if (mtls != null)
                {
                    for (int i = 0; i < mtls.Length; i++)
                    {
                        mtls[i].SetFloat("_DitherAlpha", alpha);
                    }
                }
            }

            // Recurses into every child, so nested meshes fade together with the root.
            for (int i = 0; i < obj.transform.childCount; i++)
            {
                var child = obj.transform.GetChild(i);
                SetAlpha(child.gameObject, alpha);
            }
        }

        void Update()
        {
            // Once alpha reaches 0 the component stops updating but remains attached.
            if (m_alpha > 0.0f)
            {
                m_time += Time.deltaTime;
                // With fade time 2, after 0.5 s alpha is 0.75; from 2 s on, the Min clamps it to
                // 0.
                m_alpha = 1.0f - Mathf.Min(m_time / m_fade_time, 1.0f);
                SetAlpha(gameObject, m_alpha);
            }
        }

        static public void FadeOut(GameObject obj, float fade_time)
        {
            var df = obj.AddComponent<DitherFade>();
            df.m_fade_time = fade_time;
            // Alpha must start above 0 or Update never runs.
            df.m_alpha = 1.0f;
        }
    }
}
