/*
 * Mod lottery tables: each lottery id owns a list of mod ids, each paired with a float lottery
 * rate.
 */
using System;
using System.Collections.Generic;
using Garvaren.Master;
using UnityEngine;

namespace Dogs.Master {
	public class MmModLottery : MasterData<MmModLottery.Param>
	{
		[Serializable]
		public class ModRate
		{
			[SerializeField]	string _modId;
			[SerializeField]	float _lotRate;
			
			public string ModId
			{
				get { return _modId; }
			}

			public float LotRate
			{
				get { return _lotRate; }
			}
			
			/// <summary>
			/// The itemId argument is stored as the mod id.
			/// </summary>
			public ModRate(string itemId, float lotRate)
			{
				_modId = itemId;
				_lotRate = lotRate;
			}
		}

		[Serializable]
		public class Param : IMasterDataParam {
			public string Id
			{
				get
				{
					return _modLotId;
				}
			}

			[SerializeField]	string _modLotId;
			[SerializeField]	List<ModRate> _modRates;

			public string ModLotId
			{
				get { return _modLotId; }
			}

			public IReadOnlyList<ModRate> ModRates
			{
				get { return _modRates; }
			}
			
			public Param(string modLotId, List<ModRate> modRates) {
				_modLotId = modLotId;
				// The list is kept by reference, so later changes made by the caller show through
				// ModRates.
				_modRates = modRates;
			}
		}
	}
}
