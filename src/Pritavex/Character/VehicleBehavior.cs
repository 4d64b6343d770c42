/*
 * Runs a vehicle built on a Rigidbody and wheel colliders. Initialize caches sibling components,
 * the mount list and the roller helpers, and it must run before the frame callbacks because most
 * cached references start null. Move turns steering and accel into motor and brake torque for each
 * wheel. Update handles camera fading, overturn recovery, speed capping, ground-based smoke and
 * trails, spotlights, damage visuals and turret sound, while LateUpdate sends engine sound
 * parameters and aims the turret. Weapon models are swapped by coroutines that empty the other
 * mount kinds at each slot index before loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Master;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Character
{
	/// <summary>
	/// Vehicle behavior sort of.
	/// </summary>
	[RequireComponent(typeof(Rigidbody))]
	[DisallowMultipleComponent]
	[SelectionBase]
	public class VehicleBehavior : MonoBehaviour
	{
		[Header("Model Setup")]
		[SerializeField] private Animator _animator;
		[SerializeField] private Collider _cameraOverlapCollider;
		[SerializeField] private GameObject _spotlightPrefab;
		/// <summary>
		/// These names and the two material arrays are handed as-is to every
		/// VehicleMaterialController made here, both for the body and for each loaded weapon.
		/// </summary>
		[SerializeField] private string[] _bodyMaterialNames;
		[SerializeField] private Material[] _monochromeMaterials;
		[SerializeField] private Material[] _camouflageMaterials;
		/// <summary>
		/// Three parallel mount arrays indexed by weapon slot; the slot loops run indices 0 to 4,
		/// so each array needs at least five entries, and weapon type CANNON, MACHINE_GUN or SE
		/// picks which array holds that slot's weapon.
		/// </summary>
		[SerializeField] protected VehicleMountBehavior[] _cMounts;
		[SerializeField] protected VehicleMountBehavior[] _mMounts;
		[SerializeField] protected VehicleMountBehavior[] _sMounts;
		/// <summary>
		/// UpdateTiles shows a count of these in proportion to Sp/SpMax and hides the rest.
		/// </summary>
		[SerializeField] protected GameObject[] _tiles;
		/// <summary>
		/// When not null and outside menu mode, Initialize wraps each side's roller transforms in a
		/// Rollers helper that keeps them on the ground.
		/// </summary>
		[SerializeField] protected Transform[] m_left_rollers;
		[SerializeField] protected Transform[] m_right_rollers;
		[SerializeField] protected Material m_scroll_material_L;
		[SerializeField] protected Material m_scroll_material_R;
		[SerializeField][Range(-1.0f, 1.0f)] private float m_wheel_angle = 0.0f;
		/// <summary>
		/// Turns CurrentSpeed into the roller angle step per frame; at CurrentSpeed 20 and 0.001
		/// the angle grows by 0.02 each frame.
		/// </summary>
		[SerializeField] private float m_angle_factor = 0.001f;
		[SerializeField] protected float m_wheel_radius = 0.75f;
		/// <summary>
		/// Trail points are lifted this far along the ground normal.
		/// </summary>
		[SerializeField] private float m_trail_offset = 0.01f;

		[Header("Trail Setup")]
		[SerializeField] private TrailType m_trailType = TrailType.Trail_A;
		[SerializeField] private Material m_trail_material;
		[SerializeField] private float m_trail_width = 0.3f;
		[SerializeField] private float m_trail_time = 1.0f;

		[Header("Physics Setup")]
		[SerializeField] private WheelCollider[] m_WheelColliders = new WheelCollider[6];
		[SerializeField] private float m_MaxTorque = 8000f;
		[SerializeField] private float m_BrakeTorque = 50000f;
		/// <summary>
		/// Initialize overwrites this with the entity's master Speed, so the Inspector value only
		/// holds before that call.
		/// </summary>
		[SerializeField] private float m_Topspeed = 60f;
		/// <summary>
		/// AddDownForce multiplies this by velocity magnitude.
		/// </summary>
		[SerializeField] private float m_Downforce = 1000f;
		[SerializeField] private Vector3 m_CentreOfMassOffset;
		/// <summary>
		/// Each Move call lets currentSteering advance by steering times delta time times this
		/// rate.
		/// </summary>
		[SerializeField] private float m_SteeringReactionRate = 1.0f;
		/// <summary>
		/// Caps steering magnitude when Move is not doing a neutral turn.
		/// </summary>
		[SerializeField] private float m_NormalMaxSteering = 0.5f;
		/// <summary>
		/// Move writes this stiffness or the neutral-turn one into every wheel's sideways friction,
		/// depending on the mode.
		/// </summary>
		[SerializeField] private float m_NormalSidewayFrictionStiffness = 3.0f;
		[SerializeField] private float m_NeutralTurnSidewayFrictionStiffness = 1.5f;
		/// <summary>
		/// Rebuilt by each ReplaceAllWeaponBehavior; Update forwards dirt to these controllers and
		/// Repaint forwards repainting.
		/// </summary>
		[NonSerialized]
		private List<VehicleMaterialController> _weaponMaterialControllers = new List<VehicleMaterialController>();

		/// <summary>
		/// A non-empty list is the "lights on" state; TurnOnSpotlight and TurnOffSpotlight check
		/// its count to avoid repeating work.
		/// </summary>
		[NonSerialized]
		private List<GameObject> _spotlights = new List<GameObject>();

		/// <summary>
		/// Loop and trigger effects spawned for damage, kept so RemoveBreakEffects can stop them.
		/// </summary>
		[NonSerialized]
		private List<GameObject> _breakEffects = new List<GameObject>();

		[Header("FlashLight Emission Setup")]
		[SerializeField] [Range(0f, 1f)] private float _lightEmissionPower = 0.4f;
		[SerializeField] [Range(0f, 1f)] private float _lightEmissionBasePower = 1.0f;
		/// <summary>
		/// AUTO defers to the map's flashlight control; ON and OFF are applied directly.
		/// </summary>
		[SerializeField] private HumanBehavior.FlashLightSwitch _flashLightSwitch;

		[SerializeField] private bool _dead;

		[SerializeField]
		private Transform _turretRoot;

		/// <summary>
		/// Transform of the selected weapon's mount; when it is null, aiming and GetTurretVector
		/// use _turretRoot.
		/// </summary>
		private Transform _turretSelect = null;

		/// <summary>
		/// Last measured angle in degrees between the aiming heading and the target; IsTurretTurn
		/// treats anything over 2 as still turning.
		/// </summary>
		private float _turretRotate = 0f;

		/// <summary>
		/// Number of RotateTurret target passes left before _turretRotate is overwritten by a
		/// measurement.
		/// </summary>
		private int _turretRotateWait = 0;

		/// <summary>
		/// True while the barrel loop sound plays, so start and stop events are posted once for
		/// each change.
		/// </summary>
		private bool m_turret_se = false;

		/// <summary>
		/// True while the Senkai sound plays; Move starts and stops it, and StopAllSE stops it.
		/// </summary>
		private bool m_senkai_se = false;

		/// <summary>
		/// Turret local rotation from the previous Update; a difference means the turret moved
		/// during this frame.
		/// </summary>
		private Quaternion _turretRotateOld;

		/// <summary>
		/// Loaded asynchronously by Initialize and null until the load callback runs.
		/// </summary>
		private GameObject _tileEffectPrefab;

		[NonSerialized]
		private Rigidbody _rigidbody;

		[NonSerialized]
		private UnityEngine.AI.NavMeshAgent _navMeshAgent;

		[NonSerialized]
		private UnityEngine.AI.NavMeshObstacle _navMeshObstacle;

		[NonSerialized]
		private CharacterDitherFade _ditherFade;

		[NonSerialized]
		private VehicleBrain _vehicleBrain;

		[NonSerialized]
		private VehicleBattleBrain _battleBrain;

		[NonSerialized]
		private VehicleFxController _fx;

		[NonSerialized]
		private VehicleMaterialController _materialController;

		[NonSerialized]
		private List<VehicleMountBehavior> _mounts;

		[NonSerialized]
		private MmMap.FlashlightControl _flashlightControl;

		public Transform Turret
		{
			get { return _turretRoot; }
		}

		public VehicleMountBehavior[] CMounts
		{
			get { return _cMounts; }
		}

		public VehicleMountBehavior[] MMounts
		{
			get { return _mMounts; }
		}

		public VehicleMountBehavior[] SMounts
		{
			get { return _sMounts; }
		}

		public bool IsDead
		{
			get { return _dead; }
			set { _dead = value; }
		}

		public HumanBehavior.FlashLightSwitch FlashLight
		{
			get { return _flashLightSwitch; }
			set { _flashLightSwitch = value; }
		}

		/// <summary>
		/// Initialize this instance.
		/// </summary>
		public void Initialize(bool buse_in_menu)
		{
			// Combined in cannon, machine-gun, S order; FindWeaponBehavior and SetTurret search
			// this list.
			_mounts = new List<VehicleMountBehavior>();
			_mounts.AddRange(_cMounts);
			_mounts.AddRange(_mMounts);
			_mounts.AddRange(_sMounts);
			// VehicleBrain, VehicleBattleBrain and CharacterDitherFade are used below without null
			// checks, so they must sit on this GameObject.
			_rigidbody = GetComponent<Rigidbody>();
			_navMeshAgent = GetComponent<UnityEngine.AI.NavMeshAgent>();
			_navMeshObstacle = GetComponent<UnityEngine.AI.NavMeshObstacle>();
			_ditherFade = GetComponent<CharacterDitherFade>();
			_vehicleBrain = GetComponent<VehicleBrain>();
			_battleBrain = GetComponent<VehicleBattleBrain>();
			_fx = GetComponent<VehicleFxController>();
			VehicleEntity entity = _vehicleBrain.GetEntity();
			m_Topspeed = _vehicleBrain.GetEntity().MasterData.Speed;

			_turretRotateOld = _turretRoot.localRotation;
			// Every axis is set to float.MaxValue so the first distance test in Update exceeds 2
			// and samples the ground material at once.
			m_prev_pos = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			m_grand_mtl = Map.GrandMaterial.NONE;
			// Menu mode creates no Rollers, so Update skips roller animation and trails.
			if (!buse_in_menu)
			{
				SkinnedMeshRenderer[] mrs = this.GetComponentsInChildren<SkinnedMeshRenderer>();
				if (m_left_rollers != null)
				{
					// Passes the renderer's own material instance that matches the template, so UV
					// scrolling affects only this vehicle.
					m_rollers_L = new Rollers(m_left_rollers, find_scroll_material(mrs, m_scroll_material_L), m_trailType);
				}
				if (m_right_rollers != null)
				{
					m_rollers_R = new Rollers(m_right_rollers, find_scroll_material(mrs, m_scroll_material_R), m_trailType);
				}
			}
			AssetUtils.LoadAsset<GameObject>("FX_VS_Damage_Tile_01", (prefab) =>
			{
				// The loaded prefab is deactivated so each copy made in UpdateTiles starts
				// inactive until its colors are set.
				prefab.SetActive(false);
				_tileEffectPrefab = prefab;
			});

			// The flashlight rule comes from the map entry for the current scene and feeds the
			// AUTO case of UpdateSpotlight.
			var param = MasterManager.Instance.Map.Find(MapJumpManager.Instance.CurrentSceneName);
			_flashlightControl = param.Flashlight;

			_materialController = gameObject.AddComponent<VehicleMaterialController>();
			_materialController.Initialize(entity, _bodyMaterialNames, _monochromeMaterials, _camouflageMaterials);

			_ditherFade.Initialize();

			// OnBeHit arms tile scattering for the next UpdateTiles.
			_battleBrain.AddBeHitListener(OnBeHit);

			_initialized = true;
		}

		private void StartMoveSmoke()
		{
			// The early return keeps at most one smoke effect per vehicle.
			if (m_tank_move_smoke != null)
			{
				return;
			}
			GameObject obj = GameObject.Instantiate(GlobalParam.GetTankMoveEffect());
			m_tank_move_smoke = obj.AddComponent<Effect.FX_ParticleCtrl>();
			obj.transform.parent = this.gameObject.transform;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localRotation = Quaternion.identity;
			obj.transform.localScale = Vector3.one;
			m_tank_move_smoke.Play();
		}

		private void StopMoveSmoke()
		{
			// Clearing the reference after Stop lets StartMoveSmoke create a fresh effect next
			// time.
			if (m_tank_move_smoke != null)
			{
				m_tank_move_smoke.Stop();
				m_tank_move_smoke = null;
			}
		}

		private void update_roller(Rollers rollers, WheelCollider wheel)
		{
			// CurrentSpeed has no sign, so the wheel rpm sign supplies the direction, and 0 rpm
			// gives no roller motion.
			float sign = wheel.rpm == 0.0f ? 0.0f : Mathf.Sign(wheel.rpm);
			// At CurrentSpeed 30, negative rpm and factor 0.001, angle_spd is -0.03.
			float angle_spd = CurrentSpeed * sign * m_angle_factor;
			// The previous direction is kept; an rpm of exactly 0 leaves m_back unchanged.
			bool back = rollers.m_back;
			if (wheel.rpm > 0.0f)
			{
				rollers.m_back = false;
			}

			if (wheel.rpm < 0.0f)
			{
				rollers.m_back = true;
			}

			// Trail orientation depends on m_back, so a change of direction fades out the current
			// trails and new ones start below.
			if (back != rollers.m_back)
			{
				if (rollers.m_trail != null)
				{
					rollers.m_trail.FadeOut();
					rollers.m_trail = null;
				}

				if (rollers.m_trail2 != null)
				{
					rollers.m_trail2.FadeOut();
					rollers.m_trail2 = null;
				}
			}

			// Trails are created only while m_enable_trail is set, which Update does on SAND near
			// the camera.
			if (m_enable_trail && m_trail_material != null)
			{
				if (rollers.m_trail == null)
				{
					rollers.m_trail = VehicleTrailMesh.Create(name + "_trail", m_trail_material, m_trail_width, m_trail_time, 256);
				}

				if (m_trailType == TrailType.Trail_B && rollers.m_trail2 == null)
				{
					rollers.m_trail2 = VehicleTrailMesh.Create(name + "_trail2", m_trail_material, m_trail_width, m_trail_time, 256);
				}
			}

			rollers.Update(angle_spd, m_wheel_radius, this.transform, m_trail_offset, _rigidbody.velocity);
		}

		private bool IsTakayku()
		{
			return m_trailType == TrailType.Trail_C;
		}

		private void UpdateTakyaku(WheelCollider wheel)
		{
			// Nothing is checked during a transition, so triggers don't pile up while a state
			// change is in progress.
			if (!_animator.IsInTransition(0))
			{
				var state = _animator.GetCurrentAnimatorStateInfo(0);
				var sign = Mathf.Sign(wheel.rpm);
				float turn = 0f;
				if (_turretRotateOld != _turretRoot.localRotation)
				{
					// Yaw the turret moved since the last Update, folded into 0 to 180; a raw
					// value of 350 becomes 10.
					turn = (Quaternion.Inverse(_turretRoot.localRotation) * _turretRotateOld).eulerAngles.y;
					if (turn > 180f)
					{
						turn = 360f - turn;
					}
				}

				// Lerp clamps, so the speed multiplier runs from 0.5 when stopped to 1.0 at
				// m_Topspeed; the rpm sign plays the walk backward when reversing.
				var rate = Mathf.Lerp(0.5f, 1.0f, CurrentSpeed / m_Topspeed);
				_animator.SetFloat("WalkAnimationSpeedMultiplier", rate * sign);

				// _walk returns to Idle below speed 2, _turn returns to Idle under 1 degree of
				// turret motion, and Default starts Walk above speed 2, otherwise Turn above 1
				// degree.
				if (state.IsName("_walk"))
				{
					if (CurrentSpeed < 2f)
					{
						_animator.SetTrigger("Idle");
					}
				}
				else if (state.IsName("_turn"))
				{
					if (turn < 1f)
					{
						_animator.SetTrigger("Idle");
					}
				}
				else if (state.IsName("Default"))
				{
					if (CurrentSpeed > 2f)
					{
						_animator.SetTrigger("Walk");
					}
					else if (turn > 1f)
					{
						_animator.SetTrigger("Turn");
					}
				}
			}
		}

		public void OpenHatch()
		{
			// A fade time of zero switches to the hatch state immediately.
			_animator.CrossFadeInFixedTime("_hatch_open", 0.0f);
		}

		public void CloseHatch()
		{
			_animator.CrossFadeInFixedTime("_hatch_close", 0.0f);
		}

		private void SetSpotlight(int index)
		{
			try
			{
				// The locator name is formatted with two digits, so index 1 looks for
				// "__LIGHT_01"; an ArgumentException from this block is swallowed and that index
				// simply gets no light.
				var parent = LocatorFinder.Find(gameObject, string.Format("__LIGHT_{0:00}", index), true);

				var spotlight = GameObject.Instantiate(_spotlightPrefab, parent);
				if (index == 0)
				{
					// Only the light at index 0 is restricted to the Field layer.
					spotlight.GetComponent<Light>().cullingMask = 1 << LayerMask.NameToLayer("Field");
				}

				_spotlights.Add(spotlight);
			}
			catch (ArgumentException)
			{
			}
		}

		private void UpdateSpotlight(bool requestOff)
		{
			if (_spotlightPrefab != null)
			{
				// requestOff or a non-zero F_FORCE_FLASHLIGHT_OFF flag forces the OFF branch
				// whatever the switch says.
				var switch_ = requestOff || GameManager.Instance.GetIntegerFlag("F_FORCE_FLASHLIGHT_OFF") != 0 ? HumanBehavior.FlashLightSwitch.OFF : _flashLightSwitch;
				switch (switch_)
				{
				    case HumanBehavior.FlashLightSwitch.AUTO:
					    {
						    var control = requestOff ? MmMap.FlashlightControl.NEVER : _flashlightControl;
						    switch (control)
						    {
						        // DEFAULT follows the game's night-time state, ALWAYS keeps the
						        // lights on, and NEVER keeps them off.
						        case MmMap.FlashlightControl.DEFAULT:
							        if (GameManager.Instance.IsNightTime)
							        {
								        TurnOnSpotlight();
							        }
							        else
							        {
								        TurnOffSpotlight();
							        }
							        break;
						        case MmMap.FlashlightControl.ALWAYS:
							        TurnOnSpotlight();
							        break;
						        case MmMap.FlashlightControl.NEVER:
							        TurnOffSpotlight();
							        break;
						    }
					    }
					    break;

				    case HumanBehavior.FlashLightSwitch.ON:
					    TurnOnSpotlight();
					    break;

				    case HumanBehavior.FlashLightSwitch.OFF:
					    TurnOffSpotlight();
					    break;
				}
			}
		}

		private void TurnOnSpotlight()
		{
			// The count guard makes the per-frame call cheap once the lights exist; two light
			// locators are tried.
			if (_spotlights.Count == 0)
			{
				for (var i = 0; i < 2; i++)
				{
					SetSpotlight(i);
				}

				// Renderer.materials hands back instance materials, so the edited array is written
				// back afterward.
				var materials = _lightEmissionBody.materials;
				foreach (var material in materials)
				{
					if (material.HasProperty(Const.EMISSION_POWER_PROPERTY_NAME))
					{
						material.SetFloat(Const.EMISSION_POWER_PROPERTY_NAME, _lightEmissionPower);
					}

					if (material.HasProperty(Const.EMISSION_BASE_POWER_PROPERTY_NAME))
					{
						material.SetFloat(Const.EMISSION_BASE_POWER_PROPERTY_NAME, _lightEmissionBasePower);
					}
				}

				_lightEmissionBody.materials = materials;
			}
		}

		private void TurnOffSpotlight()
		{
			// Destroys every spotlight and zeroes both emission values, the reverse of
			// TurnOnSpotlight.
			if (_spotlights.Count > 0)
			{
				foreach (var spotlight in _spotlights)
				{
					Destroy(spotlight);
				}
				_spotlights.Clear();

				var materials = _lightEmissionBody.materials;
				foreach (var material in materials)
				{
					if (material.HasProperty(Const.EMISSION_POWER_PROPERTY_NAME))
					{
						material.SetFloat(Const.EMISSION_POWER_PROPERTY_NAME, 0f);
					}

					if (material.HasProperty(Const.EMISSION_BASE_POWER_PROPERTY_NAME))
					{
						material.SetFloat(Const.EMISSION_BASE_POWER_PROPERTY_NAME, 0f);
					}
				}

				_lightEmissionBody.materials = materials;
			}
		}

		private void StopWhileNoDriver()
		{
			// With no driver, horizontal motion and spin are cancelled but vertical velocity is
			// kept so gravity still acts.
			if (_vehicleBrain.GetEntity().GetDriver() == null)
			{
				_rigidbody.velocity = new Vector3(0f, _rigidbody.velocity.y, 0f);
				_tmpStopWhileNoDriver.Set(0f, _rigidbody.velocity.y, 0f);
				_rigidbody.velocity = _tmpStopWhileNoDriver;
				_rigidbody.angularVelocity = Vector3.zero;
			}
		}

		private void CounterOverturn()
		{
			// The vehicle counts as overturned when pitch or roll lies between 50 and 310 degrees;
			// upright time resets the counter.
			if (CheckOverturned(transform.rotation.eulerAngles.x) || CheckOverturned(transform.rotation.eulerAngles.z))
			{
				// After more than 3 seconds overturned it tries an upright pose at the current
				// yaw, ignoring its own GameObject and the NavMesh, and falls back to
				// RepopOnOutNavMesh.
				_overturned += TimeManager.SystemTime.DeltaTime;
				if (_overturned > 3f)
				{
					_overturned = 0f;

					if (VehicleBehavior.BoxCast(transform.position, transform.rotation.eulerAngles.y, out var pos, out var rot, gameObject, true))
					{
						transform.position = pos;
						transform.rotation = rot;
					}
					else
					{
						RepopOnOutNavMesh();
					}
				}
			}
			else
			{
				_overturned = 0f;
			}
		}

		private bool CheckOverturned(float r)
		{
			var abs = Mathf.Abs(r);
			// Euler angles run from 0 to 360, so 45 gives false, 90 gives true, and 320 (a tilt of
			// -40) gives false.
			return 50f < abs && abs < 310f;
		}

		private void RepopOnOutNavMesh()
		{
			Utils.FindSafePositionForVehicle(out var pos, out var rot, transform.position, transform.rotation.y);
			transform.position = pos;
			transform.rotation = rot;
		}

		private void Update ()
		{
			// Bounds are read only while the collider is enabled; otherwise the last values are
			// reused.
			if (_cameraOverlapCollider != null && !_noCheckCameraOverlap)
			{
				if (_cameraOverlapCollider.enabled)
				{
					// For bounds of 4 by 2 by 6 the radius is 6, so the squared radius is 36 and
					// the height is 2.
					var max = Mathf.Max(_cameraOverlapCollider.bounds.size.x, _cameraOverlapCollider.bounds.size.z);
					_sqrRadiusCameraOverlap = max * max;
					_heightCameraOverlap = _cameraOverlapCollider.bounds.size.y;
				}

				Vector3 cameraPos = CamController.Instance.Camera.transform.position;
				Vector3 pos = transform.position;
				Vector3 diff = cameraPos - pos;
				// A cheap cylinder test on horizontal distance and camera height comes first; the
				// costlier CheckOverlap runs only when it passes.
				bool tooClose = (diff.x * diff.x + diff.z * diff.z < _sqrRadiusCameraOverlap &&
				                 diff.y < _heightCameraOverlap);

				if (tooClose)
				{
					_ditherFade.SetTooCloseCamera(CamController.Instance.CheckOverlap(_cameraOverlapCollider));
				}
				else
				{
					_ditherFade.SetTooCloseCamera(false);
				}
			}

			// While time is stopped the camera fade still updates, but physics and effects are
			// skipped.
			if (TimeManager.SystemTime.IsStopped)
			{
				return;
			}

			StopWhileNoDriver();
			CounterOverturn();

			CapSpeed();
			AddDownForce();

			foreach(var collider in m_WheelColliders)
			{
				collider.attachedRigidbody.centerOfMass = m_CentreOfMassOffset;
			}

			// Both flags reset every frame and are set again only on SAND near the camera.
			m_enable_smoke = false;
			m_enable_trail = false;
			if (Map.FieldController.Instance.IsNearCamera(transform.position))
			{
				// The ground material is sampled again only after the vehicle moves more than 2
				// units, and the cached value is used in between.
				if (Vector3.Distance(transform.position, m_prev_pos) > 2f)
				{
					m_grand_mtl = Map.FieldController.Instance.GetGrandMaterail(transform);
					m_prev_pos = transform.position;
				}
				Map.GrandMaterial mtl = m_grand_mtl;
				if (mtl == Map.GrandMaterial.SAND)
				{
					m_enable_smoke = true;
					m_enable_trail = true;
				}
			}

			if (m_rollers_L != null)
			{
				update_roller(m_rollers_L, m_WheelColliders[0]);
			}
			if (m_rollers_R != null)
			{
				update_roller(m_rollers_R, m_WheelColliders[1]);
			}

			if (IsTakayku())
			{
				UpdateTakyaku(m_WheelColliders[0]);
			}

			// Smoke starts above speed 8 on SAND and stops below 8; above 8 on other ground,
			// existing smoke keeps playing.
			if (CurrentSpeed > 8f)
			{
				if (m_enable_smoke) { StartMoveSmoke(); }
			}
			else
			{
				StopMoveSmoke();
			}

			UpdateSpotlight(false);

			// A change in turret rotation starts the barrel sound once, and the first frame
			// without change stops it.
			if (_turretRotateOld != _turretRoot.localRotation)
			{
				_turretRotateOld = _turretRoot.localRotation;
				if (!m_turret_se)
				{
					AkSoundEngine.PostEvent("Vehicles_GunBarrel", gameObject);
					m_turret_se = true;
				}
			}
			else if(m_turret_se)
			{
				AkSoundEngine.PostEvent("Vehicles_GunBarrel_Stop", gameObject);
				m_turret_se = false;
			}

			// Damage visuals update only for owned vehicles whose broken effect asset is ready.
			if (_vehicleBrain.GetEntity().IsOwned && EffectAssetManager.Instance.IsReady(_vehicleBrain.GetEntity().MasterData.BrokenEffectId))
			{
				UpdateBrokenEffect();
			}

			UpdateTiles();
			_materialController.UpdateDirt();
			_weaponMaterialControllers.ForEach(x => x.UpdateDirt());
		}

		public void Repaint()
		{
			_materialController.Repaint();
			_weaponMaterialControllers.ForEach(x => x.Repaint());
		}

		private void UpdateTiles()
		{
			if (_tiles.Length != 0)
			{
				var vehicleEntity = _vehicleBrain.GetEntity();

				// With SpMax 100 and 10 tiles, Sp 30 shows ceil(3.0) = 3 tiles and Sp 31 shows
				// ceil(3.1) = 4.
				var rate = vehicleEntity.Sp / (float)vehicleEntity.SpMax;
				var upper = Mathf.CeilToInt(_tiles.Length * rate);
				MmColorPalette.ColorInfo colorInfo = null;
				for (var i = 0; i < _tiles.Length; i++)
				{
					var active = (i < upper);
					if (_tiles[i].activeSelf != active)
					{
						// A scatter effect plays only for tiles switching off after a damaging
						// hit; the palette color is looked up once per call.
						if (!active && _canScatterTiles)
						{
							if (colorInfo == null)
							{
								colorInfo = MasterManager.Instance.ColorPalette.Find(vehicleEntity.ChassisId).ColorInfos[vehicleEntity.ColorIndex];
							}

							var tileEffect = GameObject.Instantiate(_tileEffectPrefab);
							tileEffect.transform.position = transform.position;
							tileEffect.transform.rotation = transform.rotation;

							// The particle renderer on the effect's first child is recolored with
							// the chassis colors, and the copied materials are written back.
							var particleSystemRenderer = tileEffect.transform.GetChild(0).gameObject.GetComponent<ParticleSystemRenderer>();
							var materials = particleSystemRenderer.materials;
							foreach (var material in materials)
							{
								material.SetColor(Const.TANK_ALBEDO_COLOR_PROPERTY_NAME, colorInfo.AlbedoColor);
								material.SetColor(Const.TANK_ALBEDO_COLOR_DARK_PROPERTY_NAME, colorInfo.AlbedoColorDark);
							}
							particleSystemRenderer.materials = materials;
							
							tileEffect.SetActive(true);
						}
						_tiles[i].SetActive(active);
					}
				}

				// Cleared after each pass, so only tiles lost in the first update after a hit
				// scatter.
				_canScatterTiles = false;
			}
		}
		
		private void OnBeHit(Battle.DamageStatement statement)
		{
			// Hits with zero or negative damage don't arm scattering.
			if (statement.damage > 0)
			{
				_canScatterTiles = true;
			}
		}
		
		/// <summary>
		/// FixedUpdate this instance.
		/// </summary>
		private void FixedUpdate()
		{
			if (TimeManager.SystemTime.IsStopped)
			{
				return;
			}
			
			if(!Battle.BattleManager.Runaway)
			{
				// Keeps the NavMeshAgent's simulated position on the physics body unless
				// BattleManager.Runaway is set.
				_navMeshAgent.nextPosition = transform.position;
			}
		}

		private void LateUpdate()
		{
			// Time stop or the IRONBASE scene silences all vehicle sounds every frame and skips
			// turret aiming.
			if (TimeManager.SystemTime.IsStopped || (MapJumpManager.Instance.CurrentSceneName == Const.IRONBASE_SCENE))
			{
				StopAllSE();
				return;
			}

			// Sound parameters are scaled by the dither power, so RPM 50 at dither 0.5 is sent as
			// 25.
			AkSoundEngine.SetRTPCValue("Catapira", m_rtpcCatapira * _ditherFade.DitherPower, gameObject);
			AkSoundEngine.SetRTPCValue("RPM", m_rtpcRPM * _ditherFade.DitherPower, gameObject);
			AkSoundEngine.SetRTPCValue("Senkai", m_rtpcSenkai * _ditherFade.DitherPower, gameObject);

			VehicleEntity entity = _vehicleBrain.GetEntity();
			if (entity != null)
			{
				// The boarding sound posts once when there is a driver and dither power is above
				// 0.5; the get-off sound posts once when either condition fails.
				if (entity.GetDriver() != null && _ditherFade.DitherPower > 0.5f)
				{
					if (!m_se_playing)
					{
						AkSoundEngine.PostEvent("Vehicles_Boarding", gameObject);
						m_se_playing = true;
					}
				}
				else if (m_se_playing)
				{
					AkSoundEngine.PostEvent("Vehicles_Getoff", gameObject);
					m_se_playing = false;
				}
			}

			RotateTurret();
		}

		private void StopAllSE()
		{
			// The get-off event is posted whatever m_se_playing says.
			AkSoundEngine.PostEvent("Vehicles_Getoff", gameObject);
			m_se_playing = false;

			AkSoundEngine.SetRTPCValue("Catapira", 0f, gameObject);
			AkSoundEngine.SetRTPCValue("RPM", 0f, gameObject);
			AkSoundEngine.SetRTPCValue("Senkai", 0f, gameObject);

			if (m_turret_se)
			{
				AkSoundEngine.PostEvent("Vehicles_GunBarrel_Stop", gameObject);
				m_turret_se = false;
			}

			if (m_senkai_se)
			{
				m_senkai_se = false;
				AkSoundEngine.PostEvent("Stop_Vehicles_Senkai", gameObject);
			}
		}

		private void OnDisable()
		{
			StopAllSE();
			StopMoveSmoke();
			// Passing true forces the OFF branch, which destroys the spotlights and zeroes
			// emission.
			UpdateSpotlight(true);

			// The damage state is reset so that, after re-enabling, UpdateBrokenEffect sees a
			// change and adds the effects again.
			if (_lastIsRunnableEffect || _lastCondition != BrokenVehiclePartUtils.DamagedCondition.NORMAL)
			{
				_lastIsRunnableEffect = false;
				_lastCondition = BrokenVehiclePartUtils.DamagedCondition.NORMAL;
				RemoveBreakEffects();
			}
		}

		private bool _initialized;
		/// <summary>
		/// Reused vector for the velocity write in StopWhileNoDriver.
		/// </summary>
		private Vector3 _tmpStopWhileNoDriver;
		private float _overturned = 0;
		private int _outNavMesh = 0;

		private float _samplingInterval = 0;

		private Map.GrandMaterial m_grand_mtl;
		private Vector3 m_prev_pos;

		private bool m_enable_smoke = false;
		private bool m_enable_trail = false;
		private bool _noCheckCameraOverlap;
		private float _sqrRadiusCameraOverlap;
		private float _heightCameraOverlap;

		private bool _canScatterTiles = false;

		private Rollers m_rollers_L = null;
		private Rollers m_rollers_R = null;

		private Effect.FX_ParticleCtrl m_tank_move_smoke = null;

		[SerializeField] private Renderer _lightEmissionBody;
		
		private BrokenVehiclePartUtils.DamagedCondition _lastCondition = BrokenVehiclePartUtils.DamagedCondition.NORMAL;
		private bool _lastIsRunnableEffect = false;

		[NonSerialized]
		private Utils.AsyncOperator _asyncReplaceAllWeaponBehavior;

		private void UpdateBrokenEffect()
		{
			VehicleEntity vehicleEntity = _vehicleBrain.GetEntity();

			var allEngines = vehicleEntity.GetAllEngines(true, false);
			var vehicleCondition = vehicleEntity.RequestDamagedCondition();
			var minEngineCondition = BrokenVehiclePartUtils.DamagedCondition.NORMAL;
			// fullBroken can only be true when there is at least one engine, and any engine below
			// LARGE_BROKEN clears it.
			bool fullBroken = allEngines.Count > 0;
			for (int i = 0, len = allEngines.Count; i < len; ++i)
			{
				var engine = allEngines[i];
				// Despite its name, this holds the largest condition value among the engines.
				if (minEngineCondition < engine.RequestDamagedCondition())
				{
					minEngineCondition = engine.RequestDamagedCondition();
				}

				if (engine.RequestDamagedCondition() < BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
				{
					fullBroken = false;
				}
			}

			// The effect level is the larger of the body condition and the worst engine.
			var current = vehicleCondition > minEngineCondition ? vehicleCondition : minEngineCondition;
			// Every engine at LARGE_BROKEN or worse while the body is below it shows the
			// NOT_RUNNABLE effect once, and the shown level is treated as NORMAL.
			if (vehicleCondition < BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN && fullBroken)
			{
				if (!_lastIsRunnableEffect)
				{
					RemoveBreakEffects();
					AddBreakEffects(null, false);
				}

				_lastIsRunnableEffect = true;
				current = BrokenVehiclePartUtils.DamagedCondition.NORMAL;
			}
			else
			{
				// Effects are replaced only when the level changes or when leaving the
				// not-runnable state; NORMAL leaves no effect.
				if (current != _lastCondition || _lastIsRunnableEffect)
				{
					RemoveBreakEffects();
					if (current != BrokenVehiclePartUtils.DamagedCondition.NORMAL)
					{
						AddBreakEffects(current, false);
					}
				}

				_lastIsRunnableEffect = false;
			}

			_lastCondition = current;
		}

		private void AddBreakEffects(BrokenVehiclePartUtils.DamagedCondition? condition, bool isTrigger)
		{
			// null maps to NOT_RUNNABLE, NORMAL leaves frame empty so nothing spawns, and
			// isTrigger picks the one-shot TRIGGER frames over the LOOP frames.
			MmBattleEffect.FrameType? frame = null;
			switch (condition)
			{
			case BrokenVehiclePartUtils.DamagedCondition.SMALL_BROKEN:
				frame = isTrigger ? MmBattleEffect.FrameType.BROKEN_1_TRIGGER : MmBattleEffect.FrameType.BROKEN_1_LOOP;
				break;

			case BrokenVehiclePartUtils.DamagedCondition.MEDIUM_BROKEN:
				frame = isTrigger ? MmBattleEffect.FrameType.BROKEN_2_TRIGGER : MmBattleEffect.FrameType.BROKEN_2_LOOP;
				break;

			case BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN:
				frame = isTrigger ? MmBattleEffect.FrameType.BROKEN_3_TRIGGER : MmBattleEffect.FrameType.BROKEN_3_LOOP;
				break;
			
			case null:
				frame = MmBattleEffect.FrameType.NOT_RUNNABLE;
				break;
			}
			if (frame.HasValue)
			{
				_fx.FX_BreakableVehicleParts(gameObject, _vehicleBrain.GetEntity().MasterData.BrokenEffectId, frame.Value, out var effs);
				// Trigger effects go into the same list, so the next RemoveBreakEffects stops them
				// as well.
				_breakEffects.AddRange(effs);
			}
		}
		
		private void RemoveBreakEffects()
		{
			foreach (var eff in _breakEffects)
			{
				// Entries may already be destroyed, so null ones are skipped; live ones have their
				// particle loop stopped.
				if (eff != null)
				{
					Utils.StopParticleLoop(eff.transform);
				}
			}
			_breakEffects.Clear();
		}
		
		public VehicleWeaponBehavior FindWeaponBehavior(Item.ItemVehicleWeaponEntity entity)
		{
			VehicleMountBehavior mount = null;
			// The last matching mount wins; with no match, or before Initialize fills _mounts, the
			// result is null.
			for (var i = 0; i < _mounts.Count; i++)
			{
				if (_mounts[i].GetWeapon()?.GetEntity() == entity)
				{
					mount = _mounts[i];
				}
			}
			return mount?.GetWeapon();
		}

		public void SetTurret(Item.ItemVehicleWeaponEntity entity)
		{
			// A null entity clears the selection so aiming falls back to _turretRoot.
			if (entity == null)
			{
				_turretSelect = null;
				return;
			}

			VehicleMountBehavior mount = null;

			for (int i = 0; i < _mounts.Count; i++)
			{
				if (_mounts[i].GetWeapon()?.GetEntity() == entity)
				{
					mount = _mounts[i];
				}
			}

			_turretSelect = mount.transform;
			SetTurretWait();
		}

		public void SetTurretWait()
		{
			// Seeding 100, which is above the threshold of 2, keeps IsTurretTurn true while the
			// next two target passes of RotateTurret only count down.
			_turretRotate = 100f;
			_turretRotateWait = 2;
		}

		public bool IsTurretTurn()
		{
			// A target that is the brain itself, or no target, never counts as turning.
			if (_battleBrain.GetTarget() == _battleBrain || _battleBrain.GetTarget() == null)
			{
				return false;
			}

			return Mathf.Abs(_turretRotate) > 2f;
		}

		public Vector3 GetTurretVector()
		{
			// A Transform's bool conversion picks the selected mount when it exists; the heading
			// is flattened onto the horizontal plane.
			var vec = (_turretSelect ? _turretSelect : _turretRoot).forward;
			return Vector3.ProjectOnPlane(vec, Vector3.up).normalized;
		}

		private void OnDestroy()
		{
			// Pending async swaps are cancelled so their callbacks don't reach a destroyed object.
			if (_asyncRefreshMountModels != null)
			{
				_asyncRefreshMountModels.Cancel();
			}

			if (_asyncReplaceAllWeaponBehavior != null)
			{
				_asyncReplaceAllWeaponBehavior.Cancel();
			}
		}

		/// <summary>
		/// 武器モデルを付け替え途中で、他のオブジェクトがFindWeaponBehaviorを呼ぶとMissingエラーになる。
		/// そのため、callbackで、付け替え終了してからシーン表示する必要がある。
		/// </summary>
		public void ReplaceAllWeaponBehavior(VehicleEntity entity, UnityAction callback, int layer)
		{
			// A new request cancels any swap still running; the callback is passed to Utils.Async
			// together with the coroutine.
			if (_asyncReplaceAllWeaponBehavior != null)
			{
				_asyncReplaceAllWeaponBehavior.Cancel();
			}
			
			_asyncReplaceAllWeaponBehavior = Utils.Async(ReplaceAllWeaponBehavior(entity, layer), true, callback);
		}
		
		private IEnumerator ReplaceAllWeaponBehavior(VehicleEntity entity, int layer)
		{
			// Controllers are cleared and refilled slot by slot from loaded or kept weapons.
			_weaponMaterialControllers.Clear();

			for (int i = 0; i < 5; i++)
			{
				var weaponEntity = entity.GetWeapon(i);
				yield return ReplaceWeaponBehaviorCoroutine(i, weaponEntity, layer);
			}
			// The dither refresh runs only after all five slots have finished.
			_ditherFade.Refresh();
			_asyncReplaceAllWeaponBehavior = null;
		}
		
		private IEnumerator ReplaceWeaponBehaviorCoroutine(int index, Item.ItemVehicleWeaponEntity weaponEntity, int layer)
		{
			VehicleWeaponBehavior weaponBehavior = null;
			bool done = false;
			ReplaceWeaponBehavior(index, weaponEntity, layer, behavior =>
			{
				done = true;
				weaponBehavior = behavior;
			});
			
			// Holds the coroutine until ReplaceWeaponBehavior calls back, which may happen only
			// after an asset load.
			yield return new WaitUntil(() => done);
		}

		private void ReplaceWeaponBehavior(int index, Item.ItemVehicleWeaponEntity weaponEntity, int layer, UnityAction<VehicleWeaponBehavior> completed)
		{
			VehicleMountBehavior mount;
			// A null weapon empties all three mount kinds at this slot.
			if (weaponEntity == null)
			{
				mount = null;
				_cMounts[index].EquipWeapon(null);
				_mMounts[index].EquipWeapon(null);
				_sMounts[index].EquipWeapon(null);
			}
			else
			{
				// The mount of the weapon's type keeps its weapon only if it already holds this
				// entity, and the other two kinds are emptied; any other type throws
				// NotSupportedException.
				switch (weaponEntity.MasterData.Type)
				{
				    case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
					    mount = _cMounts[index];
					    if (_cMounts[index].GetWeapon()?.GetEntity() != weaponEntity)
					    {
						    _cMounts[index].EquipWeapon(null);
					    }
					    _mMounts[index].EquipWeapon(null);
					    _sMounts[index].EquipWeapon(null);
					    break;

				    case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
					    mount = _mMounts[index];
					    _cMounts[index].EquipWeapon(null);
					    if (_mMounts[index].GetWeapon()?.GetEntity() != weaponEntity)
					    {
						    _mMounts[index].EquipWeapon(null);
					    }
					    _sMounts[index].EquipWeapon(null);
					    break;

				    case MmItemVehicleWeapon.VehicleWeaponType.SE:
					    mount = _sMounts[index];
					    _cMounts[index].EquipWeapon(null);
					    _mMounts[index].EquipWeapon(null);
					    if (_sMounts[index].GetWeapon()?.GetEntity() != weaponEntity)
					    {
						    _sMounts[index].EquipWeapon(null);
					    }
					    break;

				    default:
					    throw new NotSupportedException();
				}
			}

			// A load happens only when the chosen mount is now empty and the entity has a
			// non-empty ItemId; re-equipping the same cannon skips the load and reuses its
			// controller.
			if (mount != null && mount.GetWeapon() == null && (weaponEntity != null && !string.IsNullOrEmpty(weaponEntity.ItemId)))
			{
				AssetUtils.LoadAsset<GameObject>(weaponEntity.MasterData.AssetName, (prefab) =>
				{
					var gameObject = GameObject.Instantiate(prefab);
					var weapon = gameObject.GetComponent<VehicleWeaponBehavior>();
					// The last argument is true unless the target layer is "UI 3D".
					weapon.Setup(weaponEntity, _fx, prefab, layer != LayerMask.NameToLayer("UI 3D"));
					mount.EquipWeapon(weapon);

					var materialController = gameObject.AddComponent<VehicleMaterialController>();
					materialController.Initialize(weapon.GetEntity(), _bodyMaterialNames, _monochromeMaterials, _camouflageMaterials);
					materialController.Repaint();
					_weaponMaterialControllers.Add(materialController);

					Utils.SetLayer(gameObject.transform, layer, new int[] { LayerMask.NameToLayer("CameraOverlapCollision") });

					// The completion callback runs only after the prefab is loaded and equipped.
					completed?.Invoke(weapon);
				}, true);
			}
			else
			{
				if (mount != null && mount.GetWeapon() != null)
				{
					var keptController = mount.GetWeapon().GetComponent<VehicleMaterialController>();
					if (keptController != null)
					{
						_weaponMaterialControllers.Add(keptController);
					}
				}
				completed?.Invoke(null);
			}
		}

		/// <summary>
		/// Move the specified steering and accel.
		/// </summary>
		/// <param name="steering">Steering.</param>
		/// <param name="accel">Accel.</param>
		public void Move(float steering, float accel, bool neutralTurn)
		{
			if (TimeManager.SystemTime.IsStopped)
			{
				return;
			}

			// Trail_C vehicles get no accel while the brain is waiting on a turret turn.
			if (IsTakayku() && _vehicleBrain.IsTurretTurnWaiting())
			{
				accel = 0f;
			}

			var forwardTorque = 0.0f;
			var brakeTorque = 0.0f;
			float leftTorque = 0.0f;
			float rightTorque = 0.0f;

			steering = Mathf.Clamp(steering, -1.0f, 1.0f);
			// Neutral turns snap steering to ±1, and steeringSign keeps the magnitude from before
			// the snap for the Senkai parameter.
			if (neutralTurn)
			{
				var steeringSign = Mathf.Abs(steering);
				if (steering > 0.0f)
				{
					steering = 1.0f;
				}
				else if(steering < 0)
				{
					steering = -1.0f;
				}

				// neutralTurnReady latches once speed drops below 2 and stays set until a
				// non-neutral Move clears it.
				if (CurrentSpeed < 2f)
				{
					neutralTurnReady = true;
				}

				if (neutralTurnReady)
				{
					foreach (var collider in m_WheelColliders)
					{
						WheelFrictionCurve ef = collider.sidewaysFriction;
						ef.stiffness = m_NeutralTurnSidewayFrictionStiffness;
						collider.sidewaysFriction = ef;
					}

					if (!m_senkai_se && steeringSign > 0)
					{
						m_senkai_se = true;
						AkSoundEngine.PostEvent("Vehicles_Senkai", gameObject);
					}

					if (m_senkai_se)
					{
						m_rtpcSenkai = steeringSign;
					}
				}
			}
			else
			{
				neutralTurnReady = false;
				// Outside a neutral turn, steering 0.8 with a cap of 0.5 becomes 0.5.
				steering = Mathf.Clamp(steering, -m_NormalMaxSteering, m_NormalMaxSteering);
				foreach (var collider in m_WheelColliders)
				{
					WheelFrictionCurve ef = collider.sidewaysFriction;
					ef.stiffness = m_NormalSidewayFrictionStiffness;
					collider.sidewaysFriction = ef;
				}

				if (m_senkai_se)
				{
					m_senkai_se = false;
					AkSoundEngine.PostEvent("Stop_Vehicles_Senkai", gameObject);
				}
			}

			// Steering ramps in: with steering 0.5, rate 1 and delta 0.02, it takes 25 calls to
			// reach 0.5; releasing steering resets it to 0 at once.
			if (Mathf.Abs(steering) > 0f)
            {
				currentSteering = currentSteering + (steering * Time.deltaTime * m_SteeringReactionRate);
            }
			else
            {
				currentSteering = 0f;
            }

			if (steering > 0f && currentSteering > steering)
            {
				currentSteering = steering;
            }
			else if (steering < 0f && currentSteering < steering)
			{
				currentSteering = steering;
			}

			forwardTorque = m_MaxTorque * accel;

			leftTorque = forwardTorque;
			rightTorque = forwardTorque;
			brakeTorque = 0.0f;

			// Brakes when accel opposes travel: moving within 50 degrees of forward with negative
			// accel, or beyond 130 degrees with positive accel.
			if (CurrentSpeed > 2f && Vector3.Angle(transform.forward, _rigidbody.velocity) < 50f && accel < 0f)
			{
				leftTorque = 0.0f;
				rightTorque = 0.0f;
				brakeTorque = m_BrakeTorque;
			}
			else if (CurrentSpeed > 2f && Vector3.Angle(transform.forward, _rigidbody.velocity) > 130f && accel > 0f)
			{
				leftTorque = 0.0f;
				rightTorque = 0.0f;
				brakeTorque = m_BrakeTorque;
			}
			else if (CurrentSpeed > 2f && neutralTurn ||
				steering == 0f && neutralTurn)
			{
				leftTorque = 0.0f;
				rightTorque = 0.0f;
				brakeTorque = m_BrakeTorque;
			}
			else if (accel == 0f)
			{
				leftTorque = 0.0f;
				rightTorque = 0.0f;
				brakeTorque = m_BrakeTorque;
			}
			else if (currentSteering < 0f)
			{
				// Lerp from 1 to -1 scales the inner side: currentSteering -0.5 gives 0 torque on
				// the left, and -1 reverses it.
				leftTorque = Mathf.Lerp(1.0f, -1.0f, Mathf.Abs(currentSteering)) * forwardTorque;
			}
			else if (currentSteering > 0f)
			{
				rightTorque = Mathf.Lerp(1.0f, -1.0f, currentSteering) * forwardTorque;
			}

			// When overturned, drive is cut and full brake is applied whatever the inputs were.
			if (CheckOverturned(transform.rotation.eulerAngles.x) ||
				CheckOverturned(transform.rotation.eulerAngles.z))
			{
				m_accel = 0f;
				accel = 0f;
				leftTorque = 0.0f;
				rightTorque = 0.0f;
				brakeTorque = m_BrakeTorque;
			}
			
			for (var i = 0; i < m_WheelColliders.Length; ++i)
			{
				if (i % 2 == 0) { m_WheelColliders[i].motorTorque = leftTorque; }
				else { m_WheelColliders[i].motorTorque = rightTorque; }
				// The brake is split evenly, so 50000 over six wheels is about 8333 each.
				m_WheelColliders[i].brakeTorque = brakeTorque / m_WheelColliders.Length;
			}

			// Ratio of scaled speed to m_Topspeed; Lerp clamps it, so the Catapira value stays
			// between 0.1 and 4.
			var spd = (_rigidbody.velocity.magnitude * 3.6f) / m_Topspeed;


			// m_accel rises by 2·|accel| per call and falls by 2 at zero accel, is clamped to
			// 0..100 and is zeroed in neutral turns; full accel reaches 100 in 50 calls.
			if (accel == 0)
			{
				m_accel -= 2f;
			}
			else
			{
				m_accel += Mathf.Abs(accel * 2f);
			}

			m_accel = Mathf.Clamp(m_accel, 0f, 100f);

			if (neutralTurn)
			{
				m_accel = 0f;
			}

			m_rtpcCatapira = Mathf.Lerp(0.1f, 4.0f, spd);
			m_rtpcRPM = m_accel;

			// The RPM-like value times delta time is added as dirt on the entity.
			var dirt = m_accel * TimeManager.SystemTime.DeltaTime;
			_vehicleBrain.GetEntity().AddDirt(dirt);
		}

		public float CurrentSpeed
		{
			get
			{
				float spd;
				// A kinematic body reads speed from the NavMeshAgent; the 2.2369363 factor differs
				// from CapSpeed's 3.6, so thresholds such as 2 and 8 use this scale.
				if (_rigidbody.isKinematic)
				{
					spd = _navMeshAgent.velocity.magnitude;
				}
				else
				{
					spd = _rigidbody.velocity.magnitude;
				}

				return spd * 2.2369363f;
			}
        }

		private void CapSpeed()
        {
			// With m_Topspeed 60, velocity magnitude is capped at 60/3.6 ≈ 16.67 with its
			// direction kept, vertical part included.
			if ((_rigidbody.velocity.magnitude) * 3.6f > m_Topspeed)
			{
				_rigidbody.velocity = (m_Topspeed) / 3.6f * _rigidbody.velocity.normalized;
			}
		}

		[NonSerialized]
		private static List<RaycastHit> _tmpExcludeIgnoreObject = new List<RaycastHit>(100);

		public static bool BoxCast(Vector3 point, float angle, out Vector3 position, out Quaternion rotation, GameObject ignoreObject = null, bool ignoreNavMesh = false)
        {
			bool ret = false;
			// These defaults are what a failed search returns: the input point and a plain yaw.
			position = point;
			rotation = Quaternion.Euler(0f, angle, 0f);
			Vector3? pos = null;
			// The probe starts 2 units above either the raw point or the nearest NavMesh point
			// within 6; with no NavMesh point the search fails.
			if (ignoreNavMesh)
			{
				pos = point + Vector3.up * 2f;
			}
			else
			{
				if (UnityEngine.AI.NavMesh.SamplePosition(point, out var pn, 6f, UnityEngine.AI.NavMesh.AllAreas))
				{
					pos = pn.position + Vector3.up * 2f;
				}
			}

			if (pos.HasValue)
			{
				int mask = LayerMask.GetMask(Const.FIELD_COLLISION, Const.WALL_COLLISION, Const.BULLET_COLLISION, "Pc0", "Pc1", "Pc2", "Pc3", "Characters");
				// The ground normal under the probe tilts the box, which is then yawed by the
				// given angle.
				if (Physics.Raycast(pos.Value, Vector3.down, out var fh, 10f, mask))
				{
					// Half extents give a box 10 wide, 0.8 tall and 10 deep.
					var he = new Vector3(5f, 0.4f, 5f);
					var rot = Quaternion.FromToRotation(Vector3.up, fh.normal) * Quaternion.AngleAxis(angle, Vector3.up);
					// The box must be clear at probe height before it is swept down 10 units; the
					// nearest hit that isn't ignoreObject sets the drop.
					if(!Physics.CheckBox(pos.Value, he, rot, mask, QueryTriggerInteraction.Collide))
                    {
						var hits = Physics.BoxCastAll(pos.Value, he, Vector3.down, rot, maxDistance: 10f, layerMask: mask, queryTriggerInteraction: QueryTriggerInteraction.Collide);
						var hs = ExcludeIgnoreObject(ref hits, ignoreObject);
						if(hs.Length > 0)
                        {
							var h = GetMinDistanceHit(ref hs);
							// On flat ground with the probe 2 above it, the hit distance is 1.6,
							// so the result sits 0.4 above the ground.
							position = pos.Value + Vector3.down * h.distance;
							rotation = rot;
							ret = true;
						}
					}
				}
			}

			return ret;
		}

		private static RaycastHit[] ExcludeIgnoreObject(ref RaycastHit[] hits, GameObject ignoreObject)
        {
			_tmpExcludeIgnoreObject.Clear();
			for (int i = 0; i < hits.Length; ++i)
			{
				// Only colliders whose own GameObject is ignoreObject are dropped.
				if (hits[i].collider.gameObject != ignoreObject)
				{
					_tmpExcludeIgnoreObject.Add(hits[i]);
				}
			}

			return _tmpExcludeIgnoreObject.ToArray();
		}

		private static RaycastHit GetMinDistanceHit(ref RaycastHit[] hits)
        {
			// BoxCast checks for an empty array first, so this throw is not reached from there.
			if (hits.Length == 0)
            {
				throw new ArgumentException();
			}

			RaycastHit? ans = null;
			var min = float.MaxValue;
			for (int i = 0; i < hits.Length; ++i)
            {
				if (hits[i].distance < min)
				{
					min = hits[i].distance;
					ans = hits[i];
				}
            }

			return ans.Value;
		}

		private void AddDownForce()
        {
			// Below speed 1 no downforce is added; at Downforce 1000, speed 5 and time scale 1
			// each push is 5000.
			if (CurrentSpeed < 1f)
            {
				return;
            }
			// The force is applied through wheels 0 and 1 in turn, so a body shared by both
			// receives it twice.
			m_WheelColliders[0].attachedRigidbody.AddForce(-Vector3.up * m_Downforce * m_WheelColliders[0].attachedRigidbody.velocity.magnitude * TimeManager.SystemTime.TimeScale);
			m_WheelColliders[1].attachedRigidbody.AddForce(-Vector3.up * m_Downforce * m_WheelColliders[1].attachedRigidbody.velocity.magnitude * TimeManager.SystemTime.TimeScale);
		}

		public void AddForce(Vector3 force)
        {
			// Applied once per wheel collider, so six colliders on one body give six times the
			// force.
			foreach (var collider in m_WheelColliders)
            {
				collider.attachedRigidbody.AddForce(force);
			}
		}

		public void SetNoCheckCameraOverlap(bool no)
		{
			_noCheckCameraOverlap = no;
		}

		private void RotateTurret()
		{
			// Only vehicles driven by a party member aim their turret.
			if (_vehicleBrain.GetEntity() == null ||
				_vehicleBrain.GetEntity().GetDriver() == null ||
				GameManager.Instance.GetPartyIndex(_vehicleBrain.GetEntity().GetDriver().EntityId) < 0)
			{
				return;
			}

			if (_battleBrain.GetTarget() == _battleBrain)
			{
				return;
			}

			// Trail_C turrets stay still above speed 2 or during Runaway.
			if (IsTakayku())
			{
				if (CurrentSpeed > 2f || Battle.BattleManager.Runaway)
				{
					return;
				}
			}

			if (_battleBrain.GetTarget() == null)
			{
				// With no target, the leader turns the turret at 90 degrees per second; after 2
				// seconds without input it recenters toward the hull at 75 degrees per second.
				if (UI.AimView.IsOpenable && _vehicleBrain.GetEntity().GetDriver() == GameManager.Instance.GetLeaderHumanEntity(false))
				{
					_recenter += TimeManager.RealDeltaTime;
					if (Input.GetButton("Turret Rotate R"))
					{
						_turretRoot.Rotate(Vector3.up, 90f * TimeManager.SystemTime.DeltaTime, Space.Self);
						_recenter = 0f;
					}
					if (Input.GetButton("Turret Rotate L"))
					{
						_turretRoot.Rotate(Vector3.down, 90f * TimeManager.SystemTime.DeltaTime, Space.Self);
						_recenter = 0f;
					}

					if (_recenter > 2f)
					{
						Vector3 v1 = Vector3.ProjectOnPlane(_turretRoot.forward, Vector3.up).normalized;
						Vector3 v2 = Vector3.ProjectOnPlane(transform.forward, Vector3.up).normalized;

						Vector3 cross = Vector3.Cross(v1, v2);
						float sign = cross.y == 0 ? 0 : cross.y < 0 ? -1 : 1;
						float angle = Vector3.Angle(v1, v2);
						float rotateAngle = 75f * Time.deltaTime;
						// Large gaps turn by the fixed step, and the last step closes the
						// remaining angle exactly.
						if (angle > rotateAngle)
						{
							_turretRoot.Rotate(Vector3.up, sign * rotateAngle, Space.Self);
							return;
						}

						_turretRoot.Rotate(Vector3.up, sign * angle, Space.Self);
					}
				}
				return;
			}

			// The heading is taken from the selected mount, but the rotation is always applied to
			// _turretRoot.
			_recenter = 0f;
			Transform t = _turretSelect ? _turretSelect : _turretRoot;
			Vector3 v0 = Vector3.ProjectOnPlane(t.forward, Vector3.up).normalized;
			Vector3 v3 = Vector3.ProjectOnPlane(_battleBrain.GetTarget().transform.position - t.position, Vector3.up).normalized;

			Vector3 c = Vector3.Cross(v0, v3);
			float s = c.y == 0 ? 0 : c.y < 0 ? -1 : 1;
			float a = Vector3.Angle(v0, v3);
			float r = 75f * Time.deltaTime;
			// At 10 degrees off and delta 0.02 the step is 1.5 degrees; at 1 degree off it turns
			// the full 1.
			float d = a > r ? s * r : s * a;
			if (_turretRotateWait == 0)
			{
				_turretRotate = a;
			}
			else
			{
				_turretRotateWait--;
			}

			_turretRoot.Rotate(Vector3.up, d, Space.Self);
		}

		public enum TrailType
		{
			Trail_A,
			Trail_B,
			Trail_C
		}

		/// <summary>
		/// Holds one side's rollers: base positions, wheel spin, ground snapping, scroll-material
		/// UV offset and that side's trails.
		/// </summary>
		private class Rollers
		{
			public Vector4 m_uv_speed;
			public Quaternion m_wheel_rot;
			public Vector3[] m_base_pos;
			public Transform[] m_rollers;
			public Material m_mtl;
			public float m_angle;
			public VehicleTrailMesh m_trail;
			public VehicleTrailMesh m_trail2;
			public bool m_back = false;
			public TrailType m_type = TrailType.Trail_A;
			
			public Rollers(Transform[] rollers, Material mtl, TrailType type)
			{
				m_type = type;
				m_rollers = rollers;
				m_mtl = mtl;

				m_base_pos = new Vector3[rollers.Length];
				for (int i = 0; i < rollers.Length; ++i)
				{
					m_base_pos[i] = rollers[i].localPosition;
				}
				m_uv_speed = Vector4.zero;
				m_wheel_rot = Quaternion.identity;
			}

			RaycastHit[] _tmpRaycastHitBuffer = new RaycastHit[10];

			/// <summary>
			/// Spins the child, resets to the base position and casts down by the radius; on a hit
			/// it snaps to radius above the ground when closer than the radius, otherwise it eases
			/// only one eighth of the way from the last position.
			/// </summary>
			private bool set_roller_pos(Transform t, Vector3 org, Vector3 up, float radius)
            {
				Vector3 before = t.position;
				t.GetChild(0).localRotation = m_wheel_rot;
				t.localPosition = org;

				bool grand = Physics.RaycastNonAlloc(t.position, -up, _tmpRaycastHitBuffer, radius, Map.FieldController.Instance.GetFiledCollisionLayerMask()) > 0;
				if (grand)
				{
					Vector3 p = _tmpRaycastHitBuffer[0].point + up * radius;
					if ((t.position - p).sqrMagnitude < radius * radius)
					{
						t.position = p;
					}
				}
				else
				{
					t.position = before + (t.position - before) * 0.125f;
				}

				return grand;
			}

			public void Update(float angle_spd, float radius, Transform trans, float offset_y, Vector3 spd)
			{
				// The angle advances once per frame unless time is stopped; the step is not scaled
				// by delta time.
				m_angle += TimeManager.SystemTime.DeltaTime > 0f ? angle_spd : 0.0f;
				if (m_mtl != null)
				{
					m_uv_speed.x = -m_angle;
					m_mtl.SetVector("_UV_Scroll_Speed", m_uv_speed);
				}

				// x = sin(r) and w = cos(r) form a rotation about X of 360·m_angle degrees, so
				// 0.25 gives 90.
				float r = m_angle * 3.1415926535897932384626433832795f;
				m_wheel_rot.x = Mathf.Sin(r);
				m_wheel_rot.w = Mathf.Cos(r);

				Vector3 f = trans.forward;

				// ind ends as the last grounded roller, or -1 when none touch the ground.
				int ind = -1;
				for (int i = 0; i < m_rollers.Length; ++i)
				{
					if (set_roller_pos(m_rollers[i], m_base_pos[i], trans.up, radius))
					{
						ind = i;
						if (m_type == TrailType.Trail_B && Physics.RaycastNonAlloc(m_rollers[ind].transform.position, Vector3.down, _tmpRaycastHitBuffer, radius * 2.0f, Map.FieldController.Instance.GetFiledCollisionLayerMask()) > 0)
						{
							var po = _tmpRaycastHitBuffer[0].point;
							var no = _tmpRaycastHitBuffer[0].normal;
							// Crossing the travel direction with the ground normal gives the
							// sideways axis for the trail.
							Vector3 vup = Vector3.Cross(m_back ? (-f) : f, no).normalized;
							if (ind == 0)
							{
								if (m_trail != null)
								{
									m_trail.AddPoint(po + no * offset_y, vup);
								}
							}
							else
							{
								if (m_trail2 != null)
								{
									m_trail2.AddPoint(po + no * offset_y, vup);
								}
							}
						}
					}
					else
					{
						// Under Trail_B, roller 0 or 1 leaving the ground fades its own trail;
						// update_roller makes a new one later when trails are enabled.
						if (m_type == TrailType.Trail_B)
						{
							if (m_trail != null && i == 0)
							{
								m_trail.FadeOut();
								m_trail = null;
							}
							if (m_trail2 != null && i == 1)
							{
								m_trail2.FadeOut();
								m_trail2 = null;
							}
						}
					}
				}

				// Trail_A fades when no roller is grounded, otherwise samples roller 1 when
				// reversing or the second-to-last roller going forward, so at least two rollers
				// are needed.
				if (m_trail != null && m_type == TrailType.Trail_A)
				{
					if (ind == -1)
					{
						m_trail.FadeOut();
						m_trail = null;
						return;
					}

					if (m_back) { ind = 1; }
					else { ind = m_rollers.Length - 2; }
					if (Physics.RaycastNonAlloc(m_rollers[ind].transform.position, Vector3.down, _tmpRaycastHitBuffer, radius * 2.0f, Map.FieldController.Instance.GetFiledCollisionLayerMask()) > 0)
					{
						var no = _tmpRaycastHitBuffer[0].normal;
						Vector3 vup = Vector3.Cross(m_back ? (-f) : f, no).normalized;
						m_trail.AddPoint(_tmpRaycastHitBuffer[0].point + no * offset_y, vup);
					}
				}
			}
		}

		[NonSerialized]
		private Utils.AsyncOperator _asyncRefreshMountModels;

		public void RefreshMountModels(UnityAction callback)
		{
			// Any refresh still running is cancelled before the new one starts.
			if (_asyncRefreshMountModels != null)
			{
				_asyncRefreshMountModels.Cancel();
			}
			_asyncRefreshMountModels = Utils.Async(RefreshMountModels(), true, callback);
		}
		
		public IEnumerator RefreshMountModels()
		{
			// Each of five slots refreshes the mount kind named by the entity's mount type and
			// removes the other two; other types leave the slot untouched.
			for (var i = 0; i < 5; i++)
			{
				switch (_vehicleBrain.GetEntity().Mounts[i].Type)
				{
				    case MmItemVehicleWeapon.VehicleWeaponType.CANNON:
					    _mMounts[i].RemoveMountModel();
					    _sMounts[i].RemoveMountModel();
					    yield return _cMounts[i].RefreshMountModel();
					    break;

				    case MmItemVehicleWeapon.VehicleWeaponType.MACHINE_GUN:
					    _cMounts[i].RemoveMountModel();
					    _sMounts[i].RemoveMountModel();
					    yield return _mMounts[i].RefreshMountModel();
					    break;

				    case MmItemVehicleWeapon.VehicleWeaponType.SE:
					    _cMounts[i].RemoveMountModel();
					    _mMounts[i].RemoveMountModel();
					    yield return _sMounts[i].RefreshMountModel();
					    break;
				}
			}

			_materialController.Repaint();
			_asyncRefreshMountModels = null;
		}

        public void EmitBrokenTriggerEffect(BrokenVehiclePartUtils.IBrokenVhiclePart selectedPart)
        {
			// With DisallowMultipleComponent this lookup returns this component.
			VehicleBehavior vehicle = this.GetComponent<VehicleBehavior>();
			var condition = selectedPart.RequestDamagedCondition();
			
            // Weapon parts send the one-shot effect to their weapon behavior and throw
            // InvalidProgramException when none is found; other parts use this vehicle's
            // AddBreakEffects.
            if (selectedPart is Item.ItemVehicleWeaponEntity)
            {
				Item.ItemVehicleWeaponEntity weaponEntity = selectedPart as Item.ItemVehicleWeaponEntity;
				VehicleWeaponBehavior weaponBehavior = vehicle.FindWeaponBehavior(weaponEntity);
				if (weaponBehavior == null)
				{
					throw new System.InvalidProgramException();
				}

				weaponBehavior.AddBreakEffects(condition, true);
			}
            else
            {
				vehicle.AddBreakEffects(condition, true);
            }
        }
        
        private Material find_scroll_material(SkinnedMeshRenderer[] mrs, Material src)
        {
            // Returns the first renderer material whose name contains the template's name, such as
            // an instance named "X (Instance)" for template "X"; null when src is null or nothing
            // matches.
            Material mtl = null;
            if (src != null)
            {
                foreach (var mr in mrs)
                {
                    foreach (var m in mr.materials)
                    {
                        if (m.name.Contains(src.name))
                        {
							return m;
                        }
                    }
                }
            }
            return mtl;
        }
        
        private void OnGUI()
        {
        }
        
        private bool m_se_playing = false;
        /// <summary>
        /// Move computes these sound values and LateUpdate sends them each frame.
        /// </summary>
        private float m_rtpcCatapira = 0;
        private float m_rtpcRPM = 0;

        /// <summary>
        /// Latched by Move once a neutral turn slows below speed 2.
        /// </summary>
        private bool neutralTurnReady = false;
        private float currentSteering = 0;

        private float m_rtpcSenkai = 0;
        private float m_accel = 0.0f;
        /// <summary>
        /// Real seconds since the last manual turret input; over 2 starts recentering.
        /// </summary>
        private float _recenter = 0f;
	}
}
