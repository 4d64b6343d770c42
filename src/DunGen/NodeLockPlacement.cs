/*
 * Lock placement bits: Entrance is 1, Exit is 2, and 3 means both.
 */
using System;
using UnityEngine;

namespace DunGen
{
	[Flags]
	public enum NodeLockPlacement
	{
		Entrance = 1 << 0,
		Exit = 1 << 1,
	}
}
