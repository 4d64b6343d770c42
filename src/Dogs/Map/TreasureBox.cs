/*
 * A treasure box that opens only once. Initialize sets the supplier id and marks the box closed.
 * OnOpenBox uses SetOpen to mark it open and turn off interaction and the effect, then OpenBox
 * plays sound and animation, generates items from the supplier at player 0's position and counts
 * the opening.
 */
using System.Collections;
using UnityEngine;
using Garvaren.Interact;
using Garvaren.Core;
using Garvaren.UI;
using Dogs.Core;

namespace Dogs.Map
{
	public class TreasureBox : MonoBehaviour
	{
		private const float DURATION = 0.5f;

		[SerializeField]
		private Transform m_modelRoot;

		[SerializeField]
		private ActionTarget _target;

		[SerializeField]
		private Animator _animator;

		[SerializeField]
		private GameObject _effect;

		public void Initialize (string supplierId)
		{
			_supplierId = supplierId;
			_openedFlag = false;
		}

		public void SetOpen()
		{
			_openedFlag = true;
			// The effect is turned off only when an action target is assigned.
			if (_target != null)
			{
				_target.Interactable = false;
				if (_effect != null)
				{
					_effect.SetActive(false);
				}
			}
		}

		public bool IsOpen()
		{
			return _openedFlag;
		}

		public void OnOpenBox ()
		{
			// Later calls are ignored once the box is open, even before OpenBox has finished.
			if (_openedFlag) { return; }
			SetOpen();
			StartCoroutine (OpenBox());
		}

		private IEnumerator OpenBox()
		{
			SoundManager.Instance.PlaySe("OPEN_BOX", SoundManager.SeType.COMMON);
			if (_animator != null)
			{
				_animator.Play("Take 001");
			}
			// Items are generated one frame after the animation starts.
			yield return null;
			GameObject player = GameManager.GetPlayerGameObject(0);
			DungeonManager.ItemGenerateTresureBox(_supplierId, player.transform.position);
			DungeonManager.AddTreasureBoxOpen();
			yield return null;
		}

		private bool _openedFlag;
		/// <summary>
		/// This default supplier is used if Initialize is never called.
		/// </summary>
		private string _supplierId = "DUMMY_BOX_DROP";
	} // end class
} // end namespace
