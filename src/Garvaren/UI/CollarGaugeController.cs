/*
 * Drives the HUD gauge for the collar in one equipment slot of the active character, switching
 * between a ready look and a charging look. Initialize reads the slot, builds the two inner
 * states, and shows either the item or an empty-slot marker. StatusUpdate must then be called
 * regularly, because it rechecks the slot and ticks the state machine. SetEquipment picks the
 * starting state from the item's reloading flag, while the states themselves move on the brain's
 * rush power. Below 100 the gauge charges and fills; at 100 or more it is ready and the icon
 * pulses its alpha.
 */
using Dogs.Character;
using Dogs.Core;
using Dogs.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// 首輪のゲージコントローラー
    /// </summary>
    public class CollarGaugeController : MonoBehaviour
    {
        /// <summary>
        /// 首輪発動効果が無い時のカラー
        /// </summary>
        private static readonly Color _actionNameDisableColor = new Color(0.34117648f, 0.34117648f, 0.34117648f);

        /// <summary>
        /// プレイヤーキャラクターデータ
        /// </summary>
        private CharacterEntity _player;

        /// <summary>
        /// 初期化判定
        /// </summary>
        private bool _initialized = false;

        /// <summary>
        /// 首輪データ
        /// </summary>
        private ItemEntity _collar;

        /// <summary>
        /// プレイヤーの装備スロット
        /// </summary>
        private CharacterEntity.EquipSlot _slot;

        /// <summary>
        /// ゲージのベースとなる部分。
        /// </summary>
        [SerializeField] private Image _collarIcon;

        /// <summary>
        /// ゲージがリロード中であることを判別するための画像
        /// </summary>
        [SerializeField] private Image _disbaleIcon;

        /// <summary>
        /// 装備がない時に表示されるアイコン
        /// </summary>
        [SerializeField] private GameObject _noEquipTextRoot;

        /// <summary>
        /// ゲージの制御クラス
        /// </summary>
        [SerializeField] private HudGaugeController _gaugeController;

        /// <summary>
        /// 効果のテキスト
        /// </summary>
        [SerializeField] private MenuText _actionName;

        /// <summary>
        /// 効果のテキストを出したり消したりするためのルート
        /// </summary>
        [SerializeField] private GameObject _actionNameRoot;

        /// <summary>
        /// 現在のステート
        /// </summary>
        protected enum EquipmentGaugeState
        {
            LOADED,
            LOADING
        }

        /// <summary>
        /// ステートマネージャー
        /// </summary>
        private UIInnerStateMachine _stateMachine;

        /// <summary>
        /// ローテーション
        /// </summary>
        private LoadedState _loadedState;

        /// <summary>
        /// チャージ状態
        /// </summary>
        private LoadingState _loadingState;

        /// <summary>
        /// ダイヤル部分の最小透明度
        /// </summary>
        public float _minCollarIconAlpha;

        /// <summary>
        /// ダイヤル部分の振幅の大きさの倍率
        /// </summary>
        public float _amplitudeMagnification;

        /// <summary>
        /// 初期化
        /// スロット内の装備でアニメーションして表示
        /// </summary>
        public void Initialize(CharacterEntity.EquipSlot slot)
        {
            #region 仮置きコードたち

            // This assumes an active character exists; _player is kept and queried again on every
            // StatusUpdate.
            _player = GameManager.GetActivePc();
            _collar = _player.GetEquipment(slot, true);
            _slot = slot;

            // Both markers start hidden, and SetEquipment or SetNullEquipment then decides which
            // view is shown.
            _disbaleIcon.gameObject.SetActive(false);
            _noEquipTextRoot.SetActive(false);

            // The states are built here, so _minCollarIconAlpha must be set before Initialize
            // runs, because LoadedState fixes its amplitude from that value in its constructor.
            _loadedState = new LoadedState(this);
            _loadingState = new LoadingState(this);
            // The machine starts in the ready state; SetEquipment below moves it to charging if
            // the collar is reloading.
            _stateMachine = new UIInnerStateMachine(_loadedState);

            #endregion 仮置きコードたち

            #region ゲージ初期化

            if (_collar is null)
            {
                SetNullEquipment();
                return;
            }

            SetEquipment(_collar);

            #endregion ゲージ初期化
        }

        /// <summary>
        /// ゲージの状態更新処理
        /// </summary>
        public void StatusUpdate()
        {
            //ゲージ情報更新
            CheckCollar(_player.GetEquipment(_slot, true));

            // The machine ticks after the slot check, so a swapped collar is already reflected
            // when the state runs.
            _stateMachine.StateMachineUpdate();
        }

        /// <summary>
        /// ゲージの状態の切り替え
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
        /// 装備情報の比較
        /// </summary>
        /// <param name="collar"></param>
        private void CheckCollar(ItemEntity collar)
        {
            // Nothing is redrawn while the slot returns the same item by ==, so the current state
            // carries on. A swap or an unequip rebuilds the view and picks the state again.
            if (collar == _collar)
            {
                return;
            }
            else
            {
                if (collar is null)
                {
                    SetNullEquipment();
                    return;
                }

                SetEquipment(collar);
            }
        }

        /// <summary>
        /// 装備がない時の情報をセット
        /// </summary>
        private void SetNullEquipment()
        {
            // Clearing _collar makes both states return early from StateUpdate, so while the slot
            // is empty the icon does not pulse and the gauge never switches to charging.
            _collar = null;
            _collarIcon.gameObject.SetActive(false);
            _noEquipTextRoot.SetActive(true);
            _actionName.SetText(string.Empty);
            _actionNameRoot.SetActive(false);
            ChangeState(EquipmentGaugeState.LOADED);
        }

        /// <summary>
        /// プレイヤーの装備をもとに見た目を更新する
        /// </summary>
        private void SetEquipment(ItemEntity equipment)
        {
            _collar = equipment;
            _collarIcon.gameObject.SetActive(true);
            _noEquipTextRoot.SetActive(false);
            // Only the first mod names the action; with no mods, the name is blanked and its root
            // is hidden.
            if (equipment.Mods.Count > 0)
            {
                _actionName.SetText(equipment.Mods[0].MmMod.ModNamae);
                _actionNameRoot.SetActive(true);
            }
            else
            {
                _actionName.SetText(string.Empty);
                _actionNameRoot.SetActive(false);
            }

            // The entry state comes from the item's reloading flag; after that, transitions follow
            // rush power in the state updates.
            if (equipment.IsReloading())
            {
                ChangeState(EquipmentGaugeState.LOADING);
                return;
            }

            ChangeState(EquipmentGaugeState.LOADED);
        }

        #region 装備ゲージステート関連

        /// <summary>
        /// 装備ゲージステートの基底クラス
        /// </summary>
        protected abstract class EquipGaugeStateBase : StateBase
        {
            protected CollarGaugeController _collarGaugeController;
            /// <summary>
            /// The brain is cached per state instance, so each state fetches it on its own first
            /// update.
            /// </summary>
            protected DogBrain playerBrain;
        }

        /// <summary>
        /// ローテーションステート
        /// </summary>
        protected class LoadedState : EquipGaugeStateBase
        {
            /// <summary>
            /// 透明度の最小最大差
            /// </summary>
            private float _amplitude;

            public LoadedState(CollarGaugeController collarGaugeController)
            {
                _collarGaugeController = collarGaugeController;
                // _amplitude is computed once from the inspector value. For example, a minimum
                // alpha of 0.4 gives 0.6, so the pulse reaches 1.0 at the top of the sine.
                _amplitude = 1.0f - _collarGaugeController._minCollarIconAlpha;
            }

            public override void OnStateEnter()
            {
                _collarGaugeController._disbaleIcon.gameObject.SetActive(false);
                _collarGaugeController._gaugeController.UpdateValue(0, 1);
                _collarGaugeController._actionName.color = Color.white;
            }

            public override void OnStateExit()
            {
                //アルファの値を確実に1に
                float currentAlpha = 1;
                // Leaving mid-pulse would freeze the icon at a partial alpha, so it is put back to
                // fully opaque.
                Color tmpColor = _collarGaugeController._collarIcon.color;
                tmpColor.a = currentAlpha;
                _collarGaugeController._collarIcon.color = tmpColor;
            }

            public override void StateUpdate()
            {
                if (_collarGaugeController._collar == null)
                {
                    return;
                }

                if (playerBrain == null)
                {
                    // The brain is fetched lazily and the frame then returns, so the first update
                    // after fetching does no work. If the brain is not a DogBrain, the cast gives
                    // null and the fetch repeats every frame.
                    playerBrain = GameManager.GetActivePc().Brain as DogBrain;
                    return;
                }

                // Below 100 rush power the gauge goes to charging. The alpha below is not
                // written in that case.
                if (playerBrain.GetRushPower() < 100)
                {
                    _collarGaugeController.ChangeState(EquipmentGaugeState.LOADING);
                    return;
                }

                //透明度変更
                float currentAlpha = _collarGaugeController._minCollarIconAlpha +
                                     Mathf.Sin(Time.realtimeSinceStartup * _collarGaugeController._amplitudeMagnification) * _amplitude;

                // Only the alpha is replaced; the icon's color channels are kept.
                Color tmpColor = _collarGaugeController._collarIcon.color;
                tmpColor.a = currentAlpha;
                _collarGaugeController._collarIcon.color = tmpColor;
            }
        }

        /// <summary>
        /// チャージ中ステート
        /// </summary>
        protected class LoadingState : EquipGaugeStateBase
        {
            public LoadingState(CollarGaugeController collarGaugeController)
            {
                _collarGaugeController = collarGaugeController;
            }

            public override void OnStateEnter()
            {
                // The disable overlay and _actionNameDisableColor mark the charging look, and
                // LoadedState.OnStateEnter undoes both.
                _collarGaugeController._disbaleIcon.gameObject.SetActive(true);
                _collarGaugeController._actionName.color = _actionNameDisableColor;
            }

            public override void OnStateExit()
            {
            }

            public override void StateUpdate()
            {
                if (_collarGaugeController._collar == null)
                {
                    return;
                }

                if (playerBrain == null)
                {
                    playerBrain = GameManager.GetActivePc().Brain as DogBrain;
                    return;
                }

                // The gauge fills as rush power out of 100, so 40 draws 40 of 100. The value is
                // written before the check, so the frame that reaches 100 shows a full gauge
                // before the state switches.
                _collarGaugeController._gaugeController.UpdateValue(playerBrain.GetRushPower(), 100);
                if (playerBrain.GetRushPower() >= 100)
                {
                    _collarGaugeController.ChangeState(EquipmentGaugeState.LOADED);
                }
            }
        }

        #endregion 装備ゲージステート関連
    }
}
