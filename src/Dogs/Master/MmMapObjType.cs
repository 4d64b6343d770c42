/*
 * Map object type master rows. Each holds an icon asset, draw and enable flag names, a rate and
 * three switches that the constructor reads from text columns.
 */
using System;
using Garvaren.Core;
using Garvaren.Master;
using UnityEngine;

namespace Dogs.Master {
	public class MmMapObjType : MasterData<MmMapObjType.Param>
	{
		[Serializable]
		public class Param: IMasterDataParam{

			public string Id
			{
				get
				{
					return _objTypeId;
				}
			}

			[SerializeField]	string _objTypeId;

			public string objTypeId
			{
				get { return _objTypeId; }
			}

			[SerializeField]	string _IconAsset;

			public string IconAsset
			{
				get { return _IconAsset; }
			}

			[SerializeField]	string _DrawFlag;

			public string DrawFlag
			{
				get { return _DrawFlag; }
			}

			[SerializeField]	string _EnableFlag;

			public string EnableFlag{
				get { return _EnableFlag; }
			}

			[SerializeField] bool _Repop;

			public bool Repop{
				get { return _Repop; }
			}

			[SerializeField] bool _Metal;

			public bool Metal{
				get { return _Metal; }
			}

			[SerializeField] int _Rate;

			public int Rate{
				get { return _Rate; }
			}

			[SerializeField] bool _dontReplenishOnGameCompleted;

			public bool DontReplenishOnGameCompleted {
				get => _dontReplenishOnGameCompleted;
			}

			public Param(string objTypeId , string IconAsset, string DrawFlag, string EnableFlag, string Repop, string Metal, int Rate, string dontReplenishOnGameCompleted){
				_objTypeId = objTypeId;
				_IconAsset = IconAsset;
				_DrawFlag = DrawFlag;
				_EnableFlag = EnableFlag;
				// A switch is true only when the column's first character is 1, so "1" or "10" is
				// true and "0" is false. A non-digit first character throws FormatException, and
				// an empty string throws in Substring.
				_Repop = Int32.Parse(Repop.Substring(0,1)) == 1 ? true : false;
				_Metal = Int32.Parse(Metal.Substring(0,1)) == 1 ? true : false;
				// Rate arrives already typed as int and is stored unchanged.
				_Rate = Rate;
				_dontReplenishOnGameCompleted = Int32.Parse(dontReplenishOnGameCompleted.Substring(0,1)) == 1;
			}
		}
	}
}
