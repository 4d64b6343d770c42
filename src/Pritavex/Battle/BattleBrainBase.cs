/*
 * Acts as the combat half of a character: subclasses supply the stats, and this base class keeps
 * static registries of every enabled brain, manages stacked buffs, targeting and the action timer
 * that BattleManager drives. SetTarget pulls a brain into battle through IntoBattle, which resets
 * the timer and registers it with BattleManager. The manager calls AdvanceActiveTime, and when
 * that reports the timer has run out it calls RequestBattleAction. That runs TurnStartPhase, the
 * injected action sequence and TurnEndPhase, which ticks buffs, resets the timer and finishes any
 * exit that was deferred while the sequence ran. Damage results arrive through the
 * IDamageStatement hooks, and outside battle LateUpdate keeps ticking buffs and clears them after
 * a configured time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Effect.Bullet;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using Pritavex.ScriptEngine;
using Pritavex.UI;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Battle
{
	[DisallowMultipleComponent]
	public abstract partial class BattleBrainBase : MonoBehaviour, IBattleManagement, IDamageStatement
	{
		/// <summary>What an attack is calculated from (a weapon, item or skill); a marker only.</summary>
		public interface IBattleCalculateSource { }

		/// <summary>
		/// The stats below are supplied by each subclass; this class reads Agility for action
		/// timing, the resistances in GetAttributeResistance, Hp in IsDead and AttackType in
		/// AttackTypeID.
		/// </summary>
		public abstract int HpMax { get; }

		/// <summary>
		/// IsDead treats any Hp of zero or below as dead.
		/// </summary>
		public abstract int Hp { get; set; }

		public abstract int Attack { get; }

		public abstract int Defence { get; }

		public abstract int Agility { get; }

		public abstract int Accuracy { get; }

		public abstract int CriticalRate { get; }

		public abstract int CriticalRateWeaponOnly { get; }

		public abstract int DodgeRate { get; }

		public abstract AttackAttribute AttackAttribute { get; }

		/// <summary>
		/// May start with "NO_ATK_"; AttackTypeID strips that prefix and IsNoAttack tests for it.
		/// </summary>
		public abstract string AttackType { get; }

		/// <summary>
		/// Used as the alert radius when AT_COMPANION_CALL_SIGNAL is received in
		/// ReceiveDamageStatement.
		/// </summary>
		public abstract float AttackTypeParam1 { get; }

		public abstract float AttackTypeParam2 { get; }

		public abstract string BulletType { get; }

		public abstract string DefenceType { get; }

		public abstract int PhysicalResistance { get; }

		public abstract int FireResistance { get; }

		public abstract int BeamResistance { get; }

		public abstract int LightningResistance { get; }

		public abstract int SonicResistance { get; }

		public abstract int ColdResistance { get; }

		public abstract int InstadeathResistance { get; }

		/// <summary>
		/// Compared against fixed strings by IsMachine, IsBio and IsCyber.
		/// </summary>
		public abstract string Species { get; }

		public abstract bool Antiaircraft { get; }

		/// <summary>
		/// Called on the new target by SetTarget, after this brain has subscribed to the target's
		/// invalidation event.
		/// </summary>
		protected abstract void OnTargeted(BattleBrainBase from);

		/// <summary>
		/// Subclass setup hook, run at the end of Initialize, once the brain reference, hit
		/// colliders and targeting line exist.
		/// </summary>
		protected abstract void InitializeOnInstantiated();

		protected abstract void CompleteDamageStatement(ref DamageStatement damageStatement);

		/// <summary>
		/// Reached from the IDamageStatement implementation after special attack types are handled,
		/// unless driver damage redirected the hit and returned early.
		/// </summary>
		protected abstract void ReceiveDamageStatement(DamageStatement damageStatement);

		/// <summary>
		/// Registered on the target's _onInvalidateToDestroy event, so it runs when that target
		/// calls ReadyToDestroyObject.
		/// </summary>
		protected abstract void ObserveTargetIsInvalidated(BattleBrainBase dead);

		public abstract void OnFired(FX_BulletBehaviourBase bullet);

		/// <summary>
		/// Returns the live static registry, which grows in OnEnable and shrinks in OnDestroy or
		/// ReadyToDestroyObject.
		/// </summary>
		public static IReadOnlyList<BattleBrainBase> All
		{
			get
			{
				return BattleBrainBase.s_allBrains;
			}
		}

		public static IReadOnlyList<EnemyBattleBrain> Enemies
		{
			get
			{
				return BattleBrainBase.s_allEnemies;
			}
		}

		public static IReadOnlyList<HumanBattleBrain> Humans
		{
			get
			{
				return BattleBrainBase.s_allHumans;
			}
		}

		public static IReadOnlyList<VehicleBattleBrain> Vehicles
		{
			get
			{
				return BattleBrainBase.s_allVehicles;
			}
		}

		/// <summary>
		/// Builds a new list each call: every party member with Hp above zero contributes the
		/// battle brain of its vehicle if riding, else its own. With three members, one dead and
		/// one riding, the result holds one vehicle brain and one human brain.
		/// </summary>
		public static IReadOnlyList<BattleBrainBase> GetAlivePlayers(bool includeDog = false)
		{
			IReadOnlyList<HumanEntity> allPartyMembers = Singleton<GameManager>.Instance.GetAllPartyMembers(includeDog);
			List<BattleBrainBase> players = new List<BattleBrainBase>();
			using (IEnumerator<HumanEntity> enumerator = allPartyMembers.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					HumanEntity humanEntity = enumerator.Current;
					if (humanEntity.Hp > 0)
					{
						VehicleEntity vehicle = humanEntity.GetVehicle();
						if (vehicle != null)
						{
							VehicleBrain vehicleBrain = Singleton<GameManager>.Instance.FindVehicleGameObject(vehicle);
							players.Add(vehicleBrain.GetBattleBrain());
						}
						else
						{
							HumanBrain humanBrain = Singleton<GameManager>.Instance.FindHumanGameObject(humanEntity);
							players.Add(humanBrain.GetBattleBrain());
						}
					}
				}
			}
			return players.AsReadOnly();
		}

		/// <summary>
		/// Unlike GetAlivePlayers, always returns the human's own battle brain, even for a member
		/// who is riding a vehicle.
		/// </summary>
		public static IReadOnlyList<HumanBattleBrain> GetAliveHumans(bool includeDog = false)
		{
			IReadOnlyList<HumanEntity> allPartyMembers = Singleton<GameManager>.Instance.GetAllPartyMembers(includeDog);
			List<HumanBattleBrain> humans = new List<HumanBattleBrain>();
			using (IEnumerator<HumanEntity> enumerator = allPartyMembers.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					HumanEntity humanEntity = enumerator.Current;
					if (humanEntity.Hp > 0)
					{
						HumanBrain humanBrain = Singleton<GameManager>.Instance.FindHumanGameObject(humanEntity);
						humans.Add(humanBrain.GetBattleBrain());
					}
				}
			}
			return humans.AsReadOnly();
		}

		/// <summary>
		/// Exposes the live list, so changes made by callers change buff state directly. Each entry
		/// is the head of a group whose _groupList holds the stacked entries.
		/// </summary>
		public List<BuffEntity> Buffs
		{
			get
			{
				return this._buffs;
			}
		}

		/// <summary>
		/// Progress toward the next action, from 0 to 1, taken from the timer clamped to 0..6.5. A
		/// remaining 6.5 or more gives 0, 1.3 gives 0.8, and 0 or less gives 1.
		/// </summary>
		public float WaitAmount
		{
			get
			{
				return (6.5f - Mathf.Clamp(this._remainingTimeToAction, 0f, 6.5f)) / 6.5f;
			}
		}

		/// <summary>
		/// Invoked by BattleActionSequence between the turn start and end phases, so it must be set
		/// before BattleManager requests an action.
		/// </summary>
		public void SetBattleActionSequence(Func<BattleBrainBase, IEnumerator> sequence)
		{
			this._battleActionSequence = sequence;
		}

		/// <summary>
		/// A forced line target takes priority over the current battle target; with neither set
		/// this returns null and no line is drawn.
		/// </summary>
		public Transform LineTarget
		{
			get
			{
				if (this._forceLineTarget != null)
				{
					return this._forceLineTarget;
				}
				if (this._target == null)
				{
					return null;
				}
				return this._target.transform;
			}
		}

		/// <summary>
		/// Drops every listener chain so a destroyed brain keeps no delegates that point at other
		/// objects.
		/// </summary>
		private void CleanUpOnDestroy()
		{
			this._onHitTargetEvent = null;
			this._onKilledTargetEvent = null;
			this._onKilledVoiceEvent = null;
			this._onBeHitEvent = null;
			this._onBeKilledEvent = null;
			this._onInvalidateToDestroy.RemoveAllListeners();
		}

		/// <summary>
		/// Records the source and an optional scratch object for the calculation about to run; work
		/// defaults to null, which overwrites any earlier work.
		/// </summary>
		public void PrepareCalculate(IBattleCalculateSource source, object work = null)
		{
			this._currentBattleCalculateSource = source;
			this._currentBattleCalculateWork = work;
		}

		public IBattleCalculateSource GetCalculateSource()
		{
			return this._currentBattleCalculateSource;
		}

		public object GetCalculateWork()
		{
			return this._currentBattleCalculateWork;
		}

		public void SetCalculateWork(object work)
		{
			this._currentBattleCalculateWork = work;
		}

		public int TurnCount
		{
			get
			{
				return this._turnCount;
			}
		}

		public int AiCount
		{
			get
			{
				return this._aiCount;
			}
		}

		public bool Hijack { get; set; }

		/// <summary>
		/// Only a brain with _isWanted set resists, and then only the PARALYZE and SLEEP groups;
		/// the ActSpecial methods check this before applying each buff.
		/// </summary>
		public bool _isBuffResistance(string buffGroup)
		{
			return this._isWanted && (buffGroup == "PARALYZE" || buffGroup == "SLEEP");
		}

		/// <summary>
		/// Moves battle state from another brain onto this one: its target, action timer, the
		/// brains that target it, the deferred-exit flag and the BattleManager invalidation
		/// listener. RemoveListener works with freshly built delegates because delegate equality
		/// compares the target object and the method.
		/// </summary>
		public void TakeOver(BattleBrainBase from)
		{
			this._target = from._target;
			from._target = null;
			if (this._target != null)
			{
				this._target._onInvalidateToDestroy.RemoveListener(new UnityAction<BattleBrainBase>(from.ObserveTargetIsInvalidated));
				this._target._onInvalidateToDestroy.AddListener(new UnityAction<BattleBrainBase>(this.ObserveTargetIsInvalidated));
			}
			// The timer carries over and the source is left at zero.
			this._remainingTimeToAction = from._remainingTimeToAction;
			from._remainingTimeToAction = 0f;
			// Every brain aiming at the source now aims here, and its invalidation listener moves
			// with it so it is told when this brain goes away.
			foreach (BattleBrainBase battleBrainBase in BattleBrainBase.All)
			{
				if (battleBrainBase._target == from)
				{
					battleBrainBase._target = this;
					from._onInvalidateToDestroy.RemoveListener(new UnityAction<BattleBrainBase>(battleBrainBase.ObserveTargetIsInvalidated));
					this._onInvalidateToDestroy.AddListener(new UnityAction<BattleBrainBase>(battleBrainBase.ObserveTargetIsInvalidated));
				}
			}
			this._reserveExitBattle = from._reserveExitBattle;
			from._reserveExitBattle = false;
			this._onInvalidateToDestroy.AddListener(new UnityAction<BattleBrainBase>(Singleton<BattleManager>.Instance.ObserveTargetIsInvalidated));
			from._onInvalidateToDestroy.RemoveListener(new UnityAction<BattleBrainBase>(Singleton<BattleManager>.Instance.ObserveTargetIsInvalidated));
		}

		/// <summary>
		/// Throws ArgumentException on null. Returns the head that an OVERWRITE replaced, so
		/// callers can reuse its effects, and otherwise returns null. Fire and cold damage cancel
		/// each other before the duplicate rule runs.
		/// </summary>
		public BuffEntity AddBuff(BuffEntity buff, bool textPop = false)
		{
			BuffEntity result = null;
			if (buff == null)
			{
				throw new ArgumentException("Invalid argument. buff must not null.");
			}
			if (textPop)
			{
				DamagePopupSpawner.BattleBrainTextIdPopup(this, buff.Text, buff.TextColorId, null);
			}
			// FIRE_DAMAGE and COLD_DAMAGE cannot coexist: adding one removes the whole group of
			// the other.
			if (buff.BuffGroup == "FIRE_DAMAGE")
			{
				BuffEntity buffEntity = this.FindGroupBuffs("COLD_DAMAGE");
				if (buffEntity != null)
				{
					this.RemoveGroupBuffs(buffEntity);
				}
			}
			else if (buff.BuffGroup == "COLD_DAMAGE")
			{
				BuffEntity buffEntity2 = this.FindGroupBuffs("FIRE_DAMAGE");
				if (buffEntity2 != null)
				{
					this.RemoveGroupBuffs(buffEntity2);
				}
			}
			// The count taken before adding shows whether a new group head was appended, which is
			// the only case where the group cap below is applied.
			int count = this._buffs.Count;
			// OVERWRITE removes the first head of the same group and appends the new buff at the
			// end, so replacing a buff leaves the group count unchanged.
			if (buff.DuplicateRule == BuffEntity.DuplicateRuleType.OVERWRITE)
			{
				foreach (BuffEntity buffEntity3 in this.Buffs)
				{
					if (buffEntity3.BuffGroup == buff.BuffGroup)
					{
						result = buffEntity3;
						this._buffs.Remove(buffEntity3);
						break;
					}
				}
				this._buffs.Add(buff);
			}
			else if (buff.DuplicateRule == BuffEntity.DuplicateRuleType.PILE_UP)
			{
				BuffEntity buffEntity4 = null;
				foreach (BuffEntity buffEntity5 in this.Buffs)
				{
					if (buffEntity5.BuffGroup == buff.BuffGroup)
					{
						buffEntity4 = buffEntity5;
						break;
					}
				}
				if (buffEntity4 == null)
				{
					this._buffs.Add(buff);
				}
				else
				{
					buffEntity4._groupList.Add(buff);
					// The stack is capped at five: on the sixth entry the entry at index 1 is
					// promoted and takes over the shared list. The old head is dropped from that
					// list, its effects are destroyed, and it is replaced at the same index in
					// _buffs.
					if (buffEntity4._groupList.Count > 5)
					{
						BuffEntity buffEntity6 = buffEntity4._groupList[1];
						buffEntity4._groupList.Remove(buffEntity4);
						buffEntity6._groupList = buffEntity4._groupList;
						if (buffEntity4.ContinuousEffectList != null)
						{
							foreach (GameObject obj in buffEntity4.ContinuousEffectList)
							{
								UnityEngine.Object.Destroy(obj);
							}
						}
						int index = this._buffs.IndexOf(buffEntity4);
						this._buffs.Insert(index, buffEntity6);
						this._buffs.Remove(buffEntity4);
					}
				}
			}
			// At most five groups are kept: when a sixth head is added, the oldest group at index
			// 0 is removed after the effects of every entry in its group list are destroyed.
			if (count < this._buffs.Count)
			{
				List<BuffEntity> groups = new List<BuffEntity>();
				foreach (BuffEntity buffEntity7 in this._buffs)
				{
					groups.Add(buffEntity7);
				}
				if (groups.Count > 5)
				{
					foreach (BuffEntity buffEntity8 in groups[0]._groupList)
					{
						if (buffEntity8.ContinuousEffectList != null)
						{
							foreach (GameObject obj2 in buffEntity8.ContinuousEffectList)
							{
								UnityEngine.Object.Destroy(obj2);
							}
						}
					}
					this._buffs.Remove(groups[0]);
				}
			}
			return result;
		}

		/// <summary>
		/// Applies the buff at once, without loading effects first. The invoke effect plays once;
		/// the continuous effect reuses the objects of a replaced buff or is spawned on this
		/// transform.
		/// </summary>
		public void AddBuffAndEffect(BuffEntity buff, bool opt)
		{
			BuffEntity buffEntity = this.AddBuff(buff, false);
			if (buff.InvokeEffect != "")
			{
				this.GetBrain().GetFxListener().EffectPlay(ReferenceHelper.Get(base.gameObject, true, true), buff.InvokeEffect, null, null);
			}
			if (buff.ContinuousEffect != "")
			{
				if (buffEntity != null && buffEntity.ContinuousEffectList != null)
				{
					buff.ContinuousEffectList = buffEntity.ContinuousEffectList;
					return;
				}
				// Spawning finishes later, so the callback destroys the emitted objects if the
				// buff has already left the list and no remaining buff shares its effect list;
				// otherwise it keeps them on the buff.
				this.GetBrain().GetFxListener().EffectPlay(ReferenceHelper.Get(base.gameObject, true, true), buff.ContinuousEffect, base.transform, delegate(GameObject[] emitted)
				{
					if (!this._buffs.Contains(buff) && (this._buffs.Count == 0 || this._buffs.All((BuffEntity x) => x.ContinuousEffectList != buff.ContinuousEffectList)))
					{
						foreach (GameObject obj in emitted)
						{
							if (obj != null)
							{
								UnityEngine.Object.Destroy(obj);
							}
						}
						return;
					}
					buff.ContinuousEffectList = new List<GameObject>(emitted);
				});
			}
		}

		/// <summary>
		/// Coroutine form of AddBuffAndEffect: it adds the buff first, then yields on LoadEffect
		/// before each effect is played.
		/// </summary>
		public IEnumerator AddBuffAndEffect(BuffEntity buff)
		{
			BuffEntity old = this.AddBuff(buff, false);
			if (buff.InvokeEffect != "")
			{
				yield return this.GetBrain().GetFxListener().LoadEffect(buff.InvokeEffect);
				this.GetBrain().GetFxListener().EffectPlay(ReferenceHelper.Get(base.gameObject, true, true), buff.InvokeEffect, null, null);
			}
			if (buff.ContinuousEffect != "")
			{
				if (old != null && old.ContinuousEffectList != null)
				{
					buff.ContinuousEffectList = old.ContinuousEffectList;
				}
				else
				{
					yield return this.GetBrain().GetFxListener().LoadEffect(buff.ContinuousEffect);
					this.GetBrain().GetFxListener().EffectPlay(ReferenceHelper.Get(base.gameObject, true, true), buff.ContinuousEffect, base.transform, delegate(GameObject[] emitted)
					{
						if (!this._buffs.Contains(buff) && (this._buffs.Count == 0 || this._buffs.All((BuffEntity x) => x.ContinuousEffectList != buff.ContinuousEffectList)))
						{
							foreach (GameObject obj in emitted)
							{
								if (obj != null)
								{
									UnityEngine.Object.Destroy(obj);
								}
							}
							return;
						}
						buff.ContinuousEffectList = new List<GameObject>(emitted);
					});
				}
			}
			yield break;
		}

		/// <summary>
		/// Only loads the buff's effects; the buff itself is not added.
		/// </summary>
		public IEnumerator AddBuffPreloadEffect(BuffEntity buff)
		{
			if (buff.InvokeEffect != "")
			{
				yield return this.GetBrain().GetFxListener().LoadEffect(buff.InvokeEffect);
			}
			if (buff.ContinuousEffect != "")
			{
				yield return this.GetBrain().GetFxListener().LoadEffect(buff.ContinuousEffect);
			}
			yield break;
		}

		/// <summary>
		/// Waits while the list is empty and then destroys every object in it, so a list that never
		/// fills keeps this coroutine waiting.
		/// </summary>
		private IEnumerator ListWatchDestroy(List<GameObject> list)
		{
			yield return new WaitWhile(() => list.Count == 0);
			foreach (GameObject obj in list)
			{
				UnityEngine.Object.Destroy(obj);
			}
			yield break;
		}

		/// <summary>
		/// Expects a group head: each entry's effects are destroyed through ListWatchDestroy, and
		/// exceptions from that loop are discarded. A human in battle losing PARALYZE or SLEEP
		/// plays its awake voice, and the head is then removed from _buffs; a non-head finds no
		/// match there.
		/// </summary>
		public void RemoveGroupBuffs(BuffEntity root)
		{
			BattleBrainBase battleBrainBase = this;
			try
			{
				foreach (BuffEntity buffEntity in root._groupList)
				{
					if (buffEntity.ContinuousEffectList != null)
					{
						base.StartCoroutine(this.ListWatchDestroy(buffEntity.ContinuousEffectList));
					}
				}
			}
			catch (Exception)
			{
			}
			if (this is HumanBattleBrain && this.IsInBattle() && (root.BuffGroup == "PARALYZE" || root.BuffGroup == "SLEEP"))
			{
				((HumanBattleBrain)battleBrainBase).GetBrain().PlayBattleVoice(HumanBrain.Voice.V_part_awake);
			}
			this._buffs.Remove(root);
		}

		/// <summary>
		/// Searches heads only, since _buffs holds only group heads, and returns the first match or
		/// null.
		/// </summary>
		public BuffEntity FindGroupBuffs(string buffGroup)
		{
			foreach (BuffEntity buffEntity in this.Buffs)
			{
				if (buffEntity.BuffGroup == buffGroup)
				{
					return buffEntity;
				}
			}
			return null;
		}

		public BuffEntity FindBuff(string buffId)
		{
			foreach (BuffEntity buffEntity in this.Buffs)
			{
				if (buffEntity.BuffId == buffId)
				{
					return buffEntity;
				}
			}
			return null;
		}

		/// <summary>
		/// Runs at each turn end and every 3 seconds out of battle. Every stacked entry loses one
		/// Count, and entries at zero lose their effects and leave the group. Loops run backward so
		/// that RemoveAt and Insert do not shift entries still to be visited.
		/// </summary>
		private void UpdateBuffs()
		{
			for (int i = this._buffs.Count - 1; i >= 0; i--)
			{
				BuffEntity buffEntity = this._buffs[i];
				for (int j = buffEntity._groupList.Count - 1; j >= 0; j--)
				{
					BuffEntity buffEntity2 = buffEntity._groupList[j];
					buffEntity2.Count--;
					if (buffEntity2.Count <= 0)
					{
						if (buffEntity2.ContinuousEffectList != null)
						{
							foreach (GameObject obj in buffEntity2.ContinuousEffectList)
							{
								UnityEngine.Object.Destroy(obj);
							}
						}
						buffEntity._groupList.RemoveAt(j);
					}
				}
				// An expired head either ends its group or hands it to the first surviving entry.
				// With a head at Count 1 and a stacked entry at Count 3, one tick drops the head
				// and promotes the entry, now at 2.
				if (buffEntity.Count <= 0)
				{
					if (buffEntity._groupList.Count <= 0)
					{
						this.RemoveGroupBuffs(buffEntity);
					}
					else
					{
						BuffEntity nextHead = buffEntity._groupList[0];
						nextHead._groupList = buffEntity._groupList;
						this._buffs.RemoveAt(i);
						this._buffs.Insert(i, nextHead);
					}
				}
			}
		}

		/// <summary>
		/// Removes every group except CURE, walking backward because RemoveGroupBuffs shrinks the
		/// list.
		/// </summary>
		public void ClearBuffs()
		{
			for (int i = this._buffs.Count - 1; i >= 0; i--)
			{
				if (this._buffs[i].BuffGroup != "CURE")
				{
					this.RemoveGroupBuffs(this._buffs[i]);
				}
			}
		}

		/// <summary>
		/// Rolls the act-special chance for the attack type, using the forced id when it is not
		/// empty. Slots with Timing false are applied to their targets now, and every slot's
		/// effects are preloaded. The roll is stored in _actSpecialMiss, which ActSpecialBuffHit
		/// and ActSpecialBuffEnum read later, so this must run first.
		/// </summary>
		public IEnumerator ActSpecialBuffStart(SelectionInfo actionInfo, string forceAttackTypeID = null, ReferenceHelper selectTarget = null, bool battleIn = false)
		{
			string attackTypeId = string.IsNullOrEmpty(forceAttackTypeID) ? this.AttackTypeID : forceAttackTypeID;
			if (attackTypeId != "")
			{
				MmActSpecial.Param ActSpecial = Singleton<MasterManager>.Instance.ActSpecials.Find(attackTypeId);
				// Random.Range(0, 100) yields 0..99, so a miss happens when Percent is at or below
				// the roll. Percent 30 succeeds on 0..29, which is 30 percent; 100 always succeeds
				// and 0 never does.
				this._actSpecialMiss = (ActSpecial.Percent <= UnityEngine.Random.Range(0, 100));
				if (!this._actSpecialMiss)
				{
					for (int i = 0; i < ActSpecial.BuffId.Count; i++)
					{
						string name = ActSpecial.BuffId[i];
						bool timing = ActSpecial.Timing[i];
						if (name != "")
						{
							List<ReferenceHelper> targets;
							// A true Target flag aims at the chosen target or the action's decided
							// targets; false aims at this brain itself.
							if (ActSpecial.Target[i])
							{
								if (selectTarget != null)
								{
									targets = new List<ReferenceHelper>();
									targets.Add(selectTarget);
								}
								else
								{
									targets = actionInfo.decidedTargets;
								}
							}
							else
							{
								targets = new List<ReferenceHelper>();
								targets.Add(ReferenceHelper.Get(base.gameObject, true, true));
							}
							MmBuff.Param mmBuff = Singleton<MasterManager>.Instance.Buffs.Find(name);
							if (mmBuff.ContinuousEffect != "")
							{
								yield return this.GetBrain().GetFxListener().LoadEffect(mmBuff.ContinuousEffect);
							}
							if (mmBuff.InvokeEffect != "")
							{
								yield return this.GetBrain().GetFxListener().LoadEffect(mmBuff.InvokeEffect);
							}
							if (!timing)
							{
								foreach (ReferenceHelper referenceHelper in targets)
								{
									BuffEntity buffEntity = BuffEntity.Create(name, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
									if (!referenceHelper.BattleBrain._isBuffResistance(buffEntity.BuffGroup))
									{
										referenceHelper.BattleBrain.AddBuffAndEffect(buffEntity, true);
									}
								}
							}
						}
					}
				}
			}
			// Used by IntoBattle: the hit-timed buffs and the voice follow immediately, and buffs
			// are cleared again if the brain is not in battle by then.
			if (battleIn)
			{
				this.ActSpecialBuffHit(actionInfo, forceAttackTypeID, selectTarget);
				this.ActSpecialPlayActVoice(actionInfo, forceAttackTypeID);
				if (!this.IsInBattle())
				{
					this.ClearBuffs();
				}
			}
			yield break;
		}

		/// <summary>
		/// Applies the slots with Timing true, unless the last roll missed. Unlike
		/// ActSpecialBuffStart, only null falls back to the own attack type, so an empty forced id
		/// makes this method do nothing.
		/// </summary>
		public void ActSpecialBuffHit(SelectionInfo actionInfo, string forceAttackTypeID = null, ReferenceHelper selectTarget = null)
		{
			string attackTypeId = (forceAttackTypeID != null) ? forceAttackTypeID : this.AttackTypeID;
			if (attackTypeId != "")
			{
				if (!this._actSpecialMiss)
				{
					MmActSpecial.Param param = Singleton<MasterManager>.Instance.ActSpecials.Find(attackTypeId);
					for (int i = 0; i < param.BuffId.Count; i++)
					{
						string name = param.BuffId[i];
						bool timing = param.Timing[i];
						if (name != "")
						{
							List<ReferenceHelper> targets;
							if (param.Target[i])
							{
								if (selectTarget != null)
								{
									targets = new List<ReferenceHelper>();
									targets.Add(selectTarget);
								}
								else
								{
									targets = actionInfo.decidedTargets;
								}
							}
							else
							{
								targets = new List<ReferenceHelper>();
								targets.Add(ReferenceHelper.Get(base.gameObject, true, true));
							}
							if (timing)
							{
								foreach (ReferenceHelper referenceHelper in targets)
								{
									BuffEntity buffEntity = BuffEntity.Create(name, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null, null);
									if (!referenceHelper.BattleBrain._isBuffResistance(buffEntity.BuffGroup))
									{
										referenceHelper.BattleBrain.AddBuffAndEffect(buffEntity, true);
									}
								}
							}
						}
					}
				}
				// Sink and rise change the ground state even after a missed roll, because this
				// check sits outside the miss test.
				if (attackTypeId == "AT_SINK_AND_FIRE" || attackTypeId == "AT_SINK")
				{
					this.SetGround(true);
					return;
				}
				if (attackTypeId == "AT_RISE")
				{
					this.SetGround(false);
				}
			}
		}

		/// <summary>
		/// Lists the master buff data for slots whose timing matches timingIsHit. The list is empty
		/// after a missed roll or with no attack type, and slots with no master entry are skipped.
		/// </summary>
		public List<MmBuff.Param> ActSpecialBuffEnum(bool timingIsHit, string forceAttackTypeID = null)
		{
			List<MmBuff.Param> buffs = new List<MmBuff.Param>();
			if (this._actSpecialMiss)
			{
				return buffs;
			}
			string attackTypeId = (forceAttackTypeID != null) ? forceAttackTypeID : this.AttackTypeID;
			if (attackTypeId != "")
			{
				MmActSpecial.Param param = Singleton<MasterManager>.Instance.ActSpecials.Find(attackTypeId);
				for (int i = 0; i < param.BuffId.Count; i++)
				{
					string buffId = param.BuffId[i];
					if (!(buffId == "") && param.Timing[i] == timingIsHit)
					{
						MmBuff.Param param2 = Singleton<MasterManager>.Instance.Buffs.Find(buffId);
						if (param2 != null)
						{
							buffs.Add(param2);
						}
					}
				}
			}
			return buffs;
		}

		/// <summary>
		/// Plays the act-special voice. Any exception, such as missing master data or a null
		/// actionInfo for AT_PARTY_CALL, is discarded and no voice plays.
		/// </summary>
		public void ActSpecialPlayActVoice(SelectionInfo actionInfo, string forceAttackTypeID = null)
		{
			try
			{
				string attackTypeId = (forceAttackTypeID != null) ? forceAttackTypeID : this.AttackTypeID;
				if (attackTypeId != "")
				{
					string actVoiceId = Singleton<MasterManager>.Instance.ActSpecials.Find(attackTypeId).ActVoiceId;
					if (attackTypeId == "AT_PARTY_CALL")
					{
						// Counts the decided targets while keeping the last one, which is used
						// only when exactly one exists.
						int targetCount = 0;
						ReferenceHelper referenceHelper = null;
						foreach (ReferenceHelper referenceHelper2 in actionInfo.decidedTargets)
						{
							referenceHelper = referenceHelper2;
							targetCount++;
						}
						if (targetCount == 1)
						{
							BattleBrainBase battleBrain = referenceHelper.BattleBrain;
							HumanEntity humanEntity = null;
							if (battleBrain is VehicleBattleBrain)
							{
								humanEntity = ((VehicleBattleBrain)battleBrain).GetEntity().GetDriver();
							}
							else if (battleBrain is HumanBattleBrain)
							{
								humanEntity = ((HumanBattleBrain)battleBrain).GetEntity();
							}
							if (humanEntity != null)
							{
								// The voice id is built from the PcId of the single target's
								// human, or of the driver if the target is a vehicle; a vehicle
								// without a driver keeps the master voice.
								actVoiceId = "V_part_call_to" + humanEntity.MasterData.PcId + "_battle";
							}
						}
						else
						{
							actVoiceId = HumanBrain.Voice.V_part_call_toAll_battle;
						}
					}
					if (actVoiceId != "")
					{
						base.GetComponent<CharacterBrainBase>().PlayBattleVoice(actVoiceId);
					}
				}
			}
			catch (global::System.Exception)
			{
			}
		}

		public BattleBrainBase GetTarget()
		{
			return this._target;
		}

		/// <summary>
		/// Gaining a target outside battle may play a morale voice and enters battle. Clearing the
		/// target in battle exits at once or, mid-sequence, defers the exit. The invalidation
		/// subscription then moves from the old target to the new one.
		/// </summary>
		public virtual void SetTarget(BattleBrainBase target)
		{
			if (target != null && !this.IsInBattle())
			{
				CharacterBrainBase playerBrain = Singleton<GameManager>.Instance.GetPlayerBrain(false);
				// Outside war, the voice is considered only when exactly one side is an enemy. If
				// the player rides a vehicle it is skipped 30 percent of the time.
				if (!BattleManager.IsInWar && ((!(this is EnemyBattleBrain) && target is EnemyBattleBrain) || (this is EnemyBattleBrain && !(target is EnemyBattleBrain))) && (!(playerBrain.GetBattleBrain() is VehicleBattleBrain) || !(UnityEngine.Random.value < 0.3f)))
				{
					IReadOnlyList<HumanEntity> allPartyMembers = Singleton<GameManager>.Instance.GetAllPartyMembers(false);
					int pooled = 0;
					int pooledMax = 0;
					foreach (HumanEntity humanEntity in allPartyMembers)
					{
						if (humanEntity.Hp > 0)
						{
							if (humanEntity.IsRiding)
							{
								pooled += humanEntity.GetVehicle().Sp;
								pooledMax += humanEntity.GetVehicle().SpMax;
							}
							else
							{
								pooled += humanEntity.Hp;
								pooledMax += humanEntity.HpMax;
							}
						}
					}
					// The percentage is integer division of pooled Hp, or Sp for riders, over the
					// maximum. 80 of 400 gives 20 and the tongue voice, 90 of 400 gives 22 and the
					// motivation voice, and anything above 50 plays nothing.
					if (pooled > 0)
					{
						int percent = 0;
						if (pooledMax > 0)
						{
							percent = pooled * 100 / pooledMax;
						}
						string key = null;
						if (percent <= 20)
						{
							key = HumanBrain.Voice.V_part_tongue;
						}
						else if (percent <= 50)
						{
							key = HumanBrain.Voice.V_part_motivation;
						}
						if (key != null)
						{
							playerBrain.PlayBattleVoice(key);
						}
					}
				}
				if (!Singleton<BattleManager>.Instance.IsRegistered(this))
				{
					this.IntoBattle();
				}
			}
			if (target == null && this.IsInBattle())
			{
				if (this._target != null)
				{
					this._target._onInvalidateToDestroy.RemoveListener(new UnityAction<BattleBrainBase>(this.ObserveTargetIsInvalidated));
				}
				if (this.IsInBattleActionSequence())
				{
					this._reserveExitBattle = true;
				}
				else
				{
					this.ExitBattle();
				}
			}
			if (this._target != null)
			{
				this._target._onInvalidateToDestroy.RemoveListener(new UnityAction<BattleBrainBase>(this.ObserveTargetIsInvalidated));
			}
			if (target != null)
			{
				target._onInvalidateToDestroy.AddListener(new UnityAction<BattleBrainBase>(this.ObserveTargetIsInvalidated));
				target.OnTargeted(this);
				// A brain that is being targeted has its pending exit cancelled, so it stays in
				// battle.
				target._reserveExitBattle = false;
			}
			this._target = target;
		}

		/// <summary>
		/// Strips the seven-character "NO_ATK_" prefix, so "NO_ATK_AT_SINK" becomes "AT_SINK"; a
		/// null type stays null.
		/// </summary>
		public string AttackTypeID
		{
			get
			{
				if (this.AttackType != null && this.AttackType.StartsWith("NO_ATK_"))
				{
					return this.AttackType.Substring(7);
				}
				return this.AttackType;
			}
		}

		/// <summary>
		/// Tests for "NO_ATK" without the underscore, so a type such as "NO_ATK" itself counts as
		/// no attack while AttackTypeID returns it unchanged.
		/// </summary>
		public bool IsNoAttack
		{
			get
			{
				return this.AttackType != null && this.AttackType.StartsWith("NO_ATK");
			}
		}

		// Set up once the character's brain has been given its entity (right after instantiation).
		protected virtual void Start() => Initialize();

		/// <summary>
		/// The order matters: the brain reference, name, hit colliders, locators, damage popups and
		/// the line renderer with its serialized material all exist before InitializeOnInstantiated
		/// runs, and _initialized is set last.
		/// </summary>
		public void Initialize()
		{
			this._brain = base.GetComponent<CharacterBrainBase>();
			this._name = base.gameObject.name;
			this.InitHitCollider(base.transform);
			this.SetupHitLocator();
			this.SetupCameraLocator();
			DamagePopupSpawner.Attach(this);
			this._targetingLine = base.gameObject.AddComponent<LineRenderer>();
			this._targetingLine.material = this._lineMaterial;
			this.InitializeOnInstantiated();
			this._initialized = true;
		}

		public CharacterBrainBase GetBrain()
		{
			return this._brain;
		}

		/// <summary>
		/// Temporary override; ResetLineMaterial restores the serialized _lineMaterial.
		/// </summary>
		public void SetLineMaterial(Material newMaterial)
		{
			this._targetingLine.material = newMaterial;
		}

		public void ResetLineMaterial()
		{
			this._targetingLine.material = this._lineMaterial;
		}

		/// <summary>
		/// Recurses depth first over this transform and all its descendants, adding a HitCollider
		/// to each object on the "Hit" layer, children before their parent.
		/// </summary>
		private void InitHitCollider(Transform p)
		{
			foreach (object obj in p)
			{
				this.InitHitCollider((Transform)obj);
			}
			if (p.gameObject.layer == LayerMask.NameToLayer("Hit"))
			{
				p.gameObject.AddComponent<HitCollider>();
			}
		}

		/// <summary>
		/// Keeps the __HIT locator on the ground; without that locator nothing is added.
		/// </summary>
		private void SetupHitLocator()
		{
			Transform transform = LocatorFinder.Find(base.gameObject, "__HIT", false, 0);
			if (transform != null)
			{
				transform.gameObject.AddComponent<KeepOnGround>();
			}
		}

		private void SetupCameraLocator()
		{
			Transform transform = LocatorFinder.Find(base.gameObject, "__CAMERA", false, 0);
			if (transform != null)
			{
				transform.gameObject.AddComponent<KeepOnGround>();
			}
		}

		/// <summary>
		/// Does nothing for a brain already registered, so the kind lists hold no duplicates and
		/// stay in step with s_allBrains.
		/// </summary>
		private static void Add(BattleBrainBase bbb)
		{
			if (!BattleBrainBase.s_allBrains.Contains(bbb))
			{
				BattleBrainBase.s_allBrains.Add(bbb);
				if (bbb is EnemyBattleBrain)
				{
					BattleBrainBase.s_allEnemies.Add((EnemyBattleBrain)bbb);
				}
				if (bbb is HumanBattleBrain)
				{
					BattleBrainBase.s_allHumans.Add((HumanBattleBrain)bbb);
				}
				if (bbb is VehicleBattleBrain)
				{
					BattleBrainBase.s_allVehicles.Add((VehicleBattleBrain)bbb);
				}
			}
		}

		private static void Remove(BattleBrainBase bbb)
		{
			if (BattleBrainBase.s_allBrains.Contains(bbb))
			{
				BattleBrainBase.s_allBrains.Remove(bbb);
				if (bbb is EnemyBattleBrain)
				{
					BattleBrainBase.s_allEnemies.Remove((EnemyBattleBrain)bbb);
				}
				if (bbb is HumanBattleBrain)
				{
					BattleBrainBase.s_allHumans.Remove((HumanBattleBrain)bbb);
				}
				if (bbb is VehicleBattleBrain)
				{
					BattleBrainBase.s_allVehicles.Remove((VehicleBattleBrain)bbb);
				}
			}
		}

		/// <summary>
		/// Registers on enable; only OnDestroy and ReadyToDestroyObject remove a brain from the
		/// registries.
		/// </summary>
		private void OnEnable()
		{
			BattleBrainBase.Add(this);
		}

		/// <summary>
		/// Destroys the line's material instance, ignores a NullReferenceException while doing so,
		/// then unregisters and drops all listeners.
		/// </summary>
		private void OnDestroy()
		{
			try
			{
				if (this._targetingLine != null)
				{
					UnityEngine.Object.Destroy(this._targetingLine.material);
				}
			}
			catch (NullReferenceException)
			{
			}
			BattleBrainBase.Remove(this);
			this.CleanUpOnDestroy();
		}

		/// <summary>
		/// Any attribute without a case has a resistance of 0.
		/// </summary>
		public int GetAttributeResistance(AttackAttribute attribute)
		{
			switch (attribute)
			{
			case AttackAttribute.PHYSICAL:
				return this.PhysicalResistance;
			case AttackAttribute.FIRE:
				return this.FireResistance;
			case AttackAttribute.BEAM:
				return this.BeamResistance;
			case AttackAttribute.LIGHTNING:
				return this.LightningResistance;
			case AttackAttribute.SONIC:
				return this.SonicResistance;
			case AttackAttribute.COLD:
				return this.ColdResistance;
			case AttackAttribute.INSTADEATH:
				return this.InstadeathResistance;
			}
			return 0;
		}

		/// <summary>
		/// Agility below 1 counts as 1. Log base 0.17 is negative above 1, so faster brains wait
		/// less: agility 1 gives a basis of 6.5, 10 gives about 5.2 and 100 about 3.9, before
		/// CalcTimeToAction applies its randomness.
		/// </summary>
		private void ResetTimeToAction()
		{
			float agility = (this.Agility >= 1f) ? this.Agility : 1f;
			float maximum = 6.5f + Mathf.Log(agility, 0.17f);
			this._remainingTimeToAction = this.CalcTimeToAction(maximum);
		}

		/// <summary>
		/// The default scales the basis by a random 0.75..1.25, so a basis of 5.2 gives 3.9..6.5.
		/// </summary>
		protected virtual float CalcTimeToAction(float basis)
		{
			return basis * UnityEngine.Random.Range(0.75f, 1.25f);
		}

		/// <summary>
		/// Computed at most once per frame: the agilities of all party members, dog included,
		/// sorted descending; a rider uses its vehicle's battle brain.
		/// </summary>
		protected float[] GetPcAgilities()
		{
			if (Time.frameCount != BattleBrainBase.s_frameAgilities)
			{
				List<float> agilities = new List<float>();
				IReadOnlyList<HumanEntity> allPartyMembers = Singleton<GameManager>.Instance.GetAllPartyMembers(true);
				for (int i = 0; i < allPartyMembers.Count; i++)
				{
					HumanEntity humanEntity = allPartyMembers[i];
					if (humanEntity.IsRiding)
					{
						agilities.Add(Singleton<GameManager>.Instance.FindVehicleGameObject(humanEntity.GetVehicle()).GetComponent<BattleBrainBase>().Agility);
					}
					else
					{
						agilities.Add(Singleton<GameManager>.Instance.FindHumanGameObject(humanEntity).GetComponent<BattleBrainBase>().Agility);
					}
				}
				BattleBrainBase.s_cacheAgilities = (from x in agilities
				orderby x descending
				select x).ToArray<float>();
				BattleBrainBase.s_frameAgilities = Time.frameCount;
			}
			return BattleBrainBase.s_cacheAgilities;
		}

		/// <summary>
		/// Returns the index of the first party agility at or below myAgility, or the last index if
		/// none is. For [30, 20, 10], 40 gives 0, 25 gives 1 and 5 gives 2; an empty array gives
		/// -1.
		/// </summary>
		protected int GetAgilityRank(float myAgility)
		{
			float[] pcAgilities = this.GetPcAgilities();
			int i;
			for (i = 0; i < pcAgilities.Length; i++)
			{
				if (myAgility >= pcAgilities[i])
				{
					break;
				}
			}
			if (i >= pcAgilities.Length)
			{
				return pcAgilities.Length - 1;
			}
			return i;
		}

		/// <summary>
		/// Centres ranks on floor(nPcs / 2), with 0.15 per step and a random spread of ±0.15. With
		/// four members, rank 0 gives 0.55..0.85 and rank 3 gives 1.0..1.3.
		/// </summary>
		protected float RankToTimeCoef(int rank, int nPcs)
		{
			int offset = rank - Mathf.FloorToInt(nPcs / 2f);
			float centre = 0.15f * offset;
			float min = centre - 0.15f;
			float max = centre + 0.15f;
			return 1f + UnityEngine.Random.Range(min, max);
		}

		/// <summary>
		/// Resets the timer and both counters. Registration and the enemy's battle-in act special
		/// happen only when no exit was pending. The pending flag is then cleared, the frame
		/// recorded for IsSurpriseHit and the FSM event fired.
		/// </summary>
		protected virtual void IntoBattle()
		{
			BattleBrainBase battleBrainBase = this;
			this.ResetTimeToAction();
			this._turnCount = 0;
			this._aiCount = 0;
			if (!this._reserveExitBattle)
			{
				// Register receives true only for non-enemy brains outside war.
				bool actLoc = !(this is EnemyBattleBrain) && !BattleManager.IsInWar;
				Singleton<BattleManager>.Instance.Register(this, actLoc);
				this._onInvalidateToDestroy.AddListener(new UnityAction<BattleBrainBase>(Singleton<BattleManager>.Instance.ObserveTargetIsInvalidated));
				if (this is EnemyBattleBrain)
				{
					EnemyEntity entity = ((EnemyBattleBrain)battleBrainBase).GetEntity();
					if (entity.MasterData.BattleInAttackType != "")
					{
						ReferenceHelper selectTarget = ReferenceHelper.Get(base.gameObject, true, true);
						// The battle-in act special targets the enemy itself and runs with
						// battleIn true, so its start and hit buffs both apply on entry.
						base.StartCoroutine(this.ActSpecialBuffStart(null, entity.MasterData.BattleInAttackTypeID, selectTarget, true));
					}
				}
			}
			this._reserveExitBattle = false;
			this._lastIntoBattleFrameCount = Time.frameCount;
			Singleton<EventScriptEngine>.Instance.Call(base.gameObject, this._onIntoBattleEvent, null);
		}

		/// <summary>
		/// True when the brain is not registered, or was entered into battle on this frame.
		/// </summary>
		public bool IsSurpriseHit()
		{
			return !Singleton<BattleManager>.Instance.IsRegistered(this) || this._lastIntoBattleFrameCount >= Time.frameCount;
		}

		protected virtual void ExitBattle()
		{
			this._reserveExitBattle = false;
			if (Singleton<BattleManager>.Instance.IsRegistered(this))
			{
				Singleton<BattleManager>.Instance.Unregister(this);
				this._onInvalidateToDestroy.RemoveListener(new UnityAction<BattleBrainBase>(Singleton<BattleManager>.Instance.ObserveTargetIsInvalidated));
			}
		}

		public void SetAiCount(int count)
		{
			this._aiCount = count;
		}

		/// <summary>
		/// False when no BattleManager exists, or when an exit is pending even though the brain is
		/// still registered.
		/// </summary>
		public bool IsInBattle()
		{
			return !(Singleton<BattleManager>.Instance == null) && Singleton<BattleManager>.Instance.IsRegistered(this) && !this._reserveExitBattle;
		}

		/// <summary>
		/// Also true while TemporaryActing is set from outside, so exits are deferred then as well.
		/// </summary>
		public bool IsInBattleActionSequence()
		{
			return this._sequenceCoroutine != null || this._temporaryActing;
		}

		public bool IsCancelBattleActionSequence()
		{
			return this.IsCannotMoving() || this.IsDead;
		}

		/// <summary>
		/// PARALYZE or SLEEP groups stop movement, which IsCancelBattleActionSequence and
		/// MoveToLineOfFire both depend on.
		/// </summary>
		public bool IsCannotMoving()
		{
			using (List<BuffEntity>.Enumerator enumerator = this.Buffs.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					BuffEntity buffEntity = enumerator.Current;
					if (buffEntity.BuffGroup == "PARALYZE" || buffEntity.BuffGroup == "SLEEP")
					{
						return true;
					}
				}
			}
			return false;
		}

		public bool IsMachine()
		{
			return this.Species == "機械";
		}

		public bool IsBio()
		{
			return this.Species == "バイオ";
		}

		public bool IsCyber()
		{
			return this.Species == "サイバ";
		}

		public bool IsGround()
		{
			return this._ground;
		}

		/// <summary>
		/// Enemies also switch their diving behaviour to match.
		/// </summary>
		public void SetGround(bool ground)
		{
			if (this is EnemyBattleBrain)
			{
				((EnemyBattleBrain)this).SetBehaviorDiving(ground);
			}
			this._ground = ground;
		}

		/// <summary>
		/// Only enemies whose master data sets the SoNz flag return true.
		/// </summary>
		public bool IsSonz()
		{
			return this is EnemyBattleBrain && ((EnemyBattleBrain)this).GetEntity().MasterData.SoNz;
		}

		/// <summary>
		/// Rounds away from zero: 2.3 gives 3, 2.0 gives 2, -2.3 gives -3 and -0.5 gives -1.
		/// </summary>
		public int SkillParameterToInt(float val)
		{
			int result;
			if (val < 0f)
			{
				val = -val;
				result = -((int)val + ((val % 1f > 0f) ? 1 : 0));
			}
			else
			{
				result = (int)val + ((val % 1f > 0f) ? 1 : 0);
			}
			return result;
		}

		/// <summary>
		/// With one_stop set, the search stops at the first match, so the list holds at most one
		/// item.
		/// </summary>
		public List<ItemHumanOtherEntity> EnumItemHumanOtherType(MmItemHumanOther.OtherItemType type, bool one_stop = false)
		{
			IReadOnlyList<ItemEntityBase> inventoryItems = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanOtherEntity>();
			List<ItemHumanOtherEntity> found = new List<ItemHumanOtherEntity>();
			for (int i = 0; i < inventoryItems.Count; i++)
			{
				if (inventoryItems[i] is ItemHumanOtherEntity)
				{
					ItemHumanOtherEntity itemHumanOtherEntity = (ItemHumanOtherEntity)inventoryItems[i];
					if (itemHumanOtherEntity.MasterData.Type == type)
					{
						found.Add(itemHumanOtherEntity);
						if (one_stop)
						{
							break;
						}
					}
				}
			}
			return found;
		}

		public List<ItemHumanOtherEntity> EnumItemHumanOtherId(string id, bool one_stop = false)
		{
			IReadOnlyList<ItemEntityBase> inventoryItems = Singleton<GameManager>.Instance.GetInventoryItems<ItemHumanOtherEntity>();
			List<ItemHumanOtherEntity> found = new List<ItemHumanOtherEntity>();
			for (int i = 0; i < inventoryItems.Count; i++)
			{
				if (inventoryItems[i] is ItemHumanOtherEntity)
				{
					ItemHumanOtherEntity itemHumanOtherEntity = (ItemHumanOtherEntity)inventoryItems[i];
					if (itemHumanOtherEntity.MasterData.Id == id)
					{
						found.Add(itemHumanOtherEntity);
						if (one_stop)
						{
							break;
						}
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Coroutine. If the brain can move and turn, the target has a different brain and speed is
		/// positive, it walks toward the target each frame. The walk stops when the target is in
		/// sight, gone or dead, the brain's action is cancelled, or timeout seconds of Time.time
		/// pass.
		/// </summary>
		public IEnumerator MoveToLineOfFire(float timeout, Action<bool> result)
		{
			float time = Time.time;
			bool succeed = false;
			CharacterBrainBase myBrain = this.GetBrain();
			if (this.GetTarget() != null)
			{
				if (myBrain.Movement.IsMovable() && myBrain.Movement.IsTurnable())
				{
					if (this.GetTarget().GetBrain() != null && myBrain != this.GetTarget().GetBrain() && myBrain.Movement.Speed > 0f)
					{
						while (this.GetTarget() != null && !this.GetTarget().GetBrain().GetBattleBrain().IsDead && !this.IsCancelBattleActionSequence() && timeout > Time.time - time)
						{
							myBrain.Movement.MoveTo(this.GetTarget().transform.position);
							if (myBrain.IsInsight(this.GetTarget().gameObject))
							{
								succeed = true;
								break;
							}
							yield return null;
						}
					}
					myBrain.Movement.StopMoving();
				}
				else
				{
					// A brain that cannot move or turn only checks whether the target is already
					// in sight; without a target the result is false.
					succeed = myBrain.IsInsight(this.GetTarget().gameObject);
				}
			}
			try
			{
				// Exceptions thrown by the result callback are discarded.
				Action<bool> action = result;
				if (action != null)
				{
					action.Invoke(succeed);
				}
			}
			catch (global::System.Exception)
			{
			}
			yield break;
		}

		/// <summary>
		/// The timer drops only when CanAdvanceActiveTime allows it. With 0.3 remaining and a delta
		/// of 0.5 it reaches -0.2 and reports that the brain is ready to act.
		/// </summary>
		bool IBattleManagement.AdvanceActiveTime(float deltaTime)
		{
			return this.CanAdvanceActiveTime() && (this._remainingTimeToAction -= deltaTime) <= 0f;
		}

		protected virtual bool CanAdvanceActiveTime()
		{
			return true;
		}

		float IBattleManagement.GetRemainingWaitTime()
		{
			return this._remainingTimeToAction;
		}

		public void SetRemainingWaitTime(float time)
		{
			this._remainingTimeToAction = time;
		}

		public bool TemporaryActing
		{
			get
			{
				return this._temporaryActing;
			}
			set
			{
				this._temporaryActing = value;
			}
		}

		/// <summary>
		/// A pending exit is carried out here instead of starting a turn.
		/// </summary>
		void IBattleManagement.RequestBattleAction()
		{
			if (!this._reserveExitBattle)
			{
				this._sequenceCoroutine = this.BattleActionSequence();
				base.StartCoroutine(this._sequenceCoroutine);
				return;
			}
			this.ExitBattle();
		}

		/// <summary>
		/// _sequenceCoroutine is cleared only after every phase ends, so exits stay deferred for
		/// the whole turn. Calling a null _battleActionSequence throws, which is why it must be set
		/// beforehand.
		/// </summary>
		private IEnumerator BattleActionSequence()
		{
			yield return this.TurnStartPhase();
			yield return this._battleActionSequence(this);
			yield return this.TurnEndPhase();
			this.OnFinishBattleActionSequence();
			this._sequenceCoroutine = null;
			yield break;
		}

		protected virtual void OnFinishBattleActionSequence()
		{
		}

		/// <summary>
		/// GUARD is removed when the brain's own next turn begins, so it lasts one round.
		/// </summary>
		private IEnumerator TurnStartPhase()
		{
			BuffEntity buffEntity = this.FindGroupBuffs("GUARD");
			if (buffEntity != null)
			{
				this.RemoveGroupBuffs(buffEntity);
			}
			yield return BattleCalculator.TurnStartPhase(this);
			yield break;
		}

		/// <summary>
		/// The timer is reset only if it was used up, so a value set with SetRemainingWaitTime
		/// during the turn survives. A pending exit clears the target and leaves battle.
		/// </summary>
		private IEnumerator TurnEndPhase()
		{
			yield return BattleCalculator.TurnEndPhase(this);
			this.UpdateBuffs();
			this._turnCount++;
			this._aiCount++;
			if (this._remainingTimeToAction <= 0f)
			{
				this.ResetTimeToAction();
			}
			if (this._reserveExitBattle)
			{
				this.SetTarget(null);
				this.ExitBattle();
			}
			yield break;
		}

		/// <summary>
		/// Listeners are combined into one multicast delegate with no removal method;
		/// CleanUpOnDestroy drops them all.
		/// </summary>
		public void AddHitTargetListener(UnityAction<DamageStatement> listener)
		{
			this._onHitTargetEvent = (UnityAction<DamageStatement>)Delegate.Combine(this._onHitTargetEvent, listener);
		}

		public void AddKilledTargetListener(UnityAction<DamageStatement> listener)
		{
			this._onKilledTargetEvent = (UnityAction<DamageStatement>)Delegate.Combine(this._onKilledTargetEvent, listener);
		}

		public void AddKilledVoiceListener(UnityAction<DamageStatement> listener)
		{
			this._onKilledVoiceEvent = (UnityAction<DamageStatement>)Delegate.Combine(this._onKilledVoiceEvent, listener);
		}

		public void AddBeHitListener(UnityAction<DamageStatement> listener)
		{
			this._onBeHitEvent = (UnityAction<DamageStatement>)Delegate.Combine(this._onBeHitEvent, listener);
		}

		public void AddBeKilledListener(UnityAction<DamageStatement> listener)
		{
			this._onBeKilledEvent = (UnityAction<DamageStatement>)Delegate.Combine(this._onBeKilledEvent, listener);
		}

		public void AddInvalidateToDestroyListener(UnityAction<BattleBrainBase> listener)
		{
			this._onInvalidateToDestroy.AddListener(listener);
		}

		void IDamageStatement.CompleteDamageStatement(ref DamageStatement damageStatement)
		{
			this.CompleteDamageStatement(ref damageStatement);
		}

		/// <summary>
		/// Special attack types are handled first. Driver damage against a vehicle misses when it
		/// has no driver; otherwise the hit is recalculated on the driver and attached, and the
		/// vehicle's own damage is zeroed.
		/// </summary>
		void IDamageStatement.ReceiveDamageStatement(DamageStatement damageStatement)
		{
			BattleBrainBase battleBrainBase = (BattleBrainBase)damageStatement.Attacker;
			BattleBrainBase battleBrainBase2 = (BattleBrainBase)damageStatement.Defender;
			if (!damageStatement.isSlipDamage)
			{
				string attackTypeID = battleBrainBase.AttackTypeID;
				if (attackTypeID == "AT_DRIVER_DAM" || attackTypeID == "AT_DD_AND_DRIVER_DAM")
				{
					if (battleBrainBase2 is VehicleBattleBrain)
					{
						HumanEntity driver = ((VehicleBattleBrain)battleBrainBase2).GetEntity().GetDriver();
						if (driver == null)
						{
							damageStatement.isMiss = true;
						}
						else
						{
							HumanBattleBrain component = Singleton<GameManager>.Instance.FindHumanGameObject(driver).GetComponent<HumanBattleBrain>();
							DamageStatement item = BattleCalculator.Calculate((BattleBrainBase)damageStatement.Attacker, component, damageStatement.actionInfo, damageStatement.sorce, null, false, false);
							damageStatement.addDamageStatement.Add(item);
							damageStatement.damage = 0;
							damageStatement.isNonDamage = true;
							damageStatement.isMiss = false;
							damageStatement.isCritical = false;
							damageStatement.actSpecialEnable = false;
							// Returning here skips the subclass ReceiveDamageStatement and the
							// sleep wake-up check.
							return;
						}
					}
				}
				else if (attackTypeID == "AT_COMPANION_CALL_SIGNAL")
				{
					DamagePopupSpawner.BattleBrainTextIdPopup(battleBrainBase, "AT_COMPANION_CALL_SIGNAL", "AT_COMPANION_CALL_SIGNAL_COLOR", null);
					foreach (EnemyBattleBrain enemyBattleBrain in BattleBrainBase.Enemies)
					{
						// Every living enemy not yet in battle, closer to the attacker than
						// AttackTypeParam1, is switched to its battle state.
						if (!enemyBattleBrain.IsDead && !enemyBattleBrain.IsInBattle() && Utils.GetCharaToCharaDistance(battleBrainBase.gameObject, enemyBattleBrain.gameObject) < battleBrainBase.AttackTypeParam1)
						{
							enemyBattleBrain.GetBrain().SetStateBattle();
						}
					}
				}
			}
			this.ReceiveDamageStatement(damageStatement);
			if (!damageStatement.isMiss && !damageStatement.isNonDamage)
			{
				BattleBrainBase battleBrainBase3 = (BattleBrainBase)damageStatement.Defender;
				// Range(0, 8) yields 0..7, so a damaging hit has a 3 in 8 chance to pass the
				// defender's first SLEEP group to RemoveGroupBuffs.
				if (UnityEngine.Random.Range(0, 8) < 3)
				{
					foreach (BuffEntity buffEntity in battleBrainBase3.Buffs)
					{
						if (buffEntity.BuffGroup == "SLEEP")
						{
							this.RemoveGroupBuffs(buffEntity);
							return;
						}
					}
				}
			}
		}

		void IDamageStatement.OnHitTarget(DamageStatement damageStatement)
		{
			// The Unity null check skips brains whose GameObject is already destroyed.
			if (base.gameObject != null)
			{
				this._onHitTargetEvent(damageStatement);
			}
		}

		void IDamageStatement.OnKilledTarget(DamageStatement damageStatement)
		{
			if (base.gameObject != null)
			{
				this._onKilledTargetEvent(damageStatement);
			}
		}

		void IDamageStatement.OnKilledVoice(DamageStatement damageStatement)
		{
			if (base.gameObject != null)
			{
				this._onKilledVoiceEvent(damageStatement);
			}
		}

		void IDamageStatement.OnBeHit(DamageStatement damageStatement)
		{
			if (base.gameObject != null)
			{
				this._onBeHitEvent(damageStatement);
			}
		}

		/// <summary>
		/// After the listeners run, the brain is invalidated so attackers and BattleManager stop
		/// referring to it.
		/// </summary>
		void IDamageStatement.OnBeKilled(DamageStatement damageStatement)
		{
			if (base.gameObject != null)
			{
				this._onBeKilledEvent(damageStatement);
				this.ReadyToDestroyObject();
			}
		}

		/// <summary>
		/// Runs once: it clears the target, which may exit battle, and unregisters the brain. It
		/// then fires the invalidation event to every subscriber and removes them, so the event
		/// cannot fire twice.
		/// </summary>
		public void ReadyToDestroyObject()
		{
			if (this._readyToDestroyObject)
			{
				return;
			}
			this._readyToDestroyObject = true;
			if (this.GetTarget() != null)
			{
				this.SetTarget(null);
			}
			if (BattleBrainBase.s_allBrains.Contains(this))
			{
				BattleBrainBase.Remove(this);
			}
			this._onInvalidateToDestroy.Invoke(this);
			this._onInvalidateToDestroy.RemoveAllListeners();
		}

		DamageStatement IDamageStatement.LastAppliedDamageStatement { get; set; }

		DamageStatement IDamageStatement.LastReceivedDamageStatement { get; set; }

		public virtual bool IsDead
		{
			get
			{
				return this.Hp <= 0;
			}
		}

		/// <summary>
		/// The targeting line needs a living brain, a target other than itself and an openable
		/// AimView. It also needs a forced target, or war with system time stopped, or an enemy
		/// during a runaway.
		/// </summary>
		private void LateUpdate()
		{
			if (this._targetingLine != null)
			{
				bool draw = false;
				if (!this.IsDead && this.LineTarget != null && this.LineTarget != base.gameObject && AimView.IsOpenable && (this._forceLineTarget != null || (BattleManager.IsInWar && (TimeManager.SystemTime.IsStopped || (this is EnemyBattleBrain && BattleManager.Runaway)))))
				{
					this.DrawTargetLine(out draw);
				}
				this._targetingLine.enabled = draw;
			}
			// Entering battle resets both out-of-battle timers and allows a later clear.
			if (this.IsInBattle())
			{
				this._notInBattleBuffsTime = (this._notInBattleElapsedTime = 0f);
				this._isBuffCleared = false;
				return;
			}
			this._notInBattleElapsedTime += TimeManager.InGameTime.DeltaTime;
			this._notInBattleBuffsTime += TimeManager.InGameTime.DeltaTime;
			// The constant is truncated to int, so 10.9 seconds acts as 10; the clear happens once
			// per stretch outside battle.
			if (!this._isBuffCleared && this._notInBattleElapsedTime >= (int)Singleton<MasterManager>.Instance.SystemConsts.Find("TIME_TO_CLEAR_BUFF_AFTER_BATTLE").Value)
			{
				this._isBuffCleared = true;
				this.ClearBuffs();
			}
			// Ticks buffs every 3 seconds of in-game time, and the loop catches up on large
			// deltas: 7 seconds gives two ticks with 1 second carried over.
			while (this._notInBattleBuffsTime >= 3f)
			{
				this._notInBattleBuffsTime -= 3f;
				BattleCalculator.TurnStartPhaseBuffCalc(this);
				this.UpdateBuffs();
			}
		}

		protected virtual void DrawTargetLine(out bool draw)
		{
			Transform x = LocatorFinder.Find(base.gameObject, "__HIT", false, 0);
			Transform transform = LocatorFinder.Find(this.LineTarget.gameObject, "__HIT", false, 0);
			Vector3 vector = transform.position - x.position;
			if (vector.magnitude > 0.2f)
			{
				Vector3 vector2 = vector.normalized * 0.1f;
				this._targetingLine.positionCount = 2;
				this._targetingLine.SetPosition(0, x.position + vector2);
				this._targetingLine.SetPosition(1, transform.position - vector2);
				this._targetingLine.startWidth = this._lineWidth;
				this._targetingLine.endWidth = this._lineWidth;
				draw = true;
				return;
			}
			draw = false;
		}

		public void SetLineWidth(float width)
		{
			this._lineWidth = width;
		}

		/// <summary>
		/// Restores the 0.3 default width.
		/// </summary>
		public void ResetLineWidth()
		{
			this._lineWidth = BattleBrainBase.DEFAULT_LINE_WIDTH;
		}

		/// <summary>
		/// A non-null transform overrides LineTarget and allows drawing outside war; null returns
		/// to the current battle target.
		/// </summary>
		public void SetForceDrawTargetingLine(Transform target)
		{
			this._forceLineTarget = target;
		}

		/// <summary>
		/// Mid-sequence, the exit is deferred until TurnEndPhase; otherwise clearing the target
		/// leaves battle at once.
		/// </summary>
		public virtual void ObserveAllThreatsGone()
		{
			if (this.IsInBattleActionSequence())
			{
				this._reserveExitBattle = true;
				return;
			}
			this.SetTarget(null);
		}

		private bool _initialized;

		protected string _name = "(not initialized)";

		private CharacterBrainBase _brain;

		/// <summary>
		/// Seconds until the next action, counted down by AdvanceActiveTime.
		/// </summary>
		[Header("Battle Management")]
		[SerializeField]
		private float _remainingTimeToAction;

		private bool _readyToDestroyObject;

		private UnityAction<DamageStatement> _onHitTargetEvent;

		private UnityAction<DamageStatement> _onKilledTargetEvent;

		private UnityAction<DamageStatement> _onKilledVoiceEvent;

		private UnityAction<DamageStatement> _onBeHitEvent;

		private UnityAction<DamageStatement> _onBeKilledEvent;

		/// <summary>
		/// Event name sent to EventScriptEngine each time the brain enters battle.
		/// </summary>
		[Header("FSM Event")]
		[SerializeField]
		private string _onIntoBattleEvent = "INTO_BATTLE";

		/// <summary>
		/// Subscribers are attackers aiming at this brain and BattleManager; it fires once, from
		/// ReadyToDestroyObject.
		/// </summary>
		[NonSerialized]
		private BattleBrainBase.InvalidateToDestroyEvent _onInvalidateToDestroy = new BattleBrainBase.InvalidateToDestroyEvent();

		/// <summary>
		/// Frame of the last IntoBattle call, read by IsSurpriseHit.
		/// </summary>
		private int _lastIntoBattleFrameCount;

		/// <summary>
		/// Static registries shared by every instance, kept in step by Add and Remove.
		/// </summary>
		private static List<BattleBrainBase> s_allBrains = new List<BattleBrainBase>();

		private static List<EnemyBattleBrain> s_allEnemies = new List<EnemyBattleBrain>();

		private static List<HumanBattleBrain> s_allHumans = new List<HumanBattleBrain>();

		private static List<VehicleBattleBrain> s_allVehicles = new List<VehicleBattleBrain>();

		private Func<BattleBrainBase, IEnumerator> _battleActionSequence;

		protected BattleBrainBase.IBattleCalculateSource _currentBattleCalculateSource;

		private object _currentBattleCalculateWork;

		private const float DEFAULT_LINE_WIDTH = 0.3f;

		private const float TARGETING_LINE_MARGIN = 0.1f;

		[Header("Target Line")]
		[SerializeField]
		private float _lineWidth = 0.3f;

		[SerializeField]
		private Material _lineMaterial;

		private Transform _forceLineTarget;

		private Vector3[] _targetingLinePositions = new Vector3[2];

		/// <summary>
		/// Time spent outside battle, compared against the buff clearing constant in LateUpdate.
		/// </summary>
		private float _notInBattleElapsedTime;

		private bool _isBuffCleared;

		/// <summary>
		/// Remainder toward the next 3-second buff tick outside battle.
		/// </summary>
		private float _notInBattleBuffsTime;

		[NonSerialized]
		private List<BuffEntity> _buffs = new List<BuffEntity>();

		[NonSerialized]
		private BattleBrainBase _target;

		private LineRenderer _targetingLine;

		private int _turnCount;

		private int _aiCount;

		private bool _ground;

		/// <summary>
		/// Result of the last act-special roll, read by the hit and enumeration methods.
		/// </summary>
		public bool _actSpecialMiss;

		public bool _isWanted;

		/// <summary>
		/// Frame on which s_cacheAgilities was built; a different frame triggers a rebuild.
		/// </summary>
		private static int s_frameAgilities;

		private static float[] s_cacheAgilities;

		/// <summary>
		/// Running turn coroutine, or null between turns.
		/// </summary>
		[NonSerialized]
		private IEnumerator _sequenceCoroutine;

		[NonSerialized]
		private bool _temporaryActing;

		/// <summary>
		/// Set when an exit must wait for the current turn; IsInBattle reports false while it is
		/// set.
		/// </summary>
		private bool _reserveExitBattle;

		private class InvalidateToDestroyEvent : UnityEvent<BattleBrainBase>
		{
		}
	}
}
