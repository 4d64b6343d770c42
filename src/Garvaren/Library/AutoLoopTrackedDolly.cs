/*
 * Moves a Cinemachine tracked-dolly camera along its path in a loop, covering _pathCount path
 * units every _duration seconds of SystemTime, which stops while SystemTime is paused.
 */
using UnityEngine;
using Cinemachine;
using Garvaren.Core;

namespace Garvaren.Library
{
    [RequireComponent(typeof(CinemachineVirtualCamera))]
    public class AutoLoopTrackedDolly : MonoBehaviour
    {
        //--- Editor references

        [SerializeField]
        private int _pathCount;

        [SerializeField]
        private float _duration;

        //--- Private members

        private CinemachineVirtualCamera _vc;
        private CinemachineTrackedDolly _dolly;
        private float _time;

        void Start()
        {
            _vc = GetComponent<CinemachineVirtualCamera>();
            _dolly = _vc.GetCinemachineComponent<CinemachineTrackedDolly>();
        }

        void Update()
        {
            _time += TimeManager.SystemTime.DeltaTime;
            // _duration must be nonzero. For example, duration 10, pathCount 4 and accumulated
            // time 12.5 wrap to 2.5, giving path position 1.0.
            _time %= _duration;

            _dolly.m_PathPosition = _pathCount * (_time / _duration);
        }
    }
}
