using Garvaren.Core;

namespace Dogs.Map
{
	/// <summary>
	/// Only a marker; GetableAllEnabled lists the enabled instances.
	/// </summary>
	public class TrapSpawner : GetableAllEnabled<TrapSpawner>
	{
	} // end class
} // end namespace
