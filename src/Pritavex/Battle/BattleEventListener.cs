/*
 * Turns the battle brain's hit and kill notifications into named script events on this object.
 * Start subscribes one handler per notification on the required BattleBrainBase. Each handler
 * stores the DamageStatement on an IDamageStatement component and then asks EventScriptEngine to
 * run the configured event name, so the script can read that damage.
 */
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Character;
using Pritavex.ScriptEngine;

namespace Pritavex.Battle
{
    /// <summary>
    /// 戦闘に時に呼ばれるスクリプトのEventをセットするクラス
    /// </summary>
    [DisallowMultipleComponent, RequireComponent(typeof(BattleBrainBase))]
    public class BattleEventListener : MonoBehaviour
    {
        /// <summary>
        /// Event names handed to the script engine. They are serialized, so a prefab or scene can
        /// point each notification at a different script label without code changes.
        /// </summary>
        [SerializeField] string _onHitTarget = "HIT_TARGET";
        [SerializeField] string _onKilledTarget = "KILLED_TARGET";
        [SerializeField] string _onBeAttacked = "BE_ATTACKED";
        [SerializeField] string _onBeKilled = "BE_KILLED";

        [System.NonSerialized] BattleBrainBase _battleBrain;

        void Start()
        {
            // RequireComponent guarantees this lookup finds a brain. Subscribing in Start rather
            // than Awake means notifications raised before the first frame are not seen.
            _battleBrain = GetComponent<BattleBrainBase>();
            _battleBrain.AddHitTargetListener(HitTargetListener);
            _battleBrain.AddKilledTargetListener(KilledTargetListener);
            _battleBrain.AddBeHitListener(BeHitListener);
            _battleBrain.AddBeKilledListener(BeKilledListener);
            _battleBrain.AddKilledVoiceListener(KilledVoiceListener);
        }

        /// <summary>
        /// Runs the script with this GameObject as its owner and no extra argument.
        /// </summary>
        void CallScripts(string _eventName)
        {
            // スクリプト展開
            EventScriptEngine.Instance.Call(gameObject, _eventName, null);
        }

        /// <summary>
        /// Each listener records the damage before running the script, on the attacker for a hit
        /// or kill it made and on this defender for one it received, so the script can read the
        /// latest hit.
        /// </summary>
        void HitTargetListener(DamageStatement damageInfo)
        {
            ((MonoBehaviour)damageInfo.Attacker).GetComponent<IDamageStatement>().LastAppliedDamageStatement = damageInfo;
            CallScripts(_onHitTarget);
        }

        void KilledTargetListener(DamageStatement damageInfo)
        {
            ((MonoBehaviour)damageInfo.Attacker).GetComponent<IDamageStatement>().LastAppliedDamageStatement = damageInfo;
            CallScripts(_onKilledTarget);
        }

        void KilledVoiceListener(DamageStatement damageInfo)
        {
        }

        void BeHitListener(DamageStatement damageInfo)
        {
            GetComponent<IDamageStatement>().LastReceivedDamageStatement = damageInfo;
            // The received damage is stored even on a lethal hit, but the be-attacked script is
            // skipped once the brain reports dead, which leaves a death to the be-killed handler.
            if (!_battleBrain.IsDead)
            {
                CallScripts(_onBeAttacked);
            }
        }

        void BeKilledListener(DamageStatement damageInfo)
        {
            GetComponent<IDamageStatement>().LastReceivedDamageStatement = damageInfo;
            CallScripts(_onBeKilled);
        }
    }
}
