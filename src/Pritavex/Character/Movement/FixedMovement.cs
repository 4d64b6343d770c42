/*
 * Keeps a character in place. Move requests become turn requests that walk optional IK target
 * objects toward the requested point, and every speed and distance query reports zero.
 * MoveToProcedure calls the base TurnTo, which sets the turning state. Update reads that state
 * each frame and moves each IK target toward PositionTurnTo until all are within one unit, then
 * clears it with StopTurning.
 */
using Pritavex.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Pritavex.Character.Movement
{
	/// <summary>
	/// 移動を行わないモデル
	/// </summary>
	public class FixedMovement : MovementBase
	{
		[SerializeField]
		private List<GameObject> m_IKTargetList;

		/// <summary>
		/// Filled in Awake with each IK target's world position, in the same order as
		/// m_IKTargetList; stays null when that list is null.
		/// </summary>
		private List<Vector3> m_IKInitialPos;

		private void Awake()
		{
			if (m_IKTargetList != null)
			{
				m_IKInitialPos = new List<Vector3>();
				foreach (GameObject item in m_IKTargetList)
				{
					m_IKInitialPos.Add(item.transform.position);
				}
			}
		}

		public override Vector3 PositionMoveTo
		{
			get
			{
				return base.transform.position;
			}
		}

		protected override void OnInitialize()
		{
			NavMeshAgent navMeshAgent = GetComponent<NavMeshAgent>();
			if (navMeshAgent != null)
			{
				Object.Destroy(navMeshAgent);
			}
		}

		/// <summary>
		/// base.Update is not called, so the body itself never rotates. Example: at DeltaTime 0.02
		/// each target steps 0.2 units per frame, and it counts as arrived once under 1 unit away.
		/// An empty list gives 0 == 0, so turning stops on the first frame.
		/// </summary>
		protected override void Update()
		{
			if (TimeManager.SystemTime.IsStopped)
			{
				return;
			}
			if (m_IKTargetList != null && IsAutoTurning())
			{
				int arrived = 0;
				for (int i = 0; i < m_IKTargetList.Count; i++)
				{
					GameObject gameObject = m_IKTargetList[i];
					Vector3 position = gameObject.transform.position;
					Vector3 toTurnPoint = PositionTurnTo - position;
					if (Mathf.Sqrt(toTurnPoint.x * toTurnPoint.x + toTurnPoint.y * toTurnPoint.y + toTurnPoint.z * toTurnPoint.z) < 1f)
					{
						arrived++;
						continue;
					}
					float step = 10f * TimeManager.SystemTime.DeltaTime;
					gameObject.transform.position = position + toTurnPoint.normalized * step;
				}
				if (arrived == m_IKTargetList.Count)
				{
					StopTurning();
				}
			}
		}

		/// <summary>
		/// TurnTo first calls StopMoving, which clears any earlier turn, then stores pos. Without
		/// IK targets the request is ignored.
		/// </summary>
		protected override void MoveToProcedure(Vector3 pos, bool immediately)
		{
			if (m_IKTargetList != null)
			{
				TurnTo(pos);
			}
		}

		public override void MoveByRandom(Vector3 pos, float range)
		{
		}

		protected override void StopMovingProcedure()
		{
		}

		public override void ResetTransform(Vector3 pos, Quaternion rot)
		{
			base.Brain.transform.position = pos;
			base.Brain.transform.rotation = rot;
		}

		public override bool IsAutoMoving()
		{
			return false;
		}

		public override float GetRemainingDistance()
		{
			return 0f;
		}

		public override float GetRemainingSqrDistance()
		{
			return 0f;
		}

		/// <summary>
		/// Speed and AngularSpeed are both zero here, so the base IsMovable and IsTurnable both
		/// report false.
		/// </summary>
		public override float Radius
		{
			get
			{
				return 0f;
			}
			set
			{
			}
		}

		public override float Speed
		{
			get
			{
				return 0f;
			}
			set
			{
			}
		}

		public override float AngularSpeed
		{
			get
			{
				return 0f;
			}
			set
			{
			}
		}

		public override Vector3 GetDesiredVelocity()
		{
			return Vector3.zero;
		}

		public override float StoppingDistance
		{
			get
			{
				return 0f;
			}
			set
			{
			}
		}
	}
}
