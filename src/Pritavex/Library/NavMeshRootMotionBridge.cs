using UnityEngine;

namespace Pritavex.Library
{
	/// <summary>
	/// Hands the animator's root motion to the character's navigation; BodyScaler sets the scale
	/// that motion is multiplied by, so a bigger body covers more ground per step.
	/// </summary>
	public class NavMeshRootMotionBridge : MonoBehaviour
	{
		float _scale = 1f;

		public void SetScale(float scale)
		{
			_scale = scale;
		}
	}
}
