/*
 * Two probe volume modes; Fixed is 0, the default.
 */
using UnityEngine;

namespace SimpleLightProbePlacer
{
	public enum LightProbeVolumeType
	{
		Fixed,
		Float
	}
}
