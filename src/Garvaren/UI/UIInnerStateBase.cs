namespace Garvaren.UI
{
    /// <summary>
    /// 画面内ステートの基底クラス
    /// </summary>
    public abstract class StateBase
    {
        /// <summary>
        /// ステート開始時に実行
        /// </summary>
        public abstract void OnStateEnter();

        /// <summary>
        /// 毎フレーム実行
        /// </summary>
        public abstract void StateUpdate();

        /// <summary>
        /// ステート終了時に実行
        /// </summary>
        public abstract void OnStateExit();

        /// <summary>
        /// ステートのID
        /// </summary>
        public int StateID { get; protected set; }
    }

    /// <summary>
    /// WatchAndStateデザインパターンのステートの基底クラス
    /// </summary>
    /// <typeparam name="T">親のメニューシーケンスの型</typeparam>
    public abstract class UIInnerStateBase<T> : StateBase where T : MenuSequenceBase
    {
        /// <summary>
        /// 親のメニューシーケンス
        /// </summary>
        public T Menu { get; protected set; }

        // コンストラクタで親のメニューシーケンスを設定する
        public UIInnerStateBase(T menu)
        {
            // The menu is fixed at construction and only subclasses can replace it, so a state is
            // tied to one parent sequence for its whole life.
            Menu = menu;
        }
    }
}
