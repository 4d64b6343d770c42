/*
 * Plays the wanted-enemy entry banner. Open loads the Wanted_Entry prefab under the screen-overlay
 * canvas, fills it from the wanted and enemy master data, and starts Exec. Exec shows the effect
 * line, waits for DrawPanel to advance the static state, then shows the panel with a sound. It
 * then waits for Finish and destroys itself. State is static and shared, so only one banner is
 * tracked at a time. Outside code polls GetState or IsEnd, and OnDestroy sets Done, which IsEnd
 * reports as ended.
 */
using System.Collections;
using Pritavex.Core;
using Pritavex.Library;
using Pritavex.Master;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI
{
    public class WantedSonS_Entry : MonoBehaviour
    {
        public enum State
        {
            None = 0,
            Preparation,
            EffLine,
            DrawPanel,
            Finish,
            Done
        }

        private static WantedSonS_Entry _instance;

        [SerializeField] private GameObject _wanted_appear;
        [SerializeField] private GameObject _wanted_effline;

        [SerializeField] private Animator _anim_appear;
        [SerializeField] private Animator _anim_effline;

        [SerializeField] private TextMeshProUGUI _text_reward;
        [SerializeField] private TextMeshProUGUI _text_name;

        private MmWanted.Param _wanted;
        private MmEnemy.Param _enemy;

        /// <summary>
        /// Open sets Preparation before the async prefab load, so IsEnd returns false from the
        /// moment Open is called.
        /// </summary>
        private static State _state;

        private void Start()
        {   
        }
        private void Update(){}
        private void OnDestroy()
        {
            _state = State.Done;
            // Clearing the static instance makes later DrawPanel or Finish calls do nothing until
            // another Open.
            if(_instance) { _instance = null; }
        }
        private IEnumerator WaitEndAnim(Animator anim, string state_name)
        {
            // First waits for layer 0 to enter the named state, then for its normalized time to
            // reach 1, which is one full play of that state.
            while(!anim.GetCurrentAnimatorStateInfo(0).IsName(state_name)) { yield return 0; }
            while(anim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) { yield return 0; }
        }
        private IEnumerator Exec()
        {
            _wanted_effline.SetActive(true);
            while(_state == State.EffLine)
            {
                yield return null;
            }

            _wanted_appear.SetActive(true);
            AkSoundEngine.PostEvent("Play_SE_WantedIN", CamController.Instance.Camera.gameObject);
            // Finish moves DrawPanel to Finish, which ends this wait. After cleanup, OnDestroy
            // sets Done.
            while(_state == State.DrawPanel)
            {
                yield return null;
            }

            _wanted_appear.SetActive(false);
            _wanted_effline.SetActive(false);
            Object.Destroy(gameObject);
        }
        private void Init()
        {
            _text_name.text =_enemy.Name;
            // The #,0 format adds group separators and no decimals. For example, 12345 shows as
            // 12,345 G in a culture that uses commas.
            _text_reward.text = string.Format("{0:#,0} G", _wanted.PrizeMoney);
            
            // Sets the wanted flag to 1 only while it is still 0, so a higher value such as 2 is
            // kept.
            if(GameManager.Instance.GetIntegerFlag(_wanted.FlagName) == 0)
            {
                GameManager.Instance.SetFlag(_wanted.FlagName, 1);
            }

            StartCoroutine(Exec());
        }
        public static State GetState()
        {
            return _state;
        }
        public static void Open(string wanted_enemy_id)
        {
            _state = State.Preparation;
            AssetUtils.LoadAsset<GameObject>("Wanted_Entry", prefab =>
            {
                var canvas = GameObject.Find("Canvas - ScreenOverlay");
                _instance = Object.Instantiate(prefab, canvas.transform).GetComponent<WantedSonS_Entry>();

                // EffLine is set before Init starts Exec, so Exec's first wait holds until
                // DrawPanel is called.
                _state = State.EffLine;
                _instance._wanted = MasterManager.Instance.Wanteds.Find(wanted_enemy_id);
                _instance._enemy = MasterManager.Instance.Enemies.Find(wanted_enemy_id);
                _instance.Init();
            }, false, true);
        }
        public static void DrawPanel()
        {
            NextState();
        }
        public static void Finish()
        {
            NextState();
        }
        private static void NextState()
        {
            if(_instance != null)
            {
                // Advances only EffLine to DrawPanel and DrawPanel to Finish. Calls in any other
                // state, or before the prefab has loaded, change nothing.
                switch(_state)
                {
                    case State.EffLine:

                        _state = State.DrawPanel;
                        break;
                    case State.DrawPanel:

                        _state = State.Finish;
                        break;
                }
            }
        }
        public static bool IsEnd()
        {
            switch(_state)
            {
                case State.None:        return true;
                case State.Preparation: return false;
                case State.EffLine:     return false;
                case State.DrawPanel:    return false;
                case State.Finish:      return false;
                case State.Done:        return true;
                default:                return true;
            }
        }
    }
}
