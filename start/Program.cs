using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Start
{
	// The host's part and no more: points the stand-in engine at a game's data, puts in the first
	// scene's root behaviours (and each later scene's, through EngineHost.OnSceneLoad), feeds the
	// buttons of the command line and runs the frame loop; the engine stand-in prints the log.
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length == 0 || (args[0] != "dogs" && args[0] != "pritavex"))
			{
				Console.Error.WriteLine("usage: dotnet run --project start -- dogs|pritavex [buttons... | screen]");
				return 2;
			}
			Launch(args[0], FindRoot(), Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "standin", args[0]));
			Play(args.Skip(1));
			PrintScreen();
			Console.WriteLine($"[scene] active: {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name}");
			return 0;
		}

		/// <summary>Sets the engine up for a game and puts in its launch scene (the tests call this too).</summary>
		public static void Launch(string game, string root, string saveFolder)
		{
			EngineHost.Reset();
			EngineHost.DataFolders.Clear();
			EngineHost.DataFolders.Add(Path.Combine(root, "src", game == "dogs" ? "Dogs" : "Pritavex", "Resources"));
			Directory.CreateDirectory(saveFolder);
			Application.persistentDataPath = saveFolder;
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[scene] {scene.name} ({mode})");
			if (game == "dogs") DogsScenes.Launch(); else PritavexScenes.Launch();
		}

		/// <summary>Runs until the game waits for input, then plays each argument in turn: a chord of buttons
		/// (EngineHost.QueueButtons' syntax) held for its time, then frames for the menus to answer; the
		/// argument "screen" prints the screen instead.</summary>
		public static void Play(IEnumerable<string> buttons, int framesBetween = 30)
		{
			EngineHost.Run(60 * 20);
			foreach (var b in buttons) Act(b, framesBetween);
			EngineHost.Run(60 * 10);
		}

		/// <summary>One argument as Play plays it, without Play's wait before: its chord held for its time, then frames
		/// for the menus to answer; "screen" prints the screen instead.</summary>
		public static void Act(string button, int framesBetween = 30)
		{
			if (button == "screen") { PrintScreen(); return; }
			EngineHost.QueueButtons(new[] { button });
			EngineHost.RunUntil(() => !EngineHost.InputBusy, 60 * 3600);
			EngineHost.Run(framesBetween - 1);
		}

		/// <summary>The texts the screen shows, one a line after its object's name, in drawing order.</summary>
		public static void PrintScreen()
		{
			Console.WriteLine("[screen]");
			foreach (var line in EngineHost.ScreenText()) Console.WriteLine("  " + line);
		}

		static string FindRoot()
		{
			for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				if (File.Exists(Path.Combine(d.FullName, "Game.slnx"))) return d.FullName;
			return Directory.GetCurrentDirectory();
		}
	}
}
