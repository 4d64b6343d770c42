/*
 * Moves a floating character without a navmesh. OnInitialize removes any NavMeshAgent and
 * FloatedBehavior, puts a new "joint" transform between the Brain and its children, and picks a
 * random height offset that is applied to the joint and the capsule collider. MoveToProcedure sets
 * _moving and _moveTo. Each Update ends moves and turns on arrival, rotates this transform toward
 * the active target, and ramps _velocity up or down. It then pushes the Brain along its forward
 * axis. MoveByRandom picks destinations by raycasting onto the field collision layer, keeping the
 * hover height it first measured.
 */
using Pritavex.Core;
using System;
using UnityEngine;
using UnityEngine.AI;

namespace Pritavex.Character.Movement
{
	/// <summary>
	/// NavMesh不使用型の浮遊モデル
	/// </summary>
	public class FloatedMovement : MovementBase
	{
		[SerializeField]
		private float _radius = 3f;

		[SerializeField]
		private float _speed = 5f;

		[SerializeField]
		private float _angularSpeed = 30f;

		[SerializeField]
		private float _acceleration = 3f;

		[SerializeField]
		private float _stoppingDistance = 2f;

		[SerializeField]
		private bool _autoBraking = true;

		[SerializeField]
		private float _heightOffset = 0f;

		[SerializeField]
		private float _heightOffsetMin;

		[SerializeField]
		private float _heightOffsetMax;

		/// <summary>
		/// Set by a non-immediate MoveToProcedure and cleared by StopMovingProcedure or an
		/// immediate move; it drives acceleration and the distance queries.
		/// </summary>
		private bool _moving;

		private Vector3 _moveTo;

		private float _velocity;

		private float _deacceleration;

		private Transform _joint;

		/// <summary>
		/// Both stay NaN until the first successful ground raycast in MoveByRandom; _lastHeight is
		/// measured only once.
		/// </summary>
		private float _lastGround = float.NaN;

		private float _lastHeight = float.NaN;

		public override Vector3 PositionMoveTo
		{
			get
			{
				return _moveTo;
			}
		}

		protected override void OnInitialize()
		{
			NavMeshAgent navMeshAgent = GetComponent<NavMeshAgent>();
			if (navMeshAgent != null)
			{
				UnityEngine.Object.Destroy(navMeshAgent);
			}
			FloatedBehavior componentInChildren = Brain.gameObject.GetComponentInChildren<FloatedBehavior>();
			if (componentInChildren != null)
			{
				UnityEngine.Object.Destroy(componentInChildren);
			}
			// The children are copied to a list first because reparenting them while enumerating
			// Brain.transform would change that enumeration, and so that the new joint is not
			// moved under itself.
			System.Collections.Generic.List<Transform> childs = new System.Collections.Generic.List<Transform>(Brain.transform.childCount);
			foreach (Transform item in Brain.transform)
			{
				childs.Add(item);
			}
			_joint = new GameObject("joint").transform;
			_joint.SetParent(Brain.transform);
			_joint.localPosition = Vector3.zero;
			_joint.localRotation = Quaternion.identity;
			_joint.localScale = Vector3.one;
			childs.ForEach(delegate(Transform x)
			{
				x.SetParent(_joint);
			});
			_heightOffset = UnityEngine.Random.Range(_heightOffsetMin, _heightOffsetMax);
			// Used as a deceleration rate that stops from full speed within the stopping distance; with defaults 5*5/(2*2) gives 6.25 per second.
			_deacceleration = _speed * _speed / (2f * _stoppingDistance);
			CapsuleCollider component = GetComponent<CapsuleCollider>();
			if (component != null)
			{
				// Raises the collider by the same offset as the joint so collision lines up with
				// the lifted model.
				component.center += Vector3.up * _heightOffset;
			}
		}

		protected override void Update()
		{
			if (TimeManager.SystemTime.IsStopped)
			{
				return;
			}
			// StopMoving also calls StopTurning, so arriving ends both. This turn check does not
			// look at the hard-lock flag that TurnTo stores.
			if (IsAutoMoving() && GetRemainingDistance() <= base.Brain.ArrivalThreshold)
			{
				StopMoving();
			}
			if (IsAutoTurning() && GetRemainingAngle() < 3f)
			{
				StopTurning();
			}
			Vector3? vector = null;
			if (IsAutoMoving())
			{
				vector = _moveTo;
			}
			// If both a move and a turn are active, the turn target wins because it is assigned
			// last.
			if (IsAutoTurning())
			{
				vector = PositionTurnTo;
			}
			if (vector.HasValue)
			{
				Vector3 value = vector.Value;
				Vector3 toTarget = value - base.transform.position;
				Quaternion rotation = base.transform.rotation;
				Quaternion rotation2 = Quaternion.LookRotation(toTarget, Vector3.up);
				float angle = Quaternion.Angle(rotation, rotation2);
				// Scales the lerp so the turn runs at roughly _angularSpeed degrees per second.
				// Example: angle 60, _angularSpeed 30, DeltaTime 0.1 gives fraction 0.05, about 3
				// degrees this frame. Quaternion.Lerp clamps fractions above 1, so small remaining
				// angles snap.
				float fraction = 1f / (angle / _angularSpeed);
				fraction *= TimeManager.SystemTime.DeltaTime;
				base.transform.rotation = Quaternion.Lerp(base.transform.rotation, rotation2, fraction);
			}
			if (_moving)
			{
				_velocity = Mathf.Clamp(_velocity + _acceleration * TimeManager.SystemTime.DeltaTime, 0f, _speed);
			}
			else
			{
				_velocity = Mathf.Clamp(_velocity - _deacceleration * TimeManager.SystemTime.DeltaTime, 0f, _speed);
			}
			base.Brain.transform.position = base.Brain.transform.position + base.Brain.transform.forward * _velocity * TimeManager.SystemTime.DeltaTime;
			// Reapplied each frame so the model stays lifted by _heightOffset relative to the
			// Brain.
			_joint.transform.localPosition = Vector3.up * _heightOffset;
		}

		public override void ResetTransform(Vector3 pos, Quaternion rot)
		{
			StopMoving();
			base.Brain.transform.position = pos;
			StopTurning();
			base.Brain.transform.rotation = rot;
		}

		protected override void MoveToProcedure(Vector3 pos, bool immediately)
		{
			if (immediately)
			{
				_moving = false;
				base.Brain.transform.position = pos;
			}
			else
			{
				_moving = true;
				_moveTo = pos;
			}
		}

		protected override void StopMovingProcedure()
		{
			_moving = false;
		}

		public override bool IsAutoMoving()
		{
			return _moving;
		}

		public override float GetRemainingDistance()
		{
			if (!_moving)
			{
				return 0f;
			}
			return (_moveTo - base.Brain.transform.position).magnitude;
		}

		public override float GetRemainingSqrDistance()
		{
			if (!_moving)
			{
				return 0f;
			}
			return (_moveTo - base.Brain.transform.position).sqrMagnitude;
		}

		public override float Radius
		{
			get
			{
				return _radius;
			}
			set
			{
				_radius = value;
			}
		}

		public override float Speed
		{
			get
			{
				return _speed;
			}
			set
			{
				_speed = value;
			}
		}

		public override float AngularSpeed
		{
			get
			{
				return _angularSpeed;
			}
			set
			{
				_angularSpeed = value;
			}
		}

		/// <summary>
		/// Reports zero once _moving is cleared, even while the Brain is still coasting on leftover
		/// _velocity.
		/// </summary>
		public override Vector3 GetDesiredVelocity()
		{
			if (!_moving)
			{
				return Vector3.zero;
			}
			return base.Brain.transform.forward * _velocity;
		}

		public override float StoppingDistance
		{
			get
			{
				return _stoppingDistance;
			}
			set
			{
				_stoppingDistance = value;
			}
		}

		public override void MoveByRandom(Vector3 center, float radius)
		{
			try
			{
				Vector2 vector = UnityEngine.Random.insideUnitCircle * radius;
				RaycastHit hitInfo;
				// The first ground hit beneath this object records the ground height and this
				// object's height above it.
				if (float.IsNaN(_lastHeight) && Physics.Raycast(base.transform.position + Vector3.up * 10f, Vector3.down, out hitInfo, 50f, LayerMask.GetMask(Const.FIELD_COLLISION)))
				{
					_lastGround = hitInfo.point.y;
					_lastHeight = base.transform.position.y - _lastGround;
				}
				// The sample point is center plus a random XZ offset within radius. The ray is
				// cast down from 10 units above the last ground height, or above the current y if
				// none is known, for up to 50 units.
				if (Physics.Raycast(new Vector3(center.x + vector.x, float.IsNaN(_lastGround) ? base.transform.position.y : _lastGround, center.z + vector.y) + Vector3.up * 10f, Vector3.down, out hitInfo, 50f, LayerMask.GetMask(Const.FIELD_COLLISION)))
				{
					Vector3 point = hitInfo.point;
					// Keeps the measured hover height above the new ground hit; before any
					// measurement, the current y is used.
					point.y = (float.IsNaN(_lastHeight) ? base.transform.position.y : (hitInfo.point.y + _lastHeight));
					// Below a hover height of 15, the point is used only when nothing on the field
					// layer lies on the straight line to it. Higher or unmeasured heights accept
					// the point directly.
					if (!float.IsNaN(_lastHeight) && _lastHeight < 15f)
					{
						Vector3 vector2 = point - base.transform.position;
						if (!Physics.Raycast(base.transform.position, vector2, out hitInfo, vector2.magnitude, LayerMask.GetMask(Const.FIELD_COLLISION)))
						{
							MoveToProcedure(point, immediately: false);
						}
					}
					else
					{
						MoveToProcedure(point, immediately: false);
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}
