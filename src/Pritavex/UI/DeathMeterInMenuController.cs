/*
 * Shows the current death meter from GameManager as a number and as a fill of the value divided by
 * 100. The display refreshes each time the object is enabled or UpdateDeathMeter is called.
 */
using TMPro;
using UnityEngine;
using Pritavex.UI;
using UnityEngine.UI;
using Pritavex.Core;

namespace Pritavex.UI {
    /// <summary>
    /// メニューのデスメーター
    /// </summary>
	public class DeathMeterInMenuController : MonoBehaviour {
        [SerializeField] private TextMeshProUGUI _deathMeterText;
        [SerializeField] private Image _deathMeterImage; 
        private int _deathMeterVariableInt;

        void OnEnable() {
            UpdateDeathMeter();
        }

        /// <summary>
        /// デスメーター表示をアップデート
        /// </summary>
        public void UpdateDeathMeter()
        {
            _deathMeterVariableInt = (int)GameManager.Instance.GetDeathMeter();
            _deathMeterText.text = _deathMeterVariableInt.ToString();
            _deathMeterImage.fillAmount = GameManager.Instance.GetDeathMeter() / 100f;
        }
	}
}
