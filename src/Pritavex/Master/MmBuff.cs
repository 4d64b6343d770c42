/*
 * Defines a master table of buff definitions keyed by buff id. Each record holds a group, display
 * text and colour id, a duplicate rule, min and max values, flat stat and resistance modifiers, a
 * damage coefficient and addend, a damage range for each of seven elements, and three effect
 * names. Most constructor arguments are stored directly. Each damage range instead arrives as one
 * string that MinMax splits into a minimum and a maximum field.
 */
using System;
using UnityEngine;

namespace Pritavex.Master
{
    public class MmBuff : MasterData<MmBuff.Param>
    {
        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            string _buffId;
            [SerializeField]
            string _buffGroup;
            [SerializeField]
            string _text;
            [SerializeField]
            string _textColorId;
            [SerializeField]
            int _duplicateRule;
            [SerializeField]
            int _min;
            [SerializeField]
            int _max;
            [SerializeField]
            int _attack;
            [SerializeField]
            int _defence;
            [SerializeField]
            int _agility;
            [SerializeField]
            int _accuracy;
            [SerializeField]
            int _criticalRate;
            [SerializeField]
            int _dodgeRate;
            [SerializeField]
            int _physicalResistance;
            [SerializeField]
            int _fireResistance;
            [SerializeField]
            int _beamResistance;
            [SerializeField]
            int _lightningResistance;
            [SerializeField]
            int _sonicResistance;
            [SerializeField]
            int _coldResistance;
            [SerializeField]
            int _instadeathResistance;
            /// <summary>
            /// _damageCoef is the only float modifier; every other stat and damage field is an int.
            /// </summary>
            [SerializeField]
            float _damageCoef;
            [SerializeField]
            int _damageAdd;
            [SerializeField]
            int _physicalDamageMin;
            [SerializeField]
            int _physicalDamageMax;
            [SerializeField]
            int _fireDamageMin;
            [SerializeField]
            int _fireDamageMax;
            [SerializeField]
            int _beamDamageMin;
            [SerializeField]
            int _beamDamageMax;
            [SerializeField]
            int _lightningDamageMin;
            [SerializeField]
            int _lightningDamageMax;
            [SerializeField]
            int _sonicDamageMin;
            [SerializeField]
            int _sonicDamageMax;
            [SerializeField]
            int _coldDamageMin;
            [SerializeField]
            int _coldDamageMax;
            [SerializeField]
            int _instadeathDamageMin;
            [SerializeField]
            int _instadeathDamageMax;
            [SerializeField]
            string _continuousEffect;
            [SerializeField]
            string _invokeEffect;
            [SerializeField]
            string _uiEffect;

            /// <summary>
            /// Id and BuffId read the same field, so the dictionary key is the buff id.
            /// </summary>
            public string Id => _buffId;
            public string BuffId => _buffId;
            public string BuffGroup => _buffGroup;
            public string Text => _text;
            public string TextColorId => _textColorId;
            public int DuplicateRule => _duplicateRule;
            public int Min => _min;
            public int Max => _max;
            public int Attack => _attack;
            public int Defence => _defence;
            public int Agility => _agility;
            public int Accuracy => _accuracy;
            public int CriticalRate => _criticalRate;
            public int DodgeRate => _dodgeRate;
            public int PhysicalResistance => _physicalResistance;
            public int FireResistance => _fireResistance;
            public int BeamResistance => _beamResistance;
            public int LightningResistance => _lightningResistance;
            public int SonicResistance => _sonicResistance;
            public int ColdResistance => _coldResistance;
            public int InstadeathResistance => _instadeathResistance;
            public float DamageCoef => _damageCoef;
            public int DamageAdd => _damageAdd;
            public int PhysicalDamageMin => _physicalDamageMin;
            public int PhysicalDamageMax => _physicalDamageMax;
            public int FireDamageMin => _fireDamageMin;
            public int FireDamageMax => _fireDamageMax;
            public int BeamDamageMin => _beamDamageMin;
            public int BeamDamageMax => _beamDamageMax;
            public int LightningDamageMin => _lightningDamageMin;
            public int LightningDamageMax => _lightningDamageMax;
            public int SonicDamageMin => _sonicDamageMin;
            public int SonicDamageMax => _sonicDamageMax;
            public int ColdDamageMin => _coldDamageMin;
            public int ColdDamageMax => _coldDamageMax;
            public int InstadeathDamageMin => _instadeathDamageMin;
            public int InstadeathDamageMax => _instadeathDamageMax;
            public string ContinuousEffect => _continuousEffect;
            public string InvokeEffect => _invokeEffect;
            public string UiEffect => _uiEffect;

            /// <summary>
            /// Argument order differs from field order. text and textColorId come last, and damage
            /// comes as seven strings, one per element, in physical, fire, beam, lightning, sonic,
            /// cold, instadeath order. Callers must keep that order, because every damage argument
            /// has the same type and a swap would not fail to compile.
            /// </summary>
            public Param(string buffId, string buffGroup, int duplicateRule, int min, int max, int attack, int defence, int agility, int accuracy, int criticalRate, int dodgeRate, int physicalResistance, int fireResistance, int beamResistance, int lightningResistance, int sonicResistance, int coldResistance, int instadeathResistance, float damageCoef, int damageAdd, string physicalDamage, string fireDamage, string beamDamage, string lightningDamage, string sonicDamage, string coldDamage, string instadeathDamage, string continuousEffect, string invokeEffect, string uiEffect, string text, string textColorId)
            {
                _buffId = buffId;
                _buffGroup = buffGroup;
                _text = text;
                _textColorId = textColorId;
                _duplicateRule = duplicateRule;
                _min = min;
                _max = max;
                _attack = attack;
                _defence = defence;
                _agility = agility;
                _accuracy = accuracy;
                _criticalRate = criticalRate;
                _dodgeRate = dodgeRate;
                _physicalResistance = physicalResistance;
                _fireResistance = fireResistance;
                _beamResistance = beamResistance;
                _lightningResistance = lightningResistance;
                _sonicResistance = sonicResistance;
                _coldResistance = coldResistance;
                _instadeathResistance = instadeathResistance;
                _damageCoef = damageCoef;
                _damageAdd = damageAdd;
                // Each call fills both out fields for one element, so every min and max field is
                // set before the constructor returns.
                MinMax(physicalDamage, out _physicalDamageMin, out _physicalDamageMax);
                MinMax(fireDamage, out _fireDamageMin, out _fireDamageMax);
                MinMax(beamDamage, out _beamDamageMin, out _beamDamageMax);
                MinMax(lightningDamage, out _lightningDamageMin, out _lightningDamageMax);
                MinMax(sonicDamage, out _sonicDamageMin, out _sonicDamageMax);
                MinMax(coldDamage, out _coldDamageMin, out _coldDamageMax);
                MinMax(instadeathDamage, out _instadeathDamageMin, out _instadeathDamageMax);
                _continuousEffect = continuousEffect;
                _invokeEffect = invokeEffect;
                _uiEffect = uiEffect;
            }

            /// <summary>
            /// Parses a damage range string. Null or empty gives 0 and 0, a single number gives
            /// that value for both ("15" gives 15 and 15), and "a:b" gives a and b ("10:20" gives
            /// 10 and 20). Parts after the second are ignored ("1:2:3" gives 1 and 2). min is not
            /// compared with max, so "20:10" stays 20 and 10.
            /// </summary>
            private void MinMax(string value, out int min, out int max)
            {
                if (string.IsNullOrEmpty(value))
                {
                    min = 0;
                    max = 0;
                    return;
                }
                var tmp = value.Split(':');
                if (tmp.Length == 1)
                {
                    // int.Parse throws FormatException for text such as "abc", whitespace only, or
                    // the empty part of "10:". It throws OverflowException outside the int range.
                    // Either exception aborts the whole constructor.
                    min = int.Parse(tmp[0]);
                    max = min;
                    return;
                }
                min = int.Parse(tmp[0]);
                max = int.Parse(tmp[1]);
            }
        }
    }
}
