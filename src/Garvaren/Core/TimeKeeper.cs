/*
 * A scaled clock advanced by an external per-frame call. Update multiplies the real delta by the
 * effective scale, adds it to Elapsed and notifies OnUpdate listeners. The effective scale is the
 * keeper's own scale times its parent chain's, or 0 while paused. Pause and Resume are counted, so
 * nested pauses need matching resumes.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

namespace Garvaren.Core
{
    public class TimeKeeper
    {
        public class UpdateEvent : UnityEvent<float> { }

        /// <summary>
        /// Fires only on an actual change, with the keeper's own old and new scale, not the
        /// combined scale.
        /// </summary>
        public Action<float, float> OnChangeTimeScale; // before, after

        private TimeKeeper _parent;
        [NonSerialized]
        private UpdateEvent _onUpdate = new UpdateEvent();
        private float _deltaTime;
        private float _timeScale = 1f;
        private int _pauseCount = 0;
        private double _elapsed;

        public TimeKeeper()
        {   
        }

        public TimeKeeper(TimeKeeper parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// 経過時間を乗算するための係数。
        /// 親がいる場合は親の係数も乗じる。
        /// </summary>
        public float TimeScale
        {
            // For example, own scale 2 under a parent at 0.5 gives 1. A paused parent gives 0 here
            // even though this keeper's IsStopped stays false.
            get 
            {   
                if( IsStopped ) return 0f;
                return _timeScale * (_parent == null ? 1f : _parent.TimeScale); 
            }
            set
            {
                if( _timeScale != value ) OnChangeTimeScale?.Invoke(_timeScale, value);
                _timeScale = value;
            }
        }

        /// <summary>
        /// フレームレートと係数を乗じた経過時間。
        /// </summary>
        public float DeltaTime
        {
            get { return _deltaTime; }
        }

        /// <summary>
        /// 停止状態ならtrue。
        /// </summary>
        public bool IsStopped
        {
            get { return _pauseCount > 0; }
        }

        /// <summary>
        /// ゲーム起動からの経過時間(s)。ポーズ中は加算されない。
        /// </summary>
        public double Elapsed
        {
            get { return _elapsed; }
        }

        /// <summary>
        /// 毎フレームの経過時間に係数を乗じた値が通知される。
        /// </summary>
        public UpdateEvent OnUpdate 
        {
            get { return _onUpdate; }
        }

        public void Update(float realtimeDelta)
        {
            _deltaTime = realtimeDelta * TimeScale;
            // Elapsed is a double so long sessions do not lose small per-frame increments.
            _elapsed += _deltaTime;
            _onUpdate.Invoke(_deltaTime);
        }

        /// <summary>
        /// 経過時間を停止します。
        /// 引き数のpath等使いません。デバッグ用に呼び出しからパスとかを取りたい場合にあると便利かもしれません。
        /// </summary>
        public void Pause([CallerFilePath] string filePath = "")
        {
            ++_pauseCount;
        }

        /// <summary>
        /// 経過時間を再開します。複数回呼ばれた場合は内部的にスタックされていて、スタックすべてが而解除されると開始されます。
        /// </summary>
        public void Resume([CallerFilePath] string filePath = "")
        {
            --_pauseCount;
            // Extra Resume calls are clamped at zero, so they do not offset a later Pause.
            if( _pauseCount < 0 ) _pauseCount = 0;
        }
    }
}
