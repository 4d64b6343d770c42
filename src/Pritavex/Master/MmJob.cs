/*
 * Describes the job master rows. Each Param carries a job id, per-language display names, seven
 * growth values for character stats and a menu image name. All of them are set once in the
 * constructor and exposed through read-only getters.
 */
using Pritavex.Core;
using System;
using System.Linq;
using UnityEngine;

namespace Pritavex.Master
{
    public class MmJob : MasterData<MmJob.Param>
    {
        // マスターデータの構造体を定義するエリアです
        #region Define Data of MasterData structure.
        [Serializable]
        public new class Param : IMasterDataParam
        {
            #region Copy from D_Job.cs

            [SerializeField]
            private string _jobId;
            [SerializeField]
            private string[] _publicNames;
            /// <summary>
            /// Growth values are stored as given; nothing here limits their range or applies them
            /// to a character.
            /// </summary>
            [SerializeField]
            private float _hpGrowth;
            [SerializeField]
            private float _strengthGrowth;
            [SerializeField]
            private float _staminaGrowth;
            [SerializeField]
            private float _agilityGrowth;
            [SerializeField]
            private float _accuracyGrowth;
            [SerializeField]
            private float _criticalRateGrowth;
            [SerializeField]
            private float _dodgeGrowth;
            [SerializeField]
            private string _imageMenuTop;

            // ショートカットプロパティ
            public string Id { get { return _jobId; } }

            public string JobId { get { return _jobId; } }
            /// <summary>
            /// Indexes the names by the current language cast to int, so _publicNames needs an
            /// entry for every language or the getter throws IndexOutOfRangeException.
            /// </summary>
            public string PublicName { get { return (_publicNames[(int)GameManager.Instance.Language]); } }
            public float HpGrowth { get { return _hpGrowth; } }
            public float StrengthGrowth { get { return _strengthGrowth;	} }
            public float StaminaGrowth { get { return _staminaGrowth; } }
            public float AgilityGrowth { get { return _agilityGrowth; } }
            public float AccuracyGrowth { get { return _accuracyGrowth;	} }
            public float CriticalRateGrowth { get { return _criticalRateGrowth;	} }
            public float DodgeGrowth { get { return _dodgeGrowth; } }
            public string ImageMenuTop { get { return _imageMenuTop; } }

            #endregion

            /// <summary>
            /// Copies every argument into its field without validation or conversion; the names
            /// array is kept by reference, so later writes to the caller's array show through
            /// PublicName.
            /// </summary>
            public Param(string jobId, string[] publicNames, float hpGrowth, float strengthGrowth, float staminaGrowth, float agilityGrowth, float accuracyGrowth, float criticalRateGrowth, float dodgeGrowth, string imageMenuTop)
            {
                #region Copy from D_Job.cs

                _jobId = jobId;
                _publicNames = publicNames;
                _hpGrowth = hpGrowth;
                _strengthGrowth = strengthGrowth;
                _staminaGrowth = staminaGrowth;
                _agilityGrowth = agilityGrowth;
                _accuracyGrowth = accuracyGrowth;
                _criticalRateGrowth = criticalRateGrowth;
                _dodgeGrowth = dodgeGrowth;
                _imageMenuTop = imageMenuTop;

                #endregion
            }
        }
        #endregion
    }
}
