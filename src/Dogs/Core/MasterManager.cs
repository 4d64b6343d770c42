/*
 * Holds the game's master data tables as serialized fields on one MasterManager instance, and
 * exposes each table through a static property that finds that instance with
 * GetInstance<MasterManager>(). The tables are filled by LoadCustomMasterData, which overrides
 * MasterManagerBase and passes each field by reference to Load along with a name string. The base
 * class gets the folder for those names from RESOURCES_DIR through the GetResourcesDir override.
 * Callers only read the tables through the static properties, so a table is null until an instance
 * exists and its Load call has run.
 */
using Garvaren.Core;
using Garvaren.Debugging;
using Garvaren.Master;
using Dogs.Master;
using UnityEngine;

namespace Dogs.Core
{
    public class MasterManager : MasterManagerBase
    {
        /// <summary>
        /// Path of the Assets folder where converted master files are placed. The part after
        /// Resources/ is the same MasterData/ folder that RESOURCES_DIR names.
        /// </summary>
        public const string EXPORT_DIR = "Assets/PrineRa/Master/ConvertedFiles/Resources/MasterData/";
        public const string RESOURCES_DIR = "MasterData/";
        /// <summary>
        /// The base class gets the folder through this override rather than from the constant, so
        /// changing RESOURCES_DIR changes what the base receives.
        /// </summary>
        protected override string GetResourcesDir() { return RESOURCES_DIR; }

        /// <summary>
        /// Every table uses the same pair of members. The serialized private field starts as null
        /// and is written by LoadCustomMasterData. The static read-only property fetches that field
        /// from the current MasterManager instance.
        /// </summary>
        [SerializeField] private MmCharaModel _charaModel = null;
        /// <summary>
        /// The ?. operator makes this property return null, rather than throw, when GetInstance
        /// yields no MasterManager.
        /// </summary>
        public static MmCharaModel CharaModels { get { return GetInstance<MasterManager>()?._charaModel; } }

        [SerializeField] private MmEnemy _enemy = null;
        public static MmEnemy Enemies { get { return GetInstance<MasterManager>()?._enemy; } }

        [SerializeField] private MmEnemyAct _enemyAct = null;
        public static MmEnemyAct EnemyActs { get { return GetInstance<MasterManager>()?._enemyAct; } }

        [SerializeField] private MmItem _item = null;
        public static MmItem Items { get { return GetInstance<MasterManager>()?._item; } }

        [SerializeField] private MmLevel _level = null;
        public static MmLevel Levels { get { return GetInstance<MasterManager>()?._level; } }

        [SerializeField] private MmMapObj _mapObj = null;
        public static MmMapObj MapObj { get { return GetInstance<MasterManager>()?._mapObj; } }

        [SerializeField] private MmMapObjType _mapObjType = null;
        public static MmMapObjType MapObjType { get { return GetInstance<MasterManager>()?._mapObjType; } }

        [SerializeField] private MmMessageText _messageText = null;
        public static MmMessageText MessageTexts { get { return GetInstance<MasterManager>()?._messageText; } }

        [SerializeField] private MmCharacter _character = null;
        public static MmCharacter Characters { get { return GetInstance<MasterManager>()?._character; } }

        [SerializeField] private MmQuestGuide _questGuide = null;
        public static MmQuestGuide QuestGuides { get { return GetInstance<MasterManager>()?._questGuide; } }

        [SerializeField] private MmFx _fx = null;
        public static MmFx Fx { get { return GetInstance<MasterManager>()?._fx; } }

        [SerializeField] private MmWanted _wanted = null;
        public static MmWanted Wanteds { get { return GetInstance<MasterManager>()?._wanted; } }

        [SerializeField] private PrineRaConst _systemConst = null;
        public static PrineRaConst SystemConsts { get { return GetInstance<MasterManager>()?._systemConst; } }

        [SerializeField] private MmTrophy _trophies = null;
        public static MmTrophy Trophies { get { return GetInstance<MasterManager>()?._trophies; } }

        [SerializeField] private MmBaseItemLottery _baseItemLottery = null;
        public static MmBaseItemLottery BaseItemLotteries { get { return GetInstance<MasterManager>()?._baseItemLottery; } }

        [SerializeField] private MmModLottery _modLottery = null;
        public static MmModLottery ModLotteries { get { return GetInstance<MasterManager>()?._modLottery; } }

        [SerializeField] private MmItemLottery _itemLottery = null;
        public static MmItemLottery ItemLotteries { get { return GetInstance<MasterManager>()?._itemLottery; } }

        [SerializeField] private MmFixLottery _fixLottery = null;
        public static MmFixLottery FixLotteries { get { return GetInstance<MasterManager>()?._fixLottery; } }

        [SerializeField] private MmShop _mmShop = null;
        public static MmShop MmShops { get { return GetInstance<MasterManager>()?._mmShop; } }

        [SerializeField] private MmQuest _mmQuest = null;
        public static MmQuest MmQuests { get { return GetInstance<MasterManager>()?._mmQuest; } }

        [SerializeField] private MmMod _mmMod = null;
        public static MmMod MmMod { get { return GetInstance<MasterManager>()?._mmMod; } }

        [SerializeField] private MmTutorial _tutorial = null;
        public static MmTutorial Tutorials { get { return GetInstance<MasterManager>()?._tutorial; } }

        [SerializeField] private MmDungeon _dungeon = null;
        public static MmDungeon Dungeons { get { return GetInstance<MasterManager>()?._dungeon; } }

        [SerializeField] private MmItemSupplier _itemSuppliers = null;
        /// <summary>
        /// The properties from here to the end of the class dereference the instance without ?., so
        /// reading them needs a MasterManager instance to exist.
        /// </summary>
        public static MmItemSupplier ItemSuppliers { get { return GetInstance<MasterManager>()._itemSuppliers; } }

        [SerializeField] private MmAoe _aoes = null;
        public static MmAoe AoEs { get { return GetInstance<MasterManager>()._aoes; } }

        [SerializeField] private MmBuff _buffs = null;
        public static MmBuff Buffs { get { return GetInstance<MasterManager>()._buffs; } }

        [SerializeField] private MmItemEffect _itemEffect = null;
        public static MmItemEffect ItemEffects {
            get { return GetInstance<MasterManager>()._itemEffect; }
        }

        [SerializeField] private MmDungeonPropsGroup _dungeonPropsGroup = null;
        public static MmDungeonPropsGroup DungeonPropsGroups {
            get { return GetInstance<MasterManager>()._dungeonPropsGroup; }
        }

        [SerializeField] private MMFlagSteamAppID _flagSteamAppId = null;
        public static MMFlagSteamAppID FlagSteamAppID {
            get { return GetInstance<MasterManager>()._flagSteamAppId; }
        }

        [SerializeField] private MmDogViewImageData _dogViewImageData = null;
        public static MmDogViewImageData DogViewImageData {
            get { return GetInstance<MasterManager>()._dogViewImageData; }
        }

        [SerializeField] private MmModRankUpTable _modRankUpTable = null;
        public static MmModRankUpTable ModRankUpTable {
            get { return GetInstance<MasterManager>()._modRankUpTable; }
        }

        [SerializeField] private PrineRaFx _systemFx = null;
        public static PrineRaFx SystemFx {
            get { return GetInstance<MasterManager>()._systemFx; }
        }

        /// <summary>
        /// Overrides MasterManagerBase, which decides when this runs. Each line pairs a literal
        /// name with the field that Load fills through ref. To add a table, add a serialized field,
        /// a static property and one Load line here, with a string that Load accepts for that
        /// table.
        /// </summary>
        protected override void LoadCustomMasterData()
        {
            // Each string matches the field's type name exactly, including the uppercase MM in
            // MMFlagSteamAppID and the PrineRa names, which have no Mm prefix. A mismatch would
            // leave only that table unloaded or wrong.
            Load("MmCharaModel", ref _charaModel);
            Load("MmEnemy", ref _enemy);
            Load("MmEnemyAct", ref _enemyAct);
            Load("MmItem", ref _item);
            Load("MmLevel", ref _level);
            Load("MmMapObj", ref _mapObj);
            Load("MmMapObjType", ref _mapObjType);
            Load("MmMessageText", ref _messageText);
            Load("MmCharacter", ref _character);
            Load("MmQuestGuide", ref _questGuide);
            Load("MmFx", ref _fx);
            Load("MmWanted", ref _wanted);
            Load("PrineRaConst", ref _systemConst);
            Load("MmTrophy", ref _trophies);
            Load("MmBaseItemLottery", ref _baseItemLottery);
            Load("MmModLottery", ref _modLottery);
            Load("MmItemLottery", ref _itemLottery);
            Load("MmFixLottery", ref _fixLottery);
            Load("MmShop", ref _mmShop);
            Load("MmQuest", ref _mmQuest);
            Load("MmMod", ref _mmMod);
            Load("MmTutorial", ref _tutorial);
            Load("MmDungeon", ref _dungeon);
            Load("MmItemSupplier", ref _itemSuppliers);
            Load("MmAoe", ref _aoes);
            Load("MmBuff", ref _buffs);
            Load("MmItemEffect", ref _itemEffect);
            Load("MmDungeonPropsGroup", ref _dungeonPropsGroup);
            Load("MMFlagSteamAppID", ref _flagSteamAppId);
            Load("MmDogViewImageData", ref _dogViewImageData);
            Load("MmModRankUpTable", ref _modRankUpTable);
            Load("PrineRaFx", ref _systemFx);
        }

    }
}
