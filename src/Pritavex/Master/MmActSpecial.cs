/*
 * Defines a master table keyed by attack type id. Each record holds an act voice id, two voice
 * ids, a percent, and three slots that each pair a buff id with a target flag and a timing flag.
 * The constructor spreads the three slot argument groups into fixed three-element arrays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{
    public class MmActSpecial : MasterData<MmActSpecial.Param>
    {
        [Serializable]
        public class Param : IMasterDataParam
        {
            [SerializeField]
            string _attackTypeId;
            [SerializeField]
            string _actVoiceId;
            [SerializeField]
            string _voiceId;
            [SerializeField]
            string _voiceId2;
            [SerializeField]
            int _percent;
            /// <summary>
            /// Index i of _buffId, _target and _timing describes the same slot. The constructor
            /// fills indices 0 to 2 from the arguments suffixed 1, 2 and 3.
            /// </summary>
            [SerializeField]
            string[] _buffId = new string[3];
            [SerializeField]
            bool[] _target = new bool[3];
            [SerializeField]
            bool[] _timing = new bool[3];

            public string Id => _attackTypeId;
            public string ActVoiceId => _actVoiceId;
            public string VoiceId => _voiceId;
            public string VoiceId2 => _voiceId2;
            public int Percent => _percent;
            /// <summary>
            /// These expose the arrays themselves, not copies, as read-only lists.
            /// </summary>
            public IReadOnlyList<string> BuffId => _buffId;
            public IReadOnlyList<bool> Target => _target;
            public IReadOnlyList<bool> Timing => _timing;

            public Param(string attackTypeId, string actVoiceId, string voiceId, string voiceId2, int percent, bool target1, bool timing1, string buffId1, bool target2, bool timing2, string buffId2, bool target3, bool timing3, string buffId3)
            {
                _attackTypeId = attackTypeId;
                _actVoiceId = actVoiceId;
                _voiceId = voiceId;
                _voiceId2 = voiceId2;
                // A percent of 0 is stored as 100, so 0 gives 100 and 35 gives 35. Any nonzero
                // value, negatives included, is kept as given.
                _percent = percent == 0 ? 100 : percent;
                _buffId[0] = buffId1;
                _buffId[1] = buffId2;
                _buffId[2] = buffId3;
                _target[0] = target1;
                _target[1] = target2;
                _target[2] = target3;
                _timing[0] = timing1;
                _timing[1] = timing2;
                _timing[2] = timing3;
            }
        }
    }
}
