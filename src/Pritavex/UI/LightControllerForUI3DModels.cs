/*
 * Keeps a UI light on while any requester needs it, counting show and hide requests in a single
 * counter.
 */
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.UI
{
    public class LightControllerForUI3DModels : Singleton<LightControllerForUI3DModels>
    {
        [SerializeField] private UnityEngine.Light _uiLight;

        private int _semaphore;

        private void Start()
        {
            // Start zeroes the count, so requests made before it runs are discarded.
            _semaphore = 0;
            _uiLight.gameObject.SetActive(false);
        }

        public void ShowRequest()
        {
            _semaphore++;
            _uiLight.gameObject.SetActive(true);
        }

        public void HideRequest()
        {
            // Each HideRequest pairs with an earlier ShowRequest; the light stays on until the
            // count falls back to 0.
            _semaphore--;
            _uiLight.gameObject.SetActive(_semaphore > 0);
        }
    }
}
