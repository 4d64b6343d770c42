/*
 * Spawns and tracks a character's battle visual effects, driven by animation events and by direct
 * calls for hits, vehicle parts and cutscenes. PrepareFxInfo stores the targets, aim order and
 * range settings of one attack under a random key. Later animation events (FX_Charge, FX_Muzzle,
 * FX_Bullet) look that record up through _infoForAnimationEvent. Bullet volleys run as coroutines
 * that count emitted and released bullets per record, so ObserveAllBulletsCompleted and
 * IsAllBulletReleased can report when an attack has finished. Every spawn goes through ShowEffect
 * or ShowSimpleEffect, which pick the effect records matching a frame type, place the prefab, and
 * attach sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Effect.Bullet;
using Pritavex.Library;
using Pritavex.Master;
using Pritavex.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Character
{
    public abstract class FxListenerBase<T, U> : FxListenerBase, IAnimationFxEventListener
        where T : FxListenerBase<T, U> where U : CharacterBrainBase
    {
        /// <summary>
        /// Read-only pair of a key and a prefab, set once in the constructor.
        /// </summary>
        private class Cache
        {
            private string _key;
            private GameObject _prefab;

            public string Key => this._key;

            public GameObject Prefab => this._prefab;

            public Cache(string key, GameObject prefab)
            {
                this._key = key;
                this._prefab = prefab;
            }
        }

        /// <summary>
        /// Attack records keyed by the random access key that PrepareFxInfo returns; every lookup
        /// by key in this class reads from here.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, FxInfo> _fxInfos = new Dictionary<string, FxInfo>();

        /// <summary>
        /// One entry is added per LoadEffect call, including repeats of the same id, so OnDestroy
        /// releases each load exactly once.
        /// </summary>
        private List<string> _loadedTemporaryFxs = new List<string>();

        /// <summary>
        /// Per-attack state that is shared by the coroutines of one attack; the bullet callbacks
        /// write its flags and observers read them.
        /// </summary>
        protected class FxInfo
        {
            [NonSerialized]
            public MmBattleEffect.Param effectDefine;
            [NonSerialized]
            public IAttackRangeParam rangeParam;
            [NonSerialized]
            public GameObject source;
            [NonSerialized]
            public ReferenceHelper[] decidedTargets;
            [NonSerialized]
            public ReferenceHelper[] aimOrder;
            [NonSerialized]
            public bool interceptableBullet;
            /// <summary>
            /// Index of the current shot within an interval sequence; ShowEffect passes it to
            /// LocatorFinder.Find to choose among grouped locators.
            /// </summary>
            [NonSerialized]
            public int groupLocatorOrder;
            [NonSerialized]
            public string accessKey;
            /// <summary>
            /// Set once the release callbacks reach the expected total; IsReadyForAnimEvent and
            /// ObserveAllBulletsCompleted stop on it.
            /// </summary>
            [NonSerialized]
            public bool allBulletReleased;
            [NonSerialized]
            public bool allBulletEmitted;
            [NonSerialized]
            public SelectionInfo actionInfo;
            /// <summary>
            /// Written with Time.time each time a bullet of this attack reports a hit.
            /// </summary>
            [NonSerialized]
            public float timestampOnHit;
            [NonSerialized]
            public bool ignoreNeutralizeAttackThreshold;

            /// <summary>
            /// Builds a one-target record for effects that do not come from an attack: the target
            /// is the source, the only decided target and the only aim entry, and the range param
            /// is a plain ElementaryRangeParam.
            /// </summary>
            public static FxListenerBase<T, U>.FxInfo MakeElementary(string fxId, ReferenceHelper target)
            {
                return new FxInfo
                {
                    effectDefine = Singleton<MasterManager>.Instance.BattleEffects.Find(fxId),
                    rangeParam = new ElementaryRangeParam(true, 0.0f),
                    source = target.Object,
                    decidedTargets = new ReferenceHelper[1] { target },
                    aimOrder = new ReferenceHelper[1] { target },
                };
            }
        }

        [NonSerialized]
        protected U _myBrain;
        [NonSerialized]
        protected BattleBrainBase _myBattleBrain;
        /// <summary>
        /// Key of the record that the FX_ animation events act on; null or empty makes those events
        /// return without doing anything.
        /// </summary>
        [NonSerialized]
        protected string _infoForAnimationEvent;
        [NonSerialized]
        private CinemachineCollisionImpulseSource _impulseSource;
        private Animator _animator;

        private string _name;

        /// <summary>
        /// Seconds of system time that ObserveAllBulletsCompleted waits before giving up on the
        /// release flag.
        /// </summary>
        private const float BULLET_RELEASE_TIMEOUT = 20f;

        /// <summary>
        /// Attaches the listener to target, or to the brain's own object when target is null, and
        /// wires in the brain, its BattleBrainBase and the first Animator found in its children;
        /// Start destroys any instance whose brain was not set this way.
        /// </summary>
        public static T AddComponent(GameObject target, U brain)
        {
            var owner = (target != null) ? target : brain.gameObject;
            var binder = owner.AddComponent<T>();
            binder._myBrain = brain;
            binder._myBattleBrain = brain.GetComponent<BattleBrainBase>();
            binder._animator = brain.GetComponentInChildren<Animator>();
            return binder;
        }

        public U CharacterBrain { get { return _myBrain; } }

        public BattleBrainBase BattleBrain { get { return _myBattleBrain; } }

        /// <summary>
        /// Copies the attack inputs into a new record, builds its aim order, and stores it under a
        /// fresh 16-character random key, which is returned whether or not storing succeeded.
        /// </summary>
        public override string PrepareFxInfo(MmBattleEffect.Param effectDefine, IAttackRangeParam attackRangeParam,
                                             GameObject source, SelectionInfo actionInfo,
                                             IReadOnlyList<ReferenceHelper> decidedTargets,
                                             bool forAnimationEvent, bool interceptableBullet,
                                             bool ignoreNeutralizeAttackThreshold)
        {
            FxInfo currentFxInfo = new FxInfo();
            currentFxInfo.effectDefine = effectDefine;
            currentFxInfo.rangeParam = attackRangeParam;
            currentFxInfo.source = source;
            currentFxInfo.decidedTargets = decidedTargets.ToArray();
            currentFxInfo.interceptableBullet = interceptableBullet;
            currentFxInfo.ignoreNeutralizeAttackThreshold = ignoreNeutralizeAttackThreshold;
            currentFxInfo.actionInfo = actionInfo;

            var aimOrder = new List<ReferenceHelper>();
            // ALL aims at every decided target in order. Otherwise AimEach draws AimCount targets
            // at random with repeats allowed; for example decided [A, B] with AimCount 3 can give
            // [B, A, B]. Without AimEach, only the first target is aimed at. Both non-ALL branches
            // index decidedTargets, so that list must be non-empty.
            if (currentFxInfo.rangeParam.RangePickType == RangePickType.ALL)
            {
                aimOrder.AddRange(currentFxInfo.decidedTargets);
            }
            else
            {
                if (currentFxInfo.rangeParam.AimEach)
                {
                    // aim 乱数
                    for (var i = 0; i < currentFxInfo.rangeParam.AimCount; i++)
                    {
                        aimOrder.Add(
                            currentFxInfo.decidedTargets[
                            UnityEngine.Random.Range(0, currentFxInfo.decidedTargets.Length)]);
                    }
                }
                else
                {
                    // Single aim: one entry, the first decided target, regardless of AimCount.
                    aimOrder.Add(currentFxInfo.decidedTargets[0]);
                }
            }

            currentFxInfo.aimOrder = aimOrder.ToArray();

            // A random key keeps several attacks on the same listener apart, so older records stay
            // readable while a new attack is prepared.
            var generateKey = Utils.GetRandomString(16);
            currentFxInfo.accessKey = generateKey;
            // If the key is already present, Add throws and the exception is swallowed: the
            // earlier record stays, the animation-event key is left unchanged, and the same key is
            // still returned.
            try
            {
                _fxInfos.Add(generateKey, currentFxInfo);
                if (forAnimationEvent)
                {
                    _infoForAnimationEvent = generateKey;
                }
            }
            catch (Exception)
            {
            }

            return generateKey;
        }

        public override void ClearFxInfoForAnimationEvent()
        {
            _infoForAnimationEvent = null;
        }

        /// <summary>
        /// Coroutine that ends at once for an empty or unknown key. Otherwise it polls each frame
        /// until all bullets are released, the battle brain leaves battle, or the summed system
        /// delta time reaches BULLET_RELEASE_TIMEOUT.
        /// </summary>
        public override IEnumerator ObserveAllBulletsCompleted(string accessKey)
        {
            if (string.IsNullOrEmpty(accessKey))
            {
                yield break;
            }

            if (_fxInfos.ContainsKey(accessKey) == false)
            {
                yield break;
            }

            FxInfo info = _fxInfos[accessKey];

            // The timeout is summed from TimeManager.SystemTime deltas rather than counted in
            // frames. At 60 fps, with deltas near 0.0167, the 20-second limit is reached after
            // about 1200 frames.
            var timeout = 0f;
            while (info.allBulletReleased == false && _myBattleBrain.IsInBattle())
            {
                timeout += TimeManager.SystemTime.DeltaTime;
                if (timeout >= BULLET_RELEASE_TIMEOUT)
                {
                    break;
                }

                // 最後の弾道が出終わるまで待つ
                yield return null;
            }
        }

        protected FxInfo GetFxInfo(string accessKey)
        {
            return _fxInfos[accessKey];
        }

        /// <summary>
        /// An unknown key counts as finished, so callers never wait on a record that does not
        /// exist; IsAllBulletEmitted follows the same rule.
        /// </summary>
        public override bool IsAllBulletReleased(string key)
        {
            return !_fxInfos.ContainsKey(key) || _fxInfos[key].allBulletReleased;
        }

        public override bool IsAllBulletEmitted(string key)
        {
            return !_fxInfos.ContainsKey(key) || _fxInfos[key].allBulletEmitted;
        }

        /// <summary>
        /// Destroying the component when no brain was injected stops every later method from
        /// running against a null _myBrain.
        /// </summary>
        protected virtual void Start()
        {
            if (_myBrain == null)
            {
                Destroy(this);
                return;
            }

            _name = _myBrain.gameObject.name;
            _impulseSource = GetComponent<CinemachineCollisionImpulseSource>();
        }

        // アニメーションイベントを受け入れ可能かどうか
        public override bool IsReadyForAnimEvent()
        {
            // Ready only while the current animation-event record exists and still has unreleased
            // bullets; a finished or missing record rejects further events.
            FxInfo info = null;
            if (!string.IsNullOrEmpty(_infoForAnimationEvent) &&
                _fxInfos.ContainsKey(_infoForAnimationEvent))
            {
                info = _fxInfos[_infoForAnimationEvent];
            }

            return info != null && info.allBulletReleased == false;
        }

        #region Animation Effect Frame

        /// <summary>
        ///  アニメーションイベント：ボディエフェクト
        /// </summary>
        public override void FX_VisualEffect(int param)
        {
            // The body effect is skipped when the brain has no BodyEffectId. The source is the
            // brain's own object, which serves as both origin and target of the elementary record.
            if (!string.IsNullOrEmpty(_myBrain.BodyEffectId))
            {
                // The frame type is a fixed base value plus param, so the param of the animation
                // event selects among consecutive FrameType values.
                MmBattleEffect.FrameType type = (MmBattleEffect.FrameType)(301 + param);

                var source = ReferenceHelper.Get(_myBrain.gameObject, true, true);
                var info = FxInfo.MakeElementary(_myBrain.BodyEffectId, source);

                var emitted = new List<GameObject>();
                SimpleEmit(info, type, source, ref emitted);
            }
        }

        /// <summary>
        /// 最後に呼ばれたanimationEventのクリップの再生時間の割合を取り出し、フレームを固定
        /// クリップの再生時間というよりは、アニメーションイベントを呼び出すための調整が目的
        /// </summary>
        /// <param name="event_name">フレームを合わせるイベント名</param>
        private void SetEventFramePose(string event_name)
        {
            // Finds the latest event named event_name that lies strictly before the current
            // playback time and samples the clip at that event's time. For example, a 2 s clip at
            // normalizedTime 0.5 is at 1.0 s; with matching events at 0.4 s and 0.9 s the diffs
            // are 0.6 and 0.1, so 0.9 s is chosen.
            AnimatorStateInfo info = _animator.GetCurrentAnimatorStateInfo(0);
            AnimationClip clip = _animator.GetCurrentAnimatorClipInfo(0)[0].clip;
            var currentTime = clip.length * info.normalizedTime;
            AnimationEvent animEvent = null;
            float min = float.MaxValue;
            // Events at or after the current time give a diff of zero or less and are never
            // chosen; if no event qualifies, the pose is left untouched.
            foreach (AnimationEvent ev in clip.events)
            {
                var diff = currentTime - ev.time;
                if (diff > 0f && ev.functionName == event_name && diff < min)
                {
                    min = diff;
                    animEvent = ev;
                }
            }
            if (animEvent is not null)
            {
                //補正してクリップから位置スキンモデルを修正する
                //攻撃の瞬間にモデルの立ち位置がずれる問題を軽減するために、スキンモデルの位置を適切な位置までサンプリング
                clip.SampleAnimation(_animator.gameObject, animEvent.time);
                // After sampling, the animator transform is set to the root rotation and position,
                // so that the sampled pose does not shift the model's standing point.
                _animator.transform.rotation = _animator.rootRotation;
                _animator.transform.position = _animator.rootPosition;
            }
        }

        /// <summary>
        ///  アニメーションイベント：チャージ
        /// </summary>
        public virtual void FX_Charge()
        {
            // Fires only during a battle action sequence with a prepared record; the charge effect
            // is always placed against the first decided target.
            if (_myBattleBrain.IsInBattleActionSequence() == false ||
                string.IsNullOrEmpty(_infoForAnimationEvent))
                return;

            FxInfo info = _fxInfos[_infoForAnimationEvent];
            Emit(info, MmBattleEffect.FrameType.CHARGE, info.effectDefine, info.decidedTargets[0], 0.0f);
        }

        /// <summary>
        ///  アニメーションイベント：銃口発光
        /// </summary>
        public virtual void FX_Muzzle()
        {
            if (_myBattleBrain.IsInBattleActionSequence() == false ||
                string.IsNullOrEmpty(_infoForAnimationEvent))
                return;

            FxInfo info = _fxInfos[_infoForAnimationEvent];
            Muzzle(info, 0.0f);
        }

        /// <summary>
        ///  アニメーションイベント：弾道
        /// </summary>
        public virtual void FX_Bullet()
        {
            if (_myBattleBrain.IsInBattleActionSequence() == false ||
                string.IsNullOrEmpty(_infoForAnimationEvent))
                return;

            // The pose is fixed to the FX_Bullet event frame before bullets spawn, so that locator
            // positions read in ShowEffect match that frame. Bullet then runs as a detached
            // coroutine.
            SetEventFramePose("FX_Bullet");
            FxInfo info = _fxInfos[_infoForAnimationEvent];
            Utils.Async(Bullet(info, 0.0f));
        }

        #endregion

        #region 発光

        /// <summary>
        /// With AimEach, one muzzle flash is emitted per aim entry, AimInterval seconds apart, and
        /// groupLocatorOrder advances with each entry. Otherwise one flash is emitted at the first
        /// decided target.
        /// </summary>
        protected void Muzzle(FxInfo info, float delayOffset)
        {
            if (info.rangeParam.AimEach)
            {
                Utils.Async(IntervalEmit(
                    info,
                    MmBattleEffect.FrameType.MUZZLE,
                    info.effectDefine,
                    info.aimOrder,
                    info.rangeParam.AimInterval,
                    delayOffset
                ));
            }
            else
            {
                Emit(info, MmBattleEffect.FrameType.MUZZLE, info.effectDefine, info.decidedTargets[0], delayOffset);
            }
        }

        /// <summary>
        /// Emits every record of the given frame type from fxId around target, with no attack
        /// record. Spawned objects are appended to emittedBuff when the caller supplies one.
        /// </summary>
        public virtual void FX_SimpleEmit(MmBattleEffect.FrameType frameType, string fxId, ReferenceHelper target, Transform parent = null, List<GameObject> emittedBuff = null)
        {
            FxInfo info = FxInfo.MakeElementary(fxId, target);
            var emitted = new List<GameObject>();
            SimpleEmit(info, frameType, target, ref emitted, parent);
            if (emittedBuff != null)
            {
                emittedBuff.AddRange(emitted);
            }
        }

        /// <summary>
        /// Effects for a vehicle part use the part itself as target and source; all spawned objects
        /// are handed back through emitted.
        /// </summary>
        public override void FX_BreakableVehicleParts(GameObject part, string fxId, MmBattleEffect.FrameType type, out GameObject[] emitted)
        {
            var donePartIds = new List<GameObject>();

            var target = ReferenceHelper.Get(part, true, true);
            var info = FxInfo.MakeElementary(fxId, target);
            SimpleEmit(info, type, target, ref donePartIds);
            emitted = donePartIds.ToArray();
        }

        #endregion

        #region 複数対象指定

        /// <summary>
        /// Emits once per target in order, setting groupLocatorOrder to the index first. interval
        /// is only waited between shots, so 3 targets at 0.5 s take 1 s in total.
        /// </summary>
        private IEnumerator IntervalEmit(
            FxInfo info,
            MmBattleEffect.FrameType type,
            MmBattleEffect.Param define,
            ReferenceHelper[] targets,
            float interval,
            float delayOffset,
            UnityAction<List<GameObject>, ReferenceHelper> eachDone = null,
            UnityAction allDone = null)
        {
            for (var i = 0; i < targets.Length; i++)
            {
                info.groupLocatorOrder = i;

                // While the battle brain is null or dead, a target is skipped with no emit,
                // callback or wait, but the loop goes on and allDone is still invoked at the end.
                if (_myBattleBrain != null && _myBattleBrain.IsDead == false)
                {
                    var target = targets[i];

                    var emitted = Emit(info, type, define, target, delayOffset);

                    if (eachDone != null)
                    {
                        eachDone.Invoke(emitted, target);
                    }

                    if (i + 1 < targets.Length && interval > 0f)
                    {
                        yield return new WaitForSeconds(interval);
                    }
                }
            }

            if (allDone != null)
            {
                allDone.Invoke();
            }
        }

        #endregion

        #region 通常エフェクト

        /// <summary>
        /// Spawns every record in the definition whose frame type matches, in record order, and
        /// returns the objects that ShowEffect actually created.
        /// </summary>
        private List<GameObject> Emit(FxInfo info, MmBattleEffect.FrameType type, MmBattleEffect.Param define, ReferenceHelper target, float delayOffset)
        {
            var emitted = new List<GameObject>();
            foreach (MmBattleEffect.EffectRecord record in define.EffectRecords)
            {
                if (record.FrameType == type)
                {
                    var go = ShowEffect(info, record, target, delayOffset);

                    if (go != null)
                    {
                        emitted.Add(go);
                    }
                }

            }

            return emitted;
        }

        #endregion


        #region 弾道

        /// <summary>
        /// Fires one full EmitBullet sequence per target, with AimInterval between targets, so the
        /// number of callbacks per target matches what Bullet counts.
        /// </summary>
        private IEnumerator IntervalEmitBullet(
            FxInfo info,
            ReferenceHelper[] targets,
            float delayOffset,
            UnityAction onEmitted,
            UnityAction<FX_BulletBehaviourBase> onReleased,
            Action<FxInfo, FX_BulletBehaviourBase, Vector3?, Vector3?, bool> onHit,
            bool noMiss)
        {
            for (var i = 0; i < targets.Length; i++)
            {
                info.groupLocatorOrder = i;

                if (_myBattleBrain != null && _myBattleBrain.IsDead == false)
                {
                    var target = targets[i];

                    // Yielding the nested coroutine makes the next target wait until every volley
                    // for this target, including its FireInterval waits, has run.
                    yield return EmitBullet(info, new[] { target }, delayOffset,
                        onEmitted, onReleased, onHit, noMiss);

                    if (i + 1 < targets.Length)
                    {
                        yield return new WaitForSeconds(info.rangeParam.AimInterval);
                    }
                }
                else
                {
                    // If the shooter dies mid-sequence, one emit and one null release are reported
                    // for every remaining shot before stopping, so the counters still reach their
                    // totals.
                    var remaining = (targets.Length - i) * info.rangeParam.FireCount;
                    for (var r = 0; r < remaining; r++)
                    {
                        if (onEmitted != null)
                        {
                            onEmitted();
                        }

                        if (onReleased != null)
                        {
                            onReleased(null);
                        }
                    }

                    break;
                }
            }
        }

        #region 複数弾道

        /// <summary>
        /// Runs FireCount volleys against targets[0]. Each volley spawns the BULLET records,
        /// attaches damage statements and release and hit handlers to the first bullet behaviour,
        /// then adds child and no-hit decoration, reports onEmitted, waits FireInterval between
        /// volleys, and triggers the camera impulse.
        /// </summary>
        private IEnumerator EmitBullet(
            FxInfo info,
            ReferenceHelper[] targets,
            float delayOffset,
            UnityAction onEmitted,
            UnityAction<FX_BulletBehaviourBase> onReleased,
            Action<FxInfo, FX_BulletBehaviourBase, Vector3?, Vector3?, bool> onHit,
            bool noMiss)
        {
            for (var i = 0; i < info.rangeParam.FireCount; i++)
            {
                var emitted = Emit(info, MmBattleEffect.FrameType.BULLET, info.effectDefine, targets[0], delayOffset);
                // The first spawned BULLET object becomes the parent of the BULLET_CHILD effects
                // below, so the definition needs at least one BULLET record that spawns.
                var infoEmitted = emitted[0];

                // Only behaviours[0] receives damage and handlers; any further BULLET objects in
                // the same volley are initialised but carry no statements.
                var behaviours = InitBulletBehavior(emitted, targets[0], targets, false, info.rangeParam.AimEach, info.interceptableBullet);
                if (behaviours.Count > 0)
                {
                    for (var s = 0; s < targets.Length; s++)
                    {
                        var target = targets[s];

                        if (target.IsAlive)
                        {
                            // One damage statement is calculated per living target and added to
                            // the same bullet, so one hit can deliver damage to several targets.
                            // noMiss clears isMiss on each statement.
                            var statement = BattleCalculator.Calculate(_myBattleBrain, target.BattleBrain,
                                info.actionInfo,
                                ignoreNeutralizeAttackThreshold: info.ignoreNeutralizeAttackThreshold);

                            behaviours[0].AddDamageStatement(statement);

                            if (noMiss)
                            {
                                statement.isMiss = false;
                            }
                        }
                    }

                    // Each volley subscribes once to the release event. When no behaviour exists,
                    // a null release is reported at once, so the release count still advances.
                    behaviours[0].OnReleased += onReleased;

                    behaviours[0].OnHit += (bb, position, direction, intercepted) =>
                    {
                        info.timestampOnHit = Time.time;
                        onHit(info, bb, position, direction, intercepted);
                    };
                }
                else
                {
                    if (onReleased != null)
                    {
                        onReleased(null);
                    }
                }

                // Child effects follow the main bullet in world space, and their own bullet
                // behaviour is removed, so only the main bullet moves and reports hits.
                emitted = Emit(info, MmBattleEffect.FrameType.BULLET_CHILD, info.effectDefine, targets[0], delayOffset);
                foreach (GameObject go in emitted)
                {
                    go.transform.SetParent(infoEmitted.transform, true);
                    var bullet = go.GetComponent<FX_BulletBehaviourBase>();
                    if (bullet != null)
                    {
                        Destroy(bullet);
                    }
                }

                // No-hit copies are initialised with noHit set and interception off, apart from
                // the damage-carrying bullet.
                emitted = Emit(info, MmBattleEffect.FrameType.BULLET_NO_HIT, info.effectDefine, targets[0], delayOffset);
                foreach (GameObject go in emitted)
                {
                    InitBulletBehavior(emitted, targets[0], targets, true, info.rangeParam.AimEach, false);
                }

                if (onEmitted != null)
                {
                    onEmitted();
                }

                // The wait happens before the camera impulse, so each impulse fires one
                // FireInterval after its volley, except for the last volley. onEmitted is called
                // once per volley, before the wait.
                if (i + 1 < info.rangeParam.FireCount)
                {
                    yield return new WaitForSeconds(info.rangeParam.FireInterval);
                }

                if (_impulseSource != null)
                {
                    _impulseSource.GenerateImpulse();
                }
            }
        }

        #region Bullet Behaviour

        /// <summary>
        /// Initialises every bullet behaviour found on the spawned effects, with the brain's object
        /// as shooter and a random offset in the range -0.75 to 0.75 on each axis. Then it asks
        /// each living enemy among damageTargets to activate its hit collider, so that the bullet
        /// can collide with it.
        /// </summary>
        private List<FX_BulletBehaviourBase> InitBulletBehavior(List<GameObject> effects, ReferenceHelper mainTarget, ReferenceHelper[] damageTargets, bool noHit, bool aimEach, bool interceptable)
        {
            var behaviours = new List<FX_BulletBehaviourBase>();
            foreach (var go in effects)
            {
                var behaviourBase = go.GetComponent<FX_BulletBehaviourBase>();
                if (behaviourBase != null)
                {
                    behaviourBase.Initialize(
                        mainTarget,
                        ReferenceHelper.Get(_myBrain.gameObject, true, true),
                        new Vector3(
                            UnityEngine.Random.Range(-0.75f, 0.75f),
                            UnityEngine.Random.Range(-0.75f, 0.75f),
                            UnityEngine.Random.Range(-0.75f, 0.75f)),
                        noHit,
                        aimEach,
                        interceptable
                    );
                    behaviours.Add(behaviourBase);
                }
            }

            for (var i = 0; i < damageTargets.Length; i++)
            {
                var target = damageTargets[i];
                // Only living targets whose battle brain is an EnemyBattleBrain get the request;
                // other targets are left alone.
                if (target.IsAlive && target.BattleBrain is EnemyBattleBrain)
                {
                    target.Object.GetComponent<EnemyBehavior>().RequestActivateHitCollider();
                }
            }

            return behaviours;
        }

        #endregion

        #endregion

        #endregion

        #region 単数弾道指定

        /// <summary>
        /// Starts the volley coroutine and counts its callbacks into the record's emitted and
        /// released flags, then waits through ObserveAllBulletsCompleted. The counters live in
        /// local closures, so each call to Bullet keeps its own counts.
        /// </summary>
        protected IEnumerator Bullet(FxInfo info, float delayOffset)
        {
            if (info.rangeParam.AimEach)
            {
                // For example, with 3 aim targets and a FireCount of 2, total is 6. Emits and
                // releases are both counted per volley.
                var total = info.aimOrder.Length * info.rangeParam.FireCount;
                if (total > 0)
                {
                    var emitted = 0;
                    var released = 0;

                    Utils.Async(IntervalEmitBullet(
                        info,
                        info.aimOrder.ToArray(),
                        delayOffset,
                        onEmitted: () =>
                        {
                            emitted++;

                            if (emitted == total)
                            {
                                info.allBulletEmitted = true;
                            }
                        },
                        onReleased: bullet =>
                        {
                            released++;

                            if (released == total)
                            {
                                info.allBulletReleased = true;
                            }
                        },
                        onHit: OnHitBullet,
                        noMiss: false
                    ));
                }
                else
                {
                    info.allBulletReleased = true;
                    info.allBulletEmitted = true;
                }
            }
            else
            {
                // In this single-target path, one onEmitted call per volley is compared with
                // FireCount. With a count of zero, only the released flag is set.
                if (info.rangeParam.FireCount > 0)
                {
                    var emitted = 0;
                    var released = 0;
                    Utils.Async(EmitBullet(
                        info,
                        info.decidedTargets,
                        delayOffset,
                        onEmitted: () =>
                        {
                            emitted++;

                            if (emitted == info.rangeParam.FireCount)
                            {
                                info.allBulletEmitted = true;
                            }
                        },
                        onReleased: bullet =>
                        {
                            released++;

                            if (released == info.rangeParam.FireCount)
                            {
                                info.allBulletReleased = true;
                            }
                        },
                        onHit: OnHitBullet,
                        noMiss: false
                    ));
                }
                else
                {
                    info.allBulletReleased = true;
                }
            }

            // The wait ends on release, battle end or timeout, whichever comes first; the volleys
            // keep running on their own coroutine either way.
            yield return ObserveAllBulletsCompleted(info.accessKey);
        }

        /// <summary>
        /// Intercepted bullets and AimEach bullets show a single HIT effect at their target. Other
        /// bullets show a CENTRAL_HIT effect and then stagger HIT effects over every target the
        /// bullet reports.
        /// </summary>
        private void OnHitBullet(FxInfo info, FX_BulletBehaviourBase bb, Vector3? position, Vector3? direction, bool intercepted)
        {
            if (intercepted)
            {
                EachHitEffect(info.effectDefine, bb.Target, position, direction, null);
                return;
            }

            if (info.rangeParam.AimEach)
            {
                EachHitEffect(info.effectDefine, bb.Target, position, direction, null);
            }
            else
            {
                CentralHitEffect(info.effectDefine, bb.Target, position, direction, null);
                Utils.Async(MultiEachHit(info, bb, position, direction, intercepted));
            }
        }

        /// <summary>
        /// Each target waits 0.2 s first, the first included, so n targets finish after 0.2 × n
        /// seconds. The direct target reuses the bullet's hit position; the others get a point
        /// found by a raycast or estimated along the line.
        /// </summary>
        private IEnumerator MultiEachHit(FxInfo info, FX_BulletBehaviourBase bb, Vector3? position, Vector3? direction, bool intercepted)
        {
            var targets = bb.GetHitTargets();
            foreach (var target in targets)
            {
                yield return new WaitForSeconds(0.2f);

                if (target == bb.Target)
                {
                    EachHitEffect(info.effectDefine, target, position, direction, null); // 最初が直接ヒット
                }
                else
                {
                    // Falls back to the bullet's current position when the hit carried no
                    // position.
                    var sourcePos = position != null ? position.Value : bb.transform.position;
                    var dist = target.HitLocatorPosition - sourcePos;
                    var ray = new Ray(sourcePos, dist.normalized);
                    // A ray from the hit point toward the target's hit locator, limited to the
                    // distance between them and to the Hit layer, gives the surface point where
                    // the effect is shown.
                    if (Physics.Raycast(ray, out var hit, dist.magnitude, LayerMask.GetMask("Hit")))
                    {
                        EachHitEffect(info.effectDefine, target, hit.point, direction, null);
                    }
                    else
                    {
                        // With no ray hit, the point is pulled back from the locator by the
                        // target's movement radius. For example, with a distance of 5 and a radius
                        // of 1, the point is 4 units from the source. Dead targets use no
                        // pullback.
                        var grace = 0f;
                        if (target.IsAlive)
                        {
                            grace = target.CharacterBrain.Movement.Radius;
                        }
                        EachHitEffect(info.effectDefine, target, sourcePos + (dist.normalized * (dist.magnitude - grace)), direction, null);
                    }
                }
            }
        }

        private void OnHitIntercepter(FxInfo info, FX_BulletBehaviourBase bb, Vector3? position, Vector3? direction, bool intercepted)
        {
            EachHitEffect(info.effectDefine, bb.Target, position, direction, null);
        }

        /// <summary>
        /// Fires a volley from an existing record at a single target with noMiss set. No emit or
        /// release callbacks are passed, so the record's completion flags are not touched; hits
        /// show only HIT effects.
        /// </summary>
        public override void EmitIntercepter(string key, ReferenceHelper target)
        {
            FxInfo info = GetFxInfo(key);
            var targets = new[] { target };
            Utils.Async(EmitBullet(info, targets, 0.0f, null, null, OnHitIntercepter, noMiss: true));
        }

        #endregion

        #region ベア弾道

        /// <summary>
        /// Spawns the matching records with no delay offset, appends them to emitted when that list
        /// exists, and reparents them when parentOverride is given, keeping their world pose.
        /// </summary>
        private void SimpleEmit(FxInfo info, MmBattleEffect.FrameType type, ReferenceHelper target,
                                  ref List<GameObject> emitted, Transform parentOverride = null)
        {
            foreach (MmBattleEffect.EffectRecord record in info.effectDefine.EffectRecords)
            {
                if (record.FrameType == type)
                {
                    var go = ShowEffect(info, record, target, 0f);

                    if (go != null)
                    {
                        if (emitted != null)
                        {
                            emitted.Add(go);
                        }

                        if (parentOverride != null)
                        {
                            go.transform.SetParent(parentOverride);
                        }
                    }
                }
            }
        }

        #endregion

        #region 射撃場所

        /// <summary>
        /// EachHitEffect and CentralHitEffect differ only in the frame type they pass to HitEffect.
        /// </summary>
        public override void EachHitEffect(MmBattleEffect.Param define, ReferenceHelper target,
                                           Vector3? hitPosition, Vector3? hitDirection,
                                           UnityAction<GameObject> eachDone)
        {
            HitEffect(define, MmBattleEffect.FrameType.HIT, target, hitPosition, hitDirection, eachDone);
        }

        public override void CentralHitEffect(MmBattleEffect.Param define, ReferenceHelper target,
                                              Vector3? hitPosition, Vector3? hitDirection,
                                              UnityAction<GameObject> eachDone)
        {
            HitEffect(define, MmBattleEffect.FrameType.CENTRAL_HIT, target, hitPosition, hitDirection, eachDone);
        }

        /// <summary>
        /// Places each matching record relative to its origin and then applies the record's
        /// rotation offset. The spawn is done by ShowSimpleEffect, after the record's DelayTime.
        /// Origins other than OWNER and TARGET keep the zero position and identity rotation.
        /// </summary>
        private void HitEffect(MmBattleEffect.Param define, MmBattleEffect.FrameType type, ReferenceHelper target,
                                Vector3? hitPosition, Vector3? hitDirection, UnityAction<GameObject> eachDone)
        {
            foreach (MmBattleEffect.EffectRecord record in define.EffectRecords)
            {
                if (record.FrameType == type)
                {
                    Vector3 position = Vector3.zero;
                    Quaternion rotation = Quaternion.identity;
                    Transform parent = null;
                    switch (record.Origin)
                    {
                        case MmBattleEffect.Origin.OWNER:
                            LocatorFinder.Find(_myBrain.gameObject, record.Locator,
                                               out position, out rotation);
                            if (record.IsChild)
                            {
                                parent = LocatorFinder.Find(_myBrain.gameObject, record.Locator);
                            }
                            break;
                        case MmBattleEffect.Origin.TARGET:
                            // The __HIT locator places the effect at the reported hit point,
                            // facing the camera. When no hit point exists, the record falls
                            // through to the locator lookup and its name is looked up on the
                            // target.
                            if (record.Locator.Equals("__HIT") && hitPosition.HasValue)
                            {
                                position = hitPosition.Value;
                                rotation = Quaternion.LookRotation((Singleton<CamController>.Instance.Camera.transform.position - position).normalized, Vector3.up);
                            }
                            else if (!string.IsNullOrEmpty(record.Locator))
                            {
                                Transform locator = LocatorFinder.Find(target.Object, record.Locator);
                                position = locator.TransformPoint(record.Position);
                                rotation = locator.rotation;
                                LocatorFinder.Find(target.Object, record.Locator,
                                                   out position, out rotation);
                                if (record.IsChild)
                                {
                                    parent = LocatorFinder.Find(target.Object, record.Locator);
                                }
                            }
                            else
                            {
                                //位置
                                position = target.Position + target.Rotation * record.Position;

                                //向きは飛来してきた慣性に従わせる
                                rotation = Quaternion.LookRotation(Vector3.ProjectOnPlane(hitDirection.Value * -1, Vector3.up).normalized, Vector3.up);

                                // The locator-less branch faces against the incoming direction,
                                // flattened to the horizontal plane, so hitDirection must have a
                                // value in that case.
                                if (record.IsChild)
                                {
                                    parent = target.Object.transform;
                                }
                            }
                            break;
                    }

                    // The record's Euler rotation is applied on top of the computed rotation, in
                    // local space.
                    rotation = rotation * Quaternion.Euler(record.Rotation);

                    Utils.Async(ShowSimpleEffect(record, parent, position,
                                                       rotation, record.Scale, eachDone));
                }
            }
        }

        #endregion

        #region エフェクト停止

        /// <summary>
        /// Spawns the BROKEN_3_TRIGGER effects of fxId at this object, turned horizontally toward
        /// the camera, and returns the largest DestroyDelayTime among those records. Returns 0 when
        /// fxId is empty, when no such record exists, or when the lookup raises
        /// IdNotFoundException.
        /// </summary>
        public override float DestroyEffect(string fxId)
        {
            var delay = 0f;

            if (!string.IsNullOrEmpty(fxId))
            {
                try
                {
                    var def = Singleton<MasterManager>.Instance.BattleEffects.Find(fxId);
                    foreach (MmBattleEffect.EffectRecord record in def.EffectRecords)
                    {
                        if (record.FrameType == MmBattleEffect.FrameType.BROKEN_3_TRIGGER)
                        {
                            // Keeps a running maximum; for example, delays of 0.5 and 1.2 give
                            // 1.2.
                            delay = delay < record.DestroyDelayTime ? record.DestroyDelayTime : delay;
                            var position = transform.position;
                            var rotation = Quaternion.LookRotation(
                                Vector3.ProjectOnPlane(
                                    Singleton<CamController>.Instance.Camera.transform.position -
                                    transform.position, Vector3.up).normalized);
                            Utils.Async(ShowSimpleEffect(record, null, position, rotation, record.Scale, null));
                        }
                    }
                }
                catch (IdNotFoundException)
                {
                    delay = 0f;
                }
            }

            return delay;
        }


        #endregion

        #region 表示

        /// <summary>
        /// Picks the origin object by record origin: OWNER or an unknown value uses the brain,
        /// TARGET uses the target object, WEAPON uses the record's source. The prefab is then
        /// placed at that object's locator, or at the target's pose when the origin object is null.
        /// Delayed records start inactive and are activated later by ActiveDelay.
        /// </summary>
        private GameObject ShowEffect(FxInfo info, MmBattleEffect.EffectRecord record, ReferenceHelper target, float delayOffset)
        {
            GameObject prefab = Singleton<EffectAssetManager>.Instance.GetPrefab(record.AssetName);

            var source = _myBrain.gameObject;
            switch (record.Origin)
            {
                case MmBattleEffect.Origin.OWNER:
                    source = _myBrain.gameObject;
                    break;
                case MmBattleEffect.Origin.TARGET:
                    source = target.Object;
                    break;
                case MmBattleEffect.Origin.WEAPON:
                    source = info.source;
                    break;
                default:
                    break;
            }

            Transform parent;
            Vector3 position, scale;
            Quaternion rotation;
            ReferenceHelper positionReference;

            if (source != null)
            {
                var sourceTransform = source.transform;

                if (!string.IsNullOrEmpty(record.Locator))
                {
                    // The named locator is looked up with groupLocatorOrder, so successive shots
                    // in an interval sequence can come from different locators of the same group.
                    // When none is found, the origin's own transform is used.
                    Transform specified = LocatorFinder.Find(source, record.Locator, false, info.groupLocatorOrder);
                    if (specified != null)
                    {
                        sourceTransform = specified;
                    }
                }

                // Child effects divide the record scale by the parent's lossy scale so that the
                // world size matches the record, with a zero axis treated as 1. For example, a
                // record scale of 2 under a parent of 4 gives a local scale of 0.5.
                parent = record.IsChild ? sourceTransform : null;

                // 位置と向き
                position = sourceTransform.position;
                rotation = sourceTransform.rotation;

                // サイズ
                scale = record.IsChild ?
                    new Vector3(
                        record.Scale.x / (sourceTransform.lossyScale.x == 0 ? 1 : sourceTransform.lossyScale.x),//子供で親にパーティクル化エフェクトがアタッチされていて自身にアタッチされて無いと親で設定されたスケールにつられて子のスケールもでかくなる現象のためのfix loosy対応版
                        record.Scale.y / (sourceTransform.lossyScale.y == 0 ? 1 : sourceTransform.lossyScale.y),
                        record.Scale.z / (sourceTransform.lossyScale.z == 0 ? 1 : sourceTransform.lossyScale.z))
                    : record.Scale;

                positionReference = ReferenceHelper.Get(sourceTransform.gameObject, false, false);
            }
            else
            {
                parent = null;
                position = target.Position;
                rotation = target.Rotation;
                scale = record.Scale;
                positionReference = target;
            }

            // The prefab is deactivated for the instantiate call when a delay is set, so the clone
            // starts inactive, and is switched back on right after. The shared prefab is therefore
            // left active.
            prefab.SetActive(record.DelayTime == 0f);

            GameObject effect = GameObject.Instantiate(prefab);
            prefab.SetActive(true);

            effect.name = info.effectDefine.FxId + ":" + effect.name;
            effect.transform.SetParent(parent, true);
            effect.transform.position = position;
            effect.transform.rotation = rotation;

            // Every particle renderer in the new effect gets camera motion vectors and has GPU
            // instancing turned off.
            foreach (var renderer in effect.GetComponentsInChildren<ParticleSystemRenderer>())
            {
                renderer.motionVectorGenerationMode = MotionVectorGenerationMode.Camera;
                renderer.enableGPUInstancing = false;
            }

            // 位置誤差修正
            effect.transform.position = effect.transform.TransformPoint(record.Position);
            // Position and rotation offsets are applied in the effect's own local frame after the
            // base pose is set; scale is applied last.
            effect.transform.rotation = effect.transform.rotation * Quaternion.Euler(record.Rotation);
            effect.transform.localScale = scale;

            // Sound for a delayed effect is attached only once the effect is active; an effect
            // without a delay gets its sound at once.
            if (record.DelayTime > 0f)
            {
                Utils.Async(ActiveDelay(record.DelayTime, effect, positionReference, record, () =>
                {
                    if (effect != null)
                    {
                        // 同時発生したエフェクトおのおのから個別にサウンドが再生されるため、ディレイあとにアタッチ
                        AddSoundComponent(effect, record.Sound);
                    }
                }));
            }
            else
            {
                AddSoundComponent(effect, record.Sound);
            }

            return effect;
        }

        /// <summary>
        /// After the delay, the effect is moved back to the reference object's current pose, with
        /// the record's offsets added again, so it follows an origin that moved during the wait.
        /// Then it is activated.
        /// </summary>
        private IEnumerator ActiveDelay(float delay, GameObject effect,
                                 ReferenceHelper locator, MmBattleEffect.EffectRecord record,
                                 UnityAction onActive)
        {
            yield return new WaitForSeconds(delay);

            if (effect != null)
            {
                if (locator != null)
                {
                    effect.transform.position = locator.Position;
                    effect.transform.rotation = locator.Rotation;

                    effect.transform.position = effect.transform.TransformPoint(record.Position);
                    effect.transform.rotation = effect.transform.rotation * Quaternion.Euler(record.Rotation);
                }

                effect.SetActive(true);
            }

            // onActive runs even when the effect was destroyed during the wait; the caller's own
            // null check covers that case.
            onActive();
        }

        /// <summary>
        /// With a non-empty sound name, the effect gets a kinematic Rigidbody and an AkGameObj, and
        /// the sound event is posted on that object.
        /// </summary>
        private void AddSoundComponent(GameObject effect, string sound)
        {
            if (!string.IsNullOrEmpty(sound))
            {
                var body = effect.AddComponent<Rigidbody>();
                body.isKinematic = true;
                effect.AddComponent<AkGameObj>();
                AkSoundEngine.PostEvent(sound, effect);
            }
        }


        #endregion

        #region カットシーン用系

        // 攻撃eventを伴わない発光生成
        public override void EffectPlay(ReferenceHelper target, string fxId, Transform parent = null, UnityAction<GameObject[]> callback = null)
        {
            Utils.Async(EffectPlayCoroutine(target, fxId, parent, callback));
        }

        /// <summary>
        /// Waits for the effect assets to load, then spawns the charge, muzzle and hit-type frames
        /// in that fixed order, all under parent if given. The callback receives every spawned
        /// object; bullet frames are not spawned here.
        /// </summary>
        private IEnumerator EffectPlayCoroutine(ReferenceHelper target, string fxId, Transform parent, UnityAction<GameObject[]> callback)
        {
            yield return LoadEffect(fxId);

            var emitted = new List<GameObject>();
            var info = FxInfo.MakeElementary(fxId, target);
            SimpleEmit(info, MmBattleEffect.FrameType.CHARGE, target, ref emitted, parent);
            SimpleEmit(info, MmBattleEffect.FrameType.MUZZLE, target, ref emitted, parent);
            SimpleEmit(info, MmBattleEffect.FrameType.HIT, target, ref emitted, parent);
            SimpleEmit(info, MmBattleEffect.FrameType.WALL_HIT, target, ref emitted, parent);
            SimpleEmit(info, MmBattleEffect.FrameType.AIR_HIT, target, ref emitted, parent);
            SimpleEmit(info, MmBattleEffect.FrameType.CENTRAL_HIT, target, ref emitted, parent);

            if (callback != null)
            {
                callback(emitted.ToArray());
            }
        }

        /// <summary>
        /// Records the id before loading, so OnDestroy releases it even when the load is still
        /// pending; the coroutine waits only when the asset is not yet ready.
        /// </summary>
        public override IEnumerator LoadEffect(string fxId)
        {
            _loadedTemporaryFxs.Add(fxId);
            Singleton<EffectAssetManager>.Instance.Load(fxId);
            if (Singleton<EffectAssetManager>.Instance.IsReady(fxId) == false)
            {
                yield return Singleton<EffectAssetManager>.Instance.WaitReady(fxId);
            }
        }

        /// <summary>
        /// Releases every recorded load once the effect asset manager exists; nothing is released
        /// when it is already gone.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (Singleton<EffectAssetManager>.Instance != null)
            {
                for (var i = 0; i < _loadedTemporaryFxs.Count; i++)
                {
                    Singleton<EffectAssetManager>.Instance.Release(_loadedTemporaryFxs[i]);
                }
            }
        }

        /// <summary>
        /// The prefab is fetched before the delay, and instantiation happens after it, directly
        /// under parent. Position, rotation and scale are applied as given, with no record offsets
        /// added here.
        /// </summary>
        private IEnumerator ShowSimpleEffect(MmBattleEffect.EffectRecord record, Transform parent,
                                            Vector3 position, Quaternion rotation, Vector3 scale,
                                            UnityAction<GameObject> eachDone)
        {
            GameObject prefab = Singleton<EffectAssetManager>.Instance.GetPrefab(record.AssetName);
            yield return new WaitForSeconds(record.DelayTime);

            GameObject effect = GameObject.Instantiate(prefab, parent);
            effect.transform.position = position;
            effect.transform.rotation = rotation;
            effect.transform.localScale = scale;

            foreach (var renderer in effect.GetComponentsInChildren<ParticleSystemRenderer>() )
            {
                renderer.motionVectorGenerationMode = MotionVectorGenerationMode.Camera;
                renderer.enableGPUInstancing = false;
            }

            AddSoundComponent(effect, record.Sound);

            if (eachDone != null)
            {
                eachDone(effect);
            }
        }

        #endregion

        /// <summary>
        /// Returns the brain object's name cached in Start; it stays null if Start has not run.
        /// </summary>
        private string GetName()
        {
            return _name;
        }
    }
}
