using System;
using UnityEngine;

namespace DunGen
{
	/// <summary>
	/// Instantiates a random prefab from a weighted table as a child of this object
	/// </summary>
	[AddComponentMenu("DunGen/Random Props/Random Prefab")]
	public class RandomPrefab : RandomProp
	{
		/// <summary>
		/// A table containing all the prefabs that could be instantiated
		/// </summary>
		[AcceptGameObjectTypes(GameObjectFilter.Asset)]
		public GameObjectChanceTable Props = new GameObjectChanceTable();
		
		/// <summary>
		/// Whether or not the position should be reset after instantiation
		/// </summary>
		public bool ZeroPosition = true;

		/// <summary>
		/// Whether or not the rotation should be reset after instantiation
		/// </summary>
		public bool ZeroRotation = true;

		/// <summary>
		/// Instantiates a random prefab from the <see cref="Props"/> table
		/// </summary>
		/// <param name="randomStream">The random stream to use in conjunction with the <see cref="GameObjectChanceTable.GetRandom(System.Random, bool, float, UnityEngine.GameObject, bool, bool)"/> method</param>
		/// <param name="tile">The tile this prop is in. Used for the <see cref="GameObjectChanceTable.GetRandom(System.Random, bool, float, UnityEngine.GameObject, bool, bool)"/> look up</param>
		public override void Process(System.Random randomStream, Tile tile)
		{
			// An empty table is skipped and no instance is created.
			if (Props.Weights.Count > 0)
			{
				// The chosen entry is removed from Props, so later calls on this component cannot
				// pick it again.
				var prop = Props.GetRandom(randomStream, tile.Placement.IsOnMainPath, tile.Placement.NormalizedDepth, null, true, true).Value;
                var obj = UnityEngine.Object.Instantiate(prop);
                // The object is parented before its local position and rotation are set, so they
                // apply relative to this object.
                obj.transform.parent = this.transform;

                // When not zeroed, the prefab's own local offset and rotation are reapplied under
                // the new parent.
                if (ZeroPosition)
					obj.transform.localPosition = Vector3.zero;
                else
                    obj.transform.localPosition = prop.transform.localPosition;

                if (ZeroRotation)
					obj.transform.localRotation = Quaternion.identity;
                else
                    obj.transform.localRotation = prop.transform.localRotation;
            }
		}
	}
}
