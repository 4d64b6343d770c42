/*
 * Switches the game view between free-look, lock-on, aim and event virtual cameras under one
 * Cinemachine brain, and feeds camera-stick input to the active free camera. Public Activate
 * methods choose a serialized camera by character type and the dungeon flag, replace the current
 * camera with a clone when needed, and set follow and starting angle. ChangeTo and ResetPriority
 * then leave the chosen camera as the only active one at priority 1. _mode records the last
 * activation and steers the next activation's starting angle, the lock-on exit check in Update,
 * and CheckOverlap. While exclusive mode is held, the switching methods return without effect.
 */
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Map;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Pritavex.Core
{
	[DisallowMultipleComponent]
    public class CamController : Singleton<CamController>
    {
        /// <summary>
        /// Values stored in _mode: FREELOOK, LOCKON and AIM_VIEW are set only by their own
        /// activation paths, EVENT_CAMERA by the event and reset paths and as the starting value.
        /// </summary>
        public enum CamMode
        {
            FREELOOK,
            LOCKON,
            AIM_VIEW,
            EVENT_CAMERA,
        }

        /// <summary>
        /// Name of the child locator that LocatorFinder.Find looks up on a character to get the
        /// point a camera follows or looks at.
        /// </summary>
        public const string CAMERA_LOCATOR_NAME = "__CAMERA";
        private const string INPUT_CAMERA_HORIZONTAL = "Camera Horizontal";
        private const string INPUT_CAMERA_VERTICAL = "Camera Vertical";

        [SerializeField] private Camera _camera = default;
        /// <summary>
        /// Parent that CreateClone moves retired cameras under until DestroyGabage removes them.
        /// </summary>
        [SerializeField] private Transform _gabages = default;

        [Header("Settings")]
        [SerializeField] private float _sensitivity = 100;
        /// <summary>
        /// Radius of the sphere around the rendered camera that CheckOverlap tests.
        /// </summary>
        [SerializeField] private float _overlapRadius = .3f;

        [Header("CinemachineBrain")]
        [SerializeField] private Cinemachine.CinemachineBrain _brain = default;

        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera _initialCamera = default;

        /// <summary>
        /// Custom blends copied from the brain in Awake; SetCinemachineBlenderSettings always keeps
        /// these and appends any extra ones.
        /// </summary>
        private List<Cinemachine.CinemachineBlenderSettings.CustomBlend> _defaultCustomBlends = new List<Cinemachine.CinemachineBlenderSettings.CustomBlend>();

        /// <summary>
        /// Templates picked by character type and dungeon flag; they are passed by ref so
        /// CreateClone can swap in a fresh copy, after which the field itself points at the copy.
        /// </summary>
        [Header("FreeLook")]
        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera _fieldHumanFreeLook = default;

        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera _fieldVehicleFreeLook = default;

        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera _dungeonHumanFreeLook = default;

        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera _dungeonVehicleFreeLook = default;

        /// <summary>
        /// Chosen the same way as the free-look cameras, keyed on whether the follower is a
        /// HumanBattleBrain.
        /// </summary>
        [Header("LockOn")]
        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera _fieldHumanLockOn = default;

        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera _fieldVehicleLockOn = default;

        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera _dungeonHumanLockOn = default;

        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera _dungeonVehicleLockOn = default;

        /// <summary>
        /// The aim camera is used directly and never cloned; Awake caches its POV component and its
        /// starting field of view and horizontal speed as the defaults that activation restores and
        /// zoom scales.
        /// </summary>
        [Header("AimView")]
        [SerializeField]
        private Cinemachine.CinemachineVirtualCamera _aimView = default;

        [SerializeField] private LayerMask _overlapCollisionLayerMask = default;

        /// <summary>
        /// Camera last passed to ChangeTo, or _initialCamera before any; ResetToInitialCamera does
        /// not update it.
        /// </summary>
        private Cinemachine.CinemachineVirtualCameraBase _currentVirtualCamera = default;
        private Cinemachine.CinemachineVirtualCameraBase _prev = default;
        /// <summary>
        /// Every camera that ResetPriority zeroes and deactivates and that Update scans; free-look
        /// and lock-on activations add their cameras and CreateClone removes retired ones.
        /// </summary>
        private List<Cinemachine.CinemachineVirtualCameraBase> _allVirtualCameras = default;

        private bool _previousReverseCameraYAxisFlag = default;
        private bool _previousReverseCameraXAxisFlag = default;

        private CamMode _mode = CamMode.EVENT_CAMERA;

        public Transform Following { get { return _following; } }
        public Camera Camera { get { return _camera; } }
        private float _y = default;
        private float _z = default;
        private Cinemachine.CinemachinePOV _aimViewPov = default;
        private float _defaultAimViewFov = default;
        private float _defaultAimViewSpeed = default;
        private Transform _following = default;
        /// <summary>
        /// Reused buffer for the overlap query, so at most 100 colliders are recorded per frame;
        /// _lastOverlapFrame marks the frame it was filled.
        /// </summary>
        private Collider[] _overlaps = new Collider[100];
        private int _lastOverlapFrame = -1;

        /// <summary>
        /// Look-at target of the last lock-on activation; leaving lock-on does not clear it.
        /// </summary>
        private BattleBrainBase _lastLookAtChara = default;

        public BattleBrainBase LastLookAtChara { get { return _lastLookAtChara; } }

        /// <summary>
        /// Lock depth: each LockPlayerControl adds one and each UnlockPlayerControl removes one,
        /// and stick input reaches the free camera only at zero, so calls must be paired.
        /// </summary>
        private int _lockUserControl = 0;

        /// <summary>
        /// A flag, not a count: RequestExclusive sets it and ReleaseExclusive clears it, so
        /// exclusive requests cannot nest.
        /// </summary>
        private bool _isExclusiveMode;

        protected override void Awake()
        {
            base.Awake();

            // Starts the list with every active virtual camera found under this object, templates
            // included.
            _allVirtualCameras = new List<Cinemachine.CinemachineVirtualCameraBase>(GetComponentsInChildren<Cinemachine.CinemachineVirtualCameraBase>());
            foreach (Transform child in transform)
            {
                var virtualCamera = GetComponent<Cinemachine.CinemachineVirtualCameraBase>();
                if (virtualCamera != null)
                {
                    _allVirtualCameras.Add(virtualCamera);
                }
            }

            _prev = null;
            // Until the first ChangeTo the initial camera counts as current, so the first
            // activation demotes it.
            _currentVirtualCamera = _initialCamera;

            // Snapshots the brain's custom blends so SetCinemachineBlenderSettings rebuilds from
            // these rather than from whatever asset it assigned last.
            if (_brain.m_CustomBlends != null)
            {
                foreach (var customBlend in _brain.m_CustomBlends.m_CustomBlends)
                {
                    _defaultCustomBlends.Add(customBlend);
                }
            }

            if (GameManager.IsSaveDataInitialized)
            {
                _previousReverseCameraYAxisFlag = GameManager.Instance.ReverseCameraYAxisFlag;
                _previousReverseCameraXAxisFlag = GameManager.Instance.ReverseCameraXAxisFlag;
            }

            _aimViewPov = _aimView.GetCinemachineComponent<Cinemachine.CinemachinePOV>();
            _defaultAimViewFov = _aimView.m_Lens.FieldOfView;
            _defaultAimViewSpeed = _aimViewPov.m_HorizontalAxis.m_MaxSpeed;
        }

        private void Update()
        {
            // Runs before stick input is applied, so if it leaves lock-on this frame, the new free
            // camera already receives this frame's input.
            UserWantsLockOnToFreeLook();

            // Stick input drives only a current camera that has a FreeCamera component, and only
            // while no control lock is held.
            if (_lockUserControl == 0 && _currentVirtualCamera != null && _currentVirtualCamera.GetComponent<FreeCamera>() != null)
            {
                var freeCamera = _currentVirtualCamera.GetComponent<FreeCamera>();

                // Each reverse flag flips its axis, and horizontal is also negated; example: both
                // axes at 1, real delta 0.02, sensitivity 100, no reversal gives deltaX -2 and
                // deltaY 1, since vertical uses half sensitivity.
                var y = GameManager.Instance.ReverseCameraYAxisFlag ? -1 : 1;
                var x = GameManager.Instance.ReverseCameraXAxisFlag ? -1 : 1;

                var deltaX = -UnityEngine.Input.GetAxis(INPUT_CAMERA_HORIZONTAL) * x * TimeManager.RealDeltaTime * _sensitivity;
                var deltaY = UnityEngine.Input.GetAxis(INPUT_CAMERA_VERTICAL) * y * TimeManager.RealDeltaTime * _sensitivity * .5f;

                freeCamera.SetDeltaAngle(deltaY, deltaX);
            }

            // If the current camera sits at priority 0 and no listed camera is above 0, the
            // current camera is raised back to 1 so the brain still has a camera to show.
            if (_currentVirtualCamera.Priority == 0)
            {
                bool allPriorityZero = true;
                for (int n = 0; n < _allVirtualCameras.Count; n++)
                {
                    if (_allVirtualCameras[n].Priority > 0)
                    {
                        allPriorityZero = false;
                        break;
                    }
                }
                if (allPriorityZero && _currentVirtualCamera != null)
                {
                    _currentVirtualCamera.Priority = 1;
                }
            }
        }

        public void LockPlayerControl([CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            ++_lockUserControl;
        }

        public void UnlockPlayerControl([CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            --_lockUserControl;
            // Going below zero is only logged; the counter stays negative, so a following
            // LockPlayerControl brings it back to zero and input stays enabled.
            if (_lockUserControl < 0)
            {
                Debug.LogErrorFormat("<ERROR> [UnlockPlayerControl] invalid lock count. _lockPlayerControl:{0}", _lockUserControl);
            }
        }
        
        public void SetCinemachineBlenderSettings(Cinemachine.CinemachineBlenderSettings settings)
        {
            if (_isExclusiveMode)
            {
                return;
            }

            // Builds a new settings asset each call from the Awake snapshot plus the given blends,
            // so blends from an earlier call never carry over; null leaves only the defaults.
            var newCustomBlends = new List<Cinemachine.CinemachineBlenderSettings.CustomBlend>(_defaultCustomBlends);

            if (settings != null)
            {
                newCustomBlends.AddRange(settings.m_CustomBlends);
            }

            var newSettings = ScriptableObject.CreateInstance<Cinemachine.CinemachineBlenderSettings>();

            newSettings.m_CustomBlends = newCustomBlends.ToArray();

            _brain.m_CustomBlends = newSettings;
        }

        public void ResetToInitialCamera()
        {
            if(_isExclusiveMode)
            {
                return;
            }

            // Only mode and priorities change: _currentVirtualCamera stays as it was, and the
            // initial camera becomes the sole active one with no blend hint and no position
            // inheritance.
            _mode = CamMode.EVENT_CAMERA;

            // Skips the event-camera reset when no FieldController instance exists.
            FieldController.Instance?.ResetEventCameras();

            ResetPriority(_initialCamera);
        }

        public void Recenter(bool immediate = false, bool smoothing = true)
        {
            if (_isExclusiveMode)
            {
                return;
            }

            // A current camera without a FreeCamera component is left as it is.
            var freeCamera = _currentVirtualCamera.GetComponent<FreeCamera>();
            if(freeCamera != null)
            {
                freeCamera.Recenter();
            }
        }

        public void ActivateFreeLookCamera(CharacterBrainBase target, Cinemachine.CinemachineVirtualCameraBase.BlendHint? blendHint = null, bool forceNormal = false)
        {
            if(_isExclusiveMode)
            {
                return;
            }

            if(target == null)
            {
                return;
            }

            // Human characters get the human cameras and any other brain the vehicle ones;
            // FieldController.IsDungeon(forceNormal) then picks dungeon or field.
            if(target is HumanBrain)
            {
                if(FieldController.IsDungeon(forceNormal))
                {
                    ActivateFreeLookCamera(target, ref _dungeonHumanFreeLook, blendHint);
                }
                else
                {
                    ActivateFreeLookCamera(target, ref _fieldHumanFreeLook, blendHint);
                }
            }
            else
            {
                if (FieldController.IsDungeon(forceNormal))
                {
                    ActivateFreeLookCamera(target, ref _dungeonVehicleFreeLook, blendHint);
                }
                else
                {
                    ActivateFreeLookCamera(target, ref _fieldVehicleFreeLook, blendHint);
                }
            }
        }

        private void ActivateFreeLookCamera(CharacterBrainBase target, ref Cinemachine.CinemachineVirtualCamera vc, Cinemachine.CinemachineVirtualCameraBase.BlendHint? blendHint)
        {
            if (_isExclusiveMode)
            {
                return;
            }

            // Only this exact case returns early; a different target, or a camera that is not
            // current, goes on to a fresh setup.
            if (_currentVirtualCamera == vc && _currentVirtualCamera != null)
            {
                var freeCamera = _currentVirtualCamera.GetComponent<FreeCamera>();
                if (freeCamera != null && target == freeCamera.Target)
                {
                    // ターゲット変わらないなら、一度活性化したら使い捨て
                    return;
                }
            }

            _following = target.transform;

            // クローンをつくって管理から外す
            CreateClone(ref vc);

            //カメラ設定
            var currentFreeCamera = vc.GetComponent<FreeCamera>();
            currentFreeCamera.SetFollow(target);

            // Registered so ResetPriority manages it from now on.
            _allVirtualCameras.Add(vc);

            // _mode is still the previous mode here because it is set at the end. FREELOOK and
            // LOCKON copy the rendered camera's pitch and yaw, an event camera makes the new one
            // recenter, and the aim view passes its POV yaw with zero pitch.
            switch (GetCamMode())
            {
                case CamMode.FREELOOK:
                case CamMode.LOCKON:
                    var localEulerAngles = Camera.transform.rotation.eulerAngles;
                    currentFreeCamera.SetAngle(localEulerAngles.x, localEulerAngles.y);

                    break;
                case CamMode.EVENT_CAMERA:
                    currentFreeCamera.Recenter();

                    break;
                case CamMode.AIM_VIEW:
                    // _currentVirtualCamera is still the aim view at this point because ChangeTo
                    // runs later, so the cast reads the aim camera's POV.
                    var x = ((Cinemachine.CinemachineVirtualCamera)_currentVirtualCamera).GetCinemachineComponent<Cinemachine.CinemachinePOV>().m_HorizontalAxis.Value;

                    currentFreeCamera.SetAngle(0, x);

                    break;
                default:
                    throw new NotImplementedException();
            }

            currentFreeCamera.UpdateTransform();

            // ChangeTo makes vc current; ResetPriority then zeroes and deactivates every listed
            // camera, the old one included, before raising vc alone, and a non-null blendHint also
            // makes vc inherit position.
            ChangeTo(vc);
            FieldController.Instance.ResetEventCameras();
            ResetPriority(vc, blendHint);

            _mode = CamMode.FREELOOK;
        }

        public void ActivateLockOnCamera(BattleBrainBase followChara, BattleBrainBase lookAtChara, bool forceNormal = false)
        {
            if(_isExclusiveMode)
            {
                return;
            }

            // The same character on both sides, or no look-at target, falls back to free look on
            // the follower.
            if(followChara == lookAtChara || lookAtChara == null)
            {
                ActivateFreeLookCamera(followChara.GetComponent<CharacterBrainBase>());
                return;
            }

            if (followChara is HumanBattleBrain)
            {
                if (FieldController.IsDungeon(forceNormal))
                {
                    ActivateLockOnCamera(followChara, lookAtChara, ref _dungeonHumanLockOn);
                }
                else
                {
                    ActivateLockOnCamera(followChara, lookAtChara, ref _fieldHumanLockOn);
                }
            }
            else
            {
                if (FieldController.IsDungeon(forceNormal))
                {
                    ActivateLockOnCamera(followChara, lookAtChara, ref _dungeonVehicleLockOn);
                }
                else
                {
                    ActivateLockOnCamera(followChara, lookAtChara, ref _fieldVehicleLockOn);
                }
            }
        }

        /// <summary>
        /// Unlike free look there is no reuse check, so a lock-on camera that is already current is
        /// always replaced by a fresh clone; the exclusive check is left to the public caller.
        /// </summary>
        private void ActivateLockOnCamera(BattleBrainBase followChara, BattleBrainBase lookAtChara, ref Cinemachine.CinemachineVirtualCamera vc)
        {
            _following = followChara.transform;
            _lastLookAtChara = lookAtChara;

            // クローンをつくって管理から外す
            CreateClone(ref vc);

            //カメラ設定
            var lockonCamera = vc.GetComponent<LockonCamera>();
            // Follow and look-at both use the characters' camera locators rather than their root
            // transforms.
            lockonCamera.SetFollow(LocatorFinder.Find(followChara.gameObject, CAMERA_LOCATOR_NAME));
            lockonCamera.SetLookAt(LocatorFinder.Find(lookAtChara.gameObject, CAMERA_LOCATOR_NAME));
            lockonCamera.UpdateTransform();

            _allVirtualCameras.Add(vc);

            ChangeTo(vc);
            FieldController.Instance.ResetEventCameras();
            // No blend hint is passed, so the lock-on camera does not inherit position.
            ResetPriority(vc);

            _mode = CamMode.LOCKON;
        }

        public void ActivateAimViewCamera(BattleBrainBase followChara)
        {
            if(_isExclusiveMode)
            {
                return;
            }

            _aimView.Follow = LocatorFinder.Find(followChara.gameObject, CAMERA_LOCATOR_NAME);

            var turretTransform = followChara.GetComponent<VehicleBehavior>().Turret;

            // The starting yaw matches the turret's world yaw, so aiming begins where the turret
            // points.
            _aimViewPov.m_HorizontalAxis.Value = turretTransform.rotation.eulerAngles.y;
            // Field of view and both axis speeds go back to the Awake defaults, discarding any
            // zoom from an earlier aim session.
            _aimView.m_Lens.FieldOfView = _defaultAimViewFov;
            _aimViewPov.m_HorizontalAxis.m_MaxSpeed = _defaultAimViewSpeed;
            // Horizontal input is inverted when the X reverse flag is off and not inverted when it
            // is on; vertical inversion follows the Y flag directly.
            _aimViewPov.m_HorizontalAxis.m_InvertInput = !GameManager.Instance.ReverseCameraXAxisFlag;
            _aimViewPov.m_VerticalAxis.m_MaxSpeed = _defaultAimViewSpeed;
            _aimViewPov.m_VerticalAxis.m_InvertInput = GameManager.Instance.ReverseCameraYAxisFlag;


            ChangeTo(_aimView);
            FieldController.Instance.ResetEventCameras();
            // BlendHint.None is passed as a value, so ResetPriority still turns on position
            // inheritance while setting the hint to None.
            ResetPriority(_aimView, Cinemachine.CinemachineVirtualCameraBase.BlendHint.None);

            _mode = CamMode.AIM_VIEW;
        }

        public void ZoomInAimCamera()
        {
            // Each call narrows the field of view by DeltaTime divided by TimeScale times the
            // AIM_VIEW_ZOOM_SENSITIVITY constant, clamped between AIM_VIEW_ZOOM_IN_LIMIT and the
            // default, so the change per call grows with frame time.
            var fov = Mathf.Clamp(_aimView.m_Lens.FieldOfView - TimeManager.SystemTime.DeltaTime / TimeManager.SystemTime.TimeScale * Const.Get("AIM_VIEW_ZOOM_SENSITIVITY"), Const.Get("AIM_VIEW_ZOOM_IN_LIMIT"), _defaultAimViewFov);

            SetupAimCamera(fov);
        }

        public void ZoomOutAimCamera()
        {
            // Same rate and clamp as zooming in; the default field of view is the widest it can
            // reach.
            var fov = Mathf.Clamp(_aimView.m_Lens.FieldOfView + TimeManager.SystemTime.DeltaTime / TimeManager.SystemTime.TimeScale * Const.Get("AIM_VIEW_ZOOM_SENSITIVITY"), Const.Get("AIM_VIEW_ZOOM_IN_LIMIT"), _defaultAimViewFov);

            SetupAimCamera(fov);
        }

        private void SetupAimCamera(float fov)
        {
            _aimView.m_Lens.FieldOfView = fov;

            // Turn speed scales with field of view; example: default 60 at speed 300, zoomed to
            // 30, gives speed 150, so a tighter view turns more slowly.
            var speed = _defaultAimViewSpeed * (fov / _defaultAimViewFov);

            _aimViewPov.m_HorizontalAxis.m_MaxSpeed = speed;
            _aimViewPov.m_VerticalAxis.m_MaxSpeed = speed;
        }

        public void ActivateSimpleEventCamera(string cameraIdentity, Cinemachine.CinemachineVirtualCameraBase.BlendHint? blendHint)
        {
            if(_isExclusiveMode)
            {
                return;
            }

            // Event cameras follow nothing; only this overload clears the follow target.
            _following = null;

            // カメラとニア・クリップの設定
            var gameObject = IdentifiedObjectManager.Get(cameraIdentity);
            if (gameObject == null)
            {
                // An unknown identity, or an object without a virtual camera, throws instead of
                // leaving the current camera in place.
                throw new System.Exception(string.Format("Invalid identity. cameraIdentity='{0}'", cameraIdentity));
            }
            var vc = gameObject.GetComponent<Cinemachine.CinemachineVirtualCameraBase>();
            if (vc == null)
            {
                throw new System.Exception(string.Format("'{0}' doesn't have CinemachineVirtualCameraBase component.", cameraIdentity));
            }

            ActivateSimpleEventCamera(vc, blendHint);
        }

        public void ActivateSimpleEventCamera(Cinemachine.CinemachineVirtualCameraBase vc, Cinemachine.CinemachineVirtualCameraBase.BlendHint? blendHint)
        {
            if(_isExclusiveMode)
            {
                return;
            }

            if (vc == null) { throw new ArgumentNullException("Argument 'vc' must not null."); }

            // Only ChangeTo runs: no clone, no ResetPriority and no event-camera reset, so other
            // cameras keep their activity and priority, and vc is not added to _allVirtualCameras.
            ChangeTo(vc);

            _mode = CamMode.EVENT_CAMERA;
        }

        /// <summary>
        /// Each request must be matched by exactly one release; requesting twice, or releasing when
        /// not held, throws.
        /// </summary>
        public void RequestExclusive()
        {
            if(_isExclusiveMode)
            {
                throw new System.InvalidProgramException("request duplicated.");
            }

            _isExclusiveMode = true;
        }

        public void ReleaseExclusive()
        {
            if(!_isExclusiveMode)
            {
                throw new System.InvalidProgramException("not exclusive-mode.");
            }

            _isExclusiveMode = false;
        }

        /// <summary>
        /// Only the current camera is replaced. It drops to priority 0, is scheduled for
        /// destruction, leaves the list and moves under _gabages keeping its world pose. The ref
        /// argument then becomes a copy under this object with the same name and sibling index. A
        /// camera that is not current is returned unchanged.
        /// </summary>
        private void CreateClone<T>(ref T vc)
            where T : Cinemachine.CinemachineVirtualCameraBase
        {
            if (vc == _currentVirtualCamera)
            {
                var name = vc.gameObject.name;
                var siblingIndex = vc.transform.GetSiblingIndex();

                vc.Priority = 0;
                StartCoroutine(DestroyGabage(vc));

                _allVirtualCameras.Remove(vc);

                vc.transform.SetParent(_gabages, true);

                vc = Instantiate(vc, transform);

                vc.gameObject.name = name;

                vc.transform.SetSiblingIndex(siblingIndex);
            }
        }

        /// <summary>
        /// WaitForSecondsRealtime is unscaled, so the retired camera is destroyed 5 real seconds
        /// later even while time is paused.
        /// </summary>
        private IEnumerator DestroyGabage(Cinemachine.CinemachineVirtualCameraBase vc)
        {
            yield return new WaitForSecondsRealtime(5);

            Destroy(vc.gameObject);
        }

        private Transform GetCameraTargetTransform(Transform target)
		{
            return LocatorFinder.Find(target.gameObject, CAMERA_LOCATOR_NAME);
        }

        /// <summary>
        /// Every listed camera is set to priority 0 and deactivated, then solo alone is raised to 1
        /// and activated. For a CinemachineVirtualCamera the transition settings are read, changed
        /// and assigned back. A blend hint turns on position inheritance with that hint, and no
        /// hint turns it off and restores the default hint.
        /// </summary>
        private void ResetPriority(Cinemachine.CinemachineVirtualCameraBase solo, Cinemachine.CinemachineVirtualCameraBase.BlendHint? blendHint = null)
        {
            foreach (var vc in _allVirtualCameras)
            {
                vc.Priority = 0;
                if (vc != null && vc.gameObject != null) vc.gameObject.SetActive(false); // 無効状態も表現
            }

            if (solo != null)
            {
                if (solo is Cinemachine.CinemachineVirtualCamera)
                {
                    var transitions = ((Cinemachine.CinemachineVirtualCamera)solo).m_Transitions;
                    if (blendHint != null)
                    {
                        transitions.m_InheritPosition = true;
                        transitions.m_BlendHint = blendHint.Value;
                    }
                    else
                    {
                        transitions.m_InheritPosition = false;
                        transitions.m_BlendHint = default;
                    }
                    ((Cinemachine.CinemachineVirtualCamera)solo).m_Transitions = transitions;
                }

                solo.Priority = 1;
                solo.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Moves priorities only: the old current camera goes to 0 and the next to 1, and _prev
        /// keeps the old one; activation state is left to ResetPriority.
        /// </summary>
        private void ChangeTo(Cinemachine.CinemachineVirtualCameraBase nextVirtualCamera)
        {
            if (_currentVirtualCamera != null)
            {
                _currentVirtualCamera.Priority = 0;
            }
            nextVirtualCamera.Priority = 1;

            _prev = _currentVirtualCamera;
            _currentVirtualCamera = nextVirtualCamera;
        }

        /// <summary>
        /// Reports whether the collider lies within _overlapRadius of the rendered camera; in aim
        /// or event mode it always returns false.
        /// </summary>
        public bool CheckOverlap(Collider collider)
        {
            if (_mode == CamMode.FREELOOK || _mode == CamMode.LOCKON)
            {
                // The sphere query runs once per frame and later calls that frame reuse its
                // results. The buffer is cleared first because the query fills only as many slots
                // as it finds, leaving older entries in the rest.
                if (_lastOverlapFrame != Time.frameCount)
                {
                    // チラつき防止のため同フレーム内キャッシュ
                    for (int n = 0; n < _overlaps.Length; n++)
                    {
                        _overlaps[n] = null;
                    }
                    Physics.OverlapSphereNonAlloc(_camera.transform.position, _overlapRadius, _overlaps, _overlapCollisionLayerMask);
                    _lastOverlapFrame = Time.frameCount;
                }

                for (int n = 0; n < _overlaps.Length; n++)
                {
                    if (_overlaps[n] == collider)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Called from Update every frame; in lock-on, either camera axis past 0.2 in magnitude
        /// switches to free look on the followed character, so 0.15 stays locked and -0.3 leaves.
        /// </summary>
        public void UserWantsLockOnToFreeLook()
        {
            if (GetCamMode() == CamMode.LOCKON)
            {
                // ユーザーが自由に見たいと感じたかどうか
                var x = UnityEngine.Input.GetAxis(INPUT_CAMERA_HORIZONTAL);
                var y = UnityEngine.Input.GetAxis(INPUT_CAMERA_VERTICAL);
                if (Mathf.Abs(x) > 0.2f || Mathf.Abs(y) > 0.2f)
                {
                    ActivateFreeLookCamera(_following.GetComponent<CharacterBrainBase>());
                }
            }
        }

        /// <summary>
        /// Returns the mode set by the last activation; the free-look path reads it before
        /// overwriting it.
        /// </summary>
        public CamMode GetCamMode()
        {
            return _mode;
        }
    }
}
