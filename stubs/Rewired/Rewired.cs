// Stand-in for the Rewired input plug-in: players read the engine's device stand-in (UnityEngine.EngineHost).
// Rule: an action is held (GetButton) while the device holds a button of the action's name, pressed
// (GetButtonDown) in its first frame and released (GetButtonUp) in the frame after its last. An axis reads
// +1 while "+Axis" or "Axis" is held, -1 while "-Axis" is, else 0.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerManager players = new PlayerManager();
	}

	public class PlayerManager
	{
		readonly Dictionary<int, Player> _players = new Dictionary<int, Player>();

		public Player GetPlayer(int playerId)
		{
			if (!_players.TryGetValue(playerId, out var p)) _players[playerId] = p = new Player();
			return p;
		}
	}

	public class Player
	{
		public bool GetButtonDown(string actionName) { return EngineHost.ButtonDown(actionName); }

		public bool GetButton(string actionName) { return EngineHost.ButtonHeld(actionName); }

		public bool GetButtonUp(string actionName) { return EngineHost.ButtonUp(actionName); }

		public float GetAxis(string actionName)
		{
			return EngineHost.ButtonHeld(actionName) || EngineHost.ButtonHeld("+" + actionName) ? 1f : EngineHost.ButtonHeld("-" + actionName) ? -1f : 0f;
		}
	}
}

namespace Rewired.Integration.UnityUI
{
	/// <summary>The UI input module of the Rewired integration; the EventSystem stand-in does the work.</summary>
	public class RewiredStandaloneInputModule : MonoBehaviour { }
}

namespace Rewired.UI.ControlMapper
{
	/// <summary>Rewired's key-binding screen; nothing to bind on the device stand-in.</summary>
	public class ControlMapper : MonoBehaviour { }
}
