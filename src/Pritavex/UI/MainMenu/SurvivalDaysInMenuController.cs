/*
 * Copies the GameManager's survived-day count into a text label whenever the component is enabled
 * or the public refresh method is called.
 */
#pragma warning disable 0108
#pragma warning disable 0618

using Pritavex.Core;
using TMPro;
using UnityEngine;


namespace Pritavex.UI.MainMenu
{

    public class SurvivalDaysInMenuController : MonoBehaviour
    {
        
        [SerializeField]
        private TextMeshProUGUI _dayText;


        private void OnEnable()
        {
            UpdateSurvivalDays();
        }
        

        
        public void UpdateSurvivalDays()
        {
            // Without a GameManager instance the label keeps its old text.
            if (Singleton<GameManager>.Instance) 
                _dayText.text = Singleton<GameManager>.Instance.SurvivedDay.ToString();
        }
        

    }

}
