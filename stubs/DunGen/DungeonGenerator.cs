// Stand-in for DunGen's DungeonGenerator: lays the flow's tiles one after another along a main path (no branches), seeded, all in one call.
using System;
using System.Collections.Generic;
using System.Linq;
using DunGen.Graph;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DunGen
{
	[Serializable]
	public class DungeonGenerator
	{
		/// <summary>Gap between two tiles that have no doorways to join.</summary>
		public const float TileSpacing = 20f;

		public int Seed;
		public bool ShouldRandomizeSeed = true;
		public DungeonFlow DungeonFlow;
		public GameObject Root;

		public int ChosenSeed { get; private set; }
		public GenerationStatus Status { get; private set; }
		public bool IsGenerating { get; private set; }
		public Dungeon CurrentDungeon { get; private set; }

		public event GenerationStatusDelegate OnGenerationStatusChanged;

		void ChangeStatus(GenerationStatus status)
		{
			Status = status;
			OnGenerationStatusChanged?.Invoke(this, status);
		}

		/// <summary>
		/// Replaces the dungeon under Root with a new main path of Length tiles: the Start node's
		/// tile sets at depth 0, the Goal node's at the end, and between them the tile sets of the
		/// line covering each depth, each tile drawn by weight from a random stream of Seed. Joins
		/// each tile's first doorway to the previous tile's last free one, then runs every
		/// RandomProp in the tiles. Raises each status through Complete (or Failed).
		/// </summary>
		public bool Generate()
		{
			IsGenerating = true;
			ChangeStatus(GenerationStatus.PreProcessing);
			if (ShouldRandomizeSeed) Seed = new System.Random().Next();
			ChosenSeed = Seed;
			var random = new System.Random(ChosenSeed);

			if (Root == null) Root = new GameObject(Constants.DefaultDungeonRootName);
			for (int i = Root.transform.childCount - 1; i >= 0; i--)
				Object.Destroy(Root.transform.GetChild(i).gameObject);
			var dungeon = Root.GetComponent<Dungeon>() ?? Root.AddComponent<Dungeon>();
			dungeon.AllTiles.Clear();
			dungeon.MainPathTiles.Clear();
			dungeon.Connections.Clear();
			CurrentDungeon = dungeon;

			if (DungeonFlow == null || !PlaceMainPath(dungeon, random))
			{
				IsGenerating = false;
				ChangeStatus(GenerationStatus.Failed);
				return false;
			}

			ChangeStatus(GenerationStatus.PostProcessing);
			foreach (var tile in dungeon.AllTiles)
				foreach (var prop in tile.GetComponentsInChildren<RandomProp>())
					prop.Process(random, tile);

			IsGenerating = false;
			ChangeStatus(GenerationStatus.Complete);
			return true;
		}

		bool PlaceMainPath(Dungeon dungeon, System.Random random)
		{
			ChangeStatus(GenerationStatus.MainPath);
			int length = Math.Max(1, DungeonFlow.Length == null ? 1 : DungeonFlow.Length.GetRandom(random));
			GameObject previousPrefab = null;
			Tile previous = null;

			for (int i = 0; i < length; i++)
			{
				float depth = length > 1 ? i / (float)(length - 1) : 0f;
				var tileSets = TileSetsAt(i == 0 ? NodeType.Start : i == length - 1 ? NodeType.Goal : NodeType.Normal, depth);
				var table = GameObjectChanceTable.Combine(tileSets.Where(t => t != null && t.TileWeights != null).Select(t => t.TileWeights).ToArray());
				var chance = table.GetRandom(random, true, depth, previousPrefab, false);
				if (chance == null || chance.Value == null) return false;
				previousPrefab = chance.Value;

				var go = Object.Instantiate(chance.Value);
				go.transform.parent = Root.transform;
				var tile = go.GetComponent<Tile>() ?? go.AddComponent<Tile>();
				tile.Placement = new TilePlacementData { IsOnMainPath = true, NormalizedDepth = depth };
				tile.AllDoorways = go.GetComponentsInChildren<Doorway>().ToList();
				foreach (var d in tile.AllDoorways) d.Tile = tile;

				if (previous != null) Attach(dungeon, previous, tile);
				dungeon.AllTiles.Add(tile);
				dungeon.MainPathTiles.Add(tile);
				previous = tile;
			}
			return true;
		}

		/// <summary>Tile sets of the Start/Goal node, else of the line whose stretch holds the depth (the last line past the end).</summary>
		List<TileSet> TileSetsAt(NodeType type, float depth)
		{
			if (type != NodeType.Normal)
			{
				var node = DungeonFlow.Nodes.FirstOrDefault(n => n.NodeType == type);
				if (node != null) return node.TileSets;
			}
			var line = DungeonFlow.Lines.FirstOrDefault(l => depth >= l.Position && depth <= l.Position + l.Length) ?? DungeonFlow.Lines.LastOrDefault();
			return line == null ? new List<TileSet>() : line.DungeonArchetypes.Where(a => a != null).SelectMany(a => a.TileSets).ToList();
		}

		/// <summary>Moves the new tile so its first doorway meets the previous tile's last free doorway, else TileSpacing further along z.</summary>
		static void Attach(Dungeon dungeon, Tile previous, Tile tile)
		{
			var exit = previous.AllDoorways.LastOrDefault(d => d.ConnectedDoorway == null);
			var entry = tile.AllDoorways.FirstOrDefault();
			if (exit == null || entry == null || exit == entry)
			{
				tile.transform.position = previous.transform.position + new Vector3(0f, 0f, TileSpacing);
				return;
			}
			tile.transform.position += exit.transform.position - entry.transform.position;
			exit.ConnectedDoorway = entry;
			entry.ConnectedDoorway = exit;
			dungeon.Connections.Add(new DoorwayConnection(exit, entry));
		}
	}
}
