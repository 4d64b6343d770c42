using System;
using UnityEngine;

namespace DunGen
{
	/// <summary>
	/// Describes a GameObject and its associated weighting value
	/// </summary>
	[Serializable]
	public sealed class GameObjectWeight
	{
        public GameObject GameObject;
		/// <summary>
		/// The weighting of this GameObject, a higher value means it is more likely to be chosen relative to other GameObjects in the same table.
		/// </summary>
		public float Weight = 1;

		/// <summary>
		/// Leaves GameObject null and Weight at its default of 1.
		/// </summary>
		public GameObjectWeight()
		{

		}
		
		/// <param name="gameObject">The GameObject to weight</param>
		/// <param name="weight">The weight of the GameObject</param>
		public GameObjectWeight(GameObject gameObject, float weight = 1)
		{
			this.GameObject = gameObject;
			this.Weight = weight;
		}
	}
}
