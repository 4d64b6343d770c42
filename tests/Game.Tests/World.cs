using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Game.Tests
{
	// Shared set-up for tests that run the Dogs code in the engine stand-in's frame loop.
	static class World
	{
		public static readonly string Root = FindRoot();

		// The build output may lie outside the tree (--artifacts-path): then this file's own place tells.
		static string FindRoot([CallerFilePath] string here = "")
		{
			foreach (var start in new[] { AppContext.BaseDirectory, here })
				for (var d = Path.GetDirectoryName(start); d != null; d = Path.GetDirectoryName(d))
					if (File.Exists(Path.Combine(d, "Game.slnx"))) return d;
			throw new DirectoryNotFoundException("Game.slnx");
		}

		/// <summary>The Dogs program from its start through New Game into the camp; as the camp loads, <paramref name="arrive"/> puts in the state earlier play leaves, through the game's own calls.</summary>
		public static void DogsToTheCamp(string save, Action arrive)
		{
			bool done = false;
			UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> camp = (s, m) =>
			{
				if (s.name != "Camp" || done) return;
				done = true;
				arrive();
			};
			Start.Program.Launch("dogs", Root, Path.Combine(Path.GetTempPath(), save + "-" + Guid.NewGuid().ToString("N")));
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += camp;
			try { Start.Program.Play(new[] { "Decide KeyBoard", "Decide KeyBoard", "Decide KeyBoard" }); }
			finally { UnityEngine.SceneManagement.SceneManager.sceneLoaded -= camp; }
		}

		/// <summary>A fresh world reading the Dogs data (test data folders under tests/Game.Tests/Data first), with the master tables loaded as AppInitializer does.</summary>
		public static void Dogs(params string[] testData)
		{
			EngineHost.Reset();
			EngineHost.DataFolders.Clear();
			foreach (var d in testData) EngineHost.DataFolders.Add(Path.Combine(Root, "tests", "Game.Tests", "Data", d));
			EngineHost.DataFolders.Add(Path.Combine(Root, "src", "Dogs", "Resources"));
			new global::Dogs.Core.MasterManager();
		}
	}
}
