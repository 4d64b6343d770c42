using UnityEngine;
using UnityEngine.AI;

namespace Pritavex.Library
{
	/// <summary>
	/// Hands the animator's root motion to the character's navigation; BodyScaler sets the scale
	/// that motion is multiplied by, so a bigger body covers more ground per step.
	/// </summary>
	public class NavMeshRootMotionBridge : MonoBehaviour
	{
		float _scale = 1f;
		Animator _animator;
		NavMeshAgent _agent;

		void Awake()
		{
			_animator = GetComponent<Animator>();
			_agent = GetComponentInParent<NavMeshAgent>();
		}

		public void SetScale(float scale)
		{
			_scale = scale;
		}

		/// <summary>
		/// The motion moves the agent (the character's root); only its yaw turns the character,
		/// and the model stays centred on the root.
		/// </summary>
		void OnAnimatorMove()
		{
			_agent.Move(_animator.deltaPosition * _scale);
			_agent.velocity = Vector3.zero;
			_animator.transform.localPosition = Vector3.zero;
			_agent.transform.rotation = Quaternion.Euler(0, (_animator.deltaRotation * _agent.transform.rotation).eulerAngles.y, 0);
		}
	}
}
