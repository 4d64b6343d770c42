// Stand-in for DunGen's data types (tiles, doorways, flows, tile sets, ranges) that the project's DunGen adapters and dungeon code use.
using System;
using System.Collections.Generic;
using DunGen.Graph;
using UnityEngine;

namespace DunGen
{
	[Serializable]
	public class IntRange
	{
		public int Min;
		public int Max;

		public IntRange() { }
		public IntRange(int min, int max) { Min = min; Max = max; }

		/// <summary>A value from Min to Max, both included.</summary>
		public int GetRandom(System.Random random) { return Max <= Min ? Min : random.Next(Min, Max + 1); }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class AcceptGameObjectTypesAttribute : Attribute
	{
		public GameObjectFilter Filter { get; private set; }
		public AcceptGameObjectTypesAttribute(GameObjectFilter filter) { Filter = filter; }
	}

	/// <summary>A weighted entry of a <see cref="GameObjectChanceTable"/>.</summary>
	[Serializable]
	public class GameObjectChance
	{
		public GameObject Value;
		public float MainPathWeight = 1f;
		public float BranchPathWeight = 1f;
		public AnimationCurve DepthWeightScale = AnimationCurve.Linear(0, 1, 1, 1);
		public TileSet TileSet;

		public GameObjectChance() { }

		public GameObjectChance(GameObject value, float mainPathWeight, float branchPathWeight, TileSet tileSet)
		{
			Value = value;
			MainPathWeight = mainPathWeight;
			BranchPathWeight = branchPathWeight;
			TileSet = tileSet;
		}

		/// <summary>The path's weight scaled by the depth curve at the given 0..1 depth.</summary>
		public float GetWeight(bool isOnMainPath, float normalizedDepth)
		{
			float weight = isOnMainPath ? MainPathWeight : BranchPathWeight;
			return DepthWeightScale == null ? weight : weight * DepthWeightScale.Evaluate(normalizedDepth);
		}
	}

	/// <summary>Tiles to choose from, with their weights.</summary>
	public class TileSet : ScriptableObject
	{
		public GameObjectChanceTable TileWeights = new GameObjectChanceTable();
	}

	/// <summary>The tile sets a stretch of the main path draws from.</summary>
	public class DungeonArchetype : ScriptableObject
	{
		public List<TileSet> TileSets = new List<TileSet>();
	}

	/// <summary>The layout recipe: a main path Length long, its Start/Goal nodes and the lines between them.</summary>
	public class DungeonFlow : ScriptableObject
	{
		public IntRange Length = new IntRange();
		public List<GraphNode> Nodes = new List<GraphNode>();
		public List<GraphLine> Lines = new List<GraphLine>();
	}

	public class DoorwaySocket : ScriptableObject
	{
	}

	public sealed class Key
	{
	}

	public class KeyManager : ScriptableObject
	{
	}

	public sealed class InjectedTile
	{
	}

	/// <summary>DunGen's cached copy of a tile prefab used while placing tiles.</summary>
	public sealed class TileProxy
	{
	}

	public class LocalPropSet : RandomProp
	{
	}

	public class DungenCharacter : MonoBehaviour
	{
	}

	[Serializable]
	public sealed class TilePlacementData
	{
		public bool IsOnMainPath;
		public float NormalizedDepth;
	}

	/// <summary>One room of a generated dungeon.</summary>
	public class Tile : MonoBehaviour
	{
		public TilePlacementData Placement = new TilePlacementData();
		public List<Doorway> AllDoorways = new List<Doorway>();
		private bool triggerVolumeReady;

		/// <summary>True once the tile has added its trigger volume (a BoxCollider) in Start.</summary>
		public bool IsTriggerVolumeReady() { return triggerVolumeReady; }

		private void Start()
		{
			gameObject.AddComponent<BoxCollider>().isTrigger = true;
			triggerVolumeReady = true;
		}
	}

	/// <summary>A connection point of a tile.</summary>
	public class Doorway : MonoBehaviour
	{
		public Tile Tile { get; internal set; }
		public Doorway ConnectedDoorway { get; internal set; }
	}

	public sealed class DoorwayConnection
	{
		public Doorway A { get; private set; }
		public Doorway B { get; private set; }
		public DoorwayConnection(Doorway a, Doorway b) { A = a; B = b; }
	}

	/// <summary>The generated dungeon, on its root object.</summary>
	public class Dungeon : MonoBehaviour
	{
		public List<Tile> AllTiles { get; } = new List<Tile>();
		public List<Tile> MainPathTiles { get; } = new List<Tile>();
		public List<DoorwayConnection> Connections { get; } = new List<DoorwayConnection>();
	}

	public sealed class DungeonGraphConnection : DungeonGraphObject
	{
		public DungeonGraphNode A { get; private set; }
		public DungeonGraphNode B { get; private set; }
		public Doorway DoorwayA { get; private set; }
		public Doorway DoorwayB { get; private set; }

		public DungeonGraphConnection(DungeonGraphNode a, DungeonGraphNode b, Doorway doorwayA, Doorway doorwayB)
		{
			A = a;
			B = b;
			DoorwayA = doorwayA;
			DoorwayB = doorwayB;
			a.AddConnection(this);
			b.AddConnection(this);
		}
	}
}

namespace DunGen.Graph
{
	/// <summary>The start or goal room of a flow (or a fixed room between).</summary>
	[Serializable]
	public class GraphNode
	{
		public NodeType NodeType;
		public List<TileSet> TileSets = new List<TileSet>();
	}

	/// <summary>A stretch of the main path from Position to Position + Length (0..1).</summary>
	[Serializable]
	public class GraphLine
	{
		public float Position;
		public float Length = 1f;
		public List<DungeonArchetype> DungeonArchetypes = new List<DungeonArchetype>();
	}
}

namespace DunGen.Adapters
{
	/// <summary>A step the generator may run after layout (e.g. baking navigation).</summary>
	public abstract class BaseAdapter : MonoBehaviour
	{
	}
}

namespace DunGen.DungeonCrawler
{
	public class ObjectCollector : MonoBehaviour
	{
	}

	/// <summary>Marks where the sample's player is placed in the first tile.</summary>
	public class PlayerSpawn : MonoBehaviour
	{
	}
}
