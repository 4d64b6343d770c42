using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Core
{
    /// <summary>
    /// 時間管理クラス
    /// </summary>
    public class TimeKeeper
    {
        /// <summary> 時間倍率変更 </summary>
        public Action<float, float> OnChangeTimeScale;

        /// <summary>
        /// 更新処理用イベントクラス
        /// </summary>
        public class UpdateEvent : UnityEvent<float> { }

        /// <summary> 実時間更新イベント </summary>
        [NonSerialized]
        private UpdateEvent _onUpdate = new UpdateEvent();

        /// <summary> 親TimeKeeper かならず 現在の時間に同期する</summary>
        private TimeKeeper _parent = null;

        /// <summary> 時間倍率 </summary>
        private float _timeScale = 1f;

        /// <summary> 更新量 </summary>
        private float _deltaTime = 0f;

        /// <summary> 一時停止回数 </summary>
        private int _pauseCount = 0;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TimeKeeper()
        {
        }

        /// <summary>
        /// 親TimeKeeper指定付きコンストラクタ
        /// </summary>
        /// <param name="parent">親</param>
        public TimeKeeper(TimeKeeper parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// 時間の進む割合
        /// </summary>
        public float TimeScale
        {
            get
            {
                // A paused keeper reports 0, and the scale multiplies through the parent chain, so
                // pausing a parent stops every child.
                return IsStopped ? 0f : _timeScale * (_parent == null ? 1f : _parent.TimeScale);
            }

            set
            {
                // The listener receives old and new values before the new value is stored, and
                // only when it actually changes.
                if (_timeScale != value)
                {
                    OnChangeTimeScale?.Invoke(_timeScale, value);
                }

                _timeScale = value;
            }
        }

        /// <summary>
        /// 更新量
        /// </summary>
        public float DeltaTime
        {
            get
            {
                return _deltaTime;
            }
        }

        /// <summary>
        /// 一時停止フラグ
        /// </summary>
        public bool IsStopped
        {
            get
            {
                return _pauseCount > 0;
            }
        }

        /// <summary>
        /// 実時間更新イベント
        /// </summary>
        public UpdateEvent OnUpdate
        {
            get
            {
                return _onUpdate;
            }
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        /// <param name="realtimeDelta">実時間による経過時間</param>
        public void Update(float realtimeDelta)
        {
            // DeltaTime is recomputed on each Update; between calls it keeps the last value.
            _deltaTime = realtimeDelta * TimeScale;
            _onUpdate.Invoke(_deltaTime);
        }

        /// <summary>
        /// 一時停止処理
        /// </summary>
        public void Pause([System.Runtime.CompilerServices.CallerFilePath] string filePath = "")
        {
            // Pauses nest: each Pause needs a matching Resume before time runs again.
            _pauseCount++;
        }

        /// <summary>
        /// 一時停止解除処理
        /// </summary>
        public void Resume([System.Runtime.CompilerServices.CallerFilePath] string filePath = "")
        {
            _pauseCount--;
            // Extra Resume calls are clamped at zero so they cannot cancel a later Pause.
            if(_pauseCount < 0)
            {
                _pauseCount = 0;
            }
        }
    }
}
