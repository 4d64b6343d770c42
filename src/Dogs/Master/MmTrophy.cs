/*
 * Trophy master data: each trophy id has a grade and a separate numeric id for PS4.
 */
using System;
using UnityEngine;
using Garvaren.Core;
using Garvaren.Master;
namespace Dogs.Master
{
    public class MmTrophy : MasterData<MmTrophy.Param>
    {
        public enum Grade
        {
            PLATINUM,
            GOLD,
            SILVER,
            BRONZE
        }
        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            private string _trophyId;
            [SerializeField]
            private Grade _grade;
            [SerializeField]
            private int _idForPs4;

            /// <summary>
            /// Id and TrophyId return the same field.
            /// </summary>
            public string Id
            {
                get
                {
                    return _trophyId;
                }
            }
            public string TrophyId
            {
                get
                {
                    return _trophyId;
                }
            }
            public Grade Grade
            {
                get
                {
                    return _grade;
                }
            }
            public int IdForPs4
            {
                get
                {
                    return _idForPs4;
                }
            }

            public Param(string tropyId, string grade, int idForPs4)
            {
                _trophyId = tropyId;
                // Only the first character is parsed: "0" gives PLATINUM, "1" GOLD, "2" SILVER and
                // "3" BRONZE; an empty string or a non-digit start throws.
                _grade = (Grade)int.Parse(grade.Substring(0, 1));
                _idForPs4 = idForPs4;
            }
        }
    }
}
