/*
 * Builds a runtime NavMesh from the sources collected for m_area, inside a box around a tracked
 * transform. OnEnable registers an empty NavMeshData with NavMesh and OnDisable removes it. When
 * m_buildOnStart is set, Start waits for dungeon generation and calls Refresh(true). AsyncRefresh
 * then runs UpdateNavMesh asynchronously, waits for it, raises m_refreshEvent and sets the flag
 * that IsDone reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using Dogs.Core;

namespace Dogs.Map
{
	/// <summary>
	/// Negative execution order makes this component's callbacks run before scripts that use the
	/// default order of 0.
	/// </summary>
	[DefaultExecutionOrder (-102)]
	public class FieldNavMeshBuilder : MonoBehaviour
	{
		[SerializeField]
		private string m_area = "S";
		[SerializeField]
		private bool m_buildOnStart = false;

		[SerializeField]
		private int m_NavMeshSettingsIndex = 0;

		[SerializeField]
		private Vector3 m_Size = new Vector3 (80.0f, 20.0f, 80.0f);

		[SerializeField]
		private Transform m_Tracked = null;

		private NavMeshData m_NavMesh;
		private AsyncOperation m_Operation;
		private NavMeshDataInstance m_Instance;
		private bool m_done = false;
		public bool BuildOnStart
		{
			get { return m_buildOnStart; }
		}

		public int NavMeshSettingsIndex
		{
			get { return m_NavMeshSettingsIndex; }
		}

		List<NavMeshBuildSource> m_Sources = new List<NavMeshBuildSource> ();

		public bool IsDone ()
		{
			return m_done;
		}

		IEnumerator Start()
		{
			if (m_buildOnStart)
			{
				var dm = FindObjectOfType<DungeonManager>();
				if (dm == null)
				{
					Debug.LogError("DungeonManager not found.");
					yield break;
				}
				yield return new UnityEngine.WaitUntil(()=>
				{
					return dm.IsGenerationCompleted();
				});
				Refresh(true);
				// StartCoroutine runs AsyncRefresh up to its first yield at once, so m_Operation
				// already holds the new operation here.
				yield return m_Operation;
				Debug.Log("NavMesh builded.");
				m_done = true;
			}
		}

		void OnEnable()
		{
			m_NavMesh = new NavMeshData();
			// The returned handle is what OnDisable uses to unregister this data.
			m_Instance = NavMesh.AddNavMeshData(m_NavMesh);
			if (m_Tracked == null)
			{
				m_Tracked = transform;
			}
		}

		void OnDisable()
		{
			m_Instance.Remove();
		}

		void UpdateNavMesh(bool asyncUpdate = false)
		{
			// The same m_Sources list is passed by ref and refilled for m_area before every build.
			NavMeshSourceTag.Collect(ref m_Sources, m_area);

			// NavMeshBuildSettings is a struct, so the overrides below change only this build's
			// copy, not the stored settings.
			var defaultBuildSettings= NavMesh.GetSettingsByIndex(m_NavMeshSettingsIndex);
			var bounds = QuantizedBounds();
			
			// voxelSize is applied only while overrideVoxelSize is true.
			defaultBuildSettings.overrideVoxelSize = true;
			defaultBuildSettings.voxelSize = 0.1f; //NavMeshの分割数

			defaultBuildSettings.agentClimb = 0.5f;		//NavMeshを作る際の投影円柱に合わせて調整する値
			defaultBuildSettings.agentSlope = 80f;		//NavMeshを作る際の投影円柱に合わせて調整する値

			// The async path stores the operation so that AsyncRefresh and Start can yield on it;
			// the sync path blocks until the data is updated.
			if (asyncUpdate)
			{
				m_Operation = NavMeshBuilder.UpdateNavMeshDataAsync(m_NavMesh, defaultBuildSettings, m_Sources, bounds);
			}
			else
			{
				NavMeshBuilder.UpdateNavMeshData(m_NavMesh, defaultBuildSettings, m_Sources, bounds);
			}
		}

		[Serializable]
		public class RefreshEvent : UnityEvent
		{

		}

		[SerializeField]
		private RefreshEvent m_refreshEvent;

		public void Refresh(bool async=false)
		{
			if (async)
			{
				StartCoroutine(AsyncRefresh());
			}
			else
			{
				UpdateNavMesh(false);
				// On the sync path the event fires right after the build; on the async path it
				// fires only after the operation completes.
				m_refreshEvent.Invoke();
				m_done = true;
			}
		}

		IEnumerator AsyncRefresh()
		{
			UpdateNavMesh(true);
			yield return m_Operation;
			m_refreshEvent.Invoke();
			m_done = true;
		}

		static Vector3 Quantize(Vector3 v, Vector3 quant)
		{
			// Snaps each axis down to a multiple of the step: 37 with step 8 gives floor(4.625)=4,
			// so 32; -3 gives floor(-0.375)=-1, so -8.
			float x = quant.x * Mathf.Floor(v.x / quant.x);
			float y = quant.y * Mathf.Floor(v.y / quant.y);
			float z = quant.z * Mathf.Floor(v.z / quant.z);
			return new Vector3(x, y, z);
		}

		Bounds QuantizedBounds()
		{
			// Quantize the bounds to update only when there's a 10% change in size
			var center = m_Tracked ? m_Tracked.position : transform.position;
			// With the default size (80,20,80) the step is (8,2,8), so movements within one step
			// leave the bounds unchanged.
			return new Bounds(Quantize(center, 0.1f * m_Size), m_Size);
		}

	}
}
