/*
 * Drives an enemy's behaviour as a set of coroutines, one per state, that a PlayMaker FSM switches
 * between. Initialize waits for the masters, the game, the player and the dungeon to be ready. It
 * then hands the brain, NavMeshAgent and animator object to the FSM and sends AI_READY. The public
 * state methods install a state coroutine through ReadyState, which stops the previous one. Each
 * coroutine ends by calling SendEvent with an outcome such as DETECTED, LOST, ACTION or DONE; this
 * clears the running coroutine so the FSM can pick the next state. Sight checks, lost timing,
 * turning and agent movement are shared helpers. LateUpdate feeds the agent's velocity to the
 * behaviour and reports death.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Garvaren.Core;
using Dogs.Character;
using Dogs.Item;
using Dogs.Master;
using Dogs.Core;
using UnityEngine.Events;
using Garvaren.UI;
using DunGen;

namespace Dogs.Character
{
    public class EnemyAi : GetableAllEnabled<EnemyAi>
    {
        /// <summary>
        /// Event names sent to the FSM; ACTION_EVENT_PREFIX plus an action number gives the names
        /// ACTION_0 to ACTION_9.
        /// </summary>
        protected const string AI_ERROR = "AI_ERROR";
        protected const string AI_READY = "AI_READY";

        protected const string DETECTED = "DETECTED";
        protected const string LOST = "LOST";

        protected const string MOVE_RANDOM = "MOVE_RANDOM";
        protected const string MOVE_CLOSER = "MOVE_CLOSER";
        protected const string MOVE_AWAY = "MOVE_AWAY";

        protected const string ACTION = "ACTION";
        protected const string ACTION_EVENT_PREFIX = "ACTION_";

        protected const string CANCEL = "CANCEL";
        protected const string DONE = "DONE";

        protected const string TOO_FAR = "TOO_FAR";

        protected const string DEAD = "DEAD";

        /// <summary>
        /// Seconds of in-game time allowed for turning toward the player before an act, the angle
        /// in degrees within which turning counts as done, and seconds out of sight before the
        /// player is treated as lost.
        /// </summary>
        protected const float AIMING_TIME_LIMIT = 1.0f;
        protected const float AIMING_ANGLE_THRESHOLD = 2.0f;
        protected const float LOST_TIME = 5.0f;

        /// <summary>
        /// Values 0 to 9 are cast directly to CharacterEntity.EquipSlot, so each action reads the
        /// equipment in the slot with the same number.
        /// </summary>
        public enum ActionIndex
        {
            ACTION_0, ACTION_1, ACTION_2, ACTION_3,
            ACTION_4, ACTION_5, ACTION_6, ACTION_7,
            ACTION_8, ACTION_9
        }

        /// <summary>
        /// What InBattleActionProcedure does while no action is in range: chase the player, or
        /// stand still while turning toward them. AMBUSH_HOLD has no case there, so the enemy
        /// simply waits where it stopped.
        /// </summary>
        public enum TooFar
        {
            MOVE_CLOSER,
            AMBUSH_HOLD,
            AMBUSH_WATCH
        }

        [NonSerialized]
        private PlayMakerFSM m_fsm;
        [NonSerialized]
        private EnemyBrain m_brain;
        [NonSerialized]
        private EnemyBehavior m_behavior;
        [NonSerialized]
        private NavMeshAgent m_agent;
        [NonSerialized]
        private GameObject m_animatorGo;
        /// <summary>
        /// Current state coroutine; kept so ReadyState and SendEvent can stop it and OnEnable can
        /// start it again.
        /// </summary>
        private IEnumerator m_routine = null;

        public float SuitableDistanceMin { get; set; }
        public float SuitableDistanceMax { get; set; }

        /// <summary>
        /// Negative means no override, so the getter falls back to the master value.
        /// </summary>
        [NonSerialized]
        private float m_actInterval = -1;
        public float ActInterval
        {
            get
            {
                // Example: a master ActInterval of 2.0 gives 0.5 seconds when the flag is set.
                // Assigning any value of zero or more replaces both, and assigning a negative
                // value restores the master value.
                if (m_actInterval < 0)
                {
                    if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") != 0)
                    {
                        return m_brain.GetMmEnemy().ActInterval / 4.0f;
                    }
                    return m_brain.GetMmEnemy().ActInterval;
                }
                return m_actInterval;
            }

            set
            {
                m_actInterval = value;
            }
        }

        public PlayMakerFSM GetFsm()
        {
            return m_fsm;
        }

        /// <summary>
        /// Bounds in seconds for the random idle wait, and the radius used to pick a random wander
        /// point.
        /// </summary>
        [SerializeField]
        private float m_idleStayTimeMin = 2.0f;
        [SerializeField]
        private float m_idleStayTimeMax = 8.0f;
        [SerializeField]
        private float m_idleMoveDistance = 10.0f;

        /// <summary>
        /// Cached line-of-sight result and the real time it was taken; IsInsight repeats the
        /// raycast at most every half second.
        /// </summary>
        private bool m_insightLastRaycast;
        private float m_insightLastTime;
        private LayerMask m_insightMask;

        public float AiTime
        {
            get
            {
                return m_aiTime;
            }
            set
            {
                m_aiTime = value;
            }
        }
        /// <summary>
        /// Accumulated in-game seconds, advanced in LateUpdate; only the setter resets it.
        /// </summary>
        private float m_aiTime;

        [SerializeField, Header("後退禁止フラグ")]
        bool m_dontBackMove = false;

        protected override void OnEnable()
        {
            base.OnEnable();
            // Unity stops coroutines when the object is disabled; starting the same iterator again
            // resumes the state where it left off instead of restarting it.
            if (m_routine != null)
            {
                StartCoroutine(m_routine);
            }
        }

        public void Initialize()
        {
            // Stored in m_routine so OnEnable can resume it and the first ReadyState call stops
            // it.
            m_routine = InitializeCoroutine();
            StartCoroutine(m_routine);
        }

        public void NotBattle_Idling()
        {
            ReadyState(NotBattleIdlingCoroutine());
        }

        public void NotBattle_Moving()
        {
            ReadyState(NotBattleMovingCoroutine());
        }

        public void InBattle_Idling()
        {
            ReadyState(InBattleIdlingCoroutine());
        }

        /// <summary>
        /// Takes the candidate action numbers and the policy to follow while none of them is in
        /// range.
        /// </summary>
        public void InBattle_Action(ActionIndex[] actionIndexes, TooFar tooFarPolicy)
        {
            ReadyState(InBattleActionProcedure(actionIndexes, tooFarPolicy));
        }

        /// <summary>
        /// Each numbered method runs the act equipped in the slot with that number.
        /// </summary>
        public void InBattle_Action0()
        {
            ReadyState(InBattleActionCoroutine(0));
        }

        public void InBattle_Action1()
        {
            ReadyState(InBattleActionCoroutine(1));
        }

        public void InBattle_Action2()
        {
            ReadyState(InBattleActionCoroutine(2));
        }

        public void InBattle_Action3()
        {
            ReadyState(InBattleActionCoroutine(3));
        }

        public void InBattle_Action4()
        {
            ReadyState(InBattleActionCoroutine(4));
        }

        public void InBattle_Action5()
        {
            ReadyState(InBattleActionCoroutine(5));
        }

        public void InBattle_Action6()
        {
            ReadyState(InBattleActionCoroutine(6));
        }

        public void InBattle_Action7()
        {
            ReadyState(InBattleActionCoroutine(7));
        }

        public void InBattle_Action8()
        {
            ReadyState(InBattleActionCoroutine(8));
        }

        public void InBattle_Action9()
        {
            ReadyState(InBattleActionCoroutine(9));
        }

        /// <summary>
        /// Hides MonoBehaviour.GetComponent within this class: a missing component sends AI_ERROR
        /// to the FSM and throws, which ends the initialization coroutine.
        /// </summary>
        private T GetComponent<T>()
        {
            T component = gameObject.GetComponent<T>();
            if (component == null)
            {
                m_fsm.SendEvent(AI_ERROR);
                throw new Exception();
            }

            return component;
        }

        protected IEnumerator InitializeCoroutine()
        {
            // Each wait yields frames until its condition holds, in this order, so none of the
            // lookups below run before the masters, the game and the player exist.
            yield return new WaitUntil(() => MasterManagerBase.IsLoaded());
            yield return new WaitUntil(() => GameManager.IsReady());
            yield return new WaitUntil(() => GameManager.GetPlayerGameObject() != null);

            m_fsm = GetComponent<PlayMakerFSM>();
            m_brain = GetComponent<EnemyBrain>();
            m_behavior = GetComponent<EnemyBehavior>();
            m_agent = GetComponent<NavMeshAgent>();
            // The animator may be absent; the FSM then receives a null object rather than an
            // error.
            Animator animator = GetComponentInChildren<Animator>();
            m_animatorGo = animator != null ? animator.gameObject : null;

            yield return new WaitUntil(() => m_brain.GetEntity() != null);

            SuitableDistanceMin = m_brain.GetMmEnemy().SuitableDistanceMin;
            SuitableDistanceMax = m_brain.GetMmEnemy().SuitableDistanceMax;
            // Only the bullet-collision and wall-collision layers block sight in IsInsight.
            m_insightMask = LayerMask.GetMask(Const.BULLET_COLLISION, Const.WALL_COLLISION);

            // Hands these references to FSM variables of the same names so FSM actions can use
            // them.
            m_fsm.FsmVariables.GetFsmObject("m_brain").Value = m_brain;
            m_fsm.FsmVariables.GetFsmObject("m_agent").Value = m_agent;
            m_fsm.FsmVariables.GetFsmObject("m_animatorGo").Value = m_animatorGo;

            yield return new WaitUntil(() => RuntimeDungeon.IsDungeonStarted());
            // -1 until read here; it is read again on each hit by the player.
            _tutorialEliteEnemyOpened = FlagManager.GetIntegerFlag("F_TUTORIAL_ELITE_ENEMY_OPENED");

            SendEvent(AI_READY);
        }

        protected IEnumerator NotBattleIdlingCoroutine()
        {
            m_agent.isStopped = true;
            m_behavior.IsInBattle = false;
            // Idles for a random in-game duration between the two bounds, for example 5.3 seconds.
            // It leaves with DETECTED on the first frame the player is in sight, and otherwise
            // sends MOVE_RANDOM.
            for (float playtime = UnityEngine.Random.Range(m_idleStayTimeMin, m_idleStayTimeMax);
                 playtime > 0;
                 playtime -= TimeManager.InGameTime.DeltaTime)
            {
                if (IsInsight())
                {
                    SendEvent(DETECTED);
                    yield break;
                }

                yield return null;
            }

            SendEvent(MOVE_RANDOM);
        }

        protected IEnumerator NotBattleMovingCoroutine()
        {
            m_agent.isStopped = false;
            m_behavior.IsInBattle = false;

            // Up to three attempts to find a NavMesh point within m_idleMoveDistance. The loop
            // does not yield, so all attempts happen in this frame. A frozen entity uses up an
            // attempt without moving, so three frozen checks end the loop with no destination set.
            int retryCount = 0;
            while (retryCount < 3)
            {
                if (m_brain.GetEntity().IsFreezing())
                {
                    m_agent.isStopped = true;
                    ++retryCount;
                    continue;
                }

                m_agent.isStopped = false;
                Vector2 randCircle = UnityEngine.Random.insideUnitCircle * m_idleMoveDistance;
                Vector3 delta = new Vector3(randCircle.x, 0, randCircle.y);
                NavMeshHit hit;
                // The random point counts only if a NavMesh position within 1 unit of it exists in
                // the agent's areas; the agent is sent to that snapped position.
                if (NavMesh.SamplePosition(transform.position + delta, out hit, 1.0f, m_agent.areaMask))
                {
                    SetNaviMashAgentDestination(hit.position);
                    break;
                }

                ++retryCount;
            }

            bool wait;
            // Waits while the path is being computed or the agent has not yet reached the end of its
            // path, then reports DONE.
            while (wait = m_agent.pathPending || (m_agent.hasPath && m_agent.remainingDistance > m_agent.stoppingDistance))
            {
                if (IsInsight())
                {
                    SendEvent(DETECTED);
                    yield break;
                }

                yield return null;
            }

            // If no destination was set and the agent has no path, the wait loop ends at once and
            // DONE is sent in the same frame.
            SendEvent(DONE);
        }

        protected IEnumerator InBattleIdlingCoroutine()
        {
            m_agent.isStopped = true;

            m_behavior.IsInBattle = true;
            // One frame passes before the player is looked up and distances are checked.
            yield return null;

            GameObject pc = GameManager.GetPlayerGameObject();
            // ActInterval is read on every pass, so changing it during the wait shortens or
            // lengthens the current wait.
            for (float playtime = 0;
                 playtime < ActInterval;
                 playtime += TimeManager.InGameTime.DeltaTime)
            {
                if (IsLost())
                {
                    SendEvent(LOST);
                    yield break;
                }

                // Example with SuitableDistanceMin 5 and Max 10: at 3 units the enemy heads for a
                // point 3 units straight away from the player, at 12 it paths to the player, and
                // in between it stops and turns to face them.
                if (m_brain.GetDistanceFromPc() < SuitableDistanceMin) // Backstep
                {
                    if (m_brain.GetEntity().IsFreezing())
                    {
                        m_agent.isStopped = true;
                    }
                    else
                    {
                        m_agent.isStopped = false;

                        // 後退禁止なら、後ろに行こうとしない
                        if (!m_dontBackMove)
                        {
                            SetNaviMashAgentDestination(transform.position + (transform.position - pc.transform.position).normalized * 3);
                        }
                    }
                }
                else if (m_brain.GetDistanceFromPc() > SuitableDistanceMax) // Advance
                {
                    if (m_brain.GetEntity().IsFreezing())
                    {
                        m_agent.isStopped = true;
                    }
                    else
                    {
                        m_agent.isStopped = false;
                        SetNaviMashAgentDestination(pc.transform.position);
                    }
                }
                else
                {
                    // Inside the band the agent is halted and only turns, unless frozen.
                    m_agent.isStopped = true;
                    m_agent.Stop(true);
                    if (!m_brain.GetEntity().IsFreezing())
                    {
                        Rotate(GameManager.GetPlayerGameObject().transform.position);
                    }
                }
                yield return null;
            }

            // Reached only after ActInterval seconds pass without the player being lost.
            SendEvent(ACTION);
        }

        protected IEnumerator InBattleActionProcedure(ActionIndex[] actionIndexes, TooFar tooFarPolicy)
        {
            m_agent.isStopped = true;

            m_behavior.IsInBattle = true;

            List<ActionIndex> reachables = new List<ActionIndex>();

            GameObject pc = GameManager.GetPlayerGameObject();

            // Each frame, collects the listed actions whose equipped item reaches the player; for
            // example, ranges 10 and 15 at distance 12 leave only the second.
            do
            {
                float distance = m_brain.GetDistanceFromPc();
                reachables.Clear();
                foreach (ActionIndex actionIndex in actionIndexes)
                {
                    ItemEntity item = m_brain.GetEntity().GetEquipment((CharacterEntity.EquipSlot)actionIndex);
                    if (item != null && distance <= item.RangeDistance)
                    {
                        reachables.Add(actionIndex);
                    }
                }

                // With nothing in reach, the policy is applied and the loop waits a frame. An
                // empty actionIndexes array never yields a reachable action, so this repeats until
                // the state is replaced.
                if (reachables.Count == 0)
                {
                    switch (tooFarPolicy)
                    {
                        case TooFar.MOVE_CLOSER:
                        {
                            if (!m_brain.GetEntity().IsFreezing())
                            {
                                m_agent.isStopped = false;
                                SetNaviMashAgentDestination(pc.transform.position);
                            }
                            break;
                        }

                        case TooFar.AMBUSH_WATCH:
                        {
                            if (!m_brain.GetEntity().IsFreezing())
                            {
                                Rotate(GameManager.GetPlayerGameObject().transform.position);
                            }
                            break;
                        }
                    }

                    yield return null;
                }
                else
                {
                    m_agent.isStopped = true;
                    // Picks uniformly among the reachable actions, since Random.Range with ints
                    // excludes the upper bound, and sends an event such as ACTION_2; the loop
                    // condition then ends the coroutine.
                    ActionIndex action = reachables[UnityEngine.Random.Range(0, reachables.Count)];
                    SendEvent(ACTION_EVENT_PREFIX + (int)action);
                }

                // A frozen entity always ends the frame with its agent stopped, even after a
                // MOVE_CLOSER destination was set.
                if (m_brain.GetEntity().IsFreezing())
                {
                    m_agent.isStopped = true;
                }
            }
            while (reachables.Count == 0);
        }

        protected IEnumerator InBattleActionCoroutine(int slot)
        {
            m_behavior.IsInBattle = true;

            // The cast yields null for an empty slot or an item that is not an act; either case,
            // like a frozen entity, ends the state with DONE straight away.
            EnemyActEntity act = m_brain.GetEntity().GetEquipment((CharacterEntity.EquipSlot)slot) as EnemyActEntity;
            if (act == null)
            {
                SendEvent(DONE);
                yield break;
            }

            if (m_brain.GetEntity().IsFreezing())
            {
                SendEvent(DONE);
                yield break;
            }

            // Turns toward the player each frame for up to AIMING_TIME_LIMIT seconds. It stops
            // once the angle measured before that frame's turn is within AIMING_ANGLE_THRESHOLD
            // degrees.
            if (act.GetMmEnemyAct().TurnToward)
            {
                float playtime = 0;
                float angle;
                do
                {
                    angle = Rotate(GameManager.GetPlayerGameObject().transform.position);
                    yield return null;
                    playtime += TimeManager.InGameTime.DeltaTime;
                }
                while (playtime < AIMING_TIME_LIMIT && angle > AIMING_ANGLE_THRESHOLD);
            }

            // SubActions must hold at least three entries; an empty id leaves that sub-act null.
            IReadOnlyList<string> subActions = act.GetMmEnemyAct().SubActions;
            EnemyActEntity subAct0 = string.IsNullOrEmpty(subActions[0]) ? null : new EnemyActEntity(subActions[0]);
            EnemyActEntity subAct1 = string.IsNullOrEmpty(subActions[1]) ? null : new EnemyActEntity(subActions[1]);
            EnemyActEntity subAct2 = string.IsNullOrEmpty(subActions[2]) ? null : new EnemyActEntity(subActions[2]);
            m_brain.Test(m_brain.transform, GameManager.GetPlayerGameObject().transform, act, subAct0, subAct1, subAct2);

            // Starts the motion, waits one second of in-game time, then waits for the behaviour to
            // report idling before sending DONE, so the idle check is not made at the moment the
            // motion begins.
            m_behavior.Action(act.GetMmEnemyAct().MotionNumber);
            yield return Wait(1.0f);
            yield return new WaitUntil(() => m_behavior.IsIdling());

            SendEvent(DONE);
        }

        /// <summary>
        /// Stops the current state coroutine before starting the new one, so two state coroutines
        /// started through this method never overlap.
        /// </summary>
        private void ReadyState(IEnumerator stateCoroutine)
        {
            if(m_routine != null)
            {
                this.StopCoroutine(m_routine);
            }

            m_routine = stateCoroutine;
            if(m_routine != null)
            {
                this.StartCoroutine(m_routine);
            }
        }

        /// <summary>
        /// m_routine is stopped and cleared before the event is sent, so a state coroutine
        /// installed in response to the event is the one left in m_routine. When called from inside
        /// a state coroutine, it also stops that coroutine.
        /// </summary>
        protected void SendEvent(string eventName)
        {
            if (m_routine != null)
            {
                this.StopCoroutine(m_routine);
            }
            m_routine = null;

            m_fsm.SendEvent(eventName);
        }

        /// <summary>
        /// Beyond SightDistance this returns false without casting. Within it, a ray from one unit
        /// above the enemy to one unit above the player is tested against the bullet and wall
        /// layers, refreshed at most every 0.5 seconds of real time; the player is in sight when
        /// nothing is hit.
        /// </summary>
        protected bool IsInsight()
        {
            if (m_brain.GetDistanceFromPc() <= m_brain.GetMmEnemy().SightDistance)
            {
                if (m_insightLastTime <= Time.realtimeSinceStartup - 0.5f)
                {
                    Vector3 from = m_brain.transform.position + Vector3.up;
                    Vector3 to = GameManager.GetPlayerGameObject().transform.position + Vector3.up;
                    Vector3 direction = to - from;
                    RaycastHit hit;
                    m_insightLastRaycast = Physics.Raycast(from, direction.normalized, out hit, direction.magnitude, m_insightMask);
                    m_insightLastTime = Time.realtimeSinceStartup;
                }

                return !m_insightLastRaycast;
            }

            return false;
        }

        /// <summary>
        /// Any check with the player in sight resets the timer. Otherwise in-game time accumulates,
        /// and the player counts as lost after LOST_TIME seconds, for example five seconds of
        /// frames without sight.
        /// </summary>
        protected bool IsLost()
        {
            if (IsInsight())
            {
                m_lost = 0;
            }
            else
            {
                m_lost = Mathf.Clamp(m_lost + TimeManager.InGameTime.DeltaTime, 0, float.MaxValue);
            }
            return m_lost >= LOST_TIME;
        }

        /// <summary>
        /// Counts in-game time rather than real time; a positive time yields at least one frame,
        /// and zero returns at once.
        /// </summary>
        protected IEnumerator Wait(float time)
        {
            float playtime = 0;
            while (playtime < time)
            {
                playtime += TimeManager.InGameTime.DeltaTime;
                yield return null;
            }
        }

        private float m_lost;
        private bool m_turning;

        /// <summary>
        /// The target is flattened onto the horizontal plane so only yaw changes. Turning happens
        /// only when AngularSpeedOverride is positive, or negative with a positive agent angular
        /// speed; an override of exactly 0 never turns. Each step is limited to angularSpeed times
        /// the in-game delta. The returned angle is measured from the rotation before this step, so
        /// being 30 degrees off with a 12-degree step returns 30.
        /// </summary>
        private float Rotate(Vector3 lookAt)
        {
            Vector3 direction = Vector3.ProjectOnPlane(lookAt - transform.position, Vector3.up).normalized;
            Quaternion prev = transform.rotation;
            Quaternion goal = Quaternion.LookRotation(direction, Vector3.up);
            if (m_brain.AngularSpeedOverride > 0 || (m_brain.AngularSpeedOverride < 0 && m_agent.angularSpeed > 0))
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, goal, m_agent.angularSpeed * TimeManager.InGameTime.DeltaTime);
                m_behavior.Turn(lookAt);
                m_turning = true;
            }
            return Mathf.Abs(Quaternion.Angle(prev, goal));
        }

        /// <summary>
        /// Does nothing until initialization has found the brain, its entity and the behaviour.
        /// </summary>
        private void LateUpdate()
        {
            if (m_brain == null || m_brain.GetEntity() == null || m_behavior == null) return;

            // Movement animation is skipped on frames where Rotate turned the body; m_turning is
            // cleared below, so it only covers turns since the last LateUpdate.
            if (!m_turning && m_agent != null && m_agent.speed > 0)
            {
                m_behavior.Move(m_agent.desiredVelocity);
            }

            m_aiTime += TimeManager.InGameTime.DeltaTime;

            m_turning = false;

            // Runs on every LateUpdate while the entity is dead, so DEAD is sent each frame.
            if (m_brain.GetEntity().IsDead())
            {
                m_agent.isStopped = true;
                SendEvent(DEAD);

                if (_testTarget != null) GameObject.Destroy(_testTarget);
            }
        }

        /// <summary>
        /// Forces the lost timer to the limit, so the next IsLost call reports lost unless the
        /// player is in sight at that call, which resets the timer.
        /// </summary>
        public void Lost()
        {
            m_lost = LOST_TIME;
        }

        private int _tutorialEliteEnemyOpened = -1;

        /// <summary>
        /// Reacts only to bullets whose owner is the active player character.
        /// </summary>
        public void OnBulletHit(BulletSource ds)
        {
            if (m_fsm != null && ds.Owner == GameManager.GetActivePc())
            {
                m_fsm.SendEvent("ON_HIT");

                _tutorialEliteEnemyOpened = FlagManager.GetIntegerFlag("F_TUTORIAL_ELITE_ENEMY_OPENED");
                if (m_brain.GetEntity().CharacterId == "EC00020" && _tutorialEliteEnemyOpened < 1)
                {
                    // 強敵テキスト表示
                    MenuManager.Instance.OpenTutorialWindow("TUTORIAL_ELITE_ENEMY");
                }

                // The wanted battle music starts on the first such hit only; _wantedBgmChanged
                // keeps later hits from restarting it.
                if (m_brain.IsWanted() && !_wantedBgmChanged)
                {
                    SoundManager.Instance.PlayInGameBgm(SoundManager.InGameBgmType.M08_BATTLEWANTED);
                    _wantedBgmChanged = true;
                }
            }
        }

        public void NavMoveForceStop()
        {
            m_agent.isStopped = true;
        }

        void SetNaviMashAgentDestination(Vector3 DestinationPos)
        {
            m_agent.SetDestination(DestinationPos);
        }

        public int GetHp()
        {
            return m_brain.GetEntity().Hp;
        }

        public int GetHpMax()
        {
            return m_brain.GetEntity().GetMaxHp();
        }

        /// <summary>
        /// Example: Hp 30 of 120 gives 25. The division is done in floats, so a maximum of 0 gives
        /// infinity or NaN instead of an exception.
        /// </summary>
        public float GetHpPercent()
        {
            float f = m_brain.GetEntity().Hp;
            float fm = m_brain.GetEntity().GetMaxHp();

            return (f / fm) * 100.0f;
        }

        private GameObject _testTargetPrefab;
        private GameObject _testTarget;
        private bool _naviTestMode = false;

        private bool _wantedBgmChanged = false;
    }
}
