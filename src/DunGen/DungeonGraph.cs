/*
 * Builds a graph view of a generated dungeon. Each tile in AllTiles becomes a node, and each
 * doorway connection becomes a graph connection whose two endpoints are found through a
 * tile-to-node dictionary.
 */
using System.Collections.Generic;

namespace DunGen
{
	public class DungeonGraph
	{
		public readonly List<DungeonGraphNode> Nodes = new List<DungeonGraphNode>();
		public readonly List<DungeonGraphConnection> Connections = new List<DungeonGraphConnection>();

		public DungeonGraph(Dungeon dungeon)
		{
			var lookup = new Dictionary<Tile, DungeonGraphNode>();

			foreach(var tile in dungeon.AllTiles)
			{
				var node = new DungeonGraphNode(tile);
				// The indexer assignment means a tile listed twice keeps only its last node in the
				// lookup, but both nodes are still added to Nodes.
				lookup[tile] = node;
				this.Nodes.Add(node);
			}

			foreach(var doorwayConn in dungeon.Connections)
			{
				// Both doorway tiles must appear in AllTiles, or the dictionary indexer throws
				// KeyNotFoundException.
				var graphConn = new DungeonGraphConnection(lookup[doorwayConn.A.Tile], lookup[doorwayConn.B.Tile], doorwayConn.A, doorwayConn.B);
				this.Connections.Add(graphConn);
			}
		}

	}

	public sealed class DungeonGraphNode : DungeonGraphObject
	{
		public Tile Tile { get; private set; }
		public List<DungeonGraphConnection> Connections = new List<DungeonGraphConnection>();

		public DungeonGraphNode(Tile tile)
		{
			this.Tile = tile;
		}

		internal void AddConnection(DungeonGraphConnection connection)
		{
			Connections.Add(connection);
		}
	}

	public abstract class DungeonGraphObject
	{
	}
}
