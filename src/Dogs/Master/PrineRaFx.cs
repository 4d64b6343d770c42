/*
 * Maps a system effect id, which serves as the entry's Id, to an effect id, both stored as given.
 */
using System;
using UnityEngine;
using Garvaren.Core;
using Garvaren.Master;
namespace Dogs.Master
{
    public class PrineRaFx : MasterData<PrineRaFx.Param>
    {
        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            private string _systemFxId;
            [SerializeField]
            private string _fxId;
            public string Id
            {
                get
                {
                    return _systemFxId;
                }
            }
            public string FxId
            {
                get
                {
                    return _fxId;
                }
            }
            public Param(string systemFxId, string fxId)
            {
                _systemFxId = systemFxId;
                _fxId = fxId;
            }
        }
    }
}
