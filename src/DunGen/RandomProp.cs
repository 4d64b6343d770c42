/*
 * Base prop component whose Process does nothing unless a subclass overrides it.
 */
using System;
using UnityEngine;

namespace DunGen
{
	public abstract class RandomProp : MonoBehaviour
	{
		public virtual void Process(System.Random randomStream, Tile tile)
		{
		}
	}
}
