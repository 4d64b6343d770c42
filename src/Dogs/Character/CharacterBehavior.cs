/*
 * Drives a character's physics body and Animator from move, turn and action requests. Move and
 * Turn turn a world direction into a local turn angle and forward amount and feed them, damped,
 * into the animator's Forward and Turn floats. Action restarts the ActTime counter, which Update
 * advances each frame once the CharacterBrain is initialized. Subclasses hook in through OnAwake,
 * OnUpdate and CustomUpdateAnimator; the last runs every Update and again after each Move or Turn.
 */
using UnityEngine;
using Garvaren.Core;

namespace Dogs.Character
{

	[RequireComponent(typeof(Rigidbody))]
	[RequireComponent(typeof(CapsuleCollider))]
	[DisallowMultipleComponent]
	[SelectionBase]
	public class CharacterBehavior : MonoBehaviour 
	{
		[Header("Control Setup")]
		[SerializeField] private float m_movingTurnSpeed = 720;
		[SerializeField] private float m_stationaryTurnSpeed = 360;

		[Header("Neutral Motion")]
		[SerializeField]
		private float		m_neutralTriggerTime = 0f;
	    private float       m_neutralRelaxTime = 10f;

	    private Animator m_animator;
		private Rigidbody m_rigidbody;
		private CapsuleCollider m_collider;
		private CharacterBrain m_brain;
		private Vector3 m_GroundNormal = Vector3.up;
		protected float m_turnAmount;
		protected float m_forwardAmount;
	    private float m_actTime;

	    public Animator Animator { get { return m_animator; } }
		public Rigidbody Rigidbody { get { return m_rigidbody; } }
		public CapsuleCollider CapsuleCollider { get { return m_collider; } }
		public CharacterBrain Brain { get { return m_brain; } }

		private void Awake()
		{
			// The Animator may sit on a child object, while the other components come from this
			// object.
			m_animator = GetComponentInChildren<Animator>();
			m_rigidbody = GetComponent<Rigidbody>();
			m_collider = GetComponent<CapsuleCollider>();
			m_brain = GetComponent<CharacterBrain>();
			// Physics cannot rotate the body; turning is left to the transform and the animation.
			m_rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
			m_animator.updateMode = AnimatorUpdateMode.Normal;
			OnAwake();
		}

		protected virtual void OnAwake() {
		}

		protected virtual void OnUpdate() {
		}

		private void Update()
		{
			// Until the brain is initialized nothing advances, neither ActTime nor subclass
			// updates.
			if (Brain == null || !Brain.IsInitialized) return;
			m_actTime += TimeManager.SystemTime.DeltaTime;
			m_animator.SetFloat("ActTime", m_actTime);
			OnUpdate();
			if ((m_forwardAmount < 0.03f) && (m_turnAmount < 0.03f) && IsRelax())
			{
				m_neutralRelaxTime = 0f;
			}
			CustomUpdateAnimator();
		}

		protected void ApplyExtraTurnRotation()
		{
			// help the character turn faster (this is in addition to root rotation in the animation)
			float turnSpeed = Mathf.Lerp(m_stationaryTurnSpeed, m_movingTurnSpeed, m_forwardAmount);
			// m_turnAmount is an Atan2 angle in radians, so a quarter-turn request (about 1.571)
			// while standing turns about 565 degrees per second, timed by Unity's frame time.
			transform.Rotate(0, m_turnAmount * turnSpeed * Time.deltaTime, 0f);
		}

		/// <summary>
		/// 攻撃動作に入ります.
		/// 特殊モーション等を行いたい場合はこちらです.
		/// </summary>
		/// <param name="number">Number.</param>.
		public void Action(int number){
			// Both the field and the animator value are zeroed so the new action's timer starts
			// from zero.
			m_animator.SetFloat("ActTime", 0f);
		    m_actTime = 0;
			m_animator.SetInteger("ActType", number);
			m_animator.SetTrigger("ActTrigger");
		}

		/// <summary>
		/// 移動します.
		/// </summary>
		/// <param name="move">Move.</param>
		public void Move(Vector3 move)
		{
			Vector3 v = ConvertMoveInput(move);
			// convert the world relative moveInput vector into a local-relative
			// turn amount and forward amount required to head in the desired
			// direction
			m_turnAmount = move == Vector3.zero ? 0f : Mathf.Atan2(v.x, v.z);
			m_forwardAmount = v.z;

			UpdateMovement(move);
		}

		/// <summary>
		/// 方向を変えます.
		/// 移動せずに方向だけ変えたい場合はこちらを指定していください.
		/// </summary>
		/// <param name="lookAt">Look at.</param>
		public void Turn(Vector3 lookAt)
		{
			Vector3 v = ConvertMoveInput(lookAt);
			// convert the world relative moveInput vector into a local-relative
			// turn amount and forward amount required to head in the desired
			// direction
			m_turnAmount = lookAt == Vector3.zero ? 0f : Mathf.Atan2(v.x, v.z);
			// Forward is forced to zero so the character turns in place.
			m_forwardAmount = 0.0f;

			UpdateMovement( lookAt );
		}

		/// <summary>
		/// 待機中かを参照します.
		/// </summary>
		public virtual bool IsIdling() {
			var info = m_animator.GetCurrentAnimatorStateInfo( 0 );
			return info.IsName("Idle") || info.IsName("Grounded") || info.IsName("Idle Diving")
			       || info.IsName("Grounded InBattle") || info.IsName("_neutral") || info.IsName("_guard");
		}

	    public bool IsRelax()
	    {
	        var info = m_animator.GetCurrentAnimatorStateInfo(0);
	        return info.IsName("Idle") || info.IsName("Grounded") || info.IsName("_neutral");
	    }

		/// <summary>
		/// キャラクターを被弾モーションにします.
		/// </summary>
		public void Hit() {
			m_animator.SetTrigger("Hit");
		}
		public void HitReset() {
			// Clears a Hit trigger not yet consumed, so it cannot start a later transition.
			m_animator.ResetTrigger("Hit");
		}

		/// <summary>
		/// キャラクターを回避モーションにします.
		/// </summary>
		public bool Dodge() {
			if (IsIdling()) {
				m_animator.SetTrigger("Dodge");
				return true;
			}
			return false;
		}



		#region Utility Function ####################################################

		protected Vector3 ConvertMoveInput(Vector3 moveWorld)
		{
			// The world direction is made local to the character and flattened against the ground
			// normal, which stays straight up here.
			return Vector3.ProjectOnPlane(transform.InverseTransformDirection (moveWorld), m_GroundNormal);
		}

		#endregion ####################################################

		#region Animation Function ####################################################

		private void UpdateMovement(Vector3 moveWorld)
		{
			UpdateAnimator(moveWorld);
		}

		private void UpdateAnimator(Vector3 move)
		{
			// update the animator parameters
			m_animator.SetFloat("Forward", m_forwardAmount, 0.1f, TimeManager.SystemTime.DeltaTime);
			// Turn gets only the size of the angle, so left and right turns look alike to the
			// animator; both values are damped over 0.1 seconds.
			m_animator.SetFloat("Turn", Mathf.Abs(m_turnAmount), 0.1f, TimeManager.SystemTime.DeltaTime);
			CustomUpdateAnimator();
		}

		protected virtual void CustomUpdateAnimator(){
			
		}
		#endregion ####################################################
	}

}
