/*
 * Watches a trigger collider for ActionTarget components, holds at most one as the current target,
 * shows an animated screen marker above it and raises detect and lost events. Trigger callbacks
 * pick and drop the target through the Handling setter, which shows or hides the marker; Update
 * drops it when time is stopped or it stops being usable, and LateUpdate moves the marker over it.
 * Start waits for AppInitializer.IsReady before looking up the marker tagged InteractIcon, so
 * until then the marker calls do nothing and LateUpdate returns early.
 */
using System;
using System.Collections;

using Dogs.Core;

using Garvaren.Core;

using UnityEngine;
using UnityEngine.Events;

namespace Garvaren.Interact
{
    [DisallowMultipleComponent, RequireComponent(typeof(Collider))]
    public class ActionDetector : MonoBehaviour
    {
        [Serializable]
        public class ActionTargetEvent : UnityEvent<ActionTarget>
        {
        }

        [SerializeField]
        private ActionTargetEvent _onDetectEvent;
        [SerializeField]
        private ActionTargetEvent _onLostEvent;

        [NonSerialized]
        private GameObject _marker;
        [NonSerialized]
        private GameObject _markerImage;
        [NonSerialized]
        private Animator _anim;
        [NonSerialized]
        private Collider _collider;

        ActionTarget _handling;
        Vector3 _tmpPos3d;
        private Transform _lastTarget;
        private Collider _lastCollider;
        private bool _show = false;
        private Vector3 _last_position = Vector3.zero;
        /// <summary>
        /// Static, so setting it blocks new detection and drops shown targets for every instance at
        /// once.
        /// </summary>
        private static bool DisableAll { get; set; }

        public static ActionDetector CreateActionDetector(Transform parent)
        {
            GameObject obj = Instantiate(Resources.Load<GameObject>("ActionDetector"), parent);
            if (parent != null)
            {
                // parent で局所的に大きさが異なっても大丈夫なように調整
                Vector3 localScale = parent.lossyScale;
                // Dividing by the parent's world scale undoes it per axis; a zero axis is treated
                // as 1, so lossyScale (2, 0.5, 0) gives localScale (0.5, 2, 1).
                obj.transform.localScale = new Vector3(
                    1.0f / ((localScale.x == 0) ? 1 : localScale.x),
                    1.0f / ((localScale.y == 0) ? 1 : localScale.y),
                    1.0f / ((localScale.z == 0) ? 1 : localScale.z)
                );
            }
            return obj.GetComponent<ActionDetector>();
        }


        private ActionTarget Handling
        {
            get
            {
                return _handling;
            }
            // A new target with HideCursor set leaves the marker as it was; clearing always hides
            // it.
            set
            {
                _handling = value;
                if (_handling != null)
                {
                    if (!_handling.HideCursor)
                    {
                        ShowMarker();
                    }
                }
                else
                {
                    HideMarker();
                }
            }
        }

        void Awake()
        {
            // 判定用空オブジェクトを隠す
            var renderer = GetComponent<Renderer>();
            // Expects a Renderer on this object; the collider cached below is used by OnEnable,
            // which Unity calls after Awake.
            renderer.enabled = false;

            _collider = GetComponent<Collider>();
        }

        IEnumerator Start()
        {
            yield return new WaitUntil(() => AppInitializer.IsReady);

            _marker = GameObject.FindGameObjectWithTag("InteractIcon");

            _markerImage = _marker.transform.Find("Icon").gameObject;

            _anim = _markerImage.GetComponent<Animator>();
        }

        void OnEnable()
        {
            _collider.enabled = true;
        }

        void OnDisable()
        {
            // Clearing here hides the marker but raises no lost event.
            Handling = null;
            _collider.enabled = false;
        }

        void Update()
        {
            // Checked only while the marker is shown.
            if (_show)
            {
                // disable all action instance
                if (DisableAll || TimeManager.SystemTime.IsStopped || TimeManager.InGameTime.IsStopped ||
                    null == _handling || false == _handling.Interactable || false == _handling.isActiveAndEnabled
                    || false == _handling.gameObject.activeInHierarchy)
                {
                    Handling = null;
                    HideMarker();
                    return;
                }
            }
        }

        void LateUpdate()
        {
            if (null == _marker)
            {
                return;
            }

            // With no target the marker keeps following the last one until another is taken; the
            // collider is reused while the target is unchanged, so GetComponent is not called
            // every frame.
            Transform targetTransform = (Handling != null ? Handling.transform : _lastTarget);
            Collider targetCollider = targetTransform != null
                ? (targetTransform == _lastTarget ? _lastCollider : targetTransform.GetComponent<Collider>())
                : null;

            if (targetTransform != null)
            {
                // カメラの後ろにいたら更新しない
                Vector3 targetPos = Camera.main.transform.InverseTransformPoint(targetTransform.position);
                // A positive z in camera space means the target is in front of the camera.
                if (0f < targetPos.z)
                {
                    Vector3 colliderCenter = targetCollider.bounds.center;
                    // The point is the collider centre in x and z at the target's y plus the
                    // bounds height: transform y 0, bounds height 2 and centre (3, 1, 5) give (3,
                    // 2, 5).
                    _tmpPos3d.Set(colliderCenter.x,
                        targetTransform.position.y + targetCollider.bounds.size.y,
                        colliderCenter.z);
                    Vector2 pos2d = RectTransformUtility.WorldToScreenPoint(Camera.main, _tmpPos3d);
                    _marker.transform.position = pos2d;
                }
            }

            _lastTarget = targetTransform;
            _lastCollider = targetCollider;
        }

        void OnTriggerEnter(Collider other)
        {
            // 触れ止め
            if (DisableAll)
            {
                return;
            }
            var action = other.GetComponent<ActionTarget>();
            if (null != action && action.Interactable)
            {
                // A usable target already held is kept, so the first to enter wins; OnTriggerStay
                // repeats this every physics step, so a target that becomes interactable, or is
                // freed after Action, is picked up while still inside.
                if (null == Handling || false == Handling.Interactable)
                {
                    Handling = action;
                    _onDetectEvent.Invoke(action);
                }
            }
        }

        void OnTriggerStay(Collider other)
        {
            OnTriggerEnter(other);
        }

        void OnTriggerExit(Collider other)
        {
            var action = other.GetComponent<ActionTarget>();
            // A target that stopped being interactable is not cleared here; Update clears it while
            // the marker is shown.
            if (null != action && action.Interactable && Handling == action)
            {
                Handling = null;
                _onLostEvent.Invoke(action);
            }
        }

        public void Action()
        {
            if (null != Handling && Handling.Interactable)
            {
                Handling.Action(this.gameObject);
                // Raises the detect event, not the lost one, before clearing.
                _onDetectEvent.Invoke(Handling);
                Handling = null;
            }
        }

        void ShowMarker()
        {
            _show = true;
            if (null != _markerImage) _markerImage.SetActive(true);
            if (null != _anim)
            {
                _anim.SetTrigger("In");
                // Resetting the opposite trigger keeps an earlier pending one from firing after
                // this one.
                _anim.ResetTrigger("Out");
            }
        }

        void HideMarker()
        {
            _show = false;
            if (null != _anim)
            {
                _anim.SetTrigger("Out");
                _anim.ResetTrigger("In");
            }
        }

        public bool IsInteractable()
        {
            // True whenever a target is held, without rechecking Interactable.
            if (Handling != null)
            {
                return true;
            }
            return false;
        }
    }
}
