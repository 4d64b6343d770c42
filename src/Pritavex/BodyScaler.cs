/*
 * Applies two uniform scale factors to an optional offset joint and an optional head joint, and
 * forwards the offset factor to the required NavMeshRootMotionBridge. Awake caches both components
 * and turns on root motion; Update passes the offset scale to the bridge each frame, and
 * OnAnimatorMove then writes both joint scales.
 */
using UnityEngine;
using Pritavex.Library;

namespace Pritavex
{
	[RequireComponent( typeof( Animator ) )]
	[RequireComponent( typeof( NavMeshRootMotionBridge ) )]
	public class BodyScaler : MonoBehaviour
	{
		[SerializeField] Transform _jointOffset = null;
		[SerializeField] Transform _jointAtama  = null;
		[SerializeField] Rigidbody _rigidbody   = null;

		[SerializeField] float _scaleOffset     = 1f;
		[SerializeField] float _scaleAtama      = 1f;

		Animator _animator                      = null;
		NavMeshRootMotionBridge _bridge         = null;

		public float OffsetScale {
			set { _scaleOffset = value; }
			get { return _scaleOffset; }
		}

		public float HeadScale {
			set { _scaleAtama = value; }
			get { return _scaleAtama; }
		}
		
		void Awake()
		{
			_animator = GetComponent<Animator>();
			_animator.applyRootMotion = true;

			_bridge = GetComponent<NavMeshRootMotionBridge>();
		}

		void Update()
		{
			// Runs every frame, so a new OffsetScale reaches the bridge on the next Update.
			_bridge.SetScale( _scaleOffset );
		}

		public void OnAnimatorMove()
		{
			if ( _jointOffset != null ) {
				_jointOffset.localScale = Vector3.one * _scaleOffset;
			}
			if ( _jointAtama != null ) {
				_jointAtama.localScale = Vector3.one * _scaleAtama;
			}
		}
	}
}
