/*
 * Contract for anything that reacts to being hit by a bullet.
 */
using Dogs.Character;

namespace Dogs.Character
{
	public interface IBulletReceiver
	{
		void OnBulletHit( BulletSource ds );
	}
}
