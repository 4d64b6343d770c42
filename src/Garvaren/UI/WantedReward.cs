/*
 * Shows a wanted-bounty payout screen. Initialize fills in the target's name, the bounty and the
 * current gold, and starts loading the target's picture. MenuStart waits for that load, then Open
 * runs a chain of four direction states: menu-in, counting the bounty down into the gold display,
 * stamp, and menu-out. Each state runs one of this class's private IEnumerator methods, and its
 * OnEndDirection closes that step. In this class, gold is credited to GameManager only in
 * CountUpState.OnEndDirection, so until then the count is display only. Skip acts only after Open
 * has set IsStarted, and the finish callback sets IsFinished and deactivates the object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dogs.Core;
using Dogs.Master;
using Garvaren.Core;
using Garvaren.Library;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Garvaren.UI
{
    public class WantedReward : MenuSequenceBase
    {
        [SerializeField]
        private GameObject _wanted_reward;


        /// <summary>
        /// Stamp graphic, turned on at the start of Stamp and off again by
        /// StampState.OnEndDirection.
        /// </summary>
        [SerializeField]
        private GameObject _stamp;

        /// <summary>
        /// Glow shown while the count runs: CountUp switches it on and CountUpState.OnEndDirection
        /// switches it off.
        /// </summary>
        [SerializeField]
        private GameObject _moneyGlow;


        /// <summary>
        /// Panel animator driven by the MenuIn, Idle, MenuOut and Inactive triggers; WaitEndAnim
        /// reads its layer 0.
        /// </summary>
        [SerializeField]
        private Animator _anim_main;

        /// <summary>
        /// Stamp animator; Stamp waits on its Wanted_StampOn state, so that state name must exist
        /// in its controller.
        /// </summary>
        [SerializeField]
        private Animator _anim_stamp;


        /// <summary>
        /// Remaining bounty, formatted with thousands separators and a G suffix, counting down to 0
        /// G.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _text_reward;

        /// <summary>
        /// Player gold, counting up from GameManager.Gold toward GameManager.Gold plus the bounty.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI _text_money;

        [SerializeField]
        private TextMeshProUGUI _text_name;

        /// <summary>
        /// Hidden while the sprite loads and shown again in the load callback, even when no sprite
        /// came back.
        /// </summary>
        [SerializeField]
        private Image _image_enemy;

        /// <summary>
        /// These are scaled seconds, because WaitForSeconds follows Time.timeScale; this wait
        /// starts once the MenuIn animation has played through.
        /// </summary>
        [SerializeField]
        [Header("メニューINから演出がはじまるまでの時間")]
        private float _wait_second_01 = 3.5f;
        /// <summary>
        /// Waited after the count finishes, before the chain moves on to the stamp.
        /// </summary>
        [SerializeField]
        [Header("スタンプが押されるまでの時間")]
        private float _wait_second_02 = 3.5f;
        /// <summary>
        /// Waited after the Wanted_StampOn animation has played through.
        /// </summary>
        [SerializeField]
        [Header("スタンプが押されてから、演出が終了するまでの時間")]
        private float _wait_second_03 = 1f;
        /// <summary>
        /// Target length of the count; CountUp turns it into a frame count using the current frame
        /// rate.
        /// </summary>
        [SerializeField]
        [Header("お金カウントダウン時間")]
        private float _count_down_second = 1.5f;



        /// <summary>演出終了</summary>
        public bool IsFinished { get; private set; }
        /// <summary>演出開始</summary>
        public bool IsStarted { get; private set; }
        /// <summary>ロード終了</summary>
        public bool IsLoaded { get; private set; }



        /// <summary>
        /// Bounty from the wanted master; it stays 0 when there is no wanted id or the id is not in
        /// the master.
        /// </summary>
        private int _prizeMoney;

        /// <summary>
        /// Running total added frame by frame in CountUp; used only to build the gold text.
        /// </summary>
        private int _getMoney;



        /// <summary>
        /// Runs the chain built in Open; Skip calls its NextState.
        /// </summary>
        [SerializeField]
        private DirectionStateMachine _stateMachine;



        /// <summary>
        /// 指定したアニメーターの特定のステートまで待つ
        /// </summary>
        private IEnumerator WaitEndAnim(Animator anim, string state_name)
        {
            // First wait for layer 0 to enter the named state, so the time of the state that was
            // playing when the trigger was set is not read.
            while(anim.GetCurrentAnimatorStateInfo(0).IsName(state_name) == false)
            {
                yield return 0;
            }
            // Then wait until normalizedTime reaches 1, meaning the state has played through once.
            while(anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                yield return 0;
            }
        }



        private IEnumerator MenuFadeIn()
        {
            Singleton<SoundManager>.Instance.PlaySe("RESULT", SoundManager.SeType.COMMON);
            _anim_main.SetTrigger("MenuIn");
            yield return WaitEndAnim(_anim_main, "MenuIn");
            yield return new WaitForSeconds(_wait_second_01);
        }

        private IEnumerator CountUp()
        {
            int count_down_frame = 0;
            // Frames per second from the last frame's unscaled length. For example, 1 / 0.0167 ≈
            // 60, so 1.5 s gives 90 frames.
            float f = 1.0f / Time.unscaledDeltaTime;
            count_down_frame = Mathf.RoundToInt(_count_down_second * f);
            // Fallback when rounding gives 0, which keeps the division below away from zero.
            if(count_down_frame == 0)
            {
                count_down_frame = 60;
            }

            // Integer division drops the remainder. For example, 1,000 G over 90 frames gives 11
            // per frame and 990 in the loop; the last 10 appear only in the final texts.
            int money_per_frame = _prizeMoney / count_down_frame;
            int prizeMoneyDirection = _prizeMoney;

            _moneyGlow.SetActive(true);
            Singleton<SoundManager>.Instance.PlaySe("GOLD_COUNT_UP", SoundManager.SeType.COMMON);
            //money up
            for(int frame = 0;frame < count_down_frame;frame++)
            {
                _getMoney += money_per_frame;
                prizeMoneyDirection -= money_per_frame;
                // GameManager.Gold is not changed yet, so the shown gold is its current value plus
                // what has been counted so far.
                _text_money.text = (Dogs.Core.GameManager.Gold + _getMoney).ToString();
                _text_reward.text = $"{prizeMoneyDirection:#,0} G";
                yield return null;
            }
            // Snap to the exact totals to cover the remainder lost to integer division.
            _text_money.text = (Dogs.Core.GameManager.Gold + _prizeMoney).ToString();
            _text_reward.text = $"{0:#,0} G";
            yield return new WaitForSeconds(_wait_second_02);
        }

        /// <summary>
        /// Base for the four steps; it holds the owning screen, so the nested states can reach its
        /// private fields in their end hooks.
        /// </summary>
        public abstract class WantedDirectionState : DirectionState
        {
            protected WantedReward _wantedReward;
            public WantedDirectionState(WantedReward wantedReward, Func<IEnumerator> coroutine) : base(coroutine)
            {
                _wantedReward = wantedReward;
            }

        }
        public class MenuInState : WantedDirectionState
        {
            public MenuInState(WantedReward wantedReward, Func<IEnumerator> coroutine) : base(wantedReward, coroutine) { }
            /// <summary>
            /// Moves the panel animator to Idle once the menu-in step ends.
            /// </summary>
            public override void OnEndDirection()
            {
                _wantedReward._anim_main.SetTrigger("Idle");
            }
            public override void OnStartDirection()
            {
            }
        }
        public class CountUpState : WantedDirectionState
        {
            public CountUpState(WantedReward wantedReward, Func<IEnumerator> coroutine) : base(wantedReward, coroutine) { }
            /// <summary>
            /// Stops the count sound and writes the same final texts CountUp ends with, so a step
            /// cut short ends on the same display. It then credits the bounty and hides the glow.
            /// The gold text is written before AddGold because the text adds the bounty to
            /// GameManager.Gold itself.
            /// </summary>
            public override void OnEndDirection()
            {
                Singleton<SoundManager>.Instance.StopSe("GOLD_COUNT_UP");
                _wantedReward._text_money.text = (GameManager.Gold + _wantedReward._prizeMoney).ToString();
                _wantedReward._text_reward.text = $"{0:#,0} G";
                GameManager.AddGold(_wantedReward._prizeMoney);
                _wantedReward._moneyGlow.SetActive(false);
            }
            public override void OnStartDirection()
            {
            }
        }
        public class StampState : WantedDirectionState
        {
            public StampState(WantedReward wantedReward, Func<IEnumerator> coroutine) : base(wantedReward, coroutine) { }
            public override void OnEndDirection()
            {
                _wantedReward._stamp.SetActive(false);
            }
            public override void OnStartDirection()
            {
            }
        }
        public class MenuOutState : WantedDirectionState
        {
            public MenuOutState(WantedReward wantedReward, Func<IEnumerator> coroutine) : base(wantedReward, coroutine) { }
            /// <summary>
            /// Sends the Inactive trigger after the menu-out step.
            /// </summary>
            public override void OnEndDirection()
            {
                _wantedReward._anim_main.SetTrigger("Inactive");
            }
            public override void OnStartDirection()
            {
            }
        }



        private IEnumerator Stamp()
        {
            _stamp.SetActive(true);
            Singleton<SoundManager>.Instance.PlaySe("WANTED_PAID", SoundManager.SeType.COMMON);
            yield return WaitEndAnim(_anim_stamp, "Wanted_StampOn");
            yield return new WaitForSeconds(_wait_second_03);
        }

        private IEnumerator MenuFadeOut()
        {
            _anim_main.SetTrigger("MenuOut");
            yield return WaitEndAnim(_anim_main, "MenuOut");
        }

        /// <summary>
        /// Resets the flags and the bounty. With no wanted id or no master entry it returns early
        /// with IsLoaded set, so WaitImageLoading does not wait on a load that never starts; the
        /// texts and picture keep their previous contents in that case.
        /// </summary>
        public void Initialize(string wantedId)
        {
            IsStarted = false;
            IsLoaded = false;
            IsFinished = false;
            _prizeMoney = 0;

            // 指名手配に関係ない敵
            if(string.IsNullOrEmpty(wantedId))
            {
                IsLoaded = true;
                return;
            }

            // テスト対応
            if(!MasterManager.Wanteds.Dict.ContainsKey(wantedId))
            {
                Debug.LogWarning("Not Found MasterManager.Wanteds:" + wantedId);
                IsLoaded = true;
                return;
            }

            // MmWanted
            MmWanted.Param wanted_param = MasterManager.Wanteds.Find(wantedId);
            // MmEnemy
            MmEnemy.Param enemy_param = MasterManager.Enemies.Find(wantedId);

            _text_name.text = enemy_param.Name;
            _prizeMoney = wanted_param.PrizeMoney;
            _text_money.text = GameManager.Gold.ToString();
            _text_reward.text = $"{_prizeMoney:#,0} G";


            // エネミー画像の設定
            string path = "IMG_WANTED_" + wanted_param.EnemyId;
            _image_enemy.gameObject.SetActive(false);
            // IsLoaded is set in the callback whether or not a sprite arrived, so a missing image
            // does not stall WaitImageLoading; SetNativeSize sizes the Image to the new sprite.
            AssetUtils.LoadAsset<Sprite>(path, (sprite) => {
                if(sprite != null)
                {
                    _image_enemy.sprite = sprite;
                    _image_enemy.SetNativeSize();
                }
                IsLoaded = true;
                _image_enemy.gameObject.SetActive(true);
            }, false, true);

        }

        /// <summary>
        /// Builds the four states anew on each call and links them in the order menu-in, count-up,
        /// stamp, menu-out; MenuOutState is given no next state.
        /// </summary>
        public void Open()
        {
            IsStarted = true;

            MenuInState menu_in = new MenuInState(this, MenuFadeIn);
            CountUpState count_up = new CountUpState(this, CountUp);
            StampState stamp = new StampState(this, Stamp);
            MenuOutState menu_out = new MenuOutState(this, MenuFadeOut);

            menu_in.nextState = count_up;
            count_up.nextState = stamp;
            stamp.nextState = menu_out;

            _stateMachine.StartStateMachine(menu_in, () => {
                IsFinished = true;
                gameObject.SetActive(false);
            });
        }

        public void Skip()
        {
            // Before Open there is no chain to advance, so the call is ignored.
            if(!IsStarted)
            {
                return;
            }

            _stateMachine.NextState();
        }


        /// <summary>
        /// Polls once per frame until Initialize's load has finished, then starts the chain and
        /// only then lets MenuManager advance this menu's sequence.
        /// </summary>
        private IEnumerator WaitImageLoading()
        {
            while(IsLoaded == false)
            {
                yield return null;
            }

            Open();

            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuInitualize()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
        }

        /// <summary>
        /// Unlike the other hooks, this one does not call MenuSequenceNext itself; WaitImageLoading
        /// does that once the picture is ready.
        /// </summary>
        public override void MenuStart()
        {
            StartCoroutine(WaitImageLoading());
        }

        public override void MenuIn()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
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
    }
}
