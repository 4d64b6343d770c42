/*
 * Drives a day-night cycle: each frame a time of day in [0, 24) is adjusted and passed to
 * compose_sky, which sets sky material, sun light, ambient, reflection and fog. The time comes
 * from m_timeAction, which defaults to adding m_time_speed every frame. On first use,
 * setup_material copies the day material into m_mtl, makes it the scene skybox and picks the sun
 * light. m_SkyCurve maps the time onto a phase value from 0 to 4. Each unit blends two of the four
 * configured states. OnDestroy restores the skybox that was active at Start and destroys the copy.
 */
using UnityEngine;
using System.Collections.Generic;
using Dogs.Core;
using Garvaren.Core;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace Garvaren.Map
{
    public class SkyBox : MonoBehaviour
    {
        [SerializeField]
        [Header("Morning Settings")]
        Material m_MaterialMorning = null;
        [SerializeField]
        Color m_LightColorMorning;
        [SerializeField]
        Color m_AmbientMorning;
        [SerializeField]
        Color m_FogMorning;

        [SerializeField]
        [Header("Day Settings")]
        Material m_MaterialDay = null;
        [SerializeField]
        Color m_LightColorDay;
        [SerializeField]
        Color m_AmbientDay;
        [SerializeField]
        Color m_FogDay;

        // 逢魔時
        [SerializeField]
        [Header("Evening Settings")]
        Material m_MaterialEvening = null;
        [SerializeField]
        Color m_LightColorEvening;
        [SerializeField]
        Color m_AmbientEvening;
        [SerializeField]
        Color m_FogEvening;

        // 夜
        [SerializeField]
        [Header("Night Settings")]
        Material m_MaterialNight = null;
        [SerializeField]
        Color m_LightColorNight;
        [SerializeField]
        Color m_AmbientNight;
        [SerializeField]
        Color m_FogNight;

        [SerializeField]
        AnimationCurve m_SkyCurve = null;
        [SerializeField]
        AnimationCurve m_LightAngle = null;
        [SerializeField]
        AnimationCurve m_LightIntensity = null;
        [SerializeField]
        AnimationCurve m_RefrectionIntensity = null;
        [SerializeField]
        AnimationCurve m_FogDensity = null;
        [SerializeField]
        float m_cloud_speed;
        /// <summary>
        /// Sky rotation in degrees, recomputed from the time every frame.
        /// </summary>
        float m_sun_rot = 0.0f;
        [SerializeField]
        Vector3 m_sun_rot_axis;
        [SerializeField]
        public float m_time_speed = 0.0f;
        [SerializeField, Range(0.0f, 24.0f)]
        float m_time = 0.0f;

        /// <summary>
        /// Private copy of the day material, edited every frame and used as the skybox.
        /// </summary>
        Material m_mtl;
        /// <summary>
        /// Skybox in use before this component replaced it, restored in OnDestroy.
        /// </summary>
        Material m_org_mtl;
        Vector3 m_sun_axis;
        float m_cloud_rot = 0.0f;
        Vector3 m_sun_pos = Vector3.zero;

        Color m_light_color;
        Color m_ambiend_color;
        Color m_fog_color;

        Light m_light;

        // 時間を取るためのデリゲート
        public TimeDelegate m_timeAction;

        /// <summary>
        /// Set only once a directional light has been found; until then compose_sky retries setup
        /// every frame.
        /// </summary>
        bool m_init = false;

        void Start()
        {
            m_org_mtl = RenderSettings.skybox;
            setup_material();
        }

        /// <summary>
        /// Searches the roots of the scene this object belongs to, including inactive objects by
        /// default.
        /// </summary>
        T[] GetComponentsInActiveScene<T>(bool includeInactive = true) 
        {
            var scene = gameObject.scene;
            var gameObjects = scene.GetRootGameObjects();
            List<T> result = new List<T>();
            foreach (GameObject g in gameObjects)
            {
                var comps = g.GetComponentsInChildren<T>(includeInactive);
                foreach (T c in comps)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        bool setup_material()
        {
            // Any missing material or a scene without lights also makes setup fail, so the sky
            // stays unchanged until a later frame succeeds.
            if(!gameObject.scene.isLoaded)
            {
                return false;
            }
            var lights = GetComponentsInActiveScene<Light>(true);

            if (m_MaterialMorning == null ||
                m_MaterialDay == null ||
                m_MaterialEvening == null ||
                m_MaterialNight == null ||
                lights.Length == 0)
            {
                return false;
            }

            // A copy from an earlier setup is destroyed first, so only one instance is kept.
            if (m_mtl != null)
            {
                Destroy(m_mtl);
                m_mtl = null;
            }

            if (m_mtl == null)
            {
                m_mtl = new Material(m_MaterialDay);
                m_mtl.SetVector("_Axis1", new Vector4(0.0f, 1.0f, 0.0f, 0.0f));
                m_mtl.SetVector("_Axis2", new Vector4(-1.0f, 0.0f, 0.0f, 0.0f));
                m_mtl.SetVector("_Axis3", new Vector4(0.0f, 1.0f, 0.0f, 0.0f));
                RenderSettings.skybox = m_mtl;

                // Every directional light is assigned in turn, so the last one found becomes the
                // sun.
                for (int i = 0; i < lights.Length; i++)
                {
                    if (lights[i].type == LightType.Directional)
                    {
                        m_light = lights[i];

                        RenderSettings.sun = m_light;
                        RenderSettings.ambientMode = AmbientMode.Trilight;
                        m_init = true;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Writes a material's layer textures, colors and first angle and axis into the unsuffixed
        /// slots of dst.
        /// </summary>
        void copy_param1(Material dst, Material src, bool copyangle = true)
        {
            dst.SetTexture("_Tex1", src.GetTexture("_Tex1"));
            dst.SetTexture("_Tex2", src.GetTexture("_Tex2"));
            dst.SetTexture("_Tex3", src.GetTexture("_Tex3"));

            dst.SetColor("_Color1", src.GetColor("_Color1"));
            dst.SetColor("_Color2", src.GetColor("_Color2"));
            dst.SetColor("_Color3", src.GetColor("_Color3"));

            if (copyangle)
            {
                dst.SetFloat("_Angle1", src.GetFloat("_Angle1"));
                dst.SetVector("_Axis1", src.GetVector("_Axis1"));
            }
        }

        /// <summary>
        /// Writes a second material's values into the "x"-suffixed slots of dst, so dst holds two
        /// sky states at once.
        /// </summary>
        void copy_param2(Material dst, Material src, bool copyangle = true)
        {
            dst.SetTexture("_Tex1x", src.GetTexture("_Tex1"));
            dst.SetTexture("_Tex2x", src.GetTexture("_Tex2"));
            dst.SetTexture("_Tex3x", src.GetTexture("_Tex3"));

            dst.SetColor("_Color1x", src.GetColor("_Color1"));
            dst.SetColor("_Color2x", src.GetColor("_Color2"));
            dst.SetColor("_Color3x", src.GetColor("_Color3"));

            if (copyangle)
            {
                dst.SetFloat("_Angle1x", src.GetFloat("_Angle1"));
                dst.SetVector("_Axis1x", src.GetVector("_Axis1"));
            }
        }

        float deg2rad(float ang)
        {
            return ang * Mathf.PI / 180.0f;
        }

        
        public delegate float TimeDelegate();

        /// <summary>
        /// Adds the speed once per frame, not scaled by frame time, so speed is hours per frame.
        /// </summary>
        float defaultTimeAction()
        {
            return m_time + m_time_speed;
        }

        private void Awake()
        {
            // Public, so other code can replace the time source; Update still wraps its result.
            m_timeAction = new TimeDelegate(defaultTimeAction);
        }

        void Update ()
        {
            if (m_time_speed != 0.0f)
            {
                // Mathf.Repeat wraps into [0, 24): 23.9 plus 0.2 gives 0.1.
                m_time = Mathf.Repeat(m_timeAction(), 24.0f);
            }

            var adj = GlobalParam.GetAdjustedTime(m_time);
            compose_sky(adj);
        }

        void compose_sky(float time)
        {
            if (!m_init && !setup_material())
            {
                return;
            }

            var angle = m_LightAngle.Evaluate(time);

            // Spherical position: with tilt 0 and an angle of 90 the sun sits at (0, 1, 0),
            // straight up.
            m_sun_pos.x = Mathf.Cos(this.deg2rad(m_sun_rot_axis.x)) * Mathf.Cos(this.deg2rad(angle));
            m_sun_pos.y = Mathf.Cos(this.deg2rad(m_sun_rot_axis.x)) * Mathf.Sin(this.deg2rad(angle));
            m_sun_pos.z = Mathf.Sin(this.deg2rad(m_sun_rot_axis.x));

            // Turns the orbit about world up by y - 90 degrees.
            var m = Matrix4x4.Rotate(Quaternion.AngleAxis(m_sun_rot_axis.y - 90.0f, Vector3.up));
            m_sun_pos = m.MultiplyPoint(m_sun_pos);

            transform.localPosition = m_sun_pos;
            // Facing the origin makes this transform's rotation the light direction copied to the
            // sun below.
            transform.LookAt(Vector3.zero, Vector3.up);

            m_sun_axis = transform.up;

            var c = m_SkyCurve.Evaluate(time);
            float lerp = 0.0f;

            // Time 6 gives 0 and time 12 gives 90; Mathf.Lerp clamps its factor at 1.
            m_sun_rot = Mathf.Lerp(0.0f, 360.0f, time / 24.0f) - 90.0f;

            // Stays 180 in the night-to-morning and evening-to-night phases; the two daytime
            // phases set 0.
            float moon = 180.0f;

            // If the curve returns more than 4 no branch runs, so the colors keep last frame's
            // values, lerp stays 0 and moon stays 180.
            if (c <= 1.0f)
            {
                // 夜→朝
                lerp = c;
                this.copy_param1(m_mtl, m_MaterialMorning);
                this.copy_param2(m_mtl, m_MaterialNight);

                m_light_color = Color.Lerp(m_LightColorNight, m_LightColorMorning, lerp);
                m_ambiend_color = Color.Lerp(m_AmbientNight, m_AmbientMorning, lerp);
                m_fog_color = Color.Lerp(m_FogNight, m_FogMorning, lerp);

                // Morning sits in the unsuffixed slots and night in the "x" slots, so the factor
                // is inverted: c = 0 (night) sets _Alpha 1, c = 1 (morning) sets 0.
                lerp = 1.0f - c;
            }
            else if (c <= 2.0f)
            {
                // 朝→昼
                lerp = c - 1.0f;
                this.copy_param1(m_mtl, m_MaterialMorning);
                this.copy_param2(m_mtl, m_MaterialDay);

                m_light_color = Color.Lerp(m_LightColorMorning, m_LightColorDay, lerp);
                m_ambiend_color = Color.Lerp(m_AmbientMorning, m_AmbientDay, lerp);
                m_fog_color = Color.Lerp(m_FogMorning, m_FogDay, lerp);

                moon = 0.0f;
            }
            else if (c <= 3.0f)
            {
                // 昼→逢魔時
                lerp = c - 2.0f;
                this.copy_param1(m_mtl, m_MaterialDay);
                this.copy_param2(m_mtl, m_MaterialEvening);

                m_light_color = Color.Lerp(m_LightColorDay, m_LightColorEvening, lerp);
                m_ambiend_color = Color.Lerp(m_AmbientDay, m_AmbientEvening, lerp);
                m_fog_color = Color.Lerp(m_FogDay, m_FogEvening, lerp);

                moon = 0.0f;
            }
            else if (c <= 4.0f)
            {
                // 逢魔時→夜
                lerp = c - 3.0f;
                this.copy_param1(m_mtl, m_MaterialEvening);
                this.copy_param2(m_mtl, m_MaterialNight);

                m_light_color = Color.Lerp(m_LightColorEvening, m_LightColorNight, lerp);
                m_ambiend_color = Color.Lerp(m_AmbientEvening, m_AmbientNight, lerp);
                m_fog_color = Color.Lerp(m_FogEvening, m_FogNight, lerp);

            }

            RenderSettings.ambientSkyColor = m_ambiend_color;

            // Cloud angle accumulates without wrapping, scaled by frame time.
            m_cloud_rot += m_cloud_speed * Time.deltaTime;
            m_mtl.SetFloat("_Angle2", m_sun_rot);
            m_mtl.SetFloat("_Angle3", m_cloud_rot);
            m_mtl.SetFloat("_Alpha", lerp);
            m_mtl.SetFloat("_MoonAngle", moon);

            if (m_light != null)
            {
                m_light.intensity = m_LightIntensity.Evaluate(time);
                m_light.color = m_light_color;
                // Gives the light the same rotation as this transform, so the light points from
                // the sun position toward the origin.
                m_light.transform.localRotation = transform.localRotation;
            }

            // ライティング
            RenderSettings.reflectionIntensity = m_RefrectionIntensity.Evaluate(time);

            RenderSettings.defaultReflectionMode = DefaultReflectionMode.Skybox;

            // フォグ設定
            RenderSettings.fogColor = m_fog_color;
            RenderSettings.fogDensity = m_FogDensity.Evaluate(time);
        }

        private void OnDestroy()
        {
            RenderSettings.skybox = m_org_mtl;

            if (m_mtl != null)
            {
                Destroy(m_mtl);
            }
        }
    }
}
