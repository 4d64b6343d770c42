/*
 * Records statistics for one run of a quest: kills by source, chests opened, damage, kills and
 * dodges per floor, debuffs, unexploded bombs, distinct weapons used, wanted targets killed, and
 * elapsed real time. These are checked against the challenge entries of that quest in the MmQuest
 * master table. Callers report events through the Add, Use and Kill methods. Floor transitions go
 * through StartFloor and ChangeFloor, which fold each floor's counts into running minimums and add
 * up play time. InitializeQuest sets which quest is judged and Initialize zeroes the counters and
 * starts the clock; then GetChallengeQuestClear, IsChallengeQuestClearAll and GetQuestProgressText
 * look the quest up by _questID and evaluate its ChallengesInfo.
 */
using Dogs.Map;
using Dogs.Master;
using Garvaren.Debugging;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dogs.Core
{
    [System.Serializable]
    public class QuestLog
    {
        [SerializeField] private string _questID = "";

        // 挑戦クエストログ用
        [SerializeField] private bool _goalDungeon = false;
        /// <summary>
        /// The kill counters nest. A cannon, machine-gun or SE kill also adds to _totalKill, and
        /// every total kill also adds to _floorKill.
        /// </summary>
        [SerializeField] private int _totalKill = 0;
        [SerializeField] private int _cannonKill = 0;
        [SerializeField] private int _machineGunKill = 0;
        [SerializeField] private int _seKill = 0;
        [SerializeField] private int _treasureBoxOpen = 0;
        [SerializeField] private int _totalDamage = 0;
        [SerializeField] private int _maxDamage = 0;
        [SerializeField] private int _floorKill = 0;
        [SerializeField] private int _floorDodge = 0;
        /// <summary>
        /// 99999 means no floor has been recorded yet. ChangeFloor lowers these to the smallest
        /// per-floor count, so a FLOOR_ZERO challenge clears only after some recorded floor ends at
        /// 0.
        /// </summary>
        [SerializeField] private int _floorKillMin = 99999;
        [SerializeField] private int _floorDodgeMin = 99999;
        [SerializeField] private int _debuffCount = 0;
        [SerializeField] private int _unexplodedBombCount = 0;
        /// <summary>
        /// Each holds distinct IDs, because UseWeapon and KillWanted skip an ID already present.
        /// The weapon count is therefore the number of different weapons used.
        /// </summary>
        [SerializeField] private List<string> _listUseWeapon = new List<string>();
        [SerializeField] private List<string> _listKillWanted = new List<string>();
        /// <summary>
        /// These hold Time.realtimeSinceStartup seconds. _totalTime is the sum of all segments
        /// measured between floor changes.
        /// </summary>
        [SerializeField] private float _startTime = 0;
        [SerializeField] private float _endTime = 0;
        [SerializeField] private float _totalTime = 0;
        /// <summary>
        /// Not serialized. Only a floor that was preceded by a StartFloor call updates the minimums
        /// in ChangeFloor, and Initialize leaves this flag unchanged.
        /// </summary>
        private bool _startFloor = true;

        public void InitializeQuest(string questID)
        {
            _questID = questID;
        }

        /// <summary>
        /// Resets every statistic except _questID and _startFloor. _startTime is zeroed and then
        /// overwritten, so timing starts from the moment of this call.
        /// </summary>
        public void Initialize()
        {
            _goalDungeon = false;
            _totalKill = 0;
            _cannonKill = 0;
            _machineGunKill = 0;
            _seKill = 0;
            _treasureBoxOpen = 0;
            _totalDamage = 0;
            _maxDamage = 0;
            _floorKill = 0;
            _floorDodge = 0;
            _debuffCount = 0;
            _startTime = 0f;
            _endTime = 0f;
            _totalTime = 0f;
            _floorKillMin = 99999;
            _floorDodgeMin = 99999;
            _unexplodedBombCount = 0;
            _listUseWeapon.Clear();
            _listKillWanted.Clear();
            _startTime = Time.realtimeSinceStartup;
        }
        /// <summary>
        /// The goal flag is set before ChangeFloor runs. As a result, the last segment still adds
        /// its time, but its kill and dodge counts are not compared into the minimums.
        /// </summary>
        public void GoalDungeon()
        {
            _goalDungeon = true;
            ChangeFloor();
        }
        public bool IsGoalDungeon()
        {
            return _goalDungeon;
        }

        public void StartFloor()
        {
            _startFloor = true;
        }

        /// <summary>
        /// Before the goal, and only if StartFloor was called, the floor's counts can lower the
        /// minimums. For example, a first floor with 3 kills moves _floorKillMin from 99999 to 3,
        /// and a later floor with 0 kills moves it to 0. The per-floor counts are always reset
        /// afterward.
        /// </summary>
        public void ChangeFloor()
        {
            if (IsGoalDungeon() == false)
            {
                if (_startFloor)
                {
                    if (_floorKillMin > _floorKill)
                    {
                        _floorKillMin = _floorKill;
                    }
                    if (_floorDodgeMin > _floorDodge)
                    {
                        _floorDodgeMin = _floorDodge;
                    }
                    _startFloor = false;
                }
            }
            _floorKill = 0;
            _floorDodge = 0;
            // Time is added on every call. _startTime moves to now so the next segment is measured
            // from here; for example, a start of 100.0 and an end of 160.5 add 60.5 seconds.
            _endTime = Time.realtimeSinceStartup;
            _totalTime += _endTime - _startTime;
            _startTime = _endTime;
        }

        public string GetQuestID()
        {
            return _questID;
        }

        public void AddTotalKill(int addCount = 1)
        {
            _totalKill += addCount;
            AddFloorKill(addCount);
        }

        /// <summary>
        /// A call with addCount 2 adds 2 to _cannonKill, _totalKill and _floorKill. Also calling
        /// AddTotalKill for the same kill would count it twice.
        /// </summary>
        public void AddCannonKill(int addCount = 1)
        {
            _cannonKill += addCount;
            AddTotalKill(addCount);
        }

        public void AddMachineGunKill(int addCount = 1)
        {
            _machineGunKill += addCount;
            AddTotalKill(addCount);
        }

        public void AddSeKill(int addCount = 1)
        {
            _seKill += addCount;
            AddTotalKill(addCount);
        }

        public void AddTreasureBoxOpen()
        {
            _treasureBoxOpen++;
        }

        public void AddTotalDamage(int damage)
        {
            _totalDamage += damage;
        }

        public void UpdateMaxDamage(int damage)
        {
            if (damage > _maxDamage)
            {
                _maxDamage = damage;
            }
        }

        private void AddFloorKill(int addCount = 1)
        {
            _floorKill += addCount;
            Debug.Log("フロアキル数:" + _floorKill);
        }

        public void AddFloorDodge(int addCount = 1)
        {
            _floorDodge += addCount;
        }

        public void AddDebuffCount(int addCount = 1)
        {
            _debuffCount += addCount;
        }

        public void KillWanted(string wantedID)
        {
            if (_listKillWanted.Contains(wantedID) == false)
            {
                _listKillWanted.Add(wantedID);
            }
        }

        public void AddEnexplodedBomb()
        {
            _unexplodedBombCount++;
        }

        public void UseWeapon(string weaponID)
        {
            if (_listUseWeapon.Contains(weaponID) == false)
            {
                _listUseWeapon.Add(weaponID);
            }
        }

        /// <summary>
        /// True when baseValue is equal to or above targetValue. The argument order sets the
        /// direction: passing the statistic first gives an "at least" goal, and passing the
        /// threshold first gives an "at most" goal.
        /// </summary>
        private bool IsCallangeClear(int baseValue, int targetValue)
        {
            if (baseValue >= targetValue)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chooses the rule by the challenge type string. A null, empty or unknown type returns
        /// false. targetName is read only by KILL_WANTED, which checks it against the list of
        /// wanted targets killed.
        /// </summary>
        private bool IsChallangeQuestClear(string targetChallengeQuestID, int targetCount, string targetName)
        {
            bool ret = false;

            if (targetChallengeQuestID == null)
            {
                ret = false;
            }
            else if (targetChallengeQuestID == "")
            {
                ret = false;
            }
            else if (targetChallengeQuestID == "KILL_ENEMY")
            {
                ret = IsCallangeClear(_totalKill, targetCount);
            }
            else if (targetChallengeQuestID == "KILL_ENEMY_CANNON")
            {
                ret = IsCallangeClear(_cannonKill, targetCount);
            }
            else if (targetChallengeQuestID == "KILL_ENEMY_MACHINEGUN")
            {
                ret = IsCallangeClear(_machineGunKill, targetCount);
            }
            else if (targetChallengeQuestID == "KILL_ENEMY_SE")
            {
                ret = IsCallangeClear(_seKill, targetCount);
            }
            else if (targetChallengeQuestID == "OPEN_TRESUREBOX")
            {
                ret = IsCallangeClear(_treasureBoxOpen , targetCount);
            }
            else if (targetChallengeQuestID == "TOTAL_DAMAGE")
            {
                // The threshold comes first here, so this clears when accumulated damage is at
                // most targetCount. For example, 120 against a threshold of 150 clears, while 200
                // does not.
                ret = IsCallangeClear(targetCount , _totalDamage);
            }
            else if (targetChallengeQuestID == "MAX_DAMAGE")
            {
                ret = IsCallangeClear(_maxDamage,targetCount);
            }
            else if (targetChallengeQuestID == "CLEAR_ONLY_WEAPON")
            {
                // Needs exactly one distinct weapon, so a run that recorded no weapon does not
                // clear.
                if (_listUseWeapon.Count == 1)
                {
                    ret = true;
                }
            }
            else if (targetChallengeQuestID == "FLOOR_ZERO_KILL")
            {
                if (_floorKillMin == 0)
                {
                    ret = true;
                }
            }
            else if (targetChallengeQuestID == "FLOOR_ZERO_DODGE")
            {
                if (_floorDodgeMin == 0)
                {
                    ret = true;
                }
            }
            else if (targetChallengeQuestID =="KILL_WANTED")
            {
                if (_listKillWanted.Contains(targetName))
                {
                    ret = true;
                }
            }
            else if (targetChallengeQuestID == "CLEAR_TIME")
            {
                // Seconds are truncated to whole minutes and then compared threshold first, so
                // this clears when the minutes are at most targetCount. For example, 659 s gives
                // 10 and clears a limit of 10, while 660 s gives 11 and fails it.
                int clearTime = (int)(_totalTime / 60f);
                ret = IsCallangeClear(targetCount , clearTime);
            }
            else if (targetChallengeQuestID == "DEBUFF_COUNT")
            {
                ret = IsCallangeClear(_debuffCount , targetCount);
            }
            else if (targetChallengeQuestID == "UNEXPLODED_BOMB")
            {
                ret = IsCallangeClear(_unexplodedBombCount , targetCount);
            }
            else
            {
                ret = false;
            }

            return ret;
        }


        /// <summary>
        /// Returns false when Find does not find the quest. Otherwise all challenges must clear,
        /// because the number of true results must reach the number of ChallengesInfo entries. For
        /// example, 2 of 3 gives false, and a quest with no challenges gives true.
        /// </summary>
        public bool IsChallengeQuestClearAll()
        {
            MmQuest.Param param = MasterManager.MmQuests.Find(_questID);
            if (param == null)
            {
                return false;
            }

            List<bool> list = GetChallengeQuestClear();
            int clearCount = 0;
            foreach (bool b in list)
            {
                if (b)
                {
                    clearCount++;
                }
            }

            if (clearCount >= param.ChallengesInfo.Length)
            {
                return true;
            }

            return false;
        }

        public List<string> GetQuestProgressText()
        {
            List<string> progressTextList = new List<string>();


            // The scan does not stop at the first match, so if several entries share the ID the
            // last one is used.
            IReadOnlyList<MmQuest.Param> list = MasterManager.MmQuests.List;
            MmQuest.Param param = null;
            foreach (MmQuest.Param paramParam in list)
            {
                if (paramParam.Id == _questID)
                {
                    param = paramParam;
                }
            }
            if (param == null)
            {
                return progressTextList;
            }

            if (DungeonManager.IsChallengeMissionCompleteTerms() == false)
            {
                return progressTextList;
            }

            for (int i = 0; i < param.ChallengesInfo.Length; i++)
            {
                string typeID = param.ChallengesInfo[i].TypeId;

                if ("KILL_ENEMY" == typeID)
                {
                    string killText = (string)MasterManager.MessageTexts.Find("QUEST_PROGRESS_ENEMY").Text;
                    progressTextList.Add(killText + "　" + _totalKill + "/" + param.ChallengesInfo[i].ThresHold);
                }
                else if ("OPEN_TRESUREBOX" == typeID)
                {
                    string treasureText = (string)MasterManager.MessageTexts.Find("QUEST_PROGRESS_TRESUREBOX").Text;
                    progressTextList.Add(treasureText + "　" + _treasureBoxOpen + "/" + param.ChallengesInfo[i].ThresHold);
                }
            }

            return progressTextList;
        }

        /// <summary>
        /// Returns one bool for each ChallengesInfo entry, in the same order, or null when the
        /// quest ID is not in the table. An entry with an empty or null type ID counts as not
        /// cleared.
        /// </summary>
        public List<bool> GetChallengeQuestClear()
        {
            List<bool> ret = new List<bool>();

            IReadOnlyList<MmQuest.Param> list = MasterManager.MmQuests.List;
            MmQuest.Param param = null;
            foreach (MmQuest.Param paramParam in list)
            {
                if (paramParam.Id == _questID)
                {
                    param = paramParam;
                }
            }
            if (param == null)
            {
                return null;
            }

            for (int i = 0; i < param.ChallengesInfo.Length; i++)
            {
                bool b = false;
                if (String.IsNullOrEmpty(param.ChallengesInfo[i].TypeId))
                {
                    b = false;
                }
                else
                {
                    b = this.IsChallangeQuestClear(param.ChallengesInfo[i].TypeId, param.ChallengesInfo[i].ThresHold, param.ChallengesInfo[i].SelectString);
                }
                ret.Add(b);
            }
            return ret;
        }
    }
}
