/*
 * Opens a one-message popup with an OK target for the menu cursor and tracks its lifetime in
 * static fields. Open loads the prefab asynchronously, so the dialog exists only after the load
 * callback runs; until then IsEnd reports false through the Preparation state. OnDecide, or the
 * object being destroyed, hands the cursor back and sets the state to Done.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using Pritavex.Core;
using Pritavex.Library;

namespace Pritavex.UI {
	public class PopupDialog : MonoBehaviour {
		enum State {
			None,
			Preparation,
			Run,
			Done,
		};

		/// <summary>
		/// Static, so a second dialog opened before the first one closes replaces this reference
		/// and the shared state.
		/// </summary>
		static PopupDialog _instance = null;

		[SerializeField]
		TextMeshProUGUI _text = null;
		[SerializeField]
		private MenuCursorTarget _okCursorTarget = null;
		// カーソル移動処理を行うか
		private bool _cursor_enable = false;
		// 終了処理済みか
		private bool _closed = false;

		static State _state = State.None;

		void Start() {
		}
		void Update() {

		}

		/// <summary>
		/// OnDecide calls this directly to close, so cursor restoration and the Done state happen
		/// before Unity destroys the object; a later OnDestroy fired by Unity itself does nothing.
		/// </summary>
		void OnDestroy() {
			if (_closed) {
				return;
			}
			_closed = true;
			// Undoes Init: with the cursor enabled, the pushed history entry is popped and the
			// cursor moved back; otherwise the current cursor target is cleared.
			if (_cursor_enable) {
				Singleton<MenuCursor>.Instance.MoveHistoryPop();
				Singleton<MenuCursor>.Instance.MoveBack();
			} else {
				Singleton<MenuCursor>.Instance.ResetCurrent(null);
			}
			if (_instance) {
				_instance = null;
			}
			// Unity destroys the object at the end of the frame, so the line below still runs.
			Destroy(gameObject);

			_state = State.Done;
		}
		
		void Init() {
			if (_cursor_enable) {
				Singleton<MenuCursor>.Instance.MoveInto(_okCursorTarget);
				Singleton<MenuCursor>.Instance.MoveHistoryPush();
			} else {
				Singleton<MenuCursor>.Instance.ResetCurrent(_okCursorTarget);
			}
		}

		/// <summary>
		/// ダイアログを生成する
		/// </summary>
		/// <param name="cursor_enable">true処理有り、false処理無し</param>
		/// <param name="root_obj">nullならOverlayキャンバス直下に生成し、（nullでなければ）与えたオブジェクトの下に生成する。</param>
		public static void Open(string message, bool cursor_enable, GameObject root_obj = null) {
			_state = State.Preparation;
			AssetUtils.LoadAsset<GameObject>("PopupDialog", delegate (GameObject prefab) {
				if (root_obj == null) {
					// Without a parent, the dialog goes under the scene object named "Canvas -
					// ScreenOverlay".
					root_obj = GameObject.Find("Canvas - ScreenOverlay");
				}
				GameObject new_obj = Instantiate(prefab, root_obj.transform);
				// As the last sibling it is drawn on top of the parent's other children.
				new_obj.transform.SetAsLastSibling();
				_instance = new_obj.GetComponent<PopupDialog>();
				_instance._text.text = message;
				_instance._cursor_enable = cursor_enable;
				_instance.Init();

				_state = State.Run;
			}, false, false);
		}

		public void OnDecide() {
			OnDestroy();
		}

		/// <summary>
		/// ダイアログの寿命を見る
		/// </summary>
		/// <returns>
		/// true == 生存していない/生存しているかどうかしらない
		/// false == 生存している
		/// </returns>
		public static bool IsEnd() {
			// None and Done report true; Preparation and Run report false.
			switch (_state) {
				case State.None:
					return true;
				case State.Preparation:
					return false;
				case State.Run:
					return false;
				case State.Done:
					return true;
				default:
					break;
			}
			return true;
		}
	}
}
