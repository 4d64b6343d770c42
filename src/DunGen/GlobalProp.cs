using System;
using UnityEngine;

namespace DunGen
{
	/// <summary>
	/// A prop placed in a tile that belongs to a prop group and carries weights for its selection
	/// </summary>
	[AddComponentMenu("DunGen/Random Props/Global Prop")]
    public class GlobalProp : MonoBehaviour
	{
		/// <summary>
		/// PropGroup id that this GlobalProp belongs to
		/// </summary>
		public int PropGroupID;

		/// <summary>
		/// One of these applies depending on whether the tile lies on the main path or a branch.
		/// </summary>
		public float MainPathWeight = 1f;
		public float BranchPathWeight = 1f;

		/// <summary>
		/// This is a flat curve at 1 across depth 0 to 1, so by default depth does not change the
		/// weight.
		/// </summary>
		public AnimationCurve DepthWeightScale = AnimationCurve.Linear(0, 1, 1, 1);
	}
}
