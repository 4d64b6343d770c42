/*
 * Runs a chain of direction states one at a time on this MonoBehaviour, where each state's
 * coroutine plays and the machine then moves to that state's nextState. StartStateMachine stores
 * the end callback, clears IsFinish and enters the first state. Every change ends the old state,
 * stops the running wrapper coroutine and starts the new one. Reaching a null nextState ends the
 * chain: the current state is cleared, IsFinish is set and the callback fires. NextState can also
 * be called from outside to skip ahead.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Garvaren
{
    namespace UI
    {
        public class DirectionStateMachine : MonoBehaviour
        {
            private DirectionState _state;

            private Coroutine currentCoroutine = null;

            public Action _onDirectionEnd;

            public bool IsFinish { get; private set; }
            
            /// <summary>
            /// ステートマシンスタート
            /// </summary>
            public void StartStateMachine(DirectionState state, Action onDirectionEnd)
            {
                _onDirectionEnd = onDirectionEnd;
                IsFinish = false;
                ChangeState(state);
            }


            /// <summary>
            /// 次のステートへ
            /// </summary>
            public void NextState()
            {
                if (_state != null)
                {
                    ChangeState(_state.nextState);
                }
            }

            /// <summary>
            /// ステートチェンジ
            /// </summary>
            private void ChangeState(DirectionState newState)
            {
                // The outgoing state gets OnEndDirection before the new state gets
                // OnStartDirection, so the two never overlap.
                _state?.OnEndDirection();

                // Stopping the wrapper keeps a skipped state's coroutine from reaching its own
                // NextState call later, which would advance the chain a second time.
                if (currentCoroutine != null)
                {
                    StopCoroutine(currentCoroutine);
                }

                if (newState == null)
                {
                    IsFinish = true;
                    _state = null;
                    _onDirectionEnd?.Invoke();
                    return;
                }

                _state = newState;
                newState.OnStartDirection();
                currentCoroutine = StartCoroutine(InnerCoroutine());
            }

            /// <summary>
            /// コルーチンラッパー
            /// </summary>
            IEnumerator InnerCoroutine()
            {
                // Unity runs the returned enumerator as a nested coroutine, so NextState is only
                // reached after the state's coroutine completes.
                yield return _state.Coroutine();
                NextState();
            }
        }

        /// <summary>
        /// 演出基底ステート
        /// </summary>
        public abstract class DirectionState
        {
            public DirectionState nextState;

            public abstract void OnStartDirection();
            public abstract void OnEndDirection();

            /// <summary>
            /// This is a factory rather than an enumerator, so each entry into the state calls it
            /// and gets a fresh enumerator.
            /// </summary>
            public Func<IEnumerator> Coroutine { get; private set; } 

            public DirectionState(Func<IEnumerator> coroutine)
            {
                Coroutine = coroutine;
            }
        }
    }
}
