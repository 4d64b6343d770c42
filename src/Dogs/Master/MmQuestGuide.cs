/*
 * Holds quest guide master data: each quest has an id, a type and an ordered list of checkpoints.
 * Each checkpoint carries a bit value, indoor scene and target, per-language names and
 * descriptions, rewards, auto-clear flag settings and a menu icon position id. Quest-level name,
 * description and rewards are read from the first checkpoint. After loading, OnInitialized indexes
 * every entry by id in Interface, exposed as IQuestGuideMaster, and GetCheckPoint finds a
 * checkpoint of a quest by its bit.
 */
using System;
using System.Collections.Generic;
using Garvaren.Core;
using Garvaren.Master;
using Dogs.Core;
using UnityEngine;
namespace Dogs.Master
{
    public class MmQuestGuide : MasterData<MmQuestGuide.Param>
    {
        /// <summary>
        /// ERROR has value 0, so a type string starting with "0" parses to it.
        /// </summary>
        [Serializable]
        public enum QuestGuideType
        {
            ERROR,
            MAIN,
            SUB,
            MINI
        }
        [Serializable]
        public class CheckPoint : ICheckPointMaster
        {
            /// <summary>
            /// Compared with the requested value in GetCheckPoint.
            /// </summary>
            [SerializeField]
            private int _bit;
            [SerializeField]
            private string _indoorScene;
            [SerializeField]
            private string _indoorTarget;
            /// <summary>
            /// Indexed by the numeric value of SystemConfig.Language, so this array and the
            /// descriptions need an entry for every language index in use.
            /// </summary>
            [SerializeField]
            private string[] _questNames;
            [SerializeField]
            private string[] _descriptions;
            [SerializeField]
            private List<Reward> _rewards;
            [SerializeField]
            private string _autoClearSystemFlagName;
            [SerializeField]
            private int _autoClearSystemFlagValue;
            [SerializeField]
            private string _menuIconPosID;
            public int Bit
            {
                get
                {
                    return _bit;
                }
            }
            public string IndoorScene
            {
                get
                {
                    return _indoorScene;
                }
            }
            // 屋内エリア名
            public string IndoorTarget
            {
                get
                {
                    return _indoorTarget;
                }
            }
            public string QuestName
            {
                get
                {
                    return _questNames[(int)SystemConfig.Language];
                }
            }
            public string Description
            {
                get
                {
                    return _descriptions[(int)SystemConfig.Language];
                }
            }
            public IReadOnlyList<IRewardMaster> Rewards
            {
                get
                {
                    // The stored List<Reward> is returned as IReadOnlyList<IRewardMaster> through
                    // interface covariance, so callers see the list itself, not a copy.
                    return _rewards;
                }
            }
            // チェックポイントのオートクリア用フラグ名
            public string AutoClearSystemFlagName
            {
                get
                {
                    return _autoClearSystemFlagName;
                }
            }
            // オートクリア用のシステムフラグの値
            public int AutoClearSystemFlagValue
            {
                get
                {
                    return _autoClearSystemFlagValue;
                }
            }
            // 処分所のメニューアイコンにガイドマーカーを付けるときの posID
            public string MenuIconPosID
            {
                get
                {
                    return _menuIconPosID;
                }
            }

            public CheckPoint(int bit, string indoorScene, string indoorTarget, string[] questNames, string[] descriptions, List<Reward> rewards, string autoClearSystemFlagName, int autoClearSystemFlagValue, string menuIconPosID)
            {
                _bit = bit;
                _indoorScene = indoorScene;
                _indoorTarget = indoorTarget;
                _questNames = questNames;
                _descriptions = descriptions;
                _rewards = rewards;
                _autoClearSystemFlagName = autoClearSystemFlagName;
                _autoClearSystemFlagValue = autoClearSystemFlagValue;
                _menuIconPosID = menuIconPosID;
            }
        }
        [Serializable]
        public class Reward : IRewardMaster
        {
            [SerializeField]
            private int _money;
            [SerializeField]
            private int _exp;
            [SerializeField]
            private string _item;
            public int Money
            {
                get
                {
                    return _money;
                }
            }
            public int Exp
            {
                get
                {
                    return _exp;
                }
            }
            public string Item
            {
                get
                {
                    return _item;
                }
            }
            public Reward(int money, int exp, string item)
            {
                _money = money;
                _exp = exp;
                _item = item;
            }
        }
        [Serializable]
        public class Param : IMasterDataParam, IQuestGuideMaster
        {
            //----------
            // 基本データ
            //----------
            [SerializeField]
            private string _questId;
            [SerializeField]
            private QuestGuideType _questType;
            [SerializeField]
            private List<CheckPoint> _checkPoints;

            /// <summary>
            /// Id and QuestId return the same field.
            /// </summary>
            public string Id
            {
                get
                {
                    return _questId;
                }
            }
            public string QuestId
            {
                get
                {
                    return _questId;
                }
            }
            public QuestGuideType questType
            {
                get
                {
                    return _questType;
                }
            }
            public IReadOnlyList<ICheckPointMaster> CheckPoints
            {
                get
                {
                    return _checkPoints;
                }
            }
            public IReadOnlyList<IRewardMaster> rewards
            {
                get
                {
                    // Quest-level values come from checkpoint 0, so a quest with an empty
                    // checkpoint list throws here.
                    return CheckPoints[0].Rewards;
                }
            }
            public string QuestName
            {
                get
                {
                    return CheckPoints[0].QuestName;
                }
            }
            public string Description
            {
                get
                {
                    return CheckPoints[0].Description;
                }
            }

            public Param(string questId, string questType, List<CheckPoint> checkPoints)
            {
                _questId = questId;
                // Only the first character is parsed: "1" or "1..." gives MAIN and "3" gives MINI;
                // an empty string or a non-digit start throws.
                _questType = (QuestGuideType)int.Parse(questType.Substring(0, 1));
                _checkPoints = checkPoints;
            }

            public ICheckPointMaster GetCheckPoint(int bit)
            {
                // The first match wins when bits repeat; no match logs an error and returns null.
                foreach (CheckPoint checkPoint in _checkPoints)
                {
                    if (checkPoint.Bit == bit)
                        return checkPoint;
                }

                Debug.LogErrorFormat("<ERROR> [MmQuestGuide] Invalid CheckPoint bit. _questId:{0} _bit:{1}", _questId, bit);
                return null;
            }
        }
        public Dictionary<string, IQuestGuideMaster> Interface { get; private set; }

        protected override void OnInitialized()
        {
            // Rebuilt on each initialization; a duplicate id makes Dictionary.Add throw.
            Interface = new Dictionary<string, IQuestGuideMaster>();
            foreach (Param param in List)
            {
                Interface.Add(param.Id, param);
            }
        }
    }

}
