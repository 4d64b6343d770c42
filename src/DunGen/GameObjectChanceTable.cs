using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DunGen
{
	/// <summary>
	/// A table of weighted GameObjects from which random items can be chosen
	/// </summary>
	[Serializable]
	public class GameObjectChanceTable
	{
		/// <summary>
		/// Props that this table contains
		/// </summary>
		public List<GameObjectChance> Weights = new List<GameObjectChance>();
		
		/// <summary>
		/// Returns a clone of this table and each element within it
		/// </summary>
		/// <returns>An identical but detached copy of this table</returns>
		public GameObjectChanceTable Clone()
		{
			// Each entry is rebuilt, so edits to the clone's entries leave this table untouched.
			// The referenced GameObjects themselves are not copied.
			GameObjectChanceTable clone = new GameObjectChanceTable();

			foreach (var weight in Weights)
			{
				clone.Weights.Add(new GameObjectChance(weight.Value, weight.MainPathWeight, weight.BranchPathWeight, weight.TileSet)
				{
                    DepthWeightScale = weight.DepthWeightScale
                });
            }

			return clone;
		}

		/// <summary>
		/// Checks whether the specified object exists within this table
		/// </summary>
		/// <param name="gameObject">The object to search this table for</param>
		/// <returns>True if this object exists within this table</returns>
		public bool ContainsGameObject(GameObject gameObject)
		{
			foreach (var weight in Weights)
			{
                if (weight.Value == gameObject)
                {
                    return true;
                }
            }

			return false;
		}

		/// <summary>
		/// Returns a random item out of this table based on its weighting
		/// </summary>
		/// <param name="random">The random stream to use for the random weighting system</param>
		/// <param name="isOnMainPath">True if the tile that is requesting a random item is on the main path, false otherwise</param>
		/// <param name="normalizedDepth">The depth of the tile that's requesting the random item</param>
		/// <param name="previouslyChosen">Optional. A gameobject that was the result of a previous call to <see cref="GetRandom(System.Random, bool, float, GameObject, bool, bool)"/> that can't be sampled on this call (to prevent repeated items)</param>
		/// <param name="allowImmediateRepeats">Optional. If true, <paramref name="previouslyChosen"/> will be allowed to be sampled, permitting repeated items</param>
		/// <param name="removeFromTable">Optional. If true, the chosen value will not be able to be returned by future calls to this method (preventing repeated items)</param>
		/// <returns>A random GameObject</returns>
		public GameObjectChance GetRandom(System.Random random, bool isOnMainPath, float normalizedDepth, GameObject previouslyChosen, bool allowImmediateRepeats, bool removeFromTable = false)
		{
			// The first pass sums the weights that can be picked. It leaves out null entries,
			// entries with no GameObject and, unless repeats are allowed, the previous pick.
			float totalWeight = 0;
			foreach (var weight in Weights)
			{
                if (weight == null || weight.Value == null)
                {
                    continue;
                }
                
                if (!allowImmediateRepeats && previouslyChosen != null && weight.Value == previouslyChosen)
                {
                    continue;
                }

                totalWeight += weight.GetWeight(isOnMainPath, normalizedDepth);
            }

			// This scales a value in [0,1) onto the total. For example, weights 1 and 3 with a
			// draw of 0.5 give 2. That passes the first entry (2 >= 1), leaves 1, and lands in the
			// second.
			float randomNumber = (float)random.NextDouble() * totalWeight;

			// The second pass walks the same order, subtracting each weight until the remainder
			// falls inside one entry's weight.
			foreach (var weight in Weights)
			{
                if (weight == null || weight.Value == null)
                {
                    continue;
                }

                // A table with a single entry can still return the previous pick.
                if (weight.Value == previouslyChosen && Weights.Count > 1 && !allowImmediateRepeats)
                {
                    continue;
                }

                float w = weight.GetWeight(isOnMainPath, normalizedDepth);

				if(randomNumber < w)
				{
					// The removal is followed by an immediate return, so enumeration never
					// continues over the modified list.
					if (removeFromTable)
						Weights.Remove(weight);

					return weight;
				}

				randomNumber -= w;
			}

			// This is reached when no eligible entry has positive weight, for example an empty
			// table or all weights zero, so callers must handle null.
			return null;
		}

		/// <summary>
		/// Returns a random item from multiple tables based on their weighting
		/// </summary>
		/// <param name="random">The random stream to use for the random weighting system</param>
		/// <param name="isOnMainPath">True if the tile that is requesting a random item is on the main path, false otherwise</param>
		/// <param name="normalizedDepth">The depth of the tile that's requesting the random item</param>
		/// <param name="tables">A selection of tables to get a random item from</param>
		/// <returns>A random GameObject</returns>
		public static GameObject GetCombinedRandom(System.Random random, bool isOnMainPath, float normalizedDepth, params GameObjectChanceTable[] tables)
		{
			// Weights from every table form one pool, so a table's share grows with its total
			// weight.
			float totalWeight = tables.SelectMany(x => x.Weights.Select(y => y.GetWeight(isOnMainPath, normalizedDepth))).Sum();
			float randomNumber = (float)(random.NextDouble() * totalWeight);

			foreach (var weight in tables.SelectMany(x=>x.Weights))
			{
                float w = weight.GetWeight(isOnMainPath, normalizedDepth);

                // This returns the GameObject rather than the entry. It is null when the total
                // weight is zero or there are no entries.
                if (randomNumber < w)
					return weight.Value;

				randomNumber -= w;
			}

			return null;
		}

        /// <summary>
        /// Combines multiple tables into one.
        /// </summary>
        /// <param name="tables">The tables to combine</param>
        /// <returns>A new instance of a table, containing all the elements of the specified tables</returns>
        public static GameObjectChanceTable Combine(params GameObjectChanceTable[] tables)
		{
			// Entries are rebuilt the same way as in Clone. The same GameObject in several tables
			// stays as separate entries, so its chances add up.
			var combined = new GameObjectChanceTable();

			foreach (var table in tables)
			{
				foreach (var weight in table.Weights)
				{
					combined.Weights.Add(new GameObjectChance(weight.Value, weight.MainPathWeight, weight.BranchPathWeight, weight.TileSet)
					{
						DepthWeightScale = weight.DepthWeightScale
					});
				}
			}

			return combined;
		}
	}
}
