// Stand-in for the Cinemachine camera plug-in: virtual cameras hold their settings; nothing moves or renders a camera.
using System;
using UnityEngine;

namespace Cinemachine
{
	/// <summary>A virtual camera; the highest Priority would be live. Settings are kept, not applied.</summary>
	public class CinemachineVirtualCameraBase : MonoBehaviour
	{
		public enum BlendHint { None, CylindricalPosition }

		[Serializable]
		public struct TransitionParams
		{
			public BlendHint m_BlendHint;
			public bool m_InheritPosition;
		}

		public int Priority { get; set; } = 10;
	}

	[Serializable]
	public struct LensSettings
	{
		public float FieldOfView;
	}

	public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
	{
		public LensSettings m_Lens = new LensSettings { FieldOfView = 60f };
		public TransitionParams m_Transitions;

		public Transform Follow { get; set; }

		/// <summary>The camera's pipeline stage of type T, on its GameObject or a child. View files carry no
		/// hidden pipeline, so a missing stage is added to the camera's GameObject.</summary>
		public T GetCinemachineComponent<T>() where T : CinemachineComponentBase, new()
		{
			var c = GetComponentInChildren<T>();
			return c != null ? c : gameObject.AddComponent<T>();
		}
	}

	/// <summary>A stage of a virtual camera's pipeline (aim, body).</summary>
	public class CinemachineComponentBase : MonoBehaviour { }

	[Serializable]
	public struct AxisState
	{
		public float Value;
		public float m_MaxSpeed;
		public bool m_InvertInput;
	}

	public class CinemachinePOV : CinemachineComponentBase
	{
		public AxisState m_HorizontalAxis = new AxisState { m_MaxSpeed = 300f };
		public AxisState m_VerticalAxis = new AxisState { m_MaxSpeed = 300f };
	}

	public class CinemachineTrackedDolly : CinemachineComponentBase
	{
		public float m_PathPosition;
	}

	/// <summary>Blends chosen by the camera pair they go between.</summary>
	public class CinemachineBlenderSettings : ScriptableObject
	{
		[Serializable]
		public struct CustomBlend
		{
			public string m_From;
			public string m_To;
		}

		public CustomBlend[] m_CustomBlends = new CustomBlend[0];
	}

	/// <summary>Sits on the real camera and would drive it from the live virtual camera.</summary>
	public class CinemachineBrain : MonoBehaviour
	{
		public CinemachineBlenderSettings m_CustomBlends;
	}

	/// <summary>Sends a camera shake; nothing shakes here.</summary>
	public class CinemachineImpulseSource : MonoBehaviour
	{
		public void GenerateImpulse() { }
		public void GenerateImpulse(Vector3 velocity) { }
	}

	public class CinemachineCollisionImpulseSource : CinemachineImpulseSource { }
}

namespace Cinemachine.Utility
{
	/// <summary>Cinemachine's vector helpers; the project imports the namespace but calls none of them.</summary>
	public static class UnityVectorExtensions { }
}
