/*
 * Runs the dungeon one floor at a time, mostly through static state: the quest log, the zero-based
 * current floor, one generation seed per floor, and per-floor lists of enemy, trap, treasure box,
 * boss and event item IDs drawn from master data. A run starts with InitializeRandomSeed and
 * InitializeQuest. For each floor, InitializeFloor fills the lists and may load a new dungeon flow
 * asset, and GenerateDungeon hands that flow and the floor's seed to the DunGen generator. After
 * the layout exists, InitDungeon builds navigation, loads sound and effects, and places enemies,
 * traps and boxes on vacant spawners. Floor-change methods move the index before the next pass,
 * and DungeonSaveData copies the static state out for saving and back on Restore.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DunGen;
using System.Linq;
using Dogs.Core;
using Dogs.Master;
using System;
using DunGen.DungeonCrawler;
using Garvaren.Core;
using Garvaren.Library;
using Garvaren.Fx;
using Dogs.Fx;
using Dogs.UI;
using Garvaren.UI;
using Dogs.Library;
using Dogs.Character;
using Dogs.Item;
using UnityEngine.AI;
using Dogs.DLC;

namespace Dogs.Map
{
    // ダンジョンのランダム生成のために、DunGenのAPIをコールする
    // この処理を呼び出す前に必ずDunGenの DungeonGeneratorコンポーネントを
    // 持つインスタンスが生成されていなければならない。

    [RequireComponent(typeof(RuntimeDungeon))]
    sealed class DungeonManager : MonoBehaviour
    {
        /// <summary>
        /// Player object created at the first main-path tile's PlayerSpawn when generation
        /// completes; an earlier instance from this component is destroyed first.
        /// </summary>
        [SerializeField]
        [Tooltip("The player prefab to spawn once the dungeon is complete")]
        GameObject playerPrefab;

        /// <summary>
        /// Direction of the last floor change: GotoNextFloor records CAME_DOWN, BackToPreviousFloor
        /// records CAME_UP, and JumpToFloor picks one by comparing the old floor with the new one.
        /// </summary>
        public enum CameFrom
        {
            CAME_DOWN = 0,
            CAME_UP = 1,
        }

        /// <summary>
        /// ダンジョンのセーブデータ
        /// </summary>
        [Serializable]
        public class DungeonSaveData : ISerializationCallbackReceiver
        {
            /// <summary>
            /// 現在のフロア
            /// </summary>
            [SerializeField]
            int m_nowFloor;
            
            /// <summary>
            /// どっちから来たか
            /// </summary>
            [SerializeField]
            CameFrom m_cameFrom;
        
            /// <summary>
            /// ダンジョン進捗ログ
            /// </summary>
            [SerializeField]
            QuestLog m_questLog;

            /// <summary>
            /// 最大階数
            /// </summary>
            [SerializeField]
            int m_maxFloorCount;
        
            /// <summary>
            /// シード値（乱数の初期化用）
            /// </summary>
            [SerializeField]
            List<int> m_listRandomSeed = new List<int>();

            /// <summary>
            /// Runs when Unity serializes the object, so the saved fields always take the live
            /// static values at that moment rather than whatever was stored earlier; the seed list
            /// is a reference type, so the save data and the manager share one list object.
            /// </summary>
            void ISerializationCallbackReceiver.OnBeforeSerialize()
            {
                m_maxFloorCount = DungeonManager._maxFloorCount;
                m_listRandomSeed = DungeonManager._listRandomSeed;
                m_nowFloor = DungeonManager._nowFloor;
                m_cameFrom = DungeonManager._cameFrom;
                m_questLog = DungeonManager._questLog;
            }

            /// <summary>
            /// Left empty, so deserializing alone changes nothing in the manager; the loaded values
            /// reach the static fields only when Restore is called.
            /// </summary>
            void ISerializationCallbackReceiver.OnAfterDeserialize()
            {
            }

            /// <summary>
            /// Pushes the deserialized values back into the manager's static fields; call it before
            /// InitializeFloor or GenerateDungeon so they read the restored floor, seeds and quest
            /// log.
            /// </summary>
            public void Restore()
            {
                DungeonManager._maxFloorCount = this.m_maxFloorCount;
                DungeonManager._listRandomSeed = this.m_listRandomSeed;
                DungeonManager._nowFloor = this.m_nowFloor;
                DungeonManager._cameFrom = this.m_cameFrom;
                DungeonManager._questLog = this.m_questLog;
            }
        }

        //
        // 最大階層
        //
        private static int _maxFloorCount = -1;

        // シード値
        private static List<int> _listRandomSeed = new List<int>();

        /// <summary>
        /// When set, InitializeRandomSeed calls LoadRamdomSeed and keeps whatever seeds the list
        /// already holds, taking the floor count from the list length instead of rolling new seeds.
        /// </summary>
        private static bool _debugRandomSeedFixed = false;

        // 現在何Fにいるか
        private static int _nowFloor = 0;

        // ドッグタグ排出率
        private static float _dogTagDrop = 0.6f; 

        // 部屋数の最小
        private static int _dungeonLengthMin = 1;
        // 部屋数の最大
        private static int _dungeonLengthMax = 3;

        // 現在のフロアに湧く当選テーブル
        private static List<string> _listFloorEnemy = new List<string>();
        // 当選テーブル
        private static List<string> _listFloorTreasureBox = new List<string>();
        // 罠が出現する当選テーブル
        private static List<string> _listFloorTrap = new List<string>();
        // ここに居るボス
        private static List<string> _listFloorBoss = new List<string>();
        // ここに居るイベントアイテム
        private static List<string> _listFloorEventItem = new List<string>();


        //------------------------------------------------
        /// ドロップしたアイテム管理

        // フィールドに出てられるドロップアイテムの数
        static int FIELD_DROP_ITEM_MAX = 32;

        // ドロップしたアイテムを管理
        static List<GameObject> _dropedItems = new List<GameObject>();

        /// <summary>
        /// Quest event item ID, taken from quest data in InitializeFloor, cleared by
        /// InitializeRandomSeed and ForceDisableEventItem, and read through GetClearEventItem.
        /// </summary>
        private static string _eventItem = "";

        /// <summary>
        /// Copied from the quest's IsChallengeMissionMustCompleted in InitializeFloor and reset to
        /// false when a run starts.
        /// </summary>
        private static bool _challengeMissionCompleteTerms = false;

        /// <summary>
        /// Set true by ItemGenerateEnemy when a boss drop is rolled and reset by
        /// InitializeRandomSeed; IsKilledBoss exposes it.
        /// </summary>
        private static bool _bossKill = false;

        /// <summary>
        /// Written and read only through SetMapInEventPlay and IsMapInEventPlay.
        /// </summary>
        private static bool _playingMapInEvent = false;
        //------------------------------------------------

        // フロアを初期化したかどうか
        static bool _floorInitialized = true;

        // 現在のダンジョンフローID
        private static string _dungeonFlowID = "";

        /// <summary>
        /// Added to every quest floor's trap list in InitializeFloor, so LoadAllFx collects its
        /// effects, but SpawnTraps skips this ID and never places an instance of it.
        /// </summary>
        private static string _trap_2P = "TRAP_10_2P";

        /// <summary>
        /// Per-instance flag set true by OnDungeonGenerationStatusChanged once DunGen reports
        /// Complete; this class never sets it back to false.
        /// </summary>
        bool _isGenerationCompleted;

        /// <summary>
        /// False while GenerateDungeon runs and true once it has issued Generate or found a run
        /// already in progress; the early exit for a missing seed leaves it false.
        /// </summary>
        static bool _finishDungeonGenerate = false;
        /// <summary>
        /// Cleared at the start of InitDungeon and set only after spawning, the player wait and the
        /// menu resets have finished, so polling callers can wait on it.
        /// </summary>
        static bool _finishDungeonInitialize = false;

        /// <summary>
        /// Saved and restored with the run; only the floor-change methods write it.
        /// </summary>
        static CameFrom _cameFrom;

        /// <summary>
        /// Reports whether DunGen has completed a layout on this instance, as opposed to
        /// IsFinishDungeonGenerate, which only says that generation was started.
        /// </summary>
        public bool IsGenerationCompleted()
        {
            return _isGenerationCompleted;
        }

        /// <summary>
        /// Minimap zoom state toggled by ChangeMiniMapVisible; InitDungeon reapplies the zoom on
        /// the new floor when it is set, and InitializeRandomSeed clears it.
        /// </summary>
        static bool _mapZoom = false;

        /// <summary>
        /// Quest master row cached by InitializeQuest, or looked up lazily in GetDogTagDropPercent
        /// when still null; it feeds the dog tag drop rate.
        /// </summary>
        static Dogs.Master.MmQuest.Param _questParam;

        /// <summary>
        /// Null until InitializeRandomSeed creates it or DungeonSaveData.Restore assigns it; almost
        /// every method that touches it checks for null first and falls back to a default.
        /// </summary>
        static QuestLog _questLog;

        /// <summary>
        /// Found by the GameObject name "[MiniMap]" on first use and cached for later calls.
        /// </summary>
        static MiniMapController _miniMapController;

        private static RuntimeDungeon runtimeDungeon;

        /// <summary>
        /// Generator host used by ApplyDungeonFlow, GenerateDungeon and the completion handler; it
        /// comes from the inspector or from SetDungeonRuntime and must be assigned before
        /// GenerateDungeon runs.
        /// </summary>
        public RuntimeDungeon _runtimeDungeon;

        GameObject spawnedPlayerInstance;

        /// <summary>
        /// Bounds for per-floor seeds; the integer Random.Range excludes its maximum, so seeds fall
        /// between 10000 and 9999998.
        /// </summary>
        private const int RANDOM_SEED_MIN = 10000;
        private const int RANDOM_SEED_MAX = 9999999;

        /// <summary>
        /// Starts a new run: resets floor, flow, event item and flags, gives every floor its own
        /// seed so a floor rebuilt later keeps the same layout, and resets the quest log. Default
        /// is 30 floors.
        /// </summary>
        public static void InitializeRandomSeed(int floorCount = 30)
        {

            // Floors are indexed from zero, so a run of 30 floors uses indices 0 to 29.
            _nowFloor = 0;

            // Clearing the remembered flow ID makes the first floor's flow ID differ from it, so
            // InitializeFloor loads that floor's flow asset.
            _dungeonFlowID = "";

            _eventItem = "";

            _challengeMissionCompleteTerms = false;
            _bossKill = false;
            _mapZoom = false;
            // Debug path: the seed list is left as it is after LoadRamdomSeed, and the floor count
            // follows its length.
            if (_debugRandomSeedFixed)
            {
                 LoadRamdomSeed();
                _maxFloorCount = _listRandomSeed.Count;
                
            }
            else
            {
                // Normal path: one fresh seed per floor, e.g. floorCount 3 gives three seeds such
                // as [48213, 902114, 15530].
                _maxFloorCount = floorCount;
                _listRandomSeed.Clear();
                // すべてのフロアでのシード値を生成
                for (int i = 0; i < _maxFloorCount; i++)
                {
                    int seed = UnityEngine.Random.Range(RANDOM_SEED_MIN, RANDOM_SEED_MAX);
                    _listRandomSeed.Add(seed);
                }
            }

            // An existing log object is kept and re-initialized below rather than replaced.
            if (_questLog == null)
            {
                _questLog = new QuestLog();
            }

            _questLog.Initialize();
        }

        /// <summary>
        /// Returns master floor data for the current floor, or null when there is no quest log or
        /// its quest ID is empty; unknown quest or dungeon IDs make the dictionary indexers throw
        /// KeyNotFoundException.
        /// </summary>
        public static Dogs.Master.MmDungeon.FloorData GetFloorData()
        {
            if(_questLog == null)
            {
                return null;
            }
            if(string.IsNullOrEmpty(_questLog.GetQuestID()))
            {
                return null;
            }
            string dungeonID = Dogs.Core.MasterManager.MmQuests.Dict[_questLog.GetQuestID()].DungeonId;
            return Dogs.Core.MasterManager.Dungeons.Dict[dungeonID].FloorsData[_nowFloor];
        }

        /// <summary>
        /// ダンジョンの初期化
        /// </summary>
        public static IEnumerator InitializeFloor()
        {
            // デフォルトの設定
            if (_questLog == null)
            {
                // Without a quest log, or with an empty quest ID below, the floor gets a 10 to 20
                // room range and the spawn lists from the previous floor are left untouched.
                _dungeonLengthMin = 10;
                _dungeonLengthMax = 20;
            }
            else if (_questLog.GetQuestID() == "")
            {
                _dungeonLengthMin = 10;
                _dungeonLengthMax = 20;
            }
            else
            {
                // The dictionary indexer throws for an unknown quest ID, so the null check below
                // only catches rows stored as null.
                Dogs.Master.MmQuest.Param questData = MasterManager.MmQuests.Dict[_questLog.GetQuestID()];
                // The quest log is told that a floor started before any floor data is read.
                _questLog.StartFloor();

                if (questData != null)
                {
                    string dungeonID = questData.DungeonId;

                    _eventItem = questData.EventItemId;

                    // Stored so GetPlayerCount can cap the local player count for this quest.
                    _playerCount = questData.PlayerCount;
                    Debug.Log("クエストの参加可能プレイヤー数:" + _playerCount);
                    
                    _challengeMissionCompleteTerms = questData.IsChallengeMissionMustCompleted;

                    Dogs.Master.MmDungeon.Param dungeonData = MasterManager.Dungeons.Dict[dungeonID];
                    // Minimum and maximum both take FloorNum, so the room count is fixed; FloorNum
                    // 6 later becomes IntRange(6, 6) in ApplyDungeonFlow.
                    _dungeonLengthMax = _dungeonLengthMin = dungeonData.FloorsData[_nowFloor].FloorNum;

                    // Bosses are filled before the enemy queue because GetSpawnEnemiesQueue reads
                    // this list through GetFloorBossList and puts its IDs at the front.
                    _listFloorBoss.Clear();
                    for (int i = 0; i < dungeonData.FloorsData[_nowFloor].BossesId.Length; ++i)
                    {
                        _listFloorBoss.Add(dungeonData.FloorsData[_nowFloor].BossesId[i]);
                    }

                    _listFloorEnemy.Clear();
                    // Enemy queue is rolled from the floor's enemy group, sorted by size and
                    // prefixed with bosses.
                    var enemies = GetSpawnEnemiesQueue(dungeonID, _nowFloor);
                    _listFloorEnemy.AddRange(enemies);

                    _listFloorTreasureBox.Clear();
                    var boxDrop = GetSpawnTreasureBoxQueue(dungeonID, _nowFloor);
                    _listFloorTreasureBox.AddRange(boxDrop);

                    _listFloorTrap.Clear();
                    var trapDrop = GetSpawnTrapQueue(dungeonID, _nowFloor);
                    _listFloorTrap.AddRange(trapDrop);
                    // The fixed extra trap ID is appended after the rolled traps on every quest
                    // floor.
                    _listFloorTrap.Add(_trap_2P);

                    _listFloorEventItem.Clear();
                    
                    // At most one event item per floor, and only when the master data names one.
                    if (!string.IsNullOrEmpty(dungeonData.FloorsData[_nowFloor].EventItemId))
                    {
                        _listFloorEventItem.Add(dungeonData.FloorsData[_nowFloor].EventItemId);
                    }
                    
                    // A positive seed in master data replaces this floor's rolled seed, which
                    // gives that floor the same layout on every run; zero or negative keeps the
                    // random seed.
                    int rand_seed = dungeonData.FloorsData[_nowFloor].RandomSeed;
                    if (rand_seed > 0)
                    {
                        OverWriteRandomSeed(_nowFloor, rand_seed);
                    }

                    string floorDungeonFlowId = dungeonData.FloorsData[_nowFloor].FloorDungeonFlowId;
                    // A flow asset is loaded only when this floor's flow ID differs from the last
                    // applied one; ApplyDungeonFlow updates _dungeonFlowID, so consecutive floors
                    // with the same ID reuse the container already loaded.
                    if (floorDungeonFlowId != _dungeonFlowID)
                    {
                        // Maps flow IDs to Resources paths; an ID missing from this table loads
                        // nothing, and the previously loaded container stays in place.
                        var ids = new Dictionary<string, string>();
                        ids.Add("CAVE_00", "DungeonFlow/DungeonFlowCave_00");
                        ids.Add("CAVE_01", "DungeonFlow/DungeonFlowCave_01");
                        ids.Add("CAVE_02", "DungeonFlow/DungeonFlowCave_02");
                        ids.Add("CAVE_03", "DungeonFlow/DungeonFlowCave_03");
                        ids.Add("CAVE_04", "DungeonFlow/DungeonFlowCave_04");
                        ids.Add("CAVE_05", "DungeonFlow/DungeonFlowCave_05");
                        ids.Add("CAVE_06", "DungeonFlow/DungeonFlowCave_06");
                        ids.Add("CAVE_07", "DungeonFlow/DungeonFlowCave_07");
                        ids.Add("CAVE_08", "DungeonFlow/DungeonFlowCave_08");
                        ids.Add("CAVE_09", "DungeonFlow/DungeonFlowCave_09");
                        ids.Add("CAVE_10", "DungeonFlow/DungeonFlowCave_10");
                        ids.Add("CAVE_11", "DungeonFlow/DungeonFlowCave_11");
                        ids.Add("CAVE_12", "DungeonFlow/DungeonFlowCave_12");
                        ids.Add("CAVE_13", "DungeonFlow/DungeonFlowCave_13");
                        ids.Add("CAVE_14", "DungeonFlow/DungeonFlowCave_14");
                        ids.Add("CAVE_15", "DungeonFlow/DungeonFlowCave_15");
                        ids.Add("CAVE_16", "DungeonFlow/DungeonFlowCave_16");
                        ids.Add("CAVE_17", "DungeonFlow/DungeonFlowCave_17");
                        ids.Add("CAVE_18", "DungeonFlow/DungeonFlowCave_18");
                        ids.Add("CAVE_19", "DungeonFlow/DungeonFlowCave_19");
                        ids.Add("CAVE_20", "DungeonFlow/DungeonFlowCave_20");
                        ids.Add("CAVE_21", "DungeonFlow/DungeonFlowCave_21");
                        ids.Add("CAVE_22", "DungeonFlow/DungeonFlowCave_22");
                        ids.Add("CAVE_23", "DungeonFlow/DungeonFlowCave_23");
                        ids.Add("CAVE_24", "DungeonFlow/DungeonFlowCave_24");
                        ids.Add("CAVE_25", "DungeonFlow/DungeonFlowCave_25");
                        ids.Add("CAVE_26", "DungeonFlow/DungeonFlowCave_26");
                        ids.Add("CAVE_27", "DungeonFlow/DungeonFlowCave_27");
                        ids.Add("CAVE_28", "DungeonFlow/DungeonFlowCave_28");
                        ids.Add("CAVE_29", "DungeonFlow/DungeonFlowCave_29");
                        ids.Add("CAVE_30", "DungeonFlow/DungeonFlowCave_30");
                        ids.Add("CAVE_31", "DungeonFlow/DungeonFlowCave_31");
                        ids.Add("CAVE_32", "DungeonFlow/DungeonFlowCave_32");
                        ids.Add("CAVE_33", "DungeonFlow/DungeonFlowCave_33");
                        ids.Add("CAVE_34", "DungeonFlow/DungeonFlowCave_34");
                        ids.Add("CAVE_35", "DungeonFlow/DungeonFlowCave_35");
                        ids.Add("CAVE_36", "DungeonFlow/DungeonFlowCave_36");
                        ids.Add("CAVE_37", "DungeonFlow/DungeonFlowCave_37");
                        ids.Add("CAVE_38", "DungeonFlow/DungeonFlowCave_38");
                        ids.Add("CAVE_39", "DungeonFlow/DungeonFlowCave_39");
                        ids.Add("CAVE_40", "DungeonFlow/DungeonFlowCave_40");
                        ids.Add("CAVE_41", "DungeonFlow/DungeonFlowCave_41");
                        ids.Add("CAVE_42", "DungeonFlow/DungeonFlowCave_42");
                        ids.Add("CAVE_43", "DungeonFlow/DungeonFlowCave_43");
                        ids.Add("CAVE_44", "DungeonFlow/DungeonFlowCave_44");
                        ids.Add("CAVE_45", "DungeonFlow/DungeonFlowCave_45");
                        ids.Add("GARAGE_00", "DungeonFlow/DungeonFlowGarage_00");
                        ids.Add("GARAGE_01", "DungeonFlow/DungeonFlowGarage_01");
                        ids.Add("GARAGE_02", "DungeonFlow/DungeonFlowGarage_02");
                        ids.Add("GARAGE_03", "DungeonFlow/DungeonFlowGarage_03");
                        ids.Add("GARAGE_04", "DungeonFlow/DungeonFlowGarage_04");
                        ids.Add("GARAGE_05", "DungeonFlow/DungeonFlowGarage_05");
                        ids.Add("GARAGE_06", "DungeonFlow/DungeonFlowGarage_06");
                        ids.Add("GARAGE_07", "DungeonFlow/DungeonFlowGarage_07");
                        ids.Add("GARAGE_08", "DungeonFlow/DungeonFlowGarage_08");
                        ids.Add("GARAGE_09", "DungeonFlow/DungeonFlowGarage_09");
                        ids.Add("GARAGE_10", "DungeonFlow/DungeonFlowGarage_10");
                        ids.Add("GARAGE_11", "DungeonFlow/DungeonFlowGarage_11");
                        ids.Add("GARAGE_12", "DungeonFlow/DungeonFlowGarage_12");
                        ids.Add("GARAGE_13", "DungeonFlow/DungeonFlowGarage_13");
                        ids.Add("GARAGE_14", "DungeonFlow/DungeonFlowGarage_14");
                        ids.Add("GARAGE_15", "DungeonFlow/DungeonFlowGarage_15");
                        ids.Add("GARAGE_16", "DungeonFlow/DungeonFlowGarage_16");
                        ids.Add("GARAGE_17", "DungeonFlow/DungeonFlowGarage_17");
                        ids.Add("GARAGE_18", "DungeonFlow/DungeonFlowGarage_18");
                        ids.Add("GARAGE_19", "DungeonFlow/DungeonFlowGarage_19");
                        ids.Add("GARAGE_20", "DungeonFlow/DungeonFlowGarage_20");
                        ids.Add("GARAGE_21", "DungeonFlow/DungeonFlowGarage_21");
                        ids.Add("GARAGE_22", "DungeonFlow/DungeonFlowGarage_22");
                        ids.Add("GARAGE_23", "DungeonFlow/DungeonFlowGarage_23");
                        ids.Add("GARAGE_24", "DungeonFlow/DungeonFlowGarage_24");
                        ids.Add("GARAGE_25", "DungeonFlow/DungeonFlowGarage_25");
                        ids.Add("GARAGE_26", "DungeonFlow/DungeonFlowGarage_26");
                        ids.Add("GARAGE_27", "DungeonFlow/DungeonFlowGarage_27");
                        ids.Add("GARAGE_28", "DungeonFlow/DungeonFlowGarage_28");
                        ids.Add("GARAGE_29", "DungeonFlow/DungeonFlowGarage_29");
                        ids.Add("GARAGE_30", "DungeonFlow/DungeonFlowGarage_30");
                        ids.Add("GARAGE_31", "DungeonFlow/DungeonFlowGarage_31");
                        ids.Add("GARAGE_32", "DungeonFlow/DungeonFlowGarage_32");
                        ids.Add("GARAGE_33", "DungeonFlow/DungeonFlowGarage_33");
                        ids.Add("GARAGE_34", "DungeonFlow/DungeonFlowGarage_34");
                        ids.Add("GARAGE_35", "DungeonFlow/DungeonFlowGarage_35");
                        ids.Add("GARAGE_36", "DungeonFlow/DungeonFlowGarage_36");
                        ids.Add("GARAGE_37", "DungeonFlow/DungeonFlowGarage_37");
                        ids.Add("GARAGE_38", "DungeonFlow/DungeonFlowGarage_38");
                        ids.Add("GARAGE_39", "DungeonFlow/DungeonFlowGarage_39");
                        ids.Add("GARAGE_40", "DungeonFlow/DungeonFlowGarage_40");
                        ids.Add("GARAGE_41", "DungeonFlow/DungeonFlowGarage_41");
                        ids.Add("GARAGE_42", "DungeonFlow/DungeonFlowGarage_42");
                        ids.Add("GARAGE_43", "DungeonFlow/DungeonFlowGarage_43");
                        ids.Add("GARAGE_44", "DungeonFlow/DungeonFlowGarage_44");
                        ids.Add("GARAGE_45", "DungeonFlow/DungeonFlowGarage_45");
                        ids.Add("DESERT_00", "DungeonFlow/DungeonFlowDesert_00");
                        ids.Add("DESERT_01", "DungeonFlow/DungeonFlowDesert_01");
                        ids.Add("DESERT_02", "DungeonFlow/DungeonFlowDesert_02");
                        ids.Add("DESERT_03", "DungeonFlow/DungeonFlowDesert_03");
                        ids.Add("DESERT_04", "DungeonFlow/DungeonFlowDesert_04");
                        ids.Add("DESERT_05", "DungeonFlow/DungeonFlowDesert_05");
                        ids.Add("DESERT_06", "DungeonFlow/DungeonFlowDesert_06");
                        ids.Add("DESERT_07", "DungeonFlow/DungeonFlowDesert_07");
                        ids.Add("DESERT_08", "DungeonFlow/DungeonFlowDesert_08");
                        ids.Add("DESERT_09", "DungeonFlow/DungeonFlowDesert_09");
                        ids.Add("DESERT_10", "DungeonFlow/DungeonFlowDesert_10");
                        ids.Add("DESERT_11", "DungeonFlow/DungeonFlowDesert_11");
                        ids.Add("DESERT_12", "DungeonFlow/DungeonFlowDesert_12");
                        ids.Add("DESERT_13", "DungeonFlow/DungeonFlowDesert_13");
                        ids.Add("DESERT_14", "DungeonFlow/DungeonFlowDesert_14");
                        ids.Add("DESERT_15", "DungeonFlow/DungeonFlowDesert_15");
                        ids.Add("DESERT_16", "DungeonFlow/DungeonFlowDesert_16");
                        ids.Add("DESERT_17", "DungeonFlow/DungeonFlowDesert_17");
                        ids.Add("DESERT_18", "DungeonFlow/DungeonFlowDesert_18");
                        ids.Add("DESERT_19", "DungeonFlow/DungeonFlowDesert_19");
                        ids.Add("DESERT_20", "DungeonFlow/DungeonFlowDesert_20");
                        ids.Add("DESERT_21", "DungeonFlow/DungeonFlowDesert_21");
                        ids.Add("DESERT_22", "DungeonFlow/DungeonFlowDesert_22");
                        ids.Add("DESERT_23", "DungeonFlow/DungeonFlowDesert_23");
                        ids.Add("DESERT_24", "DungeonFlow/DungeonFlowDesert_24");
                        ids.Add("DESERT_25", "DungeonFlow/DungeonFlowDesert_25");
                        ids.Add("DESERT_26", "DungeonFlow/DungeonFlowDesert_26");
                        ids.Add("DESERT_27", "DungeonFlow/DungeonFlowDesert_27");
                        ids.Add("DESERT_28", "DungeonFlow/DungeonFlowDesert_28");
                        ids.Add("DESERT_29", "DungeonFlow/DungeonFlowDesert_29");
                        ids.Add("DESERT_30", "DungeonFlow/DungeonFlowDesert_30");
                        ids.Add("DESERT_31", "DungeonFlow/DungeonFlowDesert_31");
                        ids.Add("DESERT_32", "DungeonFlow/DungeonFlowDesert_32");
                        ids.Add("DESERT_33", "DungeonFlow/DungeonFlowDesert_33");
                        ids.Add("DESERT_34", "DungeonFlow/DungeonFlowDesert_34");
                        ids.Add("DESERT_35", "DungeonFlow/DungeonFlowDesert_35");
                        ids.Add("DESERT_36", "DungeonFlow/DungeonFlowDesert_36");
                        ids.Add("DESERT_37", "DungeonFlow/DungeonFlowDesert_37");
                        ids.Add("DESERT_38", "DungeonFlow/DungeonFlowDesert_38");
                        ids.Add("DESERT_39", "DungeonFlow/DungeonFlowDesert_39");
                        ids.Add("DESERT_40", "DungeonFlow/DungeonFlowDesert_40");
                        ids.Add("DESERT_41", "DungeonFlow/DungeonFlowDesert_41");
                        ids.Add("DESERT_42", "DungeonFlow/DungeonFlowDesert_42");
                        ids.Add("DESERT_43", "DungeonFlow/DungeonFlowDesert_43");
                        ids.Add("DESERT_44", "DungeonFlow/DungeonFlowDesert_44");
                        ids.Add("DESERT_45", "DungeonFlow/DungeonFlowDesert_45");

                        if (ids.ContainsKey(floorDungeonFlowId))
                        {
                            string path = ids[floorDungeonFlowId];

                            Debug.LogWarning("ダンジョンフローをロード："+path);

                            // Loads asynchronously and yields one frame at a time, so
                            // InitializeFloor has to be run as a coroutine for the flow to arrive
                            // before GenerateDungeon.
                            var request = Resources.LoadAsync<DungeonFlowContainer>(path);
                            while (!request.isDone)
                            {
                                yield return null;
                            }
                            // The "as" cast gives null if the asset is missing or of another type,
                            // and ApplyDungeonFlow then keeps the generator's current flow.
                            _loadDungeonFlowContainer = request.asset as DungeonFlowContainer;
                        }
                    }
                    
                }

            }
        }


        /// <summary>
        /// Last flow container loaded by InitializeFloor; it persists across floors and is
        /// re-applied by ApplyDungeonFlow whenever it holds a flow.
        /// </summary>
        private static DungeonFlowContainer _loadDungeonFlowContainer;

        /// <summary>
        /// 現在のフロアのダンジョンフローと背景を適用する
        /// </summary>
        private void ApplyDungeonFlow()
        {
            // With no quest data, the remembered flow ID is used, so the comparison below treats
            // the flow as unchanged.
            Dogs.Master.MmDungeon.FloorData floorData = GetFloorData();
            string floorDungeonFlowId = floorData != null ? floorData.FloorDungeonFlowId : _dungeonFlowID;

            // 背景の切り替え
            if (floorData != null && !string.IsNullOrEmpty(floorData.FloorBgId))
            {
                // The background is switched only when the floor names one; otherwise the active
                // background stays as it was.
                SetBackGroundAndPostProcess(floorData.FloorBgId);
            }

            // When the floor's flow ID changed, the loaded flow is installed if present and the ID
            // is recorded, which stops InitializeFloor from reloading the same flow on the next
            // floor.
            if (floorDungeonFlowId != _dungeonFlowID)
            {
                if (_loadDungeonFlowContainer != null && _loadDungeonFlowContainer._dungeonFlow != null)
                {
                    _runtimeDungeon.Generator.DungeonFlow = _loadDungeonFlowContainer._dungeonFlow;
                }
                _dungeonFlowID = floorDungeonFlowId;
            }
            else if (_loadDungeonFlowContainer != null && _loadDungeonFlowContainer._dungeonFlow != null)
            {
                // For an unchanged ID, the cached container is installed again, so the generator
                // uses the last loaded flow whenever one exists.
                _runtimeDungeon.Generator.DungeonFlow = _loadDungeonFlowContainer._dungeonFlow;
            }

            // 部屋数の設定
            var flow = _runtimeDungeon.Generator.DungeonFlow;
            // Writes the room-count range from InitializeFloor onto whichever flow the generator
            // now holds, e.g. 10 to 20 without a quest.
            flow.Length = new IntRange(_dungeonLengthMin, _dungeonLengthMax);

            // フロア移動時に状態異常とバフを解除する
            var pc = GameManager.GetActivePc();
            // Burning, freeze, poison and slow are cleared and buffs removed on each floor change;
            // with no active character this step is skipped.
            if (pc != null)
            {
                pc.HealBadCondition(CharacterEntity.ConditionType.BURNING);
                pc.HealBadCondition(CharacterEntity.ConditionType.FREEZE);
                pc.HealBadCondition(CharacterEntity.ConditionType.POISON);
                pc.HealBadCondition(CharacterEntity.ConditionType.SLOW);
                pc.ClearBuffs();
            }

            // Autosave runs after the flow, room count and character cleanup are settled for the
            // new floor.
            GameManager.AutoSaveInDungeon();
        }

        /// <summary>
        /// Deactivates every child of "Dungeon_BG_Object" and then activates each child whose name
        /// equals backGroundID; no match leaves all hidden, and a missing root object throws
        /// NullReferenceException.
        /// </summary>
        private static void SetBackGroundAndPostProcess(string backGroundID)
        {
            var removeList = new List<GameObject>();
            foreach (Transform obj in GameObject.Find("Dungeon_BG_Object").transform)
            {
                removeList.Add(obj.gameObject);
                obj.gameObject.SetActive(false);
            }

            // 今回使う背景をアクティブにする
            foreach (var obj in removeList)
            {
                if (obj.name == backGroundID)
                {
                    obj.SetActive(true);
                }
            }
        }

        /// <summary>
        /// ドロップ抽選に必要なキューを作成する（エネミー、宝箱、罠）
        /// </summary>
        /// <param name="propDataArray"></param>
        /// <param name="lotCount"></param>
        /// <returns></returns>
        private static List<string> GetSpawnQueue(Dogs.Master.MmDungeonPropsGroup.PropLotData[] propDataArray, int lotCount)
        {
            // Weighted lottery run lotCount times, one prop ID per draw. For example, rates 50, 30
            // and 20 give a total of 100, and a draw of 65 passes cumulative 50, stops at 80 and
            // picks the second prop.
            List<string> spawnQueue = new List<string>();

            //（抽選対象を含む）全エネミーの抽選確率を加算する母数を生成する
            int totalLotRate = 0;

            // Each rate is cast to int before summing, so the same truncated weights are used for
            // the total and for the cumulative walk below.
            for (int i = 0; i < propDataArray.Length; i++)
            {
                totalLotRate += (int)propDataArray[i].LotRate;
            }

            //敵の数だけループする（１回１回が抽選になる）
            for (int j = 0; j < lotCount; j++)
            {
                //抽選の母数から乱数を選び決定する。
                int randomValue = UnityEngine.Random.Range(0, totalLotRate);

                //抽選された乱数によって、敵の抽選を行う。
                int i = 0;
                // Because Random.Range excludes totalLotRate, a positive total always ends inside
                // the array; with a total of zero nothing matches, and the queue ends up shorter
                // than lotCount.
                int lotRateCumulative = 0;

                // アイテム抽選開始
                for (i = 0; i < propDataArray.Length; i++)
                {
                    lotRateCumulative += (int)propDataArray[i].LotRate;

                    // 当選した
                    if (randomValue < lotRateCumulative)
                    {
                        var propId = propDataArray[i].PropId;
                        
                        spawnQueue.Add(propId);
                        break;
                    }
                }

            }
            return spawnQueue;
        }

        /// <summary>
        /// 敵のリストを返す
        /// </summary>
        /// <returns></returns>
        private static List<string> GetSpawnEnemiesQueue(string dungeonId,int floor)
        {
            // Uses the current floor's data; the enemy count drawn here becomes the number of
            // lottery draws.
            var floorData = MasterManager.Dungeons.Find(dungeonId).FloorsData[_nowFloor];
            var propsGroup = MasterManager.DungeonPropsGroups.Find(floorData.EnemyGroupId);
            var propsLotData = propsGroup.PropsLotData;
            var enemyCount = floorData.EnemyCount;

            List<string> spawnQueue = new List<string>();
            spawnQueue = GetSpawnQueue(propsLotData, enemyCount);

            // 小さいエネミーから湧出させていく
            spawnQueue.Sort((a, b) =>
            {
                int a_size = (int)(Dogs.Core.MasterManager.Enemies.Find(a).Size);
                int b_size = (int)(Dogs.Core.MasterManager.Enemies.Find(b).Size);
                return a_size - b_size;
            });
            // ボス出現
            var boss = GetFloorBossList();

            // Walking bosses backwards while inserting at index 0 keeps their order: bosses [A, B]
            // give [A, B, ...rolled enemies]. Empty IDs are skipped.
            for (int i = boss.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(boss[i]))
                {
                    spawnQueue.Insert(0, boss[i]);
                }
            }

            return spawnQueue;
        }

        /// <summary>
        /// 宝箱のリストを返す
        /// </summary>
        /// <returns></returns>
        private static List<string> GetSpawnTreasureBoxQueue(string dungeonId, int floor)
        {
            // Treasure box IDs come from the floor's treasure box group, with TreasureBoxCount
            // draws.
            var floorData = MasterManager.Dungeons.Find(dungeonId).FloorsData[_nowFloor];
            var propsGroup = MasterManager.DungeonPropsGroups.Find(floorData.TreasureBoxGroupId);
            var propsLotData = propsGroup.PropsLotData;
            var boxCount = floorData.TreasureBoxCount;

            return GetSpawnQueue(propsLotData, boxCount);
        }

        /// <summary>
        /// 罠のリストを返す
        /// </summary>
        /// <returns></returns>
        private static List<string> GetSpawnTrapQueue(string dungeonId, int floor)
        {
            // Trap IDs come from the floor's trap group, with TrapCount draws; InitializeFloor
            // adds the fixed extra trap afterwards.
            var floorData = MasterManager.Dungeons.Find(dungeonId).FloorsData[_nowFloor];
            var propsGroup = MasterManager.DungeonPropsGroups.Find(floorData.TrapGroupId);
            var propsLotData = propsGroup.PropsLotData;
            var trapCount = floorData.TrapCount;

            return GetSpawnQueue(propsLotData, trapCount);
        }

        /// <summary>
        /// Sets the generator host used by ApplyDungeonFlow and GenerateDungeon.
        /// </summary>
        public void SetDungeonRuntime(RuntimeDungeon runtime)
        {
            this._runtimeDungeon = runtime;
        }

        /// <summary>
        /// True once GenerateDungeon has started generation; the finished layout is reported by
        /// IsGenerationCompleted.
        /// </summary>
        public static bool IsFinishDungeonGenerate()
        {
            return _finishDungeonGenerate;
        }
        public static bool IsFinishDungeonInitialize()
        {
            return _finishDungeonInitialize;
        }

        /// <summary>
        /// ダンジョン高速生成
        /// </summary>
        /// <returns></returns>
        public IEnumerator GenerateDungeon()
        {
            // The previous player object is cleared before a new layout is built.
            GameManager.ClearPlayerGameObject();
            _finishDungeonGenerate = false;

            var nowFloor = _nowFloor;

            // Seeds are rolled on demand with the default floor count when no run was started or
            // restored.
            if (_listRandomSeed.Count == 0)
            {
                InitializeRandomSeed();
            }

            // Stops without generating when the seed list is shorter than the floor index;
            // _finishDungeonGenerate then stays false.
            if (_listRandomSeed.Count < nowFloor)
            {
                // ランダム生成できない場合、ダンジョンが出現しないかもしれないため、早期return
                yield break;
            }

            // Flow, background and room count are set before the seed and Generate call, and
            // ApplyDungeonFlow also autosaves at this point.
            ApplyDungeonFlow();

            // 生成状態の変化を監視する
            _runtimeDungeon.Generator.OnGenerationStatusChanged += OnDungeonGenerationStatusChanged;

            // シード値固定
            _runtimeDungeon.Generator.ShouldRandomizeSeed = false;

            // With seed randomizing turned off, this per-floor seed drives DunGen, so going back
            // to a floor rebuilds the same layout.
            _runtimeDungeon.Generator.Seed = _listRandomSeed[nowFloor];

            // A Root on the RuntimeDungeon is passed to the generator so the dungeon is built
            // under it.
            if (_runtimeDungeon.Root != null)
            {
                _runtimeDungeon.Generator.Root = _runtimeDungeon.Root;
            }

            // Make sure DunGen isn't already generating
            if (!_runtimeDungeon.Generator.IsGenerating)
            {
                // Generation is started only when none is running; the finish flag below is set in
                // both cases.
                _runtimeDungeon.Generator.Generate();
            }
            _finishDungeonGenerate = true;
            yield break ;
        }

        /// <summary>
        /// ダンジョンの初期化
        /// </summary>
        /// <returns></returns>
        public static IEnumerator InitDungeon()
        {
            // Cleared first so callers polling IsFinishDungeonInitialize wait for the whole
            // sequence, including the frames spent loading effects and waiting for the player.
            _finishDungeonInitialize = false;

            // Collision-layer objects get NavMeshSourceTag before the navmesh builders refresh, so
            // the new geometry is part of the rebuild; this throws if no Dungeon object exists
            // yet.
            TagToFieldMeshes(FindObjectOfType<Dungeon>().gameObject);

            // All field navmesh builders; the one with settings index 0 is refreshed first,
            // followed by the minimap and then any builder not yet done.
            var navs = GameObject.FindObjectsOfType<FieldNavMeshBuilder>();

            // ナビ情報更新
            navs.Where(x => x.NavMeshSettingsIndex == 0).FirstOrDefault().Refresh(false);

            // ミニマップNavmesh更新
            GameObject.FindObjectOfType<MiniMapController>().Refresh();

            // ダンジョン３Dマップ更新
            //Navについては、Fog用とForegroundCrawler用の２種類のNavを構築するので、そのまま使うNavが構築完了するのを待つ
            foreach (var nav in navs)
            {
                // Only builders that are not done are refreshed again, so the index-0 builder from
                // above is not rebuilt if it already finished.
                if (!nav.IsDone())
                {
                    nav.Refresh(false);
                }
            }

            // サウンド初期化
            InitializeSoundManager();
            
            // Fx初期化
            FxEmitter.CleanUp();
            // Leftover effects from the previous floor are cleaned up before LoadAllFx loads this
            // floor's set.
            Garvaren.Core.Singleton<FxManager>.Instance.CleanUp();

            // ダンジョン内で使用するすべてのFXをロード
            yield return LoadAllFx();

            // エネミー生成
            SpawnEnemies();

            // トラップ生成
            SpawnTraps();

            // 宝箱生成
            SpawnTreasureBoxes();

            // When the minimap was zoomed on the previous floor, the new controller is switched
            // once and the flag is then set back to true, because ChangeMiniMapVisible flips it.
            if (_mapZoom)
            {
                ChangeMiniMapVisible();
                _mapZoom = true;
            }

            // The drop list is per floor; drop objects from the previous floor are no longer
            // tracked by the cap in ItemGenerateCallBack.
            _dropedItems.Clear();

            // ダンジョン開始演出
         
            yield return new WaitUntil(() => GameManager.GetPlayerGameObject(0) != null);
            // Waits until player slot 0 has an object, then until its DogBrain reports ready,
            // before warming shaders.
            var pc = GameManager.GetPlayerGameObject(0).GetComponent<DogBrain>();
            
            yield return new WaitUntil(() => pc.IsReady());
            Shader.WarmupAllShaders();
            yield return null;

            // Only the quest with ID QUEST_000 sets the menu's return script from its quest data.
            if (_questLog.GetQuestID() == "QUEST_000")
            {
                Dogs.Master.MmQuest.Param questData =MasterManager.MmQuests.Find(_questLog.GetQuestID());
                MenuManager.Instance.SetReturnScriptID(questData.OpenReturnScript);
            }


            MenuManager.Instance.ClearButtonGuide();

            DebugCameraManager.Instance.ResetDebugCamera();

            // Set last, after spawning, the player wait and the menu and camera resets.
            _finishDungeonInitialize = true;
        }

        /// <summary>
        /// Spawns the floor's enemy list 200 times, each round waiting until every pending
        /// instantiate callback has run and then pausing half a second.
        /// </summary>
        public static IEnumerator testSpawn()
        {
            for (int counter = 0; counter < 200; counter++)
            {
                SpawnEnemies();

                yield return new WaitUntil(() => s_countWaitingToSpawnEnemy == 0);

                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// Loads and initializes sound, then picks the floor BGM and preloads enemy sounds; both
        /// steps need a quest log with a non-empty quest ID.
        /// </summary>
        private static void InitializeSoundManager()
        {
            SoundManager.Instance.SoundResourcesLoad();
            SoundManager.Instance.Initialize();
            //
            // BGMセット
            //
            if (_questLog != null && _questLog.GetQuestID() != "")
            {
                MmQuest.Param questData = MasterManager.MmQuests.Dict[_questLog.GetQuestID()];

                // The BGM ID comes from the current floor's master data for the quest's dungeon.
                string bgmId = Dogs.Core.MasterManager.Dungeons.Dict[questData.DungeonId].FloorsData[_nowFloor].BgmId;

                var dic = new Dictionary<string, SoundManager.InGameBgmType>();
                // Bgm
                dic.Clear();
                dic.Add("M01", SoundManager.InGameBgmType.M01_BATTLE);
                dic.Add("M02", SoundManager.InGameBgmType.M02_BATTLE);
                dic.Add("M03", SoundManager.InGameBgmType.M03_BATTLE);
                dic.Add("M04", SoundManager.InGameBgmType.M04_BATTLE);
                dic.Add("M05", SoundManager.InGameBgmType.M05_BATTLE);
                dic.Add("M06", SoundManager.InGameBgmType.M06_BATTLE);
                dic.Add("M07", SoundManager.InGameBgmType.M07_BATTLEBOSS);
                dic.Add("M08", SoundManager.InGameBgmType.M08_BATTLEWANTED);
                dic.Add("M09", SoundManager.InGameBgmType.M09_BATTLERIVAL);
                dic.Add("M10", SoundManager.InGameBgmType.M10_BATTLEBOSSLAST01);
                dic.Add("M11", SoundManager.InGameBgmType.M11_BATTLEBOSSLAST02);
                dic.Add("M12", SoundManager.InGameBgmType.M12_BATTLEBOSSLAST03);
                dic.Add("M13", SoundManager.InGameBgmType.M13_BATTLEBOSSLAST04);
                dic.Add("M14", SoundManager.InGameBgmType.M14_ENDING);
                dic.Add("M15", SoundManager.InGameBgmType.M15_TITLE);
                dic.Add("M16", SoundManager.InGameBgmType.M16_CAMP01);
                dic.Add("M17", SoundManager.InGameBgmType.M17_CAMP02);
                dic.Add("M18", SoundManager.InGameBgmType.M18_CAMP03);
                dic.Add("M19", SoundManager.InGameBgmType.M19_BATTLESLOW);
                dic.Add("M20", SoundManager.InGameBgmType.M20_BATTLE);
                dic.Add("RANDOM",SoundManager.InGameBgmType.BGM_RANDOM);
                dic.Add("MUTE",SoundManager.InGameBgmType.BGM_MUTE);
                
                // Unknown BGM IDs fall back to M01_BATTLE, so a typo in master data still plays
                // music instead of leaving silence.
                if (dic.ContainsKey(bgmId))
                {
                    SoundManager.Instance.CrossFadePlayInGameBgm(dic[bgmId], false);
                }
                else
                {
                    SoundManager.Instance.CrossFadePlayInGameBgm(SoundManager.InGameBgmType.M01_BATTLE, false);
                }
            }
            //
            // 敵サウンド事前読み込み
            //
            if (_questLog != null && _questLog.GetQuestID() != "")
            {
                // The floor's enemy IDs are used as sound resource IDs, so each enemy's sounds
                // load in the background before it spawns.
                var seIDList = new List<string>();
                seIDList.AddRange(_listFloorEnemy);
                SoundManager.Instance.EnemySoundResourceLoadAsync(seIDList);
            }
        }

        /// <summary>
        /// Collects effect IDs for the floor's enemies and traps, the active character's equipped
        /// weapons and system effects, then yields until FxUtils.Load finishes with them.
        /// </summary>
        private static IEnumerator LoadAllFx()
        {
            var fxIDs = new List<string>();

            // シーンで使う敵FXを集める
            var enemyIDs = new List<string>();
            // Floor enemies and traps, including the fixed extra trap, plus the two trap IDs named
            // here, all go through the same enemy effect lookup.
            enemyIDs.AddRange(GetFloorEnemyList());

            enemyIDs.AddRange(GetFloorTrapList());
            enemyIDs.Add("TRAP_01_LV3");
            enemyIDs.Add("TRAP_05");

            foreach (var enemyID in enemyIDs)
                FxUtils.CollectEnemyFxId(enemyID, ref fxIDs);

            // プレイヤーが装備している武器ID/FXIDを集める
            var pc = GameManager.GetActivePc();
            // Equipment slots 0 to 6 are checked by casting the index to EquipSlot; empty slots
            // return null and are skipped.
            for (int slot = 0; slot < 7; ++slot)
            {
                var weapon = pc.GetEquipment((CharacterEntity.EquipSlot)slot, true);
                if (weapon != null)
                {
                    // プレイヤーの武器にあるFXを集める（装填済みプロジェクタ含む）
                    var loadedProjectileIDs = BulletSource.CollectFxId(weapon, 0);
                    fxIDs.AddRange(loadedProjectileIDs);
                }
            }

            // システムFXを集める
            foreach (var sysFx in MasterManager.SystemFx.List)
            {
                // System effect rows whose FxId is empty or the literal text "FxId" are skipped;
                // the others are resolved through the Fx master before their IDs are added.
                if (sysFx.FxId != "FxId" && sysFx.FxId != "")
                {
                    var fx = MasterManager.Fx.Find(sysFx.FxId);
                    fxIDs.Add(fx.FxId);
                }
            }

            yield return FxUtils.Load(fxIDs);
        }

        

        /// <summary>
        /// Count of enemy instantiate requests still waiting for their callback: raised per spawn
        /// in SpawnEnemies, lowered in SpawnEnemy's finally block, and reset to zero at the start
        /// of each SpawnEnemies.
        /// </summary>
        static int s_countWaitingToSpawnEnemy = 0;
        /// <summary>
        /// Parent objects for spawned instances, created when first needed; Unity's null check also
        /// recreates one after its object has been destroyed.
        /// </summary>
        static Transform s_parentOfEnemies;
        static Transform s_parentOfTraps;
        static Transform s_parentOfTreasureBoxes;

        private static void SpawnEnemies()

        {
            // Resetting here drops any count from a previous call whose callbacks have not yet
            // run.
            s_countWaitingToSpawnEnemy = 0;

            int numberOfEnemiesSpawned = 0;

            IReadOnlyList<string> enemies = GetFloorEnemyList();
            // Bosses are copied so entries can be removed below without changing the floor's boss
            // list.
            List<string> bosses = new List<string>(GetFloorBossList());

            // Every enabled spawner starts vacant, and each spawner that is used is removed so it
            // takes at most one enemy.
            HashSet<EnemySpawner> vacantSpawners = new HashSet<EnemySpawner>(GetableAllEnabled<EnemySpawner>.GetAll());

            for (int counter = 0; counter < enemies.Count; ++counter)
            {
                var enemyId = enemies[counter];// 敵IDの取得
                var enemyData = MasterManager.Enemies.Find(enemyId);
                // Boss IDs draw from boss spawners and others from spawners for their size; once a
                // boss ID has been handled, a later copy of that ID in the queue uses size
                // spawners.
                var enemySpawners = bosses.Contains(enemyId) ? EnemySpawner.GetForBoss() : EnemySpawner.GetFor(enemyData.Size);

                // An enemy with no matching spawners is skipped, so fewer enemies can appear than
                // were rolled.
                if (enemySpawners.Length == 0) continue;

                // ランダムで選択
                var enemySpawnerList = new List<EnemySpawner>(enemySpawners);

                // 生成可能なスポナーを選択
                EnemySpawner targetEnemySpawner = null;

                // Random draws without replacement until a vacant spawner turns up. For example,
                // with pool [S1, S2, S3] and S2 taken, drawing S2 discards it and then S3 is used;
                // if every spawner is taken, the enemy is skipped.
                while (targetEnemySpawner == null && enemySpawnerList.Count > 0)
                {
                    EnemySpawner enemySpawer = enemySpawnerList[UnityEngine.Random.Range(0, enemySpawnerList.Count)];

                    //　まだ他の敵が生成されていないスポナー
                    if (vacantSpawners.Contains(enemySpawer))
                    {
                        // 生成処理へ進む
                        targetEnemySpawner = enemySpawer;
                    }

                    enemySpawnerList.Remove(enemySpawer);
                }

                if (targetEnemySpawner != null)
                {
                    s_countWaitingToSpawnEnemy += 1;

                    SpawnEnemy(enemyId, targetEnemySpawner.transform);

                    numberOfEnemiesSpawned += 1;

                    // The chosen spawner leaves the vacant set, so later enemies of any size or
                    // boss status cannot reuse it.
                    vacantSpawners.Remove(targetEnemySpawner);
                }

                //　ボスリストからの除去
                if (bosses.Contains(enemyId)) bosses.Remove(enemyId);
            }
        }


        /// <summary>
        /// Places each trap ID on a distinct randomly chosen enabled TrapSpawner, skipping the
        /// fixed extra trap ID and any trap left without a vacant spawner.
        /// </summary>
        private static void SpawnTraps()
        {
            // 罠を生成
            int numberOfSpawned = 0;

            IReadOnlyList<string> ths = GetFloorTrapList();

            HashSet<TrapSpawner> vacantSpawners = new HashSet<TrapSpawner>(GetableAllEnabled<TrapSpawner>.GetAll());

            for (int counter = 0; counter < ths.Count; ++counter)
            {
                string enemyID = ths[counter];// 敵IDの取得
                if (enemyID == _trap_2P) continue;

                var enemyData = MasterManager.Enemies.Find(enemyID);
                // Every trap draws from all enabled trap spawners; only the vacant set keeps
                // placements unique.
                var enemySpawners = GetableAllEnabled<TrapSpawner>.GetAll();

                if (enemySpawners.Length == 0) continue;

                // ランダムで選択
                var enemySpawnerList = new List<TrapSpawner>(enemySpawners);

                // 生成可能なスポナーを選択
                TrapSpawner targetEnemySpawner = null;

                // Same draw without replacement as for enemies: a taken spawner is discarded and
                // another one is drawn.
                while (targetEnemySpawner == null && enemySpawnerList.Count > 0)
                {
                    var enemySpawner = enemySpawnerList[UnityEngine.Random.Range(0, enemySpawnerList.Count)];

                    // 生成可能なスポナーを探す
                    if (vacantSpawners.Contains(enemySpawner))
                    {
                        targetEnemySpawner = enemySpawner;
                    }

                    enemySpawnerList.Remove(enemySpawner);
                }

                if (targetEnemySpawner != null)
                {
                    SpawnTrap(enemyID, targetEnemySpawner.transform);

                    numberOfSpawned += 1;

                    vacantSpawners.Remove(targetEnemySpawner);
                }
            }
        }
        /// <summary>
        /// Places each treasure box ID from the floor list on a distinct randomly chosen enabled
        /// TreasureBoxSpawner; IDs left without a vacant spawner are dropped.
        /// </summary>
        private static void SpawnTreasureBoxes()
        {
            // 宝箱
            IReadOnlyList<string> boxIDs = GetFloorTreasureBoxItemSupplierList();

            HashSet<TreasureBoxSpawner> vacantSpawners = new HashSet<TreasureBoxSpawner>(GetableAllEnabled<TreasureBoxSpawner>.GetAll());

            for (int counter = 0; counter < boxIDs.Count; ++counter)
            {

                string boxID = boxIDs[counter];// 宝箱IDの取得

                var boxSpawners = GetableAllEnabled<TreasureBoxSpawner>.GetAll();

                if (boxSpawners.Length == 0) continue;

                // ランダムでスポナーを選択
                var boxSpawnerList = new List<TreasureBoxSpawner>(boxSpawners);

                // 生成可能なスポナーを選択
                TreasureBoxSpawner boxSpawner = null;

                // Random draws without replacement until a vacant spawner turns up or the pool is
                // empty.
                while (boxSpawner == null && boxSpawnerList.Count > 0)
                {
                    var tmpBoxSpawner = boxSpawnerList[UnityEngine.Random.Range(0, boxSpawnerList.Count)];
                    
                    // 生成可能なスポナーを探す
                    if (vacantSpawners.Contains(tmpBoxSpawner))
                    {
                        boxSpawner = tmpBoxSpawner;
                    }

                    boxSpawnerList.Remove(tmpBoxSpawner);
                }
                
                // 箱を上手く生成できていたら
                if (boxSpawner != null)
                {
                    SpawnTreasureBox(boxID, boxSpawner.transform);
                    
                    vacantSpawners.Remove(boxSpawner);
                }
            }
        }

        /// <summary>
        /// 指定スポナーに指定IDのエネミーを生成する
        /// </summary>
        public static void SpawnEnemy(string enemyId, Transform spawner, UnityEngine.Events.UnityAction<GameObject> callback = null)
        {
            // Uses the spawner's own position and rotation.
            SpawnEnemy(enemyId, spawner.position, spawner.rotation, callback);
        }
        /// <summary>
        /// Instantiates the enemy asset and finishes setup in the instantiate callback: entity
        /// creation, navmesh placement, rotation, boss flag, fade-in and minimap marker.
        /// </summary>
        public static void SpawnEnemy(string enemyId, Vector3 position, Quaternion rotation, UnityEngine.Events.UnityAction<GameObject> callback = null)
        {
            var enemyData = MasterManager.Enemies.Find(enemyId);

            if (s_parentOfEnemies == null)
            {
                s_parentOfEnemies = new GameObject("---- Enemies").transform;
            }
            // The instance is first created at the target point minus 9999 on x and z and 1000 on
            // y, and the callback then moves it to the spawn point.
            var dummyPosition = new Vector3(position.x - 9999, position.y - 1000, position.z - 9999);
            AssetUtils.Instantiate(enemyData.AssetName, dummyPosition, (GameObject instance) =>
            {
                try
                {
                    // Only instances with an EnemyBrain get an entity, placement and marker.
                    var enemyBrain = instance.GetComponent<EnemyBrain>();
                    if (enemyBrain != null)
                    {
                        var enemyEntity = CharacterEntity.CreateAsEnemy(enemyId);
                        enemyBrain.Initialize(enemyEntity);
                        
                        enemyEntity.Brain = enemyBrain;

                        NavMeshAgent navMeshAgent = instance.GetComponent<NavMeshAgent>();
                        NavMeshHit hit;
                        // Finds the nearest navmesh point within 5 units, using the agent's area
                        // mask, or all areas when there is no agent, and warps the agent there so
                        // it starts on the mesh.
                        NavMesh.SamplePosition(position, out hit, 5f, navMeshAgent != null ? navMeshAgent.areaMask : NavMesh.AllAreas);
                        instance.transform.SetParent(s_parentOfEnemies);
                        if(navMeshAgent!=null)
                        {
                            navMeshAgent.Warp(hit.position);
                        }
                        instance.transform.rotation = rotation;

                        // The boss flag is set from the current floor's boss list, so an ID listed
                        // there is treated as a boss wherever it is spawned.
                        if ((new List<string>(GetFloorBossList())).Contains(enemyId)) enemyBrain.SetBoss(true);

                        var dither = instance.GetComponent<Garvaren.Character.CharacterDitherFade>();
                        if (dither != null) dither.Show(true);
                        
                        MiniMapController.AddEnemyMarker(enemyBrain.gameObject);
                    }
                }
                catch (Exception ex)
                {
                    // Setup errors are logged and swallowed, so one failed enemy does not stop the
                    // rest.
                    Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
                }
                finally
                {
                    // In finally, so the waiting count goes down even when setup throws and
                    // testSpawn does not wait forever.
                    s_countWaitingToSpawnEnemy -= 1;
                }
                // The callback runs only when its Target is set and, for a Unity object target,
                // not destroyed; delegates with a null Target, such as static methods, are not
                // invoked.
                if (callback != null && callback.Target != null && (!(callback.Target is UnityEngine.Object obj) || obj != null))
                {
                    callback.Invoke(instance);
                }

            });
        }
        public static void SpawnTrap(string trapId, Transform spawner, UnityEngine.Events.UnityAction<GameObject> callback = null)
        {
            SpawnTrap(trapId, spawner.position, spawner.rotation, callback);
        }
        /// <summary>
        /// Like SpawnEnemy but without a boss flag, minimap marker or error handling; the trap is
        /// placed at the exact given position rather than a sampled navmesh point.
        /// </summary>
        public static void SpawnTrap(string trapId, Vector3 position, Quaternion rotation, UnityEngine.Events.UnityAction<GameObject> callback = null)
        {
            var enemyData = MasterManager.Enemies.Find(trapId);

            if (s_parentOfTraps == null)
            {
                s_parentOfTraps = new GameObject("---- Traps").transform;
            }
            var dummyPosition = new Vector3(position.x - 9999, position.y - 1000, position.z - 9999);
            AssetUtils.Instantiate(enemyData.AssetName, dummyPosition, (GameObject instance) =>
            {
                instance.transform.SetParent(s_parentOfTraps);
                var agent = instance.GetComponent<NavMeshAgent>();
                if (agent != null)
                {
                    // An agent, if present, is warped to the position, and the transform is then
                    // set to the same position for traps without one.
                    agent.Warp(position);
                }
                instance.transform.position = position;
                instance.transform.rotation = rotation;
                var trapBrain = instance.GetComponent<TrapBrain>();
                if (trapBrain != null)
                {
                    CharacterEntity trapEntity = CharacterEntity.CreateAsEnemy(trapId);
                    trapBrain.Initialize(trapEntity);
                    trapEntity.Brain = trapBrain;
                }
                if (callback != null && callback.Target != null && (!(callback.Target is UnityEngine.Object obj) || obj != null))
                {
                    callback.Invoke(instance);
                }

            });
        }
        
        /// <summary>
        /// 指定スポナーに制約条件なしに指定IDの宝箱を生成する
        /// </summary>
        public static void SpawnTreasureBox(string treasureBoxId, Transform spawner, UnityEngine.Events.UnityAction<GameObject> callback = null)
        {
            SpawnTreasureBox(treasureBoxId, spawner.position, spawner.rotation, callback);
        }
        public static void SpawnTreasureBox(string treasureBoxId, Vector3 position, Quaternion rotation, UnityEngine.Events.UnityAction<GameObject> callback = null)
        {
            // Every treasure box uses this prefab; the ID only selects contents through
            // TreasureBox.Initialize.
            string prefabName = "TreasureBoxA";

            if (s_parentOfTreasureBoxes == null)
            {
                s_parentOfTreasureBoxes = new GameObject("---- TreasureBoxes").transform;
            }
            var dummyPosition = new Vector3(position.x - 9999, position.y - 1000, position.z - 9999);
            AssetUtils.Instantiate(prefabName, dummyPosition, (GameObject instance) =>
            {
                instance.transform.SetParent(s_parentOfTreasureBoxes);
                instance.transform.position = position;
                instance.transform.rotation = rotation;
                var treasureBox = instance.GetComponent<TreasureBox>();
                if (treasureBox != null)
                {
                    // The minimap marker is added only when the prefab has a TreasureBox
                    // component.
                    treasureBox.Initialize(treasureBoxId);
                    MiniMapController.AddTreasureMarker(instance);
                }
                if (callback != null && callback.Target != null && (!(callback.Target is UnityEngine.Object obj) || obj != null))
                {
                    callback.Invoke(instance);
                }

            });
        }

        /// <summary>
        /// エネミー大当たり抽選を初期化する
        /// </summary>
        private static void InitializeQuestEnemyList()
        {
            // Replaces the enemy list with the quest's SpawnEnemies in reverse order; a later
            // InitializeFloor with quest data overwrites it with the floor's rolled queue.
            _listFloorEnemy.Clear();
            MmQuest.Param questData = MasterManager.MmQuests.Dict[_questLog.GetQuestID()];

            if (questData != null)
            {
                for (int i = questData.SpawnEnemies.Length - 1; i >= 0; --i)
                {
                    _listFloorEnemy.Add(questData.SpawnEnemies[i]);
                }
            }
        }

        /// <summary>
        /// 現在のフロアのエネミー抽選リストを取得する
        /// </summary>
        /// <returns></returns>
        public static IReadOnlyList<string> GetFloorEnemyList()
        {
            // Returns the live list as a read-only view; InitializeFloor clears and refills the
            // same list, so a caller holding it sees the next floor's contents.
            return _listFloorEnemy;
        }

        public static IReadOnlyList<string> GetFloorTreasureBoxItemSupplierList()
        {
            return _listFloorTreasureBox;
        }

        public static IReadOnlyList<string> GetFloorTrapList()
        {
            return _listFloorTrap;
        }

        public static IReadOnlyList<string> GetFloorEventItemList()
        {
            return _listFloorEventItem;
        }


        public static IReadOnlyList<string> GetFloorBossList()
        {
            return _listFloorBoss;
        }

        public static bool IsKilledBoss()
        {
            return _bossKill;
        }

        //------------------------------------------------

        /// <summary>
        /// ミニマップ表示用の3Dマップ構築依頼対象をセットする
        /// </summary>
        static RenderNavMesh renderNavMesh;
        /// <summary>
        /// Minimap nav renderer that StartMiniMapRenderNavMesh initializes; until it is set, the
        /// start call does nothing.
        /// </summary>
        public static void SetRenderNavMesh(RenderNavMesh nv)
        {
            renderNavMesh = nv;
        }

        /// <summary>
        /// ミニマップ表示用の３Dマップ構築依頼を開始する
        /// </summary>
        public static void StartMiniMapRenderNavMesh()
        {
            if(renderNavMesh!=null)
            { 
                renderNavMesh.Initialize();
            }
        }

        /// <summary>
        /// クエストのイベントアイテムを返す
        /// </summary>
        /// <returns></returns>
        public static string GetClearEventItem()
        {
            return _eventItem;
        }
        public static void ForceDisableEventItem()
        {
            // Clearing the ID makes GetClearEventItem return an empty string until InitializeFloor
            // reads quest data again.
            _eventItem = "";
        }

        public static bool IsChallengeMissionCompleteTerms()
        {
            return _challengeMissionCompleteTerms;
        }


        /// <summary>
        /// 最後のフロアにいるか
        /// </summary>
        public static bool IsLastFloor()
        {
            // Floors are zero-based: with 30 floors, floor index 29 gives 30 <= 30 and counts as
            // the last floor.
            if (_maxFloorCount <= _nowFloor + 1)
            {
                return true;
            }
            return false;
        }
        public static CameFrom GetCameFrom()
        {
            return _cameFrom;
        }

        public static void GotoNextFloor(bool debugFlag = false)
        {
            // Same last-floor test as IsLastFloor: on the last floor nothing changes, including
            // the HUD refresh and the quest log.
            if (_maxFloorCount <= _nowFloor + 1)
            {
                return;
            }

            if(MenuManager.Instance != null)
            {
                MenuManager.Instance.RefreshAllHud();
            }
            // Direction and index change together before the quest log is told; the new floor is
            // built only on the next InitializeFloor and GenerateDungeon pass.
            _cameFrom = CameFrom.CAME_DOWN;
            _nowFloor++;
            if (_questLog != null)
            {
                // フロアに居る事を記録
                _questLog.ChangeFloor();
            }
        }

        /// <summary>
        /// １フロア戻る
        /// </summary>
        public static bool BackToPreviousFloor(bool debugFlag = false)
        {
            // 0階 から戻れないようにする
            if (0 > _nowFloor - 1)
            {
                // On floor 0, going up is refused and false is returned with no state changed.
                return false;
            }
            if (MenuManager.Instance != null)
            {
                MenuManager.Instance.RefreshAllHud();
            }
            _cameFrom = CameFrom.CAME_UP;
            _nowFloor--;
            if (_questLog != null)
            {
                // フロアに居る事を記録
                _questLog.ChangeFloor();
            }
            return true;
        }

        /// <summary>
        /// 最初の階にいるか
        /// </summary>
        public static bool IsFirstFloor()
        {
            // True for floor 0 and also for any negative index.
            if (0 > _nowFloor - 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定フロアへ移動
        /// </summary>
        /// <param name="floorCount"></param>
        public static void JumpToFloor(int floorCount)
        {
            // Only the upper bound is checked; an index at or past the floor count is ignored.
            if (_maxFloorCount <= floorCount)
            {
                return;
            }

            // From floor 5 to 2 this gives CAME_UP and from 2 to 5 CAME_DOWN; jumping to the same
            // floor gives CAME_DOWN. Unlike the step methods, no HUD refresh or quest log update
            // happens.
            _cameFrom = _nowFloor > floorCount ? CameFrom.CAME_UP : CameFrom.CAME_DOWN;
            _nowFloor = floorCount;
        }

        /// <summary>
        /// 時限ミッション用にフロアの階数表示
        /// </summary>
        public static void SetDungeonFloorTitle()
        {
            if (_questLog != null)
            {
                if (_questLog.GetQuestID() != "")
                {
                    // Opens the floor count HUD with the zero-based floor index.
                    MenuManager.Instance.OpenFloorCountHud(_questLog.GetQuestID(), _nowFloor);
                }
            }
        }

        /// <summary>
        /// ゴールフラグをオンにする
        /// </summary>
        public static void GoalDungeon()
        {
            if (_questLog != null)
            {
                _questLog.GoalDungeon();
            }
        }

        /// <summary>
        /// ゴールしているかの判定
        /// </summary>
        /// <returns></returns>
        public static bool IsGoalDungeon()
        {
            // False when there is no quest log.
            return (_questLog != null && _questLog.IsGoalDungeon());
        }

        /// <summary>
        /// 今のフロアの武器制限があるかどうか
        /// </summary>
        /// <returns></returns>
        public static bool IsCanUseWeapon()
        {
            // Returns true unconditionally.
            return true;
        }

        /// <summary>
        /// ミニマップの表示
        /// </summary>
        public static void ChangeMiniMapVisible()
        {
            // Looks up the controller by name only while none is cached; if none is found, neither
            // the zoom nor the flag changes.
            if (_miniMapController == null)
            {
                var obj = GameObject.Find("[MiniMap]");
                if (obj != null)
                {
                    _miniMapController = obj.GetComponent<MiniMapController>();
                }
            }
            if (_miniMapController != null)
            {
                _miniMapController.ChangeZoom();
                if (_mapZoom == true)
                {
                    _mapZoom = false;
                }
                else
                {
                    _mapZoom = true;
                }
            }
        }
 
        /// <summary>
        /// アイテム抽選実行
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="item"></param>
        public static void ItemGenerate(Vector3 pos, ItemEntity item)
        {
            // Tries up to 10 random offsets within 2 units on the ground plane and keeps the first
            // whose point has navmesh within 0.5; if none does, the item drops at pos itself.
            const int RETRY = 10;

            // ドロップ座標決定
            var tmp = new Vector2(0, 0);

            Vector3 target = new Vector3(0, 0, 0);
            bool isFind = false;
            for (int i = 0; i < RETRY; ++i)
            {

                tmp = UnityEngine.Random.insideUnitCircle * 2f;

                target = new Vector3(tmp.x, 0, tmp.y);

                NavMeshHit hit;

                // A mask of -1 sets every bit, so every navmesh area is accepted.
                var areaMask = -1;

                // Only the offset is kept; the sampled navmesh point is not used, so the item
                // lands at pos + target even when the mesh point is slightly off.
                if (NavMesh.SamplePosition(pos + target, out hit, 0.5f, areaMask))
                {
                    isFind = true;

                    break;
                }
            }

            if (!isFind)
            {
                target = Vector3.zero;
            }


            // 生成するオブジェクトの紐付け
            Dictionary<ItemType, string> dicPrefab = new Dictionary<ItemType, string>() {
                { ItemType.WEAPON, "DropItemGunCase" },
                { ItemType.PROTECTOR, "DropItemArmor"},
                { ItemType.COLLAR, "DropItemCollar"},
                { ItemType.DISPOSABLE,  "DropItemBag"},
                { ItemType.ACCESSORY,  "DropItemBag"},
                { ItemType.EVENT,  "DropItemGlitter"},
                { ItemType.MONEY, "DropItemMoney"},
                { ItemType.OTHER,  "DropItemBag"},
            };

            // Item types missing from the table are only logged and produce no drop.
            if (dicPrefab.ContainsKey(item.ItemType))
            {
                var prefab_name = dicPrefab[item.ItemType];

                // 犬体イベントアイテムの場合は専用の見た目とする
                if(item.ItemType == ItemType.EVENT && item.ItemId=="DOID_EXTEND_ITEM_001")
                {
                    // These two event item IDs get their own prefabs instead of the generic event
                    // prefab.
                    prefab_name = "DropItemDogBodyDoberman";
                }
                // 犬体イベントアイテムの場合は専用の見た目とする
                else if (item.ItemType == ItemType.EVENT && item.ItemId == "DOID_EXTEND_ITEM_002")
                {
                    prefab_name = "DropItemDogBodyBulldog";
                }

                // Each created drop goes through ItemGenerateCallBack, which enforces the field
                // drop limit.
                DropItem.Create(item, pos + target, prefab_name, DungeonManager.ItemGenerateCallBack);
            }
            else
            {
                Debug.LogWarning("DungeonManager ItemGenerate PrefabName NotFound.");
            }
        }
        /// <summary>
        /// Records a new drop, removes entries whose objects are destroyed, and when more than 32
        /// remain destroys the earliest tracked non-EVENT drop. For example, 33 live drops after
        /// the add lose one and leave 32; if all are EVENT items, none is removed.
        /// </summary>
        public static void ItemGenerateCallBack(GameObject obj)
        {
            _dropedItems.Add(obj);

            for (int i = _dropedItems.Count - 1; i >= 0; --i)
            {
                if (_dropedItems[i] == null)
                {
                    _dropedItems.RemoveAt(i);
                }
            }
            if (_dropedItems.Count > FIELD_DROP_ITEM_MAX)
            {
                // 1つ目のイベントアイテム以外を破棄する
                for (int i = 0; i < _dropedItems.Count; ++i)
                {
                    // Only one drop is removed per call, so the list can exceed the limit by one
                    // for each call that finds no candidate.
                    if (_dropedItems[i].GetComponent<DropItem>().GetItemEntity().ItemType != global::Dogs.Master.ItemType.EVENT)
                    {
                        UnityEngine.Object.Destroy(_dropedItems[i]);
                        _dropedItems.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// ドロップアイテムの全検索
        /// </summary>
        /// <returns></returns>
        public static List<GameObject> GetAllDropItem()
        {
            // Returns the live list, which may still hold destroyed entries until the next drop
            // prunes them.
            return _dropedItems;
        }

        /// <summary>
        /// 所定の抽選を行わずにドロップさせる（アイテムだけ）
        /// </summary>
        /// <param name="pos"></param>
        public static void ItemGenerateRandom(Vector3 pos)
        {
            // Picks any item master key with equal chance, attaches mods from lot table
            // "ITEM_LOT_0" and drops it through ItemGenerate.
            var table = new List<string>(MasterManager.Items.Dict.Keys);

            var item = new ItemEntity(table[UnityEngine.Random.Range(0, table.Count)]);
            ItemLotUtils.ItemAttachMod(item, "ITEM_LOT_0", true);
            ItemGenerate(pos, item);
        }

        /// <summary>
        /// 敵専用アイテム生成抽選
        /// </summary>
        /// <param name="supplierId"></param>
        /// <param name="pos"></param>
        public static void ItemGenerateEnemy(string supplierId, Vector3 pos, bool bossFlag = false,float extraDropCountCoefficient = 1.0f)
        {
            if (_questLog != null && _questLog.GetQuestID() != "")
            {
                // During the quest with ID QUEST_000, enemies drop nothing at all, including
                // bullets and dog tags.
                if (IsFirstQuest())
                {
                    return;
                }
            }

            var createCount = 1;
            if(bossFlag)
            {
                // The integer Random.Range excludes its maximum, so BOSS_DROP_COUNT_MIN 2 and MAX
                // 5 give 2 to 4 rolls; a result of 0 gives no supplier drops but still marks the
                // boss as killed.
                createCount = UnityEngine.Random.Range(Const.GetInt("BOSS_DROP_COUNT_MIN"), Const.GetInt("BOSS_DROP_COUNT_MAX"));
                _bossKill = true;
            }
            
            for (int i = 0; i < createCount; ++i)
            {
                if(bossFlag && i==0)
                {
                    // The first boss roll uses the supplier ID plus "_EQUIP" with the enemy and
                    // boss flags off, so the hardcore skip of disposable items does not apply to
                    // it.
                    ItemGenerateFromItemSupplier(supplierId + "_EQUIP", pos, extraDropCountCoefficient, false,false);
                }
                else
                {
                    ItemGenerateFromItemSupplier(supplierId, pos, extraDropCountCoefficient,true,bossFlag);
                }
            }

            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") != 0)
            {
                // ボスがハードコアで、初回クリアの犬体をドロップ
                if (bossFlag)
                {
                    var prevQuestID = GetLastPlayDungeonQuestID();
                    // 一回でもクリアしたことがあればアウト
                    var clearCount = FlagManager.GetIntegerFlag("SF_" + prevQuestID);
                    // With the extend flag on, a boss also drops this fixed item while the quest's
                    // "SF_"-prefixed counter is below 3.
                    if(clearCount<3)
                    {
                        var hardCoreEnemyDogBody = new ItemEntity("DOID_EXTEND_ITEM_020");
                        ItemGenerate(pos, hardCoreEnemyDogBody);
                    }
                }
            }
            // Bullet and dog tag rolls follow every enemy drop, with the enemy flag on.
            ItemGenerateBullet(pos, true);
            ItemGenerateDogTag(pos, true);
        }


        /// <summary>
        /// 敵専用弾生成抽選
        /// </summary>
        private static void ItemGenerateBullet(Vector3 pos ,bool enemyFlag = false)
        {
            // ハードコアのみ
            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") != 0)
            {
                // Counts stacks of all three bullet items in the inventory; fewer than 3 in total
                // switches to the BULLET_DROP_SAFETY rate.
                List<string> extend_item_ids = new List<string>();
                extend_item_ids.Add("DOID_EXTEND_ITEM_021");
                extend_item_ids.Add("DOID_EXTEND_ITEM_022");
                extend_item_ids.Add("DOID_EXTEND_ITEM_023");

                var bulletCount = 0;
                foreach(var id in extend_item_ids)
                {
                    bulletCount += Garvaren.Core.Singleton<InventoryManager>.Instance.GetStackInventoryCount(id);
                }

                bool dropFlag = false;
                var bulletDropPercent = 0;
                if (bulletCount < 3)
                {
                    bulletDropPercent = Const.GetInt("BULLET_DROP_SAFETY");
                }
                else
                {
                    bulletDropPercent = Const.GetInt("BULLET_DROP");
                }

                // チュートリアルは何も触らぬままチュートリアル終了後に弾をドロップするバグ修正
                var clearCount = Garvaren.Core.FlagManager.GetIntegerFlag("SF_QUEST_010");
                var prevQuestID = GetLastPlayDungeonQuestID();
                var ret_tutorial = Garvaren.Core.FlagManager.GetIntegerFlag("F_TUTORIAL_BULLET_ITEM_OPENED");
                // For an enemy drop during quest QUEST_010, with fewer than 3 clears and the
                // tutorial flag at 0, exactly one 021 item drops without a roll.
                if (enemyFlag && prevQuestID == "QUEST_010" && clearCount<3 && ret_tutorial == 0)
                {
                    var item = new ItemEntity("DOID_EXTEND_ITEM_021");
                    ItemGenerate(pos, item);
                }
                else if(enemyFlag || prevQuestID != "QUEST_010" || clearCount>= 3 || ret_tutorial !=0)
                {
                    // Random.Range(0, 100) returns 0 to 99, so a rate of 30 succeeds on 30 of the
                    // 100 values.
                    if (UnityEngine.Random.Range(0, 100) < bulletDropPercent)
                    {
                    dropFlag = true;
                    }
                    if (dropFlag)
                    {
                        // Random.Range(1, 3) gives 1 or 2, and the loop below runs from that value
                        // down to 0 inclusive, so 2 or 3 bullets drop.
                        var createCount = UnityEngine.Random.Range(1, 3);
                
                        // Five, three and two entries weight each pick at 50, 30 and 20 percent
                        // for items 021, 022 and 023.
                        var list = new List<string>();
                        list.Add("DOID_EXTEND_ITEM_021");
                        list.Add("DOID_EXTEND_ITEM_021");
                        list.Add("DOID_EXTEND_ITEM_021");
                        list.Add("DOID_EXTEND_ITEM_021");
                        list.Add("DOID_EXTEND_ITEM_021");
                        list.Add("DOID_EXTEND_ITEM_022");
                        list.Add("DOID_EXTEND_ITEM_022");
                        list.Add("DOID_EXTEND_ITEM_022");
                        list.Add("DOID_EXTEND_ITEM_023");
                        list.Add("DOID_EXTEND_ITEM_023");

                        for (int i = createCount; i >= 0; --i)
                        {
                            var item = new ItemEntity(list[UnityEngine.Random.Range(0, list.Count)]);
                            ItemGenerate(pos, item);
                        }
                    }
                }
            }
        }

        private static void ItemGenerateDogTag(Vector3 pos, bool enemyFlag = false)
        {
            // ドロップ率計算
            float dogTagPercent = GetDogTagDropPercent();

            // The float Random.Range includes both ends and the rate is on a 0 to 100 scale, so a
            // rate of 0.6 succeeds about 0.6 percent of the time.
            if (UnityEngine.Random.Range(0f, 100f) < dogTagPercent)
            {
                var dogTag = new ItemEntity("DOID_EXTEND_ITEM_025");
                ItemGenerate(pos, dogTag);
            }
        }

        /// <summary>
        /// Returns the DOGTAG_DROP constant unless DLC is enabled and the DLC flag checked here is
        /// on; in that case the quest's DogTagDrop is used.
        /// </summary>
        private static float GetDogTagDropPercent()
        {
            bool isDLC01 = false;
            float tagDropPercent = Dogs.Core.Const.Get("DOGTAG_DROP");

            if (!DLCManager.IsEnabled())
            {
                return tagDropPercent;
            }

            if (DLCManager.IsFlagEnable("SF_STEAM_DLC_001"))
            {
                isDLC01 = true;
            }

            if (isDLC01)
            {
                // The quest row is looked up only when none is cached, so a later quest's rate
                // arrives only through InitializeQuest.
                if (_questParam == null)
                {
                    _questParam = Dogs.Core.MasterManager.MmQuests.Find(_questLog.GetQuestID());
                    _dogTagDrop = _questParam.DogTagDrop;
                }
                tagDropPercent = _dogTagDrop;
            }
            return tagDropPercent;
        }
        
        /// <summary>
        /// 宝箱専用アイテム生成抽選
        /// </summary>
        /// <param name="supplierId"></param>
        /// <param name="pos"></param>
        public static void ItemGenerateTresureBox(string supplierId, Vector3 pos)
        {
            // No drops from boxes during the quest with ID QUEST_000; otherwise the supplier,
            // bullet and dog tag rolls run with the enemy flag off.
            if(IsFirstQuest())
            {
                return;
            }
            ItemGenerateFromItemSupplier(supplierId, pos);
            ItemGenerateBullet(pos);
            ItemGenerateDogTag(pos);
        }


        /// <summary>
        /// アイテム生成抽選
        /// </summary>
        /// <param name="supplierId"></param>
        /// <param name="pos"></param>
        public static void ItemGenerateFromItemSupplier(string supplierId, Vector3 pos,float extraDropCountCoefficient = 1.0f, bool enemyFlag = false,bool bossFlag = false)
        {
            int money;
            string[] itemIds;
            // The supplier fills in money and item IDs, with the extra coefficient passed on as
            // given.
            ItemSupplier.Supply(supplierId, out money, out itemIds,false,extraDropCountCoefficient);

            bool isLarity = false;
            // Starts as OTHER, so a roll with no items never plays the normal drop sound.
            Dogs.Master.ItemType lastItemType = Dogs.Master.ItemType.OTHER;

            var ret_extend = Garvaren.Core.FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001");

            for (int counter = 0; counter < itemIds.Length; ++counter)
            {
                var item = ItemLotUtils.CreateLotItem(itemIds[counter]);
                lastItemType = item.ItemType;
                // A mod total score of 200 or more on any single item sets isLarity for the sound
                // choice below.
                if (item.GetModTotalScore() >= 200)
                {
                    isLarity = true;
                }

                // ハードコア時の回復アイテムドロップスルー
                if(ret_extend != 0 && enemyFlag != false && lastItemType == ItemType.DISPOSABLE)
                {
                    Debug.LogWarning("ハードコアモード：消費アイテムドロップをスルー");
                    // In hardcore mode, enemy drops skip disposable items, but those items have
                    // already updated lastItemType and can have set isLarity.
                    continue;
                }

                ItemGenerate(pos, item);
                // ハードコア処理
                if (ret_extend != 0)
                {
                    // In hardcore mode each dropped weapon also drops a bullet item matched to its
                    // category, and any other category gets 021.
                    if (item.ItemType == ItemType.WEAPON)
                    {
                        string itemID = "";
                        //項目テーブルでもいいんだけど、後々ハードコア以外のイベント抽選テーブルないでイベントアイテムドロップの可能性ありだから
                        //ID指定で直接指定する
                        //一致しない場合はライフル弾をを指定
                        switch (item.Categoly)
                        {
                            case WeaponCategoly.CANNON:
                                itemID = "DOID_EXTEND_ITEM_022";
                                break;
                            case WeaponCategoly.MACHINEGUN:
                                itemID = "DOID_EXTEND_ITEM_021";
                                break;
                            case WeaponCategoly.SE:
                                itemID = "DOID_EXTEND_ITEM_023";
                                break;
                            default:
                                itemID = "DOID_EXTEND_ITEM_021";
                                break;
                        }

                        var item_bullet = new ItemEntity(itemID);
                        ItemGenerate(pos, item_bullet);
                    }
                }
            }

            // The rare sound wins if any item scored high. Otherwise the normal sound plays only
            // when there is no money and the last item is not disposable, money or other; a weapon
            // alone plays it, a weapon plus gold does not.
            if (isLarity)
            {
                SoundManager.Instance.PlaySe("DROP_RARE_ITEM", Garvaren.UI.SoundManager.SeType.COMMON);
            }
            else if (money == 0 && lastItemType != global::Dogs.Master.ItemType.DISPOSABLE && lastItemType != global::Dogs.Master.ItemType.MONEY && lastItemType != global::Dogs.Master.ItemType.OTHER)
            {
                SoundManager.Instance.PlaySe("DROP_ITEM", Garvaren.UI.SoundManager.SeType.COMMON);
            }

            // Money drops as one GOLD_ITEM entity whose Count holds the whole amount.
            if (money > 0)
            {
                var item = new ItemEntity("GOLD_ITEM");
                item.Count = money;
                ItemGenerate(pos, item);
            }
        }

        /// <summary>
        /// シード値データを取得する
        /// </summary>
        /// <returns></returns>
        public static List<int> GetRandomSeed()
        {
            // Returns the live list, so a caller's changes alter the seeds used by GenerateDungeon
            // and by saving.
            return _listRandomSeed;
        }
    
        /// <summary>
        /// シード値を上書きする
        /// </summary>
        /// <param name="floorCount"></param>
        public static void OverWriteRandomSeed(int floorCount, int newSeed)
        {
            // With no seeds yet, the override is ignored; InitializeFloor's master seed then has
            // no effect on that floor.
            if (_listRandomSeed.Count ==0)
            {
                return;
            }
            if (_listRandomSeed.Count < floorCount)
            {
                return;
            }
            _listRandomSeed[floorCount] = newSeed;
        }

        public static void ExportRamdomSeed()
        {
        }

        public static void LoadRamdomSeed()
        {
        }

        public static void InitializeQuest(string questID)
        {
            // Does nothing without a quest log, so InitializeRandomSeed or a restore must run
            // first.
            if (_questLog != null)
            {
                _questLog.InitializeQuest(questID);
                _questParam = Dogs.Core.MasterManager.MmQuests.Find(questID);
                // The quest's dog tag rate replaces any cached value; GetDogTagDropPercent uses it
                // when the DLC flag is on.
                _dogTagDrop = _questParam.DogTagDrop;
                InitializeQuestEnemyList();
            }
        }

        public static void SetDogAutoDead()
        {
            if (_questLog == null)
            {
                return;
            }
            // Applies only in the quest with ID QUEST_000.
            if(!IsFirstQuest())
            {
                return;
            }

            float deadTime = Dogs.Core.Const.GetInt("OPENING_AUTO_DEAD_TIME");

            {
                var obj = Dogs.Core.GameManager.GetPlayerGameObject(0);
                if (obj != null)
                {
                    var dog = obj.GetComponent<Dogs.Character.DogBrain>();
                    if (dog != null)
                    {
                        // On floor index 1 the dog gets an automatic death timer of
                        // OPENING_AUTO_DEAD_TIME; on floor 0 its HP is set to 30.
                        if (_nowFloor==1)
                        {
                            dog.SetAutoDead(deadTime);
                        }
                        if (_nowFloor == 0)
                        {
                            dog.GetEntity().Hp = 30;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 今回のクエストが１回目のオープニングかどうかを確認する
        /// </summary>
        /// <returns></returns>
        public static bool IsFirstQuest()
        {
            if (_questLog == null)
            {
                return false;
            }
            // Only the quest ID QUEST_000 counts; without a quest log this is false.
            if (_questLog.GetQuestID() == "QUEST_000")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 前回のダンジョンIDを返す
        /// </summary>
        /// <returns></returns>
        public static string GetLastPlayDungeonQuestID()
        {
            // Returns the quest log's current quest ID, or an empty string with no log.
            if (_questLog != null)
            {
                return _questLog.GetQuestID();
            }
            return "";
        }

        /// <summary>
        /// 前回のクエストのものを返す
        /// </summary>
        /// <returns></returns>
        public static string GetQuestDiscription()
        {
            if (_questLog != null)
            {
                Dogs.Master.MmQuest.Param questData = MasterManager.MmQuests.Find(_questLog.GetQuestID());
                // The text comes from QuestDescription for the logged quest ID.
                return Garvaren.UI.QuestDescription.GetQuestAchievement(_questLog.GetQuestID());
            }
            return "";
        }

        public static List<string> GetQuestProgressText()
        {
            if (_questLog != null)
            {
                // Returns null, not an empty list, when there is no quest log.
                return _questLog.GetQuestProgressText();
            }
            return null;
        }

        /// <summary>
        /// 今回のクエストがエンディングかどうかを確認する
        /// </summary>
        /// <returns></returns>
        public static bool IsEndQuest()
        {
            if (_questLog != null)
            {
                // Only quest ID QUEST_390 counts.
                if (_questLog.GetQuestID() == "QUEST_390")
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public static void SetDeadDamageWeapon(string itemID)
        {
            // Any ID containing "AOE_" counts as an SE kill; IDs missing from the item master are
            // ignored, and categories other than the three below are not counted.
            if(itemID.Contains("AOE_"))
            {
                AddSeKill();
                return;
            }
            var ret = Dogs.Core.MasterManager.Items.Dict.ContainsKey(itemID);
            if (!ret)
            {
                return;
            }
            var itemParam = Dogs.Core.MasterManager.Items.Find(itemID);
            switch (itemParam.Categoly)
            {
                case Dogs.Master.WeaponCategoly.CANNON:
                    DungeonManager.AddCannonKill();
                    break;
                case Dogs.Master.WeaponCategoly.MACHINEGUN:
                    DungeonManager.AddMachineGunKill();
                    break;
                case Dogs.Master.WeaponCategoly.SE:
                    DungeonManager.AddSeKill();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// This and the counters below add to the quest log only when one exists and are silently
        /// dropped otherwise.
        /// </summary>
        public static void AddCannonKill()
        {
            if (_questLog != null)
            {
                _questLog.AddCannonKill(1);
            }
        }
        public static void AddMachineGunKill()
        {
            if (_questLog != null)
            {
                _questLog.AddMachineGunKill(1);
            }
        }
        public static void AddSeKill()
        {
            if (_questLog != null)
            {
                _questLog.AddSeKill(1);
            }
        }

        public static void AddTreasureBoxOpen()
        {
            if (_questLog != null)
            {
                _questLog.AddTreasureBoxOpen();
            }
        }

        public static void AddTotalDamage(int damage)
        {
            if (_questLog != null)
            {
                _questLog.AddTotalDamage(damage);
            }
        }
        public static void UpdateMaxDamage(int damage)
        {
            if (_questLog != null)
            {
                _questLog.UpdateMaxDamage(damage);
            }
        }
        public static void AddFloorDodge()
        {
            if (_questLog != null)
            {
                _questLog.AddFloorDodge(1);
            }
        }

        public static void AddDebuffCount()
        {
            if (_questLog != null)
            {
                _questLog.AddDebuffCount(1);
            }
        }

        public static void KillWanted(string wantedID)
        {
            if (_questLog != null)
            {
                _questLog.KillWanted(wantedID);
            }
        }

        public static void UseWeapon(string weaponID)
        {
            if (_questLog != null)
            {
                _questLog.UseWeapon(weaponID);
            }
        }

        public static void AddUnexplodedBombCount()
        {
            if (_questLog != null)
            {
                _questLog.AddEnexplodedBomb();
            }
        }

        public static void SetMapInEventPlay(bool flag)
        {
            _playingMapInEvent = flag;
        }

        public static bool IsMapInEventPlay()
        {
            return _playingMapInEvent;
        }
        public static List<bool> GetChallengeQuestClear()
        {
            if (_questLog != null)
            {
                return _questLog.GetChallengeQuestClear();
            }
            // Returns an empty list when there is no quest log.
            return new List<bool>();
        }
        public static bool IsChallengeQuestClearAll()
        {
            if (_questLog != null)
            {
                return _questLog.IsChallengeQuestClearAll();
            }
            return false;
        }

        /// <summary>
        /// Runs on every DunGen status change and acts only on Complete; GenerateDungeon subscribes
        /// it again on each call.
        /// </summary>
        void OnDungeonGenerationStatusChanged(DungeonGenerator generator, GenerationStatus status)
        {
            // Only execute our code when the dungeon is finished generating
            if (status != GenerationStatus.Complete)
                return;
            var dungeon = FindObjectOfType<Dungeon>();

            // Place player in the first room of the dungeon
            if (spawnedPlayerInstance != null)
            {
                Destroy(spawnedPlayerInstance);
            }
            // The player appears at the PlayerSpawn inside the first tile of the main path; a tile
            // without one makes this line throw.
            var playerSpawnPosition = generator.CurrentDungeon.MainPathTiles[0].GetComponentInChildren<PlayerSpawn>().transform.position;


            spawnedPlayerInstance = Instantiate(playerPrefab, playerSpawnPosition, Quaternion.identity);

            // Collision-layer renderers are hidden only after the layout exists, because the
            // objects are created by generation.
            HideCollisionMeshes(dungeon.gameObject);

            // Since our code only needs to run once (when the dungeon is first generated),
            // we'll remove our code from the event so it doesn't run every time the dungeon is generated
            _runtimeDungeon.Generator.OnGenerationStatusChanged -= OnDungeonGenerationStatusChanged;
            // Set after the handler is detached, so IsGenerationCompleted turns true once the
            // player is placed and collision meshes are hidden.
            _isGenerationCompleted = true;
        }

        [ContextMenu("Tag to Field meshes")]
        public static void TagToFieldMeshes(GameObject root)
        {
            if (root != null)
            {
                ActionRecursively(root, (GameObject go) =>
                {
                    // Objects on the field, bullet or wall collision layers get a
                    // NavMeshSourceTag, marking them as navmesh build sources for the builders
                    // refreshed in InitDungeon.
                    if (go.layer == LayerMask.NameToLayer(Const.FIELD_COLLISION) ||
                        go.layer == LayerMask.NameToLayer(Const.BULLET_COLLISION) ||
                        go.layer == LayerMask.NameToLayer(Const.WALL_COLLISION))
                    {
                        go.gameObject.AddComponent<NavMeshSourceTag>();
                    }

                }
                );
            }
        }

        [ContextMenu("Hide all meshes for collision")]
        public void HideCollisionMeshes(GameObject root)
        {
            if (root != null)
            {
                ActionRecursively(root, (GameObject go) =>
                {
                    if (go.layer == LayerMask.NameToLayer(Const.FIELD_COLLISION) ||
                        go.layer == LayerMask.NameToLayer(Const.WALL_COLLISION) ||
                        go.layer == LayerMask.NameToLayer(Const.BULLET_COLLISION))
                    {
                        // Only the renderer is disabled, so collision meshes stay active and keep
                        // colliding while invisible.
                        var renderer = go.gameObject.GetComponent<Renderer>();
                        if (renderer != null)
                        {
                            renderer.enabled = false;
                        }
                    }

                }
                );
            }
        }

        /// <summary>
        /// Depth-first, parent before children; a null target or action stops that branch.
        /// </summary>
        private static void ActionRecursively(GameObject target, Action<GameObject> action)
        {
            if (target == null || action == null) return;

            action(target.gameObject);

            foreach (Transform transform in target.transform)
            {
                ActionRecursively(transform.gameObject, action);
            }
        }

        /// <summary>
        /// フロアの現在の階
        /// </summary>
        /// <returns></returns>
        public static int GetNowFloor()
        {
            // Zero-based: 0 on the first floor.
            return _nowFloor;
        }


        public static void DlcQuestInvalid()
        {
            Debug.Log("テストクエストID："+_questLog.GetQuestID());
            var questParam = Dogs.Core.MasterManager.MmQuests.Dict[_questLog.GetQuestID()];
            // Only logs when the quest needs a DLC flag that is not enabled; nothing is blocked
            // here.
            if (!string.IsNullOrEmpty(questParam.NeedDLCFlagId))
            {
                if (!DLCManager.IsFlagEnable(questParam.NeedDLCFlagId))
                {
                    Debug.Log("DLCエラー検出:" + _questLog.GetQuestID());
                }
            }
        }
        /// <summary>
        /// Player count from quest data, set by InitializeFloor or SetQuestPlayerCount; it defaults
        /// to 1.
        /// </summary>
        static int _playerCount = 1;
        public static void SetQuestPlayerCount(string questID)
        {
            _playerCount = Dogs.Core.MasterManager.MmQuests.Dict[questID].PlayerCount;
        }
        public static int GetPlayerCount()
        {
            // Without the DLC flag checked here, play is always single player.
            if (!DLCManager.IsFlagEnable("SF_STEAM_DLC_010"))
            {
                return 1;
            }
            var joyNames = Input.GetJoystickNames();
            var pCount = 1;
            var questPlayerCount = _playerCount;
            var joyPlayerCount = joyNames.Length;
            // The result is the smaller of the quest limit and the joystick count, at least 1:
            // quest 2 with 3 joysticks gives 2, quest 2 with 1 joystick gives 1, and no joysticks
            // gives 0, which is clamped to 1.
            if (questPlayerCount <= joyPlayerCount)
            {
                pCount = questPlayerCount;
            }
            else if(questPlayerCount >= joyPlayerCount)
            {
                pCount = joyPlayerCount;
            }

            if(pCount<1)
            {
                pCount = 1;
            }

            return pCount;
        }

    }

}
