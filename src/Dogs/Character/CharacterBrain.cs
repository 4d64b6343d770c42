/*
 * Shared base component for characters: it binds a CharacterEntity, drives the NavMeshAgent speed
 * every frame, ticks damage-over-time and buff timers in FixedUpdate, and turns bullet hits into
 * HP changes through a chain of equipment, mod and buff modifiers. Initialize runs either from the
 * spawner or from Start, which passes a null entity once GameManager is ready; Update and
 * FixedUpdate do nothing until it has finished. Damage, healing and self-destruction all write to
 * the entity's Hp. The first of DecreaseHp reaching zero, SelfDestruct or Disappear marks the
 * character killed, calls SetIgnore(true) to strip collisions and avoidance, and starts the
 * matching exit coroutine. Subclasses extend behaviour through the protected virtual On* hooks
 * instead of Unity's own messages.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Garvaren.UI;
using Garvaren.Core;
using Garvaren.Character;
using Garvaren.Library;
using System;
using Rewired;
using TMPro;
using UnityEngine.Events;
using Dogs.Core;
using Dogs.Master;
using Dogs.Character;
using Dogs.Map;
using Dogs.Item;

namespace Dogs.Character
{
/// <summary>
/// すべてのキャラクターに共通なロジックを定義するクラスです。実装自体は継承先で行います。
/// </summary>
[DisallowMultipleComponent]
[SelectionBase]
public class CharacterBrain : MonoBehaviour, IBulletReceiver
{
	/// <summary>
	/// Cached line-of-sight result for one target, stored with the frame it was computed on so
	/// IsInsight can skip raycasts for a while.
	/// </summary>
	private class CheckInsightInfo
	{
		public int m_lastFrameCount;
		public bool m_lastResult;
	}

	/// <summary>
	/// Number of frames a cached sight result is reused. A check made at frame 100 is returned
	/// unchanged through frame 110 and is recomputed at frame 111.
	/// </summary>
	private const int INTERVAL_OF_RAYCAST_TO_CHECK_INSIGHT = 10;

	[SerializeField] private bool m_ignore = false;
	/// <summary>
	/// Set only at the end of Initialize; Update and FixedUpdate return early while it is false.
	/// </summary>
	private bool _initialized = false;

	/// <summary>
	/// A negative value means no override. Update then uses the entity's own speed instead.
	/// </summary>
	[SerializeField] private float m_speedOverride = -1f;
	[SerializeField] private float m_angularSpeedOverride = -1f;
	private NavMeshAgent m_agent;

	/// <summary>
	/// While set, positive regular damage is clamped to zero and attribute damage is skipped
	/// entirely.
	/// </summary>
	protected bool m_diving;					// もぐるフラグ

	[System.NonSerialized] private string m_name;

	[System.NonSerialized] protected CharacterEntity m_characterEntity; // エンティティ


	[System.NonSerialized] protected CharacterBehavior m_behavior;
	[System.NonSerialized] protected CharacterDitherFade m_ditherFade;  // フェードのやつ

	/// <summary>
	/// Added in Start, so both distance getters return 0 until Start has run.
	/// </summary>
	private PcDistance m_pcDistance;			// 距離計測のやつ
	/// <summary>
	/// Guards DecreaseHp, SelfDestruct and Disappear so that only one exit path ever starts.
	/// </summary>
	private bool m_alreadyKilled = false;
	protected bool m_invincibleFlag = false;

	/// <summary>
	/// Keys read through FlagManager and Const. A nonzero hard-core flag selects the hard variants
	/// of the damage tutorial and of the angle coefficients.
	/// </summary>
	private const string _hardCoreModeFlagId = "SF_EXTEND_FLAG_001";
	private const string _hardCoreCoefId = "HARDCORE_DAMAGEREDUCTION_COEF";
	/// <summary>
	/// Angle thresholds in degrees, read through Const, that GetDamageAngleReduction compares
	/// against the hit angle.
	/// </summary>
	private const string _damageAngleBackId = "ENEMY_DAMAGE_ANGLE_BACK";
	private const string _damageAngleSideId = "ENEMY_DAMAGE_ANGLE_SIDE";

	// 音声
	public struct Voice
	{
		/// <summary>
		/// Clip keys intended for PlayBattleVoice, which does nothing in this base class.
		/// </summary>
		public static string V_part_damage = "V_part_damage";		// ダメージ
		public static string V_part_damage_L = "V_part_damage_L";   // ダメージ 大
		public static string V_part_tank_corruption = "V_part_tank_corruption"; // 連撃崩れ
		public static string V_part_tank_wreck = "V_part_tank_wreck"; // 連撃崩し
		public static string V_part_tank_escape = "V_part_tank_escape"; // 連撃解除
		public static string V_part_response_L = "V_part_response_L"; // 応答 - 大
		public static string V_part_response = "V_part_response"; // 応答
		public static string V_part_damage_burn = "V_part_damage_burn"; // 状態異常 - 炎
		public static string V_part_damage_freeze = "V_part_damage_freeze"; // 状態異常 - 凍結
		public static string V_part_awake = "V_part_awake"; // 戦闘開始
		public static string V_part_injury_L = "V_part_injury_L"; // HP低下 - 大
		public static string V_part_injury = "V_part_injury"; // HP低下
		public static string V_part_anxiety_L = "V_part_anxiety_L"; // SP低下 - 大
		public static string V_part_anxiety = "V_part_anxiety"; // SP低下
		public static string V_part_low_sp_L = "V_part_low_sp_L"; // SP枯渇 - 大
		public static string V_part_low_sp = "V_part_low_sp"; // SP枯渇
		public static string V_part_annihilated = "V_part_annihilated"; // 全滅
		public static string V_part_motivation = "V_part_motivation";
		public static string V_part_tongue = "V_part_tongue";
		public static string V_part_running = "V_part_running"; // ダッシュ
		public static string V_part_running_tired_L = "V_part_running_tired_L"; // ダッシュ疲れ - 大
		public static string V_part_running_tired = "V_part_running_tired"; // ダッシュ疲れ
		public static string V_part_breath = "V_part_breath"; // 息切れ
		public static string V_part_attack = "V_part_attack"; // 攻撃
		public static string V_part_call_toAll_battle = "V_part_call_toAll_battle"; // 一斉は戦闘開始
		public static string V_part_escape = "V_part_escape"; // 脱出
	}

	public bool Ignore
	{
		get { return m_ignore; }
	}

	public bool IsInitialized
	{
		get { return _initialized; }
	}

	/// <summary>
	/// Read by Update to replace the entity's base speed while the value is zero or above.
	/// </summary>
	public float SpeedOverride
	{
		set { m_speedOverride = value; }
		get { return m_speedOverride; }
	}

    public float AngularSpeedOverride
    {
        set { m_angularSpeedOverride = value; }
        get { return m_angularSpeedOverride; }
    }

	/// <summary>
	/// キャラクターのインスタンスを初期化します。
	/// 生成元から呼ばれることを意図しているメソッドです。
	/// それ以外から使用しないでください。
	/// </summary>
	public void Initialize(CharacterEntity entity)
	{
		// Components are cached before SetEntity, so the hooks that SetEntity and
		// InitializeOnInstantiated invoke already see m_behavior, and Update sees m_agent.
		m_behavior = GetComponent<CharacterBehavior>();
		m_agent = GetComponent<NavMeshAgent>();

		SetEntity(entity);

		InitializeOnInstantiated(entity);

		// Keeps the per-buff effect objects in step with the entity's buff list through OnAddBuff
		// and OnRemoveBuff.
		GetEntity().RegisterBuffListener(OnAddBuff, OnRemoveBuff);

		// The tutorial flags load only for DogBrain outside the first quest. Otherwise both stay
		// at -1, which IsRushMaxTutorialOpened reports as already opened and which
		// ProcRegularDamage's == 0 check skips.
		if (this is DogBrain && !DungeonManager.IsFirstQuest())
		{
			// ダメチュ
			if (FlagManager.GetIntegerFlag(_hardCoreModeFlagId) == 0)
			{
				_tutorialDamageOpened = FlagManager.GetIntegerFlag("F_TUTORIAL_DAMAGE_OPENED");
			}
			else
			{
				_tutorialDamageOpened = FlagManager.GetIntegerFlag("F_TUTORIAL_DAMAGE_HARD_OPENED");
			}
			// 全力疾走チュ
			_tutorialRushMaxOpened = FlagManager.GetIntegerFlag("F_TUTORIAL_RUSHMAX_OPENED");
		}

		// Set last, so the frame updates start only after the entity, hooks and buff listeners are
		// in place.
		_initialized = true;
	}

	protected string Name
	{
		get
		{
			// Uses m_name first, then the GameObject's name, and finally a placeholder once the
			// object has been destroyed.
			if (m_name != null) return m_name;
			if (gameObject != null) return gameObject.name;
			return "(Destroyed)";
		}
	}

	#region 簡潔化したライフサイクルメソッド

	/// <summary>
	/// キャラクター実体がインスタンス化された時に、そのモデルが
	/// 持つ情報を元に追加の初期化を行うための抽象メソッド。
	/// </summary>
	protected virtual void InitializeOnInstantiated(CharacterEntity entity) { }

	/// <summary>
	/// キャラクターエンティティがセットされた時に呼ばれます。
	/// </summary>
	protected virtual void OnSetEntity(CharacterEntity entity) { }

	/// <summary>
	/// ダメージ状態異常が発動した際に呼ばれます。引数はダメージを受けたかどうか
	/// </summary>
	protected virtual void OnDot(bool isDamaged) { }
	#endregion

	#region Voice
	/// <summary>
	/// Both default to doing nothing. Subclasses supply the behaviour.
	/// </summary>
	public virtual void PlayBattleVoice(string name) { }
	public virtual void ChangeOtherTarget() { }
	#endregion

	#region インスタンスの列挙
	/// <summary>
	/// このMonoBehaviourを継承しているクラスのインスタンスを列挙する
	/// </summary>
	public static IReadOnlyList<CharacterBrain> GetAll()
	{
		// Returns the live static list, so its contents change as components are enabled or
		// disabled.
		return s_instances;
	}
	/// <summary>
	/// One list shared by every CharacterBrain. OnEnable and OnDisable keep it limited to enabled
	/// components.
	/// </summary>
	private static List<CharacterBrain> s_instances = new List<CharacterBrain>();

	private void OnEnable()
	{
		s_instances.Add(this);
		OnEnabled();
	}

	private void OnDisable()
	{
		s_instances.Remove(this);
		OnDisabled();
	}

	protected virtual void OnEnabled() { }
	protected virtual void OnDisabled() { }

	#endregion インスタンスの列挙

	private IEnumerator Start()
	{
		// Waits for the game to be ready. If the spawner has already called Initialize, the null
		// initialization below is skipped.
		yield return new WaitUntil(() => GameManager.IsReady());
		if (!_initialized)
		{
			Initialize(null);
		}

		m_ditherFade = GetComponent<CharacterDitherFade>();
		// PcDistance is added at runtime here, after initialization, so distance queries depend on
		// Start having reached this point.
		m_pcDistance = gameObject.AddComponent<PcDistance>();

		// Start完了後に下の処理
		yield return OnStart();
	}

	/// <summary>
	/// Startでの初期化完了後に呼ばれます。
	/// </summary>
	protected virtual IEnumerator OnStart()
	{
		yield break;
	}

	private void Update()
	{
		if (!IsInitialized) { return; }
		if (m_agent != null) {
			// Without an override, entity speed 50 gives an agent speed of 5. With override 3 and
			// speed ratio 1.5, it gives (3 × 1.5) / 10 = 0.45.
			m_agent.speed = (SpeedOverride < 0) ? GetEntity().GetSpeed() / 10f : (SpeedOverride * GetEntity().GetSpeedRatio()) / 10f;
		}

		OnUpdate();
	}

	private void FixedUpdate()
	{
		if (!IsInitialized) { return; }
		// DoT ticks are processed before the buff timers advance on the same scaled step.
		DoT();
		// バフの時間経過（ゲーム速度を反映）
		GetEntity().UpdateBuffRemainingTime(Time.fixedDeltaTime * TimeManager.InGameTime.TimeScale);

		OnFixedUpdate();
	}

	/// <summary>
	/// DoT攻撃を行います
	/// </summary>
	private void DoT()
	{
		// 無敵状態なら状態異常ダメージは無効
		if (IsInvincible())
		{
			// Returning here also skips the DoT countdown, so the tick timers pause while the
			// character is invincible.
			return;
		}

		bool isDamageProced = false;
		// The loop walks a copy, so it stays valid if the entity's buff list changes while damage
		// is applied.
		foreach (var buff in new List<BuffEntity>(GetEntity().Buffs))
		{
			if ((MmBuff.ProcessType.DOT_FIRE == buff.MmBuff.ProcessType) ||
				(MmBuff.ProcessType.DOT_COLD == buff.MmBuff.ProcessType) ||
				(MmBuff.ProcessType.DOT_POISON == buff.MmBuff.ProcessType) ||
				(MmBuff.ProcessType.DOT_LIGHTNING == buff.MmBuff.ProcessType))
			{
				bool damageProced = false;
				// Param 2 is the tick interval and buff.Value is the countdown to the next tick.
				// With interval 1.0, Value 0.01 and a scaled step of 0.02, Value drops to -0.01,
				// one tick fires, and Value becomes 0.99, carrying the overshoot forward. At most
				// one tick fires per buff per step.
				float duration = buff.MmBuff.GetParam(2);
				buff.Value -= Time.fixedDeltaTime * TimeManager.InGameTime.TimeScale;
				if (buff.Value <= 0)
				{
					damageProced = true;
					buff.Value += duration;
				}

				if (damageProced)
				{
					if (damageProced)
					{
						// Integer Random.Range excludes its maximum, so the +1 makes param 1
						// inclusive: params 3 and 5 roll 3, 4 or 5.
						int damage = UnityEngine.Random.Range((int)buff.MmBuff.GetParam(0), (int)buff.MmBuff.GetParam(1) + 1);
						DecreaseHp(damage);

						// 状態異常ダメージ時のSE再生用
						if (damage != 0 && !isDamageProced)
						{
							isDamageProced = true;
						}

						// The popup appears for every tick, including ticks that roll zero.
						Singleton<MenuManager>.Instance.CreateDamagePopup(gameObject, damage, UiUtils.ColorType.NORMAL, false);
					}
				}
			}
		}

		// 状態異常ダメージ時のSE再生用
		OnDot(isDamageProced);
	}

	/// <summary>
	/// Updateの置き換えメソッドです。
	/// </summary>
	protected virtual void OnUpdate() { }

	/// <summary>
	/// FixedUpdateの置き換えメソッドです。
	/// </summary>
	protected virtual void OnFixedUpdate() { }

	//
	// エンティティのアクセサ
	//
	public CharacterEntity GetEntity()
	{
		return m_characterEntity;
	}

	public void SetEntity(CharacterEntity entity)
	{
		// OnSetEntity runs on every assignment, including the null entity passed from Start.
		m_characterEntity = entity;
		OnSetEntity(entity);
	}

	#region 視野角内にいるか調べるやつ
	public bool IsInsight(GameObject target)
	{
		// Sight is measured to the target's camera locator, not to its root position.
		var targetTransform = LocatorFinder.Find(target, Const.CAMERA_LOCATOR_NAME);
		return IsInsight(targetTransform);
	}

	private Dictionary<Transform, CheckInsightInfo> _checkInsightInfos = new Dictionary<Transform, CheckInsightInfo>();

	public bool IsInsight(Transform target)
	{
		CheckInsightInfo info;
		// A new entry starts at frame 0 with a false result, so a first query at frame count 10 or
		// less returns false without casting a ray. Entries remain for the component's lifetime.
		if (_checkInsightInfos.ContainsKey(target))
		{
			info = _checkInsightInfos[target];
		}
		else
		{
			info = new CheckInsightInfo();
			_checkInsightInfos.Add(target, info);
		}

		if (Time.frameCount > info.m_lastFrameCount + INTERVAL_OF_RAYCAST_TO_CHECK_INSIGHT)
		{
			// The ray runs from this character's camera locator to the target, stops at the
			// target's distance and ignores trigger colliders.
			var location = LocatorFinder.Find(this.gameObject, Const.CAMERA_LOCATOR_NAME);
			var v = target.position - location.position;
			var hits = Physics.RaycastAll(location.position, v.normalized, v.magnitude, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);
			bool blocked = false;
			foreach (var hit in hits)
			{
				// Hits on this character's own hierarchy or the target's root hierarchy are
				// skipped. Any other collider on the path blocks sight.
				if (hit.transform.IsChildOf(transform) || hit.transform.IsChildOf(target.root)) continue;
				blocked = true;
				break;
			}
			info.m_lastResult = !blocked;
			info.m_lastFrameCount = Time.frameCount;
		}
		return info.m_lastResult;
	}
	#endregion

	void IBulletReceiver.OnBulletHit(BulletSource ds)
	{
		// === リロードするリロード ============
		CharacterEntity player = GameManager.GetActivePc();
		// Instant-reload mods apply only when the active player character fires an item-sourced
		// bullet that hits a non-dog character.
		if (ds.Owner == player && ds.ReferenceToOriginal is ItemEntity)
		{
			if (!(this is DogBrain))
			{
				// FindModOfType fills the shared buffer and returns how many entries are valid.
				// Each mod rolls independently, and since Range(0, 100) yields 0 to 99, a param of
				// 30 gives a 30% chance.
				int modCount = ModUtils.FindModOfType(MmMod.ProcessType.IMMEDIATE_RELOAD_ON_HIT, ref ModUtils.SharedBuffer, ds);
				for (int i = 0; i < modCount; i++)
				{
					int hitRateReload = (int)ModUtils.SharedBuffer[i].MmMod.GetFloatParam(0);
					if (UnityEngine.Random.Range(0, 100) < hitRateReload)
					{
						(ds.ReferenceToOriginal as ItemEntity).Reload(true);
					}
				}
			}
		}

		// === HPを回復するリロード ============
		if (ds.Owner != null && ds.OwnerObj != null && ds.OwnerObj.IsAlive)
		{
			int modCount = ModUtils.FindModOfType(MmMod.ProcessType.HEAL_ON_HIT, ref ModUtils.SharedBuffer, ds);
			for (int i = 0; i < modCount; i++)
			{
				ModEntity mod = ModUtils.SharedBuffer[i];
				int hitRate = (int)mod.MmMod.GetFloatParam(0);

				// モッドのヒット確率チェック
				if (UnityEngine.Random.Range(0, 100) < hitRate)
				{
					float healRate = mod.MmMod.GetFloatParam(1);
					// Max HP 200 and heal rate 5 give ceil(10) = 10. Heal then adds the shooter's
					// CURE_UP bonus on top.
					int value = Mathf.CeilToInt((GetEntity().GetMaxHp() * healRate) / 100);

					// 射撃したキャラクターを回復
					ds.OwnerObj.Object.GetComponent<CharacterBrain>()?.Heal(value);
				}
			}
		}

		// The subclass hook runs after all mod effects of the hit have been applied.
		OnBulletHitImpl(ds);
	}

	/// <summary>
	/// 被弾時の処理おを行います
	/// </summary>
	protected virtual void OnBulletHitImpl(BulletSource ds)
	{
	}

	/// <summary>
	/// 包括物理ダメージ
	/// </summary>
	protected int ProcRegularDamage(BulletSource ds)
	{
		// Returns 0 early with no popup, tutorial or HP change.
		if (!ds.IsRequiredRegularDamage())
		{
			return 0;
		}

		int damage = 0;

		CharacterEntity character = this.GetEntity();

		// -------- 包括物理ダメージ --------
		int regularDamage = ds.GetRegularDamage();
		if (m_diving)
		{
			// While diving, positive damage becomes 0 but negative values, which heal, pass
			// through unchanged.
			regularDamage = Mathf.FloorToInt(Mathf.Clamp(regularDamage, float.MinValue, 0));
		}

		// 防具・首輪
		var reductionRateForPc = ModUtils.GetParam_AddByPercentage(MmMod.ProcessType.DAMAGE_REDUCTION_RATIO, regularDamage,
			character.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR), character.GetEquipment(CharacterEntity.EquipSlot.COLLAR));
		// Subtracts the amount ModUtils derives from the protector and collar
		// DAMAGE_REDUCTION_RATIO mods.
		damage = (int)Mathf.Clamp(regularDamage - reductionRateForPc, float.MinValue, float.MaxValue);

		// ノーダメージサムタイム系
		if (damage > 0)
		{
			// Every NO_DAMAGE_SOMETIMES mod on the protector or collar rolls separately. Any
			// single success zeroes the damage.
			int modCount = ModUtils.FindModOfType(MmMod.ProcessType.NO_DAMAGE_SOMETIMES, ref ModUtils.SharedBuffer,
				character.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR), character.GetEquipment(CharacterEntity.EquipSlot.COLLAR));
			for (int i = 0; i < modCount; i++)
			{
				int hitRateNoDamage = (int)ModUtils.SharedBuffer[i].MmMod.GetFloatParam(0);
				if (UnityEngine.Random.Range(0, 100) < hitRateNoDamage)
				{
					damage = 0;
				}
			}
		}
		// 与ダメUp系
		if (damage > 0)
		{
			float addRate = 0f;
			int modCount = ModUtils.FindModOfType(MmMod.ProcessType.DAMAGE_UP_RATIO_ON_HIT, ref ModUtils.SharedBuffer, ds);
			for (int i = 0; i < modCount; i++)
			{
				ModEntity mod = ModUtils.SharedBuffer[i];
				int hitRateDUp = (int)mod.MmMod.GetFloatParam(0);
				if (UnityEngine.Random.Range(0, 100) < hitRateDUp)
				{
					addRate += mod.MmMod.GetFloatParam(1);
				}
			}
			// Successful rolls add their rates together. Damage 40 with a total rate of 25 adds
			// ceil(10) = 10, giving 50.
			int hitDUp = Mathf.CeilToInt(damage * addRate / 100);
			damage += hitDUp;
		}


		// HP満タン時ダメージ上昇系
		if (damage > 0 && ds.Owner != null && ds.Owner.Hp == ds.Owner.GetMaxHp())
		{
			var addPoint = ModUtils.GetParam_AddByPercentage(MmMod.ProcessType.DAMAGE_UP_RATIO_HP_FULL, damage, ds);
			damage += Mathf.CeilToInt(addPoint);
		}
		// HP半分以下時ダメージ上昇系
		if (damage > 0 && ds.Owner != null && ds.Owner.Hp <= ds.Owner.GetMaxHp() / 2)
		{
			var addPoint = ModUtils.GetParam_AddByPercentage(MmMod.ProcessType.DAMAGE_UP_RATIO_HP_LESS_THAN_HALF, damage, ds);
			damage += Mathf.CeilToInt(addPoint);
		}


		// 被ダメ補正系バフ
		if (damage > 0)
		{
			// Param 0 of each REDUCE_DAMAGE buff is added to 100. A single buff of -20 scales
			// damage 50 to ceil(50 × 80 / 100) = 40.
			float addRate = 100;
			var buffs = character.Buffs;
			foreach (var buff in buffs)
			{
				if (buff.MmBuff.ProcessType == MmBuff.ProcessType.REDUCE_DAMAGE)
				{
					addRate = addRate + buff.MmBuff.GetParam(0);
				}
			}
			damage = Mathf.CeilToInt(damage * addRate / (100));
		}
		// The value is captured before the angle modifier so the popup can tell whether that step
		// lowered the damage.
		int baseDamage = damage;

		// 被弾面補正
		{
			if (!(this is DogBrain))
			{
				// Hit-angle modifiers apply only to non-dog characters.
				damage = GetDamageAngleReduction(damage, ds);
			}
		}

		// ダメージ表記
		if (damage >= 0)
		{
			// A gray popup marks damage that the hit angle reduced. An increase or no change shows
			// the normal colour.
			if (baseDamage > damage)
			{
				Singleton<MenuManager>.Instance.CreateDamagePopup(gameObject, damage, UiUtils.ColorType.GRAY, true);
			}
			else
			{
				Singleton<MenuManager>.Instance.CreateDamagePopup(gameObject, damage, UiUtils.ColorType.NORMAL, false);
			}
		}
		// 回復表記
		else
		{
			// Negative damage is shown as a green heal of its absolute value. DecreaseHp then
			// raises Hp by that amount.
			Singleton<MenuManager>.Instance.CreateDamagePopup(gameObject, -damage, UiUtils.ColorType.GREEN, false);
		}

		// 敵からダメージ受けたら呼出しチュ！
		if (this is DogBrain && _tutorialDamageOpened == 0)
		{
			var dog = (this as DogBrain);
			if (!dog.IsInvincible())
			{
				var hardMode = FlagManager.GetIntegerFlag(_hardCoreModeFlagId);
				string key = "TUTORIAL_DAMAGE";
				if (hardMode == 0)
				{
					key = "TUTORIAL_DAMAGE";
				}
				else
				{
					key = "TUTORIAL_DAMAGE_HARD";
				}
				Singleton<MenuManager>.Instance.OpenTutorialWindow(key, null);
				_tutorialDamageOpened = 1;
			}
		}

		// HP is applied even when damage is 0, which still runs the zero-HP check.
		DecreaseHp(damage);

		return damage;
	}

	/// <summary>
	/// 属性ダメージ
	/// </summary>
	protected int ProcAttributeDamage(BulletSource ds)
	{
		int damage = 0;
		// Diving cancels all five attribute damage types.
		if (!m_diving)
		{
			int firePoint = SingleAttributeDamage(MmMod.ProcessType.FIRE_DAMAGE, ds);
			damage += firePoint;

			var poisonPoint = SingleAttributeDamage(MmMod.ProcessType.POISON_DAMAGE, ds);
			damage += poisonPoint;

			var lightningPoint = SingleAttributeDamage(MmMod.ProcessType.LIGHTNING_DAMAGE, ds);
			damage += lightningPoint;

			var coldPoint = SingleAttributeDamage(MmMod.ProcessType.COLD_DAMAGE, ds);
			damage += coldPoint;

			var beamPoitn = SingleAttributeDamage(MmMod.ProcessType.BEAM_DAMAGE, ds);
			damage += beamPoitn;
		}


		// Popup and HP loss happen only when the combined total is nonzero.
		if (damage != 0)
		{
			Singleton<MenuManager>.Instance.CreateDamagePopup(gameObject, damage, UiUtils.ColorType.NORMAL, false);
			DecreaseHp(damage);
		}

		return damage;
	}

	private int SingleAttributeDamage(MmMod.ProcessType type, BulletSource ds)
	{
		var modCount = ModUtils.FindModOfType(type, ref ModUtils.SharedBuffer, ds);
		float sum = 0;
		for (int i = 0; i < modCount; i++)
		{
			var min = ModUtils.SharedBuffer[i].MmMod.GetFloatParam(0);
			var max = ModUtils.SharedBuffer[i].MmMod.GetFloatParam(1);
			// Float Random.Range includes both ends. Rolls of 2.3 and 1.4 sum to 3.7, which is
			// rounded up to 4.
			sum += UnityEngine.Random.Range(min, max);
		}
		return Mathf.CeilToInt(sum);
	}

	private int GetDamageAngleReduction(int baseDamage, BulletSource ds)
	{
		int damage = baseDamage;
		// Both points are flattened to the XZ plane, so hit height does not affect the angle.
		var hitPos = new Vector3(ds.HitCenterPoint.x, 0, ds.HitCenterPoint.z);
		var bodyPos = new Vector3(this.gameObject.transform.position.x, 0, this.gameObject.transform.position.z);
		var bodyForward = this.gameObject.transform.TransformDirection(Vector3.forward);
		var toTargetDirection = hitPos - bodyPos;
		// Gives 0 to 180 degrees between the facing direction and the hit point. Above the back
		// threshold the back coefficient applies; otherwise, above the side threshold, the side
		// coefficient applies; otherwise damage is unchanged. A coefficient of 150 turns 20 into
		// 30.
		var angle = Vector3.Angle(bodyForward, toTargetDirection);

		var entity = GetEntity();
		// Only characters with an entry in the enemy master data get angle modifiers. Others keep
		// the damage as passed in.
		var param = MasterManager.Enemies.Find(entity.CharacterId);

		var hardCore_Flag = FlagManager.GetIntegerFlag(_hardCoreModeFlagId);

		if (param != null)
		{
			if (angle > Const.Get(_damageAngleBackId))
			{
				if (hardCore_Flag == 0)
				{
					damage = Mathf.CeilToInt(damage * (param.BackDamageCoef / 100f));
				}
				else
				{
					damage = Mathf.CeilToInt(damage * (param.BackDamageCoefHardCoreMode / 100f));
				}
			}
			else if (angle > Const.Get(_damageAngleSideId))
			{
				if (hardCore_Flag == 0)
				{
					damage = Mathf.CeilToInt(damage * (param.SideDamageCoef / 100f));
				}
				else
				{
					damage = Mathf.CeilToInt(damage * (param.SideDamageCoefHardCoreMode / 100f));
				}
			}
		}
		return damage;
	}

	public void DecreaseHp(int value)
	{
        GetEntity().Hp -= value;
        // Death handling runs once, and only when Hp reads exactly 0 after the subtraction.
        if (!m_alreadyKilled && GetEntity().Hp == 0)
        {
            {
                m_alreadyKilled = true;
                // OnHpIsZero runs before SetIgnore, so the subclass still sees colliders and
                // avoidance in their live state.
                OnHpIsZero();
                SetIgnore(true);
                StartCoroutine(DyingCoroutine(false));
            }
        }
    }

	/// <summary>
	/// HPが0になった瞬間（消える前）に実行する処理
	/// </summary>
	protected virtual void OnHpIsZero() { }

    /// <summary>
    /// HPを回復
    /// </summary>
    public void Heal(int value)
	{
		var entity = GetEntity();
		// 防具・首輪回復量UP
		var upPoint = ModUtils.GetParam_AddByPercentage(MmMod.ProcessType.CURE_UP, value, entity.GetEquipment(CharacterEntity.EquipSlot.PROTECTOR), entity.GetEquipment(CharacterEntity.EquipSlot.COLLAR));

		int healNum = value + (int)upPoint;
		entity.Hp = Mathf.Clamp(GetEntity().Hp + (healNum), 0, entity.GetMaxHp());

		Singleton<MenuManager>.Instance.CreateDamagePopup(this.gameObject, healNum, UiUtils.ColorType.GREEN, false);
	}

	/// <summary>
	/// 強制的にキャラを死なせる
	/// </summary>
	public void SelfDestruct()
	{
		// Hp is set directly rather than through DecreaseHp, so OnHpIsZero is not called. OnKilled
		// receives true instead.
		if (!m_alreadyKilled)
		{
			m_alreadyKilled = true;
			GetEntity().Hp = 0;
			SetIgnore(true);
			StartCoroutine(DyingCoroutine(true));
		}
	}

	/// <summary>
	/// 強制的にキャラを消して見えなくする
	/// </summary>
	/// <param name="duration">消える演出時間</param>
	public void Disappear(float duration = 1f, float delay = 0f)
	{
		// No death hook or OnKilled runs here; the object is simply faded out and destroyed.
		if (!m_alreadyKilled)
		{
			m_alreadyKilled = true;
			SetIgnore(true);
			StartCoroutine(DisappearCoroutine(duration, delay));
		}
	}

	private IEnumerator DisappearCoroutine(float duration, float delay)
	{
		// m_ditherFade is fetched in Start. The loop waits frame by frame until the fade reports
		// the object hidden, then destroys it.
		m_ditherFade.Hide(duration, false, delay);
		float t = 0f;
		while (t <= duration && !m_ditherFade.IsHidden)
		{
			yield return null;
		}
		Destroy(this.gameObject);
	}

	private IEnumerator DyingCoroutine(bool selfDestruction)
	{
		// Lets subclasses run the death sequence as a coroutine on this component.
		yield return OnKilled(selfDestruction);
	}

	/// <summary>
	/// キャラクターの死亡演出を行うコルーチンです。
	/// </summary>
	/// <param name="selfDestruction">自爆による死亡かどうか</param>
	protected virtual IEnumerator OnKilled(bool selfDestruction)
	{
		yield break;
	}
	public virtual float GetDistanceFromPc()
	{
		// Returns 0 before Start has added PcDistance.
		if (m_pcDistance != null)
		{
			return m_pcDistance.Distance;
		}

		return 0;
	}
	public float GetSqrDistanceFromPc()
	{
		if (m_pcDistance != null)
		{
			return m_pcDistance.SqrDistance;
		}

		return 0;
	}

	/// <summary>
	/// 無敵フラグを設定します。
	/// </summary>
	public void SetInvincible(bool setFlag)
	{
		m_invincibleFlag = setFlag;
	}

	/// <summary>
	/// Virtual so subclasses can widen the rule. DoT and the damage tutorial both consult it.
	/// </summary>
	public virtual bool IsInvincible()
	{
		return m_invincibleFlag;
	}

	public void SetIgnore(bool ignore)
	{
		m_ignore = ignore;

		var animator = GetComponentInChildren<Animator>();

		// The backup is taken only on the first call, so a later SetIgnore(false) restores the
		// original state rather than the ignored one. Colliders added after that first call are
		// never toggled.
		if (!m_backupedForIgnore)
		{
			m_backupedForIgnore = true;

			if (m_agent != null) {
				m_obstacleAvoidanceTypeBk = m_agent.obstacleAvoidanceType;
				m_avoidancePriorityBk = m_agent.avoidancePriority;
			}

			var colliders = GetComponentsInChildren<Collider>();
			m_colliderEnabledBk = new Dictionary<Collider, bool>(colliders.Length);
			foreach (var col in colliders)
			{
				m_colliderEnabledBk.Add(col, col.enabled);
			}

			if (animator != null)
			{
				m_cullingModeBK = animator.cullingMode;
			}
		}

		if (m_agent != null)
		{
			if (ignore)
			{
				m_agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
				// No avoidance, together with the least-important avoidance priority, means the
				// character neither steers around others nor makes them yield to it.
				m_agent.avoidancePriority = 99;
			}
			else
			{
				m_agent.obstacleAvoidanceType = m_obstacleAvoidanceTypeBk;
				m_agent.avoidancePriority = m_avoidancePriorityBk;
			}
		}

		// Ignoring turns every backed-up collider off. Un-ignoring restores each collider's saved
		// enabled state.
		foreach (var kv in m_colliderEnabledBk)
		{
			if (ignore)
			{
				kv.Key.enabled = false;
			}
			else
			{
				kv.Key.enabled = kv.Value;
			}
		}

		if (animator != null)
		{
			if (ignore)
			{
				// Keeps the animator running even when off-screen while the character is ignored.
				animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
			}
			else
			{
				animator.cullingMode = m_cullingModeBK;
			}
		}
	}

	/// <summary>
	/// Saved state that SetIgnore restores when ignore is turned off.
	/// </summary>
	private bool m_backupedForIgnore = false;
	private ObstacleAvoidanceType m_obstacleAvoidanceTypeBk;
	private int m_avoidancePriorityBk;
	private Dictionary<Collider, bool> m_colliderEnabledBk;
	private AnimatorCullingMode m_cullingModeBK;

	/// <summary>
	/// バフごとの演出オブジェクト
	/// </summary>
	private Dictionary<BuffEntity, GameObject> m_buffFxObjects = new Dictionary<BuffEntity, GameObject>();

	/// <summary>
	/// キャラクターにバフがつくと呼ばれるイベント関数
	/// </summary>
	private void OnAddBuff(BuffEntity buff)
	{
		// The effect loads asynchronously, so the callback rechecks that the buff is still on the
		// entity before keeping the instance.
		AssetUtils.Instantiate(buff.MmBuff.FxAssetName, (instance) =>
		{
			// 演出の読み込み中にバフが消えていたら演出は破棄する
			var buffs = GetEntity().Buffs;
			bool exists = false;
			for (int i = 0; i < buffs.Count; i++)
			{
				if (buffs[i] == buff)
				{
					exists = true;
					break;
				}
			}

			if (exists)
			{
				m_buffFxObjects.Add(buff, instance);
				// The effect is attached to the character's condition locator with its local
				// transform reset.
				var parent = LocatorFinder.Find(this.gameObject, "__CONDITION");
				instance.transform.SetParent(parent);
				instance.transform.localPosition = Vector3.zero;
				instance.transform.localRotation = Quaternion.identity;
				instance.transform.localScale = Vector3.one;

				var systems = instance.GetComponentsInChildren<ParticleSystem>();
				foreach (var system in systems)
				{
					var main = system.main;
					// Each particle system destroys its GameObject when it stops. OnRemoveBuff
					// relies on this to clean up.
					main.stopAction = ParticleSystemStopAction.Destroy;
				}
			}
			else
			{
				Destroy(instance);
			}
		});
	}
	/// <summary>
	/// キャラクターから、バフが消滅すると呼ばれるイベント関数
	/// </summary>
	private void OnRemoveBuff(BuffEntity buff)
	{
		// No entry exists if the effect is still loading or was discarded because the buff had
		// already gone.
		if (m_buffFxObjects.ContainsKey(buff))
		{
			var instance = m_buffFxObjects[buff];
			m_buffFxObjects.Remove(buff);

			var systems = instance.GetComponentsInChildren<ParticleSystem>();
			foreach (var system in systems)
			{
				var main = system.main;
				// Turning off looping lets the current cycle finish, after which the stop action
				// destroys the system.
				main.loop = false;
			}
		}
	}
	/// <summary>
	/// -1 means never loaded, 0 means not yet shown, and any other value means already shown.
	/// </summary>
	private int _tutorialDamageOpened = -1;
	private int _tutorialRushMaxOpened = -1;

	/// <summary>
	/// 全力疾走のチュートリアルを開いたかを取得する
	/// （まだ初期化されていなければtrueを返すようにする）
	/// </summary>
	public bool IsRushMaxTutorialOpened()
	{
		// Only 0 reports not opened. Both -1 and 1 count as opened.
		if (_tutorialRushMaxOpened == 0)
		{
			return false;
		}
		// 初期化されていない場合は-1が入っているので
		// ここはtrueを返してチュートリアルが開かないようにする
		return true;
	}

	/// <summary>
	/// 全力疾走のチュートリアルを開いたフラグを立てる
	/// </summary>
	public void SetRushMaxTutorialOpened()
	{
		// Only the in-memory value changes here; nothing is written back to FlagManager.
		_tutorialRushMaxOpened = 1;
	}
}
}
