/*
 * Tracks the single interactable ActionTarget the player's trigger volume currently overlaps and
 * drives an on-screen prompt icon above it. Trigger callbacks pick or drop the handled target.
 * Assigning the Handling property shows or hides the icon through its Animator. Update clears the
 * target whenever control or time is locked or the target stops being usable. LateUpdate moves the
 * icon to the target's screen position each frame. The marker objects are looked up in Start, so
 * the trigger and setter paths can run before they exist; ShowMarker and HideMarker null-check
 * them for that reason.
 */
using UnityEngine;
using UnityEngine.Events;

using Pritavex.Core;

namespace Pritavex.Interact
{
	/// <summary>
	/// Needs its own Collider as the detection trigger; only one detector per object is allowed.
	/// </summary>
	[RequireComponent(typeof(Collider))]
	[DisallowMultipleComponent]
	public class ActionDetector : MonoBehaviour
	{

		//-----------------------------------------------------------------
		// Private Fields
		//-----------------------------------------------------------------

		[SerializeField] private ActionTargetEvent _onDetectEvent;
		[SerializeField] private ActionTargetEvent _onLostEvent;
		
		/// <summary>
		/// Resolved by name in Start; null until then.
		/// </summary>
		[System.NonSerialized] private GameObject _marker;
		[System.NonSerialized] private GameObject _markerImage;
		[System.NonSerialized] private Animator _anim;
		[System.NonSerialized] private Collider _collider;

		/// <summary>
		/// Always write through Handling rather than this field, so the marker state follows the
		/// target.
		/// </summary>
		private ActionTarget _handling;
		private Vector3 _tmpPos3d;

		private Vector3 _last_position = Vector3.zero;

		/// <summary>
		/// Cache of the previous frame's target and collider. LateUpdate keeps placing the icon
		/// over this target after Handling is cleared, so the "Out" animation plays in place.
		/// </summary>
		private Transform _lastTarget = null;
		private Collider _lastCollider = null;
		/// <summary>
		/// True between ShowMarker and HideMarker; Update only runs its release checks while it is
		/// set.
		/// </summary>
		private bool _show = false;

		
		//-----------------------------------------------------------------
		// Properties
		//-----------------------------------------------------------------

		private ActionTarget Handling
		{
			get { return this._handling; }
			// A target with HideCursor set is still handled, but no icon is shown for it.
			set
			{
				this._handling = value;
				if (this._handling != null)
				{
					if (!this._handling.HideCursor)
					{
						this.ShowMarker();
					}
				}
				else
				{
					this.HideMarker();
				}
			}
		}
		
		//-----------------------------------------------------------------
		// Unity function
		//-----------------------------------------------------------------

		private void Awake()
		{
			// The object must also carry a Renderer; it is switched off so the detection volume is
			// not drawn.
			this.GetComponent<Renderer>().enabled = false;
			this._collider = this.GetComponent<Collider>();
		}

		private void Start()
		{
			// Depends on a scene object named "InteractIcon" with a child "Icon" that has an
			// Animator.
			this._marker = GameObject.Find("InteractIcon");
			this._markerImage = this._marker.transform.Find("Icon").gameObject;
			this._anim = this._markerImage.GetComponent<Animator>();
		}

		private void OnEnable()
		{
			this._collider.enabled = true;
		}

		private void OnDisable()
		{
			// Drops the target and hides the icon before the trigger stops, so no stale prompt
			// remains.
			this.Handling = null;
			this._collider.enabled = false;
		}

		private void Update()
		{
			if(_show)
			{
                // Releases the target when control or either clock is stopped, or when it becomes
                // non-interactable or inactive. The lost event is not fired on this path.
                if (Singleton<GameManager>.Instance.IsUserControlLocked || TimeManager.SystemTime.IsStopped ||  TimeManager.InGameTime.IsStopped  || this._handling == null || this._handling.Interactable == false || !this._handling.isActiveAndEnabled || !this._handling.gameObject.activeInHierarchy)
				{
					this.Handling = null;
					this.HideMarker();
				}
			}
		}

		private void LateUpdate()
		{
			// Reuses the cached collider when the target is unchanged, which avoids a GetComponent
			// call every frame.
			var trm	= this.Handling != null ? this.Handling.transform : this._lastTarget;
			var col = (trm != null) ? ((trm == this._lastTarget) ? this._lastCollider : trm.GetComponent<Collider>()) : null;

			// A positive z in camera space means the target is in front of the camera. Behind it,
			// the icon keeps its last position.
			if (trm != null && Singleton<CamController>.Instance.Camera.transform.InverseTransformPoint(trm.position).z > 0.0f )
			{
				var bounds = col.bounds.center;
				// Horizontally centred on the collider bounds; vertically, the pivot height plus
				// the full bounds height, so the icon sits above the object.
				this._tmpPos3d.Set(
					bounds.x,
					trm.position.y + col.bounds.size.y,
					bounds.z
				);
				Vector2 point = RectTransformUtility.WorldToScreenPoint(Singleton<CamController>.Instance.Camera, this._tmpPos3d);
				this._marker.transform.position = point;
			}

			this._lastTarget = trm;
			this._lastCollider = col;
		}

		private void OnTriggerEnter(Collider other)
		{
			if (Singleton<GameManager>.Instance.IsUserControlLocked) { return; }
			if (Battle.BattleManager.IsInWar) { return; }
			if (Battle.BattleManager.IsAnyoneActioning())
			{
				return;
			}
			ActionTarget target = other.GetComponent<ActionTarget>();
			if (target != null && target.Interactable)
			{
				// The first interactable target is kept until it leaves or stops being
				// interactable; other overlapping targets cannot take it over.
				if ( this.Handling == null || !this.Handling.Interactable)
				{
					this.Handling = target;
					this._onDetectEvent.Invoke(target);
				}
			}
		}

		private void OnTriggerStay(Collider other)
		{
			// Repeating the entry check each physics step picks up a target once the locks lift or
			// the held target becomes non-interactable.
			this.OnTriggerEnter(other);
		}

		private void OnTriggerExit(Collider other)
		{
			ActionTarget target = other.GetComponent<ActionTarget>();
			if (target != null && target.Interactable)
			{
				// Leaving colliders other than the handled one are ignored.
				if(this.Handling == target)
				{
					this.Handling = null;
					this._onLostEvent.Invoke(target);
				}
			}
		}

		public void Action()
		{
			if(this.Handling != null && this.Handling.Interactable)
			{
				this.Handling.Action( this.gameObject);
				// Fires the detect event, not the lost event, before the target is cleared.
				this._onDetectEvent.Invoke(this.Handling);
				this.Handling = null;
			}
		}

		private void ShowMarker()
		{
			_show = true;
			if (_markerImage != null)
			{
				_markerImage.SetActive(true);
			}
			if (_anim != null)
			{
				_anim.SetTrigger("In");
				_anim.ResetTrigger("Out");
			}
		}

		private void HideMarker()
		{
			// Only triggers the fade-out. The icon object is not deactivated.
			_show = false;
			if (_anim != null)
			{
				_anim.SetTrigger("Out");
				_anim.ResetTrigger("In");
			}
		}
		
		[System.Serializable]
		public class ActionTargetEvent : UnityEvent<ActionTarget> { }
	}
}
