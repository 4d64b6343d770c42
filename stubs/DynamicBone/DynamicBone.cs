// Stand-in for the Dynamic Bone plug-in's component (plain: no bone is simulated).
using UnityEngine;

public class DynamicBone : MonoBehaviour
{
	public enum UpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public UpdateMode m_UpdateMode = UpdateMode.Normal;
}
