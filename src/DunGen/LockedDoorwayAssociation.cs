using System;

namespace DunGen
{
	/// <summary>
	/// Associates a Door and a list of GameObjects which can act as the lock
	/// </summary>
	[Serializable]
	public sealed class LockedDoorwayAssociation
	{
		public DoorwaySocket Socket;
		/// <summary>
		/// Starts empty rather than null, so a new association has no lock prefabs to pick from.
		/// </summary>
		public GameObjectChanceTable LockPrefabs = new GameObjectChanceTable();
	}
}
