/*
 * Keeps the camera's GameObject active while any Request is unmatched by a Release. Two Requests
 * and one Release leave the count at 1, so the camera stays on.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Pritavex.UI
{
    [RequireComponent(typeof(Camera))]
    public class UiCameraController : MonoBehaviour
    {
        private int _semaphore;

        public void Request([CallerFilePath] string filePath = "")
        {
            _semaphore += 1;
            gameObject.SetActive(true);
        }

        public void Release([CallerFilePath] string filePath = "")
        {
            _semaphore -= 1;
            gameObject.SetActive(_semaphore > 0);
        }
    }
}
