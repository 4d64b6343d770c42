/*
 * Map object master rows. Each pairs an object id with a MapObjType, a first drop, five further
 * drops and a flag name, all parsed from text columns by the constructor.
 */
using System;
using Garvaren.Core;
using Garvaren.Master;
using UnityEngine;

namespace Dogs.Master {
	public class MmMapObj : MasterData<MmMapObj.Param>
	{
		[Serializable]
		public class Param : IMasterDataParam 
		{	
			public string Id
			{
				get
				{
					return _objId;
				}
			}

			//-----------------

			[SerializeField]	string _objId;

			public string objId
			{
				get { return _objId; }
			}

			[SerializeField] MapObjType _objType;

			public MapObjType objType
			{
				get { return _objType; }
			}


			[SerializeField] string _dropFirst;

			public string dropFirst
			{
				get { return _dropFirst; }
			}

			[SerializeField] string[] _dropDif;

			public string[] dropDif{
				get { return _dropDif; }
			}

			[SerializeField] string _flagName;

			public string flagName{
				get { return _flagName; }
			}


			public Param(string objId, string objType, string dropFirst, string dropDif_1, string dropDif_2 , string dropDif_3, string dropDif_4,string dropDif_5, string flagName)
			{
				_objId = objId;
				// Only the first character of the type column is parsed as a digit, so "5xxx"
				// gives Treasure_DONT_CLEAR. An empty column or a non-digit start throws.
				_objType = (MapObjType)Int32.Parse((objType.Substring(0,1)));
				_dropFirst = dropFirst;
				_dropDif = new string[5];
				_dropDif[0] = dropDif_1;
				_dropDif[1] = dropDif_2;
				_dropDif[2] = dropDif_3;
				_dropDif[3] = dropDif_4;
				_dropDif[4] = dropDif_5;
				_flagName = flagName;

			}
		}

		[Serializable]
		public enum MapObjType
		{
			None = 0,
			Treasure = 1,
			PopPoint =2,
			Reserves = 3, 	// 予備
			/// <summary>
			/// Nephtech is 4. Each _DONT_CLEAR member is its base type plus 4, ending at 8.
			/// </summary>
			Nephtech,
			Treasure_DONT_CLEAR,
			PopPoint_DONT_CLEAR,
			Reserves_DONT_CLEAR,
			Nephtech_DONT_CLEAR,
		}
	}
}
