/*
 * Applies the selected brightness level as a gamma value on a full-screen filter image's material.
 * The value is set once at start and again whenever GameManager.Brightness changes.
 */
using Pritavex.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.Core
{
    /// <summary>
    /// 明るさ調整機能
    /// </summary>
    public class BrightnessController : Singleton<BrightnessController>
    {
        [SerializeField]
        private Image _filter;

        [SerializeField]
        private List<float> _param;

        private int _perviousBrightness;

        // Start is called before the first frame update
        void Start()
        {
            if (GameManager.Instance != null)
            {
                _perviousBrightness = GameManager.Instance.Brightness;
                // The level is offset by 2 to index _param, so a Brightness of -2 reads _param[0]
                // and 0 reads _param[2].
                SetBrightness(_param[GameManager.Instance.Brightness + 2]);
                _filter.gameObject.SetActive(true);
            }
        }

        private void SetBrightness(float val)
        {
            // The shader receives the reciprocal, so a parameter of 2 sets _GammaInv to 0.5.
            _filter.material.SetFloat("_GammaInv", 1f/val);
        }

        // Update is called once per frame
        void Update()
        {
            if (GameManager.Instance != null)
            {
                if (_perviousBrightness != GameManager.Instance.Brightness)
                {
                    SetBrightness(_param[GameManager.Instance.Brightness + 2]);
                    _perviousBrightness = GameManager.Instance.Brightness;
                }
            }
        }
    }
}
