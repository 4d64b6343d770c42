/*
 * Defines the enemy master table. MmEnemy is a MasterData over Param, and each Param is one enemy
 * row built from a long flat list of constructor arguments. The constructor regroups those columns
 * into richer values: a color, a ten-slot act id array, a three-slot supplier array, a position
 * vector, a rotation quaternion and two LocalizableString texts. All of them are kept in
 * serialized private fields that expose only getters. The nested Size and ActPattern enums supply
 * the values a row picks for its size class and act pattern.
 */
namespace Dogs.Master {
using System;
using System.Collections.Generic;
using Garvaren.Master;
using UnityEngine;
using Garvaren.Fx;

/// <summary>
/// Supplies only its row type to MasterData; the constructor adds nothing to the base constructor.
/// </summary>
public class MmEnemy : MasterData<MmEnemy.Param>
{
    public MmEnemy()
    : base()
    {
    }

    /// <summary>
    /// Every field is private and read through a getter only, so after construction a row changes
    /// only if Unity serialization writes the [SerializeField] fields directly.
    /// </summary>
    [Serializable]
    public class Param
    : IMasterDataParam
    {
        [SerializeField]
        private string _enemyId;
        /// <summary>
        /// Id and EnemyId both read _enemyId, so the two can never disagree.
        /// </summary>
        public string Id { get { return _enemyId; } }
        public string EnemyId { get { return _enemyId; } }

        [SerializeField]
        private string _assetName;
        public string AssetName { get { return _assetName; } }

        [SerializeField]
        private string _ai;
        public string Ai { get { return _ai; } }

        [SerializeField]
        private float _scaleMin;
        public float ScaleMin { get { return _scaleMin; } }

        [SerializeField]
        private float _scaleMax;
        public float ScaleMax { get { return _scaleMax; } }

        [SerializeField]
        private UnityEngine.Color _baseColor;
        public UnityEngine.Color BaseColor { get { return _baseColor; } }

        [SerializeField]
        private Size _size;
        public Size Size { get { return _size; } }
        
        [SerializeField]
        private string _fxId;
        public string FxId { get { return _fxId; } }

        [SerializeField]
        private int _level;
        public int Level { get { return _level; } }
        
        [SerializeField]
        private int _hpMax;
        public int HpMax { get { return _hpMax; } }
        
        [SerializeField]
        private int _attack;
        public int Attack { get { return _attack; } }
        
        [SerializeField]
        private int _agility;
        public int Agility { get { return _agility; } }
        
        [SerializeField]
        private float _sideDamageCoef;
        public float SideDamageCoef { get { return _sideDamageCoef; } }

        [SerializeField]
        private float _backDamageCoef;
        public float BackDamageCoef { get { return _backDamageCoef; } }

        /// <summary>
        /// The hard-core-mode side and back coefficients are stored next to the normal pair;
        /// nothing in this type chooses between them.
        /// </summary>
        [SerializeField]
        private float _sideDamageCoefHardCoreMode;
        public float SideDamageCoefHardCoreMode { get { return _sideDamageCoefHardCoreMode; } }

        [SerializeField]
        private float _backDamageCoefHardCoreMode;
        public float BackDamageCoefHardCoreMode { get { return _backDamageCoefHardCoreMode; } }

        /// <summary>
        /// CriticalRate is an int here, while MmItem.Param stores its CriticalRate as a float.
        /// </summary>
        [SerializeField]
        private int _criticalRate;
        public int CriticalRate { get { return _criticalRate; } }

        [SerializeField]
        private string _species;
        public string Species { get { return _species; } }

        [SerializeField]
        private string _defenceType;
        public string DefenceType { get { return _defenceType; } }

        [SerializeField]
        private bool _sonz;
        public bool SoNz { get { return _sonz; } }
        
        [SerializeField]
        private float _suitableDistanceMin;
        public float SuitableDistanceMin { get { return _suitableDistanceMin; } }
        
        [SerializeField]
        private float _suitableDistanceMax;
        public float SuitableDistanceMax { get { return _suitableDistanceMax; } }
        
        [SerializeField]
        private float _sightDistance;
        public float SightDistance { get { return _sightDistance; } }

        [SerializeField]
        private bool _chainExplode;
        public bool ChainExplode { get { return _chainExplode; } }

        [SerializeField]
        private float _actInterval;
        public float ActInterval { get { return _actInterval; } }
        
        [SerializeField]
        private ActPattern _actPattern;
        public ActPattern ActPattern { get { return _actPattern; } }
        
        /// <summary>
        /// The getter hands out the same array through a read-only interface, not a copy.
        /// </summary>
        [SerializeField]
        private string[] _actIds;
        public IReadOnlyList<string> ActIds { get { return _actIds; } }

        [SerializeField]
        private string _actOnKilled;
        public string ActOnKilled { get { return _actOnKilled; } }

        [SerializeField]
        private int _exp;
        public int Exp { get { return _exp; } }

        [SerializeField]
        private int _gold;
        public int Gold { get { return _gold; } }
    
        /// <summary>
        /// The field initializer gives a three-slot array before any constructor body runs; the
        /// constructor then replaces it with a new three-element array built from its arguments.
        /// </summary>
        [SerializeField]
        private string[] _itemSupplierId = new string[3];
        public IReadOnlyList<string> ItemSupplierId { get { return _itemSupplierId; } }

        [SerializeField]
        private UnityEngine.Vector3 _libraryPosition;
        public UnityEngine.Vector3 LibraryPosition { get { return _libraryPosition; } }

        [SerializeField]
        private float _libraryScale;
        public float LibraryScale { get { return _libraryScale; } }

        /// <summary>
        /// The rotation is stored already converted to a quaternion; the Euler triple it came from
        /// is not kept.
        /// </summary>
        [SerializeField]
        private UnityEngine.Quaternion _libraryRotation;
        public UnityEngine.Quaternion LibraryRotation { get { return _libraryRotation; } }

        [SerializeField]
        private Garvaren.Core.LocalizableString _name;
        public Garvaren.Core.LocalizableString Name { get { return _name; } }

        /// <summary>
        /// The null initializer is always overwritten by the constructor, which builds a
        /// LocalizableString for every row it creates.
        /// </summary>
        [SerializeField]
        private Garvaren.Core.LocalizableString _description = null;
        public Garvaren.Core.LocalizableString Description { get { return _description; } }

        /* --------------------------------------------------------------------- */
        // Constructor
        /* --------------------------------------------------------------------- */
        public Param(
            string enemyId,
            string assetName,
            string ai,
            float scaleMin,
            float scaleMax,
            float baseColorR,
            float baseColorG,
            float baseColorB,
            Size size,
            string effectId,
            int level,
            int hpMax,
            int attack,
            int agility,
            float sideDamageCoef,
            float backDamageCoef,
            float sideDamageCoefHardCoreMode,
            float backDamageCoefHardCoreMode,
            int criticalRate,
            string species,
            string defenceType,
            bool sonz,
            float suitableDistanceMin,
            float suitableDistanceMax,
            float sightDistance,
            bool chainExplode,
            float actInterval,
            ActPattern actPattern,
            string actId0,
            string actId1,
            string actId2,
            string actId3,
            string actId4,
            string actId5,
            string actId6,
            string actId7,
            string actId8,
            string actId9,
            string actOnKilled,
            int exp,
            int gold,
            string itemSupplierId1,
            string itemSupplierId2,
            string itemSupplierId3,
            float libraryPositionX,
            float libraryPositionY,
            float libraryPositionZ,
            float libraryScale,
            float libraryRotationX,
            float libraryRotationY,
            float libraryRotationZ,
            string nameJpn,
            string nameEng,
            string nameChn,
            string nameKor,
            string nameChn_S,
            string descriptionJpn,
            string descriptionEng,
            string descriptionChn,
            string descriptionKor
        )
        {
            // Arguments are stored exactly as given: nothing clamps ranges, checks ids for null or
            // empty, or checks that a min is at most its max.
            _enemyId = enemyId;
            _assetName = assetName;
            _ai = ai;
            _scaleMin = scaleMin;
            _scaleMax = scaleMax;
            // The three-component Color constructor sets alpha to 1, so every base color is fully
            // opaque.
            _baseColor = new UnityEngine.Color(baseColorR, baseColorG, baseColorB);
            _size = size;
            // FxId is filled from the argument named effectId.
            _fxId = effectId;
            _level = level;
            _hpMax = hpMax;
            _attack = attack;
            _agility = agility;
            _sideDamageCoef = sideDamageCoef;
            _backDamageCoef = backDamageCoef;
            _sideDamageCoefHardCoreMode = sideDamageCoefHardCoreMode;
            _backDamageCoefHardCoreMode = backDamageCoefHardCoreMode;
            _criticalRate = criticalRate;
            _species = species;
            _defenceType = defenceType;
            _sonz = sonz;
            _suitableDistanceMin = suitableDistanceMin;
            _suitableDistanceMax = suitableDistanceMax;
            _sightDistance = sightDistance;
            _chainExplode = chainExplode;
            _actInterval = actInterval;
            _actPattern = actPattern;
            // ActIds always has exactly ten entries in argument order, and null or empty ids are
            // kept in their slots rather than removed.
            _actIds = new string[]
            {
                actId0,
                actId1,
                actId2,
                actId3,
                actId4,
                actId5,
                actId6,
                actId7,
                actId8,
                actId9,
            };
            _actOnKilled = actOnKilled;
            _exp = exp;
            _gold = gold;
            // Always three entries; an empty supplier id keeps its slot, so index positions stay
            // fixed.
            _itemSupplierId = new string[]
            {
                itemSupplierId1,
                itemSupplierId2,
                itemSupplierId3,
            };
            // The library position is rebuilt from three separate floats.
            _libraryPosition = new UnityEngine.Vector3(
                libraryPositionX,
                libraryPositionY,
                libraryPositionZ
            );
            _libraryScale = libraryScale;
            // Quaternion.Euler takes degrees, so a library rotation of (0, 90, 0) becomes a
            // quarter turn around the Y axis.
            _libraryRotation = Quaternion.Euler(
                libraryRotationX,             
                libraryRotationY,             
                libraryRotationZ             
            );
            // Name takes five language arguments in the order Jpn, Eng, Chn, Kor, Chn_S.
            _name = new Garvaren.Core.LocalizableString(nameJpn, nameEng, nameChn, nameKor, nameChn_S);
            // The description is built from four language arguments; its fifth slot, which Name
            // fills from nameChn_S, is passed an empty string.
            _description = new Garvaren.Core.LocalizableString(descriptionJpn, descriptionEng, descriptionChn, descriptionKor, "");
        }
    }

    /// <summary>
    /// No explicit values are given, so SIZE_S through SIZE_X are stored as 0 to 3; inserting or
    /// reordering members changes which stored number maps to which size.
    /// </summary>
    [Serializable]
    public enum Size {
        SIZE_S,
        SIZE_M,
        SIZE_L,
        SIZE_X,
    }
    
    /// <summary>
    /// The numeric values follow declaration order from 0 to 7; reordering members would remap rows
    /// that were already serialized.
    /// </summary>
    [Serializable]
    public enum ActPattern {
        KANZEN_R,
        SAKA_R,
        GAKE_R,
        HIMO_R,
        KANZEN_K,
        NIJYU_K,
        KANZEN_K2,
        KAHEN_R,
    }
}

}
