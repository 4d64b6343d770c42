/*
 * Shows the player's dodge cooldown on a HUD gauge, driven by a two-state inner machine: loaded,
 * where a dodge is possible, and loading, where it is cooling down. Initialize builds both states
 * once and starts the machine in loaded. StatusUpdate, called by the owner, first finds the
 * DogBrain on player object 0 and then ticks the machine. The states are nested classes, so they
 * read the controller's private gauge, icon and brain directly and switch through ChangeState
 * using the enum.
 */
using Dogs.Character;
using Dogs.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    public class DodgeGaugeController : MonoBehaviour
    {
        #region InspectorValues

        /// <summary>
        /// 表示用ゲージ
        /// </summary>
        [SerializeField]
        private HudGaugeController _gaugeController;

        /// <summary>
        /// 無効系表示アイコン
        /// </summary>
        [SerializeField]
        private Image _disbaleIcon;
        
        #endregion

        /// <summary>
        /// Stays null until player object 0 exists. StatusUpdate fills it in.
        /// </summary>
        private DogBrain _playerBrain;
        private bool _initialized = false;

        private UIInnerStateMachine _stateMachine;

        /// <summary>
        /// 回避可能状態
        /// </summary>
        private LoadedState _loadedState;

        /// <summary>
        /// 回避クールダウン中状態
        /// </summary>
        private LoadingState _loadingState;
        
        public void Initialize()
        {
            _disbaleIcon.gameObject.SetActive(false);
            
            _loadedState = new LoadedState(this);
            _loadingState = new LoadingState(this);

            _stateMachine = new UIInnerStateMachine(_loadedState);
            
            _initialized = true;
        }

        /// <summary>
        /// 状態チェック
        /// </summary>
        public void StatusUpdate()
        {
            // プレイヤー憑依先が変わっているかチェック
            if (_playerBrain == null)
            {
                // Nullのままだったらリターンする(プレイヤー生成されてない)
                if (GameManager.GetPlayerGameObject(0) == null)
                {
                    return;
                }

                // プレイヤー再検索
                _playerBrain = GameManager.GetPlayerGameObject(0)?.GetComponent<DogBrain>();
                // Returns right after finding the brain, so the first state tick happens on the
                // next call.
                return;
            }

            // Keeps the machine from being ticked before Initialize has built it.
            if (!_initialized) return;
            
            _stateMachine.StateMachineUpdate();
        }
        
        /// <summary>
        /// Maps the enum to the two prebuilt state objects, so switching states creates nothing
        /// new.
        /// </summary>
        private void ChangeState(EquipmentGaugeState state)
        {
            switch (state)
            {
                case EquipmentGaugeState.LOADED:
                    _stateMachine.ChangeState(_loadedState);
                    break;
                case EquipmentGaugeState.LOADING:
                    _stateMachine.ChangeState(_loadingState);
                    break;
            }
        }
        
        /// <summary>
        /// ステートインナークラス用
        /// </summary>
        protected abstract class DodgeGaugeStateBase : StateBase
        {
            /// <summary>
            /// Each state keeps its controller so it can reach that controller's private fields.
            /// </summary>
            protected DodgeGaugeController _dodgeGaugeController;
        }
        
        /// <summary>
        /// 状態一覧
        /// </summary>
        protected enum EquipmentGaugeState : int
        {
            /// <summary>
            /// ロード済み状態
            /// </summary>
            LOADED,
            
            /// <summary>
            /// ロード中状態
            /// </summary>
            LOADING
        }
        
        /// <summary>
        /// 回避可能状態
        /// </summary>
        protected class LoadedState : DodgeGaugeStateBase
        {
            public LoadedState(DodgeGaugeController dodgeGaugeController)
            {
                _dodgeGaugeController = dodgeGaugeController;
            }

            public override void OnStateEnter()
            {
                // Each time a dodge becomes available, the gauge is reset to 0 and the disabled
                // icon is hidden.
                _dodgeGaugeController._gaugeController.UpdateValue(0);
                _dodgeGaugeController._disbaleIcon.gameObject.SetActive(false);
            }

            public override void OnStateExit() { }

            public override void StateUpdate()
            {
                // The state hands over to loading as soon as the brain reports that it cannot
                // dodge.
                if (!_dodgeGaugeController._playerBrain.CanDodge())
                {
                    _dodgeGaugeController.ChangeState(EquipmentGaugeState.LOADING);
                }
            }
        }

        /// <summary>
        /// 回避クールダウン中状態
        /// </summary>
        protected class LoadingState : DodgeGaugeStateBase
        {
            public LoadingState(DodgeGaugeController dodgeGaugeController)
            {
                _dodgeGaugeController = dodgeGaugeController;
            }

            public override void OnStateEnter()
            {
                // The disabled icon stays visible for the whole cooldown.
                _dodgeGaugeController._disbaleIcon.gameObject.SetActive(true);
            }

            public override void OnStateExit() { }

            public override void StateUpdate()
            {
                // The gauge follows the cooling progress on every tick. It is drawn before the
                // CanDodge check, and entering loaded then resets it to 0.
                _dodgeGaugeController._gaugeController.UpdateValue(
                    _dodgeGaugeController._playerBrain.GetDodgeCoolingProgress());
                if (_dodgeGaugeController._playerBrain.CanDodge())
                {
                    _dodgeGaugeController.ChangeState(EquipmentGaugeState.LOADED);
                }
            }
        }
    }
}
