/*
 * Stores quest progress as named 32-bit bitfields and offers helpers that build release and clear
 * flag names from a quest id. Every set goes through SetQuestFlag, which updates the bitfield and
 * marks the HUD quest markers dirty. The release and clear setters also raise their event when a
 * bit is turned on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.Core
{
    public class QuestFlagManager : Singleton<QuestFlagManager>
    {
        /// <summary>
        /// Maps a flag name to its bits. The setter swaps in a whole dictionary, and CleanUp clears
        /// whichever one is current.
        /// </summary>
        private Dictionary<string, uint> _questFlags = new Dictionary<string, uint>();
        public Dictionary<string, uint> QuestFlags { get { return _questFlags; } set { _questFlags = value; } }
        public const int QUEST_ORDERED = 0;
        public const int QUEST_CLEARED = 0;

        public const string QUEST_RELEASE_FLAG_FORMAT = "_RELEASE";
        public const string QUEST_CLEAR_FLAG_FORMAT = "_CLEAR";
        /// <summary>
        /// Shifted left by the bit index to build a mask. C# masks uint shift counts to 0-31, so
        /// bit 32 wraps back to bit 0.
        /// </summary>
        const uint BIT = 1;

        [SerializeField]
        private UpdateQuestFlagEvent _onSetClearFlag = new UpdateQuestFlagEvent();
        public UpdateQuestFlagEvent OnSetClearFlag { get { return _onSetClearFlag; } }

        [SerializeField]
        private UpdateQuestFlagEvent _onSetReleaseFlag = new UpdateQuestFlagEvent();
        public UpdateQuestFlagEvent OnSetReleaseFlag { get { return _onSetReleaseFlag; } }


        protected override void Awake()
        {
            base.Awake();
        }

        public void CleanUp()
        {
            QuestFlags.Clear();
        }

        /// <summary>
        /// Unknown flag names read as false. Example: a stored value of 10 (binary 1010) with bit 3
        /// gives mask 8, so the result is true; bit 2 gives mask 4, so it is false.
        /// </summary>
        public virtual bool GetQuestFlag(string flagName, int bit)
        {
            if (_questFlags.ContainsKey(flagName) == false) { return false; }

            return (_questFlags[flagName] & (BIT << bit)) != 0;
        }

        public virtual void SetQuestFlag(string flagName, int bit, bool onoff)
        {
            // The entry is created at 0 when absent, so clearing a bit on an unknown flag still
            // adds that flag with value 0.
            if (_questFlags.ContainsKey(flagName) == false)
            {
                _questFlags.Add(flagName, 0);
            }

            uint flag = _questFlags[flagName];
            if (onoff)
            {
                flag |= ((BIT) << bit);
            }
            else
            {
                flag &= ~((BIT) << bit);
            }

            _questFlags.Remove(flagName);
            _questFlags.Add(flagName, flag);

            // Called on every set, including sets that leave the value unchanged.
            Pritavex.UI.Hud.QuestMarkerManager.Instance.SetDirty();
        }

        /// <summary>
        /// The flag name is the quest id plus _RELEASE; for example, Q1 becomes Q1_RELEASE.
        /// </summary>
        public bool GetQuestReleaseFlag(string questId, int bit = 0)
        { return GetQuestFlag(questId + QUEST_RELEASE_FLAG_FORMAT, bit); }

        /// <summary>
        /// The event fires only when a bit is turned on, and only after the flag is stored, so
        /// listeners read the new state.
        /// </summary>
        public void SetQuestReleaseFlag(string questId, int bit, bool onoff)
        {
            SetQuestFlag(questId + QUEST_RELEASE_FLAG_FORMAT, bit, onoff);
            if (onoff)
            {
                OnSetReleaseFlag.Invoke(questId, bit);
            }
        }

        public bool GetQuestClearFlag(string questId, int bit = 0)
        { return GetQuestFlag(questId + QUEST_CLEAR_FLAG_FORMAT, bit); }

        public void SetQuestClearFlag(string questId, int bit, bool onoff)
        {
            SetQuestFlag(questId + QUEST_CLEAR_FLAG_FORMAT, bit, onoff);
            if (onoff)
            {
                OnSetClearFlag.Invoke(questId, bit);
            }
        }

        /// <summary>
        /// Non-generic subclass so that Unity can serialize the event fields.
        /// </summary>
        public class UpdateQuestFlagEvent : UnityEvent<string, int>
        {
        }
    }
}
