/*
 * Controls one field scene and is published through a static Instance. Its Start coroutine waits
 * for save data, then resets cameras, lights, renderers and collision data. RelocateSceneBehaviors
 * moves characters, restores the default camera and records map progress and trophies. It then
 * sets _initialized, fires the queued field-initialized listeners, and waits for every spawner
 * before calling back. Once the map-in event has finished, Update fires pending tutorials and
 * pushes death-meter changes to the HUD. The class also maps a raycast hit to a ground material
 * through per-submesh triangle counts of readable mesh colliders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Pritavex.Battle;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.ScriptEngine;
using Pritavex.UI;
using Pritavex.UI.Hud;

namespace Pritavex.Map
{
	public class FieldController : MonoBehaviour
	{
		/// <summary>
		/// Same value as the default ray length of GetGrandMaterail(Transform, float).
		/// </summary>
		public const float GRAND_CHECK_DISTANCE = 2f;

		private const string EVENT_MAP_IN = "MAP_IN";

		private const string EVENT_MAP_OUT = "MAP_OUT";

		private const float MAP_IN_FADE_DURATION = 2f;

		/// <summary>
		/// Holds whichever controller ran Awake most recently.
		/// </summary>
		private static FieldController _activeInstance;

		[Tooltip("屋外はCollision_BulletとCollision_Field、屋内はそれらに加えてCollision_Wallを基本とする。")]
		[SerializeField]
		private LayerMask _blindEnemySightLayerMask;

		[SerializeField]
		private CinemachineBlenderSettings _cinemachineBlenderSettings;

		[SerializeField]
		private UnityEvent _onFieldInitialized;

		[SerializeField]
		private UnityEvent _onMapInEventFinished;

		[SerializeField]
		private float _navMeshBaseOffset;

		/// <summary>
		/// Captured once in Start, so virtual cameras created later are not reset by
		/// ResetEventCameras.
		/// </summary>
		private List<CinemachineVirtualCameraBase> _eventCameras;

		/// <summary>
		/// Set by the relocation coroutine. Until then Update does nothing and
		/// AddInitializedListener queues listeners instead of calling them.
		/// </summary>
		private bool _initialized;

		private bool _mapInEventFinished;

		private Camera m_camera;

		/// <summary>
		/// One entry per MeshCollider found in all loaded scenes, in the same order. Entries for
		/// unreadable meshes keep a null collider and null arrays.
		/// </summary>
		private CollisionInfo[] m_collisionInfos;

		/// <summary>
		/// Union of the layers of every MeshCollider found.
		/// </summary>
		private int m_collision_layer_mask;

		/// <summary>
		/// The field collision layer, or the bullet collision layer when no mesh collider sits on
		/// the field layer.
		/// </summary>
		private int m_collision_field_mask;

		public static FieldController Instance
		{
			get
			{
				return _activeInstance;
			}
		}

		public LayerMask BlindEnemySightLayerMask
		{
			get
			{
				return _blindEnemySightLayerMask;
			}
		}

		public static bool IsInitialized
		{
			get
			{
				return Instance != null && Instance._initialized;
			}
		}

		public float NavMeshBaseOffset
		{
			get
			{
				return _navMeshBaseOffset;
			}
		}

		/// <summary>
		/// Becomes true only after every spawner has stopped waiting in
		/// RelocateSceneBehaviorsCoroutine.
		/// </summary>
		public bool IsCompletedToSpawnOnFieldInitialized { get; private set; }

		private void Awake()
		{
			_activeInstance = this;
		}

		private IEnumerator Start()
		{
			// Everything below reads save-backed state, such as the death meter and flags.
			yield return new WaitUntil(() => GameManager.IsSaveDataInitialized);
			// Aligns the shown death-meter baseline with the current value, so Update does not
			// display a change that built up before the field loaded.
			Singleton<GameManager>.Instance.UpdateDeathMeterAtLastShow(Singleton<GameManager>.Instance.GetDeathMeter());
			Singleton<CamController>.Instance.SetCinemachineBlenderSettings(_cinemachineBlenderSettings);
			_eventCameras = new List<CinemachineVirtualCameraBase>(UnityEngine.Object.FindObjectsOfType<CinemachineVirtualCameraBase>());
			ResetEventCameras();
			SkyBox skybox = UnityEngine.Object.FindObjectOfType<SkyBox>();
			if (skybox != null)
			{
				// Time of day is a fraction of a day scaled to hours; 0.5 gives 12.
				skybox.m_timeAction = () => Singleton<GameManager>.Instance.CurrentTimeOfDay * 24f;
			}
			m_camera = Singleton<CamController>.Instance.Camera;
			InitCollisionData();
			InitLightObject();
			// Searches the hierarchies of every loaded scene, including inactive objects.
			MeshRenderer[] componentsInAllScene = GetComponentsInAllScene<MeshRenderer>();
			foreach (MeshRenderer meshRenderer in componentsInAllScene)
			{
				meshRenderer.motionVectorGenerationMode = MotionVectorGenerationMode.Camera;
			}
			CinemachineVirtualCamera[] virtualCameras = UnityEngine.Object.FindObjectsOfType<CinemachineVirtualCamera>();
			foreach (CinemachineVirtualCamera cinemachineVirtualCamera in virtualCameras)
			{
				// All virtual cameras drop to priority 0 before ResetToInitialCamera, so no scene
				// camera outranks the initial one.
				cinemachineVirtualCamera.Priority = 0;
			}
			Singleton<CamController>.Instance.ResetToInitialCamera();
			InitPostEffectSettings();
			Light[] lights = UnityEngine.Object.FindObjectsOfType<Light>();
			foreach (Light light in lights)
			{
				// Lights that already affect the Characters layer are extended to the Enemy layer
				// as well.
				if ((light.cullingMask & LayerMask.GetMask("Characters")) != 0)
				{
					light.cullingMask |= LayerMask.GetMask("Enemy");
				}
			}
			PlayMakerGUI[] playMakerGuis = UnityEngine.Object.FindObjectsOfType<PlayMakerGUI>();
			foreach (PlayMakerGUI obj in playMakerGuis)
			{
				UnityEngine.Object.Destroy(obj);
			}
			// In survival mode on the iron base scene, the TARIS character is raised from 0 HP to
			// 1.
			if (Singleton<GameManager>.Instance.SurvivalModeFlag && Singleton<MapJumpManager>.Instance.CurrentSceneName == Const.IRONBASE_SCENE)
			{
				HumanEntity humanEntity = Singleton<GameManager>.Instance.GetHumanEntity(Const.TARIS_PCID);
				if (humanEntity.Hp == 0)
				{
					humanEntity.Hp = 1;
				}
			}
			// OnGmInitialized is empty here and virtual, so only a subclass adds behaviour.
			Singleton<GameManager>.Instance.AddListener(OnGmInitialized);
		}

		private void OnDestroy()
		{
			_eventCameras.Clear();
		}

		protected virtual void OnGmInitialized()
		{
		}

		/// <summary>
		/// Before initialization, listeners are queued and run once when the relocation coroutine
		/// fires and clears the event. After it, they run immediately.
		/// </summary>
		public void AddInitializedListener(UnityAction listener)
		{
			if (!_initialized)
			{
				_onFieldInitialized.AddListener(listener);
			}
			else
			{
				listener();
			}
		}

		/// <summary>
		/// Listeners stay registered after MapInEventFinished invokes them, so a second call fires
		/// them again.
		/// </summary>
		public void AddMapInEventFinishedListener(UnityAction listener)
		{
			if (!_mapInEventFinished)
			{
				_onMapInEventFinished.AddListener(listener);
			}
			else
			{
				listener();
			}
		}

		public void ResetEventCameras()
		{
			foreach (CinemachineVirtualCameraBase eventCamera in _eventCameras)
			{
				eventCamera.Priority = 0;
			}
		}

		/// <summary>
		/// On the iron base scene the free-look camera follows the TARIS human; elsewhere it
		/// follows the player brain.
		/// </summary>
		public void ResetToDefaultCamera(CinemachineVirtualCameraBase.BlendHint? blendHint = null)
		{
			ResetEventCameras();
			GameManager instance = Singleton<GameManager>.Instance;
			if (Singleton<MapJumpManager>.Instance.CurrentSceneName == Const.IRONBASE_SCENE)
			{
				HumanBrain humanBrain = instance.FindHumanGameObject(instance.GetHumanEntity(Const.TARIS_PCID));
				Singleton<CamController>.Instance.ActivateFreeLookCamera(humanBrain, blendHint);
			}
			else
			{
				CharacterBrainBase playerBrain = Singleton<GameManager>.Instance.GetPlayerBrain();
				Singleton<CamController>.Instance.ActivateFreeLookCamera(playerBrain, blendHint);
			}
		}

		public void RelocateSceneBehaviors(UnityAction completed = null)
		{
			Singleton<GameManager>.Instance.AutoUpdateLeader();
			StartCoroutine(RelocateSceneBehaviorsCoroutine(completed));
		}

		private IEnumerator RelocateSceneBehaviorsCoroutine(UnityAction completed)
		{
			Singleton<GameManager>.Instance.AutoUpdateLeader();
			// The camera is reset only after RelocateAll completes, so it attaches to characters
			// at their new positions.
			yield return Singleton<GameManager>.Instance.RelocateAll();
			ResetToDefaultCamera(null);
			Singleton<CamController>.Instance.Recenter(smoothing: false);
			Singleton<GameManager>.Instance.RecordReachedMap(Singleton<MapJumpManager>.Instance.CurrentSceneName);
			Singleton<MiniMapController>.Instance.SetMiniMap(Singleton<MapJumpManager>.Instance.CurrentSceneName);
			// Unlocks scene-specific trophies.
			switch (Singleton<MapJumpManager>.Instance.CurrentSceneName)
			{
			case "D01":
				Singleton<GameManager>.Instance.UnlockTrophy("MMXR_KRI33ZNV");
				break;
			case "Z03":
				Singleton<GameManager>.Instance.UnlockTrophy("MMXR_YXNZX3DJ");
				break;
			case "Z06":
				Singleton<GameManager>.Instance.UnlockTrophy("MMXR_7U47U61H");
				break;
			}
			// Unlocks a trophy once every distinct scene in the travel-point master has been
			// reached; an empty list also satisfies All.
			if (Singleton<MasterManager>.Instance.TravelPoint.List.Select((MmTravelPoint.Param x) => x.SceneName).Distinct().All((string x) => Singleton<GameManager>.Instance.IsReachedMap(x)))
			{
				Singleton<GameManager>.Instance.UnlockTrophy("MMXR_SEW28BJQ");
			}
			// The flag is set before invoking, so a listener that registers another listener
			// during Invoke gets it called immediately; the event is cleared afterwards so nothing
			// fires twice.
			_initialized = true;
			_onFieldInitialized.Invoke();
			_onFieldInitialized.RemoveAllListeners();
			// Spawners are checked in order, yielding a frame at a time while one is still
			// waiting; null entries are skipped and Count is re-read on each pass.
			for (int i = 0; i < SpawnerBase.Spawners.Count; i++)
			{
				SpawnerBase spawner = SpawnerBase.Spawners[i];
				if (spawner != null)
				{
					while (spawner.IsWaitingSpawnProcess())
					{
						yield return null;
					}
				}
			}
			IsCompletedToSpawnOnFieldInitialized = true;
			completed?.Invoke();
		}

		public void CallMapOutEvent(UnityAction accept, UnityAction cancel)
		{
			Singleton<EventScriptEngine>.Instance.Call(base.gameObject, "MAP_OUT", delegate(int returnValue)
			{
				// A negative script result cancels; zero or above accepts.
				if (Convert.ToInt32(returnValue) < 0)
				{
					cancel();
				}
				else
				{
					accept();
				}
			});
		}

		public void CallMapInEvent(UnityAction completed)
		{
			Singleton<EventScriptEngine>.Instance.Call(base.gameObject, "MAP_IN", delegate(int returnValue)
			{
				// The fade-in happens only for a non-negative result, but completed is always
				// called.
				if (Convert.ToInt32(returnValue) >= 0)
				{
					Singleton<FadeSystem>.Instance.FadeIn(2f);
				}
				completed();
			});
		}

		public void MapInEventFinished()
		{
			_mapInEventFinished = true;
			_onMapInEventFinished.Invoke();
			Singleton<FadeSystem>.Instance.FadeIn(2f);
			Singleton<QuestMarkerManager>.Instance?.Refresh();
		}

		private void Update()
		{
			if (!_initialized)
			{
				return;
			}
			// Tutorials fire only when the map-in event is done and input, time, battle and aiming
			// are all free. The else-if chains let at most one tutorial fire per frame.
			if (_mapInEventFinished && !Singleton<GameManager>.Instance.IsUserControlLocked && !TimeManager.SystemTime.IsStopped && !TimeManager.InGameTime.IsStopped && !BattleManager.IsInWar && !BattleManager.IsAnyoneActioning() && AimView.IsOpenable)
			{
				// A positive iron-base relation flag selects the four-tutorial chain; otherwise
				// only the target-line tutorial is checked.
				if (Singleton<GameManager>.Instance.GetIntegerFlag(Const.IRONBASE_RELATION) > 0)
				{
					if (TriggerOnNeutral("SF_TUTORIAL_EVENT_0090_0010", ignoreIronbase: false))
					{
						Singleton<SystemScriptManager>.Instance.FirstNephtech();
					}
					else if (TriggerOnNeutral("SF_TUTORIAL_EVENT_0060_0010", ignoreIronbase: true))
					{
						Singleton<SystemScriptManager>.Instance.LessSpTutorial();
					}
					else if (TriggerOnNeutral("SF_TUTORIAL_EVENT_0070_0010", ignoreIronbase: true))
					{
						Singleton<SystemScriptManager>.Instance.LessBulletsTutorial();
					}
					else if (TriggerOnNeutral("SF_TUTORIAL_EVENT_0080_0010", ignoreIronbase: true))
					{
						Singleton<SystemScriptManager>.Instance.VehicleBrokenTutorial();
					}
				}
				else if (TriggerOnNeutral("SF_TUTORIAL_TARGETLINE", ignoreIronbase: true))
				{
					Singleton<SystemScriptManager>.Instance.FirstCaution();
				}
			}
			// Shows death-meter changes in steps of at least 3. With a last shown value of 10, a
			// current 12 shows nothing. A current 13 calls SetDeathMeter(3, 10) and moves the
			// baseline to 13.
			float deathMeterChange = Singleton<GameManager>.Instance.GetDeathMeter() - Singleton<GameManager>.Instance.GetDeathMeterAtLastShow();
			if (Mathf.Abs(deathMeterChange) >= 3f)
			{
				// The int casts truncate; a change of 3.7 is shown as 3.
				Singleton<DeathMeterController>.Instance.SetDeathMeter((int)deathMeterChange, (int)Singleton<GameManager>.Instance.GetDeathMeterAtLastShow());
				Singleton<GameManager>.Instance.UpdateDeathMeterAtLastShow(Singleton<GameManager>.Instance.GetDeathMeter());
			}
		}

		/// <summary>
		/// Flag value 1 means pending. It fires by returning true and setting the flag to 2. With
		/// ignoreIronbase on scene "IB", the flag is reset to 0 and false is returned instead. Any
		/// other value returns false and leaves the flag alone.
		/// </summary>
		private bool TriggerOnNeutral(string flagId, bool ignoreIronbase)
		{
			if (Singleton<GameManager>.Instance.GetIntegerFlag(flagId) == 1)
			{
				if (!ignoreIronbase || Singleton<MapJumpManager>.Instance.CurrentSceneName != "IB")
				{
					Singleton<GameManager>.Instance.SetFlag(flagId, 2);
					return true;
				}
				Singleton<GameManager>.Instance.SetFlag(flagId, 0);
			}
			return false;
		}

		/// <summary>
		/// Collects components of type T from every root object's hierarchy; inactive objects are
		/// included by default.
		/// </summary>
		public static T[] GetComponentsInScene<T>(Scene scene, bool includeInactive = true)
		{
			GameObject[] rootGameObjects = scene.GetRootGameObjects();
			List<T> components = new List<T>();
			GameObject[] array = rootGameObjects;
			foreach (GameObject gameObject in array)
			{
				T[] componentsInChildren = gameObject.GetComponentsInChildren<T>(includeInactive);
				components.AddRange(componentsInChildren);
			}
			return components.ToArray();
		}

		public static T[] GetComponentsInAllScene<T>(bool includeInactive = true)
		{
			List<T> components = new List<T>();
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				T[] componentsInScene = GetComponentsInScene<T>(SceneManager.GetSceneAt(i), includeInactive);
				components.AddRange(componentsInScene);
			}
			return components.ToArray();
		}

		private void InitLightObject()
		{
			// Clears the "UI 3D" layer from every light's culling mask in all loaded scenes.
			int mask = LayerMask.GetMask("UI 3D");
			Light[] componentsInAllScene = GetComponentsInAllScene<Light>();
			foreach (Light light in componentsInAllScene)
			{
				int cullingMask = light.cullingMask;
				cullingMask &= ~mask;
				light.cullingMask = cullingMask;
			}
		}

		/// <summary>
		/// Collects the layers of all mesh colliders. For readable meshes it also stores each
		/// submesh's index count and the renderer's materials, which GetGrandMaterail uses to turn
		/// a hit triangle into a material.
		/// </summary>
		private void InitCollisionData()
		{
			int mask = LayerMask.GetMask(Const.FIELD_COLLISION);
			int mask2 = LayerMask.GetMask(Const.BULLET_COLLISION);
			m_collision_layer_mask = 0;
			m_collision_field_mask = mask;
			MeshCollider[] componentsInAllScene = GetComponentsInAllScene<MeshCollider>();
			if (componentsInAllScene != null)
			{
				m_collisionInfos = new CollisionInfo[componentsInAllScene.Length];
				for (int i = 0; i < componentsInAllScene.Length; i++)
				{
					m_collision_layer_mask |= 1 << componentsInAllScene[i].gameObject.layer;
					CollisionInfo collisionInfo = new CollisionInfo();
					Mesh sharedMesh = componentsInAllScene[i].sharedMesh;
					if (sharedMesh != null && sharedMesh.isReadable)
					{
						collisionInfo.m_collider = componentsInAllScene[i];
						collisionInfo.m_materials = collisionInfo.m_collider.GetComponentInChildren<MeshRenderer>().sharedMaterials;
						collisionInfo.m_triangles = new int[sharedMesh.subMeshCount];
						for (int j = 0; j < sharedMesh.subMeshCount; j++)
						{
							// GetTriangles returns indices, three per triangle, so these are index
							// counts rather than triangle counts.
							collisionInfo.m_triangles[j] = sharedMesh.GetTriangles(j).Length;
						}
					}
					m_collisionInfos[i] = collisionInfo;
				}
			}
			if ((m_collision_layer_mask & mask) == 0)
			{
				m_collision_field_mask = mask2;
			}
		}

		public int GetFiledCollisionLayerMask()
		{
			return m_collision_field_mask;
		}

		/// <summary>
		/// Finds the hit collider's entry and converts triangleIndex to an index offset. It then
		/// subtracts submesh index counts until the offset falls inside submesh i. With counts [30,
		/// 60] and triangleIndex 12, offset 36 passes 30, leaving 6, so i is 1. A non-mesh collider
		/// casts to null and can only match an unreadable-mesh entry, whose null m_triangles yields
		/// NONE.
		/// </summary>
		public GrandMaterial GetGrandMaterail(RaycastHit hit)
		{
			GrandMaterial result = GrandMaterial.NONE;
			if (m_collisionInfos != null)
			{
				MeshCollider meshCollider = hit.collider as MeshCollider;
				CollisionInfo collisionInfo = null;
				for (int j = 0; j < m_collisionInfos.Length; j++)
				{
					if (m_collisionInfos[j] != null && m_collisionInfos[j].m_collider == meshCollider)
					{
						collisionInfo = m_collisionInfos[j];
						break;
					}
				}
				if (collisionInfo != null && collisionInfo.m_triangles != null)
				{
					int vertexIndex = hit.triangleIndex * 3;
					int i;
					for (i = 0; i < collisionInfo.m_triangles.Length && collisionInfo.m_triangles[i] <= vertexIndex; i++)
					{
						vertexIndex -= collisionInfo.m_triangles[i];
					}
					Material material = collisionInfo.m_materials[i];
					if (material != null)
					{
						switch (material.name)
						{
						// "col_tama" gives NONE silently; an unrecognized name logs an error and
						// also falls through to NONE.
						case "col_tama":
							return result;
						case "col_debris":
							return GrandMaterial.DEBRIS;
						case "col_iron":
							return GrandMaterial.METAL;
						case "col_sand":
							return GrandMaterial.SAND;
						case "col_soil":
							return GrandMaterial.SOIL;
						case "col_stone":
							return GrandMaterial.STONE;
						case "col_water":
							return GrandMaterial.WATER;
						case "col_Carpet":
							return GrandMaterial.CARPET;
						default:
							Debug.LogError("Collision Material Error:" + material.name);
							break;
						}
					}
				}
			}
			return result;
		}

		public GrandMaterial GetGrandMaterail(Transform t, float distance = 2f)
		{
			RaycastHit hit;
			// The ray starts one unit above t along its up axis and points down; with the default
			// distance of 2 it reaches one unit below t.
			if (Physics.Raycast(t.position + t.up, -t.up, out hit, distance, GetFiledCollisionLayerMask()))
			{
				return GetGrandMaterail(hit);
			}
			return GrandMaterial.NONE;
		}

		public bool IsNearCamera(Vector3 pos)
		{
			// Uses the camera cached in Start, with a fixed threshold of 60 units.
			return Vector3.Distance(m_camera.transform.position, pos) < 60f;
		}

		public static void DisableAmbientOcclusion()
		{
			// Looks up the object tagged "PostProcessingVolume" and switches ambient occlusion off
			// in its shared profile.
			PostProcessVolume component = GameObject.FindWithTag("PostProcessingVolume").GetComponent<PostProcessVolume>();
			if (component != null)
			{
				component.profile.GetSetting<AmbientOcclusion>().enabled.Override(value: false);
			}
		}

		/// <summary>
		/// Returns false when forceNormal is set or the current scene is missing from the map
		/// master; otherwise it returns the entry's DungeonCamera flag.
		/// </summary>
		public static bool IsDungeon(bool forceNormal = false)
		{
			MmMap.Param param = null;
			try
			{
				param = Singleton<MasterManager>.Instance.Map.Find(Singleton<MapJumpManager>.Instance.CurrentSceneName);
			}
			catch (IdNotFoundException)
			{
			}
			return !forceNormal && param != null && param.DungeonCamera;
		}

		public static void InitPostEffectSettings()
		{
		}

		/// <summary>
		/// Per-collider data for ground-material lookup: the collider, the index count per submesh
		/// and the renderer's materials in submesh order.
		/// </summary>
		private class CollisionInfo
		{
			public MeshCollider m_collider;

			public int[] m_triangles;

			public Material[] m_materials;
		}
	}
}
