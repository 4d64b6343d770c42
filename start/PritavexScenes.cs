using UnityEngine;

namespace Start
{
	// The Pritavex game's scenes as the host knows them: the launch scene's roots, and the root
	// behaviours put in when each later scene loads (one line a scene). A scene's roots are the
	// children of its view file src/Pritavex/Resources/Scenes/<scene>.prefab.json.
	public static class PritavexScenes
	{
		public static void Launch()
		{
			foreach (var s in new[] { "GameManager", "Title", "Empty", "OP_map", "OP_event", "OP_enemy", "OP_sound" }) EngineHost.OnSceneLoad(s, _ => Put(s));
			foreach (var s in new[] { "IB_map", "IB_event", "IB_enemy", "IB_sound" }) EngineHost.OnSceneLoad(s, _ => Put(s));
			Put("Launch");
		}

		static void Put(string scene)
		{
			foreach (Transform root in Resources.Load<GameObject>("Scenes/" + scene).transform) Object.Instantiate(root.gameObject).name = root.name;
		}
	}
}
