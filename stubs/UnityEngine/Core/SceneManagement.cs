// Stand-in for UnityEngine.SceneManagement: scenes are names; the start puts each scene's root behaviours in.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		readonly int _handle;
		internal Scene(int handle) { _handle = handle; }
		SceneManager.Data D => SceneManager.Find(_handle);
		public string name => D?.name;
		public bool isLoaded => D?.loaded ?? false;
		internal int Handle => _handle;
		public GameObject[] GetRootGameObjects() { int h = _handle; return EngineHost.live.FindAll(g => !g.destroyed && g.transform.par is null && g.sceneHandle == h).ToArray(); }
	}

	public static class SceneManager
	{
		internal class Data { public int handle; public string name; public bool loaded; }
		static readonly List<Data> scenes = new List<Data>();
		static Data ddol, active;
		static int nextHandle, target;

		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		static SceneManager() => ResetScenes();
		internal static void ResetScenes()
		{
			scenes.Clear();
			sceneLoaded = null;
			ddol = new Data { handle = -1, name = "DontDestroyOnLoad", loaded = true };
			active = new Data { handle = ++nextHandle, name = "", loaded = true };
			scenes.Add(active);
			target = 0;
		}
		internal static int DontDestroyHandle => ddol.handle;
		internal static int TargetHandle() => target != 0 ? target : active?.handle ?? 0;
		internal static Data Find(int h) { if (h == ddol.handle) return ddol; foreach (var d in scenes) if (d.handle == h) return d; return null; }

		public static int sceneCount => scenes.Count;
		public static Scene GetActiveScene() => new Scene(active?.handle ?? 0);
		public static Scene GetSceneAt(int index) => new Scene(scenes[index].handle);
		public static Scene GetSceneByName(string name) { foreach (var d in scenes) if (d.name == name) return new Scene(d.handle); return default; }

		public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadSceneAsync(sceneName, mode);
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
		{
			var op = new AsyncOperation();
			op.work = () => Load(sceneName, mode);
			EngineHost.asyncOps.Add(op);
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
		public static AsyncOperation UnloadSceneAsync(Scene scene)
		{
			var d = Find(scene.Handle);
			if (d == null || d == ddol) return null;
			var op = new AsyncOperation();
			op.work = () => Unload(d);
			EngineHost.asyncOps.Add(op);
			return op;
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single) foreach (var d in scenes.ToArray()) Unload(d);
			var s = new Data { handle = ++nextHandle, name = name, loaded = true };
			scenes.Add(s);
			if (mode == LoadSceneMode.Single) active = s;
			var scene = new Scene(s.handle);
			target = s.handle;
			try { EngineHost.PutRoots(scene); } finally { target = 0; }
			sceneLoaded?.Invoke(scene, mode);
		}

		static void Unload(Data d)
		{
			if (!scenes.Contains(d)) return;
			foreach (var g in EngineHost.live.ToArray())
				if (!g.destroyed && g.transform.par is null && g.sceneHandle == d.handle) EngineHost.DestroyNow(g);
			scenes.Remove(d);
			d.loaded = false;
			// This stub lets the last scene be unloaded, which leaves no active scene; Unity
			// refuses to unload the last loaded scene.
			if (active == d) active = scenes.Count > 0 ? scenes[0] : null;
		}
	}
}
