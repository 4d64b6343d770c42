/*
 * Runs a script when a menu item is decided, and can lock menu cursor input until the script
 * engine reports that the call has finished.
 */
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Core;
using Pritavex.UI;

namespace Pritavex.ScriptEngine
{
	/// <summary>
	/// Menu 選択を契機にスクリプトを起動する
	/// </summary>
	public class ScriptPlayerOnMenu : MonoBehaviour
	{
		[SerializeField] private string _fsmEvent = "ON_DECIDED";

		[SerializeField] private bool _lockMenuCursorInput = true;

		[SerializeField] private PlayMakerFSM _fsm;

		public void Play()
		{
			// The callback captures this local, so it releases only a lock that this call took,
			// even if the flag changes while the script runs.
			bool locked = false;
			if (_lockMenuCursorInput)
			{
				MenuCursor.Instance.LockInput();
				locked = true;
			}
			EventScriptEngine.Instance.Call(gameObject, _fsmEvent,
				(ret) =>
				{
					if (locked)
					{
						MenuCursor.Instance.UnlockInput();
					}
				});
		}
	}
}
