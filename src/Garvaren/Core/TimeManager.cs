/*
 * Drives the global clocks from a coroutine on a persistent hidden object created by Start, which
 * must be called before any time advances. Each frame the coroutine measures real time since the
 * previous frame and clamps it to Time.maximumDeltaTime. It then advances SystemTime and its child
 * InGameTime with that clamped delta and sets Unity's Time.timeScale from SystemTime.
 */
using System.Collections;
using UnityEngine;

namespace Garvaren.Core
{
    public static class TimeManager
    {
        static float _last;
        static float _current;
        static TimeManagerComponent _timeManagerComponent;

        /// <summary>
        /// リアルタイムの経過時間。
        /// ポーズやゲーム速度などの影響を受けない。
        /// </summary>
        public static float RealDeltaTime
        {
            // Unclamped, so after a hitch it can exceed the delta given to the keepers.
            get { return _current - _last; }
        }

        [DefaultExecutionOrder(-9000)]
        class TimeManagerComponent : MonoBehaviour
        {
            public static TimeManagerComponent Start(IEnumerator action)
            {
                TimeManagerComponent timeManager = new GameObject("[TimeManager]").AddComponent<TimeManagerComponent>();
                DontDestroyOnLoad(timeManager.gameObject);
                timeManager.StartCoroutine(action);
                return timeManager;
            }
        }

        public static void Start()
        {
            // Both stamps are set to now so the first RealDeltaTime is 0; a later call resets them
            // again but reuses the existing component.
            _last = Time.realtimeSinceStartup;
            _current = Time.realtimeSinceStartup;

            if( _timeManagerComponent == null ) _timeManagerComponent = TimeManagerComponent.Start(Update());
        }

        static IEnumerator Update()
        {
            while(true)
            {
                _last = _current;
                _current = Time.realtimeSinceStartup;

                // For example, a 2 s stall with maximumDeltaTime 0.3 advances the keepers by only
                // 0.3 s.
                float delta = Mathf.Clamp(_current - _last, 0f, Time.maximumDeltaTime);
                SystemTime.Update(delta);
                InGameTime.Update(delta);

                // Only SystemTime's pause or scale reaches Unity's timeScale; pausing InGameTime
                // leaves it alone.
                Time.timeScale = SystemTime.IsStopped ? 0f : SystemTime.TimeScale;

                yield return null;
            }
        }

        /// <summary>
        /// ゲーム起動から常に一定の速度なゲームとは独立した時間。
        /// </summary>
        public static TimeKeeper SystemTime { get; } = new TimeKeeper();
        /// <summary>
        /// ゲームの速度などが反映された時間。ポーズ中は加算されない。
        /// </summary>
        public static TimeKeeper InGameTime { get; } = new TimeKeeper(SystemTime);
    }
}
