/*
 * Returns an integer damage coefficient for a bullet type against a species. Each row holds
 * per-species coefficients, and _species names the columns; the default is 100.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{ 
public class MmBulletDamageBySpecies : MasterData<MmBulletDamageBySpecies.Param>
{
	public int GetValue(string bulletType, string species, bool isSonz)
	{
		int ret = 100;

		// With isSonz set, bullet type "ネフテク" is looked up under the row "SonS特攻" instead; other
		// bullet types are unchanged.
		if (isSonz && bulletType == "ネフテク")
		{
			bulletType = "SonS特攻";
		}

		int indexSpecies = _species.IndexOf(species);
		if (indexSpecies >= 0)
		{
			try
			{
				// An unlisted species or a missing bullet row leaves the result at 100.
				ret = Find(bulletType).DamageCoefs[indexSpecies];
			}
			catch (IdNotFoundException)
			{
			}
		}

		return ret;
	}

	[SerializeField]
	private List<string> _species = new List<string>();

	[System.Serializable]
	public class Param : IMasterDataParam
	{
		#region Property

		[SerializeField]
		private string _bulletType;

		[SerializeField]
		private int[] _damageCoefs;
		#endregion

		#region Getter
		/// <summary>弾丸種別ID</summary>
		public string Id { get { return _bulletType; } }
		/// <summary>種族別ダメージ補正値</summary>
		public IReadOnlyList<int> DamageCoefs { get { return _damageCoefs; } }
		#endregion

		public Param(
			string bulletType,
			int[] damageCoefs
		)
		{
			_bulletType = bulletType;
			_damageCoefs = damageCoefs;
		}
	}
}
}
