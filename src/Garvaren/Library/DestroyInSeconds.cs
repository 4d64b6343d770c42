/*
 * Destroys its GameObject once accumulated time reaches _lifetime, counted in either real time or
 * SystemTime.
 */
using UnityEngine;
using UnityEngine.Events;
using Garvaren.Core;

namespace Garvaren.Library
{
    public class DestroyInSeconds : MonoBehaviour
    {
        [SerializeField]
        float _lifetime;

        [SerializeField] // ゲーム速度の影響を無視して経過
        bool _realtime;

        float _time;

        public void Update()
        {
            // Real time ignores pauses and scale; SystemTime stops while paused and follows its
            // scale.
            if( _realtime ) _time += TimeManager.RealDeltaTime;
            else _time += TimeManager.SystemTime.DeltaTime;
            
            if( _time >= _lifetime ) Destroy(this.gameObject);
        }
    }
}
