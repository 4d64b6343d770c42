/*
 * Maps id strings to GameObjects in a static registry shared by the whole program; each id holds
 * one object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Garvaren.Core
{
public static class IdentifiedObjectManager
	{
		private static Dictionary<string, GameObject> _dict = new Dictionary<string, GameObject>();

		public static void Register(string identity, GameObject target)
		{
			int count = _dict.Count;
			// An existing entry is replaced, so a second object registered with the same id
			// displaces the first.
			if (_dict.ContainsKey(identity))
			{
				_dict.Remove(identity);
			}
			_dict.Add(identity, target);
		}

		public static void Unregister(string identity)
		{
			int count = _dict.Count;
			if (!_dict.ContainsKey(identity))
			{
				return;
			}
			_dict.Remove(identity);
		}

		/// <summary>
		/// An unknown id returns null, or throws ArgumentException when strict is true.
		/// </summary>
		public static GameObject Get(string identity, bool strict = false)
		{
			if (!_dict.ContainsKey(identity))
			{
				if (strict)
				{
					throw new ArgumentException(string.Format("identity '{0}' has not managed. return null.", identity));
				}
				return null;
			}
			return _dict[identity];
		}

		public static bool Exists(string identity)
		{
			return _dict.ContainsKey(identity);
		}
	}
}
