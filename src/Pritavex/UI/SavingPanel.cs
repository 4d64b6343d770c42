/*
 * Shows a saving indicator. Show activates it at once, and Hide asks for it to be hidden. Update
 * then keeps it visible until more than one unscaled second has passed since it handled the Show.
 */
using UnityEngine;

namespace Pritavex.UI
{
	public class SavingPanel : MonoBehaviour
	{
		enum State
		{
			None,
			ShowRequest, // Hide -> Show
			Draw,
			HideRequest, // Show -> Hide
			Delay,
			Done,
		}

		[SerializeField]
		GameObject _object;

		static SavingPanel _instance;

		static State _state;
		float _timeElapsed = 0;

		// Start is called before the first frame update
		void Start()
		{
			// Deactivating the object means Update does not run until Show activates it again.
			_instance = this;
			SetVisible(false);
		}

		// Update is called once per frame
		void Update()
		{
			switch(_state)
			{
				default:
					return;
				case State.ShowRequest:
					_timeElapsed = 0;
					SetVisible(true);
					_state = State.Draw;
					break;
				case State.HideRequest:
					_state = State.Delay;
					break;
				case State.Delay:
					if (_timeElapsed > 1)
					{
						SetVisible(false);
						_state = State.Done;
					}
					break;
				case State.Draw:
					break;
			}

			// Time adds up from the handled Show, so even a Hide called right away leaves the
			// panel visible for just over one second.
			_timeElapsed += Time.unscaledDeltaTime;
		}

		void SetVisible(bool visible)
		{
			gameObject.SetActive(visible);
		}

		public static void Show()
		{
			_state = State.ShowRequest;
			_instance.SetVisible(true);
		}

		public static void Hide()
		{
			_state = State.HideRequest;
		}
	}

}
