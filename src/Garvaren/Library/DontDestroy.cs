/*
 * Keeps its GameObject alive across scene loads from Awake onward.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Garvaren.Library
{
    public class DontDestroy : MonoBehaviour
    {
        public void Awake()
        {
            GameObject.DontDestroyOnLoad(this.gameObject);
        }
    }
}
