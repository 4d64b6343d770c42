/*
 * Drives the attached Light from the game's time of day: each frame it turns the light around one
 * axis and scales its intensity from the value it had at Start.
 */
using Pritavex.Core;
using UnityEngine;


namespace Pritavex.Map
{
    /// <summary>
    /// 時間帯ごとのライト調整
    /// </summary>
    /// <remarks>
    /// Attachして使用する。
    /// </remarks>
    [RequireComponent(typeof(Light))]
    public class DayNightController : MonoBehaviour
    {
        private Light _sun;
        private float _sunInitialIntensity;


        //< 初期化処理 >-------------------------------------------------------//
        private void Start()
        {
            _sun = GetComponent<Light>();

            // Caching the start intensity keeps the per-frame multiplier from compounding on
            // itself.
            _sunInitialIntensity = _sun.intensity;
            RenderSettings.sun = _sun;  //RenderSettingsで設定されていないLightがが「Directional Light」で指定されても、RenderSettingsがnullだと表示されないため
        }

        private void Update()
        {
            float tod = Singleton<GameManager>.Instance.CurrentTimeOfDay;

            // One unit of time of day is one full turn: tod 0.25 gives a 0 degree tilt, and 0.5
            // gives 90.
            _sun.transform.localRotation = Quaternion.Euler(tod * 360f - 90, 170f, 0);

            float intensityMultiplier = 1;
            // Intensity is zero outside 0.23–0.75, ramps up over 0.23–0.25 and down over
            // 0.73–0.75. For example, tod 0.24 gives 0.01 × 50 = 0.5, and tod 0.74 gives 1 − 0.5 =
            // 0.5.
            if (tod <= 0.23f || tod >= 0.75f)
            {
                intensityMultiplier = 0;
            }
            else if (tod <= 0.25f)
            {
                intensityMultiplier = Mathf.Clamp01((tod - 0.23f) * 50);
            }
            else if (tod >= 0.73f)
            {
                intensityMultiplier = Mathf.Clamp01(1 - (tod - 0.73f) * 50);
            }
            
            _sun.intensity = _sunInitialIntensity * intensityMultiplier;
        }
    }
}
