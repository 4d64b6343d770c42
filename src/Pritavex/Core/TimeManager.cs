/*
 * Drives the two shared TimeKeeper clocks from real time. Start records the real clock and runs an
 * endless coroutine on a persistent hidden GameObject. Each frame, that coroutine measures the
 * real elapsed time, clamps it, and updates SystemTime and then InGameTime, which is scaled by
 * SystemTime. It then copies SystemTime's scale, or 0 while paused, into Unity's Time.timeScale.
 */
using System.Collections;
using UnityEngine;

namespace Pritavex.Core
{
    /// <summary>
    /// 時間管理class
    /// </summary>
    [DefaultExecutionOrder(-9000)]
    public static class TimeManager
    {
        // realtimeSinceStartup の取得タイミングがずれて time scale が変更された場合があったので
        // 取得タイミングを合わせるため Update 内で取得する
        private static float _last;
        private static float _current;

        /// <summary>
        /// 実時間の経過時間
        /// </summary>
        public static float RealDeltaTime
        {
            get
            {
                // The unclamped gap between the last two coroutine steps; it is 0 before Start and
                // right after it.
                return _current - _last;
            }
        }

        /// <summary> 時間管理シーンのコンポーネント </summary>
        private static TimeManagerComponent _timeManagerComponent;

        /// <summary> ゲーム内の絶対時間 </summary>
        public static TimeKeeper SystemTime { get; } = new TimeKeeper();

        /// <summary> ゲーム内の相対時間 </summary>
        public static TimeKeeper InGameTime { get; } = new TimeKeeper(SystemTime);

        /// <summary>
        /// 管理開始（シーン作成）
        /// </summary>
        public static void Start()
        {
            _last = Time.realtimeSinceStartup;
            _current = Time.realtimeSinceStartup;

            _timeManagerComponent = TimeManagerComponent.Start(Update());
        }

        /// <summary>
        /// シーンスクリプト
        /// </summary>
        private class TimeManagerComponent : MonoBehaviour
        {
            /// <summary>
            /// 開始処理
            /// </summary>
            /// <param name="action">コルーチン</param>
            /// <returns></returns>
            public static TimeManagerComponent Start(IEnumerator action)
            {
                var tm = new GameObject("[TimeManager]").AddComponent<TimeManagerComponent>();
                // Keeps the coroutine, and therefore both clocks, running across scene loads.
                DontDestroyOnLoad(tm.gameObject);
                tm.StartCoroutine(action);

                return tm;
            }
        }

        private static IEnumerator Update()
        {
            while (true)
            {
                _last = _current;
                _current = Time.realtimeSinceStartup;

                // A long hitch is capped: a 2-second gap with maximumDeltaTime 0.25 feeds 0.25 to
                // both keepers.
                float dt = Mathf.Clamp(_current - _last, 0, Time.maximumDeltaTime);

                SystemTime.Update(dt);
                InGameTime.Update(dt);

                // Pausing SystemTime therefore also freezes Unity's scaled time, not just the
                // TimeKeeper clocks.
                Time.timeScale = SystemTime.IsStopped ? 0f : SystemTime.TimeScale;

                yield return null;
            }
        }
    }
}
