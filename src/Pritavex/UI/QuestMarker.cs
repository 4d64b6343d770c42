/*
 * Places a screen-space marker over a world target and shows the player's distance to it while a
 * quest checkpoint is released but not yet cleared. Initialize stores the quest id, bit and
 * target, lets the OnInitialize hook accept or reject the marker, and registers accepted markers
 * in a static list; rejected ones are destroyed. LateUpdate positions the marker each frame and
 * destroys it once the checkpoint stops qualifying. ClearAll removes every registered marker at
 * once.
 */
using Pritavex.Core;
using Pritavex.Master;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Pritavex.UI
{
    [RequireComponent(typeof(IdentifiedObject))]
    public class QuestMarker : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _root;
        [SerializeField]
        private Image _icon;
        [SerializeField]
        private TextMeshProUGUI _distanceIndicator;
        [SerializeField]
        private TextMeshProUGUI _m;
        [SerializeField]
        private string _questId;
        [SerializeField]
        private int _bit;
        [SerializeField]
        private Transform _target;

        /// <summary>
        /// Every marker that passed Initialize and has not destroyed itself; shared by all
        /// instances and emptied by ClearAll.
        /// </summary>
        private static List<GameObject> _list = new List<GameObject>();

        private bool _initialized;

        public static void ClearAll()
        {
            // Unregisters each object's IdentifiedObject, which RequireComponent guarantees is
            // present, before destroying it, then empties the list in one step.
            for (int i = _list.Count - 1; i >= 0; --i)
            {
                GameObject obj = _list[i];
                obj.GetComponent<IdentifiedObject>().Unregister();
                Destroy(obj);
            }
            _list.Clear();
        }
        
        private void LateUpdate()
        {
            // Stays false unless every check below passes, so an uninitialized marker, a target
            // behind the camera or a missing player hides the icon, the distance and the unit
            // text.
            bool active = false;
            
            if (_initialized)
            {
                bool release = Singleton<QuestFlagManager>.Instance.GetQuestReleaseFlag(_questId, _bit);
                bool clear = Singleton<QuestFlagManager>.Instance.GetQuestClearFlag(_questId, _bit);
                if (release && !clear)
                {
                    if (_target != null)
                    {
                        Vector3 vcp = Singleton<CamController>.Instance.Camera.transform.InverseTransformPoint(_target.position);
                        // In camera space a positive z means the target is in front of the camera;
                        // otherwise nothing is moved and the marker hides.
                        if (vcp.z > 0)
                        {
                            // The point one unit above the target is projected, and only x is
                            // clamped to 32 pixels inside the screen edges. On a 1920-wide screen
                            // x stays within 32 to 1888, while y is left unclamped.
                            Vector2 rect = Singleton<CamController>.Instance.Camera.WorldToScreenPoint(_target.position + Vector3.up);

                            if (rect.x < 32)
                            {
                                rect.x = 32;
                            }
                            if (rect.x > Screen.width - 32)
                            {
                                rect.x = Screen.width - 32;
                            }

                            Camera uiCam = Singleton<PerspectiveCanvas>.Instance.UiCameraController.GetComponent<Camera>();
                            Vector2 rect2;
                            RectTransformUtility.ScreenPointToLocalPointInRectangle(Singleton<PerspectiveCanvas>.Instance.transform as RectTransform,
                                                                                    rect,
                                                                                    uiCam, 
                                                                                    out rect2);

                            _root.transform.localPosition = rect2;

                            Transform plyTr = Singleton<GameManager>.Instance.GetPlayerTransform(false);
                            if (plyTr != null)
                            {
                                // The distance is truncated, not rounded: 12.8 units shows as
                                // "12".
                                _distanceIndicator.text = ((int)((plyTr.position - _target.position).magnitude)).ToString();
                                active = true;
                            }
                        }
                    }
                }
                else
                {
                    // Once the checkpoint is cleared or no longer released, the marker leaves the
                    // static list and destroys itself; the hiding calls below still run this
                    // frame.
                    _list.Remove(gameObject);
                    Destroy(gameObject);
                }
            }

            _icon.gameObject.SetActive(active);
            _distanceIndicator.gameObject.SetActive(active);
            _m.gameObject.SetActive(active);
        }
        
        public void Initialize(IQuestGuideMaster questGuide, ICheckPointMaster checkPoint, Transform target)
        {
            _questId = questGuide.QuestId;
            _bit = checkPoint.Bit;
            _target = target;

            if (OnInitialize(questGuide, checkPoint))
            {
                _initialized = true;
            }

            if (_initialized)
            {
                _list.Add(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Hook for derived markers to refuse setup; returning false makes Initialize destroy the
        /// object without registering it.
        /// </summary>
        protected virtual bool OnInitialize(IQuestGuideMaster questGuide, ICheckPointMaster checkPoint)
        {
            return true;
        }

        protected IQuestGuideMaster _questGuide;
        protected ICheckPointMaster _checkPoint;
    }
}
