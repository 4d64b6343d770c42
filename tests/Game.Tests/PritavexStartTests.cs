/*
 * Each test launches the program on a new temporary save folder, records the name of each scene
 * loaded while its buttons are played, and then checks the game's state. The two Run overloads
 * share one path: launch, subscribe to sceneLoaded, optionally wait for the title and run a
 * callback, then play the buttons. Only the list of recorded scene names is returned. Everything
 * else is read from the game's static managers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pritavex.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The Pritavex game through its own start: launch to the title menu, and New Game into the first map.
	[Collection("EngineHost")]
	public class PritavexStartTests
	{
		static List<string> Run(params string[] buttons) => Run(null, buttons);

		static List<string> Run(Action atTitle, params string[] buttons)
		{
			var scenes = new List<string>();
			UnityEngine.Events.UnityAction<Scene, LoadSceneMode> seen = (s, m) => scenes.Add(s.name);
			Start.Program.Launch("pritavex", World.Root, Path.Combine(Path.GetTempPath(), "pritavex-start-" + Guid.NewGuid().ToString("N")));
			SceneManager.sceneLoaded += seen;
			try
			{
				// With a callback, the test waits up to 1200 frames for a TitleController. The
				// callback then changes state after the title exists but before any button is
				// played.
				if (atTitle != null)
				{
					Assert.True(EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<Pritavex.UI.TitleController>() != null, 60 * 20));
					atTitle();
				}
				Start.Program.Play(buttons);
			}
			finally { SceneManager.sceneLoaded -= seen; }
			return scenes;
		}

		[Fact]
		public void NewGameReachesTheFirstMapWithANewGamesState()
		{
			var scenes = Run("Decide", "Decide");
			// Only the first seven loads are compared in order, so any loads after them are not
			// checked.
			Assert.Equal(new[] { "GameManager", "Title", "Empty", "OP_map", "OP_event", "OP_enemy", "OP_sound" }, scenes.Take(7));
			Assert.Equal("OP", MapJumpManager.Instance.CurrentSceneName);
			var gm = GameManager.Instance;
			var taris = gm.GetPartyMenber(0);
			Assert.Equal("PC000", taris.PcId);
			Assert.Null(gm.GetPartyMenber(1));
			Assert.Equal(taris.HpMax, taris.Hp);
			Assert.Equal("HWID_HANDGUN_010", taris.GetWeapon(0).ItemId);
			Assert.Equal(0, gm.Gold);
			Assert.Equal(0, gm.GetIntegerFlag("SF_Z_EVENT_0010_ZENMETSU"));
			Assert.False(gm.IsUserControlLocked);
			// the player stands at the jump point OP_0010
			Assert.Equal("OP", taris.LastSceneName);
			var brain = UnityEngine.Object.FindObjectOfType<Pritavex.Character.HumanBrain>();
			var point = GameObject.Find("OP_0010/Human0").transform.position;
			Assert.Equal(point.x, brain.transform.position.x, 3);
			Assert.Equal(point.z, brain.transform.position.z, 3);
		}

		[Fact]
		public void AHeldDirectionWalksThePlayerAtTheAnimationsSpeed()
		{
			// once the map is up, forward (the camera's way) for 2 s: the character's run goes 4 units a second at Forward 1 (root motion)
			Run("Decide", "Decide", "-@3", "+Move Vertical@2");
			var player = UnityEngine.Object.FindObjectOfType<Pritavex.Character.HumanBrain>().transform.position;
			var walked = player - GameObject.Find("OP_0010/Human0").transform.position;
			// Two seconds at 4 units a second comes to 8 units, and the range allows half a unit
			// either way.
			Assert.InRange(new Vector2(walked.x, walked.z).magnitude, 7.5f, 8.5f);
			// the main camera follows on the field's free camera, 8 units behind the player
			var behind = player - Camera.main.transform.position;
			Assert.InRange(new Vector2(behind.x, behind.z).magnitude, 7.5f, 8.1f);
		}

		[Fact]
		public void APlayerWhoReachedHardChoosesTheModeFirst()
		{
			// Raising the highest difficulty reached makes New Game open the mode choice, where
			// Cursor Down picks the second mode, HARD.
			var scenes = Run(() => GameManager.Instance.systemSaveData._selectMaxDifficulty = GameManager.SaveData.Difficulty.HARD,
				"Decide", "Decide", "Cursor Down", "Decide");
			Assert.Contains("OP_map", scenes);
			Assert.Equal(GameManager.SaveData.Difficulty.HARD, GameManager.Instance.Difficulty);
			Assert.Equal("PC000", GameManager.Instance.GetPartyMenber(0).PcId);
		}

		[Fact]
		public void APressTheMenuDoesNotTakeLeavesItAtTheTitle()
		{
			// Neither press is taken by the title menu, so no map loads.
			var scenes = Run("Cancel", "Jump");
			Assert.Equal("Title", SceneManager.GetActiveScene().name);
			Assert.DoesNotContain("OP_map", scenes);
			Assert.True(MasterManager.Instance.IsCompleted);
			Assert.True(SaveManager.IsReady());
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<Pritavex.UI.TitleController>());
		}
	}
}
