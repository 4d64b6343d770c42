/*
 * Starts the Dogs game from a fresh launch, plays queued buttons through the title, and checks
 * where it ends up. Run launches the "dogs" program on a new temporary save folder, records the
 * name of each scene loaded while the buttons play, and returns that list. Each test then reads
 * the game's static managers for the state that play left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dogs.Core;
using Garvaren.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    // The Dogs game through its own start: launch to the title menu, and New Game into the camp.
    [Collection("EngineHost")]
    public class DogsStartTests
    {
        const string Enter = "Decide KeyBoard";

        static List<string> Run(params string[] buttons)
        {
            var scenes = new List<string>();
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> seen = (s, m) => scenes.Add(s.name);
            // A new folder each run, so no earlier save puts Continue or Load ahead of New Game at
            // the title.
            Start.Program.Launch("dogs", World.Root, Path.Combine(Path.GetTempPath(), "dogs-start-" + Guid.NewGuid().ToString("N")));
            // Attached after Launch and removed in finally, so a failing Play leaves no handler
            // behind for later tests in the shared EngineHost collection.
            SceneManager.sceneLoaded += seen;
            try
            {
                Start.Program.Play(buttons);
            }
            finally { SceneManager.sceneLoaded -= seen; }
            return scenes;
        }

        [Fact]
        public void NewGameReachesTheCampWithANewGamesState()
        {
            // Any key; New Game, the first entry with no save; then the first choice it offers.
            var scenes = Run(Enter, Enter, Enter);
            // Take(4) keeps scenes loaded after the camp from failing the check.
            Assert.Equal(new[] { "Launch", "Menu", "Title", "Camp" }, scenes.Take(4));
            var dogs = GameManager.GetAllCharacterEntities();
            Assert.Equal("DC001", Assert.Single(dogs).CharacterId);
            Assert.Same(dogs[0], GameManager.GetActivePc());
            Assert.Equal(0, GameManager.Gold);
            Assert.Equal(3, FlagManager.GetIntegerFlag("SF_QUEST_000"));
            Assert.Equal(1, FlagManager.GetIntegerFlag("SF_QUEST_010"));
            Assert.Equal(0, FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001"));
            var items = Singleton<Garvaren.UI.InventoryManager>.Instance.GetInventoryItems().Select(i => i.ItemId).ToList();
            Assert.Contains("WP_CANNON_01", items);
            Assert.Contains("PR_BODY_01", items);
        }

        [Fact]
        public void HardcoreIsTheSecondChoice()
        {
            // "+Move Horizontal" moves to the second choice before it is confirmed.
            var scenes = Run(Enter, Enter, "+Move Horizontal", Enter);
            Assert.Contains("Camp", scenes);
            // The flag that New Game leaves at 0 is 1 here.
            Assert.Equal(1, FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001"));
        }

        [Fact]
        public void APressTheMenuDoesNotTakeLeavesItAtTheTitle()
        {
            // Only the first Enter is taken, so the menu stays at the title.
            var scenes = Run(Enter, "Decide", "Decide");
            Assert.Equal("Title", SceneManager.GetActiveScene().name);
            Assert.DoesNotContain("Camp", scenes);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<Garvaren.UI.TitleMenuRoot>());
            // the DLC the title asks about is not installed, so it shows no complete edition
            Assert.False(Dogs.DLC.DLCManager.IsFlagEnable("DLC_001"));
            var complete = (GameObject)typeof(Dogs.UI.Title).GetField("_completeEtition", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(UnityEngine.Object.FindObjectOfType<Dogs.UI.Title>());
            Assert.False(complete.activeSelf);
        }
    }
}
