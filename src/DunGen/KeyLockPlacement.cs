using System;

namespace DunGen
{
	/// <summary>
	/// Describes the number of key-locked-doorways to be placed, and its assigned ID
	/// </summary>
	[Serializable]
	public sealed class KeyLockPlacement
	{
		public int ID;
		/// <summary>
		/// Defaults to a range of 0 to 1 for this key ID.
		/// </summary>
		public IntRange Range = new IntRange(0, 1);
	}
}
