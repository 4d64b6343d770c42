/*
 * Defines one master-data row that pairs an app id string with an array of flag ids; Title reads
 * FlagsId[0] of each row to decide whether to show the complete-edition marker.
 */
using System;
using UnityEngine;
using Garvaren.Master;

namespace Dogs.Master
{
    public class MMFlagSteamAppID : MasterData<MMFlagSteamAppID.Param>
    {
        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            private string m_steamAppId;
            /// <summary>
            /// Id and SteamAppId both return m_steamAppId.
            /// </summary>
            public string Id => m_steamAppId;

            [SerializeField]
            private string[] m_flagsId;

            public string SteamAppId => m_steamAppId;
            public string[] FlagsId => m_flagsId;

            public Param(string steamAppId, string[] flagsId)
            {
                m_steamAppId = steamAppId;
                m_flagsId = flagsId;
            }
        }
    }
}
