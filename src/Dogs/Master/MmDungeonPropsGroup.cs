/*
 * Describes prop groups as a Param holding a group id and an array of PropLotData, each pairing a
 * prop id with a lottery rate. Values and the array are stored as given and returned without
 * copying or normalizing.
 */
using System;
using UnityEngine;
using Garvaren.Master;

namespace Dogs.Master{
	public class MmDungeonPropsGroup : MasterData<MmDungeonPropsGroup.Param> {

		#region サブクラス
		/// <summary>
		/// One weighted prop choice. The rate is stored unchanged, with no range or sum check.
		/// </summary>
		[Serializable]
		public class PropLotData {
			[SerializeField] private string m_propId;
			[SerializeField] private float m_lotRate;

			public string PropId {
				get { return this.m_propId; }
			}

			public float LotRate {
				get { return this.m_lotRate; }
			}

			public PropLotData (string propId,
			                    float lotRate
			) {
				this.m_propId = propId;
				this.m_lotRate = lotRate;
			}
		}

		[Serializable]
		public class Param : IMasterDataParam {

			[SerializeField] private string m_groupId;
			[SerializeField] private PropLotData[] m_propsLotData;

			// IMasterDataParam.
			public string Id {
				get { return this.m_groupId; }
			}

			/// <summary>
			/// Returns the same group id as Id.
			/// </summary>
			public string GropuId {
				get { return this.m_groupId; }
			}

			/// <summary>
			/// Returns the constructor's array itself, which may be null if null was passed.
			/// </summary>
			public PropLotData[] PropsLotData {
				get { return this.m_propsLotData; }
			}

			/// <summary>
			/// Stores the group id and the array reference without validation.
			/// </summary>
			public Param (string groupId,
			              PropLotData[] propsLotData
			) {
				this.m_groupId = groupId;
				this.m_propsLotData = propsLotData;
			}
		}

		#endregion // サブクラス
	}
}
