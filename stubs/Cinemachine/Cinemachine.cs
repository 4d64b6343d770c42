// Stand-in for the Cinemachine camera plug-in: virtual cameras hold their settings and run no pipeline of their own (the
// project's scripts place them); the brain puts its camera at the live one's pose each LateUpdate (a POV aim turned by its input axes); nothing renders.
using System;
using UnityEngine;

namespace Cinemachine
{
	/// <summary>A virtual camera; the active one of highest Priority is live (of equal ones, the one enabled or
	/// given its priority last).</summary>
	public class CinemachineVirtualCameraBase : MonoBehaviour
	{
		static int s_stamp;
		[SerializeField] int m_Priority = 10;
		internal int stamp;
		public enum BlendHint { None, CylindricalPosition }

		[Serializable]
		public struct TransitionParams
		{
			public BlendHint m_BlendHint;
			public bool m_InheritPosition;
		}

		public int Priority { get => m_Priority; set { m_Priority = value; stamp = ++s_stamp; } }

		protected virtual void OnEnable() { stamp = ++s_stamp; }

		/// <summary>Where the camera stands and looks: at its follow target when it has one (else its own place), turned
		/// by its POV aim when it has one (else its own rotation).</summary>
		internal virtual void Pose(out Vector3 position, out Quaternion rotation)
		{
			position = transform.position;
			rotation = transform.rotation;
		}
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

		internal override void Pose(out Vector3 position, out Quaternion rotation)
		{
			base.Pose(out position, out rotation);
			if (Follow != null) position = Follow.position;
			var pov = GetComponentInChildren<CinemachinePOV>();
			if (pov != null) rotation = Quaternion.Euler(pov.m_VerticalAxis.Value, pov.m_HorizontalAxis.Value, 0f);
		}

		/// <summary>Turns its POV aim, when it has one, by the aim's input axes.</summary>
		internal void UpdateInput(float deltaTime)
		{
			var pov = GetComponentInChildren<CinemachinePOV>();
			if (pov != null) { pov.m_HorizontalAxis.Update(deltaTime); pov.m_VerticalAxis.Update(deltaTime); }
		}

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
		public string m_InputAxisName;

		/// <summary>Turns the value by its input axis at its top speed (degrees a second), as the live camera updates.</summary>
		public void Update(float deltaTime)
		{
			if (string.IsNullOrEmpty(m_InputAxisName)) return;
			Value += Input.GetAxis(m_InputAxisName) * (m_InvertInput ? -1f : 1f) * m_MaxSpeed * deltaTime;
		}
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

	/// <summary>Sits on the real camera and puts it at the live virtual camera's pose each LateUpdate (blends cut at once).</summary>
	public class CinemachineBrain : MonoBehaviour
	{
		public CinemachineBlenderSettings m_CustomBlends;
		public bool m_IgnoreTimeScale;

		void LateUpdate()
		{
			CinemachineVirtualCameraBase live = null;
			foreach (var vc in FindObjectsOfType<CinemachineVirtualCameraBase>())
				if (vc.isActiveAndEnabled && (live == null || vc.Priority > live.Priority || vc.Priority == live.Priority && vc.stamp > live.stamp)) live = vc;
			if (live == null) return;
			(live as CinemachineVirtualCamera)?.UpdateInput(m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
			live.Pose(out var position, out var rotation);
			transform.position = position;
			transform.rotation = rotation;
		}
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
