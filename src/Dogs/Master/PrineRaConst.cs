/*
 * Named float constants as master data: each entry's Id is its name, so values are keyed by name,
 * and Name returns that same field.
 */
using System;
using UnityEngine;
using Garvaren.Core;
using Garvaren.Master;
namespace Dogs.Master
{
    public class PrineRaConst : MasterData<PrineRaConst.Param>
    {
        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            private string _name;
            [SerializeField]
            private float _value;
            public string Id
            {
                get
                {
                    return _name;
                }
            }
            public string Name
            {
                get
                {
                    return _name;
                }
            }
            public float Value
            {
                get
                {
                    return _value;
                }
            }
            /// <summary>
            /// Name and value are stored exactly as given, with no conversion or checks.
            /// </summary>
            public Param(string name, float value)
            {
                _name = name;
                _value = value;
            }
        }
    }
}
