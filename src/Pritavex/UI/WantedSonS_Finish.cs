/*
 * Plays the wanted reward screen and pays out the bounty. Open loads the Wanted_Reward prefab
 * under the screen-overlay canvas, fills it from master data and calls Init. Init sets the wanted
 * flag to 2, loads the enemy image and starts Exec. Exec plays the in animation and counts the
 * prize into the displayed gold over several frames. It then adds the prize to the player's gold
 * and an achievement total, and stamps the panel. It holds in Wait until the static Finish is
 * called, then plays the out animation and destroys itself. State is static, so only one screen is
 * tracked at a time.
 */
using System.Collections;
using Pritavex.Core;
using Pritavex.Library;
using Pritavex.Master;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI
{
    public class WantedSonS_Finish : MonoBehaviour
    {
        private enum State
        {
            None = 0,
            Preparation,
            Run,
            Wait,
            Finish,
            Done
        }

        private static WantedSonS_Finish _instance;

        [SerializeField] private GameObject _wanted_reward;
        [SerializeField] private GameObject _buttonGuide;
        [SerializeField] private GameObject _stamp;
        [SerializeField] private GameObject _moneyGlow;

        [SerializeField] private Animator _anim_main;
        [SerializeField] private Animator _anim_stamp;

        [SerializeField] private TextMeshProUGUI _text_reward;
        [SerializeField] private TextMeshProUGUI _text_money;
        [SerializeField] private TextMeshProUGUI _text_name;

        [SerializeField] private Image _image_enemy;

        [SerializeField] private float _wait_second_01 = 3.5f;
        [SerializeField] private float _wait_second_02 = 3.5f;
        /// <summary>
        /// Sets the payout per frame: the prize divided by this many frames, with a minimum of 1.
        /// </summary>
        [SerializeField] private int _count_down_frame = 60;
        [SerializeField] private int _pay_se_interval = 60;
        
        private MmWanted.Param _wanted;
        private MmEnemy.Param _enemy;

        private int _prizeMoney;
        private int _getMoney;
        
        private static State _state;

        private void Start()
        {   
        }
        private void Update(){}
        private void OnDestroy()
        {
            // Setting Done makes IsEnd report true once the object is gone.
            _state = State.Done;
            if(_instance) { _instance = null; }
        }
        private IEnumerator WaitEndAnim(Animator anim, string state_name)
        {
            while(!anim.GetCurrentAnimatorStateInfo(0).IsName(state_name)) { yield return 0; }
            while(anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) { yield return 0; }
        }
        private IEnumerator Exec()
        {
            _anim_main.SetTrigger("MenuIn");
            yield return StartCoroutine(WaitEndAnim(_anim_main, "MenuIn"));

            yield return new WaitForSeconds(_wait_second_01);

            // For a prize of 1000 over 60 frames, count is 16: 62 frames move 992, and a 63rd
            // moves the last 8. A prize below 60 gives count 1, so one gold moves per frame. A
            // prize of 0 skips the loop entirely.
            int count = Mathf.Max(1, _prizeMoney / _count_down_frame);

            _moneyGlow.SetActive(true);
            AkSoundEngine.PostEvent("Play_SE_WantedPAY", CamController.Instance.Camera.gameObject);
            for (int frame = 0; _prizeMoney > 0; ++frame)
            {
                if (_prizeMoney >= count)
                {
                    _getMoney += count;
                    _prizeMoney -= count;
                }
                else
                {
                    _getMoney += _prizeMoney;
                    _prizeMoney = 0;
                }

                // The display adds the amount paid so far to the current gold. The gold itself is
                // added only after the loop.
                _text_money.text = (GameManager.Instance.Gold + _getMoney).ToString();

                _text_reward.text = string.Format("{0:#,0} G", _prizeMoney);

                yield return null;
            }
            _moneyGlow.SetActive(false);
            AkSoundEngine.PostEvent("Stop_SE_WantedPAY", CamController.Instance.Camera.gameObject);

            // Gold and the achievement total are updated with the full paid amount in one step,
            // after the count-up finishes.
            GameManager.Instance.AddGold(_getMoney);

            int total = GameManager.Instance.GetIntegerFlag("SF_ACHIEVEMENT_TOTAL_WANTED_REWARD");
            total += _getMoney;
            GameManager.Instance.SetFlag("SF_ACHIEVEMENT_TOTAL_WANTED_REWARD", total);

            yield return new WaitForSeconds(_wait_second_02);
            
            _stamp.SetActive(true);
            AkSoundEngine.PostEvent("Play_SE_WantedPAID", CamController.Instance.Camera.gameObject);
            yield return StartCoroutine(WaitEndAnim(_anim_stamp, "Wanted_StampOn"));

            // Outside code calls Finish while the screen is in Wait, and IsWait reports this
            // state.
            _state = State.Wait;
            while(_state == State.Wait)
            {
                yield return null;
            }

            _anim_main.SetTrigger("MenuOut");
            yield return StartCoroutine(WaitEndAnim(_anim_main, "MenuOut"));
            Destroy(gameObject);
        }
        private void Init()
        {
            _text_name.text =_enemy.Name;

            _prizeMoney = _wanted.PrizeMoney;
            // The gold display starts at the current total, so the count-up begins from it.
            _text_money.text = GameManager.Instance.Gold.ToString();
            _text_reward.text = string.Format("{0:#,0} G", _prizeMoney);

            // This value 2 follows the 1 that WantedSonS_Entry sets for the same flag.
            GameManager.Instance.SetFlag(_wanted.FlagName, 2);

            string enemy_image_id = "IMG_WANTED_" + _wanted.EnemyId;
            // The image stays hidden until loading completes. If no sprite arrives, it is shown
            // with the sprite the prefab already had.
            _image_enemy.gameObject.SetActive(false);
            AssetUtils.LoadAsset<Sprite>(enemy_image_id, sprite =>
            {
                if (sprite != null)
                {
                    _image_enemy.sprite = sprite;
                    _image_enemy.SetNativeSize();
                }
                _image_enemy.gameObject.SetActive(true);
            }, false, true);

            StartCoroutine(Exec());
        }

        public static void Open(string wanted_enemy_id)
        {
            _state = State.Preparation;
            AssetUtils.LoadAsset<GameObject>("Wanted_Reward", prefab =>
            {
                var canvas = GameObject.Find("Canvas - ScreenOverlay");
                _instance = Object.Instantiate(prefab, canvas.transform).GetComponent<WantedSonS_Finish>();

                _instance._wanted = MasterManager.Instance.Wanteds.Find(wanted_enemy_id);
                _instance._enemy = MasterManager.Instance.Enemies.Find(wanted_enemy_id);
                _instance.Init();

                // Exec reaches Wait only after several yields, so setting Run here, after Init has
                // started Exec, does not overwrite Wait.
                _state = State.Run;
            }, false, true);
        }

        public static void Finish()
        {
            // Ignored unless the screen is waiting, so an early call cannot skip the payout or the
            // stamp.
            if(_instance != null && _state == State.Wait)
            {
                _state = State.Finish;
            }
        }
        public static bool IsWait()
        {
            return _state == State.Wait;
        }
        public static bool IsEnd()
        {
            switch(_state)
            {
                case State.None:        return true;
                case State.Preparation: return false;
                case State.Run:         return false;
                case State.Wait:        return false;
                case State.Finish:      return false;
                case State.Done:        return true;
                default:                return true;
            }
        }
    }
}
