/*
 * Contract for objects that can spawn a key through its manager.
 */
using UnityEngine;
using Random = System.Random;

namespace DunGen
{
	public interface IKeySpawnable
	{
		void SpawnKey(Key key, KeyManager manager);
	}
}
