/*
 * Holds the saved state of one enemy instance (ids, HP, last scene and pose, buffs) and derives
 * its combat stats from the enemy master record, scaled by difficulty and death-meter multipliers.
 * Master data is looked up through EnemyId, which an integer game flag can redirect to another
 * enemy record via UpdateDynamicEnemyId, and each lookup is cached per id. Display names get a
 * per-family suffix drawn from a static pool shared by all instances: PublicName takes a suffix
 * lazily, Destroy gives it back, and ClearNameSuffixes resets the pool.
 */
using System;
using System.Collections.Generic;
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.Library;
using Pritavex.Master;
using UnityEngine;

namespace Pritavex.Character
{
    [Serializable]
    public class EnemyEntity
      : ICharacterEntity
    {
        private const int ACT_ARRAY_LENGTH = 5;
        /// <summary>
        /// Suffix indices currently held, keyed by the master record's OnenessId, so enemy ids that
        /// share one OnenessId also share one pool.
        /// </summary>
        private static Dictionary<string, HashSet<int>> _nameSuffixes = new Dictionary<string, HashSet<int>>();
        /// <summary>
        /// How many suffixes each OnenessId has handed out since the last ClearNameSuffixes;
        /// releasing a suffix does not lower this count.
        /// </summary>
        private static Dictionary<string, int> _createdNameSuffixCounts = new Dictionary<string, int>();
        [SerializeField]
        private string _entityId;
        [SerializeField]
        private string _enemyId;
        [SerializeField]
        private string _nameSuffix;
        [SerializeField]
        private int _hp;
        [SerializeField]
        private string _lastScene;
        [SerializeField]
        private Vector3 _lastPosition;
        [SerializeField]
        private Vector3 _lastRotation;
        [SerializeField]
        private List<BuffEntity> _buffs;
        /// <summary>
        /// Private and not marked SerializeField, so Unity does not save it; it starts empty after
        /// loading until UpdateDynamicEnemyId or ChangeID sets it.
        /// </summary>
        private string _overrideEnemyId;

        /// <summary>
        /// Empties both pools, so the next enemy of each family starts again at suffix index 0.
        /// </summary>
        public static void ClearNameSuffixes()
        {
            _nameSuffixes.Clear();
            _createdNameSuffixCounts.Clear();
        }

        /// <summary>
        /// While fewer than 676 suffixes have been created, the running count is used as the index,
        /// so released indices are not reused yet: with 0, 1 and 2 issued and 1 released, the next
        /// is 3. After that it scans for the lowest free index. It returns an empty string when all
        /// 676 are taken, without bumping the count.
        /// </summary>
        private static string GetNewNameSuffix(string enemyId)
        {
            MmEnemy.Param enemy = Singleton<MasterManager>.Instance.Enemies.Find(enemyId);
            string enemyCode = enemy.OnenessId;
            if (!_nameSuffixes.ContainsKey(enemyCode))
            {
                _nameSuffixes.Add(enemyCode, new HashSet<int>());
                _createdNameSuffixCounts.Add(enemyCode, 0);
            }
            HashSet<int> usedSuffixes = _nameSuffixes[enemyCode];
            int createdCount = _createdNameSuffixCounts[enemyCode];
            int newSuffix = -1;
            if (createdCount < 676)
            {
                newSuffix = createdCount;
            }
            else
            {
                for (int i = 0; i < 676; i++)
                {
                    if (!usedSuffixes.Contains(i))
                    {
                        newSuffix = i;
                        break;
                    }
                }
            }
            // Reached only when the scan found every index in use.
            if (newSuffix < 0)
            {
                return "";
            }
            usedSuffixes.Add(newSuffix);
            _createdNameSuffixCounts[enemyCode] = createdCount + 1;
            return Utils.ToBase26(newSuffix);
        }

        /// <summary>
        /// Returns a suffix index to its family pool; any exception from the master lookup or
        /// base-26 parsing is swallowed, so Destroy does not throw here.
        /// </summary>
        private static void RemoveNameSuffix(string enemyId, string nameSuffix)
        {
            try
            {
                MmEnemy.Param enemy = Singleton<MasterManager>.Instance.Enemies.Find(enemyId);
                string enemyCode = enemy.OnenessId;
                if (_nameSuffixes.ContainsKey(enemyCode))
                {
                    HashSet<int> usedSuffixes = _nameSuffixes[enemyCode];
                    int suffix = Utils.ParseBase26(nameSuffix);
                    if (usedSuffixes.Contains(suffix))
                        usedSuffixes.Remove(suffix);
                }
            }
            catch (Exception)
            {
            }
        }

        public string EntityId => _entityId;

        public string DefineId => EnemyId;

        /// <summary>
        /// A non-empty dynamic override wins; otherwise the stored base id is used.
        /// </summary>
        public string EnemyId
        {
            get
            {
                if (!string.IsNullOrEmpty(_overrideEnemyId))
                    return _overrideEnemyId;
                return _enemyId;
            }
        }

        /// <summary>
        /// Assigns the suffix lazily on first read. Enemies whose master record is NeverBattle, or
        /// whose id is listed in Wanteds, get no suffix, and an empty value is re-evaluated on
        /// every read. The pool is keyed from _enemyId, while the name comes from MasterData, which
        /// follows any override.
        /// </summary>
        public string PublicName
        {
            get
            {
                if (string.IsNullOrEmpty(_nameSuffix))
                {
                    string suffix = string.Empty;
                    if (!MasterData.NeverBattle && !Singleton<MasterManager>.Instance.Wanteds.Dict.ContainsKey(_enemyId))
                    {
                        suffix = GetNewNameSuffix(_enemyId);
                    }
                    _nameSuffix = suffix;
                }
                // With no suffix the result still ends in a space.
                return MasterData.Name + " " + _nameSuffix;
            }
        }

        public int Hp
        {
            get => _hp;
            set => _hp = value;
        }

        public string LastScene
        {
            get => _lastScene;
            set => _lastScene = value;
        }

        public Vector3 LastPosition
        {
            get => _lastPosition;
            set => _lastPosition = value;
        }

        public Vector3 LastRotation
        {
            get => _lastRotation;
            set => _lastRotation = value;
        }

        public List<BuffEntity> Buffs => _buffs;

        /// <summary>
        /// Keyed by the effective id, so switching the override fetches and keeps a separate record
        /// instead of replacing the cached one.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, MmEnemy.Param> _masterCache = new Dictionary<string, MmEnemy.Param>(8);

        private EnemyEntity()
        {
        }

        /// <summary>
        /// The ids are set first because HpMax reads MasterData; the override is still empty here,
        /// so HP starts at the max of the base enemyId record.
        /// </summary>
        public static EnemyEntity Create(string entityId, string enemyId)
        {
            EnemyEntity enemyEntity = new EnemyEntity()
            {
                _entityId = entityId,
                _enemyId = enemyId
            };
            MmEnemy.Param enemy = Singleton<MasterManager>.Instance.Enemies.Find(enemyId);
            enemyEntity._hp = enemyEntity.HpMax;
            return enemyEntity;
        }

        /// <summary>
        /// Call when the enemy is discarded, so its suffix index can be handed out again once its
        /// family count passes 676.
        /// </summary>
        public void Destroy()
        {
            if (!string.IsNullOrEmpty(_nameSuffix))
                RemoveNameSuffix(_enemyId, _nameSuffix);
        }

        public MmEnemy.Param MasterData
        {
            get
            {
                string key = EnemyId;
                if (_masterCache.ContainsKey(key))
                    return _masterCache[key];
                MmEnemy.Param param = Singleton<MasterManager>.Instance.Enemies.Find(key);
                _masterCache.Add(key, param);
                return param;
            }
        }

        /// <summary>
        /// Replaces the base id and recomputes the override from the new record's dynamic flag; HP
        /// and the name suffix are left unchanged.
        /// </summary>
        public void ChangeID(string newID)
        {
            _enemyId = newID;
            UpdateDynamicEnemyId();
        }

        /// <summary>
        /// Each scaled stat multiplies the master value by the difficulty and death-meter factors
        /// and rounds up: a base of 30 with factors 1.5 and 1.1 gives 49.5, returned as 50.
        /// </summary>
        public int HpMax
        {
            get
            {
                return Mathf.CeilToInt(MasterData.HpMax * AdjustEnemyParamByDifficulty.HpMax * Singleton<GameManager>.Instance.AdjustEnemyParamByDeathMeter);
            }
        }

        public int Attack
        {
            get
            {
                return Mathf.CeilToInt(MasterData.Attack * AdjustEnemyParamByDifficulty.Attack * Singleton<GameManager>.Instance.AdjustEnemyParamByDeathMeter);
            }
        }

        public int Defend
        {
            get
            {
                return Mathf.CeilToInt(MasterData.Defend * AdjustEnemyParamByDifficulty.Defence * Singleton<GameManager>.Instance.AdjustEnemyParamByDeathMeter);
            }
        }

        public int Agility
        {
            get
            {
                return Mathf.CeilToInt(MasterData.Agility * AdjustEnemyParamByDifficulty.Agility * Singleton<GameManager>.Instance.AdjustEnemyParamByDeathMeter);
            }
        }

        /// <summary>
        /// Accuracy and Dodge are scaled by difficulty only, without the death-meter factor.
        /// </summary>
        public int Accuracy
        {
            get
            {
                return Mathf.CeilToInt(MasterData.Accuracy * AdjustEnemyParamByDifficulty.Accuracy);
            }
        }

        /// <summary>
        /// This and the remaining members pass master values through unscaled.
        /// </summary>
        public int CriticalRate => MasterData.CriticalRate;

        public int Dodge
        {
            get
            {
                return Mathf.CeilToInt(MasterData.Dodge * AdjustEnemyParamByDifficulty.DodgeRate);
            }
        }

        public string Species => MasterData.Species;

        public string DefenceType => MasterData.DefenceType;

        public int PhysicalResistance => MasterData.PhysicalResistance;

        public int FireResistance => MasterData.FireResistance;

        public int BeamResistance => MasterData.BeamResistance;

        public int LightningResistance => MasterData.LightningResistance;

        public int SonicResistance => MasterData.SonicResistance;

        public int ColdResistance => MasterData.ColdResistance;

        public int InstadeathResistance => MasterData.InstadeathResistance;

        public float EyesightDistance => MasterData.EyesightDistance;

        public float EyesightAngle => MasterData.EyesightAngle;

        /// <summary>
        /// Reads the dynamic settings from the base _enemyId record, not from the current override.
        /// A flag value from 0 to 4 picks that slot of DynamicEnemyIds, so 2 selects
        /// DynamicEnemyIds[2]; an out-of-range value, an empty slot or a missing DynamicFlagId
        /// clears the override, and EnemyId falls back to _enemyId.
        /// </summary>
        public void UpdateDynamicEnemyId()
        {
            MmEnemy.Param masterData = Singleton<MasterManager>.Instance.Enemies.Find(_enemyId);
            if (!string.IsNullOrEmpty(masterData.DynamicFlagId))
            {
                int num = Singleton<GameManager>.Instance.GetIntegerFlag(masterData.DynamicFlagId);
                // The range check comes before indexing, so negative or large flag values never
                // touch the array.
                string overrideEnemyId = (0 <= num && num < 5) ? masterData.DynamicEnemyIds[num] : null;
                if (0 <= num && num < 5 && !string.IsNullOrEmpty(overrideEnemyId))
                    _overrideEnemyId = overrideEnemyId;
                else
                    _overrideEnemyId = "";
            }
            else
                _overrideEnemyId = "";
        }
    }
}
