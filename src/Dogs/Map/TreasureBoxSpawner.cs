using Garvaren.Core;

namespace Dogs.Map
{
	/// <summary>
	/// Only a marker; GetableAllEnabled lists the enabled instances.
	/// </summary>
	public class TreasureBoxSpawner : GetableAllEnabled<TreasureBoxSpawner>
	{
	} // end class
} // end namespace
