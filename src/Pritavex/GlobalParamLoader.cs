/*
 * Holds inspector-set footprint, tank move effect and time curve values that GlobalParam reads
 * once the prefab carrying this component has loaded.
 */
using UnityEngine;

namespace Pritavex
{
	public class GlobalParamLoader : MonoBehaviour
	{
		[SerializeField]
		public Material _HumanFootPrintMaterial;
		[SerializeField]
		public AnimationCurve _HumanFootPrintCurve;
		[SerializeField]
		public float _HumanFootPrintSize;
		[SerializeField]
		public float _HumanFootPrintFadeTime;
		[SerializeField]
		public GameObject _TankMoveEffect;
		[SerializeField]
		public AnimationCurve _TimeAdjustCurve;
	}
}
