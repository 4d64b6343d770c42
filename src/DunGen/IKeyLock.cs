/*
 * Contract for objects notified when a key is assigned to them.
 */
using DunGen;

namespace DunGen
{
	public interface IKeyLock
	{
		void OnKeyAssigned(Key key, KeyManager manager);
	}
}
