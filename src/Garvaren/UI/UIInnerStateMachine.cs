/*
 * Holds a single current StateBase and swaps it, calling the old state's exit before the new
 * state's enter; the constructor enters the initial state immediately.
 */
namespace Garvaren.UI
{
    /// <summary>
    /// WatchAndStateデザインパターンの状態マシン
    /// </summary>
    public class UIInnerStateMachine
    {
        private StateBase _state;

        /// <summary>
        /// 初期状態をステートで伝える
        /// </summary>
        /// <param name="state">初期ステート</param>
        public UIInnerStateMachine(StateBase state)
        {
            ChangeState(state);
        }

        /// <summary>
        /// 状態遷移を行う
        /// </summary>
        /// <param name="newState">新しい状態</param>
        public void ChangeState(StateBase newState)
        {
            // A null state is ignored and the current state stays.
            if (newState == null) return;
            _state?.OnStateExit();
            _state = newState;
            newState.OnStateEnter();
        }

        /// <summary>
        /// 毎フレーム実行するUpdate処理
        /// </summary>
        public void StateMachineUpdate()
        {
            _state.StateUpdate();
        }

        /// <summary>
        /// 現在のステートを調べる
        /// </summary>
        /// <returns>現在のステートのID</returns>
        public int GetCurrentStateID()
        {
            // -1 means no state has been set, which happens only when the constructor was given
            // null.
            if (_state == null) return -1;
            return _state.StateID;
        }
    }
}
