/*
 * Returns an integer accuracy coefficient for a bullet type against a defence type. Each Param row
 * holds one coefficient per column, and _defenceTypes names those columns; the default is 100.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{ 
public class MmBulletAccuracyByDefenceType : MasterData<MmBulletAccuracyByDefenceType.Param>
{
	public int GetValue(string bulletType, string defenceType, bool isGround)
	{
		int ret = 100;

		// When isGround is set, the fixed "地面" column is used whatever defenceType was passed.
		defenceType = isGround ? "地面" : defenceType;
		int indexDefenceType = _defenceTypes.IndexOf(defenceType);
		if (indexDefenceType >= 0)
		{
			try
			{
				// Only IdNotFoundException is caught, so a coefficient array shorter than
				// _defenceTypes throws out of this method.
				ret = Find(bulletType).AccuracyCoefs[indexDefenceType];
			}
			catch (IdNotFoundException)
			{
			}
		}

		return ret;
	}

	[UnityEngine.SerializeField]
	private List<string> _defenceTypes = new List<string>();

	[System.Serializable]
	public class Param : IMasterDataParam
	{
		#region Property

		[UnityEngine.SerializeField]
		private string _bulletTypeId;

		[UnityEngine.SerializeField]
		private int[] _accuracyCoefs;
		#endregion

		#region Getter
		public string Id { get { return _bulletTypeId; } }
		public IReadOnlyList<int> AccuracyCoefs { get { return _accuracyCoefs; } }
		#endregion

		public Param(
			string bulletTypeId,
			int[] accuracyCoefs
		)
		{
			_bulletTypeId = bulletTypeId;
			_accuracyCoefs = accuracyCoefs;
		}
	}
}
}
