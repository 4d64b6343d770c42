using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
	// The Dogs game's scenes as the host knows them: the launch scene's roots, and the root
	// behaviours put in when each later scene loads (one line a scene). A scene whose roots carry
	// set fields comes as a view file, Resources/Scenes/<name>.prefab.json.
	public static class DogsScenes
	{
		public static void Launch()
		{
			EngineHost.OnSceneLoad("Launch", s => Roots(s, typeof(Garvaren.UI.CompanyLogo), typeof(Dogs.Core.AppInitializer)));
			EngineHost.OnSceneLoad("Menu", s => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/Menu")).name = s.name);
			EngineHost.OnSceneLoad("Title", s => Roots(s, typeof(Dogs.UI.Title)));
			EngineHost.OnSceneLoad("Camp", s => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/Camp")).name = s.name);
			EngineHost.OnSceneLoad("Result", s => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/Result")).name = s.name);
			EngineHost.OnSceneLoad("ThankYouForPlaying", s => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/ThankYouForPlaying")).name = s.name);
			EngineHost.OnSceneLoad("Ending", s => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/Ending")).name = s.name);
			EngineHost.OnSceneLoad("dungeon", s => UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/dungeon")).name = s.name);
			EngineHost.OnSceneLoad("DogView", s => { foreach (Transform root in Resources.Load<GameObject>("Scenes/DogView").transform) UnityEngine.Object.Instantiate(root.gameObject).name = root.name; });
			SceneManager.LoadScene("Launch");
		}

		// The scene's root object, named after the scene, holding its root behaviours.
		static void Roots(Scene s, params Type[] types)
		{
			var root = new GameObject(s.name);
			foreach (var t in types) root.AddComponent(t);
		}
	}
}
