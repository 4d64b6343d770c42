/*
 * Runs an enemy's game logic on top of CharacterBrain. On instantiation it preloads action
 * effects, picks a navmesh agent type and area from the enemy's size, randomizes the scale,
 * attaches an animation-event helper and a PlayMakerFSM from a template, and sets the wanted flag.
 * Each bullet hit is optionally boosted for bosses, recorded as the last damage source, and run
 * through damage, special-act mods, rush gain and the AI. OnHpIsZero freezes that source as the
 * killing one, and OnKilled uses it for experience, drop rate and buffs before fading out,
 * dropping items and destroying the object. Enemy master data is looked up by character ID
 * throughout.
 */
using System.Collections;
using System.Collections.Generic;
using Dogs.Core;
using Dogs.Fx;
using Dogs.Item;
using Dogs.Library;
using Dogs.Map;
using Dogs.Master;
using Garvaren.Character;
using Garvaren.Core;
using Garvaren.Debugging;
using Garvaren.Fx;
using Garvaren.UI;
using UnityEngine;

namespace Dogs.Character
{
    public class EnemyBrain : CharacterBrain
    {
        [System.NonSerialized]
        EnemyAnimEvent m_animEvent;

        [System.NonSerialized]
        EnemyAi m_ai;

        /// <summary>
        /// Counts only the updates that pass the readiness and player checks, so the angle to the
        /// player is refreshed on every other such frame.
        /// </summary>
        int m_frameCount = 0;

        bool m_fxRequested;

        /// <summary>
        /// 死亡時攻撃を担当したダメージソース
        /// </summary>
        BulletSource m_killDamageSource = null;

        /// <summary>
        /// 最後に被弾したダメージソース
        /// </summary>
        BulletSource m_lastDamageSource = null;

        /// <summary>
        /// 半径
        /// </summary>
        public float Radius { get; private set; }

        /// <summary>
        /// プレイヤー方向とのなす角度
        /// </summary>
        public float AngleToPlayer { get; private set; }

        /// <summary>
        /// 生成したオブジェクト
        /// </summary>
        [System.NonSerialized]
        List<GameObject> m_children = new List<GameObject>();

        ModEntity[] m_modsBuffer = new ModEntity[10];

        /// <summary>
        /// Holds the running repeat coroutine so that a new request or StopRepeatNoMotionAction can
        /// stop it. The coroutine clears it when it finishes.
        /// </summary>
        IEnumerator m_repeatAction = null;

        /// <summary>
        /// 沈む状態にある
        /// </summary>
        public bool Diving
        {
            get { return m_diving; }

            // Forwards to the behavior's Dive animator bool before storing the value. Setting the
            // same value again still reapplies the bool.
            set
            {
                if (value)
                {
                    GetBehavior().IntoDiving();
                }
                else
                {
                    GetBehavior().ExitDiving();
                }

                m_diving = value;
            }
        }

        #region Fsm.Data

        /// <summary>
        /// 相手の残存HP
        /// </summary>
        public float HpPercent => GetHpPercent();

        private bool m_bossFlag = false;
        private bool m_wantedFlag = false;

        #endregion

        EnemyBehavior GetBehavior()
        {
            // The cast throws InvalidCastException if the behavior is not an EnemyBehavior.
            return (EnemyBehavior)m_behavior;
        }

        void Awake()
        {
            CharacterDitherFade df = GetComponent<CharacterDitherFade>();
            if (df != null)
            {
                // Hides the character at once, with zero duration and zero delay, so it stays
                // invisible until something shows it.
                df.Hide(0.0f, true, 0.0f);
            }
        }

        protected override void InitializeOnInstantiated(CharacterEntity entity)
        {
            if (entity != null)
            {
                // Preloads the effects of any EnemyActEntity in equipment slots 0–9 that has an
                // ActionFxId, so they are loaded before an action needs them.
                for (int i = 0; i < 10; i++)
                {
                    EnemyActEntity e = entity.GetEquipment((CharacterEntity.EquipSlot)i) as EnemyActEntity;
                    if (e != null && !string.IsNullOrEmpty(e.ActionFxId))
                    {
                        FxManager.Instance.Load(e.ActionFxId);
                    }
                }
            }

            //エージェントタイプを決める
            UnityEngine.AI.NavMeshBuildSettings m_settingsS = UnityEngine.AI.NavMesh.GetSettingsByIndex(0);
            UnityEngine.AI.NavMeshBuildSettings m_settingsM = UnityEngine.AI.NavMesh.GetSettingsByIndex(1);
            UnityEngine.AI.NavMeshBuildSettings m_settingsL = UnityEngine.AI.NavMesh.GetSettingsByIndex(2);
            UnityEngine.AI.NavMeshBuildSettings m_settingsXL = UnityEngine.AI.NavMesh.GetSettingsByIndex(3);
            UnityEngine.AI.NavMeshAgent agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
            int areaMask = 0;

            // Build settings at indexes 0–3 are used for S, M, L and XL. The area mask is a single
            // bit, so area index 3 gives a mask of 8. A size matching none of the four cases
            // leaves areaMask at 0 and the agent type unchanged.
            switch (GetMmEnemy().Size)
            {
                case MmEnemy.Size.SIZE_S:
                    agent.agentTypeID = m_settingsS.agentTypeID;
                    areaMask = 1 << UnityEngine.AI.NavMesh.GetAreaFromName("S");
                    break;

                case MmEnemy.Size.SIZE_M:
                    agent.agentTypeID = m_settingsM.agentTypeID;
                    areaMask = 1 << UnityEngine.AI.NavMesh.GetAreaFromName("M");
                    break;

                case MmEnemy.Size.SIZE_L:
                    agent.agentTypeID = m_settingsL.agentTypeID;
                    areaMask = 1 << UnityEngine.AI.NavMesh.GetAreaFromName("L");
                    break;

                case MmEnemy.Size.SIZE_X:
                    agent.agentTypeID = m_settingsXL.agentTypeID;
                    areaMask = 1 << UnityEngine.AI.NavMesh.GetAreaFromName("XL");
                    break;
            }

            agent.areaMask = areaMask;

            // Places the agent on its current position again after its type and mask have changed.
            agent.Warp(this.transform.position);

            MmEnemy.Param enemy = GetMmEnemy();
            // The uniform scale is drawn between ScaleMin and ScaleMax. Radius scales with it: an
            // agent radius of 0.5 at scale 1.4 gives 0.7, which GetDistanceFromPc subtracts.
            float scale = Random.Range(enemy.ScaleMin, enemy.ScaleMax);
            this.transform.localScale = Vector3.one * scale;

            Animator animator = this.gameObject.GetComponentInChildren<Animator>();
            if (animator != null)
            {
                m_animEvent = EnemyAnimEvent.Attach(animator, this);
            }


            Radius = agent.radius * scale;

            m_ai = this.gameObject.GetComponent<EnemyAi>();

            // The state machine is added at runtime from Resources path "EnemyAI/" plus the
            // enemy's Ai name. It falls back to common_ai when the name is empty and starts
            // immediately.
            PlayMakerFSM pmfsm = this.gameObject.AddComponent<PlayMakerFSM>();
            FsmTemplate tpl = null;
            if (!string.IsNullOrEmpty(enemy.Ai))
            {
                tpl = Resources.Load<FsmTemplate>("EnemyAI/" + enemy.Ai);
            }
            else
            {
                tpl = Resources.Load<FsmTemplate>("EnemyAI/common_ai");
            }
            pmfsm.SetFsmTemplate(tpl);
            pmfsm.Fsm.Start();

            //キャラクターIDをもとに指名手配フラグをセット
            CharacterEntity ce = GetEntity();
            // The wanted flag is set only here, when the character ID appears in the Wanteds
            // master dictionary.
            if (ce != null && MasterManager.Wanteds.Dict.ContainsKey(ce.CharacterId))
            {
                m_wantedFlag = true;
            }
        }

        /// <summary>
        /// 自分のマスターパラメータを取得
        /// </summary>
        public MmEnemy.Param GetMmEnemy()
        {
            // Looks up the master table on every call and needs a non-null entity.
            return MasterManager.Enemies.Find(GetEntity().CharacterId);
        }

        protected override void OnUpdate()
        {
            base.OnUpdate();
            if (!GameManager.IsReady())
            {
                return;
            }

            GameObject pc = GameManager.GetPlayerGameObject(0);
            if (pc == null)
            {
                return;
            }

            if (m_frameCount % 2 == 0)
            {
                // The angle is unsigned, from 0 to 180 degrees, and includes any height difference
                // between this enemy and the player.
                AngleToPlayer = Vector3.Angle(transform.forward, (pc.transform.position - transform.position));
            }

            m_frameCount++;
        }

        protected override IEnumerator OnStart()
        {
            yield return new WaitUntil(() => FxManager.IsInitialized);
        }

        void OnDestroy()
        {
        }

        protected override void OnBulletHitImpl(BulletSource ds)
        {
            // The boost applies only to bosses hit by a source whose owner's brain is a DogBrain.
            // Parameter 0, summed over the protector and collar, is a percent chance; since
            // Range(0, 100) yields 0–99, a value of 100 always passes. Parameter 1 is a percent
            // increase: at 20, DamageMin 10 becomes ceil(10 × 120 / 100) = 12. The change is
            // written into ds itself, so every later step sees it.
            if (IsBoss())
            {
                if (ds.Owner != null && ds.Owner.Brain != null && ds.Owner.Brain is DogBrain)
                {
                    CharacterEntity owner = ds.Owner;
                    float rate = ModUtils.GetParams_Sum(MmMod.ProcessType.DAMAGE_UP_RATIO_FROM_WANTED, 0,
                        owner.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR),
                        owner.GetEquipment(CharacterEntity.EquipSlot.COLLAR)
                        );
                    if (UnityEngine.Random.Range(0, 100) < rate)
                    {
                        float increase = ModUtils.GetParams_Sum(MmMod.ProcessType.DAMAGE_UP_RATIO_FROM_WANTED, 1,
                            owner.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR),
                            owner.GetEquipment(CharacterEntity.EquipSlot.COLLAR)
                            );
                        if (increase != 0)
                        {
                            ds.DamageMin = Mathf.CeilToInt(ds.DamageMin * (100f + increase) / 100f);
                            ds.DamageMax = Mathf.CeilToInt(ds.DamageMax * (100f + increase) / 100f);
                        }
                    }

                }
            }

            // Recorded before the damage steps run; OnHpIsZero copies it as the killing source.
            m_lastDamageSource = ds;

            ProcRegularDamage(ds);
            ProcAttributeDamage(ds);
            ProcSpecialAct(ds);
            RushAccumulate(ds);

            DungeonManager.UpdateMaxDamage(ds.GetRegularDamage());

            if (m_ai != null)
            {
                m_ai.OnBulletHit(ds);
            }
        }

        protected override void OnHpIsZero()
        {
            // The null check keeps the first killing source, so hits that land after death cannot
            // replace it.
            if (GetEntity().IsDead() && m_killDamageSource == null)
            {
                //止めの攻撃源を記録
                m_killDamageSource = m_lastDamageSource;
            }
        }

        /// <summary>
        /// Each mod on the bullet runs in list order, so one hit can trigger several acts. Process
        /// types not listed here are ignored.
        /// </summary>
        void ProcSpecialAct(BulletSource ds)
        {
            for (int i = 0; i < ds.Mods.Count; i++)
            {
                ModEntity mod = ds.Mods[i];
                switch (mod.MmMod.ProcessType)
                {
                    case MmMod.ProcessType.NAKAMAYOBI:
                        StartCoroutine(Mod_Nakamayobi(mod.MmMod.StrParam));
                        break;
                    case MmMod.ProcessType.SELF_DESTRUCT:
                        Mod_SelfDestruct();
                        break;
                    case MmMod.ProcessType.INDUCT_EXPLODE:
                        Mod_InductExplode(mod.MmMod.GetFloatParam(0));
                        break;
                    case MmMod.ProcessType.DIVE:
                        Mod_Dive();
                        break;
                    case MmMod.ProcessType.SURFACE:
                        Mod_Surface();
                        break;
                    case MmMod.ProcessType.HIDE:
                        Mod_Hide(mod.MmMod.GetFloatParam(0), mod.MmMod.GetFloatParam(1));
                        break;
                    case MmMod.ProcessType.APPEAR:
                        Mod_Appear(mod.MmMod.GetFloatParam(0), mod.MmMod.GetFloatParam(1));
                        break;
                    case MmMod.ProcessType.DISAPPEAR:
                        Mod_Disappear(mod.MmMod.GetFloatParam(0));
                        break;
                }
            }
        }

        /// <summary>
        /// Searches around the midpoint between the player and this enemy; with the enemy at the
        /// origin and the player at (10,0,0), the center is (5,0,0). It makes up to 10 random tries
        /// within 8 units, each checking the navmesh within 0.1 on all areas. The first hit wins
        /// and is set to face the player. If every try misses, nothing spawns. Otherwise the new
        /// enemy's effects load first, then the coroutine waits for the spawn callback and tracks
        /// the object in m_children.
        /// </summary>
        IEnumerator Mod_Nakamayobi(string enemyId)
        {
            Vector3 p0 = GameManager.GetPlayerGameObject(0).transform.position;
            Vector3 p1 = this.transform.position;
            Vector3 center = p1 + (p0 - p1) * 0.5f;
            Vector3 decidedPosition = Vector3.zero;
            Quaternion decidedRotation = Quaternion.identity;
            bool posDecided = false;

            for (int i = 0; i < 10; i++)
            {
                Vector2 offset = UnityEngine.Random.insideUnitCircle * 8.0f;
                UnityEngine.AI.NavMeshHit hit;

                if (UnityEngine.AI.NavMesh.SamplePosition(
                    new Vector3(center.x + offset.x, center.y, center.z + offset.y),
                    out hit, 0.1f, -1))
                {
                    decidedPosition = hit.position;
                    decidedRotation = Quaternion.LookRotation((p0 - decidedPosition).normalized, Vector3.up);
                    posDecided = true;
                    break;
                }
            }

            if (!posDecided)
            {
                yield break;
            }

            List<string> fxIds = new List<string>();
            FxUtils.CollectEnemyFxId(enemyId, ref fxIds);
            yield return FxUtils.Load(fxIds);

            GameObject spawned = null;

            DungeonManager.SpawnEnemy(
                enemyId,
                decidedPosition,
                decidedRotation,
                instance => spawned = instance);

            yield return new WaitUntil(() => spawned != null);

            m_children.Add(spawned);
        }

        void Mod_SelfDestruct()
        {
            SelfDestruct();
        }

        void Mod_InductExplode(float range)
        {
            // Squared distances avoid a square root. Only other enemies whose master data has
            // ChainExplode set join the chain.
            float sqrRange = range * range;
            List<EnemyBrain> chainLink = new List<EnemyBrain>();

            foreach (CharacterBrain brain in CharacterBrain.GetAll())
            {
                if (brain != this && brain is EnemyBrain)
                {
                    if ((transform.position - brain.transform.position).sqrMagnitude <= sqrRange
                        && MasterManager.Enemies.Find(brain.GetEntity().CharacterId).ChainExplode)
                    {
                        chainLink.Add((EnemyBrain)brain);
                    }
                }
            }

            if (chainLink.Count == 0)
            {
                return;
            }

            List<EnemyBrain> sorted = new List<EnemyBrain>(chainLink.Count);

            sorted.Add(chainLink[0]);

            // Insertion sort, nearest first; a tie goes in front of the existing equal entry.
            // Distances of 4, 1 and 3 end up ordered 1, 3, 4.
            for (int i = 1; i < chainLink.Count; i++)
            {
                float sqrCurr = (chainLink[i].transform.position - transform.position).sqrMagnitude;
                int pos = 0;
                for (; pos < sorted.Count; pos++)
                {
                    float sqrPos = (sorted[pos].transform.position - transform.position).sqrMagnitude;
                    if (sqrCurr <= sqrPos)
                    {
                        //ソートされた状態で追加したい要素以下の値が来たら挿入位置である
                        break;
                    }
                }
                sorted.Insert(pos, chainLink[i]);
            }

            // Detonation is staggered by index, so the nearest enemy explodes at once and each
            // further one explodes CHAIN_EXPLODE_DELAY later.
            for (int i = 0; i < sorted.Count; i++)
            {
                //誘爆させる
                sorted[i].ChainExplode(i * Const.CHAIN_EXPLODE_DELAY);
            }
        }

        void Mod_Dive()
        {
            Diving = true;
        }

        void Mod_Surface()
        {
            Diving = false;
        }

        void Mod_Hide(float duration, float delay)
        {
            // Hide fades out and sets ignore on; Appear fades back in and clears it.
            m_ditherFade.Hide(duration, false, delay);
            SetIgnore(true);
        }

        void Mod_Appear(float duration, float delay)
        {
            m_ditherFade.Show(duration, true, delay);
            SetIgnore(false);
        }

        void Mod_Disappear(float duration)
        {
            Disappear(1.0f, 0.0f);
        }

        void ChainExplode(float delay)
        {
            StartCoroutine(ChainExplodeCoroutine(delay));
        }

        IEnumerator ChainExplodeCoroutine(float delay)
        {
            // The delay advances with system time, so a zero delta stalls it, and a delay of 0
            // self-destructs without waiting a frame.
            for (float t = 0.0f; t < delay; t += TimeManager.SystemTime.DeltaTime)
            {
                yield return null;
            }
            SelfDestruct();
        }

        /// <summary>
        /// 生成したオブジェクトが存在している数を返す
        /// </summary>
        public int ChildrenCount
        {
            get
            {
                int count = 0;
                // Walks backwards so that RemoveAt does not skip an element. Destroyed objects
                // compare equal to null and are pruned as they are found.
                for (int i = m_children.Count - 1; i >= 0; i--)
                {
                    if (m_children[i] != null)
                    {
                        count++;
                    }
                    else
                    {
                        //参照が失われた要素を除去
                        m_children.RemoveAt(i);
                    }
                }
                return count;
            }
        }

        protected override IEnumerator OnKilled(bool selfDestruction)
        {
            MmEnemy.Param par = MasterManager.Enemies.Find(GetEntity().CharacterId);

            // Fires the enemy's on-kill act from its own transform before any reward is given.
            if (!string.IsNullOrEmpty(par.ActOnKilled))
            {
                EnemyActEntity dx = new EnemyActEntity(par.ActOnKilled);
                if (dx != null)
                {
                    BulletSource.Fire(dx, GetEntity(), transform, transform, transform, 0, false);
                }
            }

            //経験値
            CharacterEntity pc = GameManager.GetActivePc();

            // Experience is given only for a kill that is not a self-destruction and only while
            // the active PC is alive. The EXP_UP chance and bonus come from the killing source:
            // Exp 50 with a bonus of 25 gives ceil(62.5) = 63.
            if (selfDestruction == false && pc != null && pc.Hp > 0)
            {
                int extraExp = GetMmEnemy().Exp;
                float percent = ModUtils.GetParams_Sum(MmMod.ProcessType.EXP_UP, 0, m_killDamageSource);
                if (UnityEngine.Random.Range(0, 100) < percent)
                {
                    int before = extraExp;
                    float plusPercent = ModUtils.GetParams_Sum(MmMod.ProcessType.EXP_UP, 1, m_killDamageSource);
                    extraExp = Mathf.CeilToInt(before * (100 + plusPercent) / 100f);
                }
                pc.AddExp(extraExp, -1);
            }

            FxEmitter.DestroyEffect(GetMmEnemy().FxId, this.transform);


            GetBehavior().Dead();

            if (m_ditherFade != null)
            {
                m_ditherFade.Hide(1.0f, false, 0.0f);
                // Items drop and the object is destroyed only after the fade-out finishes.
                yield return new WaitUntil(() => m_ditherFade.IsHidden);
            }

            float extraDropCountCoefficient = 1.0f;

            // The drop bonus counts only when the killing source belongs to the active PC; an
            // ITEMDROP_RATE_UP of 30 gives a coefficient of 1.3.
            if (m_killDamageSource != null && m_killDamageSource.Owner == pc)
            {
                //みつける確率アップ系の値はスキルの値のみとしアイテムなどとは対象外とする
                extraDropCountCoefficient = 1.0f + (
                    ModUtils.GetParams_Sum(MmMod.ProcessType.ITEMDROP_RATE_UP, 0, m_killDamageSource) / 100.0f
                    );
                Garvaren.Debugging.Logger.Important("drop extraDropCountCoefficient:{0:0.00} name:'{1}'",
                    extraDropCountCoefficient, Name);
            }

            // Only the first item supplier ID is used.
            DungeonManager.ItemGenerateEnemy(GetMmEnemy().ItemSupplierId[0], this.gameObject.transform.position, IsBoss(), extraDropCountCoefficient);
            //指名手配Sフラグを決定する死亡武器記録
            if (m_lastDamageSource != null)
            {
                //最後のダメージから使った武器が最後に倒した武器とする
                DungeonManager.SetDeadDamageWeapon(m_lastDamageSource.SourceDefinishionId);
            }

            CharacterEntity ce = GetEntity();
            if (IsBoss())
            {
                // A boss reports its kill whether or not it is in the Wanteds table.
                DungeonManager.KillWanted(ce.CharacterId);
            }



            //ターゲット種別を決定するため、保持しているフラグを取り出す
            if (MasterManager.Wanteds.Dict.ContainsKey(ce.CharacterId))
            {   // ターゲットに設定されているため討伐

                if (IsBoss())
                {
                    SoundManager.Instance.PlayWantedKill();
                }
                else
                {
                    SoundManager.Instance.PlayJingle(SoundManager.JingleType.JINGLE_BOUNTY);
                }

                // プラットフォーム毎にトロフィー処理を実施
                int flagValue = FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_008") + 1;
                if (flagValue < 999999)
                {
                    FlagManager.SetFlag("SF_EXTEND_FLAG_008", flagValue);
                }

                if (GameManager.IsPlayStation4Platform())
                {
                    if (flagValue >= 100)
                    {
                        GameManager.UnlockTrophy("TROPHY_ID_BOUNTY_BONUS_004_PLACEHOLDER");
                    }
                    else if (flagValue >= 50)
                    {
                        GameManager.UnlockTrophy("TROPHY_ID_BOUNTY_BONUS_003_PLACEHOLDER");
                    }
                    else if (flagValue >= 30)
                    {
                        GameManager.UnlockTrophy("TROPHY_ID_BOUNTY_BONUS_002_PLACEHOLDER");
                    }
                }
            }

            if (m_killDamageSource != null && m_killDamageSource.Owner != null)
            {
                // The shared buffer is read right after FindModOfType fills it, using the returned
                // count. Each mod's StrParam names a buff that is given to the killer.
                int count0 =
                    ModUtils.FindModOfType(MmMod.ProcessType.DAMAGE_UP_RATIO_ON_KILL, ref ModUtils.SharedBuffer, this.m_killDamageSource);
                for (int i = 0; i < count0; i++)
                {
                    //指定時間ダメージ割合の増加
                    ModEntity mod = ModUtils.SharedBuffer[i];
                    m_killDamageSource.Owner.AddBuff(mod.MmMod.StrParam, true, false);
                }
            }
            Destroy(this.gameObject);
        }

        public void Test(Transform myself, Transform target, params IBulletSource[] bulletSources)
        {
            m_animEvent.Test(myself, target, bulletSources);
        }

        public void NoMotionAction(int actNumber)
        {
            // actNumber is cast directly to an equipment slot.
            EnemyActEntity ax = GetEntity().GetEquipment(((CharacterEntity.EquipSlot)actNumber), true) as EnemyActEntity;
            m_animEvent.NoMotionAction(ax);
        }

        public void RepeatNoMotionAction(int actNumber, float interval, int countRepeat, bool startWith)
        {
            // Any running repeat is stopped first, so a negative interval only stops it. A
            // negative countRepeat repeats forever. startWith adds a wait before the first action;
            // with interval 2, count 3 and startWith false, actions run at 0, 2 and 4 seconds.
            if (m_repeatAction != null)
            {
                StopCoroutine(m_repeatAction);
            }
            if (interval >= 0.0f)
            {
                m_repeatAction = RepeatNoMotionActionCoroutine(actNumber, interval, countRepeat, startWith);
                StartCoroutine(m_repeatAction);
            }
        }

        IEnumerator RepeatNoMotionActionCoroutine(int actNumber, float interval, int countRepeat, bool startWith)
        {
            for (int i = 0; i < countRepeat || countRepeat < 0; i++)
            {
                if (i > 0 || startWith)
                {
                    for (float t = 0.0f; t < interval; t += TimeManager.SystemTime.DeltaTime)
                    {
                        yield return null;
                    }
                }
                NoMotionAction(actNumber);
            }
            m_repeatAction = null;
        }

        public void StopRepeatNoMotionAction()
        {
            if (m_repeatAction != null)
            {
                StopCoroutine(m_repeatAction);
                m_repeatAction = null;
            }
        }

        public float GetHpPercent()
        {
            float hp = GetEntity().Hp;
            float maxHp = GetEntity().GetMaxHp();
            // Returns a percentage, not a fraction: 30 of 120 HP gives 25.
            float hpPercent = hp / maxHp * 100.0f;

            return hpPercent;
        }

        public bool IsBoss()
        {
            return m_bossFlag;
        }

        public void SetBoss(bool setFlag)
        {
            m_bossFlag = setFlag;
        }

        public bool IsWanted()
        {
            return m_wantedFlag;
        }

        public override float GetDistanceFromPc()
        {
            // Measures to the enemy's edge rather than its center and never returns less than 0. A
            // center distance of 5 with radius 0.7 gives 4.3.
            return Mathf.Clamp(base.GetDistanceFromPc() - Radius, 0.0f, float.MaxValue);
        }

        public float DistanceFromPc
        {
            get { return GetDistanceFromPc(); }
        }

        /// <summary>
        /// ラッシュ蓄積量増加処理
        /// </summary>
        private void RushAccumulate(BulletSource ds)
        {
            // Only hits that are not rush hits and that come from an item add that item's
            // RushGaugeAdd to the active PC's DogBrain.
            if (ds.Rush == false)
            {
                DogBrain brain = GameManager.GetActivePc().Brain as DogBrain;
                if (ds.ReferenceToOriginal != null && ds.ReferenceToOriginal is ItemEntity)
                {
                    ItemEntity item = (ItemEntity)ds.ReferenceToOriginal;
                    if (brain != null && item != null)
                    {
                        // ラッシュ増加量を加算する
                        brain.AddRushPower(item.RushGaugeAdd);
                    }
                }
            }
        }
    }
}
