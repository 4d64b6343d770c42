using UnityEngine;

namespace Dogs.Character
{

	/// <summary>
	/// Scales the offset and head joints uniformly by their own factors each animator move.
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class BodyScaler : MonoBehaviour {

		[SerializeField] private float	_scaleOffset = 1f;
		[SerializeField] private float	_scaleAtama = 1f;

		[SerializeField]
		private Transform		_jointOffset;

		[SerializeField]
		private Transform		_jointAtama;

		[SerializeField]
		private Rigidbody		_rigidbody;

		/// <summary>
		/// Gets or sets the scale.
		/// </summary>
		/// <value>The scale.</value>
		public float	OffsetScale
		{
			get{ return _scaleOffset; }
			set{ _scaleOffset = value; }
		}

		/// <summary>
		/// Gets or sets the atama.
		/// </summary>
		/// <value>The atama.</value>
		public float	HeadScale
		{
			get{ return _scaleAtama; }
			set{ _scaleAtama = value; }
		}

		/// <summary>
		/// Raises the animator move event.
		/// </summary>
		public void OnAnimatorMove()
		{
			// Either joint may be unassigned; a missing joint is skipped, not treated as an error.
			if( _jointOffset != null ){
				// Applied in OnAnimatorMove so the scale is set each animator update; a factor of
				// 1 leaves the joint unchanged.
				_jointOffset.localScale = Vector3.one * _scaleOffset;
			}

			if( _jointAtama != null ){
				_jointAtama.localScale = Vector3.one * _scaleAtama;
			}
		}
	}

}
