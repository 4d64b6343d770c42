/*
 * Wanted master data keyed by enemy id: each entry holds a flag name, prize money and a
 * description in five languages.
 */
using System;
using UnityEngine;
using Garvaren.Core;
using Garvaren.Master;
namespace Dogs.Master
{
    public class MmWanted : MasterData<MmWanted.Param>
    {
        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            private string _enemyId;

            //　発生フラグ
            [SerializeField]
            private string _flagName;

            //　賞金
            [SerializeField]
            private int _prizeMoney;

            [SerializeField]
            private LocalizableString _descriptions;

            /// <summary>
            /// Id and EnemyId return the same field, so entries are keyed by enemy id.
            /// </summary>
            public string Id
            {
                get
                {
                    return _enemyId;
                }
            }

            public string EnemyId
            {
                get
                {
                    return _enemyId;
                }
            }

            public string FlagName
            {
                get
                {
                    return _flagName;
                }
            }

            public int PrizeMoney
            {
                get
                {
                    return _prizeMoney;
                }
            }

            public LocalizableString Description
            {
                get
                {
                    return _descriptions;
                }
            }

            public Param(string enemyId, string flagName, int prizeMoney, string descriptionJpn, string descriptionEng, string descriptionChn, string descriptionKor, string descriptionChn_s)
            {
                _enemyId = enemyId;
                _flagName = flagName;
                _prizeMoney = prizeMoney;
                // The five description strings go to LocalizableString in the order Jpn, Eng, Chn,
                // Kor, Chn_s.
                _descriptions = new LocalizableString(descriptionJpn, descriptionEng, descriptionChn, descriptionKor, descriptionChn_s);
            }
        }
    }

}
