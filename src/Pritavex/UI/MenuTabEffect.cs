/*
 * Switches between two objects as a tab opens or closes: the showing object is active only while
 * open, and the hiding object only while closed. Either object may be left unassigned and is then
 * skipped.
 */
using UnityEngine;

namespace Pritavex.UI
{
    public class MenuTabEffect : MonoBehaviour
    {
        [SerializeField] private GameObject _showing;
        [SerializeField] private GameObject _hiding;

        /// <summary>
        /// 開く時のコールバック
        /// </summary>
        public void OnOpen()
        {
            SwitchVisual(true);
        }

        /// <summary>
        /// 閉じる時のコールバック
        /// </summary>
        public void OnClose()
        {
            SwitchVisual(false);
        }

        private void SwitchVisual(bool show)
        {
            if (_showing != null)
            {
                _showing.SetActive(show);
            }
            if (_hiding != null)
            {
                _hiding.SetActive(!show);
            }
        }
    }
}
