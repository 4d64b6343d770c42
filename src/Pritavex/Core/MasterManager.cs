/*
 * Holds the game's master data tables as ScriptableObject assets read from Resources under
 * MasterData/, with one cached field per table. Each public property goes through Load, which
 * fetches the asset by name only while its field is still null and returns the cached instance
 * afterwards. LoadAll runs when the singleton instance is set or through Reload. It fills the
 * fields in a fixed sequence, then calls GlobalParam.Init, marks the manager completed and fires
 * OnLoaded. Callers added through AddListener before that point wait for the event, and later
 * callers run at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Master;

namespace Pritavex.Core
{
    public class MasterManager : Singleton<MasterManager>
    {
        /// <summary>
        /// Raised at the end of each LoadAll, once the tables and GlobalParam are ready. Runtime
        /// listeners are removed right after it fires, while listeners wired in the inspector stay.
        /// </summary>
        [SerializeField]
        private UnityEvent _onLoaded;

        /// <summary>
        /// Cached table assets. Each stays null until Load finds the matching resource, and stays
        /// null if that resource is missing.
        /// </summary>
        private MmBuff _buff;
        private MmCharaModel _charaModel;
        private MmChassis _chassis;
        private MmChassisMount _chassisMount;
        private MmEnemy _enemy;
        private MmEnemyAct _enemyAct;
        private MmFlag _flag;
        private MmHumanAnimation _humanAnimation;
        private MmItemHumanOther _itemHumanOther;
        private MmItemHumanProtector _itemHumanProtector;
        private MmItemHumanWeapon _itemHumanWeapon;
        private MmItemSupplier _itemSupplier;
        private MmItemVehicleEngine _itemVehicleEngine;
        private MmItemVehicleTraitChip _itemVehicleTraitChip;
        private MmItemVehicleWeapon _itemVehicleWeapon;
        private MmJob _job;
        private MmSkill _skill;
        private MmSkillTree _skillTree;
        private MmLevel _level;
        private MmMap _map;
        private MmMapObj _mapObj;
        private MmMapObjType _mapObjType;
        private MmMapPath _mapPath;
        private MmMapPathPoint _mapPathPoint;
        private MmMessageText _messageText;
        private MmMonsterSpawner _monsterSpawner;
        private MmCharacter _character;
        private MmQuestGuide _questGuide;
        private MmStrategy _strategy;
        private MmBattleEffect _battleEffect;
        private MmBulletAccuracyByDefenceType _bulletAccuracyByDefenceType;
        private MmBulletDamageBySpecies _bulletDamageBySpecies;
        private MmWanted _wanted;
        private MmTravelPoint _travelPoint;
        private MmWeaponRecipe _weaponRecipe;
        private MmWorldMap _worldMap;
        private PrineRaConst _systemConst;
        private PrineRaConstList _systemConstList;
        private MmActSpecial _actSpecial;
        private MmShop _shop;
        private MmRecord _record;
        private MmAlcohol _alcohol;
        private MmTrophy _trophies;
        private MmColorPalette _colorPalette;

        /// <summary>
        /// Editor-side folder whose tail after Resources/ equals RESOURCES_DIR, the prefix
        /// Resources.Load uses at runtime.
        /// </summary>
        public const string EXPORT_DIR = "Assets/PrineRa/Master/ConvertedFiles/Resources/MasterData/";
        public const string RESOURCES_DIR = "MasterData/";

        private const int COUNT = 16;
        /// <summary>
        /// Set true at the end of LoadAll and never reset in this class, so once it is set
        /// AddListener calls late listeners immediately.
        /// </summary>
        private bool _completed = false;
        public bool IsCompleted { get { return _completed; } }
        public UnityEvent OnLoaded { get { return _onLoaded; } }

        /// <summary>
        /// Each property loads its table on first access if LoadAll has not filled it yet; for
        /// example, Buffs reads MasterData/MmBuff. If the asset is missing, the property returns
        /// null.
        /// </summary>
        public MmBuff Buffs { get { return Load(nameof(MmBuff), ref _buff); } }
        public MmCharaModel CharaModels { get { return Load(nameof(MmCharaModel), ref _charaModel); } }
        public MmChassis Chassises { get { return Load(nameof(MmChassis), ref _chassis); } }
        public MmChassisMount ChassisMounts { get { return Load(nameof(MmChassisMount), ref _chassisMount); } }
        public MmEnemy Enemies { get { return Load(nameof(MmEnemy), ref _enemy); } }
        public MmEnemyAct EnemyActs { get { return Load(nameof(MmEnemyAct), ref _enemyAct); } }
        public MmFlag Flags { get { return Load(nameof(MmFlag), ref _flag); } }
        public MmHumanAnimation HumanAnimations { get { return Load(nameof(MmHumanAnimation), ref _humanAnimation); } }
        public MmItemHumanOther ItemHumanOthers { get { return Load(nameof(MmItemHumanOther), ref _itemHumanOther); } }
        public MmItemHumanProtector ItemHumanProtectors { get { return Load(nameof(MmItemHumanProtector), ref _itemHumanProtector); } }
        public MmItemHumanWeapon ItemHumanWeapons { get { return Load(nameof(MmItemHumanWeapon), ref _itemHumanWeapon); } }
        public MmItemSupplier ItemSuppliers { get { return Load(nameof(MmItemSupplier), ref _itemSupplier); } }
        public MmItemVehicleEngine ItemVehicleEngines { get { return Load(nameof(MmItemVehicleEngine), ref _itemVehicleEngine); } }
        public MmItemVehicleTraitChip ItemVehicleTraitChips { get { return Load(nameof(MmItemVehicleTraitChip), ref _itemVehicleTraitChip); } }
        public MmItemVehicleWeapon ItemVehicleWeapons { get { return Load(nameof(MmItemVehicleWeapon), ref _itemVehicleWeapon); } }
        public MmJob Jobs { get { return Load(nameof(MmJob), ref _job); } }
        public MmSkill Skills { get { return Load(nameof(MmSkill), ref _skill); } }
        public MmSkillTree SkillTrees { get { return Load(nameof(MmSkillTree), ref _skillTree); } }
        public MmLevel Levels { get { return Load(nameof(MmLevel), ref _level); } }
        public MmMap Map { get { return Load(nameof(MmMap), ref _map); } }
        public MmMapObj MapObj { get { return Load(nameof(MmMapObj), ref _mapObj); } }
        public MmMapObjType MapObjType { get { return Load(nameof(MmMapObjType), ref _mapObjType); } }
        public MmMapPath MapPaths { get { return Load(nameof(MmMapPath), ref _mapPath); } }
        public MmMapPathPoint MapPathPoints { get { return Load(nameof(MmMapPathPoint), ref _mapPathPoint); } }
        public MmMessageText MessageTexts { get { return Load(nameof(MmMessageText), ref _messageText); } }
        public MmMonsterSpawner MonsterSpawners { get { return Load(nameof(MmMonsterSpawner), ref _monsterSpawner); } }
        public MmCharacter Characters { get { return Load(nameof(MmCharacter), ref _character); } }
        public MmQuestGuide QuestGuides { get { return Load(nameof(MmQuestGuide), ref _questGuide); } }
        public MmStrategy Strategys { get { return Load(nameof(MmStrategy), ref _strategy); } }
        /// <summary>
        /// The property asks for resource MmBattleEffect, while LoadAll requests MmEffect for the
        /// same field. Because Load only fetches while the field is null, the first successful
        /// lookup is the one kept.
        /// </summary>
        public MmBattleEffect BattleEffects { get { return Load(nameof(MmBattleEffect), ref _battleEffect); } }
        public MmBulletAccuracyByDefenceType BulletAccuracyByDefenceTypes { get { return Load(nameof(MmBulletAccuracyByDefenceType), ref _bulletAccuracyByDefenceType); } }
        public MmBulletDamageBySpecies BulletDamageBySpecies { get { return Load(nameof(MmBulletDamageBySpecies), ref _bulletDamageBySpecies); } }
        public MmWanted Wanteds { get { return Load(nameof(MmWanted), ref _wanted); } }
        public MmTravelPoint TravelPoint { get { return Load(nameof(MmTravelPoint), ref _travelPoint); } }
        public MmWeaponRecipe WeaponRecipe { get { return Load(nameof(MmWeaponRecipe), ref _weaponRecipe); } }
        /// <summary>
        /// This table is not in LoadAll's list, so it is read only on first access to this
        /// property.
        /// </summary>
        public MmWorldMap WorldMap { get { return Load(nameof(MmWorldMap), ref _worldMap); } }
        public PrineRaConst SystemConsts { get { return Load(nameof(PrineRaConst), ref _systemConst); } }
        public PrineRaConstList SystemConstsList { get { return Load(nameof(PrineRaConstList), ref _systemConstList); } }
        public MmActSpecial ActSpecials { get { return Load(nameof(MmActSpecial), ref _actSpecial); } }
        public MmShop Shops { get { return Load(nameof(MmShop), ref _shop); } }
        public MmRecord Record { get { return Load(nameof(MmRecord), ref _record); } }
        public MmAlcohol Alcohol { get { return Load(nameof(MmAlcohol), ref _alcohol); } }
        public MmTrophy Trophies { get { return Load(nameof(MmTrophy), ref _trophies); } }
        public MmColorPalette ColorPalette { get { return Load(nameof(MmColorPalette), ref _colorPalette); } }

        /// <summary>
        /// Loads the quest guide table if needed and returns its Interface dictionary. If that
        /// asset is absent, reading Interface on null throws NullReferenceException.
        /// </summary>
        public Dictionary<string, IQuestGuideMaster> Quests { get { return QuestGuides.Interface; } }
        
        /// <summary>
        /// If loading has already completed, the listener runs immediately and is not stored.
        /// Otherwise it is queued on OnLoaded and dropped after the next LoadAll fires it.
        /// </summary>
        public void AddListener(UnityAction listener)
        {
            if (_completed)
            {
                listener.Invoke();
                return;
            }
            _onLoaded.AddListener(listener);
        }
        /// <summary>
        /// Removes only a queued listener; one that already ran through AddListener was never
        /// stored.
        /// </summary>
        public void RemoveListener(UnityAction listener)
        {
            _onLoaded.RemoveListener(listener);
        }

        /// <summary>
        /// Hook from the Singleton base that loads the tables as soon as this instance becomes the
        /// singleton.
        /// </summary>
        protected override void OnSetInstance()
        {
            LoadAll();
        }

        /// <summary>
        /// Runs LoadAll again. Load skips fields that are already set, so only tables still null
        /// are fetched, but GlobalParam.Init runs again and OnLoaded fires again for listeners
        /// added since the last run.
        /// </summary>
        public void Reload()
        {
            LoadAll();
        }

        /// <summary>
        /// GlobalParam.Init runs only after every table in this list has been attempted. The
        /// completed flag and the event come last, so listeners see the loaded data.
        /// </summary>
        private void LoadAll()
        {
            Load(nameof(MmBuff), ref _buff);
            Load(nameof(MmCharaModel), ref _charaModel);
            Load(nameof(MmChassis), ref _chassis);
            Load(nameof(MmChassisMount), ref _chassisMount);
            Load(nameof(MmEnemy), ref _enemy);
            Load(nameof(MmEnemyAct), ref _enemyAct);
            Load(nameof(MmFlag), ref _flag);
            Load(nameof(MmHumanAnimation), ref _humanAnimation);
            Load(nameof(MmItemHumanOther), ref _itemHumanOther);
            Load(nameof(MmItemHumanProtector), ref _itemHumanProtector);
            Load(nameof(MmItemHumanWeapon), ref _itemHumanWeapon);
            Load(nameof(MmItemSupplier), ref _itemSupplier);
            Load(nameof(MmItemVehicleEngine), ref _itemVehicleEngine);
            Load(nameof(MmItemVehicleTraitChip), ref _itemVehicleTraitChip);
            Load(nameof(MmItemVehicleWeapon), ref _itemVehicleWeapon);
            Load(nameof(MmJob), ref _job);
            Load(nameof(MmSkill), ref _skill);
            Load(nameof(MmSkillTree), ref _skillTree);
            Load(nameof(MmLevel), ref _level);
            Load(nameof(MmMap), ref _map);
            Load(nameof(MmMapObj), ref _mapObj);
            Load(nameof(MmMapObjType), ref _mapObjType);
            Load(nameof(MmMapPath), ref _mapPath);
            Load(nameof(MmMapPathPoint), ref _mapPathPoint);
            Load(nameof(MmMessageText), ref _messageText);
            Load(nameof(MmMonsterSpawner), ref _monsterSpawner);
            Load(nameof(MmCharacter), ref _character);
            Load(nameof(MmQuestGuide), ref _questGuide);
            Load(nameof(MmStrategy), ref _strategy);
            // Battle effects are read from the resource named MmEffect, not from the type name.
            Load(name: "MmEffect", ref _battleEffect);
            Load(nameof(MmBulletAccuracyByDefenceType), ref _bulletAccuracyByDefenceType);
            Load(nameof(MmBulletDamageBySpecies), ref _bulletDamageBySpecies);
            Load(nameof(MmWanted), ref _wanted);
            Load(nameof(MmTravelPoint), ref _travelPoint);
            Load(nameof(MmWeaponRecipe), ref _weaponRecipe);
            Load(nameof(PrineRaConst), ref _systemConst);
            Load(nameof(PrineRaConstList), ref _systemConstList);
            Load(nameof(MmActSpecial), ref _actSpecial);
            Load(nameof(MmShop), ref _shop);
            Load(nameof(MmRecord), ref _record);
            Load(nameof(MmAlcohol), ref _alcohol);
            Load(nameof(MmTrophy), ref _trophies);
            Load(nameof(MmColorPalette), ref _colorPalette);

            GlobalParam.Init();

            // The flag is set before invoking. A listener that calls AddListener during the event
            // is therefore run at once, rather than queued and then wiped by RemoveAllListeners.
            _completed = true;
            _onLoaded.Invoke();
            _onLoaded.RemoveAllListeners();
        }

        /// <summary>
        /// Lazy loader. If the referenced field is null (Unity's null check, so destroyed assets
        /// count too), it loads RESOURCES_DIR + name and stores the asset through the ref, so the
        /// field keeps it for later calls. For example, name MmJob loads MasterData/MmJob. If the
        /// asset found is of another type, the cast throws InvalidCastException; if none is found,
        /// the field stays null.
        /// </summary>
        private T Load<T>(string name, ref T data) where T : ScriptableObject
        {
            if (data == null)
            {
                var temp = Resources.Load<ScriptableObject>(RESOURCES_DIR + name);
                if (temp != null)
                {
                    data = (T)temp;
                }
            }
            return data;
        }
    }
}
