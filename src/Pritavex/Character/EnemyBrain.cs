/*
 * Drives an enemy character in battle and on its death, on top of the shared character brain base.
 * At instantiation it wires the behavior, AI and FX components and subscribes to battle-brain
 * damage events. Each battle turn it picks an act by weighted or cyclic rules and chooses targets
 * from the act's attack type. It then moves into a line of fire, turns toward the first target,
 * fires every variant effect and may change the enemy's form. When the enemy is killed it grants
 * gold and items, sets voice flags, plays death handling, and updates kill counts, flags and
 * trophies.
 */
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Library;
using Pritavex.Master;
using Pritavex.Map;
using Pritavex.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

namespace Pritavex.Character
{
	/// <summary>
	/// The entity must be assigned through SetEntity before InitializeOnInstantiated runs, because
	/// that method and most others read _enemyEntity.MasterData without a null check.
	/// </summary>
	public class EnemyBrain : CharacterBrainBase
	{
		private const int MAX_VARIOUS_ACT = 3;

		[NonSerialized]
		private EnemyEntity _enemyEntity;

		[NonSerialized]
		private EnemyBehavior _behavior;

		[NonSerialized]
		private EnemyAiController _ai;

		/// <summary>
		/// Only read through IsPartOfEnemy and IsCoreOfEnemy, which are exact opposites.
		/// </summary>
		[Tooltip("部位エネミーか否か")]
		[SerializeField]
		private bool _partOfEnemy;

		/// <summary>
		/// Fade length passed to the AI's dead effect, both at initialization and for the shortened
		/// death after a unite attack.
		/// </summary>
		[SerializeField]
		private float _deadFadeDuration = 0.3f;

		[NonSerialized]
		public Vector3 originalScale = Vector3.one;

		private string _currentActId;

		public UnityAction<EnemyBehavior, EnemyBrain> EnemyBrainActivity { get; set; }

		public bool IsPartOfEnemy => _partOfEnemy;

		public bool IsCoreOfEnemy => !_partOfEnemy;

		/// <summary>
		/// Behavior, FX and AI components come from this GameObject, so they must already be
		/// attached when this runs.
		/// </summary>
		protected override void InitializeOnInstantiated()
		{
			_behavior = GetComponent<EnemyBehavior>();
			_behavior?.Initialize();
			_ai = GetComponent<EnemyAiController>();
			// FX go on the first child Animator's GameObject when one exists, so they follow the
			// animated rig; otherwise they go on the root object.
			Animator[] componentsInChildren = GetComponentsInChildren<Animator>();
			if (componentsInChildren.Length != 0)
			{
				_fxListener = EnemyFxController.AddComponent(componentsInChildren[0].gameObject, this);
			}
			else
			{
				_fxListener = EnemyFxController.AddComponent(base.gameObject, this);
			}
			// Hit, kill and voice events raised by the battle brain are routed to the private
			// handlers below; only OnBeHit and OnBeKilled do any work.
			GetBattleBrain().AddHitTargetListener(OnHitTarget);
			GetBattleBrain().AddKilledTargetListener(OnKilledTarget);
			GetBattleBrain().AddBeHitListener(OnBeHit);
			GetBattleBrain().AddBeKilledListener(OnBeKilled);
			GetBattleBrain().AddKilledVoiceListener(OnKilledVoice);
			// With no body effect the corpse fades at once; otherwise the delay matches the
			// longest destroy delay among the effect's BROKEN_3_TRIGGER records.
			if (string.IsNullOrEmpty(_enemyEntity.MasterData.EffectId))
			{
				_ai.SetDeadEffect(0f, _deadFadeDuration);
			}
			else
			{
				// Max throws on an empty sequence, so an effect named here needs at least one
				// BROKEN_3_TRIGGER record.
				float destroyDelay = Singleton<MasterManager>.Instance.BattleEffects.Find(_enemyEntity.MasterData.EffectId).EffectRecords.Where((MmBattleEffect.EffectRecord x) => x.FrameType == MmBattleEffect.FrameType.BROKEN_3_TRIGGER).Max((MmBattleEffect.EffectRecord x) => x.DestroyDelayTime);
				_ai.SetDeadEffect(destroyDelay, _deadFadeDuration);
			}
		}

		private void Start()
		{
			if (_enemyEntity != null)
			{
				// Sets the Wwise switch group "Humans" on this object to the enemy id, so later
				// sounds posted here use that variant.
				AkSoundEngine.SetSwitch("Humans", _enemyEntity.EnemyId, base.gameObject);
			}
		}

		private void OnDestroy()
		{
			if (_enemyEntity != null)
			{
				_enemyEntity.Destroy();
			}
		}

		/// <summary>
		/// Runs after movement each frame, so the entity always keeps this frame's final position
		/// and rotation (as Euler angles).
		/// </summary>
		private void LateUpdate()
		{
			if (_enemyEntity != null)
			{
				_enemyEntity.LastPosition = base.transform.position;
				_enemyEntity.LastRotation = base.transform.rotation.eulerAngles;
				_enemyEntity.UpdateDynamicEnemyId();
			}
		}

		public EnemyEntity GetEntity()
		{
			return _enemyEntity;
		}

		public override ICharacterEntity Entity => GetEntity();

		public override string BodyEffectId => GetEntity().MasterData.EffectId;

		public void SetEntity(EnemyEntity entity)
		{
			_enemyEntity = entity;
		}

		/// <summary>
		/// One battle turn. When reservedActionInfo is null an act is chosen and targets are built;
		/// otherwise the reserved selection is used as is. Any step that finds no usable target
		/// sets breakSequence, and the rest of the turn is skipped.
		/// </summary>
		protected override IEnumerator BattleActionSequence(BattleBrainBase battleBrain, SelectionInfo reservedActionInfo)
		{
			// When the sequence is cancelled or there is no target, the whole action is skipped
			// and only the retarget check at the end runs.
			if (!battleBrain.IsCancelBattleActionSequence() && GetBattleBrain().GetTarget() != null)
			{
				SelectionInfo actionInfo = new SelectionInfo();
				bool breakSequence = false;
				if (reservedActionInfo == null)
				{
					// The act index comes from CalcActNumber and selects one of the master data's
					// EnemyActIds.
					int actValue = CalcActNumber();
					string actId = _enemyEntity.MasterData.EnemyActIds[actValue];
					Pritavex.Master.MmEnemyAct.Param param = Singleton<MasterManager>.Instance.EnemyActs.Find(actId);
					if (param.AttackTypeID == "AT_SUICIDE_BOMB")
					{
						actionInfo.data1 = param;
						// A suicide bomb is centred on this enemy itself, so it becomes the anchor
						// for the range search.
						actionInfo.selectTarget = ReferenceHelper.Get(GetBattleBrain().gameObject, true, true);
						actionInfo.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(GetBattleBrain(), actionInfo.selectTarget, RangeShapeType.SUICIDE_BOMB, param.RangeSize, param.RangeDistance);
					}
					else if (param.AttackTypeID == "AT_RECOVER_MACHINE" || param.AttackTypeID == "AT_POLI_RECOVER")
					{
						actionInfo.data1 = param;
						actionInfo.selectTarget = ReferenceHelper.Get(GetBattleBrain().gameObject, true, true);
						actionInfo.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(GetBattleBrain(), actionInfo.selectTarget, RangeShapeType.RECOVER_MACHINE, param.RangeSize, param.RangeDistance);
						// Recovery is also centred on this enemy, but the first target found
						// becomes the selected one, so the search must return at least one target.
						actionInfo.selectTarget = actionInfo.decidedTargets[0];
					}
					else if (param.AttackTypeID == "AT_HEDO_UNITE")
					{
						// Unite needs a partner that is alive, in battle, a different entity with
						// the same EnemyId, and not already running its own unite act; one is
						// picked at random.
						List<ReferenceHelper> partners = new List<ReferenceHelper>();
						foreach (EnemyBattleBrain enemyBattleBrain in BattleBrainBase.Enemies)
						{
							if (enemyBattleBrain.IsInBattle() && !enemyBattleBrain.IsDead && enemyBattleBrain.GetEntity() != GetEntity() && enemyBattleBrain.GetEntity().MasterData.EnemyId == GetEntity().MasterData.EnemyId && (!enemyBattleBrain.IsInBattleActionSequence() || !(enemyBattleBrain.AttackTypeID == "AT_HEDO_UNITE")))
							{
								partners.Add(ReferenceHelper.Get(enemyBattleBrain.gameObject, true, true));
							}
						}
						List<ReferenceHelper> targets = new List<ReferenceHelper>();
						if (partners.Count > 0)
						{
							targets.Add(partners[UnityEngine.Random.Range(0, partners.Count)]);
						}
						else
						{
							targets.Add(ReferenceHelper.Get(base.gameObject, true, true));
						}
						actionInfo.data1 = param;
						actionInfo.selectTarget = targets[0];
						actionInfo.decidedTargets = targets;
						// With no partner the enemy targets itself, and that ends the turn without
						// acting.
						if (actionInfo.selectTarget.BattleBrain == GetBattleBrain())
						{
							breakSequence = true;
						}
					}
					else
					{
						actionInfo.data1 = param;
						// A RangeException overrides the act's own shape. FRIENDLY_ARMY_ALL
						// searches around this enemy and selects it; FRIENDLY_ARMY_OTHER_ME
						// searches with no anchor and selects the first target found.
						if (param.RangeException != RangeException.NONE)
						{
							RangeShapeType rangeType = param.RangeShapeType;
							ReferenceHelper referenceHelper = null;
							switch (param.RangeException)
							{
							case RangeException.FRIENDLY_ARMY_ALL:
								rangeType = RangeShapeType.FRIENDLY_ARMY_ALL;
								referenceHelper = ReferenceHelper.Get(GetBattleBrain().gameObject, true, true);
								break;
							case RangeException.FRIENDLY_ARMY_OTHER_ME:
								rangeType = RangeShapeType.FRIENDLY_ARMY_OTHER_ME;
								break;
							}
							actionInfo.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(GetBattleBrain(), referenceHelper, rangeType, param.RangeSize, param.RangeDistance);
							if (actionInfo.decidedTargets.Count > 0)
							{
								actionInfo.selectTarget = ((referenceHelper != null) ? referenceHelper : actionInfo.decidedTargets[0]);
							}
							else
							{
								breakSequence = true;
							}
						}
						else
						{
							// Humans who are playing dead are avoided first; if none of the others
							// can be chosen, every living human is eligible.
							IReadOnlyList<HumanBattleBrain> aliveHumans = BattleBrainBase.GetAliveHumans(true);
							IEnumerable<HumanBattleBrain> candidates = aliveHumans.Where((HumanBattleBrain x) => !x.GetBrain().IsPlayingDead());
							BattleBrainBase battleBrainBase = SelectTarget(candidates);
							if (battleBrainBase == null)
							{
								battleBrainBase = SelectTarget(aliveHumans);
							}
							if (battleBrainBase != null)
							{
								actionInfo.selectTarget = ReferenceHelper.Get(battleBrainBase.gameObject, true, true);
								actionInfo.decidedTargets = AttackRangeTarget.FindTargetsInAttackRange(GetBattleBrain(), actionInfo.selectTarget, param.RangeShapeType, param.RangeSize, param.RangeDistance);
								HumanEntity entity = ((HumanBattleBrain)battleBrainBase).GetBrain().GetEntity();
								// The range is built around the human, but a riding human's
								// vehicle becomes the battle target instead.
								if (entity.IsRiding)
								{
									battleBrainBase = Singleton<GameManager>.Instance.FindVehicleGameObject(entity.GetVehicle()).GetBattleBrain();
								}
							}
							else
							{
								breakSequence = true;
							}
							// Runs even when no human was found, which clears the target to null.
							GetBattleBrain().SetTarget(battleBrainBase);
						}
					}
				}
				else
				{
					actionInfo = reservedActionInfo;
				}
				if (!breakSequence)
				{
					bool isSucceedLineOfFire = false;
					// MoveToLineOfFire reports success through the callback; failure, for example
					// running out of SightlessKeepTime, ends the turn before any attack.
					yield return GetBattleBrain().MoveToLineOfFire(_enemyEntity.MasterData.SightlessKeepTime, delegate(bool isSucceed)
					{
						isSucceedLineOfFire = isSucceed;
					});
					breakSequence = !isSucceedLineOfFire;
				}
				if (!breakSequence)
				{
					Pritavex.Master.MmEnemyAct.Param act = (Pritavex.Master.MmEnemyAct.Param)actionInfo.data1;
					// A suicide bomb and acts whose first target is this enemy itself do not turn
					// first.
					if (act.AttackTypeID != "AT_SUICIDE_BOMB" && GetBattleBrain() != actionInfo.decidedTargets[0].BattleBrain)
					{
						yield return TurnToWait(actionInfo.decidedTargets[0]);
					}
					// Captured before the act runs so the POLI_RECOVER test below can see whether
					// the act changed BattleInAttackTypeID.
					string prevBattleInAttackTypeID = GetEntity().MasterData.BattleInAttackTypeID;
					if (act.AttackTypeID == "AT_ESCAPE")
					{
						_ai.ForceGetAway();
					}
					else
					{
						yield return Shoot(actionInfo, act);
					}
					Movement.StopTurning();
					// A form change happens for an explicit ChangeIdTo, for either CHANGE_TYPE
					// act, or for a POLI_RECOVER that moved this enemy from another type into
					// AT_POLI_SUICIDE while targeting someone else.
					if (act.ChangeIdTo != "" || act.AttackTypeID == "AT_CHANGE_TYPE" || act.AttackTypeID == "AT_CHANGE_TYPE2" || (act.AttackTypeID == "AT_POLI_RECOVER" && prevBattleInAttackTypeID != "AT_IS_POLI" && GetEntity().MasterData.BattleInAttackTypeID == "AT_POLI_SUICIDE" && GetBattleBrain() != actionInfo.decidedTargets[0].BattleBrain))
					{
						if (act.ChangeIdTo != "")
						{
							_enemyEntity.ChangeID(act.ChangeIdTo);
						}
						else
						{
							// The form id is built from a type parameter; for example, a parameter
							// of 12 gives "EC00012".
							int formNumber = ((act.AttackTypeID == "AT_POLI_RECOVER") ? ((int)act.AttackTypeParam2) : ((int)act.AttackTypeParam1));
							_enemyEntity.ChangeID($"EC{formNumber:00000}");
						}
						// The new form may have a lower HpMax, so current HP is clamped to it.
						GetBattleBrain().Hp = ((GetBattleBrain().Hp > GetBattleBrain().HpMax) ? GetBattleBrain().HpMax : GetBattleBrain().Hp);
						// Resets the AI act counter, which restarts KAHEN_R and the cyclic
						// patterns from their beginning.
						GetBattleBrain().SetAiCount(-1);
						if (act.AttackTypeID == "AT_CHANGE_TYPE2")
						{
							GetBattleBrain().Hp = GetBattleBrain().HpMax;
						}
						// If a "changeMaterial" child exists, its material is swapped with the
						// skinned mesh's material to show the new form.
						Transform transform = base.gameObject.transform.Find("changeMaterial");
						if (transform != null)
						{
							SkinnedMeshRenderer componentInChildren = base.gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
							MeshRenderer component = transform.GetComponent<MeshRenderer>();
							Material material = componentInChildren.material;
							componentInChildren.material = component.material;
							component.material = material;
						}
					}
					else if (!string.IsNullOrEmpty(act.ChangeIdTo))
					{
						_enemyEntity.ChangeID(act.ChangeIdTo);
					}
				}
			}
			// Once the turn ends, an enemy still in battle state whose target is gone or dead
			// picks the nearest remaining human.
			if (_ai.AiState == EnemyAiController.State.BATTLE && (GetBattleBrain().GetTarget() == null || GetBattleBrain().GetTarget().IsDead))
			{
				ChangeOtherTarget();
			}
		}

		/// <summary>
		/// Returns null when there are no candidates; otherwise it picks uniformly from those in
		/// sight, or from all candidates when none is in sight.
		/// </summary>
		private HumanBattleBrain SelectTarget(IEnumerable<HumanBattleBrain> candidates)
		{
			HumanBattleBrain humanBattleBrain = null;
			if (candidates.Count() > 0)
			{
				IEnumerable<HumanBattleBrain> source = candidates.Where((HumanBattleBrain x) => IsInsight(x.gameObject));
				humanBattleBrain = ((source.Count() > 0) ? source.ToList()[UnityEngine.Random.Range(0, source.Count())] : candidates.ToList()[UnityEngine.Random.Range(0, candidates.Count())]);
			}
			return humanBattleBrain;
		}

		/// <summary>
		/// The enemy has no voice of its own here; a random living, in-battle party member speaks
		/// the line instead.
		/// </summary>
		public override void PlayBattleVoice(string name)
		{
			BattleBrainBase[] partyBrains = Singleton<GameManager>.Instance.GetAllPartyMembers(includeDog: true).Select(delegate(HumanEntity x)
				{
					HumanBrain obj = Singleton<GameManager>.Instance.FindHumanGameObject(x);
					return obj.GetComponent<BattleBrainBase>();
				}).ToArray();
			List<BattleBrainBase> alive = new List<BattleBrainBase>();
			BattleBrainBase[] array2 = partyBrains;
			foreach (BattleBrainBase battleBrainBase in array2)
			{
				if (!battleBrainBase.IsDead && battleBrainBase.IsInBattle())
				{
					alive.Add(battleBrainBase);
				}
			}
			if (alive.Count > 0)
			{
				((HumanBattleBrain)alive[UnityEngine.Random.Range(0, alive.Count)]).GetBrain().PlayBattleVoice(name);
			}
		}

		/// <summary>
		/// Prepares up to three variant acts, one per slot, with slot 0 falling back to the act
		/// itself when it is empty. For each one it starts buffs, loads the effect and prepares its
		/// FX info. Only after all of them are prepared does it start the voice and motion, then it
		/// waits for every prepared effect's bullets to finish.
		/// </summary>
		private IEnumerator Shoot(SelectionInfo actionInfo, Pritavex.Master.MmEnemyAct.Param act)
		{
			string[] fxAccessKeys = new string[3];
			List<string> accessKeys = new List<string>();
			for (int i = 0; i < 3; i++)
			{
				string actId = act.VariousActs[i];
				if (i == 0 && string.IsNullOrEmpty(actId))
				{
					actId = act.Id;
				}
				if (!string.IsNullOrEmpty(actId))
				{
					Pritavex.Master.MmEnemyAct.Param various = Singleton<MasterManager>.Instance.EnemyActs.Find(actId);
					GetBattleBrain().PrepareCalculate(various.Id);
					yield return GetBattleBrain().ActSpecialBuffStart(actionInfo);
					Pritavex.Master.MmBattleEffect.Param effectDefine = Singleton<MasterManager>.Instance.BattleEffects.Find(various.EffectId);
					yield return GetFxListener().LoadEffect(various.EffectId);
					if (!Singleton<EffectAssetManager>.Instance.IsReady(various.EffectId))
					{
						// LoadEffect may return before the asset manager reports ready, so
						// readiness is also awaited here.
						yield return Singleton<EffectAssetManager>.Instance.WaitReady(various.EffectId);
					}
					AttackRangeParam attackRangeParam = new AttackRangeParam(various);
					string accessKey = GetFxListener().PrepareFxInfo(effectDefine, attackRangeParam, base.gameObject, actionInfo, actionInfo.decidedTargets, true, act.Interceptable, false);
					// fxAccessKeys keeps slot positions and leaves null for empty slots;
					// accessKeys holds only the keys that were prepared and is the list waited on.
					fxAccessKeys[i] = accessKey;
					accessKeys.Add(accessKey);
				}
			}
			GetFxListener().SetVariousAccessKeys(fxAccessKeys);
			GetBattleBrain().ActSpecialPlayActVoice(actionInfo);
			_behavior?.Action(act.MotionNumber);
			if (GetBattleBrain().AttackTypeID == "AT_HEDO_UNITE")
			{
				// Started as a separate coroutine, so the dash toward the partner runs alongside
				// the bullet observation below.
				StartCoroutine(UniteMove(actionInfo));
			}
			foreach (string item in accessKeys)
			{
				yield return GetFxListener().ObserveAllBulletsCompleted(item);
			}
		}

		/// <summary>
		/// Waits up to 3 seconds for the merge animation clip to appear, then 0.5 seconds more. It
		/// then slides onto the partner over 0.5 seconds. It stops early if the partner dies.
		/// </summary>
		private IEnumerator UniteMove(SelectionInfo actionInfo)
		{
			Animator anima = _behavior.GetAnimator();
			float time = 0f;
			while (time < 3f)
			{
				if (actionInfo.decidedTargets[0].BattleBrain.IsDead)
				{
					break;
				}
				if (anima.GetCurrentAnimatorClipInfo(0)[0].clip.name == "ez176_gattai_00")
				{
					yield return new WaitForSeconds(0.5f);
					break;
				}
				yield return null;
				time += TimeManager.SystemTime.DeltaTime;
			}
			if (!actionInfo.decidedTargets[0].BattleBrain.IsDead)
			{
				NavMeshAgent nav = GetComponent<NavMeshAgent>();
				// The NavMeshAgent is turned off during the slide so it does not override the
				// direct transform writes.
				nav.enabled = false;
				Vector3 from = base.gameObject.transform.position;
				time = 0f;
				while (time < 0.5f)
				{
					if (actionInfo.decidedTargets[0].BattleBrain.IsDead)
					{
						break;
					}
					Vector3 position = actionInfo.decidedTargets[0].CharacterBrain.gameObject.transform.position;
					// The position is blended toward the partner's current position, which is read
					// again each frame; at time 0.25, blend is 0.5 and the enemy sits halfway.
					float blend = time / 0.5f;
					Vector3 position2 = from * (1f - blend) + position * blend;
					base.transform.position = position2;
					yield return null;
					time += TimeManager.SystemTime.DeltaTime;
				}
				nav.enabled = true;
				if (!actionInfo.decidedTargets[0].BattleBrain.IsDead)
				{
					// After the agent is re-enabled, the enemy is placed at the partner's position
					// through movement so the agent agrees with the transform.
					Movement.MoveToImmediate(actionInfo.decidedTargets[0].CharacterBrain.gameObject.transform.position);
				}
			}
		}

		/// <summary>
		/// Waits until the remaining turn angle is 3 or less, or until 3 seconds of system time
		/// have passed. It does nothing for a target that is this character itself or when turning
		/// is not possible.
		/// </summary>
		private IEnumerator TurnToWait(ReferenceHelper to)
		{
			if (Movement.IsTurnable() && to.CharacterBrain != this)
			{
				Movement.TurnTo(to, true);
				float timeout = 3f;
				do
				{
					timeout -= TimeManager.SystemTime.DeltaTime;
					if (timeout <= 0f)
					{
						break;
					}
					yield return null;
				}
				while (Movement.GetRemainingAngle() > 3f);
			}
		}

		private void UpdateBuffs()
		{
		}

		/// <summary>
		/// An act slot is treated as empty when its id is "" or starts with '?'.
		/// </summary>
		private bool CheckSkipAction(string name)
		{
			if (name == "")
			{
				return true;
			}
			if (name[0] == '?')
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Returns an index into EnemyActIds. Each pattern collects the usable slots with running
		/// weight totals. Every pattern except KANZEN_K then falls into the HIMO_R case, which
		/// rolls once in [0, total) and takes the first slot whose running total exceeds the roll.
		/// </summary>
		private int CalcActNumber()
		{
			int chosen = 0;
			int[] totals = new int[6];
			int[] slots = new int[6];
			int total = 0;
			int count = 0;
			MmEnemy.ActPattern patternValue = _enemyEntity.MasterData.ActPattern;
			// KAHEN_R changes with AiCount: counts 0 and 1 use GAKE_R, 2 and 3 use SAKA_R, and 4
			// or more use KANZEN_R.
			if (patternValue == MmEnemy.ActPattern.KAHEN_R)
			{
				if (GetBattleBrain().AiCount < 2)
				{
					patternValue = MmEnemy.ActPattern.GAKE_R;
				}
				else if (GetBattleBrain().AiCount < 4)
				{
					patternValue = MmEnemy.ActPattern.SAKA_R;
				}
				else
				{
					patternValue = MmEnemy.ActPattern.KANZEN_R;
				}
			}
			switch (patternValue)
			{
			case MmEnemy.ActPattern.GAKE_R:
			{
				// With all six slots usable the totals are 128, 192, 224, 244, 254 and 256; a roll
				// of 200 first falls under 224, so slot 2 is chosen. Skipped slots add no weight.
				int[] weights = new int[6] { 128, 64, 32, 20, 10, 2 };
				for (int k = 0; k < totals.Length; k++)
				{
					if (!CheckSkipAction(_enemyEntity.MasterData.EnemyActIds[k]))
					{
						total += weights[k];
						totals[count] = total;
						slots[count] = k;
						count++;
					}
				}
				goto case MmEnemy.ActPattern.HIMO_R;
			}
			case MmEnemy.ActPattern.SAKA_R:
			{
				int[] weights = new int[6] { 96, 72, 48, 24, 12, 4 };
				for (int j = 0; j < totals.Length; j++)
				{
					if (!CheckSkipAction(_enemyEntity.MasterData.EnemyActIds[j]))
					{
						total += weights[j];
						totals[count] = total;
						slots[count] = j;
						count++;
					}
				}
				goto case MmEnemy.ActPattern.HIMO_R;
			}
			case MmEnemy.ActPattern.KANZEN_R:
			{
				// Every usable slot gets weight 1, so the pick is uniform.
				for (int l = 0; l < totals.Length; l++)
				{
					if (!CheckSkipAction(_enemyEntity.MasterData.EnemyActIds[l]))
					{
						total++;
						totals[count] = total;
						slots[count] = l;
						count++;
					}
				}
				goto case MmEnemy.ActPattern.HIMO_R;
			}
			case MmEnemy.ActPattern.KANZEN_K:
			{
				for (int m = 0; m < totals.Length; m++)
				{
					if (!CheckSkipAction(_enemyEntity.MasterData.EnemyActIds[m]))
					{
						total++;
						totals[count] = total;
						slots[count] = m;
						count++;
					}
				}
				// KANZEN_K does not roll; it cycles through the usable slots in order as AiCount
				// grows, for example slot positions 0, 1, 2, 0 for three usable slots.
				int index = GetBattleBrain().AiCount % count;
				return slots[index];
			}
			case MmEnemy.ActPattern.NIJYU_K:
			{
				int[] weights = new int[2] { 176, 80 };
				for (int i = 0; i < 2; i++)
				{
					// The % binds to AiCount * 2 first, so the slot pair moves in steps of two:
					// AiCount 2 gives slots 4 and 5, and AiCount 3 wraps to slots 0 and 1.
					int slot = i + GetBattleBrain().AiCount * 2 % 6;
					if (!CheckSkipAction(_enemyEntity.MasterData.EnemyActIds[slot]))
					{
						total += weights[i];
						totals[count] = total;
						slots[count] = slot;
						count++;
					}
				}
				goto case MmEnemy.ActPattern.HIMO_R;
			}
			default:
				return 0;
			case MmEnemy.ActPattern.HIMO_R:
			case MmEnemy.ActPattern.KANZEN_K2:
				// When no slot is usable the roll is skipped and slot 0 is returned; HIMO_R and
				// KANZEN_K2 reach this point with count 0 and always return 0.
				if (count > 0)
				{
					int roll = UnityEngine.Random.Range(0, total);
					for (int n = 0; n < count; n++)
					{
						if (roll < totals[n])
						{
							chosen = slots[n];
							break;
						}
					}
				}
				return chosen;
			}
		}

		/// <summary>
		/// Called by the base class to turn the movement controller's state into behavior input. It
		/// moves at Movement.Speed toward the move target, or faces the turn target, or turns
		/// toward a zero vector when idle. It then notifies any EnemyBrainActivity subscriber.
		/// </summary>
		protected override void Activity()
		{
			if (Movement.IsAutoMoving())
			{
				Vector3 movement = (Movement.PositionMoveTo - base.transform.position).normalized * Movement.Speed;
				_behavior?.Move(movement);
			}
			else if (Movement.IsAutoTurning())
			{
				Vector3 normalized = (Movement.PositionTurnTo - base.transform.position).normalized;
				_behavior?.Turn(normalized);
			}
			else
			{
				_behavior?.Turn(Vector3.zero);
			}
			EnemyBrainActivity?.Invoke(_behavior, this);
		}

		private void OnHitTarget(DamageStatement statement)
		{
		}

		private void OnKilledTarget(DamageStatement statement)
		{
		}

		private void OnBeHit(DamageStatement statement)
		{
			_behavior?.Hit(statement);
		}

		private void OnKilledVoice(DamageStatement statement)
		{
		}

		/// <summary>
		/// On NORMAL difficulty, supplier index 0 is used until this enemy's OnenessId has a
		/// recorded kill and index 1 after that; every other difficulty uses index 2.
		/// </summary>
		public string GetSupplierId(bool HIJACK = false)
		{
			string itemSupplierId;
			if (Singleton<GameManager>.Instance.Difficulty == GameManager.SaveData.Difficulty.NORMAL)
			{
				if (Singleton<GameManager>.Instance.GetDestroyCount(_enemyEntity.MasterData.OnenessId) == 0)
				{
					itemSupplierId = _enemyEntity.MasterData.ItemSupplierId[0];
				}
				else
				{
					itemSupplierId = _enemyEntity.MasterData.ItemSupplierId[1];
				}
			}
			else
			{
				itemSupplierId = _enemyEntity.MasterData.ItemSupplierId[2];
			}
			return itemSupplierId;
		}

		/// <summary>
		/// Rewards and boss voice flags apply only when the killer is not an enemy, or when the
		/// death came from slip damage.
		/// </summary>
		private void OnBeKilled(DamageStatement statement)
		{
			if (!(statement.Attacker is EnemyBattleBrain) || statement.isSlipDamage)
			{
				// Gold is rounded up after the difficulty multiplier; for example, 15 gold at a
				// 1.1 multiplier becomes 17.
				int gold = Mathf.CeilToInt(_enemyEntity.MasterData.Gold * AdjustEnemyParamByDifficulty.Gold);
				string supplierId = GetSupplierId();
				if (!string.IsNullOrEmpty(supplierId))
				{
					// The drop rate starts at 100 percent and adds each living party member's
					// TREASURE_SCENT parameter when that member, or the vehicle they ride, is in
					// battle; two members at 10 give 120, passed as 1.2.
					int dropRatePercent = 100;
					IReadOnlyList<HumanEntity> allPartyMembers = Singleton<GameManager>.Instance.GetAllPartyMembers(includeDog: true);
					foreach (HumanEntity humanEntity in allPartyMembers)
					{
						if (humanEntity.Hp <= 0)
						{
							continue;
						}
						bool inBattle = Singleton<GameManager>.Instance.FindHumanGameObject(humanEntity).GetComponent<HumanBattleBrain>().IsInBattle();
						if (humanEntity.IsRiding)
						{
							VehicleBattleBrain component = Singleton<GameManager>.Instance.FindVehicleGameObject(humanEntity.GetVehicle()).GetComponent<VehicleBattleBrain>();
							if (component != null && component.IsInBattle())
							{
								inBattle = true;
							}
						}
						if (inBattle)
						{
							SkillEntity learnedSkill = humanEntity.GetLearnedSkill("TREASURE_SCENT");
							if (learnedSkill != null)
							{
								dropRatePercent += learnedSkill.GetParameter();
							}
						}
					}
					// Items are rolled as a dry run and then granted with the gold through Accept,
					// so no gold is given when the supplier id is empty.
					ItemSupplier.Supply(supplierId, out var expPoint, out var items, dryRun: true, dropRatePercent * 0.01f);
					if (items.Length != 0)
					{
						// Any item drop marks the statement for the level-up, item or boss voice.
						statement.isVoiceLvupItemBoss = true;
					}
					_ = expPoint;
					ItemSupplier.Accept(gold, items);
				}
			}
			if ((!(statement.Attacker is EnemyBattleBrain) || statement.isSlipDamage) && !statement.isVoiceLvupItemBoss)
			{
				EnemyEntity entity = GetEntity();
				// Without a drop, the voice flag is still set for an enemy marked SoNz, one with
				// its own battle BGM, or one listed as wanted.
				if (entity.MasterData.SoNz || !string.IsNullOrEmpty(entity.MasterData.BattleBGM) || Singleton<MasterManager>.Instance.Wanteds.Dict.ContainsKey(entity.EnemyId))
				{
					statement.isVoiceLvupItemBoss = true;
				}
			}
			// A kill by a unite attack skips destroying the body effect and the behavior's death,
			// and uses a short 0.3 dead-effect delay.
			if (((BattleBrainBase)statement.Attacker).AttackTypeID == "AT_HEDO_UNITE" && !statement.isSlipDamage)
			{
				_ai.SetDeadEffect(0.3f, _deadFadeDuration);
				_ai.Dead();
			}
			else
			{
				GetFxListener().DestroyEffect(_enemyEntity.MasterData.EffectId);
				_behavior?.Dead();
				_ai.Dead();
			}
			// The destroy count is raised only after GetSupplierId has run, so the first kill of
			// an OnenessId still draws from supplier index 0.
			Singleton<GameManager>.Instance.IncrementDestroyCount(_enemyEntity.MasterData.OnenessId);
			UpdateFlagsAndTrophies();
			if (Spawner is MonsterSpawner)
			{
				((MonsterSpawner)Spawner).DestroyedChild();
			}
		}

		/// <summary>
		/// Each counter is raised before its thresholds are checked, so the kill just made counts
		/// toward 100, 1000 and 3333 total kills and 10 and 20 wanted kills.
		/// </summary>
		private void UpdateFlagsAndTrophies()
		{
			if (Singleton<MasterManager>.Instance.Wanteds.Dict.ContainsKey(_enemyEntity.MasterData.OnenessId))
			{
				Singleton<GameManager>.Instance.IncrementFlag("SF_RECORD_GEKIHA_WANTED");
				// This trophy needs at least one kill of every entry in the wanted list.
				if (Singleton<MasterManager>.Instance.Wanteds.List.All((MmWanted.Param x) => Singleton<GameManager>.Instance.GetDestroyCount(x.EnemyId) > 0))
				{
					Singleton<GameManager>.Instance.UnlockTrophy("MMXR_7MRIQJ5V");
				}
			}
			if (_enemyEntity.MasterData.SoNz)
			{
				Singleton<GameManager>.Instance.IncrementFlag("SF_RECORD_GEKIHA_SONZ");
			}
			Singleton<GameManager>.Instance.IncrementFlag("SF_RECORD_GEKIHA");
			if (Singleton<GameManager>.Instance.GetIntegerFlag("SF_RECORD_GEKIHA") >= 100)
			{
				Singleton<GameManager>.Instance.UnlockTrophy("MMXR_5I1XZYYY");
			}
			if (Singleton<GameManager>.Instance.GetIntegerFlag("SF_RECORD_GEKIHA") >= 1000)
			{
				Singleton<GameManager>.Instance.UnlockTrophy("MMXR_Q7NM7LJL");
			}
			if (Singleton<GameManager>.Instance.GetIntegerFlag("SF_RECORD_GEKIHA") >= 3333)
			{
				Singleton<GameManager>.Instance.UnlockTrophy("MMXR_E83KJ357");
			}
			if (Singleton<GameManager>.Instance.GetIntegerFlag("SF_RECORD_GEKIHA_WANTED") >= 10)
			{
				Singleton<GameManager>.Instance.UnlockTrophy("MMXR_SFSBKMBD");
			}
			if (Singleton<GameManager>.Instance.GetIntegerFlag("SF_RECORD_GEKIHA_WANTED") >= 20)
			{
				Singleton<GameManager>.Instance.UnlockTrophy("MMXR_S04NX85M");
			}
		}

		/// <summary>
		/// Picks the nearest human other than the current target, preferring those not playing
		/// dead. A riding human is replaced by their vehicle, and the target becomes null when no
		/// one qualifies.
		/// </summary>
		public override void ChangeOtherTarget()
		{
			BattleBrainBase target = GetBattleBrain().GetTarget();
			IReadOnlyList<HumanBattleBrain> aliveHumans = BattleBrainBase.GetAliveHumans(true);
			HumanBattleBrain[] targets = aliveHumans.Where((HumanBattleBrain x) => !x.GetBrain().IsPlayingDead()).ToArray();
			BattleBrainBase closestBrain = null;
			GetClosestPc(targets, target, ref closestBrain);
			if (closestBrain == null)
			{
				GetClosestPc(aliveHumans.ToArray(), target, ref closestBrain);
			}
			if (closestBrain != null)
			{
				HumanEntity entity = ((HumanBattleBrain)closestBrain).GetBrain().GetEntity();
				if (entity.IsRiding)
				{
					closestBrain = Singleton<GameManager>.Instance.FindVehicleGameObject(entity.GetVehicle()).GetBattleBrain();
				}
			}
			GetBattleBrain().SetTarget(closestBrain);
		}

		/// <summary>
		/// Does a linear scan for the smallest distance and leaves closestBrain unchanged when
		/// nothing qualifies, so callers start it at null.
		/// </summary>
		private void GetClosestPc(HumanBattleBrain[] targets, BattleBrainBase ignore, ref BattleBrainBase closestBrain)
		{
			float closestDistance = float.MaxValue;
			HumanBattleBrain[] array = targets;
			foreach (HumanBattleBrain humanBattleBrain in array)
			{
				if (humanBattleBrain != ignore)
				{
					float charaToCharaDistance = Utils.GetCharaToCharaDistance(this, humanBattleBrain.GetBrain());
					if (charaToCharaDistance < closestDistance)
					{
						closestBrain = humanBattleBrain;
						closestDistance = charaToCharaDistance;
					}
				}
			}
		}

		public void SetStateBattle()
		{
			_ai.SetStateBattle();
		}

		public EnemyAiController GetAi()
		{
			return _ai;
		}

		/// <summary>
		/// These hide the base accessors with casts; they assume the enemy battle brain and the
		/// EnemyFxController attached at initialization are the components in use.
		/// </summary>
		public new EnemyBattleBrain GetBattleBrain()
		{
			return (EnemyBattleBrain)base.GetBattleBrain();
		}

		public new EnemyFxController GetFxListener()
		{
			return (EnemyFxController)base.GetFxListener();
		}
	}
}
