/*
 * Keeps the list of characters in battle and drives their turns, the battle-in and battle-out
 * transitions, and the enemy-type BGM state. Characters enter through Register and leave through
 * Unregister, Transfer or ObserveTargetIsInvalidated. Each of these keeps _inWar and _enemies in
 * step. Register and Unregister then recheck the living-enemy count, and battle-in or battle-out
 * fires only when that count crosses zero. Every frame, Update advances each idle actor's active
 * time and requests an action when it fills. The same pass recomputes the BGM state. A map-jump
 * resource release calls CleanUp, which resets everything.
 */
using System.Collections.Generic;
using UnityEngine;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.UI;
using Pritavex.UI.Hud;

namespace Pritavex.Battle
{
    /// <summary>
    /// 戦闘進行を司るクラス
    /// </summary>
    public class BattleManager : Singleton<BattleManager>
    {
        /// <summary>Values of the SF_TUTORIAL_TARGETLINE flag (2, once shown, is set by FieldController).</summary>
        public enum TutorialTargetLine { NotUsed = 0, NeedToShow = 1 }

        /// <summary>
        /// 対戦中のすべてのキャラクター
        /// </summary>
        [System.NonSerialized] List<IBattleManagement> _inWar = new List<IBattleManagement>();
        /// <summary>
        /// 対戦中の敵キャラクター
        /// </summary>
        [System.NonSerialized] List<EnemyBattleBrain> _enemies = new List<EnemyBattleBrain>();

        /// <summary>
        /// Battle-out listeners include each registered character's ObserveAllThreatsGone, added by
        /// Register and removed by Unregister and Transfer.
        /// </summary>
        [System.NonSerialized] Event _onBattleOut = new Event();
        [System.NonSerialized] Event _onBattleIn = new Event();

        /// <summary>
        /// Records whether this manager holds a minimap hide request, so that each RequestHide is
        /// matched by exactly one ReleaseHide from either OnBattleOut or CleanUp.
        /// </summary>
        bool _requestingHideMiniMap;

        public Event BattleOutEvent { get { return _onBattleOut; } }
        public Event BattleInEvent { get { return _onBattleIn; } }

        /// <summary>
        /// A listener list with two tiers. Persistent listeners survive RemoveAllListeners, which
        /// CleanUp calls on every map jump. Adding a delegate that is already present is ignored.
        /// </summary>
        public class Event
        {
            [System.NonSerialized] List<UnityEngine.Events.UnityAction> _listeners = new List<UnityEngine.Events.UnityAction>();
            [System.NonSerialized] List<UnityEngine.Events.UnityAction> _persistents = new List<UnityEngine.Events.UnityAction>();

            public void AddListener(UnityEngine.Events.UnityAction call)
            {
                if (!_listeners.Contains(call))
                    _listeners.Add(call);
            }

            public void AddPersistentListener(UnityEngine.Events.UnityAction call)
            {
                if (!_persistents.Contains(call))
                    _persistents.Add(call);
            }

            public void Invoke()
            {
                // Snapshotting both lists lets a listener add or remove listeners during Invoke
                // without disturbing this pass. Persistent listeners always run before ordinary
                // ones.
                var persistents = _persistents.ToArray();
                var listeners = _listeners.ToArray();
                for (int i = 0; i < persistents.Length; i++)
                {
                    // An exception from one listener is swallowed so that the remaining listeners
                    // still run, but the exception is not logged.
                    try { persistents[i].Invoke(); } catch (System.Exception) { }
                }

                for (int i = 0; i < listeners.Length; i++)
                {
                    try { listeners[i].Invoke(); } catch (System.Exception) { }
                }
            }

            public void RemoveListener(UnityEngine.Events.UnityAction call)
            {
                if (_listeners.Contains(call))
                    _listeners.Remove(call);
            }

            public void RemovePersistentListener(UnityEngine.Events.UnityAction call)
            {
                if (_persistents.Contains(call))
                    _persistents.Remove(call);
            }

            /// <summary>
            /// Only ordinary listeners are cleared; persistent ones stay.
            /// </summary>
            public void RemoveAllListeners()
            {
                _listeners.Clear();
            }
        }

        /// <summary>
        /// 逃げるフラグ
        /// </summary>
        public static bool Runaway { get; private set; } = false;

        /// <summary>
        /// 戦闘モードかどうか
        /// </summary>
        public static bool IsInWar { get; private set; } = false;

        /// <summary>
        /// Declaration order is the priority. UpdateBgmState only moves to a higher value, so
        /// NORMAL &lt; WANTED &lt; SONZ_NORMAL &lt; SONZ, and UNIQUE overrides everything.
        /// </summary>
        enum BgmState
        {
            NONE = -1,
            NORMAL,
            WANTED,
            SONZ_NORMAL,
            SONZ,
            UNIQUE
        }

        /// <summary>
        /// NONE never equals a computed state, so the first UpdateBgmState always sends a state to
        /// the sound engine.
        /// </summary>
        BgmState _lastBgmState = BgmState.NONE;

        public static bool IsAnyoneActioning()
        {
            for (int i = 0; i < Instance._inWar.Count; i++)
            {
                // The cast makes the check use Unity's null comparison, which also skips
                // characters whose objects have been destroyed.
                if ((MonoBehaviour)Instance._inWar[i] != null && Instance._inWar[i].IsInBattleActionSequence())
                    return true;
            }

            return false;
        }

        public static IReadOnlyList<IBattleManagement> GetEveryone()
        {
            return Instance?._inWar;
        }

        public static IReadOnlyList<EnemyBattleBrain> GetEnemies()
        {
            // The result holds only enemies that are non-null and alive, so the count can be below
            // _enemies.Count.
            List<EnemyBattleBrain> enemies = new List<EnemyBattleBrain>(GetEveryone().Count);
            foreach (var enemy in Instance?._enemies)
            {
                if (enemy != null && !enemy.IsDead)
                    enemies.Add(enemy);
            }
            return enemies;
        }

        private void UpdateBgmState()
        {
            BgmState nextState = BgmState.NORMAL;
            string stateName = "Normal";
            // Example: enemy A is SoNz and listed in Wanteds, and enemy B is only wanted. A sets
            // SONZ. The wanted check for A and for B leaves it, because SONZ is above WANTED. The
            // result is "Sons". A later living enemy with a non-blank BattleBGM would switch to
            // UNIQUE and stop the scan.
            foreach (var entry in _enemies)
            {
                if (entry == null || entry.IsDead)
                    continue;

                var enemy = entry.GetComponent<EnemyBrain>().GetEntity();
                // The blank test trims the name, but the untrimmed name is what gets sent as the
                // state.
                if (!string.IsNullOrEmpty(enemy.MasterData.BattleBGM.Trim()))
                {
                    nextState = BgmState.UNIQUE;
                    stateName = enemy.MasterData.BattleBGM;
                    break;
                }

                if (enemy.MasterData.SoNz)
                {
                    if (MasterManager.Instance.Wanteds.Dict.ContainsKey(enemy.MasterData.OnenessId))
                    {
                        if (nextState < BgmState.SONZ)
                        {
                            nextState = BgmState.SONZ;
                            stateName = "Sons";
                        }
                    }
                    else
                    {
                        if (nextState < BgmState.SONZ_NORMAL)
                        {
                            nextState = BgmState.SONZ_NORMAL;
                            stateName = "SoNsNormal";
                        }
                    }
                }

                if (MasterManager.Instance.Wanteds.Dict.ContainsKey(enemy.MasterData.OnenessId))
                {
                    if (nextState < BgmState.WANTED)
                    {
                        nextState = BgmState.WANTED;
                        stateName = "Wanted";
                    }
                }
            }
            
            // The sound engine state is set only on change, which avoids resending it every frame
            // from Update.
            if (nextState != _lastBgmState)
            {
                AkSoundEngine.SetState("EnemyType", stateName);
                _lastBgmState = nextState;
            }
        }

        void Start()
        {
            _onBattleIn.AddListener(OnBattleIn);
            _onBattleOut.AddListener(OnBattleOut);
            // When the map jump releases resources, CleanUp runs so that no character from the old
            // map stays registered.
            MapJumpManager.Instance.AddReleaseResourcesListener(CleanUp);
        }

        public void AddBattleInListener(UnityEngine.Events.UnityAction listener)
        {
            _onBattleIn.AddListener(listener);
        }

        public void AddBattleOutListener(UnityEngine.Events.UnityAction listener)
        {
            _onBattleOut.AddListener(listener);
        }

        // 戦闘開始の検知
        private void OnBattleIn()
        {
            UpdateBgmState();
            AkSoundEngine.PostEvent("BattleStart", CamController.Instance.Camera.gameObject);
            AkSoundEngine.PostEvent("Play_BattleIn", CamController.Instance.Camera.gameObject);

            _requestingHideMiniMap = true;
            MiniMapController.Instance.RequestHide();
        }

        private void OnBattleOut()
        {
            AkSoundEngine.PostEvent("BattleEnd", CamController.Instance.Camera.gameObject);
            AkSoundEngine.PostEvent("Play_Escape", CamController.Instance.Camera.gameObject);

            _requestingHideMiniMap = false;
            MiniMapController.Instance.ReleaseHide();
            // The escape voice plays only when the battle ended while the runaway toggle was on
            // and at least one player is alive.
            if (Runaway && BattleBrainBase.GetAlivePlayers(false).Count > 0)
                GameManager.Instance.GetPlayerBrain(false).PlayBattleVoice(HumanBrain.Voice.V_part_escape);
        }

        void Update()
        {
            // 常に更新を見張る
            if (IsInWar && !ActionMenu.Instance.IsOpened)
            {
                // The toggle works only during battle with the action menu closed. In any other
                // case Runaway is forced back to false, so a stale toggle cannot carry into the
                // next battle.
                if (Input.GetButtonDown("Runaway"))
                {
                    Runaway = !Runaway;
                }
            }
            else
            {
                Runaway = false;
            }

            // HP&APゲージ更新+コマンド実行
            for (int i = 0; i < _inWar.Count; i++)
            {
                var actor = _inWar[i];
                // Actors already in an action sequence do not gain active time. When
                // AdvanceActiveTime reports the gauge is full, an action is requested.
                if (actor != null && !actor.IsInBattleActionSequence())
                {
                    try
                    {
                        if (actor.AdvanceActiveTime(TimeManager.InGameTime.DeltaTime))
                            actor.RequestBattleAction();
                    }
                    catch (System.Exception ex)
                    {
                        // Each actor has its own catch, so one actor that throws still lets the
                        // others advance this frame.
                        Debug.LogErrorFormat("{0}\n{1}", ex.Message, ex.StackTrace);
                    }
                }
            }

            UpdateBgmState();
        }

        void CheckBattleStateUpdate()
        {
            // Example: registering the first living enemy makes the count 1 while IsInWar is
            // false, so battle-in fires once. Unregistering the last one makes the count 0, so
            // battle-out fires. Registering further enemies during battle fires nothing.
            int enemies = GetEnemies().Count;
            if (!IsInWar && enemies > 0)
            {
                IsInWar = true;
                _onBattleIn?.Invoke();
            }

            if (IsInWar && enemies == 0)
            {
                IsInWar = false;
                _onBattleOut?.Invoke();
            }
        }

        /// <summary>
        /// IsInWar is cleared directly here, so battle-out listeners do not run.
        /// </summary>
        void CleanUp()
        {
            IsInWar = false;
            _inWar.Clear();
            _enemies.Clear();
            _onBattleIn.RemoveAllListeners();
            _onBattleOut.RemoveAllListeners();
            // RemoveAllListeners also drops this manager's own handlers, so they are added back
            // here. Without that step, later battles would lose their sound and minimap handling.
            _onBattleIn.AddListener(OnBattleIn);
            _onBattleOut.AddListener(OnBattleOut);
            if (_requestingHideMiniMap)
            {
                _requestingHideMiniMap = false;
                MiniMapController.Instance.ReleaseHide();
            }
        }

        public bool IsRegistered(IBattleManagement chara)
        {
            return _inWar.Contains(chara);
        }

        /// <summary>
        /// A duplicate registration throws. With immediate set, the character acts at once instead
        /// of waiting for its active time to fill.
        /// </summary>
        public void Register(IBattleManagement chara, bool immediate)
        {
            if (_inWar.Contains(chara))
                throw new System.ArgumentException("Duplicated.");

            Add(chara);
            _onBattleOut.AddListener(chara.ObserveAllThreatsGone);

            if (immediate)
                chara.RequestBattleAction();

            CheckBattleStateUpdate();
        }

        private void Add(IBattleManagement chara)
        {
            _inWar.Add(chara);
            if (chara is EnemyBattleBrain)
                _enemies.Add((EnemyBattleBrain)chara);
        }

        private void Remove(IBattleManagement chara)
        {
            _inWar.Remove(chara);
            if (chara is EnemyBattleBrain)
                _enemies.Remove((EnemyBattleBrain)chara);
        }

        /// <summary>
        /// The replacement keeps the old position in _inWar, and therefore its place in the Update
        /// order. Enemies are appended to _enemies.
        /// </summary>
        private void Insert(int index, IBattleManagement chara)
        {
            _inWar.Insert(index, chara);
            if (chara is EnemyBattleBrain)
                _enemies.Add((EnemyBattleBrain)chara);
        }

        public void Unregister(IBattleManagement chara)
        {
            Remove(chara);
            _onBattleOut.RemoveListener(chara.ObserveAllThreatsGone);

            CheckBattleStateUpdate();
        }

        /// <summary>
        /// This does nothing when from is not registered. It swaps from for to without rechecking
        /// the battle state, so battle-in and battle-out do not fire during the swap.
        /// </summary>
        public void Transfer(IBattleManagement from, IBattleManagement to)
        {
            int index = _inWar.IndexOf(from);
            if (index >= 0)
            {
                Remove(from);
                _onBattleOut.RemoveListener(from.ObserveAllThreatsGone);
                Insert(index, to);
                _onBattleOut.AddListener(to.ObserveAllThreatsGone);
            }
        }

        /// <summary>
        /// A character whose target becomes invalid leaves the battle the same way as an explicit
        /// Unregister.
        /// </summary>
        public void ObserveTargetIsInvalidated(IBattleManagement chara)
        {
            Unregister(chara);
        }
    }
}
