/*
 * Defines buff rows: an id, a ProcessType, an effect asset name, a probability, a duration, and
 * three float parameters. The constructor packs the three parameters into a fixed array of length
 * 3, which GetParam reads by index.
 */
using System;
using Garvaren.Master;
using UnityEngine;

namespace Dogs.Master {
	public class MmBuff : MasterData<MmBuff.Param> {

		#region サブクラス

		/// <summary>
		/// Unity stores enum fields by their underlying number, NONE being 0. Reordering or
		/// inserting members changes which member already-serialized data maps to.
		/// </summary>
		public enum ProcessType{
			NONE,
			SPEED,
			INCREASE_DAMAGE,
			REDUCE_DAMAGE,
			DOT_FIRE,
			DOT_COLD,
			DOT_POISON,
			DOT_LIGHTNING,
			FREEZE,
		}

		[Serializable]
		public class Param : IMasterDataParam {

			[SerializeField] private string m_buffId;
			[SerializeField] private ProcessType m_processType;
			[SerializeField] private string m_fxAssetName;
			[SerializeField] private float m_probability;
            [SerializeField] private float m_time;
			/// <summary>
			/// Length is 3 when built by the constructor, holding param1, param2 and param3 in that
			/// order.
			/// </summary>
			[SerializeField] private float[] m_params;


            public string Id{
                get { return this.m_buffId; }
            }

            public string BuffId {
				get { return this.m_buffId; }
			}
			public ProcessType ProcessType{
				get { return this.m_processType; }
			}
			public string FxAssetName{
				get { return this.m_fxAssetName; }
			}
			public float Probability {
				get { return this.m_probability; }
			}
            public float Time
            {
                get { return this.m_time; }
            }

            /// <summary>
            /// Valid indexes are 0 to 2: GetParam(0) returns param1, and GetParam(3) throws
            /// IndexOutOfRangeException.
            /// </summary>
            public float GetParam(int i){
				return this.m_params[i];
			}

			/// <summary>
			/// Arguments list fxAssetName before processType, which is the reverse of the field
			/// order. Positional callers must follow this signature.
			/// </summary>
			public Param( string buffId, string fxAssetName, ProcessType processType, float probability, float time, float param1, float param2, float param3  ) {
				this.m_buffId 		= buffId;
				this.m_processType	= processType;
				this.m_fxAssetName	= fxAssetName;
				this.m_probability	= probability;
				this.m_time			= time;
				this.m_params = new float[]{
					param1,
					param2,
					param3,
				};
			}
		}
		#endregion // サブクラス

        
	}
}
