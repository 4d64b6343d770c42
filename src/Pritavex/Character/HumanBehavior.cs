/*
 * Drives a humanoid character's animator, turning and flashlight from movement calls and per-frame
 * game state. Move and Turn convert a world direction into local turn and forward amounts, rotate
 * the transform and push those values to the animator. Update switches a spotlight on or off from
 * the per-object switch, the map's flashlight rule, a forcing flag and night time, and re-layers
 * the object tree when the party index changes. It also builds idle time for a neutral pose, fades
 * the model when the camera is close, and carries out a destroy that was deferred while a
 * PlayMakerFSM ran.
 */
using System;
using Pritavex.Core;
using Pritavex.Battle;
using Pritavex.Master;
using UnityEngine;

namespace Pritavex.Character
{
	[RequireComponent(typeof(HumanBrain))]
	[RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(CapsuleCollider))]
	[DisallowMultipleComponent]
	[SelectionBase]
	public class HumanBehavior : MonoBehaviour
	{
		public bool RideOnVehicle
		{
			set
			{
				this._onVehicle = value;
			}
			get
			{
				return this._onVehicle;
			}
		}

		public bool Unresponsive
		{
			set
			{
				this._unresponsive = value;
				// The animation event component added in Awake is disabled while unresponsive, so
				// this setter needs Awake to have run first.
				this._animEvent.enabled = !value;
			}
			get
			{
				return this._unresponsive;
			}
		}

		public Animator Animator
		{
			get
			{
				return this._animator;
			}
		}

		public HumanBehavior.FlashLightSwitch FlashLight
		{
			get
			{
				return this._flashLightSwitch;
			}
			set
			{
				this._flashLightSwitch = value;
			}
		}

		protected virtual void Awake()
		{
			this._rigidbody = base.GetComponent<Rigidbody>();
			this._collider = base.GetComponent<CapsuleCollider>();
			this._brain = base.GetComponent<HumanBrain>();
			this.m_CapsuleHeight = this._collider.height;
			this.m_CapsuleCenter = this._collider.center;
			// Physics may not rotate the body; facing changes only through ApplyExtraTurnRotation.
			this._rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			this.m_OrigGroundCheckDistance = this._groundCheckDistance;
			// The collider is only read for its radius in the camera proximity test in Update, so
			// it stays off for physics.
			this._cameraOverlapCollider.enabled = false;
			// The map rule for the current scene is read once here, so a scene change needs a
			// fresh Awake to pick up a new rule.
			MmMap.Param param = Singleton<MasterManager>.Instance.Map.Find(Singleton<MapJumpManager>.Instance.CurrentSceneName);
			this._flashlightControl = param.Flashlight;
			this._animator.updateMode = AnimatorUpdateMode.Normal;
			this._animEvent = this._animator.gameObject.AddComponent<CharacterAnimEvent>();
			this._animEvent.SetFootStepEffect(this._footStepPrefab, this._footPrintMaterial, this._footPrintSize);
			this._ditherFade = base.GetComponent<CharacterDitherFade>();
			this._fsm = base.GetComponent<PlayMakerFSM>();
			// The FSM starts disabled; while something enables it, ReserveDestroyGameObject defers
			// destruction.
			this._fsm.enabled = false;
		}

		private void TurnOnSpotlight()
		{
			if (this._spotlight == null)
			{
				GameObject lightObject = UnityEngine.Object.Instantiate<GameObject>(this._spotlightPrefab, LocatorFinder.Find(base.gameObject, FLASHLIGHT_LOCATOR_NAME, false, 0));
				this._spotlight = lightObject.GetComponent<HumanSpotlight>();
				// The spotlight is placed at the light locator and set up with the entity id and
				// the hit locator.
				this._spotlight.Setup(this._brain.GetEntity().EntityId, LocatorFinder.Find(base.gameObject, "__HIT", false, 0));
				this._ditherFade.Refresh();
				// Resetting the cached index makes the party check later in the same Update see a
				// change, so the new light gets its layer at once.
				this._lastPartyIndex = -1;
			}
		}

		private void TurnOffSpotlight()
		{
			if (this._spotlight != null)
			{
				global::UnityEngine.Object.Destroy(this._spotlight.gameObject);
				this._ditherFade.Refresh();
			}
			this._spotlight = null;
		}

		private void ApplyExtraTurnRotation()
		{
			// Turn speed grows with forward amount: forward 0.5 blends 360 and 720 to 540, so a
			// turn amount of 1 rotates 540 × deltaTime degrees.
			float turnSpeed = Mathf.Lerp(this._stationaryTurnSpeed, this._movingTurnSpeed, this._forwardAmount);
			base.transform.Rotate(0f, this._turnAmount * turnSpeed * Time.deltaTime, 0f);
		}

		protected virtual void Update()
		{
			if (this._spotlightPrefab != null)
			{
				if (this.Unresponsive)
				{
					this.TurnOffSpotlight();
				}
				else
				{
					bool forceOff = Singleton<GameManager>.Instance.GetIntegerFlag("F_FORCE_FLASHLIGHT_OFF") != 0;
					// The forcing flag overrides the per-object switch, so it reads as OFF
					// whatever value is stored.
					switch ((!forceOff) ? this._flashLightSwitch : HumanBehavior.FlashLightSwitch.OFF)
					{
					case HumanBehavior.FlashLightSwitch.AUTO:
					{
						MmMap.FlashlightControl flashlightControl = (!forceOff) ? this._flashlightControl : MmMap.FlashlightControl.NEVER;
						switch (flashlightControl)
						{
						// Under the DEFAULT map rule the light follows night time.
						case MmMap.FlashlightControl.DEFAULT:
							if (Singleton<GameManager>.Instance.IsNightTime)
							{
								this.TurnOnSpotlight();
							}
							else
							{
								this.TurnOffSpotlight();
							}
							break;
						case MmMap.FlashlightControl.ALWAYS:
							this.TurnOnSpotlight();
							break;
						case MmMap.FlashlightControl.NEVER:
							this.TurnOffSpotlight();
							break;
						}
						break;
					}
					case HumanBehavior.FlashLightSwitch.ON:
						this.TurnOnSpotlight();
						break;
					case HumanBehavior.FlashLightSwitch.OFF:
						this.TurnOffSpotlight();
						break;
					}
				}
				// The layer is rewritten only when the party index differs from the last frame's
				// value.
				int partyIndex = Singleton<GameManager>.Instance.GetPartyIndex(this._brain.GetEntity().EntityId);
				if (partyIndex != this._lastPartyIndex)
				{
					this.UpdatePcLayer(base.transform, partyIndex);
					if (this._spotlight != null)
					{
						this._spotlight.SetLayer(partyIndex);
					}
				}
				this._lastPartyIndex = partyIndex;
			}
			if (this._forwardAmount < 0.01f && this._turnAmount < 0.01f && this.IsRelax())
			{
				// Idle time builds only while the character is nearly still in a relaxed state,
				// and it stops building during war.
				this._neutralRelaxTime += ((!BattleManager.IsInWar) ? TimeManager.SystemTime.DeltaTime : 0f);
			}
			else
			{
				this._neutralRelaxTime = 0f;
			}
			this.CustomUpdateAnimator();
			// A reserved destroy is carried out on the first frame the FSM is missing or disabled.
			if (this._isReservedDestroyGameObject && (this._fsm == null || !this._fsm.enabled))
			{
				global::UnityEngine.Object.Destroy(base.gameObject);
			}
			if (this._cameraOverlapCollider != null && !this._noCheckCameraOverlap)
			{
				Vector3 cameraPosition = Singleton<CamController>.Instance.Camera.transform.position;
				Vector3 position = base.transform.position;
				Vector3 offset = cameraPosition - position;
				// The test uses horizontal distance squared against radius squared. With radius
				// 1.5 and offset (1, 0.5, 1), 2 < 2.25 and the height 0.5 is below 2, so the model
				// is treated as too close to the camera.
				this._ditherFade.SetTooCloseCamera(offset.x * offset.x + offset.z * offset.z < this._cameraOverlapCollider.radius * this._cameraOverlapCollider.radius && offset.y < 2f);
			}
		}

		private void UpdatePcLayer(Transform p, int partyIndex)
		{
			// Children are handled first, so the whole hierarchy below the root is updated
			// recursively.
			foreach (Transform child in p)
			{
				this.UpdatePcLayer(child, partyIndex);
			}
			string layerName = LayerMask.LayerToName(p.gameObject.layer);
			if (layerName == "Characters" || layerName.StartsWith("Pc"))
			{
				// The layer becomes the one that many steps after "Pc0", so party index 2 lands
				// two layers above it. Only "Characters" and "Pc" layers change, and other layers
				// keep their values.
				int layer = LayerMask.NameToLayer("Pc0") + partyIndex;
				p.gameObject.layer = layer;
			}
		}

		public bool IsIdling()
		{
			AnimatorStateInfo currentAnimatorStateInfo = this._animator.GetCurrentAnimatorStateInfo(0);
			// Covers both relaxed states plus the battle-ready and guard states, so a hit reaction
			// can also interrupt a guard.
			return currentAnimatorStateInfo.IsName("Grounded") || currentAnimatorStateInfo.IsName("Grounded InBattle") || currentAnimatorStateInfo.IsName("_neutral") || currentAnimatorStateInfo.IsName("_guard");
		}

		public bool IsRelax()
		{
			AnimatorStateInfo currentAnimatorStateInfo = this._animator.GetCurrentAnimatorStateInfo(0);
			return currentAnimatorStateInfo.IsName("Grounded") || currentAnimatorStateInfo.IsName("_neutral");
		}

		public void Hit(DamageStatement statement)
		{
			if (statement.damage > 0 && !this.Unresponsive)
			{
				// A positive hit while responsive plays the hit reaction only from an idle-type
				// state, so attack or vehicle animations are not cut off.
				if (this.IsIdling())
				{
					this._animator.SetTrigger("Hit");
				}
			}
		}

		public void HitReset()
		{
			// Clears a Hit trigger that was set but not yet consumed, so it cannot fire on a later
			// transition.
			this._animator.ResetTrigger("Hit");
		}

		public void Die()
		{
			this._dead = true;
		}

		public void Revive()
		{
			this._dead = false;
		}

		public void GetOnTank()
		{
			this._animator.CrossFadeInFixedTime("_get_on_tank", 0f);
			// Jumps to the state with no blend time, then samples the first clip reported on layer
			// 0 at time zero onto the model. The array is indexed unchecked, so layer 0 must
			// report at least one clip.
			this._animator.GetCurrentAnimatorClipInfo(0)[0].clip.SampleAnimation(this._animator.gameObject, 0f);
		}

		public void GetOffTank()
		{
			this._animator.CrossFadeInFixedTime("_get_off_tank", 0f);
			this._animator.GetCurrentAnimatorClipInfo(0)[0].clip.SampleAnimation(this._animator.gameObject, 0f);
		}

		public void GetOnBuggy()
		{
			this._animator.CrossFadeInFixedTime("_get_on_buggy", 0f);
			this._animator.GetCurrentAnimatorClipInfo(0)[0].clip.SampleAnimation(this._animator.gameObject, 0f);
		}

		public void GetOffBuggy()
		{
			this._animator.CrossFadeInFixedTime("_get_off_buggy", 0f);
			this._animator.GetCurrentAnimatorClipInfo(0)[0].clip.SampleAnimation(this._animator.gameObject, 0f);
		}

		public void GetOnBus()
		{
			this._animator.CrossFadeInFixedTime("_get_on_bus", 0f);
			this._animator.GetCurrentAnimatorClipInfo(0)[0].clip.SampleAnimation(this._animator.gameObject, 0f);
		}

		public void GetOffBus()
		{
			this._animator.CrossFadeInFixedTime("_get_off_bus", 0f);
			this._animator.GetCurrentAnimatorClipInfo(0)[0].clip.SampleAnimation(this._animator.gameObject, 0f);
		}

		public bool Guard
		{
			set
			{
				this._guard = value;
			}
			get
			{
				return this._guard;
			}
		}

		public void Action(int number)
		{
			this._animator.SetInteger("ActType", number);
			// The integer is set before the trigger so the transition reads the chosen act number.
			this._animator.SetTrigger("ActTrigger");
		}

		public void Move(Vector3 move)
		{
			Vector3 vector = this.ConvertMoveInput(move);
			// Turn amount is the local heading angle in radians: a local input of (1, 0, 0) gives
			// atan2(1, 0) ≈ 1.571, while zero input gives 0.
			this._turnAmount = ((!(move == Vector3.zero)) ? Mathf.Atan2(vector.x, vector.z) : 0f);
			this._forwardAmount = vector.z;
			this.UpdateMovement(move);
		}

		public void Turn(Vector3 lookAt)
		{
			Vector3 vector = this.ConvertMoveInput(lookAt);
			this._turnAmount = ((!(lookAt == Vector3.zero)) ? Mathf.Atan2(vector.x, vector.z) : 0f);
			// Turning in place keeps forward at zero, so ApplyExtraTurnRotation uses the
			// stationary speed and the animator gets no forward motion.
			this._forwardAmount = 0f;
			this.UpdateMovement(lookAt);
		}

		public global::Pritavex.Master.IAttackRangeParam GetWeaponParam()
		{
			return null;
		}

		public GameObject GetDynamicBoneSettings()
		{
			return this._dynamicBoneSettings;
		}

		public void SetNoCheckCameraOverlap(bool no)
		{
			this._noCheckCameraOverlap = no;
		}

		private void UpdateMovement(Vector3 moveWorld)
		{
			this.ApplyExtraTurnRotation();
			this.UpdateAnimator(moveWorld);
		}

		private Vector3 ConvertMoveInput(Vector3 moveWorld)
		{
			// Input is clamped to unit length, so a diagonal (1, 0, 1) becomes about (0.707, 0,
			// 0.707), while shorter inputs keep their magnitude.
			if (moveWorld.magnitude > 1f)
			{
				moveWorld.Normalize();
			}
			return Vector3.ProjectOnPlane(base.transform.InverseTransformDirection(moveWorld), this.m_GroundNormal);
		}

		private void UpdateAnimator(Vector3 move)
		{
			// Neutral turns on once accumulated idle time reaches the trigger time. Forward and
			// Turn are damped over 0.1 seconds of game system time.
			this._animator.SetBool("Neutral", this._neutralRelaxTime >= this._neutralTriggerTime);
			this._animator.SetFloat("Forward", this._forwardAmount, 0.1f, TimeManager.SystemTime.DeltaTime);
			this._animator.SetFloat("Turn", this._turnAmount, 0.1f, TimeManager.SystemTime.DeltaTime);
			this.CustomUpdateAnimator();
		}

		protected void CustomUpdateAnimator()
		{
			// Called both here and on each Update, so state booleans stay current even when no
			// movement call is made.
			this._animator.SetBool("InBattle", BattleManager.IsInWar);
			this._animator.SetBool("Dead", this._dead);
			this._animator.SetBool("OnVehicle", this._onVehicle);
			this._animator.SetBool("Guard", this._guard);
		}

		public void ReserveDestroyGameObject()
		{
			// With no active FSM the object is destroyed now. Otherwise it is hidden and the
			// destroy is left to Update.
			if (this._fsm == null || !this._fsm.enabled)
			{
				global::UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				this._isReservedDestroyGameObject = true;
				this._ditherFade.Hide(0f, false, 0f);
			}
		}

		private const string FLASHLIGHT_LOCATOR_NAME = "__LIGHT";

		[Header("Model Setup")]
		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private GameObject _spotlightPrefab;

		[SerializeField]
		private GameObject _footStepPrefab;

		[SerializeField]
		private Material _footPrintMaterial;

		[SerializeField]
		private float _footPrintSize;

		[SerializeField]
		private CapsuleCollider _cameraOverlapCollider;

		[SerializeField]
		private GameObject _dynamicBoneSettings;

		/// <summary>
		/// Per-object override for the flashlight. AUTO defers to the map rule, and ON and OFF
		/// force the light.
		/// </summary>
		[SerializeField]
		private HumanBehavior.FlashLightSwitch _flashLightSwitch;

		[Header("Act Status")]
		[SerializeField]
		private bool _dead;

		[SerializeField]
		private bool _onVehicle;

		[SerializeField]
		private bool _guard;

		[Header("Control Setup")]
		[Range(1f, 4f)]
		[SerializeField]
		private float _gravityMultiplier = 2f;

		[SerializeField]
		private float _runCycleLegOffset = 0.2f;

		[SerializeField]
		private float _moveSpeedMultiplier = 1f;

		[SerializeField]
		private float _animSpeedMultiplier = 1f;

		[SerializeField]
		private float _groundCheckDistance = 0.1f;

		[SerializeField]
		private float _landingDistance = 0.1f;

		[SerializeField]
		private float _movingTurnSpeed = 720f;

		[SerializeField]
		private float _stationaryTurnSpeed = 360f;

		[Header("Neutral Motion")]
		[SerializeField]
		private float _neutralTriggerTime;

		private Rigidbody _rigidbody;

		private CapsuleCollider _collider;

		private float m_OrigGroundCheckDistance;

		private const float k_Half = 0.5f;

		private Vector3 m_GroundNormal;

		private float m_CapsuleHeight;

		private Vector3 m_CapsuleCenter;

		private float _turnAmount;

		private float _forwardAmount;

		private MmMap.FlashlightControl _flashlightControl;

		private HumanSpotlight _spotlight;

		private Light _spotlightComponent;

		/// <summary>
		/// Starting at 10 lets Neutral turn on from the first frames whenever the trigger time is
		/// 10 or less.
		/// </summary>
		private float _neutralRelaxTime = 10f;

		/// <summary>
		/// The party index applied on the last frame. -1 forces the next check to re-layer.
		/// </summary>
		private int _lastPartyIndex = -1;

		/// <summary>
		/// Set when destruction is deferred because the FSM was running.
		/// </summary>
		private bool _isReservedDestroyGameObject;

		private CharacterDitherFade _ditherFade;

		private PlayMakerFSM _fsm;

		private CharacterAnimEvent _animEvent;

		private HumanBrain _brain;

		private bool _noCheckCameraOverlap;

		private bool _unresponsive;

		/// <summary>
		/// Values for the per-object flashlight switch read in Update.
		/// </summary>
		public enum FlashLightSwitch
		{
			AUTO,
			ON,
			OFF
		}
	}
}
