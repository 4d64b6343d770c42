/*
 * Shows the active character's name, level, icon and gold on a menu HUD, and turns a change in
 * gold into a short count-up animation. MenuInitualize builds a two-state inner machine and fills
 * every field at once. MenuUpdate then polls GameManager each frame and stores the current gold in
 * _bufferGold before it ticks the machine. WaitState starts a count whenever _gold and _bufferGold
 * disagree, and CountState steps the shown number toward the new _gold. When CountState leaves, it
 * writes the exact value and plays a sound.
 */
using Dogs.Character;
using Dogs.Core;
using Garvaren.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// キャンプステータスHUDコントローラーです
    /// </summary>
    public class CampStatusHudController : MenuSequenceBase
    {
        /// <summary>
        /// どのステートであるか
        /// </summary>
        public enum GoldCountState
        {
            /// <summary>
            /// These values also serve as state IDs, because WaitState and CountState store them in
            /// StateID.
            /// </summary>
            WAIT,
            COUT_UP,
        }

        /// <summary>
        /// プレイヤーの名前です
        /// </summary>
        [SerializeField] private MenuText _playerName;

        /// <summary>
        /// プレイヤーの所持金です
        /// </summary>
        [SerializeField] private MenuText _goldText;

        /// <summary>
        /// プレイヤーのレベルです
        /// </summary>
        [SerializeField] private MenuText _lv;

        /// <summary>
        /// プレイヤーのアイコンです
        /// </summary>
        [SerializeField] private Image _playerIcon;

        /// <summary>
        /// This is optional; when it is unassigned, the icon is never changed.
        /// </summary>
        [SerializeField] private CharcterSprites _charcterSprites;

        /// <summary>
        /// NormalModeかHardCoreModeのどっちで動いてるか
        /// </summary>
        [SerializeField] private GameObject _hardCoreModePanel;

        /// <summary>
        /// ステートマネージャーです
        /// </summary>
        private UIInnerStateMachine _stateMachine;

        /// <summary>
        /// 待機ステートです
        /// </summary>
        private WaitState _waitState;

        /// <summary>
        /// カウントアップステートです
        /// </summary>
        private CountState _countState;

        /// <summary>
        /// どこからでも値が入るように
        /// </summary>
        private int _gold = -1;

        /// <summary>
        /// レベル(こっちも)
        /// </summary>
        private int previousLv = -1;

        /// <summary>
        /// ゴールドの待機用変数
        /// </summary>
        private int _bufferGold = -1;

        /// <summary>
        /// 値段上昇時にかかる時間
        /// </summary>
        [SerializeField] private float countTime = 1;

        /// <summary>
        /// 名前の更新用変数
        /// </summary>
        private string _previousCharacterId = null;


        /// <summary>
        /// 名前データの更新
        /// </summary>
        /// <param name="characterId"></param>
        public void UpdatePlayerName(string characterId)
        {
            // Comparing with the last id keeps the name lookup from running every frame; because
            // _previousCharacterId starts null, the first non-null id always gets through.
            if (characterId == _previousCharacterId)
                return;

            _previousCharacterId = characterId;
            _playerName.text = UiUtils.GetCharacterName(characterId);
        }

        /// <summary>
        ///  金を更新
        /// </summary>
        /// <param name="gold"></param>
        public void UpdateGold(int gold)
        {
            // _gold starts at -1, so the first real amount gets through; setting _bufferGold as
            // well means WaitState sees no gap, so this path shows the value without a count-up.
            if (gold == _gold)
                return;

            _gold = gold;
            _bufferGold = gold;
            SetGoldText(gold);
        }

        /// <summary>
        /// 金表示用の更新
        /// </summary>
        /// <param name="gold"></param>
        public void SetGoldText(int gold)
        {
            // Only the display changes here; CountState calls this with in-between values while
            // _gold already holds the target.
            _goldText.text = gold.ToString();
        }


        /// <summary>
        /// アイコンの更新
        /// </summary>
        /// <param name="sprite"></param>
        public void UpdatePlayerIcon(Sprite sprite)
        {
            // A null sprite leaves the current icon in place instead of blanking it.
            if (sprite == null)
                return;

            _playerIcon.sprite = sprite;
        }

        /// <summary>
        /// レベルの更新
        /// </summary>
        /// <param name="lv"></param>
        public void UpdateLv(int lv)
        {
            // previousLv starts at -1, so the first real level is always written.
            if (lv == previousLv)
                return;

            previousLv = lv;
            _lv.text = lv.ToString();
        }

        /// <summary>
        /// ゴールド表示ステート切り替え
        /// </summary>
        /// <param name="state"></param>
        private void ChangeState(GoldCountState state)
        {
            switch (state)
            {
                case GoldCountState.WAIT:
                    _stateMachine.ChangeState(_waitState);
                    break;
                case GoldCountState.COUT_UP:
                    _stateMachine.ChangeState(_countState);
                    break;
            }
        }

        /// <summary>
        /// UIの初期化
        /// </summary>
        public override void MenuInitualize()
        {
            _waitState = new WaitState(this);
            _countState = new CountState(this);
            _stateMachine = new UIInnerStateMachine(_waitState);

            // The state machine is built first, so MenuUpdate has one even when the game is not
            // ready or no character is active here.
            if (GameManager.IsReady() is false)
                return;
            var activePc = GameManager.GetActivePc();
            if (activePc is null)
                return;
            UpdatePlayerName(activePc.CharacterId);
            // UpdateGold shows the amount directly, so opening the HUD does not animate. When the
            // early returns above fire, _gold stays -1 and the first ready MenuUpdate counts up
            // from -1 instead.
            UpdateGold(GameManager.Gold);
            UpdateLv(activePc.Level);

            // With no sprite table the icon is skipped; the hard-core panel is still set.
            if (_charcterSprites != null)
            {
                var icon = _charcterSprites.GetCharacterSprite(activePc.CharacterId);
                if (icon != null)
                {
                    UpdatePlayerIcon(icon);
                }
            }

            // The panel follows this flag: zero hides it and any other value shows it. It is set
            // only here, so a later change to the flag does not appear until MenuInitualize runs
            // again.
            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") == 0)
            {
                _hardCoreModePanel.SetActive(false);
            }
            else
            {
                _hardCoreModePanel.SetActive(true);
            }
        }

        /// <summary>
        /// This does nothing, and unlike the other lifecycle overrides it does not call
        /// MenuSequenceNext.
        /// </summary>
        public override void MenuStartWait()
        {
        }

        /// <summary>
        /// This and the lifecycle steps below do no work of their own and call MenuSequenceNext at
        /// once.
        /// </summary>
        public override void MenuStart()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuIn()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            // This runs every frame, and nothing updates until the game is ready and a character
            // is active.
            if (GameManager.IsReady() is false)
                return;
            var activePc = GameManager.GetActivePc();
            if (activePc is null)
                return;

            UpdatePlayerName(activePc.CharacterId);
            // _bufferGold is refreshed before the machine ticks, so the current state compares
            // against this frame's gold.
            _bufferGold = GameManager.Gold;
            _stateMachine.StateMachineUpdate();
            UpdateLv(activePc.Level);

            if (_charcterSprites == null)
                return;
            // The sprite is looked up and reassigned every frame; only a null result is skipped.
            var icon = _charcterSprites.GetCharacterSprite(activePc.CharacterId);
            if (icon != null)
            {
                UpdatePlayerIcon(icon);
            }
        }

        public override void MenuEnd()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuFinish()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// 待機中用ステート
        /// </summary>
        public class WaitState : UIInnerStateBase<CampStatusHudController>
        {
            public WaitState(CampStatusHudController campStatusHud) : base(campStatusHud)
            {
                StateID = (int)GoldCountState.WAIT;
            }

            public override void OnStateEnter()
            {
            }

            public override void OnStateExit()
            {
            }

            public override void StateUpdate()
            {
                if (GameManager.IsReady() is true)
                {
                    // This reads the amount again; after MenuUpdate has already done so, it
                    // changes nothing.
                    Menu._bufferGold = GameManager.Gold;
                }

                // Any difference, whether up or down, starts a count-up toward the new amount.
                if (Menu._gold != Menu._bufferGold)
                {
                    Menu.ChangeState(GoldCountState.COUT_UP);
                }
            }
        }

        /// <summary>
        /// カウントアップ中用ステート
        /// </summary>
        public class CountState : UIInnerStateBase<CampStatusHudController>
        {
            /// <summary>
            /// 1フレームごとの数表示変化量
            /// </summary>
            private int deltaCount;

            /// <summary>
            /// 仮のゴールド
            /// </summary>
            private int tempGold;

            public CountState(CampStatusHudController campStatusHud) : base(campStatusHud)
            {
                StateID = (int)GoldCountState.COUT_UP;
            }

            public override void OnStateEnter()
            {
                // Counting starts from the last settled value, and _gold then jumps to the target
                // below. From here on, _gold holds the final amount and tempGold holds the shown
                // one.
                tempGold = Menu._gold;
                var differenceGold = (float)(Menu._bufferGold - Menu._gold);
                // The per-frame step is the gap divided by countTime, times the entry frame's
                // unscaled delta, rounded up. For example, 100 to 400 with countTime 1 and a delta
                // of 0.016 gives ceil(4.8) = 5, which takes about 60 frames. A drop of 300 gives
                // ceil(-4.8) = -4, and a drop of 10 gives ceil(-0.16) = 0. With a step of 0,
                // StateUpdate goes straight back to waiting.
                deltaCount = Mathf.CeilToInt(differenceGold / Menu.countTime * Time.unscaledDeltaTime);

                Menu._gold = Menu._bufferGold;

                SoundManager.Instance.PlaySe("GOLD_COUNT_UP", SoundManager.SeType.COMMON);
            }

            public override void OnStateExit()
            {
                // This writes the exact target, which covers what the fixed step cannot land on.
                // For example, from 100 to 403 with steps of 5, 400 is the last step shown, and
                // 403 is written here.
                Menu.SetGoldText(Menu._gold);

                SoundManager.Instance.PlaySe("BUY_OR_SELL", SoundManager.SeType.COMMON);
            }

            public override void StateUpdate()
            {
                // MenuUpdate has put a new amount into _bufferGold mid-count, so count-up is
                // requested again instead of continuing toward the old target.
                if (Menu._gold != Menu._bufferGold)
                {
                    Menu.ChangeState(GoldCountState.COUT_UP);
                    return;
                }

                var nextGold = tempGold + deltaCount;
                // A step is shown only while it stays on the near side of the target. The first
                // step that would pass the target, or a zero step on a drop, ends the count.
                if (deltaCount >= 0 && nextGold <= Menu._gold || deltaCount < 0 && nextGold >= Menu._gold)
                {
                    Menu.SetGoldText(nextGold);
                    tempGold = nextGold;
                    return;
                }

                Menu.ChangeState(GoldCountState.WAIT);
            }
        }
    }
}
