using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Game.Tests
{
	// The Dogs game from the camp into the first quest's dungeon: New Game sends the new dog into
	// QUEST_000, whose floor is generated from the quest's dungeon data and the run's seed, with the
	// dog at the start tile and the dungeon HUD open.
	[Collection("EngineHost")]
	public class DogsDungeonTests
	{
		const string Enter = "Decide KeyBoard";

		// New Game through the start; a test data folder (tests/Game.Tests/Data/<name>) may stand before the game's data.
		static ProgramRun NewGame(string testData = null)
		{
			var run = new ProgramRun();
			run.Call("Start.Program", "Launch", "dogs", World.Root, Path.Combine(Path.GetTempPath(), "dogs-dungeon-" + Guid.NewGuid().ToString("N")));
			if (testData != null)
				((List<string>)run.T("UnityEngine.EngineHost").GetProperty("DataFolders").GetValue(null)).Insert(0, Path.Combine(World.Root, "tests", "Game.Tests", "Data", testData));
			run.Call("Start.Program", "Play", new[] { Enter, Enter, Enter }, 30);
			return run;
		}

		static List<int> Seeds(ProgramRun run) => (List<int>)run.Call("Dogs.Map.DungeonManager", "GetRandomSeed");

		[Fact]
		public void NewGameReachesTheFirstQuestsDungeonWithTheDogAtItsStart()
		{
			var run = NewGame("QuestNoEnemies");	// the floor's enemy would reach the idle dog and bite (fighting is its own job)
			Assert.Equal("dungeon", ((dynamic)run.Call("UnityEngine.SceneManagement.SceneManager", "GetActiveScene")).name);
			Assert.True((bool)run.Call("DunGen.RuntimeDungeon", "IsDungeonStarted"));
			Assert.False((bool)run.T("Dogs.Core.GameManager").GetProperty("IsUserControlLocked").GetValue(null));

			// DG_000's first floor: three rooms of the CAVE_00 flow from its start tile to its goal,
			// laid from the run's seed for that floor
			var generator = run.Find("DunGen.RuntimeDungeon").Generator;
			Assert.Equal("Complete", generator.Status.ToString());
			Assert.Equal(Seeds(run)[0], (int)generator.ChosenSeed);
			var tiles = ((IEnumerable)generator.CurrentDungeon.MainPathTiles).Cast<dynamic>().ToList();
			Assert.Equal(new[] { "StartTile(Clone)", "RoomTile(Clone)", "GoalTile(Clone)" }, tiles.Select(t => (string)t.name));

			// the new game's dog stands at the start tile's spawn point
			var dog = run.Call("Dogs.Core.GameManager", "GetPlayerGameObject", 0) as dynamic;
			Assert.Same(run.Call("Dogs.Core.GameManager", "GetActivePc"), dog.GetComponent(run.T("Dogs.Character.DogBrain")).GetEntity());
			Assert.Equal(tiles[0].transform.Find("PlayerSpawn").position, dog.transform.position);
			Assert.NotEqual(tiles[2].transform.position, dog.transform.position);
			// the opening quest's first floor leaves the dog with 30 HP (of its 110), less what the floor's enemy has taken since
			Assert.InRange((int)dog.GetComponent(run.T("Dogs.Character.DogBrain")).GetEntity().Hp, 1, 30);

			// the dungeon HUD is open on the player's status
			Assert.True(run.Find("Garvaren.UI.PlayerStatusHudController").gameObject.activeInHierarchy);
		}

		[Fact]
		public void AFloorsMasterSeedStandsForTheRunsSeed()
		{
			var run = NewGame("DungeonSeed"); // DG_000's first floor with RandomSeed 4242
			Assert.True((bool)run.Call("DunGen.RuntimeDungeon", "IsDungeonStarted"));
			Assert.Equal(4242, Seeds(run)[0]);
			Assert.Equal(4242, (int)run.Find("DunGen.RuntimeDungeon").Generator.ChosenSeed);
		}
	}
}
