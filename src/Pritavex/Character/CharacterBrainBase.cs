/*
 * Runs one character's per-frame activity and battle turn, caching line-of-sight checks and
 * letting only one brain at a time hold the battle action menu. Initialize hooks
 * StartBattleActionSequence into the BattleBrainBase on the same object, and that sequence
 * consumes the action stored by ReserveAction. CallActionMenuInBattle claims the static menu
 * holder, pauses system time, disables contactables and makes this character leader while the menu
 * is open. After a choice, the holder stays taken for a short cooldown in UnholdActionMenu. In
 * free mode, the menu callback remaps the actor between a human and its vehicle and forwards the
 * choice to that actor's brain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.Battle;
using Pritavex.Character.Movement;
using Pritavex.Map;
using Pritavex.Master;
using Pritavex.ScriptEngine;
using Pritavex.UI;
using Pritavex.Interact;

namespace Pritavex.Character
{
	[DisallowMultipleComponent, SelectionBase]
	public abstract class CharacterBrainBase : MonoBehaviour
	{
		/// <summary>
		/// A cached line-of-sight result is reused until more than this many frames have passed.
		/// </summary>
		const int INTERVAL_OF_RAYCAST_TO_CHECK_INSIGHT = 10;

		class CheckInsightInfo
		{
			public int m_lastFrameCount = 0;
			public bool m_lastResult = false;
		}

		public Func<CharacterBrainBase, BattleBrainBase, SelectionInfo, SelectionInfo> BattleAi = null;

		[Header("FSM Event")]
		[SerializeField] string _onStartMyTurnEvent = "START_MY_TURN";

		[NonSerialized] protected string _name = "(not initialized)";
		[NonSerialized] protected FxListenerBase _fxListener;
		[NonSerialized] BattleBrainBase _battleBrain;
		[NonSerialized] MovementBase _movement;
		bool _initialized = false;
		/// <summary>
		/// One cache entry per target transform, created on first query and never removed.
		/// </summary>
		Dictionary<Transform, CheckInsightInfo> _checkInsightInfos = new Dictionary<Transform, CheckInsightInfo>();
		[NonSerialized] SpawnerBase _spawner = null;
		[NonSerialized] SelectionInfo _reservedActionInfo = null;
		bool _waitingBattleActionMenu = false;
		/// <summary>
		/// Static, so it is shared by every brain: while it is non-null, any other brain calling
		/// CallActionMenuInBattle waits.
		/// </summary>
		static CharacterBrainBase s_actionMenuHolder = null;
		/// <summary>
		/// These two flags record locks that are still held, so OnDestroy can release them if the
		/// object is destroyed while the menu is open.
		/// </summary>
		bool _lockingContactForActionMenu = false;
		bool _lockingTimeForActionMenu = false;
		/// <summary>
		/// Leader index to restore the camera to after a free-mode action; -1 means no restore is
		/// pending.
		/// </summary>
		int _temporaryCameraFollowing = -1;

		public abstract ICharacterEntity Entity { get; }
		public abstract string BodyEffectId { get; }

		protected abstract void InitializeOnInstantiated();
		public abstract void ChangeOtherTarget();
		protected abstract void Activity();

		protected abstract IEnumerator BattleActionSequence(BattleBrainBase battleBrain, SelectionInfo reservedActionInfo);
		public abstract void PlayBattleVoice(string name);

		public MovementBase Movement => _movement;
		protected bool IsInitialized => _initialized;
		public SpawnerBase Spawner => _spawner;

		public void SetSpawner(SpawnerBase spawner)
		{
			try
			{
				_spawner = spawner;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// For example, a Radius of 0.5 gives an ArrivalThreshold of 1.5 and a
		/// NarrowArrivalThreshold of 0.75.
		/// </summary>
		public float ArrivalThreshold => Radius + 1.0f;
		public float NarrowArrivalThreshold => ArrivalThreshold / 2f;

		// A brain is set up as soon as it is instantiated, so the entity and movement can be given
		// to it right after.
		protected virtual void Awake() => Initialize();

		/// <summary>
		/// Requires a BattleBrainBase on the same object, because it is used without a null check;
		/// MovementBase is optional. The battle sequence is hooked up before the subclass
		/// initializes, and movement is initialized only afterwards.
		/// </summary>
		public virtual void Initialize()
		{
			_name = gameObject.name;
			_battleBrain = GetComponent<BattleBrainBase>();
			_battleBrain.SetBattleActionSequence(StartBattleActionSequence);
			InitializeOnInstantiated();
			_movement = GetComponent<MovementBase>();

			if (_movement != null)
			{
				_movement.Initialize(this);
			}

			_initialized = true;
		}

		protected virtual void Update()
		{
			Activity();
		}

		public bool IsInsight(GameObject target)
		{
			Transform tr = LocatorFinder.Find(target, "__CAMERA");
			return IsInsight(tr);
		}

		/// <summary>
		/// If the last cast was at frame 100, calls up to frame 110 return the cached result and
		/// frame 111 casts again. A new entry starts at frame 0, so it returns false without
		/// casting until Time.frameCount passes 10.
		/// </summary>
		public bool IsInsight(Transform target)
		{
			CheckInsightInfo cii;
			if (_checkInsightInfos.ContainsKey(target))
			{
				cii = _checkInsightInfos[target];
			}
			else
			{
				cii = new CheckInsightInfo();
				_checkInsightInfos.Add(target, cii);
			}

			if (Time.frameCount > cii.m_lastFrameCount + INTERVAL_OF_RAYCAST_TO_CHECK_INSIGHT)
			{
				Transform eyes = LocatorFinder.Find(gameObject, "__CAMERA");
				Vector3 dist = target.position - eyes.position;
				// The target counts as in sight when a ray from this character's eye locator
				// toward it hits nothing on the blind-sight layer mask before reaching it.
				cii.m_lastResult = !Physics.Raycast(eyes.position, dist.normalized, out _, dist.magnitude, (int)FieldController.Instance.BlindEnemySightLayerMask);
				cii.m_lastFrameCount = Time.frameCount;
			}
			return cii.m_lastResult;
		}

		public float Radius
		{
			get { return _movement.Radius; }
			set { _movement.Radius = value; }
		}

		public void ReserveAction(SelectionInfo actionInfo, bool reserveCameraFollow)
		{
			_reservedActionInfo = actionInfo;

			if (reserveCameraFollow)
			{
				StartCoroutine(ChangeCameraOnReserveAction());
			}
		}

		/// <summary>
		/// Waits 0.5 s and changes the camera only if nothing else has changed what it follows in
		/// that time. It locks on when the battle brain has a target other than itself, and
		/// otherwise uses free look on this character.
		/// </summary>
		IEnumerator ChangeCameraOnReserveAction()
		{
			Transform tmp = CamController.Instance.Following;
			yield return new WaitForSeconds(0.5f);

			if (CamController.Instance.Following == tmp)
			{
				BattleBrainBase target = _battleBrain.GetTarget();

				if (target != null && target != _battleBrain)
				{
					CamController.Instance.ActivateLockOnCamera(_battleBrain, target);
				}
				else
				{
					CamController.Instance.ActivateFreeLookCamera(this, null);
				}
			}
		}

		/// <summary>
		/// The reserved action is cleared before the subclass sequence runs, so a reservation made
		/// during the sequence is kept for the next turn.
		/// </summary>
		IEnumerator StartBattleActionSequence(BattleBrainBase battleBrain)
		{
			yield return OnStartActionSequenceEvent();

			SelectionInfo tmp = _reservedActionInfo;
			_reservedActionInfo = null;

			yield return BattleActionSequence(battleBrain, tmp);

			// The camera goes back to free look on the player only when a restore is pending, that
			// leader is still leader and the camera still follows this character.
			if (_temporaryCameraFollowing >= 0 && GameManager.Instance.GetLeaderIndex() == _temporaryCameraFollowing && CamController.Instance.Following == transform)
			{
				CamController.Instance.ActivateFreeLookCamera(GameManager.Instance.GetPlayerBrain());
			}

			_temporaryCameraFollowing = -1;
		}

		internal IEnumerator OnStartActionSequenceEvent()
		{
			bool finish = false;
			// The return code is ignored; the coroutine only waits until the event script signals
			// that it is done.
			EventScriptEngine.Instance.Call(gameObject, _onStartMyTurnEvent, (returnCode) => { finish = true; });
			yield return new WaitUntil(() => { return finish; });
		}

		public bool IsWaitingBattleActionMenu => _waitingBattleActionMenu;

		public static CharacterBrainBase ActionMenuHolder => s_actionMenuHolder;

		private void OnDestroy()
		{
			if (_lockingContactForActionMenu)
			{
				ContactableBase.EnableAll();
			}

			if (_lockingTimeForActionMenu)
			{
				TimeManager.SystemTime.Resume();
			}
		}

		protected bool IsActionMenuHolderMe()
		{
			return s_actionMenuHolder == this;
		}

		protected IEnumerator CallActionMenuInBattle(HumanEntity pcEntity, UnityEngine.Events.UnityAction<SelectionInfo> resultCallback)
		{
			SelectionInfo result = null;

			// Waits for the current holder to release the menu and gives up with a null result if
			// the war ends, the party runs away or the battle brain cancels its sequence.
			if (s_actionMenuHolder != null)
			{
				while (s_actionMenuHolder != null)
				{
					yield return null;

					if (!BattleManager.IsInWar || BattleManager.Runaway || GetBattleBrain().IsCancelBattleActionSequence())
					{
						resultCallback(null);
						yield break;
					}
				}
			}

			s_actionMenuHolder = this;

			if (EventScriptEngine.Instance.IsInExclusiveMode || TimeManager.InGameTime.IsStopped)
			{
				yield return new WaitWhile(() => { return EventScriptEngine.Instance.IsInExclusiveMode || TimeManager.SystemTime.IsStopped; });
			}

			// The same abort checks are repeated after the wait, and the claimed holder is
			// released before returning null.
			if (!BattleManager.IsInWar || BattleManager.Runaway || GetBattleBrain().IsCancelBattleActionSequence())
			{
				s_actionMenuHolder = null;
				resultCallback(null);
				yield break;
			}

			ContactableBase.DisableAll();
			_lockingContactForActionMenu = true;

			// The acting human, or the driver of the acting vehicle, becomes party leader. Any
			// other entity type throws.
			if (Entity is HumanEntity)
			{
				int tmpIndex = GameManager.Instance.GetPartyIndex(Entity.EntityId);
				GameManager.Instance.SetLeader(tmpIndex);
			}
			else if (Entity is VehicleEntity)
			{
				int tmpIndex = GameManager.Instance.GetPartyIndex((Entity as VehicleEntity).GetDriver().EntityId);
				GameManager.Instance.SetLeader(tmpIndex);
			}
			else
			{
				throw new System.InvalidProgramException();
			}

			if (CamController.Instance.GetCamMode() == CamController.CamMode.LOCKON && _battleBrain.GetTarget() != null)
			{
				CamController.Instance.ActivateLockOnCamera(_battleBrain, _battleBrain.GetTarget());
			}
			else
			{
				CamController.Instance.ActivateFreeLookCamera(this, null);
			}
			
			TimeManager.SystemTime.Pause();
			_lockingTimeForActionMenu = true;

			if (_battleBrain.IsInBattle())
			{
				_waitingBattleActionMenu = true;
				// The callback fills in a default target, stores the choice and ends the wait loop
				// below.
				Singleton<ActionMenu>.Instance.Open(pcEntity, ActionMenu.MenuMode.BATTLE, (battleAction) => {
					FailSafeActionMenuBugs(ref battleAction);
					result = battleAction;
					_waitingBattleActionMenu = false;
				});

				while (_waitingBattleActionMenu)
				{
					// A menu that closed without a choice is treated as a cancel, so the loop
					// cannot wait forever.
					if (!Singleton<ActionMenu>.Instance.IsOpened && result == null)
					{
						_waitingBattleActionMenu = false;
						break;
					}

					yield return null;
				}
			}

			TimeManager.SystemTime.Resume();
			_lockingTimeForActionMenu = false;
			ContactableBase.EnableAll();
			_lockingContactForActionMenu = false;

			// After a choice the holder is kept until UnholdActionMenu finishes its cooldown.
			// After a cancel it is released at once so the next brain can open the menu.
			if (result != null)
			{
				Library.Utils.Async(UnholdActionMenu(result));
			}
			else
			{
				 s_actionMenuHolder = null;
			}

			resultCallback(result);

			yield break;
		}

		private IEnumerator UnholdActionMenu(SelectionInfo result)
		{
			float delay = 0f;

			if (result != null)
			{
				if (this is VehicleBrain)
				{
					if (result.changeBoarding || result.actionType == ActionType.SKILL)
					{
						// Extra hold time depends on the chassis. For example, 50/30 is about 1.67
						// s and 35/30 is about 1.17 s, and the constant
						// BATTLE_MENU_MIN_USE_INTERVAL is added to this.
						switch ((this as VehicleBrain).GetEntity().ChassisId)
						{
							case "CHASSIS_BUGGY_010": //ドローン
								delay = 2.0f;
								break;
							case "CHASSIS_NOBUS_010": //ラノバス
								delay = 50.0f / 30.0f;
								break;
							default:
								delay = 35.0f / 30.0f;  //イカリ
								break;
						}
					}
				}
				else if (this is HumanBrain && result.changeBoarding)
				{
					switch ((this as HumanBrain).GetEntity().GetLastVehicle().ChassisId)
					{
						case "CHASSIS_BUGGY_010": //ドローン
							delay = 2.0f;
							break;
						case "CHASSIS_NOBUS_010": //ラノバス
							delay = 31.0f / 12.0f;
							break;
						default:
							delay = 35.0f / 30.0f;  //イカリ
							break;
					}
				}
			}

			float passed = 0f;

			// Counts in-game delta time, so the hold lasts longer while in-game time is stopped.
			while (passed < Const.Get("BATTLE_MENU_MIN_USE_INTERVAL") + delay)
			{
				passed += TimeManager.InGameTime.DeltaTime;
				yield return null;
			}

			s_actionMenuHolder = null;
		}

		/// <summary>
		/// Throws while in war. The system time and player control locked here are released in
		/// OnActionMenuInFreeCallback.
		/// </summary>
		public void CallActionMenuInFree(HumanEntity pcEntity)
		{
			if (BattleManager.IsInWar)
			{
				throw new System.InvalidProgramException("Called FREE-mode-ActionMenu in war.");
			}

			TimeManager.SystemTime.Pause();
			GameManager.Instance.LockPlayerControl();

			// FreeモードのActionMenuで選択されたスキルIDは
			//  OnActionMenuInFreeCallback()で受け取る。
			Singleton<ActionMenu>.Instance.Open(pcEntity, ActionMenu.MenuMode.FREE, OnActionMenuInFreeCallback);
		}

		/// <summary>
		/// When the menu returns no targets, the acting character becomes the only target, so later
		/// code can read decidedTargets[0].
		/// </summary>
		private void FailSafeActionMenuBugs(ref SelectionInfo info)
		{
			if (info.decidedTargets == null || info.decidedTargets.Count == 0)
			{
				info.decidedTargets = new List<ReferenceHelper>();
				info.decidedTargets.Add(ReferenceHelper.Get(gameObject));
			}
		}

		/// <summary>
		/// A human who is riding is replaced by its vehicle, and a vehicle whose driver is not
		/// riding is replaced by the human. Any other brain type drops the choice. Time and player
		/// control are restored in every case, including a null info.
		/// </summary>
		protected virtual void OnActionMenuInFreeCallback(SelectionInfo info)
		{
			if (info != null)
			{
				FailSafeActionMenuBugs(ref info);
				
				if (info.actionCharacter.CharacterBrain is HumanBrain)
				{
					HumanEntity entity = ((HumanBrain)info.actionCharacter.CharacterBrain).GetEntity();

					if (entity.IsRiding)
					{
						info.actionCharacter = ReferenceHelper.Get(GameManager.Instance.FindVehicleGameObject(entity.GetVehicle()).gameObject);
					}
				}
				else if (info.actionCharacter.CharacterBrain is VehicleBrain)
				{
					HumanEntity entity = ((VehicleBrain)info.actionCharacter.CharacterBrain).GetEntity().GetDriver();

					if (!entity.IsRiding)
					{
						info.actionCharacter = ReferenceHelper.Get(GameManager.Instance.FindHumanGameObject(entity).gameObject);
					}
				}
				else
				{
					info = null;
				}
			}

			if (info != null)
			{
				info.actionCharacter.CharacterBrain.ReceiveSelectionInfoAsActorInFree(info);
			}

			TimeManager.SystemTime.Resume();
			GameManager.Instance.UnlockPlayerControl();
		}

		/// <summary>FreeモードのActorとしてInfoを受け取る。</summary>
		public void ReceiveSelectionInfoAsActorInFree(SelectionInfo info)
		{
			if (info == null)
			{
				throw new ArgumentNullException();
			}

			// The info must name this object as its actor; ReceiveSelectionInfoAsActorInFree
			// expects decidedTargets to have at least one entry.
			if (info.actionCharacter.Object != gameObject)
			{
				throw new ArgumentException();
			}

			OnReceiveSelectionInfoAsActorInFree(info);
			ReserveAction(info, false);
			// The battle brain targets the first decided target while it is alive, and itself
			// otherwise.
			_battleBrain.SetTarget(info.decidedTargets[0].IsAlive ? info.decidedTargets[0].BattleBrain : _battleBrain);
		}

		/// <summary>
		/// Loads the continuous and then the invoke effect of the self buff, then of the targets
		/// buff, one after another, skipping any empty id.
		/// </summary>
		protected IEnumerator LoadSkillEffect(SkillEntity skill)
		{
			if (!string.IsNullOrEmpty(skill.MasterData.SelfBuff))
			{
				MmBuff.Param buffParam = Core.Singleton<MasterManager>.Instance.Buffs.Find(skill.MasterData.SelfBuff);

				if (!string.IsNullOrEmpty(buffParam.ContinuousEffect))
				{
					yield return GetFxListener().LoadEffect(buffParam.ContinuousEffect);
				}

				if (!string.IsNullOrEmpty(buffParam.InvokeEffect))
				{
					yield return GetFxListener().LoadEffect(buffParam.InvokeEffect);
				}
			}

			if (!string.IsNullOrEmpty(skill.MasterData.TargetsBuff))
			{
				MmBuff.Param buffParam = Core.Singleton<MasterManager>.Instance.Buffs.Find(skill.MasterData.TargetsBuff);

				if (!string.IsNullOrEmpty(buffParam.ContinuousEffect))
				{
					yield return GetFxListener().LoadEffect(buffParam.ContinuousEffect);
				}

				if (!string.IsNullOrEmpty(buffParam.InvokeEffect))
				{
					yield return GetFxListener().LoadEffect(buffParam.InvokeEffect);
				}
			}
		}

		protected virtual void OnReceiveSelectionInfoAsActorInFree(SelectionInfo info)
		{
			// 攻撃した後、Leaderに戻して下さい。ですが、操作キャラがLeaderだった場合、戻しては駄目です。
			_temporaryCameraFollowing = GameManager.Instance.GetLeaderIndex();
		}

		public BattleBrainBase GetBattleBrain()
		{
			return _battleBrain;
		}

		public FxListenerBase GetFxListener()
		{
			return _fxListener;
		}
	}
}
