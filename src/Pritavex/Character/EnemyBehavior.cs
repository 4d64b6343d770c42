/*
 * Drives one enemy character in Unity by turning movement and action requests into animator
 * parameters and making its Rigidbody follow a NavMeshAgent's planned position. Initialize caches
 * the components and squared distance ranges that Update reads, so it has to run before the first
 * Update. Every fifth frame, Update enables or disables the root capsule collider and the audio
 * object depending on horizontal distance to the player, or to the camera when there is no player.
 * Core enemies also get foot-step events, randomized material values and ground trails on sand.
 * Enemy parts return from Initialize before that core-only setup.
 */
using Pritavex.Battle;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.AI;

namespace Pritavex.Character
{
	/// <summary>
	/// Guarantees the Rigidbody and CapsuleCollider that Initialize fetches with GetComponent and
	/// then uses without null checks.
	/// </summary>
	[RequireComponent(typeof (Rigidbody))]
	[RequireComponent(typeof (CapsuleCollider))]
	[DisallowMultipleComponent]
	[SelectionBase]
	public class EnemyBehavior : MonoBehaviour
	{
		[HeaderAttribute("Model Setup")]
		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private GameObject _footStepPrefab;

		[SerializeField]
		private Material _footPrintMaterial;

		[SerializeField]
		private float _footPrintSize;

		/// <summary>
		/// When true, Initialize leaves child colliders enabled and Update never turns the root
		/// capsule off.
		/// </summary>
		[SerializeField]
		private bool _isColliderAlwaysEffective;

		/// <summary>
		/// When true, Initialize returns before the core-only setup and UpdateTrail returns
		/// immediately.
		/// </summary>
		[TooltipAttribute("部位エネミーか否か")]
		[SerializeField]
		private bool _partOfEnemy;

		[HeaderAttribute("Trail Setup")]
		[SerializeField]
		private TrailType m_trailType;

		[SerializeField]
		private Material m_trail_material;

		[SerializeField]
		private float m_trail_offset = 0.01f;

		[SerializeField]
		private float m_trail_width = 0.3f;

		[SerializeField]
		private float m_trail_time = 1f;

		/// <summary>
		/// The last sampled ground surface under the enemy. UpdateTrail resamples it when the
		/// position is more than 2 units from m_prev_pos.
		/// </summary>
		private Map.GrandMaterial m_grand_mtl;

		private bool m_enable_smoke;

		private bool m_enable_trail;

		private Vector3 m_prev_pos;

		private VehicleTrailMesh m_trail_l;

		private VehicleTrailMesh m_trail_r;

		/// <summary>
		/// Four locator slots. Only indices 2 and 3 (the back pair) are used as raycast origins in
		/// UpdateTrail.
		/// </summary>
		private Transform[] m_trail_locator = new Transform[4];

		[HeaderAttribute("Control Setup")]
		[TooltipAttribute("SE")]
		[SerializeField]
		private float _seEffectiveRange = 100f;

		/// <summary>
		/// Squared so that Update can compare it with a squared horizontal distance without a
		/// square root; a range of 100 becomes 10000.
		/// </summary>
		private float _sqrSeEffectiveRange;

		[SerializeField]
		private float _animationSpeedMultipilier = 1f;

		[TooltipAttribute("地面の法線を無視してワールド座標系の垂直を保つ")]
		[SerializeField]
		private bool _ignoreGroundNormal;

		[TooltipAttribute("通常時の移動速度")]
		[SerializeField]
		private float _moveSpeedInNormalState = 8f;

		[TooltipAttribute("警戒時の移動速度")]
		[SerializeField]
		private float _moveSpeedInCautionState = 4f;

		[TooltipAttribute("戦闘時の移動速度")]
		[SerializeField]
		private float _moveSpeedInBattleState = 8f;

		[TooltipAttribute("移動速度に応じてWalkアニメーションの再生速度を調整する")]
		[SerializeField]
		private bool _ajustWalkingAnimation = true;

		/// <summary>
		/// Used as a divisor in CustomUpdateAnimator, so Initialize replaces values of zero or
		/// below with 1.
		/// </summary>
		[TooltipAttribute("Walkアニメーションの再生速度がちょうど1倍速になる移動速度")]
		[SerializeField]
		private float _ostensibleWalkingSpeed = 1f;

		/// <summary>
		/// An empty array turns off the idle-variation triggers in Update. Initialize empties it
		/// when the interval range is invalid.
		/// </summary>
		[SerializeField]
		private string[] _neutralTriggerNames;

		[HeaderAttribute("Neutral Motion")]
		[SerializeField]
		private float _minNeutralInterval = 10f;

		[SerializeField]
		private float _maxNeutralInterval = 20f;

		private float _nextNeutralInterval;

		private float _neutralElapsedTime;

		[HeaderAttribute("Act Status")]
		[SerializeField]
		private bool _dead;

		[SerializeField]
		private bool _inBattle;

		/// <summary>
		/// Starts at -1 so that the first pre-increment in Update yields 0 and the distance checks
		/// run on the very first frame, then on every fifth frame.
		/// </summary>
		private int _updateIntervl = -1;

		private float _sqrRootColliderEffectiveRange;

		/// <summary>
		/// A latch set by RequestActivateHitCollider. Nothing in this class clears it, so once it
		/// is set Update never disables the capsule again.
		/// </summary>
		private bool _requiredActivateHitCollider;

		private Rigidbody _rigidbody;

		private NavMeshAgent _agent;

		private CapsuleCollider _collider;

		private AkGameObj _akGameObj;

		private Collider[] _allColliders;

		private const float k_Half = 0.5f;

		private Vector3 m_GroundNormal;

		private float _colliderHeight;

		private Vector3 _colliderCenter;

		private float _turnAmount;

		private float _forwardAmount;

		public bool IsPartOfEnemy
		{
			get
			{
				return _partOfEnemy;
			}
		}

		public bool IsCoreOfEnemy
		{
			get
			{
				return !_partOfEnemy;
			}
		}

		public float MoveSpeedInNormalState
		{
			get
			{
				return _moveSpeedInNormalState;
			}
		}

		public float MoveSpeedInCautionState
		{
			get
			{
				return _moveSpeedInCautionState;
			}
		}

		public float MoveSpeedInBattleState
		{
			get
			{
				return _moveSpeedInBattleState;
			}
		}

		/// <summary>
		/// Enables every child collider except those on layers whose name starts with "Collision_",
		/// which are left unchanged, then enables the root capsule and rigidbody collision
		/// detection. The early return makes repeated calls do nothing.
		/// </summary>
		public void RequestActivateHitCollider()
		{
			if (_requiredActivateHitCollider)
			{
				return;
			}

			_requiredActivateHitCollider = true;
			for (int i = 0; i < _allColliders.Length; i++)
			{
				if (_allColliders[i] != _collider)
				{
					if (!LayerMask.LayerToName(_allColliders[i].gameObject.layer).StartsWith("Collision_"))
					{
						_allColliders[i].enabled = true;
					}
				}
			}
			_collider.enabled = true;
			_rigidbody.detectCollisions = true;
		}

		/// <summary>
		/// True when the base layer's current state is one of the idle, walk or neutral states. Hit
		/// checks it so that a hit reaction does not cut into other actions.
		/// </summary>
		public bool IsIdling
		{
			get
			{
				return _animator.GetCurrentAnimatorStateInfo(0).IsName("Idle") || _animator.GetCurrentAnimatorStateInfo(0).IsName("Idle InBattle") || _animator.GetCurrentAnimatorStateInfo(0).IsName("Idle Diving") || _animator.GetCurrentAnimatorStateInfo(0).IsName("Walk") || _animator.GetCurrentAnimatorStateInfo(0).IsName("Walk InBattle") || _animator.GetCurrentAnimatorStateInfo(0).IsName("Walk Diving") || _animator.GetCurrentAnimatorStateInfo(0).IsName("Neutral");
			}
		}

		public bool IsInBattle
		{
			get
			{
				return _inBattle;
			}
			set
			{
				_inBattle = value;
			}
		}

		public void Initialize()
		{
			_rigidbody = GetComponent<Rigidbody>();
			_agent = GetComponent<NavMeshAgent>();
			_collider = GetComponent<CapsuleCollider>();
			_akGameObj = GetComponent<AkGameObj>();
			_allColliders = GetComponentsInChildren<Collider>(true);
			_colliderHeight = _collider.height;
			_colliderCenter = _collider.center;
			_sqrSeEffectiveRange = _seEffectiveRange * _seEffectiveRange;
			// Uses the same "Collision_" exclusion as RequestActivateHitCollider. Colliders
			// switched off here come back only through that method.
			if (!_isColliderAlwaysEffective)
			{
				for (int i = 0; i < _allColliders.Length; i++)
				{
					if (_allColliders[i] != _collider)
					{
						if (!LayerMask.LayerToName(_allColliders[i].gameObject.layer).StartsWith("Collision_"))
						{
							_allColliders[i].enabled = false;
						}
					}
				}
			}
			// The distance is half the collider's world width plus 40. For example, bounds 6 wide
			// give 3 + 40 = 43, squared to 1849.
			float range = ((!(_collider != null)) ? 40f : (_collider.bounds.size.x / 2f + 40f));
			_sqrRootColliderEffectiveRange = range * range;
			// Physics never rotates the body; FixedUpdate only sets its velocity.
			_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			_animator.applyRootMotion = false;
			_animator.logWarnings = false;
			if (_ostensibleWalkingSpeed <= 0f)
			{
				_ostensibleWalkingSpeed = 1f;
			}

			// Enemy parts stop here and keep only the shared setup above.
			if (IsCoreOfEnemy == false)
			{
				return;
			}

			CharacterAnimEvent characterAnimEvent = _animator.gameObject.AddComponent<CharacterAnimEvent>();
			characterAnimEvent.SetEnemyType();
			characterAnimEvent.SetFootStepEffect(_footStepPrefab, _footPrintMaterial, _footPrintSize);
			if (m_trail_material != null)
			{
				m_trail_locator[0] = CharacterAnimEvent.RecursiveFindChild(base.transform, "__LEFT_FRONT");
				m_trail_locator[1] = CharacterAnimEvent.RecursiveFindChild(base.transform, "__RIGHT_FRONT");
				m_trail_locator[2] = CharacterAnimEvent.RecursiveFindChild(base.transform, "__LEFT_BACK");
				m_trail_locator[3] = CharacterAnimEvent.RecursiveFindChild(base.transform, "__RIGHT_BACK");
			}
			// Starting at float.MaxValue makes the first distance test in UpdateTrail exceed 2, so
			// the ground is sampled right away.
			m_prev_pos = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			m_grand_mtl = Map.GrandMaterial.NONE;
			if (_neutralTriggerNames.Length != 0)
			{
				// If the minimum exceeds the maximum, or the maximum is not positive, the triggers
				// are dropped for good. Otherwise the first wait is drawn from the range.
				if (_minNeutralInterval > _maxNeutralInterval || _maxNeutralInterval <= 0f)
				{
					_neutralTriggerNames = new string[0];
				}
				else
				{
					_nextNeutralInterval = UnityEngine.Random.Range(_minNeutralInterval, _maxNeutralInterval);
				}
			}
			int layer = LayerMask.NameToLayer("Characters");
			Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>();
			foreach (Renderer renderer in componentsInChildren)
			{
				renderer.gameObject.layer = layer;
				renderer.motionVectorGenerationMode = MotionVectorGenerationMode.Camera;
			}
			_animator.cullingMode = AnimatorCullingMode.CullCompletely;
			Renderer[] componentsInChildren2 = GetComponentsInChildren<Renderer>(true);
			foreach (Renderer renderer2 in componentsInChildren2)
			{
				// The map entry for the current scene is looked up once per renderer. Its Indoor
				// flag scales dirt below.
				Master.MmMap.Param param = Singleton<MasterManager>.Instance.Map.Find(Singleton<MapJumpManager>.Instance.CurrentSceneName);
				// Reading Renderer.materials yields per-renderer instances, so the changes below
				// affect only this enemy; OnDestroy destroys these instances.
				Material[] materials = renderer2.materials;
				renderer2.materials = materials;
				Material[] array2 = materials;
				foreach (Material material in array2)
				{
					if (material.HasProperty(Const.DIRT_POWER_PROPERTY_NAME))
					{
						float @float = material.GetFloat(Const.DIRT_POWER_PROPERTY_NAME);
						// Dirt is randomized between 0 and its authored value, halved indoors. For
						// example, an authored 0.8 indoors gives a range of 0 to 0.4.
						float max = @float * ((!param.Indoor) ? 1f : 0.5f);
						material.SetFloat(Const.DIRT_POWER_PROPERTY_NAME, UnityEngine.Random.Range(0f, max));
					}
					if (material.HasProperty(Const.RANDOM_COLOR_POWER_PROPERTY_NAME))
					{
						material.SetFloat(Const.RANDOM_COLOR_POWER_PROPERTY_NAME, UnityEngine.Random.Range(0f, 1f));
					}
				}
			}
		}

		/// <summary>
		/// Destroys the per-renderer material instances, swallowing any exception from each
		/// destroy, then releases the instance through AssetUtils.
		/// </summary>
		private void OnDestroy()
		{
			Renderer[] componentsInChildren = GetComponentsInChildren<Renderer>(true);
			foreach (Renderer renderer in componentsInChildren)
			{
				Material[] array = renderer.materials;
				foreach (Material obj in array)
				{
					try
					{
						UnityEngine.Object.Destroy(obj);
					}
					catch
					{
					}
				}
			}
			Library.AssetUtils.ReleaseEnemyInstance(base.gameObject);
		}

		/// <summary>
		/// Adds KeepPerpendicularToGround to the animator's object if it is a direct child of this
		/// transform, otherwise to the animator's parent. This happens only for core enemies that
		/// do not ignore the ground normal.
		/// </summary>
		private void Start()
		{
			if (!_ignoreGroundNormal && (_animator != null) && IsCoreOfEnemy)
			{
				if (_animator.transform.parent == base.transform)
				{
					_animator.gameObject.AddComponent<KeepPerpendicularToGround>();
				}
				else
				{
					_animator.transform.parent.gameObject.AddComponent<KeepPerpendicularToGround>();
				}
			}
		}

		/// <summary>
		/// Only a SAND surface near the camera turns smoke on, and the trail as well when a trail
		/// material exists. With the trail on, each back locator casts a ray 3 units down. A hit
		/// extends that side's mesh at the hit point, raised by m_trail_offset along the normal,
		/// with a sideways width direction from cross(forward, normal). A miss fades the mesh out
		/// and drops it, so the next hit starts a new one.
		/// </summary>
		private void UpdateTrail()
		{
			if (IsPartOfEnemy)
			{
				return;
			}
			m_enable_smoke = false;
			m_enable_trail = false;
			if (Map.FieldController.Instance.IsNearCamera(base.transform.position))
			{
				if (Vector3.Distance(base.transform.position, m_prev_pos) > 2f)
				{
					m_grand_mtl = Map.FieldController.Instance.GetGrandMaterail(base.transform, 2f);
				}
				switch (m_grand_mtl)
				{
				case Map.GrandMaterial.SAND:
					m_enable_smoke = true;
					m_enable_trail = (m_trail_material != null);
					break;
				}
			}
			if (!m_enable_trail)
			{
				return;
			}

			RaycastHit hit;
			if (Physics.Raycast(m_trail_locator[2].transform.position, Vector3.down, out hit, 3f, Map.FieldController.Instance.GetFiledCollisionLayerMask()))
			{
				Vector3 normalized = Vector3.Cross(base.transform.forward, hit.normal).normalized;
				if (m_trail_l == null)
				{
					m_trail_l = VehicleTrailMesh.Create(base.name + "_trail", m_trail_material, m_trail_width, m_trail_time, 256);
				}
				m_trail_l.AddPoint(hit.point + hit.normal * m_trail_offset, normalized);
			}
			else if (m_trail_l != null)
			{
				m_trail_l.FadeOut();
				m_trail_l = null;
			}
			if (Physics.Raycast(m_trail_locator[3].transform.position, Vector3.down, out hit, 3f, Map.FieldController.Instance.GetFiledCollisionLayerMask()))
			{
				Vector3 normalized2 = Vector3.Cross(base.transform.forward, hit.normal).normalized;
				if (m_trail_r == null)
				{
					m_trail_r = VehicleTrailMesh.Create(base.name + "_trail", m_trail_material, m_trail_width, m_trail_time, 256);
				}
				m_trail_r.AddPoint(hit.point + hit.normal * m_trail_offset, normalized2);
			}
			else if (m_trail_r != null)
			{
				m_trail_r.FadeOut();
				m_trail_r = null;
			}
		}

		private void Update()
		{
			if (_neutralTriggerNames.Length != 0)
			{
				// Idle variation time stops accumulating while BattleManager.IsInWar is true.
				_neutralElapsedTime += ((!BattleManager.IsInWar) ? TimeManager.SystemTime.DeltaTime : 0f);
				if (_neutralElapsedTime >= _nextNeutralInterval)
				{
					// The integer Random.Range excludes its upper bound, so any index from 0 to
					// Length-1 can be picked.
					string value = _neutralTriggerNames[UnityEngine.Random.Range(0, _neutralTriggerNames.Length)];
					_animator.SetTrigger(value);
					_nextNeutralInterval = UnityEngine.Random.Range(_minNeutralInterval, _maxNeutralInterval);
					_neutralElapsedTime = 0f;
				}
			}

			if (++_updateIntervl % 5 == 0)
			{
				Transform playerTransform = Singleton<GameManager>.Instance.GetPlayerTransform(true);
				// Falls back to the camera position when there is no player transform.
				Vector3 playerPosition = ((!(playerTransform != null)) ? Singleton<CamController>.Instance.Camera.transform.position : playerTransform.position);
				Vector3 position = base.transform.position;
				Vector3 offset = playerPosition - position;
				// Horizontal squared distance. Height differences are ignored.
				float sqrDistance = offset.x * offset.x + offset.z * offset.z;
				// The capsule turns off only when it is not forced on and is beyond range. It
				// turns back on when it is forced on or within range. The audio object follows the
				// same pattern with the SE range, staying on during battle.
				if (_collider.enabled)
				{
					if (!_isColliderAlwaysEffective && sqrDistance > _sqrRootColliderEffectiveRange && !_requiredActivateHitCollider)
					{
						_collider.enabled = false;
						_rigidbody.detectCollisions = false;
					}
				}
				else if (_isColliderAlwaysEffective || sqrDistance < _sqrRootColliderEffectiveRange || _requiredActivateHitCollider)
				{
					_collider.enabled = true;
					_rigidbody.detectCollisions = true;
				}
				if (_akGameObj.enabled)
				{
					if (!_inBattle && sqrDistance > _sqrSeEffectiveRange)
					{
						_akGameObj.enabled = false;
					}
				}
				else if (_inBattle || sqrDistance < _sqrSeEffectiveRange)
				{
					_akGameObj.enabled = true;
				}
			}
		}

		/// <summary>
		/// Sets the velocity so that the body reaches the agent's nextPosition in one physics step,
		/// capped at 3 units. For example, an offset of 5 is clamped to 3 and the agent is pulled
		/// back to match; with a fixedDeltaTime of 0.02 the velocity is 150. The method does
		/// nothing without an agent or while DeltaTime is 0.
		/// </summary>
		private void FixedUpdate()
		{
			if (!(_agent != null) || !(TimeManager.SystemTime.DeltaTime > 0f))
			{
				return;
			}

			Vector3 vector = _agent.nextPosition - base.transform.position;
			if (vector.magnitude > 3f)
			{
				vector = vector.normalized * 3f;
				_agent.nextPosition = base.transform.position + vector;
			}
			_rigidbody.velocity = vector / Time.fixedDeltaTime;
		}

		private void LateUpdate()
		{
			if (!(m_trail_material == null))
			{
				UpdateTrail();
			}
		}

		/// <summary>
		/// Turn is the local heading in radians and forward is the world magnitude. For example, a
		/// local direction of (1, 0, 1) gives a turn of about 0.785 and a forward of about 1.414. A
		/// zero vector gives zero for both.
		/// </summary>
		public void Move(Vector3 move)
		{
			Vector3 move2 = ConvertMoveInput(move);
			_turnAmount = ((!(move == Vector3.zero)) ? Mathf.Atan2(move2.x, move2.z) : 0f);
			_forwardAmount = ((!(move == Vector3.zero)) ? move.magnitude : 0f);
			UpdateAnimator(move);
		}

		/// <summary>
		/// Computes the same heading as Move, but fixes forward to _ostensibleWalkingSpeed. This
		/// makes the walk rate in CustomUpdateAnimator at least 1 before the multiplier while
		/// turning in place.
		/// </summary>
		public void Turn(Vector3 lookAt)
		{
			Vector3 move = ConvertMoveInput(lookAt);
			_turnAmount = ((!(lookAt == Vector3.zero)) ? Mathf.Atan2(move.x, move.z) : 0f);
			_forwardAmount = ((!(lookAt == Vector3.zero)) ? _ostensibleWalkingSpeed : 0f);
			UpdateAnimator(lookAt);
		}

		public void Action(int actionType)
		{
			_animator.SetInteger("ActType", actionType);
			_animator.SetTrigger("ActTrigger");
		}

		/// <summary>
		/// Fires the trigger only on the transition from alive to dead; repeated calls do not fire
		/// it again. Revive follows the same pattern in reverse.
		/// </summary>
		public void Dead()
		{
			if (!_dead)
			{
				_animator.SetTrigger("Dead");
			}
			_dead = true;
		}

		public void Revive()
		{
			if (_dead)
			{
				_animator.SetTrigger("Revive");
			}
			_dead = false;
		}

		public void IntoDiving()
		{
			_animator.SetBool("Dive", true);
		}

		public void ExitDiving()
		{
			_animator.SetBool("Dive", false);
		}

		/// <summary>
		/// Reacts only to positive damage, while the animator is in an idle or walk state and not
		/// diving.
		/// </summary>
		public void Hit(DamageStatement statement)
		{
			if (statement.damage > 0 && IsIdling && !_animator.GetBool("Dive"))
			{
				_animator.SetTrigger("Hit");
			}
		}

		/// <summary>
		/// Converts a world direction into local space and projects it onto the plane of
		/// m_GroundNormal.
		/// </summary>
		private Vector3 ConvertMoveInput(Vector3 moveWorld)
		{
			return Vector3.ProjectOnPlane(base.transform.InverseTransformDirection(moveWorld), m_GroundNormal);
		}

		private void UpdateAnimator(Vector3 move)
		{
			if (_animator == null)
			{
				return;
			}

			// Forward and Turn are damped over 0.1 seconds of system time, so the values ease
			// toward their targets across frames.
			_animator.SetFloat("Forward", _forwardAmount, 0.1f, TimeManager.SystemTime.DeltaTime);
			_animator.SetFloat("Turn", _turnAmount, 0.1f, TimeManager.SystemTime.DeltaTime);
			_animator.SetFloat("AnimationSpeed", _animationSpeedMultipilier);
			CustomUpdateAnimator(move);
		}

		/// <summary>
		/// The walk rate uses the larger of forward and turn times agent speed, divided by
		/// _ostensibleWalkingSpeed, with a floor of 0.2, then multiplied by
		/// _animationSpeedMultipilier. For example, forward 4, turn 0.5, agent speed 8 and
		/// ostensible 2 give max(4, 4) / 2 = 2. A forward of 0.1 with no turn gives 0.05, which is
		/// raised to 0.2.
		/// </summary>
		protected void CustomUpdateAnimator(Vector3 move)
		{
			_animator.SetBool("InBattle", IsInBattle);
			if (_ajustWalkingAnimation && _agent != null)
			{
				float turnSpeed = _turnAmount * _agent.speed;
				float walkSpeedRate = ((!(_forwardAmount > turnSpeed)) ? turnSpeed : _forwardAmount) / _ostensibleWalkingSpeed;
				float value = _animationSpeedMultipilier * ((!(walkSpeedRate >= 0.2f)) ? 0.2f : walkSpeedRate);
				_animator.SetFloat("WalkAnimationSpeedMultiplier", value);
			}
			else
			{
				_animator.SetFloat("WalkAnimationSpeedMultiplier", 1f);
			}
		}

		public Animator GetAnimator()
		{
			return _animator;
		}

		public enum TrailType
		{
			Trail_A,
			Trail_B,
			Trail_C
		}
	}
}
