/*
 * Animates one float property of the attached Projector's material. After the configured delay, it
 * lerps from the start value to the end value each frame using the system delta time. It runs
 * once, repeats, or goes back and forth.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Garvaren.Effect {

    [RequireComponent(typeof(Projector))]
    public class FX_ProjectorMaterialUpdater : MonoBehaviour {

        public enum LoopType {
            None,   // 1回きり
            Loop,   // ループ
            PingPong,   // 往復
        }
        
        [SerializeField]
        string _shaderFloatParameterName;

        // 最初の値
        [SerializeField]
        float _startValue;

        // 最後の値
        [SerializeField]
        float _endValue;

        // 処理が動き出すまでのディレイ
        [SerializeField]
        float _delay;

        // 処理時間
        [SerializeField]
        float _duration;

        // ループタイプ
        [SerializeField]
        LoopType _loopType;

        /// <summary>
        ///  キャッシュ
        /// </summary>
        Projector _projector;

        // Use this for initialization
        void Awake() {
            // Cached in Awake, which runs before the Start coroutine reads it.
            _projector = GetComponent<Projector>();
        }

        // Use this for initialization
        IEnumerator Start() {
            // ディレイ
            yield return new WaitForSeconds(_delay);
        
            // ディレイの後に処理するよ
            var time = 0.0f;
            var rate = 0.0f;
            do {
                yield return new WaitForEndOfFrame();

                // With a 2 s duration and 2.5 s elapsed, Loop gives Repeat 0.5 and rate 0.25,
                // while PingPong gives 1.5 and rate 0.75. None clamps time at the duration.
                switch(_loopType) {
                case LoopType.None:
                    // ループしない
                    time = Mathf.Clamp(time + Garvaren.Core.TimeManager.SystemTime.DeltaTime, 0, _duration);
                    rate = time / _duration;
                    break;
                case LoopType.Loop:
                    // ループさせる
                    time += Garvaren.Core.TimeManager.SystemTime.DeltaTime;
                    rate = Mathf.Repeat(time, _duration) / _duration;
                    break;
                case LoopType.PingPong:
                    time += Garvaren.Core.TimeManager.SystemTime.DeltaTime;
                    rate = Mathf.PingPong(time, _duration) / _duration;
                    break;
                }

                // 現在の値
                var currentValue = Mathf.Lerp(_startValue, _endValue, rate);
                Debug.Log(currentValue);

                // シェーダのフロートを更新する
                _projector.material.SetFloat(_shaderFloatParameterName, currentValue);

            }while((_loopType != LoopType.None) || (time < _duration));
        }
    }
}
