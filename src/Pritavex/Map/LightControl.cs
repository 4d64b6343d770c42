/*
 * Each frame, sets a light's intensity from a curve over hours of the day. When a box size is set,
 * it also turns the light on or off depending on whether the main camera is inside that box around
 * the light.
 */
using System;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Map
{
	public class LightControl : MonoBehaviour
	{
		[SerializeField]
		private AnimationCurve m_Curve;

		[SerializeField]
		[Range(0f, 24f)]
		public float m_time;

		[SerializeField]
		[Header("Range Settings")]
		private Vector3 m_center;

		/// <summary>
		/// Half-extents of the box: it spans m_center ± m_size on each world axis, so (5, 2, 5)
		/// gives a box 10 by 4 by 10. A zero size turns the box check off.
		/// </summary>
		[SerializeField]
		private Vector3 m_size;

		[SerializeField]
		private bool m_EnableInside;

		[SerializeField]
		private Color m_GizmoColor = new Color(1f, 1f, 0f, 0.5f);

		private Light m_light;

		private void Start()
		{
			m_light = GetComponent<Light>();
		}

		private void Update()
		{
			if ((bool)m_light)
			{
				if (GameManager.IsSaveDataInitialized)
				{
					m_time = Singleton<GameManager>.Instance.CurrentTimeOfDay * 24f;
				}
				if (m_Curve.length > 0)
				{
					// With an empty curve, the intensity is left unchanged.
					m_light.intensity = m_Curve.Evaluate(GlobalParam.GetAdjustedTime(m_time));
				}
				if (!(m_size == Vector3.zero) && Singleton<CamController>.IsInitialized)
				{
					Vector3 position;
					if ((bool)Singleton<CamController>.Instance.Camera)
					{
						Vector3 vector = base.transform.position + m_center;
						position = Singleton<CamController>.Instance.Camera.gameObject.transform.position;
						// Bounds are inclusive and aligned to world axes; the transform's rotation
						// and scale are ignored.
						if (position.x >= vector.x - m_size.x && position.x <= vector.x + m_size.x && position.y >= vector.y - m_size.y && position.y <= vector.y + m_size.y && position.z >= vector.z - m_size.z && position.z <= vector.z + m_size.z)
						{
							m_light.enabled = m_EnableInside;
						}
						else
						{
							m_light.enabled = !m_EnableInside;
						}
					}
				}
			}
		}
	}
}
