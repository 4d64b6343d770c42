/*
 * Sorts the enabled spawners from GetAll into a static array for each enemy size and a separate
 * boss array, so callers can look up spawn points by size. Each spawner's inspector flags decide
 * which arrays it joins, and one spawner can be in several. GetFor and GetForBoss first call
 * UpdateGetableAllEnabledArray when IsDirty reports true, then return the cached array.
 */
using System.Collections.Generic;
using Dogs.Master;
using Garvaren.Core;

namespace Dogs.Map
{
	public class EnemySpawner : GetableAllEnabled<EnemySpawner>
	{
		/// <summary>
		/// Keyed by size; a rebuild fills only the SIZE_S, SIZE_M, SIZE_L and SIZE_X keys.
		/// </summary>
		private static Dictionary<MmEnemy.Size, EnemySpawner[]> s_cacheSMLX = new Dictionary<MmEnemy.Size, EnemySpawner[]>();
		private static EnemySpawner[] s_cacheBoss;
		
		// スポーン対象enemy size.
		[UnityEngine.SerializeField]
		private bool m_sizeS;
		[UnityEngine.SerializeField]
		private bool m_sizeM;
		[UnityEngine.SerializeField]
		private bool m_sizeL;
		[UnityEngine.SerializeField]
		private bool m_sizeX;
		[UnityEngine.SerializeField]
		private bool m_boss;

		//--------------------

		public static EnemySpawner[] GetFor (MmEnemy.Size size)
		{
			if (IsDirty ())
			{
				UpdateGetableAllEnabledArray ();
			}

			// The Dictionary indexer throws KeyNotFoundException for any size key that a rebuild
			// has not filled.
			return s_cacheSMLX[size];
		}

		public static EnemySpawner[] GetForBoss ()
		{
			if (IsDirty ())
			{
				UpdateGetableAllEnabledArray ();
			}
			
			return s_cacheBoss;
		}

		private  static void OnUpdateGetableAllEnabledArray ()
		{
			// Builds into temporary lists and then assigns fresh arrays, so arrays handed out
			// earlier keep their old contents.
			var tmp = new Dictionary<MmEnemy.Size, List<EnemySpawner>> ();
			tmp.Add (MmEnemy.Size.SIZE_S, new List<EnemySpawner> ());
			tmp.Add (MmEnemy.Size.SIZE_M, new List<EnemySpawner> ());
			tmp.Add (MmEnemy.Size.SIZE_L, new List<EnemySpawner> ());
			tmp.Add (MmEnemy.Size.SIZE_X, new List<EnemySpawner> ());
			foreach (var spawner in GetAll ())
			{
				if (spawner.m_sizeS) { tmp[MmEnemy.Size.SIZE_S].Add (spawner); }
				if (spawner.m_sizeM) { tmp[MmEnemy.Size.SIZE_M].Add (spawner); }
				if (spawner.m_sizeL) { tmp[MmEnemy.Size.SIZE_L].Add (spawner); }
				if (spawner.m_sizeX) { tmp[MmEnemy.Size.SIZE_X].Add (spawner); }
			}
			s_cacheSMLX[MmEnemy.Size.SIZE_S] = tmp[MmEnemy.Size.SIZE_S].ToArray ();
			s_cacheSMLX[MmEnemy.Size.SIZE_M] = tmp[MmEnemy.Size.SIZE_M].ToArray ();
			s_cacheSMLX[MmEnemy.Size.SIZE_L] = tmp[MmEnemy.Size.SIZE_L].ToArray ();
			s_cacheSMLX[MmEnemy.Size.SIZE_X] = tmp[MmEnemy.Size.SIZE_X].ToArray ();

			// The boss flag is checked separately from the size flags, so a spawner can be in a
			// size array and the boss array at once.
			var tmpBoss = new List<EnemySpawner> ();
			foreach (var spawner in GetAll ())
			{
				if (spawner.m_boss) { tmpBoss.Add (spawner); }
			}
			s_cacheBoss = tmpBoss.ToArray ();			
		}
	} // end class
} // end namespace
