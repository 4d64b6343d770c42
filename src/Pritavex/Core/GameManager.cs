/*
 * Holds the running session's state: one SaveData (party, roster, inventory, flags, clock, death
 * meter inputs) and one SystemSaveData (settings), with queries and mutations over both, plus
 * caches of spawned human, NPC and vehicle brains keyed by entity id. A session starts through
 * InitializeAsNewGame or InitializeWithSaveData, and both end in PostInitializeSaveData, which
 * sets _isInitialized and flushes queued AddListener callbacks. Once initialized, Update advances
 * in-game time, raises threshold flags and trophies, and sweeps expired spawner entries. Mutators
 * set dirty flags that make the cached leader brain and roster lists rebuild, and CleanUp clears
 * every cache and nulls the save data.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.UIElements;
using Cinemachine;
using Rewired.UI.ControlMapper;
using System.Runtime.CompilerServices;

#pragma warning disable 0618
#pragma warning disable SA1403 // FileMayOnlyContainASingleNamespace

using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Map;
using Pritavex.Master;
using Pritavex.UI;
using Pritavex.UI.MainMenu;
using Pritavex.UI.Hud;
using Pritavex.Library;

namespace Pritavex.Core
{
    /// <summary>
    /// 
    /// </summary>
    public class GameManager : Singleton<GameManager>
    {

        /// <summary>
        /// True only while the singleton exists and a session has finished PostInitializeSaveData;
        /// BackToTitle and InitializeWithSaveData clear the flag first, so this turns false as soon
        /// as either of them starts.
        /// </summary>
        public static bool IsPlaying()
        {
            return Instance != null && Instance._isInitialized;
        }

        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        public class SystemSaveData
        {
            /// <summary>
            /// 
            /// </summary>
            public enum Resolution
            {
                /// <summary>
                /// Values start at 0 and step by one. ConfigResolution switches on them, mapping
                /// VERY_LOW to 854x480 up to ULTRA at 3840x2160.
                /// </summary>
                VERY_LOW = 0,
                LOW,
                NORMAL,
                HIGH,
                ULTRA
            }

            /// <summary>
            /// The nine fields from here down are exactly the ones Comp checks; a field added here
            /// but not to Comp is invisible to IsSystemSaveDataChange.
            /// </summary>
            [SerializeField]
            public bool _config_reverseCameraYAxisFlag;       //!< Y軸視点反転 [OFF; ON]
            [SerializeField]
            public bool _config_reverseCameraXAxisFlag;       //!< X軸視点反転 [OFF; ON]
            [SerializeField]
            public Resolution _config_resolution;             //!< 解像度
            [SerializeField]
            public int _config_brightness;                    //!< 明るさ
            /// <summary>
            /// The three volume fields default to 100 and reach the sound engine as RTPC values
            /// through the systemSaveData setter and the ConfigXxxVolume methods; nothing here
            /// checks their range.
            /// </summary>
            [SerializeField]
            public float _config_bgmVolume;                   //!< BGM音量
            [SerializeField]
            public float _config_seVolume;                    //!< SE音量
            [SerializeField]
            public float _config_voiceVolume;                 //!< VOICE音量
            [SerializeField]
            public Language _config_language;                 //!< 言語

            /// <summary>
            /// Highest difficulty the player may pick for a new game; it starts at NORMAL and only
            /// GameClearUpdate raises it, one step per qualifying clear. PostInitializeSaveData
            /// treats any value other than NORMAL as the signal to apply GameConfig's new-game
            /// settings.
            /// </summary>
            [SerializeField]
            public SaveData.Difficulty _selectMaxDifficulty;
            /// <summary>
            /// Defaults for a first launch: axes not reversed, the third Resolution value,
            /// brightness 0, full volumes, and a difficulty unlock of NORMAL, which keeps
            /// PostInitializeSaveData from applying GameConfig on new games.
            /// </summary>
            private SystemSaveData()
            {
                this._config_reverseCameraYAxisFlag = false;
                this._config_reverseCameraXAxisFlag = false;
                this._config_resolution = Resolution.NORMAL;
                this._config_brightness = 0;
                this._config_bgmVolume = 100.0f;
                this._config_seVolume = 100.0f;
                this._config_voiceVolume = 100.0f;
                this._config_language = Language.JPN;
                this._selectMaxDifficulty = SaveData.Difficulty.NORMAL;
            }

            /// <summary>
            /// MemberwiseClone copies each field; the bool, int, float and Resolution fields are
            /// copied by value, so later edits to _systemSaveData do not show up in the snapshot
            /// taken from it.
            /// </summary>
            public SystemSaveData Clone()
            {
                return (SystemSaveData)MemberwiseClone();
            }
            /// <summary>
            /// Field-by-field equality that returns false at the first difference. The volumes are
            /// floats compared exactly, so 100.0 and 99.9999 count as different. target must be
            /// non-null or the first access throws.
            /// </summary>
            public bool Comp(SystemSaveData target)
            {
                // ※ フィールドを追加したらここも修正する！
                if (this._config_reverseCameraYAxisFlag != target._config_reverseCameraYAxisFlag) { return false; }
                if (this._config_reverseCameraXAxisFlag != target._config_reverseCameraXAxisFlag) { return false; }
                if (this._config_resolution != target._config_resolution) { return false; }
                if (this._config_brightness != target._config_brightness) { return false; }
                if (this._config_bgmVolume != target._config_bgmVolume) { return false; }
                if (this._config_seVolume != target._config_seVolume) { return false; }
                if (this._config_voiceVolume != target._config_voiceVolume) { return false; }
                if (this._config_language != target._config_language) { return false; }
                if (this._selectMaxDifficulty != target._selectMaxDifficulty) { return false; }

                return true;
            }

            public void GameClearUpdate()
            {
                // Raises the unlock only when the difficulty just played is below RAGNAROK and the
                // unlock is not already above it. Example: clearing HARD (1) with the unlock at
                // NORMAL (0) sets it to HELL (2); clearing NORMAL later leaves HELL alone;
                // clearing RAGNAROK (4) changes nothing, so the unlock stops at RAGNAROK.
                if ((int)Singleton<GameManager>.Instance.saveData._config_difficulty < (int)SaveData.Difficulty.RAGNAROK &&
                    (int)this._selectMaxDifficulty <= (int)Singleton<GameManager>.Instance.saveData._config_difficulty)
                {
                    this._selectMaxDifficulty = Singleton<GameManager>.Instance.saveData._config_difficulty + 1;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        public class SaveData
        {
            /// <summary>
            /// 
            /// </summary>
            public enum Difficulty
            {
                /// <summary>
                /// NORMAL through RAGNAROK take 0 to 4 in order. GameClearUpdate depends on that
                /// order when it adds 1, and GetIntegerFlag exposes the raw number as
                /// "SF_CONFIG_DIFFICULTY".
                /// </summary>
                NORMAL = 0,
                HARD,
                HELL,
                HEAVEN,
                RAGNAROK,
                // Read by code shared with other titles; this game never selects them.
                VERYHARD,
                EXTREME,
                /// <summary>
                /// EASY and INVALID sit below zero, outside the 0..4 span that GameClearUpdate
                /// steps through, so the unlock never lands on them.
                /// </summary>
                EASY = -1,
                INVALID = -2
            }

            private const float DEFAULT_DEATHMETER = 82.0f;

            /* Character */

            [HeaderAttribute("Character")]
            [SerializeField]
            public List<HumanEntity> _humanEntities;        //!< HumanEntityのインスタンスのリスト

            /// <summary>
            /// Owned vehicles only. Vehicles the game knows about but the player does not own sit
            /// in GameManager's _temporaryVehicleEntities until ObtainNewVehicle moves them here.
            /// </summary>
            [SerializeField]
            public List<VehicleEntity> _vehicleEntities;    //!< VehicleEntityのインスタンスのリスト

            /// <summary>
            /// Index into _party. LeavePartyMember shifts it down when an earlier human slot is
            /// vacated, and BattleOutListener restores the value recorded at battle start.
            /// </summary>
            [SerializeField]
            public int _currentLeader;                      //!< 現在リーダー扱いとなっているキャラクターの _party[] インデックス番号 (0～3)

            /// <summary>
            /// Slots 0 to 2 hold human EntityIds packed from the front, and slot 3 holds the dog.
            /// Empty slots are null or empty strings, and the party helpers test them with
            /// string.IsNullOrEmpty.
            /// </summary>
            [HeaderAttribute("Party")]
            [SerializeField]
            public string[] _party = new string[4];         //!< パーティーのメンバー
                                                            //!< ※現状、最大人数="人間3＋犬1"

            /* Environment */
            [HeaderAttribute("Environment")]
            [SerializeField]
            public double _currentTime;                     //!< ゲーム内の経過時間（秒）

            /// <summary>
            /// Added unchanged into GetDeathMeter. FluctuateDeathMeter is its only writer in this
            /// class and can move it in either direction.
            /// </summary>
            [SerializeField]
            public float _deathMeterEventBonus;             //!< デスメーター計算のためのイベント加算値

            /// <summary>
            /// Stored as an end time on the raw _currentTime clock, not as a remaining duration;
            /// GetTekiyokeChaffCoefficient compares the live clock against it.
            /// </summary>
            [SerializeField]
            public float _tekiyokeChaff;                    //!< 敵除チャフ発動終了時刻 (_currentTimeが _tekiyokeChaff を越えるとき、 そのとき敵除チャフは消失している)

            /// <summary>
            /// Same end-time scheme as _tekiyokeChaff, read by GetTekiyoseChaffCoefficient and
            /// written by ActivateTekiyoseChaff.
            /// </summary>
            [SerializeField]
            public float _tekiyoseChaff;                    //!< 敵寄チャフ発動終了時刻 (_currentTimeが _tekiyoseChaff を越えるとき、 そのとき敵寄チャフは消失している)

            /* Inventory */

            [HeaderAttribute("Inventory")]
            [SerializeField]
            public int _gold;                               //!< 所持金

            [SerializeField]
            public List<ItemHumanWeaponEntity> _humanWeapons;       //!< 所持中の人間用武器

            [SerializeField]
            public List<ItemHumanProtectorEntity> _humanProtectors; //!< 所持中の人間用装備（防具）

            /// <summary>
            /// Excluded from Unity serialization; _tempHumanItems and _tempHumanScrap in the
            /// JsonUtility region are the serialized lists. Entries here include scrap stacks,
            /// which carry a weight rather than a count.
            /// </summary>
            [NonSerialized]
            public List<ItemHumanOtherEntity> _humanItems;          //!< 所持中の人間用道具 (over 1.0.62; 内部処理都合で[NonSerialized]とする)

            [SerializeField]
            public List<ItemVehicleWeaponEntity> _vehicleWeapons;   //!< 所持中の車用武器

            [SerializeField]
            public List<ItemVehicleEngineEntity> _vehicleEngines;   //!< 所持中の車用エンジン

            [SerializeField]
            public List<ItemVehicleTraitChipEntity> _vehicleTraitChips; //!< 所持中の車用特性チップ

            [SerializeField]
            public List<string> _knownItemIdSet;    //!< これまで取得した人間用道具・アイテムのIDのリスト

            [SerializeField]
            public List<string> _reachedMap;        //!< 到達済みMapシーンのシーン名のリスト

            [SerializeField]
            public List<string> _boughtShopItems;   //!< 一度でも購入したことがあるショップアイテムのIDのリスト

            /* System Control */

            [HeaderAttribute("System Control")]
            [SerializeField]
            public List<string> _unlockedTrophies;  //!< 達成済みトロフィーのIDのリスト

            [SerializeField]
            public bool _autoAttack;                //!< 自動攻撃ON/OFF

            [SerializeField]
            public int _config_messageSpeed;        //!< メッセージ送り速度 (0:最低 ～ 4:最高)

            [SerializeField]
            public Difficulty _config_difficulty;   //!< 難易度

            [SerializeField]
            public bool _config_survivalModeFlag;   //!< サバイバルモードフラグ [デフォルトFalse]

            [SerializeField]
            public bool _config_visualFlag;         //!< 見直しフラグ [デフォルトFalse]

            /// <summary>
            /// 
            /// </summary>
            public static SaveData NewGame(out SaveData data)
            {
                // NewGame builds a fresh SaveData with every collection allocated, so no later
                // lookup meets a null list. It seats a new entity for Const.TARIS_PCID alone in
                // slot 0 as leader and starts the clock at zero. The same object is written to the
                // out parameter and also returned, so InitializeAsNewGame can assign _saveData in
                // one call.
                data = new SaveData();

                data._gold = 0;
                data._humanWeapons = new List< ItemHumanWeaponEntity>();
                data._humanProtectors = new List< ItemHumanProtectorEntity>();
                data._humanItems = new List<ItemHumanOtherEntity>();
                data._vehicleWeapons = new List<ItemVehicleWeaponEntity>();
                data._vehicleEngines = new List<ItemVehicleEngineEntity>();
                data._vehicleTraitChips = new List<ItemVehicleTraitChipEntity>();
                data._knownItemIdSet = new List<string>();
                data._unlockedTrophies = new List<string>();
                data._reachedMap = new List<string>();
                data._boughtShopItems = new List<string>();
                data._config_messageSpeed = 1;
                data._config_difficulty = Difficulty.NORMAL;
                data._config_survivalModeFlag = false;
                data._config_visualFlag = false;
                // The quest set and the dictionaries must exist before GetIntegerFlag, GetMapObj
                // or GetDeathMeter run, because those read them with no null checks.
                data._activeQuestIds = new HashSet<string>();
                data._flags = new Dictionary<string, int>();
                data._messageVariables = new Dictionary<int, string>();
                data._map_obj = new Dictionary<string, double>();
                data._destroyCount = new Dictionary<string, int>();
                data._spawnerDestroyed = new Dictionary<string, double>();
                data._haveTalkedTo = new Dictionary<string, int>();

                data._humanEntities = new List<HumanEntity>();
                data._vehicleEntities = new List<VehicleEntity>();
                // The TARIS_PCID character is created with its PcId doubling as its EntityId, and
                // it is the only roster member a new game starts with.
                HumanEntity tris = HumanEntity.Create(Const.TARIS_PCID, Const.TARIS_PCID, true);
                data._humanEntities.Add(tris);

                // Reallocated to four slots; slots 1 to 3 stay null, and the party helpers count
                // them as empty.
                data._party = new string[4];
                data._party[0] = tris.EntityId; // タリス

                data._currentLeader = 0;        // タリス

                data._currentTime = 0.0f;

                return data;
            }

            /* Environment */
            [SerializeField]
            public string _lastSceneName;           //!< 前回見ていたシーン名（ゲームロード後はここから再開する）

            /// <summary>
            /// LoadExec passes this to the map jump only when _createdAtMapJump is true; otherwise
            /// it passes null.
            /// </summary>
            [SerializeField]
            public string _lastPointName;           //!< シーン名が指定されていた場合、ここで指定されているMapPointに立たせる

            /// <summary>
            /// AutoSave sets it from its argument and ManualSave clears it. LoadExec reads it once
            /// after loading and then resets it to false.
            /// </summary>
            [SerializeField]
            public bool _createdAtMapJump;          //!< Map遷移時のAutoSaveであるならTrue

            /* System Control */

            [SerializeField]
            public HashSet<string> _activeQuestIds;             //!< 現在有効になっているフィールドクエストのQUEST ID

            /// <summary>
            /// A missing key reads as 0 through GetIntegerFlag. Float flags share this map, stored
            /// as thousandths by SetFloatFlag. Keys starting with "LF_" are removed in bulk by
            /// ClearLocalFlags.
            /// </summary>
            [SerializeField]
            public Dictionary<string, int> _flags;              //!< Script Action及びScript Conditionで使用されるフラグのリスト
                                                                //!< ※Keyは "SF_xxxx", "F_xxxx", "LF_xxxx" などの文字列。

            [SerializeField]
            public Dictionary<int, string> _messageVariables;   //!< Message Format内で利用可能な置換変数リスト

            /// <summary>
            /// The value is the time an object becomes available again. GetMapObj returns 0.0 for
            /// ids with no entry, and ClearMapObjData prunes entries by their master-data type.
            /// </summary>
            [SerializeField]
            public Dictionary<string, double> _map_obj;         //!< マップ上に配置されているターゲット/採掘オブジェクトの復活クールタイム (targetId, respawnTime)

            /// <summary>
            /// IncrementDestroyCount adds one per call. Nothing in this class removes entries, so
            /// counts only grow.
            /// </summary>
            [SerializeField]
            public Dictionary<string, int> _destroyCount;       //!< ソルジャーおよび地上ボスの、未出現の討伐数
                                                                //!< ※敵ID、討伐回数　（>0の場合にのみ保持する; クエストリワードの出現条件値になる）

            [SerializeField]
            public Dictionary<string, double> _spawnerDestroyed;    //!< 現在非活動状態でスポナーが撃破されているもの (SpawnerId, ActiveTime)
                                                                    //!< ※再度動作状態に戻す時刻

            [SerializeField]
            public Dictionary<string, int> _haveTalkedTo;       //!< 会話済みのNPCのPCIDと、 記録当時の親密度上昇回数（通算上昇回数）

            /// <summary>
            /// Unity's JsonUtility does not serialize Dictionary or HashSet fields, so parallel key
            /// and value lists like these are the form such maps can take in a save file. Nothing
            /// in this class reads or writes them.
            /// </summary>
            [SerializeField] public List<string> _flags_key;
            [SerializeField] public List<string> _flags_val;
            [SerializeField] public List<int> _flags_int_val;
            [SerializeField] public List<int> _messageVariables_key;
            [SerializeField] public List<string> _messageVariables_val;
            [SerializeField] public List<string> _map_obj_key;
            [SerializeField] public List<double> _map_obj_val;
            [SerializeField] public List<string> _spawnerDestroyed_key;
            [SerializeField] public List<double> _spawnerDestroyed_val;

            [SerializeField] public List<string> _destroyCount_key;
            [SerializeField] public List<int> _destroyCount_val;

            [SerializeField] public List<string> _activeQuestIds_val;

            [SerializeField] public List<string> _haveTalkedTo_key;
            [SerializeField] public List<int> _haveTalkedTo_val;

            [SerializeField] public List<string> _questFlags_key;
            [SerializeField] public List<uint> _questFlags_val;


            #region for serializing by Unity JsonUtility

            /// <summary>
            /// Serialized companions to the non-serialized _humanItems; this class never touches
            /// them.
            /// </summary>
            [SerializeField] public List<ItemHumanOtherEntity> _tempHumanItems;
            [SerializeField] public List<ItemScrapEntity> _tempHumanScrap;
            #endregion
        }

        /// <summary>
        /// 
        /// </summary>
        protected internal interface IHumanBreakaway
        {
            /// <summary>
            /// JoinHuman and BreakawayHuman reach this by casting a HumanEntity to the interface,
            /// and both also mark the roster cache dirty, so the breakaway state changes alongside
            /// the cache flag.
            /// </summary>
            void SetBreakaway(bool breakaway);
        }

        #region Engine
        /// <summary>
        /// 
        /// </summary>
        void Start()
        {
            // TimeManager must start before the first Update, which reads InGameTime.DeltaTime and
            // the IsStopped state of both clocks.
            TimeManager.Start();

            SaveManager.SetSystemSaveData();

            // PlatformDialogManager is attached to this same GameObject, so it lives and is
            // destroyed with the manager.
            gameObject.AddComponent<PlatformDialogManager>();

            // マップスイッチオフのタイミングでキャッシュをクリアするように登録
            Singleton<MapJumpManager>.Instance.AddReleaseResourcesListener(() =>
            {
                // On each map release, every brain cache and temporary entity list is emptied and
                // both dirty flags are raised. This way GetPlayerBrain and GetAllHumanEntities
                // rebuild against the next scene instead of returning objects from the old one.
                _dirtyPcTransform = true;
                _dirtyHumanEntities = true;
                _humanGameObjects.Clear();
                _vehicleGameObjects.Clear();
                _npcGameObjects.Clear();
                _temporaryVehicleEntities.Clear();
                _temporaryHumanEntities.Clear();
                _gameInitializationDone = true;    // AutoSaveOnMapJump で待つときがあるため、どんな時も有効にしておく
            });

            // バトルの開始/終了の登録
            Singleton<BattleManager>.Instance.BattleInEvent.AddPersistentListener(BattleInListener);
            // BattleIn and BattleOut work as a pair that saves the leader index at battle start
            // and restores it at the end. The listeners are persistent, so they stay registered
            // across battles.
            Singleton<BattleManager>.Instance.BattleOutEvent.AddPersistentListener(BattleOutListener);
            // Allows up to 500 NavMesh pathfinding iterations per frame. This is a global Unity
            // setting, so every scene inherits it.
            NavMesh.pathfindingIterationsPerFrame = 500;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool IsSwappedForPS4Button()
        {
            return false;
        }

        /// <summary>
        /// Does nothing until _gameInitializationDone is true, which after a new game or load
        /// happens only once MapJumpManager next releases resources. It waits while
        /// IsCurrentSaveLoad is true, autosaves to slot 0, then waits again, so a caller that
        /// yields on it resumes only after the save finishes.
        /// </summary>
        public IEnumerator AutoSaveOnMapJump()
        {
            if (_gameInitializationDone)
            {
                yield return new WaitWhile(() => SaveManager.IsCurrentSaveLoad());
                AutoSave(true);
                yield return new WaitWhile(() => SaveManager.IsCurrentSaveLoad());
            }
        }

        #region バトル開始終了処理

        /// <summary>
        /// 
        /// </summary>
        public void BattleInListener()
        {
            // Records the leader slot as the battle starts; ChangeLeader and AutoUpdateLeader may
            // move the leader during the fight.
            _leaderIndexAtBattleIn = _saveData._currentLeader;
        }

        /// <summary>
        /// 
        /// </summary>
        public void BattleOutListener()
        {
            // Puts the pre-battle leader back and forces GetPlayerBrain to resolve it again.
            // AutoUpdateLeader then replaces that leader if the member is dead or, outside war, if
            // a living member is riding. The camera reset comes last, so it follows the final
            // leader.
            _saveData._currentLeader = _leaderIndexAtBattleIn;
            _dirtyPcTransform = true;
            AutoUpdateLeader(_leaderIndexAtBattleIn, false);
            FieldController.Instance.ResetToDefaultCamera();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="index"></param>
        public void ChangeLeader(int index = -1)
        {
            // With index -1, the target is the next eligible member from GetNextLeader. In war the
            // leader is set at once. Outside war the switch waits until nobody is mid-action. If
            // the old leader drives and the new one rides, the old vehicle's AI goes to HIDING and
            // the new one to MANUAL, and an explicit index also swaps their visibility instantly.
            // The free-look camera is retargeted on every call.
            if (BattleManager.IsInWar)
            {
                SetLeader(index < 0 ? GetNextLeader() : index);
            }
            else if (!BattleManager.IsAnyoneActioning())
            {
                int current = GetLeaderIndex();
                int changeto = index < 0 ? GetNextLeader() : index;
                // GetNextLeader returns -1 when no member qualifies; that case and picking the
                // current leader both skip the switch.
                if (current != changeto && changeto >= 0)
                {
                    HumanEntity he = GetPartyMenber(changeto);
                    CharacterBrainBase oldLeaderBrain = GetPlayerBrain();
                    // The new leader's vehicle comes from GetLastVehicle and is looked up in
                    // _vehicleGameObjects, so it has to be spawned in the current scene.
                    if (oldLeaderBrain is VehicleBrain && he.IsRiding)
                    {
                        oldLeaderBrain.GetComponent<VehicleAiInput>().SetState(VehicleAiInput.State.HIDING);
                        VehicleBrain vb = FindVehicleGameObject(he.GetLastVehicle());
                        vb.GetComponent<VehicleAiInput>().SetState(VehicleAiInput.State.MANUAL);
                        if (index >= 0)
                        {
                            oldLeaderBrain.GetComponent<CharacterDitherFade>().Hide(0.0f, false, 0.0f);
                            vb.GetComponent<CharacterDitherFade>().Show(0.0f, false, 0.0f);
                        }
                    }
                    SetLeader(changeto);
                }
            }
            CamController.Instance.ActivateFreeLookCamera(GetPlayerBrain());
        }
        #endregion

        /// <summary>
        /// Remembers whether SystemTime was already stopped when the app paused. On resume, the
        /// manager then restarts only a pause it applied itself.
        /// </summary>
        bool _isSystemTimePausedOnApplicationPause = false;
        /// <summary>
        /// 
        /// </summary>
        private void Update()
        {
            // Pressing L re-runs AutoUpdateLeader with no preferred slot, which picks the first
            // eligible member from the current leader onward.
            if (Input.GetKeyDown(KeyCode.L))
            {
                AutoUpdateLeader();
            }

            // During war, the button that otherwise opens the main menu toggles auto-attack in the
            // save data.
            if (BattleManager.IsInWar && Input.GetButtonDown(MenuDefines.OpenMainMenuKeyName))
            {
                _saveData._autoAttack = !_saveData._autoAttack;
                Debug.LogFormat("### AUTO-ATTACK: {0}", _saveData._autoAttack ? "ON" : "OFF");
            }

            // Everything below depends on _saveData, so it runs only between
            // PostInitializeSaveData and the next BackToTitle or reload.
            if (_isInitialized)
            {
                // The saved clock advances by the in-game delta each frame unless flag
                // "F_STOP_INGAME_DATETIME" is nonzero.
                if (GetIntegerFlag("F_STOP_INGAME_DATETIME") == 0)
                {
                    _saveData._currentTime += TimeManager.InGameTime.DeltaTime;
                }

                // Day or night is checked every frame, but the sound state is sent only when it
                // changes.
                SetEnvSoundSwitch();

                ReferenceHelper.Update();

                // Character switching is read only while both clocks run and aim mode is off.
                if (!TimeManager.SystemTime.IsStopped && !TimeManager.InGameTime.IsStopped && !Singleton<ActionMenu>.Instance.IsAimMode())
                {
                    if (Input.GetButtonDown("CharaChange"))
                    {
                        ChangeLeader();
                    }
                }

                // Checked every frame once SurvivedDay reaches 50; after the first unlock,
                // UnlockTrophy returns early.
                if (SurvivedDay >= 50)
                {
                    UnlockTrophy("MMXR_15351IUP");
                }

                // 破壊者トロフィー
                if (!_saveData._unlockedTrophies.Contains("MMXR_D4ZPFFHT") && Time.frameCount % 30 == 0)
                {
                    // Checked every 30th frame while the trophy is still locked. One party member
                    // whose last vehicle totals 3000 attack or more unlocks it; later members in
                    // the same loop only reach UnlockTrophy's duplicate check.
                    IReadOnlyList<HumanEntity> herosAll = GetAllPartyMembers();
                    for (int i = 0; i < herosAll.Count; i++)
                    {
                        VehicleEntity ve = herosAll[i].GetLastVehicle();
                        if (ve != null && Utils.GetTotalAttackFromVehicleEntity(ve) >= 3000)
                        {
                            UnlockTrophy("MMXR_D4ZPFFHT");
                        }
                    }
                }

                // デスメーターの閾値フラグとトロフィーのチェック
                if (_lastDeathmeterMiniQuestCheck < Time.frameCount + 15)
                {
                    _lastDeathmeterMiniQuestCheck = Time.frameCount;
                    float deathmeter = GetDeathMeter();
                    // The flag work runs only when the meter has moved since the last check. Each
                    // threshold flag is set once, the first time the meter is seen below its
                    // bound, and nothing here clears it. Example: a drop from 80 straight to 40
                    // sets both the below-76 and below-51 flags in one pass.
                    if (deathmeter != _lastDeathmeter)
                    {
                        if (deathmeter < 76.0f && GetIntegerFlag("SF_DEATHMETER_BELOW_75_FIRST_TIME") == 0)
                        {
                            SetTrueBoolFlag("SF_DEATHMETER_BELOW_75_FIRST_TIME");
                        }
                        if (deathmeter < 51.0f && GetIntegerFlag("SF_DEATHMETER_BELOW_50_FIRST_TIME") == 0)
                        {
                            SetTrueBoolFlag("SF_DEATHMETER_BELOW_50_FIRST_TIME");
                        }
                        if (deathmeter < 11.0f && GetIntegerFlag("SF_DEATHMETER_BELOW_10_FIRST_TIME") == 0)
                        {
                            SetTrueBoolFlag("SF_DEATHMETER_BELOW_10_FIRST_TIME");
                        }

                        _lastDeathmeterMiniQuestCheck = Time.frameCount;
                        // FloorToInt makes any value under 1.0 count, so a meter of 0.7 unlocks
                        // this trophy.
                        if (Mathf.FloorToInt(deathmeter) == 0)
                        {
                            UnlockTrophy("MMXR_MB0ZV93S");
                        }
                    }
                    // Saved after the comparison, so the next check sees a change only if the
                    // meter moves again.
                    _lastDeathmeter = deathmeter;
                }

                // スポナー再出現自動チェック
                CheckDestroyedSpawnerRespawnCondition();
            }
        }


        /// <summary>
        /// On pause, SystemTime is stopped only if it was running. On resume, only the stop made
        /// here is undone.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                _isSystemTimePausedOnApplicationPause = TimeManager.SystemTime.IsStopped;
                if (!_isSystemTimePausedOnApplicationPause)
                {
                    TimeManager.SystemTime.Pause();
                }
            }
            else
            {
                if (!_isSystemTimePausedOnApplicationPause)
                {
                    TimeManager.SystemTime.Resume();
                }
            }
        }
        #endregion

        #region Data Access
        /// <summary>
        /// 
        /// </summary>
        public SystemSaveData systemSaveData
        {
            get
            {
                return _systemSaveData;
            }
            // Assigning a new settings object also stores a clone as the baseline for
            // IsSystemSaveDataChange and pushes the three volumes to the sound engine. Resolution,
            // brightness and language are stored but not applied here. A null value throws at
            // Clone.
            set
            {
                _systemSaveData = value;
                _systemSaveDataBak = value.Clone();
                AkSoundEngine.SetRTPCValue("Volume_BGM", _systemSaveData._config_bgmVolume);
                AkSoundEngine.SetRTPCValue("Volume_SE", _systemSaveData._config_seVolume);
                AkSoundEngine.SetRTPCValue("Volume_VOICE", _systemSaveData._config_voiceVolume);
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public SaveData saveData
        {
            get
            {
                return _saveData;
            }
            set
            {
                _saveData = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public static bool IsSaveDataInitialized
        {
            // Same test as IsPlaying.
            get { return Instance != null && Instance._isInitialized; }
        }

        /// <summary>
        /// 
        /// </summary>
        public string PlayerName
        {
            get
            {
                // Reads the roster entry for Const.TARIS_PCID; GetHumanEntity throws
                // ArgumentException if it is not there.
                HumanEntity entity = GetHumanEntity(Const.TARIS_PCID);
                return entity.PublicName;
            }
        }
        /// <summary>
        /// 
        /// </summary>
        public double CurrentTime
        {
            get
            {
                // Adds the constant "OFFSET_DATETIME" to the saved clock. CurrentTime,
                // CurrentTimeOfDay and the spawner respawn times run on this offset clock, while
                // SurvivedDay and the chaff timers use the raw _currentTime.
                return Const.Get("OFFSET_DATETIME") + _saveData._currentTime;
            }
        }

        /// <summary>
        /// 朝0時を0.0, 23時59を1.0とした、その日に過ぎた経過時間
        /// </summary>
        public float CurrentTimeOfDay
        {
            get
            {
                // Example with a day length of 1440 seconds: CurrentTime 3960 gives 3960 % 1440 =
                // 1080, and 1080 / 1440 = 0.75, which is 18:00. The result is always in [0, 1).
                return (float)((CurrentTime % SecondsInFullDay)) / SecondsInFullDay;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public float SecondsInFullDay
        {
            get
            {
                return (float)(Const.Get("SECONDS_IN_DAY"));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public float SecondsInHour
        {
            get
            {
                // One in-game hour is a 24th of SECONDS_IN_DAY; ExterminatedStage multiplies this
                // by its lost-time constant.
                return SecondsInFullDay / (24.0f);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsNightTime
        {
            get
            {
                // Night is a time of day before 3.5/24 (about 0.146, 03:30) or after 21.5/24
                // (about 0.896, 21:30); a value exactly on either bound counts as day.
                return CurrentTimeOfDay < (3.5f / 24.0f) || (21.5f / 24.0f) < CurrentTimeOfDay;
            }
        }

        /// <summary>
        /// 所持金
        /// </summary>
        public int Gold
        {
            get
            {
                return _saveData._gold;
            }
        }

        /// <summary>
        /// デスメーター加算値(イベント)
        /// </summary>
        public float DeathMeterBonusByEvent
        {
            get
            {
                return _saveData._deathMeterEventBonus;
            }
        }

        /// <summary>
        /// メッセージ送り速度
        /// </summary>
        public int MessageSpeed
        {
            get
            {
                return saveData._config_messageSpeed;
            }
        }
        /// <summary>
        /// メッセージ送り速度（1 Messageフラグメントの、文字列をロールアップするのに要する秒速レート）
        /// </summary>
        public float LettersPerSecond
        {
            get
            {
                // An out-of-range speed is corrected to 1 and written back into the save data
                // before the lookup, so the default branch cannot be reached after this check.
                // Speeds 0 to 4 select the constants ending _1 to _5.
                if (saveData._config_messageSpeed < 0 || 4 < saveData._config_messageSpeed)
                {
                    saveData._config_messageSpeed = 1;
                }
                int lettersPerSecond;
                switch (saveData._config_messageSpeed)
                {
                    case 0:
                        lettersPerSecond = Const.GetInt("MESSAGE_TEXT_LETTERS_PER_SECOND_1");
                        break;
                    case 1:
                        lettersPerSecond = Const.GetInt("MESSAGE_TEXT_LETTERS_PER_SECOND_2");
                        break;
                    case 2:
                        lettersPerSecond = Const.GetInt("MESSAGE_TEXT_LETTERS_PER_SECOND_3");
                        break;
                    case 3:
                        lettersPerSecond = Const.GetInt("MESSAGE_TEXT_LETTERS_PER_SECOND_4");
                        break;
                    case 4:
                        lettersPerSecond = Const.GetInt("MESSAGE_TEXT_LETTERS_PER_SECOND_5");
                        break;
                    default:
                        throw new InvalidProgramException(string.Format("_config_messageSpeed must greater equal 0 and less than 5. _config_messageSpeed={0}", saveData._config_messageSpeed));
                }

                return lettersPerSecond;
            }
        }
        /// <summary>
        /// 難易度
        /// </summary>
        public SaveData.Difficulty Difficulty
        {
            get
            {
                return saveData._config_difficulty;
            }
        }

        /// <summary>
        /// サバイバルモードフラグ
        /// </summary>
        public bool SurvivalModeFlag
        {
            get
            {
                return saveData._config_survivalModeFlag;
            }
        }

        /// <summary>
        /// 見直しフラグ
        /// </summary>
        public bool VisualFlag
        {
            get
            {
                return saveData._config_visualFlag;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool ReverseCameraYAxisFlag
        {
            get
            {
                return systemSaveData._config_reverseCameraYAxisFlag;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool ReverseCameraXAxisFlag
        {
            get
            {
                return systemSaveData._config_reverseCameraXAxisFlag;
            }
        }

        /// <summary>
        /// 解像度
        /// </summary>
        public SystemSaveData.Resolution Resolution
        {
            get
            {
                return systemSaveData._config_resolution;
            }
        }
        /// <summary>
        /// 明るさ
        /// </summary>
        public int Brightness
        {
            get
            {
                return systemSaveData._config_brightness;
            }
        }
        /// <summary>
        /// BGM音量
        /// </summary>
        public float BgmVolume
        {
            get
            {
                return systemSaveData._config_bgmVolume;
            }
        }
        /// <summary>
        /// SE音量
        /// </summary>
        public float SeVolume
        {
            get
            {
                return systemSaveData._config_seVolume;
            }
        }
        /// <summary>
        /// Voice音量
        /// </summary>
        public float VoiceVolume
        {
            get
            {
                return systemSaveData._config_voiceVolume;
            }
        }
        /// <summary>
        /// 言語設定
        /// </summary>
        public Language Language
        {
            get
            {
                return systemSaveData._config_language;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public HashSet<string> ActiveQuestIds
        {
            get
            {
                return _saveData._activeQuestIds;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string LastSceneName
        {
            get
            {
                return _saveData._lastSceneName;
            }
            set
            {
                _saveData._lastSceneName = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public string LastPointName
        {
            get
            {
                return _saveData._lastPointName;
            }
            set
            {
                _saveData._lastPointName = value;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public IReadOnlyList<HumanBrain> HumanGameObjects
        {
            // Returns a new list on each call, so callers can iterate while the cache changes. The
            // list can still hold brains whose objects were destroyed before the next release
            // cleared the cache.
            get { return _humanGameObjects.Values.ToList(); }
        }

        /// <summary>
        /// 
        /// </summary>
        public IReadOnlyList<VehicleBrain> VehicleGameObjects
        {
            get { return _vehicleGameObjects.Values.ToList(); }
        }

        /// <summary>
        /// メッセージ変数の状態への参照
        /// </summary>
        public Dictionary<int, string> MessageVariables
        {
            get
            {
                return _saveData._messageVariables;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public IReadOnlyList<string> KnownItemIdSet
        {
            get
            {
                return _saveData._knownItemIdSet;
            }
        }

        /// <summary>
        /// 現在までに過ぎた日数（0-始まり）
        /// </summary>
        public int SurvivedDay
        {
            get
            {
                // Uses the raw _currentTime, not CurrentTime, so the offset does not count toward
                // days. With a 1440-second day, 3000 seconds gives floor(2.08) = 2.
                return Mathf.FloorToInt((float)(_saveData._currentTime / SecondsInFullDay));
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsUserControlLocked
        {
            // True while at least one LockPlayerControl call lacks its matching
            // UnlockPlayerControl.
            get { return _lockUserControl > 0; }
        }
        #endregion

        #region Save/Load
        /// <summary>
        /// 
        /// </summary>
        /// <param name="slot"></param>
        private void LoadSaveData(int slot)
        {
            // Slots run from 0 to SAVE_DATA_SLOT_MAX - 1, that is 0 to 9. An out-of-range slot or
            // one without a header throws before CleanUp starts, so the current session's data
            // stays in place.
            if (slot < 0 || SAVE_DATA_SLOT_MAX <= slot)
            {
                throw new InvalidProgramException(string.Format("Invalid slot number. slot={0} SlotMax={1}", slot, SAVE_DATA_SLOT_MAX));
            }
            if (SaveManager.GetSaveDataHeader(slot) == null)
            {
                throw new InvalidProgramException(string.Format("Must not null SaveDataHeader. slot={0}", slot));
            }
            StartCoroutine(LoadExec(slot));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="slot"></param>
        private IEnumerator LoadExec(int slot)
        {
            // CleanUp fades to black and empties the caches and _saveData before SaveManager loads
            // the slot. The wait that follows keeps PostInitializeSaveData from running against
            // data that is not yet loaded.
            yield return CleanUp(); // clean up
            SaveManager.Load(slot);
            yield return new WaitWhile(() => SaveManager.IsCurrentSaveLoad());

            PostInitializeSaveData(false);
            // Resumes in the saved scene. A named point is passed only for saves made at a map
            // jump, and the in-memory flag is then reset to false.
            Singleton<MapJumpManager>.Instance.Jump(LastSceneName, _saveData._createdAtMapJump ? LastPointName : null, null, true);
            _saveData._createdAtMapJump = false;
        }
        #endregion

        #region Management
        /// <summary>
        /// 新規ゲーム開始
        /// </summary>
        public void InitializeAsNewGame()
        {
            // Seeds UnityEngine.Random with the current millisecond, so the seed is one of the
            // 1000 values from 0 to 999. This path does not run CleanUp; it replaces _saveData
            // directly.
            UnityEngine.Random.InitState(System.DateTime.Now.Millisecond);
            SaveData.NewGame(out _saveData);
            PostInitializeSaveData(true);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="slot"></param>
        public void InitializeWithSaveData(int slot)
        {
            if (slot < 0 || SAVE_DATA_SLOT_MAX <= slot)
            {
                throw new InvalidProgramException(string.Format("Invalid slot number. slot={0} SlotMax={1}", slot, SAVE_DATA_SLOT_MAX));
            }
            // _isInitialized drops before the load is queued, so IsPlaying and AddListener treat
            // the session as not ready until PostInitializeSaveData runs at the end of LoadExec.
            _isInitialized = false;
            UnityEngine.Random.InitState(System.DateTime.Now.Millisecond);
            LoadSaveData(slot);
        }

        /// <summary>
        /// 初期化後の必須処理
        /// </summary>
        /// <param name="isNewGame"></param>
        private void PostInitializeSaveData(bool isNewGame)
        {
            // Rebuilds the owned-count cache from the current lists. Clearing first keeps counts
            // from doubling, because AddItemCount increments rather than assigns.
            _itemsOwned.Clear();
            InitItemCount();
            // Once a difficulty above NORMAL has been unlocked in the settings, a new game takes
            // its mode, difficulty and visual flag from GameConfig; otherwise NewGame's defaults
            // stay. Loads skip this and keep the saved values.
            if (isNewGame && Singleton<GameManager>.Instance.systemSaveData._selectMaxDifficulty != SaveData.Difficulty.NORMAL)
            {
                // ゲーム設定画面で選択したモードを反映させる
                ConfigSurvivalMode(GameConfig.setting_GameMode);
                ConfigDifficulty((SaveData.Difficulty)GameConfig.setting_Difficulty);
                ConfigVisualFlag(GameConfig.setting_VisualMode);
            }
            // Copies the current value into the previous one. Within this class, only CleanUp
            // writes these two fields otherwise, setting both to 0.
            _preDecreaseDeathMeter = _decreaseDeathMeter;
            // SetDirty runs on each owned vehicle, vehicle weapon and engine; trait chips and
            // human items are not included.
            foreach (VehicleEntity p in _saveData._vehicleEntities)
            {
                p.SetDirty();
            }
            foreach (ItemVehicleWeaponEntity p in _saveData._vehicleWeapons)
            {
                p.SetDirty();
            }
            foreach (ItemVehicleEngineEntity p in _saveData._vehicleEngines)
            {
                p.SetDirty();
            }
            // AutoSaveOnMapJump will not save until the next map release sets this back to true.
            _gameInitializationDone = false;
            // _isInitialized is set before the invoke, so a listener that calls AddListener runs
            // at once instead of being queued onto an event that is about to be cleared.
            _isInitialized = true;
            _onInitialized.Invoke();
            _onInitialized.RemoveAllListeners();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="isAtMapJump"></param>
        public void AutoSave(bool isAtMapJump)
        {
            // The place name falls back to "No Name" when the current scene has no Map master
            // entry. The save always goes to slot 0, and the coroutine runs on its own without
            // being awaited here.
            string place = "No Name";
            MmMap.Param param = Singleton<MasterManager>.Instance.Map.Find(Singleton<MapJumpManager>.Instance.CurrentSceneName);
            if (param != null)
            {
                place = param.PublicName;
            }

            // Set before the coroutine starts; StartCoroutine runs SaveExec up to its first yield,
            // so SaveManager.Save already sees this value.
            _saveData._createdAtMapJump = isAtMapJump;
            StartCoroutine(SaveExec(0, place));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="slot"></param>
        /// <param name="place"></param>
        public IEnumerator ManualSave(int slot, string place)
        {
            // Manual saves never count as map-jump saves, so loading one passes no point name to
            // the map jump.
            _saveData._createdAtMapJump = false;
            yield return SaveExec(slot, place);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="slot"></param>
        private IEnumerator SaveExec(int slot, string place)
        {
            // Yields until IsCurrentSaveLoad turns false, so callers that yield on SaveExec or
            // ManualSave resume after the save completes.
            SaveManager.Save(slot, place);
            yield return new WaitWhile(() => SaveManager.IsCurrentSaveLoad());
        }
        #endregion

        #region Utility
        /// <summary>
        /// GameManagerの初期化完了時に呼ばれるイベントリスナーを追加します。
        /// GameManager初期化完了時点では、 セーブデータロード等で正しい値が保持されているようにしたいときは本関数を使用してください。
        /// </summary>
        /// <param name="listener"></param>
        public void AddListener(UnityAction listener)
        {
            // Runs the listener immediately if a session is ready; otherwise it queues it until
            // PostInitializeSaveData fires and clears _onInitialized. CleanUp empties the queue
            // too, so listeners queued before a cleanup never run.
            if (_isInitialized)
            {
                listener.Invoke();
            }
            else
            {
                _onInitialized.AddListener(listener);
            }
        }

        /// <summary>
        /// プレイヤー入力をロックする
        /// </summary>
        public void LockPlayerControl([CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            // Nesting counter: each lock needs its own unlock, and IsUserControlLocked stays true
            // until the count returns to 0. CleanUp forces it back to 0.
            _lockUserControl++;
        }

        /// <summary>
        /// プレイヤー入力をアンロックする
        /// </summary>
        public void UnlockPlayerControl([CallerFilePath] string filePath = "", [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            // An unmatched unlock would drive the count negative; it is logged and clamped to 0,
            // so a later single lock still takes effect.
            _lockUserControl--;
            if (_lockUserControl < 0)
            {
                Debug.LogErrorFormat("<ERROR> [UnlockPlayerControl] invalid lock count. _lockPlayerControl:{0}", _lockUserControl);
                _lockUserControl = 0;
            }
        }
        #endregion

        #region Character and Vehicle

        /// <summary>
        /// NPCの人間エンティティをパーティーに加入させる　（パーティーに追加し最大HPで生き返らせる）
        /// </summary>
        /// <param name="pcId"></param>
        public void JoinHuman(string pcId, bool addBattleMember)
        {
            // Looks in three places in order. First the saved roster, non-strict so a miss doesn't
            // throw. Then the temporary NPC list, where a match is also removed from that list.
            // Last, a brand-new entity built with pcId as both ids. The overload below does the
            // actual joining.
            HumanEntity entity = null;

            entity = GetHumanEntity(pcId, false);

            if(entity == null)
            {
                for(int i = 0; i < _temporaryHumanEntities.Count; i++)
                {
                    if (_temporaryHumanEntities[i].PcId == pcId)
                    {
                        entity = _temporaryHumanEntities[i];
                        _temporaryHumanEntities.RemoveAt(i);
                        break;
                    }
                }
            }

            if(entity == null)
            {
                entity = HumanEntity.Create(pcId, pcId, true);
            }

            JoinHuman(entity, addBattleMember);
        }

        /// <summary>
        /// （NPCの人間エンティティをパーティーに加入させる　（パーティーに追加し最大HPで生き返らせる））
        /// ※瀕死状態フラグは変化しないため、対象人間を出撃させたい場合は 本メソッドを呼んだ後 で Hp＜＝０について対処が必要！
        /// </summary>
        /// <param name="entity"></param>
        public void JoinHuman(HumanEntity entity, bool addBattleMember)
        {
            // Marks the roster cache dirty and lets the entity pick up its initial equipment
            // before any checks.
            _dirtyHumanEntities = true;
            entity.ObtainInitialEquipments();

            // An entity never in the roster is added and, unless it is the TARIS_PCID character,
            // levelled to match. An entity already in the roster had broken away, so only its
            // breakaway flag is cleared.
            if (!_saveData._humanEntities.Contains(entity))
            {
                // 完全に追加したこと "ない" 探索者は レベル補正して参加
                _saveData._humanEntities.Add(entity);
                if (entity.PcId != Const.TARIS_PCID)
                {
                    int targetLevel;
                    try
                    {
                        // The target is the TARIS_PCID character's level plus the member's
                        // BaseLevelPeak, clamped to BaseLevelMin..BaseLevelMax. Example: level 10,
                        // peak -2, range 5..20 gives 8; level 30 gives 28, clamped to 20. If that
                        // character is missing, GetHumanEntity throws ArgumentException and
                        // BaseLevelMin is used.
                        targetLevel = Mathf.Clamp(Singleton<GameManager>.Instance.GetHumanEntity(Const.TARIS_PCID).Level + entity.MasterData.BaseLevelPeak, entity.MasterData.BaseLevelMin, entity.MasterData.BaseLevelMax);
                    }
                    catch (ArgumentException)
                    {
                        targetLevel = entity.MasterData.BaseLevelMin;
                    }

                    // Any level outside 1..999 falls back to 1, so targetLevel - 1 is never
                    // negative.
                    if (targetLevel < 1 || 999 < targetLevel)
                    {
                        targetLevel = 1;
                    }
                    // The level table is read by position, level N at index N - 1. If that row's
                    // Level doesn't match, the first row is used instead. The entity then gains
                    // that row's RequiredExp for its LevelType through AddExp, on top of any
                    // experience it already had.
                    MmLevel.Param mmLEvelParam = Singleton<MasterManager>.Instance.Levels.List[targetLevel - 1];
                    if (mmLEvelParam.Level != targetLevel)
                    {
                        mmLEvelParam = Singleton<MasterManager>.Instance.Levels.List[0];
                    }
                    entity.AddExp(mmLEvelParam.RequiredExp[(int)entity.MasterData.LevelType]);
                }
            }
            else
            {
                // 探索者全リストに残っている = 離脱して再合流
                ((IHumanBreakaway)entity).SetBreakaway(false);
                _dirtyHumanEntities = true;
            }

            // Joining the party is optional. A dog joins only if slot 3 is empty, and a human only
            // while fewer than three of slots 0 to 2 are filled. Otherwise the member stays in the
            // roster, outside the party, with no error.
            if (addBattleMember)
            {
                if (entity.MasterData.JobId == "DOG")
                {
                    if (GetDogPartyMembers() == null)
                    {
                        AddPartyMember(entity.EntityId);
                    }
                }
                else if (GetPartyMembersCount(false) < MAX_PARTY_HUMANS)
                {
                    AddPartyMember(entity.EntityId);
                }
            }


            // If the character already stands on the map as an NPC, its brain moves to the party
            // cache, so FindHumanGameObject and relocation treat it as a party member.
            // Dictionary.Add throws if the id is already in _humanGameObjects.
            if (_npcGameObjects.ContainsKey(entity.EntityId))
            {
                HumanBrain hb = _npcGameObjects[entity.EntityId];
                _humanGameObjects.Add(entity.EntityId, hb);
                _npcGameObjects.Remove(entity.EntityId);
            }

            // Joining always restores full HP and resets each learned skill's remaining count.
            entity.Hp = entity.HpMax;
            foreach (var skill in entity.GetAllLearnedSkills())
            {
                skill.ResetRemainningCount();
            }
        }

        /// <summary>
        /// 探索者を離脱させる（既に離脱している探索者を指定するとエラー)
        /// </summary>
        /// <param name="entity"></param>
        public void BreakawayHuman(HumanEntity entity)
        {
            // A second breakaway throws. The party array is not changed here.
            if (entity.Breakaway)
            {
                throw new System.ArgumentException($"HumanEntity '{entity.EntityId}' has already been brakeaway.");
            }
            ((IHumanBreakaway)entity).SetBreakaway(true);
            _dirtyHumanEntities = true;
        }


        /// <summary>
        /// 探索者情報への参照を取る
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public HumanEntity GetHumanEntity(string entityId, bool strict = true, bool temporaryNpc = false)
        {
            // Linear search with no early exit, so if two roster entries share an id, the later
            // one wins. temporaryNpc widens the search to the temporary list only when the roster
            // has no match. strict makes a miss throw; otherwise null is returned.
            HumanEntity entity = null;
            for (int i = 0; i < _saveData._humanEntities.Count; i++)
            {
                if (_saveData._humanEntities[i].EntityId == entityId)
                {
                    entity = _saveData._humanEntities[i];
                }
            }

            if(entity == null && temporaryNpc == true)
            {
                for(int i = 0; i <_temporaryHumanEntities.Count; i++)
                {
                    if(_temporaryHumanEntities[i].EntityId == entityId)
                    {
                        entity = _temporaryHumanEntities[i];
                    }
                }
            }

            if (entity == null && strict)
            {
                throw new ArgumentException($"HumanEntity '{entityId}' not exists.");
            }

            return entity;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public HumanEntity[] GetAllHumanEntities(bool includeBreakaway = false)
        {
            // includeBreakaway returns a fresh copy of the roster at once. Otherwise both cached
            // lists are refilled from the roster whenever _dirtyHumanEntities is set, and a new
            // array is copied from the filtered list. Callers may keep or change the result
            // without touching the cache.
            if (includeBreakaway)
            {
                return _saveData._humanEntities.ToArray();
            }

            if (_dirtyHumanEntities)
            {
                _cacheHumanEntitiesExcludeBreakaway.Clear();
                _cacheHumanEntitiesIncludeBreakaway.Clear();
                for (int i = 0; i < _saveData._humanEntities.Count; i++)
                {
                    HumanEntity entity = _saveData._humanEntities[i];


                    if (!entity.Breakaway)
                    {
                        _cacheHumanEntitiesExcludeBreakaway.Add(entity);
                    }
                    _cacheHumanEntitiesIncludeBreakaway.Add(entity);
                }
            }
            return (includeBreakaway ? _cacheHumanEntitiesIncludeBreakaway : _cacheHumanEntitiesExcludeBreakaway).ToArray();
        }

        /// <summary>
        /// 指定した位置に最も接近している操作キャラを返す
        /// </summary>
        public CharacterBrainBase FindClosestPc(Vector3 position)
        {
            // Orders the party brains, dog included, by squared distance, which ranks the same as
            // true distance without a square root, and returns the first. Returns null when the
            // party is empty.
            return GetPcBrains().OrderBy(x => (x.transform.position - position).sqrMagnitude).FirstOrDefault();
        }

        /// <summary>
        /// 犬を含むパーティーメンバーに対応するキャラクターの、CharacterBrainBase型参照をリストで返す
        /// </summary>
        public IReadOnlyList<CharacterBrainBase> GetPcBrains()
        {
            // Includes the dog slot. A riding member maps to its vehicle brain through GetVehicle,
            // and FindVehicleGameObject gives null if that vehicle isn't spawned. A member on foot
            // maps through FindHumanGameObject, which throws if no brain exists.
            List<CharacterBrainBase> list = new List<CharacterBrainBase>(MAX_PARTY_MEMBERS);
            foreach (var member in GetAllPartyMembers(true))
            {
                CharacterBrainBase cbb;
                if (member.IsRiding)
                {
                    cbb = FindVehicleGameObject(member.GetVehicle());
                }
                else
                {
                    cbb = FindHumanGameObject(member);
                }
                list.Add(cbb);
            }
            return list;
        }

        /// <summary>
        /// 現在のリーダーが操作するキャラクターの Transform を返す
        /// </summary>
        /// <param name="nullable"> 存在しないケースで、エラーにしたくない場合は True を指定する</param>
        /// <returns></returns>
        public Transform GetPlayerTransform(bool nullable = false)
        {
            // Thin wrapper: nullable is passed through, and a null brain becomes a null Transform.
            CharacterBrainBase brain = GetPlayerBrain(nullable);
            if (brain != null)
            {
                return brain.transform;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 現在のリーダーが操作するキャラクターの CharacterBrainBase 派生物を返す
        /// </summary>
        /// <param name="nullable"> 存在しないケースで、エラーにしたくない場合は True を指定する</param>
        /// <returns></returns>
        public CharacterBrainBase GetPlayerBrain(bool nullable = false)
        {
            // 主人公は同時に1つしか存在しないので、キャッシュに問題なければ常にそれを返す
            // ただし、 _currentLeader は [Leave, Join]PartyMember によって変動するので、 そこではキャッシュを常に Dirty すること
            if (!_dirtyPcTransform && _lastPcBrain != null)
            {
                return _lastPcBrain;
            }

            CharacterBrainBase brain;
            // In the Const.IRONBASE_SCENE scene, only the TARIS_PCID character's human brain can
            // be the player, whatever _currentLeader says. A miss returns null or throws
            // InvalidOperationException, depending on nullable, and leaves the cache dirty so the
            // next call looks again.
            if (Singleton<MapJumpManager>.Instance.CurrentSceneName == Const.IRONBASE_SCENE)
            {
                if (_humanGameObjects.ContainsKey(Const.TARIS_PCID))
                {
                    brain = _humanGameObjects[Const.TARIS_PCID];
                    _dirtyPcTransform = false;
                }
                else if (nullable)
                {
                    brain = null;
                }
                else
                {
                    throw new InvalidOperationException();
                }

                if (brain != null)
                {
                    _lastPcBrain = brain;
                    _lastPcTransform = brain.transform;
                }
                else
                {
                    _lastPcBrain = null;
                    _lastPcTransform = null;
                }

                return brain;
            }

            // Elsewhere the leader comes from GetLeaderHumanEntity, which can repair an empty
            // leader slot itself. It is then mapped to its vehicle brain if riding, or its human
            // brain if not.
            HumanEntity ent = GetLeaderHumanEntity();
            VehicleEntity ve = ent.GetVehicle();
            try
            {
                if (ve == null)
                {
                    brain = FindHumanGameObject(ent);
                }
                else
                {
                    brain = FindVehicleGameObject(ve);
                }
                // A null vehicle brain clears the cache but leaves _dirtyPcTransform set, so the
                // lookup is retried on the next call.
                if (brain != null)
                {
                    _dirtyPcTransform = false;
                    _lastPcBrain = brain;
                    _lastPcTransform = brain.transform;
                }
                else
                {
                    _lastPcBrain = null;
                    _lastPcTransform = null;
                }
            }
            catch (ArgumentException e)
            {
                // FindHumanGameObject's ArgumentException for an unspawned leader becomes a null
                // result when nullable is true, and is rethrown otherwise.
                if (!nullable)
                {
                    throw e;
                }
                return null;
            }
            return brain;
        }

        /// <summary>
        /// 
        /// </summary>
        public void SetDirtyPlayerTransform()
        {
            // Forces the next GetPlayerBrain call to resolve the leader again instead of returning
            // _lastPcBrain.
            _dirtyPcTransform = true;
        }

        /// <summary>
        /// A reused buffer for GetActivePcGameObjects; that method returns a copy, so callers never
        /// see it change afterwards.
        /// </summary>
        private List<CharacterBrainBase> _tmpGetPcGameObjects = new List<CharacterBrainBase>(MAX_PARTY_MEMBERS);
        /// <summary>
        /// アクティブなメンバーに対応するキャラクターの、CharacterBrainBase型参照を配列で返す
        /// </summary>
        /// <param name="includeDead">瀕死状態の探索者を含めるか否かを指定する</param>
        /// <returns></returns>
        public CharacterBrainBase[] GetActivePcGameObjects(bool includeDead = false)
        {
            // Human party members only, the dog excluded. In the IRONBASE scene, the TARIS_PCID
            // character alone is returned, whatever the party or its HP.
            IReadOnlyList<HumanEntity> activeMembers = GetAllPartyMembers();

            _tmpGetPcGameObjects.Clear();
            if (Singleton<MapJumpManager>.Instance.CurrentSceneName == Const.IRONBASE_SCENE)
            {
                _tmpGetPcGameObjects.Add(FindHumanGameObject(GetHumanEntity(Const.TARIS_PCID)));
            }
            else
            {
                for (int i = 0; i < activeMembers.Count; i++)
                {
                    HumanEntity entity = activeMembers[i];
                    // includeDead keeps members at 0 HP or below.
                    if (!includeDead && entity.Hp <= 0)
                    {
                        continue;
                    }

                    if (entity.IsRiding)
                    {
                        // A riding member is represented by its GetLastVehicle brain.
                        // FindVehicleGameObject returns null when that vehicle isn't spawned, so
                        // the array can contain null entries.
                        VehicleEntity ve = entity.GetLastVehicle();
                        _tmpGetPcGameObjects.Add(FindVehicleGameObject(ve));
                    }
                    else
                    {
                        _tmpGetPcGameObjects.Add(FindHumanGameObject(entity));
                    }
                }
            }
            return _tmpGetPcGameObjects.ToArray();

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public HumanBrain FindHumanGameObject(HumanEntity entity)
        {
            // Checks the party cache first, then the NPC cache. An id in neither throws
            // ArgumentException, which GetPlayerBrain catches when nullable is true.
            if (_humanGameObjects.ContainsKey(entity.EntityId))
            {
                return _humanGameObjects[entity.EntityId];
            }
            else if (_npcGameObjects.ContainsKey(entity.EntityId))
            {
                return _npcGameObjects[entity.EntityId];
            }
            else
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool IsExistInHierarcy(string pcId)
        {
            // Checks both caches and that the stored brain is non-null; Unity's null check on an
            // object also catches one that has been destroyed but whose key is still present.
            bool result = _humanGameObjects.ContainsKey(pcId) && _humanGameObjects[pcId] != null;
            if (!result)
            {
                result = _npcGameObjects.ContainsKey(pcId) && _npcGameObjects[pcId] != null;
            }
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetPartyMembersCount(bool includeDog = false)
        {
            int result = 0;
            // Counts non-empty strings in slots 0 to 2, plus slot 3 if includeDog is true.
            // Example: ["A", null, "C", "D"] gives 1 + 1 = 2 without the dog and 3 with it.
            // Because humans are packed from the front, the human count is also the index of the
            // first free human slot.
            for (int i = 0; i < MAX_PARTY_HUMANS + (includeDog ? MAX_PARTY_DOGS : 0); i++)
            {
                if (!string.IsNullOrEmpty(_saveData._party[i]))
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>Party slots by name; the back slot 3 is the dog's.</summary>
        public enum Position { BACK3 = 3 }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public HumanEntity GetPartyMenber(int partyIndex)
        {
            // Any index from 0 to 3 is accepted. An empty slot yields null, and an id missing from
            // the roster throws through the strict GetHumanEntity.
            if (0 > partyIndex || _saveData._party.Length <= partyIndex)
            {
                throw new InvalidProgramException(string.Format("Invalid partyIndex argument. partyIndex={0}", partyIndex));
            }

            string entityId = _saveData._party[partyIndex];
            if (!string.IsNullOrEmpty(entityId))
            {
                return GetHumanEntity(entityId);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<HumanEntity> GetAllPartyMembers(bool includeDog = false)
        {
            // Keeps slot order, skips empty slots, and adds the dog last when includeDog is true.
            List<HumanEntity> result = new List<HumanEntity>(MAX_PARTY_MEMBERS);
            for (int i = 0; i < MAX_PARTY_HUMANS + (includeDog ? MAX_PARTY_DOGS : 0); i++)
            {
                string entityId = _saveData._party[i];
                if (!string.IsNullOrEmpty(entityId))
                {
                    result.Add(GetHumanEntity(entityId));
                }
            }
            return result;
        }

        /// <summary>
        /// 犬のパーティーメンバーを返す（未配置時は null）
        /// </summary>
        /// <returns></returns>
        public HumanEntity GetDogPartyMembers()
        {
            // Slot MAX_PARTY_MEMBERS - 1, which is 3, is reserved for the dog.
            if (!string.IsNullOrEmpty(_saveData._party[MAX_PARTY_MEMBERS - 1]))
            {
                return GetHumanEntity(_saveData._party[MAX_PARTY_MEMBERS - 1]);
            }
            return null;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entityId"></param>
        public void AddPartyMember(string entityId)
        {
            // A human goes into slot humanCount, the first slot after the packed humans, and a dog
            // goes into slot 3. Example: party ["A", "B", null, "D"] with D the dog gives
            // humanCount 2, so a new human lands in slot 2. Over-capacity or a second dog throws
            // and leaves the party unchanged.
            int m = _saveData._party.Count(x => !string.IsNullOrEmpty(x));
            IReadOnlyList<HumanEntity> members = GetAllPartyMembers(true);
            HumanEntity entity = GetHumanEntity(entityId);
            int humanCount = members.Count(x => x.JobId != "DOG");
            if (entity.JobId != "DOG")
            {
                if (humanCount >= MAX_PARTY_HUMANS)
                {
                    throw new InvalidProgramException(string.Format("Over capacity of human. capacity={0} number-of-humans={1}", MAX_PARTY_HUMANS, humanCount));
                }
                _saveData._party[humanCount] = entity.EntityId;
            }
            else
            {
                if (!string.IsNullOrEmpty(_saveData._party[MAX_PARTY_MEMBERS - 1]))
                {
                    throw new InvalidProgramException("Cannot include 2 dogs.");
                }
                _saveData._party[MAX_PARTY_MEMBERS - 1] = entity.EntityId;
            }
        }

        /// <summary>
        /// パーティーから離脱させる（未加入なら何もしない）
        /// </summary>
        /// <param name="entityId"></param>
        public void LeavePartyMember(string entityId)
        {
            // Does nothing when the id is in no slot; otherwise it hands the first matching index
            // to the overload below.
            for (int i = 0; i < MAX_PARTY_MEMBERS; i++)
            {
                if (_saveData._party[i] == entityId)
                {
                    LeavePartyMember(i);
                    return;
                }
            }
        }
        /// <summary>
        /// 指定位置の要素を離脱させて人間の枠を詰める。最後尾の犬はそのまま離脱する
        /// </summary>
        /// <param name="partyIndex"></param>
        public void LeavePartyMember(int partyIndex)
        {
            // Clears the slot, then, for a human slot, swaps the gap rightward to the end of the
            // human range. Example: ["A", "B", "C", dog] leaving 0 goes [null, B, C] → [B, null,
            // C] → [B, C, null]. Slot 2 and the dog's slot 3 need no shift.
            int m = _saveData._party.Count(x => x != null);
            _saveData._party[partyIndex] = null;

            if (partyIndex < (MAX_PARTY_HUMANS - 1))
            {
                for (int i = partyIndex; i < (MAX_PARTY_HUMANS - 1); i++)
                {
                    SwapPartyMember(i, i + 1);
                }
            }
            // A leader behind the removed slot moves down one, so it keeps pointing at the same
            // person. Example: leader 2 ("C"), remove 0 → leader 1, still "C". A leader at the
            // removed slot keeps that index, which now holds the next member.
            if (_saveData._currentLeader > partyIndex && _saveData._currentLeader < MAX_PARTY_HUMANS)
            {
                _saveData._currentLeader--;
            }
            _dirtyPcTransform = true;
        }
        /// <summary>
        /// No checks beyond the array's own bounds; both indices must be in 0 to 3.
        /// </summary>
        public void SwapPartyMember(int a, int b)
        {
            string temp = _saveData._party[a];
            _saveData._party[a] = _saveData._party[b];
            _saveData._party[b] = temp;
        }
        /// <summary>
        /// 
        /// </summary>
        public int GetPartyIndex(string entityId)
        {
            // Searches all four slots and returns -1 when the id is absent.
            for (int i = 0; i < _saveData._party.Length; i++)
            {
                if (_saveData._party[i] == entityId)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public bool SetLeader(int index)
        {
            // There is no range check on index. The leader cache is always dirtied, and
            // OnLeaderChanged(before, after) fires only when the index actually changes. The
            // return value tells whether it changed.
            int before = _saveData._currentLeader;
            int after = index;

            bool result = !(before == after);
            _saveData._currentLeader = after;
            _dirtyPcTransform = true;
            if (result)
            {
                OnLeaderChanged?.Invoke(before, after);
            }
            return result;
        }

        /// <summary>
        /// 少なくとも最低1人いれば必ず返す。（１人も残っていなければ-1)
        /// </summary>
        /// <returns></returns>
        private int GetNextLeader()
        {
            // Starts at the slot after the current leader, wrapping over the filled human slots,
            // and asks AutoUpdateLeader in dry-run mode for the first eligible one. Example:
            // leader 2 with three humans gives Repeat(3, 3) = 0. The result is not applied here.
            int i = (int)Mathf.Repeat(_saveData._currentLeader + 1, GetPartyMembersCount());
            return AutoUpdateLeader(i, true);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public int GetLeaderIndex()
        {
            return _saveData._currentLeader;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public HumanEntity GetLeaderHumanEntity(bool considerIronbase = false)
        {
            HumanEntity result;
            // With considerIronbase in the IRONBASE scene, the TARIS_PCID character is always
            // returned. Otherwise an empty leader slot makes AutoUpdateLeader pick an eligible
            // member starting from slot 0, and if the slot is still empty after that, slot 0 is
            // read directly.
            if (considerIronbase && Singleton<MapJumpManager>.Instance.CurrentSceneName == Const.IRONBASE_SCENE)
            {
                result = GetHumanEntity(Const.TARIS_PCID);
            }
            else
            {
                string entityId = _saveData._party[_saveData._currentLeader];
                if (string.IsNullOrEmpty(entityId))
                {
                    AutoUpdateLeader(0, false);
                    entityId = _saveData._party[_saveData._currentLeader];
                    if (string.IsNullOrEmpty(entityId))
                    {
                        entityId = _saveData._party[0]; // just in case
                    }
                }
                result = GetHumanEntity(entityId);
            }
            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public ItemHumanWeaponEntity GetHumanWeaponEntity(string entityId)
        {
            // The first match wins, and a miss throws ArgumentException rather than returning
            // null; the protector and vehicle item lookups below follow the same pattern.
            ItemHumanWeaponEntity entity = null;
            for (int i = 0; i < _saveData._humanWeapons.Count; i++)
            {
                if (_saveData._humanWeapons[i].EntityId == entityId)
                {
                    entity = _saveData._humanWeapons[i];
                    break;
                }
            }
            if (entity == null)
            {
                throw new ArgumentException($"ItemHumanWeaponEntity '{entityId}' not exists.");
            }
            return entity;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public ItemHumanProtectorEntity GetHumanProtectorEntity(string entityId)
        {
            ItemHumanProtectorEntity entity = null;
            for (int i = 0; i < _saveData._humanProtectors.Count; i++)
            {
                if (_saveData._humanProtectors[i].EntityId == entityId)
                {
                    entity = _saveData._humanProtectors[i];
                    break;
                }
            }
            if (entity == null)
            {
                throw new ArgumentException($"ItemHumanProtectorEntity '{entityId}' not exists.");
            }
            return entity;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entity"></param>
        public void AddTemporaryVehicleEntity(VehicleEntity entity)
        {
            // Keeps at most one temporary vehicle per ChassisId. Older entries with the same
            // chassis are removed before the new one is added, walking backward so that RemoveAt
            // doesn't skip an entry.
            for (int i = _temporaryVehicleEntities.Count - 1; i >= 0; i--)
            {
                if (_temporaryVehicleEntities[i].ChassisId == entity.ChassisId)
                {
                    _temporaryVehicleEntities.RemoveAt(i);
                }
            }
            _temporaryVehicleEntities.Add(entity);
        }

        public void AddTemporaryHumanEntity(HumanEntity entity)
        {
            // Same replace-by-key rule, keyed by PcId; JoinHuman(string) removes entries from this
            // list when they join.
            for(int i = _temporaryHumanEntities.Count - 1; i >= 0; i--)
            {
                if (_temporaryHumanEntities[i].PcId == entity.PcId)
                {
                    _temporaryHumanEntities.RemoveAt(i);
                }
            }
            _temporaryHumanEntities.Add(entity);
        }

        public void PutNpcObject(HumanBrain brain)
        {
            // Keyed by the brain's entity id, overwriting any earlier NPC brain for it; JoinHuman
            // later moves the entry to _humanGameObjects.
            _npcGameObjects[brain.GetEntity().EntityId] = brain;
        }

        /// <summary>
        /// 新規車体を加える
        /// </summary>
        /// <param name="entity"></param>
        public void ObtainNewVehicle(VehicleEntity entity)
        {
            // The vehicle becomes owned and bumps "SF_CHASSIS_COUNT". Once the owned count reaches
            // the number of master chassis entries, it unlocks the collection trophy. Adding the
            // same entity twice lists it twice.
            if (_temporaryVehicleEntities.Contains(entity))
            {
                _temporaryVehicleEntities.Remove(entity);
            }
            _saveData._vehicleEntities.Add(entity);
            IncrementFlag("SF_CHASSIS_COUNT");
            if (_saveData._vehicleEntities.Count >= Singleton<MasterManager>.Instance.Chassises.Count)
            {
                UnlockTrophy("MMXR_5IB1WZUZ");
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entityId"></param>
        /// <returns></returns>
        public VehicleEntity GetVehicleEntity(string entityId, bool onlyOwned = false)
        {
            // Owned vehicles are searched first, and the last match wins; with onlyOwned, a miss
            // there throws. Otherwise temporary vehicles are searched next, with the first match
            // winning, and only a miss in both throws.
            VehicleEntity entity = null;
            for (int i = 0; i < _saveData._vehicleEntities.Count; i++)
            {
                if (_saveData._vehicleEntities[i].EntityId == entityId)
                {
                    entity = _saveData._vehicleEntities[i];
                }
            }

            if (entity == null)
            {
                if (onlyOwned)
                {
                    throw new ArgumentException($"VehicleEntity '{entityId}' not owned.");
                }
                else
                {
                    for (int i = 0; i < _temporaryVehicleEntities.Count; i++)
                    {
                        if (_temporaryVehicleEntities[i].EntityId == entityId)
                        {
                            entity = _temporaryVehicleEntities[i];
                            break;
                        }
                    }
                    if (entity == null)
                    {
                        throw new ArgumentException($"VehicleEntity '{entityId}' not exists.");
                    }

                }
            }

            return entity;
        }

        private List<VehicleEntity> _tmpGetAllVehicleEntities = new List<VehicleEntity>(20);
        /// <summary>
        /// includeTemporaries appends temporary vehicles after the owned ones in a reused buffer.
        /// Both paths return a new array.
        /// </summary>
        public VehicleEntity[] GetAllVehicleEntities(bool includeTemporaries = false)
        {
            if (includeTemporaries)
            {
                _tmpGetAllVehicleEntities.Clear();
                _tmpGetAllVehicleEntities.AddRange(_saveData._vehicleEntities);
                _tmpGetAllVehicleEntities.AddRange(_temporaryVehicleEntities);
                return _tmpGetAllVehicleEntities.ToArray();
            }
            else
            {
                return _saveData._vehicleEntities.ToArray();
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public VehicleBrain FindVehicleGameObject(VehicleEntity entity)
        {
            // A null entity throws, but an unspawned vehicle returns null, so callers check for
            // null. This differs from FindHumanGameObject, which throws instead.
            if (entity == null)
            {
                throw new ArgumentNullException("Invalid argument. " + nameof(entity) + " must not null.");
            }
            if (!_vehicleGameObjects.ContainsKey(entity.EntityId))
            {
                return null;
            }
            return _vehicleGameObjects[entity.EntityId];
        }

        /// <summary>
        /// 指定した車が実際に誰の所有物かを返す
        /// </summary>
        /// <returns></returns>		
        public HumanEntity FindVehicleGetOwner(string entityId)
        {
            // Only non-breakaway humans are considered. The owner is the first human whose
            // GetLastVehicle has that id, and null means no human matched.
            HumanEntity result = null;
            HumanEntity[] all = GetAllHumanEntities();
            for (int i = 0; i < all.Length; i++)
            {
                if (all[i].GetLastVehicle() != null && all[i].GetLastVehicle().EntityId == entityId)
                {
                    result = all[i];
                    break;
                }
            }
            return result;
        }


        public ItemVehicleWeaponEntity GetVehicleWeaponEntity(string entityId)
        {
            ItemVehicleWeaponEntity entity = null;
            for (int i = 0; i < _saveData._vehicleWeapons.Count; i++)
            {
                if (_saveData._vehicleWeapons[i].EntityId == entityId)
                {
                    entity = _saveData._vehicleWeapons[i];
                    break;
                }
            }
            if (entity == null)
            {
                throw new ArgumentException($"ItemVehicleWeaponEntity '{entityId}' not exists.");
            }
            return entity;
        }
        public ItemVehicleEngineEntity GetVehicleEngineEntity(string entityId)
        {
            ItemVehicleEngineEntity entity = null;
            for (int i = 0; i < _saveData._vehicleEngines.Count; i++)
            {
                if (_saveData._vehicleEngines[i].EntityId == entityId)
                {
                    entity = _saveData._vehicleEngines[i];
                    break;
                }
            }
            if (entity == null)
            {
                throw new ArgumentException($"ItemVehicleEngineEntity '{entityId}' not exists.");
            }
            return entity;
        }
        public ItemVehicleTraitChipEntity GetVehicleTraitChipEntity(string entityId)
        {
            ItemVehicleTraitChipEntity entity = null;
            for (int i = 0; i < _saveData._vehicleTraitChips.Count; i++)
            {
                if (_saveData._vehicleTraitChips[i].EntityId == entityId)
                {
                    entity = _saveData._vehicleTraitChips[i];
                    break;
                }
            }
            if (entity == null)
            {
                throw new ArgumentException($"ItemVehicleTraitChipEntity '{entityId}' not exists.");
            }
            return entity;
        }

        /// <summary>
        /// Picks the first trait chip of that item id that no vehicle owns, checked through
        /// VehicleEntity.IVehicleOwnership, and returns null if every one is fitted. The count
        /// method below uses the same test.
        /// </summary>
        public ItemVehicleTraitChipEntity GetEquipableTraitChipEntity(string itemId)
        {
            return _saveData._vehicleTraitChips.Where(x => x.ItemId == itemId && ((VehicleEntity.IVehicleOwnership)x).GetOwner() == null).FirstOrDefault();
        }
        public int GetEquipableTraitchipCount(string itemId)
        {
            return _saveData._vehicleTraitChips.Count(x => x.ItemId == itemId && ((VehicleEntity.IVehicleOwnership)x).GetOwner() == null);
        }

        /// <summary>
        /// Returns the live list, not a copy, so changing it changes the save data.
        /// </summary>
        public IReadOnlyList<ItemVehicleWeaponEntity> GetAllVehicleWeaponEntities()
        {
            return _saveData._vehicleWeapons;
        }

        #region Relocation
        /// <summary>
        /// 
        /// </summary>
        public IEnumerator LocateTalisOnly()
        {
            // Clears both brain caches without destroying their objects, then spawns only the
            // TARIS_PCID character at its stored position and rotation. The spawn callback clears
            // the loading flag, and one extra frame is yielded after it.
            _humanGameObjects.Clear();
            _vehicleGameObjects.Clear();
            _dirtyPcTransform = true;

            HumanEntity entity = GetHumanEntity(Const.TARIS_PCID);
            bool loading = true;
            // The spawn reports back through the callback, which can run on a later frame, so the
            // coroutine polls the loading flag it clears.
            AssetUtils.InstantiateHumanCharacterAsset(entity, (HumanBrain brain) =>
            {
                _humanGameObjects.Add(entity.EntityId, brain);
                _dirtyPcTransform = true;
                brain.Movement.ResetTransform(entity.LastPosition, Quaternion.Euler(entity.LastRotation));
                // IdentifiedObject is added if the prefab lacks one and then registered with the
                // entity id; every spawn path in this region does the same.
                IdentifiedObject io = brain.GetComponent<IdentifiedObject>();
                if (io == null)
                {
                    io = brain.gameObject.AddComponent<IdentifiedObject>();
                }
                io.Register(entity.EntityId);
                loading = false;
            });

            yield return new WaitWhile(() => loading);
            yield return null;
        }

        /// <summary>
        /// パーティーメンバーのキャラクターを配置し直す
        /// </summary>
        /// <param name="completed"></param>
        public IEnumerator RelocatePartyMembers(UnityAction completed)
        {
            // Destroys every cached human brain first, then spawns each party slot in order,
            // waiting for each spawn before starting the next. A member whose LastSceneName
            // differs from the current scene is placed at (0, 10000, 0) instead of its saved
            // position. completed runs after all four slots.
            _humanGameObjects.Values.ToList().ForEach(x =>
            {
                if(x != null)
                {
                    Destroy(x.gameObject);
                }
            });
            _humanGameObjects.Clear();
            _dirtyPcTransform = true;

            for (int i = 0; i < MAX_PARTY_MEMBERS; i++)
            {
                HumanEntity entity = GetPartyMenber(i);
                if (entity != null && !string.IsNullOrEmpty(entity.EntityId))
                {
                    bool loading = true;
                    AssetUtils.InstantiateHumanCharacterAsset(entity, (HumanBrain brain) =>
                    {
                        _humanGameObjects.Add(entity.EntityId, brain);
                        if (brain.GetEntity().LastSceneName != Singleton<MapJumpManager>.Instance.CurrentSceneName)
                        {
                            brain.Movement.ResetTransform(new Vector3(0.0f, 10000.0f, 0.0f), Quaternion.Euler(entity.LastRotation));
                        }
                        else
                        {
                            brain.Movement.ResetTransform(entity.LastPosition, Quaternion.Euler(entity.LastRotation));
                        }

                        IdentifiedObject io = brain.GetComponent<IdentifiedObject>();
                        if (io == null)
                        {
                            io = brain.gameObject.AddComponent<IdentifiedObject>();
                        }
                        io.Register(entity.EntityId);
                        loading = false;
                    });
                    yield return new WaitWhile(() => loading);
                }
                // One frame is yielded per slot, whether or not the slot was filled.
                yield return null;
            }

            completed?.Invoke();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="completed"></param>
        /// <returns></returns>
        public IEnumerator RelocateVehicles(UnityAction completed)
        {
            // Same teardown as for humans. Then only owned vehicles whose LastSceneName is the
            // current scene are spawned, one at a time, through InstantiateVehicle.
            _vehicleGameObjects.Values.ToList().ForEach(x =>
            {
                if(x != null)
                {
                    Destroy(x.gameObject);
                }
            });
            _vehicleGameObjects.Clear();
            _dirtyPcTransform = true;

            foreach (VehicleEntity entity in _saveData._vehicleEntities)
            {
                if (entity.LastSceneName == Singleton<MapJumpManager>.Instance.CurrentSceneName)
                {
                    bool loading = true;
                    InstantiateVehicle(entity, (VehicleBrain brain) =>
                      {
                          loading = false;
                      });
                    yield return new WaitWhile(() => loading);
                }
                yield return null;
            }
            completed?.Invoke();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entity"></param>
        public void InstantiateVehicle(VehicleEntity entity, UnityAction<VehicleBrain> completed)
        {
            // Searches for a free spot near the saved position, using the saved yaw and a random
            // angle from 0 to 360, so the exact spot can vary between spawns.
            Utils.FindSafePositionForVehicle(out Vector3 safePosition, out Quaternion safeRotation, entity.LastPosition, entity.LastRotation.y, 0.0f, 1.0f, UnityEngine.Random.Range(0.0f, 360.0f));
            InstantiateVehicle(entity, safePosition, safeRotation, completed);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="entity"></param>
        public void InstantiateVehicle(VehicleEntity entity, Vector3 position, Quaternion rotation, UnityAction<VehicleBrain> completed)
        {
            // LastSceneName is set before the spawn finishes, so the vehicle already counts as
            // belonging to this scene while spawning.
            entity.LastSceneName = Singleton<MapJumpManager>.Instance.CurrentSceneName;

            // Registration, placement and AI setup all happen in the callback, with the object on
            // the "Characters" layer.
            AssetUtils.InstantiateVehicleAsset(entity, (VehicleBrain brain) =>
            {
                _vehicleGameObjects.Add(entity.EntityId, brain);
                _dirtyPcTransform = true;

                IdentifiedObject io = brain.GetComponent<IdentifiedObject>();
                if (io == null)
                {
                    io = brain.gameObject.AddComponent<IdentifiedObject>();
                }
                io.Register(entity.EntityId);
                // The transform is reset and both velocities are zeroed before the AI is
                // initialized and completed is called, so the vehicle starts at rest where it was
                // placed.
                brain.Movement.ResetTransform(position, rotation);
                Rigidbody rigidbody = brain.GetComponent<Rigidbody>();
                rigidbody.velocity = Vector3.zero;
                rigidbody.angularVelocity = Vector3.zero;
                // Its AI input starts here, on the field, once it holds its entity and place.
                brain.GetComponent<VehicleAiInput>().Initialize();
                completed?.Invoke(brain);

            }, LayerMask.NameToLayer("Characters"));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public IEnumerator RelocateAll()
        {
            // Chooses by the saved LastSceneName, not the current scene. In IRONBASE only the
            // TARIS_PCID character is placed; elsewhere the party is placed first and the vehicles
            // second.
            if (LastSceneName == Const.IRONBASE_SCENE)
            {
                yield return LocateTalisOnly();
            }
            else
            {
                yield return RelocatePartyMembers(null);
                yield return RelocateVehicles(null);
            }
        }
        #endregion
        /// <summary>
        /// 
        /// </summary>
        public int AutoUpdateLeader(int prior = -1, bool dryRun = false)
        {
            // Returns the chosen party index or -1, and applies it through SetLeader unless dryRun
            // is set or the index is unchanged. In the IRONBASE scene it always returns -1 and
            // changes nothing.
            if (Singleton<MapJumpManager>.Instance.CurrentSceneName == Const.IRONBASE_SCENE)
            {
                return -1;
            }

            // 戦闘中でなく乗車中の生存者がいる場合は、乗車中の生存者を優先して新リーダーにする
            IReadOnlyList<HumanEntity> activeMembers = GetAllPartyMembers();
            // A rider is a living human party member, dog excluded, who is currently riding.
            bool hasRider = false;
            for (int i = 0; i < activeMembers.Count; i++)
            {
                if (activeMembers[i].IsRiding && activeMembers[i].Hp > 0)
                {
                    hasRider = true;
                    break;
                }
            }
            int changeLeader = -1;
            // With no rider, or during war, any living member qualifies. prior wins if alive;
            // otherwise slots are scanned from prior, or from the current leader, with wraparound.
            // Example: [A dead, B, C], leader 0, prior -1 scans 0, then 1, and picks 1.
            if (!hasRider || BattleManager.IsInWar)
            {
                if (prior >= 0 && GetPartyMenber(prior) != null && GetPartyMenber(prior).Hp > 0)
                {
                    changeLeader = prior;
                }
                else
                {
                    int partyCount = GetPartyMembersCount();
                    for (int i = 0; i < partyCount; i++)
                    {
                        int index = (int)Mathf.Repeat((prior >= 0 ? prior : _saveData._currentLeader) + i, partyCount);
                        HumanEntity pe = GetPartyMenber(index);
                        if (pe != null && pe.Hp > 0)
                        {
                            changeLeader = index;
                            break;
                        }
                    }
                }
            }
            else
            {
                // Outside war, when a rider is present, only living riders qualify, so a member on
                // foot is never chosen while someone drives.
                if (prior >= 0 && GetPartyMenber(prior).Hp > 0 && GetPartyMenber(prior).IsRiding)
                {
                    changeLeader = prior;
                }
                else
                {
                    int partyCount = GetPartyMembersCount();
                    for (int i = 0; i < partyCount; i++)
                    {
                        int index = (int)Mathf.Repeat((prior >= 0 ? prior : _saveData._currentLeader) + i, partyCount);
                        HumanEntity pe = GetPartyMenber(index);
                        if (pe != null && pe.IsRiding && pe.Hp > 0)
                        {
                            changeLeader = index;
                            break;
                        }
                    }
                }
            }
            if (!dryRun && changeLeader >= 0 && _saveData._currentLeader != changeLeader)
            {
                SetLeader(changeLeader);
            }
            return changeLeader;
        }

        /// <summary>
        /// フィールドクエストを有効にする
        /// </summary>
        /// <param name="questId"></param>
        public void ActivateQuest(string questId, bool active)
        {
            // Adds or removes only when the state actually changes, and marks QuestMarkerManager
            // dirty only then.
            if (active)
            {
                if (!_saveData._activeQuestIds.Contains(questId))
                {
                    _saveData._activeQuestIds.Add(questId);
                    Singleton<QuestMarkerManager>.Instance.SetDirty();
                }
            }
            else
            {
                if (_saveData._activeQuestIds.Contains(questId))
                {
                    _saveData._activeQuestIds.Remove(questId);
                    Singleton<QuestMarkerManager>.Instance.SetDirty();
                }
            }
        }
        public bool IsActiveQuest(string questId)
        {
            return _saveData._activeQuestIds.Contains(questId);
        }
        #region Inventory
        /// <summary>
        /// 
        /// </summary>
        public ItemEntityBase AddItemIntoInventory(ItemEntityBase item)
        {
            // Routes the item into its inventory list by runtime type, updates the owned-count
            // cache, records the ItemId as known, and returns the same item. An unknown type
            // throws NotImplementedException before anything is stored.
            bool alreadyItemDataAdded = false;
            if (item is ItemHumanWeaponEntity)
            {
                _saveData._humanWeapons.Add((ItemHumanWeaponEntity)item);
            }
            else if (item is ItemHumanProtectorEntity)
            {
                _saveData._humanProtectors.Add((ItemHumanProtectorEntity)item);
            }
            else if (item is ItemHumanOtherEntity)
            {
                // Scrap is merged, not listed: the first stored stack with the same ItemId gains
                // this item's weight, and the new entity itself is stored only when no stack
                // exists. Scrap never goes through AddItemCount.
                if (item is ItemScrapEntity)
                {
                    alreadyItemDataAdded = true;
                    ItemEntityBase[] storedScraps = _saveData._humanItems.Where(x => x.ItemId == item.ItemId).ToArray();
                    if (storedScraps.Length == 0)
                    {
                        _saveData._humanItems.Add((ItemHumanOtherEntity)item);
                    }
                    else
                    {
                        // An exception from IncreaseWeight is swallowed, leaving the stored
                        // stack's weight as it was; the flag total below is still increased.
                        try
                        {
                            ((ItemScrapEntity)storedScraps[0]).IncreaseWeight(((ItemScrapEntity)item).Weight);
                        }
                        catch (Exception)
                        {
                            // 古い仕様で作ったセーブファイルのスクラップ数が現在の1スロット扱いしている場合の例外回避
                        }
                    }

                    // スクラップを獲得/消費した際、SFを操作し、総数を保持しておく。
                    string key = "SF_SCRAP_COUNT";
                    // The running total lives in a flag as thousandths. Example: a flag of 2500
                    // reads as 2.5; adding a weight of 1.25 gives 3.75, which is stored back as
                    // 3750.
                    float change = GetFloatFlag(key)
                                 + ((ItemScrapEntity)item).Weight;
                    SetFloatFlag(key, change);

                    LikeabilityUtils.UpdateLikeability("PC009");
                }
                else
                {
                    // Three specific item ids also bump a counter flag and call LikeabilityUtils
                    // for "PC009" before the item is listed.
                    if (item.ItemId == Const.HOID_NEPH_MATERIAL
                     || item.ItemId == Const.HOID_NEPH_ELEMENT
                     || item.ItemId == Const.HOID_NEPH_NUCLEUS)
                    {
                        IncrementFlag("SF_NEFUTEKU_COUNT");
                        LikeabilityUtils.UpdateLikeability("PC009");
                    }
                    _saveData._humanItems.Add((ItemHumanOtherEntity)item);
                }
            }
            else if (item is ItemVehicleWeaponEntity)
            {
                _saveData._vehicleWeapons.Add((ItemVehicleWeaponEntity)item);
            }
            else if (item is ItemVehicleEngineEntity)
            {
                _saveData._vehicleEngines.Add((ItemVehicleEngineEntity)item);
            }
            else if (item is ItemVehicleTraitChipEntity)
            {
                _saveData._vehicleTraitChips.Add((ItemVehicleTraitChipEntity)item);
            }
            else
            {
                throw new NotImplementedException(item.GetType().FullName);
            }

            // Non-scrap items add one to their id's count here, while scrap already took its own
            // path without counting.
            if (!alreadyItemDataAdded)
            {
                AddItemCount(item);
            }
            // The first-ever pickup of an ItemId adds it to the known set. For a human other item,
            // the master CustomFlag, if one is named, is set to 1 only while it is still 0.
            if (!IsKnownItem(item.ItemId))
            {
                _saveData._knownItemIdSet.Add(item.ItemId);
                if (item is ItemHumanOtherEntity)
                {
                    string flag = ((ItemHumanOtherEntity)item).MasterData.CustomFlag;
                    if (!string.IsNullOrEmpty(flag) && GetIntegerFlag(flag) == 0)
                    {
                        SetFlag(flag, 1);
                    }
                }
            }
            return item;
        }

        /// <summary>
        /// 一度でも取得したことのあるアイテムであるか否かを返す
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public bool IsKnownItem(string itemId)
        {
            // List.Contains makes this a linear search over every ItemId ever obtained.
            return _saveData._knownItemIdSet.Contains(itemId);
        }

        /// <summary>
        /// 
        /// </summary>
        public void AddItemsIntoInventory(params ItemEntityBase[] items)
        {
            // Adds in array order; an unknown type throws partway, and items before it stay added.
            for (int i = 0; i < items.Length; i++)
            {
                AddItemIntoInventory(items[i]);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="item"></param>
        public void RemoveItemFromInventory(ItemEntityBase item)
        {
            // Removes by reference from the list that matches the runtime type. List.Remove
            // ignores an item that isn't there, but the count below is still decremented, and
            // RemoveItemCount throws when the id has no count.
            if (item is ItemHumanWeaponEntity)
            {
                _saveData._humanWeapons.Remove((ItemHumanWeaponEntity)item);
            }
            else if (item is ItemHumanProtectorEntity)
            {
                _saveData._humanProtectors.Remove((ItemHumanProtectorEntity)item);
            }
            else if (item is ItemHumanOtherEntity)
            {
                _saveData._humanItems.Remove((ItemHumanOtherEntity)item);
            }
            else if (item is ItemVehicleWeaponEntity)
            {
                _saveData._vehicleWeapons.Remove((ItemVehicleWeaponEntity)item);
            }
            else if (item is ItemVehicleEngineEntity)
            {
                _saveData._vehicleEngines.Remove((ItemVehicleEngineEntity)item);
            }
            else if (item is ItemVehicleTraitChipEntity)
            {
                _saveData._vehicleTraitChips.Remove((ItemVehicleTraitChipEntity)item);
            }
            else
            {
                throw new NotImplementedException(item.GetType().FullName);
            }

            // Scrap is counted only when it was loaded from a save, so an uncounted scrap stack
            // is skipped here.
            if (!(item is ItemScrapEntity) || _itemsOwned.ContainsKey(item.ItemId))
            {
                RemoveItemCount(item);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="weight"></param>
        public void SubScrapInventory(string itemId, float weight)
        {
            // Only the first scrap stack with that ItemId is touched, and it is removed once
            // DecreaseWeight returns true. If there is no stack, nothing happens.
            ItemEntityBase[] storedScraps = _saveData._humanItems.Where(x => x.ItemId == itemId).ToArray();
            if (storedScraps.Length != 0)
            {
                ItemEntityBase item = storedScraps[0];
                if (((ItemScrapEntity)item).DecreaseWeight(weight))
                {
                    RemoveItemFromInventory(item);
                }
            }
        }

        /// <summary>
        /// GenericsによるInventory指定。InventoryにインスタンスIDの昇順に並べられた状態で取得する
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public IReadOnlyList<ItemEntityBase> GetInventoryItems<T>() where T : ItemEntityBase
        {
            // Matches the exact type only and returns the live list. Any other T, including a
            // subclass such as ItemScrapEntity, logs an error and returns null.
            if (typeof(T) == typeof(ItemHumanWeaponEntity))
            {
                return _saveData._humanWeapons;
            }
            if (typeof(T) == typeof(ItemHumanProtectorEntity))
            {
                return _saveData._humanProtectors;
            }
            if (typeof(T) == typeof(ItemHumanOtherEntity))
            {
                return _saveData._humanItems;
            }
            if (typeof(T) == typeof(ItemVehicleWeaponEntity))
            {
                return _saveData._vehicleWeapons;
            }
            if (typeof(T) == typeof(ItemVehicleEngineEntity))
            {
                return _saveData._vehicleEngines;
            }
            if (typeof(T) == typeof(ItemVehicleTraitChipEntity))
            {
                return _saveData._vehicleTraitChips;
            }

            Debug.LogError("Invalid generic class.");
            return null;
        }

        /// <summary>
        /// ItemIdで引き、全Inventoryから該当するアイテムを取得する
        /// </summary>
        public IReadOnlyList<ItemEntityBase> GetInventoryItems(string itemId)
        {
            // Builds a new list across all six inventories, in the order weapons, protectors,
            // other items, vehicle weapons, engines and trait chips.
            List<ItemEntityBase> items = new List<ItemEntityBase>();
            items.AddRange(_saveData._humanWeapons.Where(x => x.ItemId == itemId));
            items.AddRange(_saveData._humanProtectors.Where(x => x.ItemId == itemId));
            items.AddRange(_saveData._humanItems.Where(x => x.ItemId == itemId));
            items.AddRange(_saveData._vehicleWeapons.Where(x => x.ItemId == itemId));
            items.AddRange(_saveData._vehicleEngines.Where(x => x.ItemId == itemId));
            items.AddRange(_saveData._vehicleTraitChips.Where(x => x.ItemId == itemId));

            return items;
        }


        /// <summary>
        /// Keeps every stored count at 1 or more: a new id starts at 1 and an existing one is
        /// incremented. A stored 0 is treated as corruption and throws.
        /// </summary>
        internal void AddItemCount(ItemEntityBase item)
        {
            if (_itemsOwned == null)
            {
                return;
            }
            if (!_itemsOwned.ContainsKey(item.ItemId))
            {
                _itemsOwned.Add(item.ItemId, 1);
            }
            else
            {
                int count = _itemsOwned[item.ItemId];
                if (count == 0)
                {
                    throw new InvalidProgramException($"Malfunction value. _itemsOwned value must not 0. itemId='{count}'");
                }
                _itemsOwned[item.ItemId] = count + 1;
            }
        }

        /// <summary>
        /// An absent id throws. A count of 1 removes the key rather than storing 0, which matches
        /// the rule AddItemCount checks; the c != 0 test only guards against a stored 0.
        /// </summary>
        internal void RemoveItemCount(ItemEntityBase item)
        {
            if (!_itemsOwned.ContainsKey(item.ItemId))
            {
                throw new NotImplementedException(item.GetType().FullName);
            }

            int c = 0;
            _itemsOwned.TryGetValue(item.ItemId, out c);
            if (c != 0)
            {
                if (c == 1)
                {
                    _itemsOwned.Remove(item.ItemId);
                }
                else
                {
                    _itemsOwned[item.ItemId] = c - 1;
                }
            }
        }

        /// <summary>
        /// アイテムの所持数キャッシュを初期化する
        /// </summary>
        internal void InitItemCount()
        {
            // Counts every list entry, scrap stacks included as one each. _itemsOwned must be
            // empty first, as PostInitializeSaveData ensures, or every count doubles.
            List<ItemEntityBase> items = new List<ItemEntityBase>();
            items.AddRange(GetInventoryItems<ItemHumanWeaponEntity>());
            items.AddRange(GetInventoryItems<ItemHumanProtectorEntity>());
            items.AddRange(GetInventoryItems<ItemHumanOtherEntity>());
            items.AddRange(GetInventoryItems<ItemVehicleWeaponEntity>());
            items.AddRange(GetInventoryItems<ItemVehicleEngineEntity>());
            items.AddRange(GetInventoryItems<ItemVehicleTraitChipEntity>());
            foreach (ItemEntityBase item in items)
            {
                AddItemCount(item);
            }
        }

        /// <summary>
        /// 取得済みのアイテムの所持数を取得する
        /// (スクラップは重量を返す)
        /// </summary>
        public float GetItemCount(string itemId)
        {
            // Scrap ids return the first stack's weight, or 0 if there is none. Other ids return
            // the cached count and throw ArgumentException when not owned; HasItem is the test
            // that does not throw.
            float itemCount = 0f;
            if (itemId == "HOID_IRON_SCRAP" || itemId == "HOID_HIGHTECH_SCRAP")
            {
                ItemEntityBase[] storedScraps = _saveData._humanItems.Where(x => x.ItemId == itemId).ToArray();
                if (storedScraps.Length == 0)
                {
                    return 0.0f;
                }

                itemCount = ((ItemScrapEntity)storedScraps[0]).Weight;
            }
            else
            {
                if (!_itemsOwned.ContainsKey(itemId))
                {
                    throw new ArgumentException("Trying to get the number of items not own. itemId='{0}'", itemId);
                }
                else
                {
                    if (_itemsOwned[itemId] == 0)
                    {
                        throw new InvalidProgramException(itemId);
                    }
                    itemCount = _itemsOwned[itemId];
                }
            }

            return itemCount;
        }

        /// <summary>
        /// True exactly when _itemsOwned holds the id, which under its rule means a count of 1 or
        /// more.
        /// </summary>
        public bool HasItem(string ItemId)
        {
            if (!_itemsOwned.ContainsKey(ItemId))
            {
                return false;
            }
            return true;
        }
        #endregion

        #region Money
        /// <summary>
        /// 
        /// </summary>
        /// <param name="gold"></param>
        public void AddGold(int gold)
        {
            // Adds any amount, negatives included. "SF_ACHIEVEMENT_MAX_GOLD" records the largest
            // single positive gain, not the balance.
            _saveData._gold += gold;
            if (gold > 0 && gold > GetIntegerFlag("SF_ACHIEVEMENT_MAX_GOLD"))
            {
                SetFlag("SF_ACHIEVEMENT_MAX_GOLD", gold);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="gold"></param>
        public void PayGold(int gold)
        {
            // Refuses to spend more than is held, so spending through PayGold never takes a
            // non-negative balance below zero.
            if (gold > _saveData._gold)
            {
                throw new ArgumentException(string.Format("gold:{0} is greater than _saveData._gold:{1}.", gold, _saveData._gold));
            }
            _saveData._gold -= gold;
        }
        #endregion

        #region Exp
        /// <summary>
        /// パーティーメンバー（または全探索者）にExpを加算する
        /// </summary>
        public void AddExp(int exp, bool includeDead = false, bool includeNotBattleMember = false)
        {
            // By default, every living party member, dog included, gets exp.
            // includeNotBattleMember switches to the non-breakaway roster, and includeDead lifts
            // the HP > 0 filter. The two achievement flags track the largest single award and the
            // running total; the total grows even when nobody received the exp.
            IReadOnlyList<HumanEntity> all;
            if (includeNotBattleMember)
            {
                all = GetAllHumanEntities();
            }
            else
            {
                all = GetAllPartyMembers(true);
            }

            foreach (var member in all)
            {
                if (includeDead || member.Hp > 0)
                {
                    member.AddExp(exp);
                }
            }

            if (exp > 0 && exp > GetIntegerFlag("SF_ACHIEVEMENT_MAX_EXP"))
            {
                SetFlag("SF_ACHIEVEMENT_MAX_EXP", exp);
            }
            var sumExp = GetIntegerFlag("SF_ACHIEVEMENT_TOTAL_EXP");
            sumExp += exp;
            SetFlag("SF_ACHIEVEMENT_TOTAL_EXP", sumExp);
        }
        #endregion

        /// <summary>
        /// 現在所持中の鉄くずの重量の総和を取得する
        /// </summary>
        public float GetAllIronScrapWeight()
        {
            return GetItemCount("HOID_IRON_SCRAP");
        }

        /// <summary>
        /// 現在所持中の最先端の回路の重量の総和を取得する
        /// </summary>
        public float GetAllHighTechScrapWeight()
        {
            return GetItemCount("HOID_HIGHTECH_SCRAP");
        }

        /// <summary>
        /// 指定した重量の鉄くずを消費する
        /// </summary>
        public void PayIronScrap(float weight)
        {
            SubScrapInventory("HOID_IRON_SCRAP", weight);
        }

        /// <summary>
        /// 指定した重量の最先端の回路を消費する
        /// </summary>
        public void PayHighTechScrap(float weight)
        {
            SubScrapInventory("HOID_HIGHTECH_SCRAP", weight);
        }

        /// <summary>
        /// Start value, minus a fixed amount per wanted kill and per destroyed spawner still
        /// recorded, plus the event bonus, clamped to 0..99. Example with start 90, 2 per kill and
        /// 30 over 10 spawners: 3 kills, 4 spawners and a bonus of 5 give 90 - 6 - 12 + 5 = 77.
        /// Spawners leave the count when their respawn time passes, which raises the meter again.
        /// </summary>
        public float GetDeathMeter()
        {
            float _deathmeterValue = Const.Get("DEATHMETER_INITIAL_VALUE");

            float _bonusByGekihaWanted = GetIntegerFlag("SF_RECORD_GEKIHA_WANTED") * Const.Get("DEATHMETER_BONUS_PER_WANTED");
            float _bonusBySpawners = _saveData._spawnerDestroyed.Count * (Const.Get("DEATHMETER_BONUS_SPAWNERS_TOTAL") / Const.Get("DEATHMETER_BONUS_SPAWNERS_COUNT"));
            float _bonusByEvent = _saveData._deathMeterEventBonus;

            return Mathf.Clamp(_deathmeterValue
                               - _bonusByGekihaWanted
                               - _bonusBySpawners
                               + _bonusByEvent, 0.0f, 99.0f);
        }

        /// <summary>
        /// デスメーターのイベント加算値を変化させます
        /// </summary>
        /// <param name="fluctuations">変化値</param>
        /// <returns>変更後のイベント加算値</returns>
        public float FluctuateDeathMeter(float fluctuations)
        {
            // Returns the new bonus without clamping; the 0..99 clamp applies only to
            // GetDeathMeter's result.
            return _saveData._deathMeterEventBonus += fluctuations;
        }

        /// <summary>
        /// 敵パラメータに乗算する値
        /// </summary>
        public float AdjustEnemyParamByDeathMeter
        {
            get
            {
                // Maps a meter of 0..99 onto 0.9..0.999 as (100 - (100 - m) / 10) / 100. Example:
                // 82 gives (100 - 1.8) / 100 = 0.982, and 0 gives 0.9.
                return (100.0f - (100.0f - GetDeathMeter()) / 10.0f) / 100.0f;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="speed"></param>
        public void ConfigMessageSpeed(int speed)
        {
            // Same 0..4 range that LettersPerSecond enforces, but here a bad value throws instead
            // of being reset.
            if (speed < 0 || 4 < speed)
            {
                throw new ArgumentException("Invalued arugment. 'speed' must greater equal 0 and less than 5. value=" + speed);
            }
            _saveData._config_messageSpeed = speed;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="difficulty"></param>
        public void ConfigDifficulty(SaveData.Difficulty difficulty)
        {
            // Not validated, so any Difficulty value can be stored, including those outside 0..4.
            _saveData._config_difficulty = difficulty;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="flag"></param>
        public void ConfigSurvivalMode(bool flag)
        {
            _saveData._config_survivalModeFlag = flag;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="flag"></param>
        public void ConfigVisualFlag(bool flag)
        {
            _saveData._config_visualFlag = flag;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="flag"></param>
        public void ConfigReverseCameraYAxisFlag(bool flag)
        {
            // These system-setting methods write the live object only, and IsSystemSaveDataChange
            // reports the change until it is called with reset.
            _systemSaveData._config_reverseCameraYAxisFlag = flag;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="flag"></param>
        public void ConfigReverseCameraXAxisFlag(bool flag)
        {
            _systemSaveData._config_reverseCameraXAxisFlag = flag;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="resolution"></param>
        public void ConfigResolution(SystemSaveData.Resolution resolution)
        {
            // Each level maps to a fixed fullscreen size. The value is stored even when no case
            // matches, and then the screen is left as it was.
            _systemSaveData._config_resolution = resolution;
            switch (_systemSaveData._config_resolution)
            {
                case SystemSaveData.Resolution.VERY_LOW:
                    Screen.SetResolution(854, 480, true);
                    break;
                case SystemSaveData.Resolution.LOW:
                    Screen.SetResolution(1280, 720, true);
                    break;
                case SystemSaveData.Resolution.NORMAL:
                    Screen.SetResolution(1920, 1080, true);
                    break;
                case SystemSaveData.Resolution.HIGH:
                    Screen.SetResolution(2560, 1440, true);
                    break;
                case SystemSaveData.Resolution.ULTRA:
                    Screen.SetResolution(3840, 2160, true);
                    break;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="brightness"></param>
        public void ConfigBrightness(int brightness)
        {
            _systemSaveData._config_brightness = brightness;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="volume"></param>
        public void ConfigBgmVolume(float volume)
        {
            // Each volume setter applies its RTPC immediately as well as storing the value.
            _systemSaveData._config_bgmVolume = volume;
            AkSoundEngine.SetRTPCValue("Volume_BGM", _systemSaveData._config_bgmVolume);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="volume"></param>
        public void ConfigSeVolume(float volume)
        {
            _systemSaveData._config_seVolume = volume;
            AkSoundEngine.SetRTPCValue("Volume_SE", _systemSaveData._config_seVolume);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="volume"></param>
        public void ConfigVoiceVolume(float volume)
        {
            _systemSaveData._config_voiceVolume = volume;
            AkSoundEngine.SetRTPCValue("Volume_VOICE", _systemSaveData._config_voiceVolume);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="language"></param>
        public void ConfigLanguage(Language language)
        {
            // Only stored; nothing in this class reapplies the language.
            _systemSaveData._config_language = language;

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="duration"></param>
        public void ActivateTekiyoseChaff(float duration)
        {
            // End time = raw clock + duration. A second activation replaces the end time rather
            // than adding to it. Example: at clock 1000 with duration 300 the chaff ends at 1300;
            // activating 200 at clock 1100 also ends it at 1300.
            _saveData._tekiyoseChaff = (float)_saveData._currentTime + duration;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public float GetTekiyoseChaffCoefficient()
        {
            // The constant applies while the raw clock is strictly before the end time; from that
            // point on the result is 1.0.
            if (_saveData._currentTime < _saveData._tekiyoseChaff)
            {
                return Const.Get("TEKIYOSE_CHAFF_COEFFICIENT");
            }
            return 1.0f;
        }

        /// <summary>
        /// 
        /// </summary>
        public void ActivateTekiyokeChaff(float duration)
        {
            _saveData._tekiyokeChaff = (float)_saveData._currentTime + duration;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public float GetTekiyokeChaffCoefficient()
        {
            if (_saveData._currentTime < _saveData._tekiyokeChaff)
            {
                return Const.Get("TEKIYOKE_CHAFF_COEFFICIENT");
            }
            return 1.0f;
        }

        /// <summary>
        /// 敵寄チャフと敵除チャフの乗算値
        /// </summary>
        public float ChaffCoefficient
        {
            // With neither chaff active this is 1.0; with both active it is the product of the two
            // constants.
            get { return GetTekiyoseChaffCoefficient() * GetTekiyokeChaffCoefficient(); }
        }

        /// <summary>
        /// 
        /// </summary>
        public void Exterminated()
        {
            // In-game time is frozen before the sequence starts, and ExterminatedStage resumes it
            // at the end.
            TimeManager.InGameTime.Pause();
            StartCoroutine(ExterminatedStage());
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        IEnumerator ExterminatedStage()
        {
            // Steps run in order: flag, game-over sound, wait for "Decide", fade to black, evac
            // message, time penalty, recovery, then a map jump. The wait on the button has no
            // timeout.
            SetFlag("SF_Z_EVENT_0010_ZENMETSU", 1);

            AkSoundEngine.PostEvent("GameOver", CamController.Instance.Camera.gameObject);
            yield return new WaitUntil(() => Input.GetButtonDown("Decide"));

            FadeSystem.Instance.SwitchMode(FadeSystem.Mode.NON_OVERLAY);
            yield return FadeSystem.Instance.FadeOut(3.0f, Color.black);

            bool evacMessageDone = false;
            SystemScriptManager.Instance.EvacMessage(() =>
                {
                    evacMessageDone = true;
                });

            yield return new WaitUntil(() => evacMessageDone);
            FadeSystem.Instance.SwitchMode(FadeSystem.Mode.OVERLAY);

            // The penalty adds LOSE_TIME_BY_EXTERMINATED in-game hours to the raw clock.
            _saveData._currentTime += (SecondsInHour * Const.Get("LOSE_TIME_BY_EXTERMINATED"));

            // Normal mode restores everything through Inn. Survival mode restores humans only, and
            // Inn then skips anyone at 0 HP, so the TARIS_PCID character is lifted to 1 HP
            // afterward.
            if (!SurvivalModeFlag)
            {
                Inn(true, true, true, true, true);
            }
            else
            {
                // サバイバルモードでは車両の修理・補給・洗車を行わない
                Inn(true, true, false, false, false);
                HumanEntity player = GetHumanEntity(Const.TARIS_PCID);
                if (player.Hp == 0)
                {
                    player.Hp = 1;
                }
            }

            // A positive IRONBASE_RELATION flag sends the party to that scene at point "IB_0099".
            // Otherwise everyone dismounts and the vehicles are moved before the jump to "OP".
            if (GetIntegerFlag(Const.IRONBASE_RELATION) > 0)
            {
                Singleton<MapJumpManager>.Instance.Jump(Const.IRONBASE_SCENE, "IB_0099", () =>
                {
                    AkSoundEngine.PostEvent("GameReturn", CamController.Instance.Camera.gameObject);
                }, false);
            }
            else
            {
                foreach (HumanEntity he in _saveData._humanEntities)
                {
                    if (he.IsRiding)
                    {
                        he.OutVehicle();
                    }
                }

                // Before "F_OP_EXIT" is set, a vehicle is moved back to a fixed spot in "OP" only
                // when exactly one is owned; with two or more, nothing moves.
                if (GetIntegerFlag("F_OP_EXIT") == 0)
                {
                    // OP未脱出時は、所持している車をOPの初期位置に戻す
                    if (_saveData._vehicleEntities.Count == 1)
                    {
                        VehicleEntity entity = _saveData._vehicleEntities[0];
                        VehicleBrain vb = FindVehicleGameObject(entity);
                        if (vb != null)
                        {
                            // StopUpdateLastPosition is called on the spawned vehicle before its
                            // stored position and rotation are overwritten below.
                            vb.StopUpdateLastPosition();
                        }
                        entity.LastSceneName = "OP";
                        entity.LastPosition = new Vector3(-94.58f, 0.5f, 21.69f);
                        entity.LastRotation = new Vector3(0, 135.02f, 0);
                    }
                }
                else
                {
                    // After the OP exit, up to three owned vehicles are parked at fixed points in
                    // "Z01", one per index from 0 to 2; any further vehicles keep their stored
                    // place.
                    for (int i = 0; i < MAX_PARTY_HUMANS && i < _saveData._vehicleEntities.Count; i++)
                    {
                        VehicleEntity entity = _saveData._vehicleEntities[i];
                        VehicleBrain brain = FindVehicleGameObject(entity);
                        if (brain != null)
                        {
                            brain.StopUpdateLastPosition();
                        }

                        entity.LastSceneName = "Z01";
                        switch (i)
                        {
                            case 0:
                                entity.LastPosition = new Vector3(495.91f, 12.81035f, 1225.058f);
                                entity.LastRotation = new Vector3(359.4026f, 170.3246f, 357.9761f);
                                break;
                            case 1:
                                entity.LastPosition = new Vector3(487.966f, 12.74376f, 1227.362f);
                                entity.LastRotation = new Vector3(357.0941f, 176.0348f, 2.14468f);
                                break;
                            case 2:
                                entity.LastPosition = new Vector3(503.2967f, 14.21382f, 1229.735f);
                                entity.LastRotation = new Vector3(3.601032f, 173.3658f, 341.6504f);
                                break;
                        }
                    }
                }
                Singleton<MapJumpManager>.Instance.Jump("OP", "OP_0099", () =>
                {
                    AkSoundEngine.PostEvent("GameReturn", CamController.Instance.Camera.gameObject);
                }, false);
            }

            // In-game time resumes as soon as the Jump call returns.
            TimeManager.InGameTime.Resume();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="humanHp"></param>
        /// <param name="humanSkill"></param>
        /// <param name="vehicleDamage"></param>
        /// <param name="vehicleBullet"></param>
        /// <param name="vehicleWash"></param>
        public void Inn(bool humanHp, bool humanSkill, bool vehicleDamage, bool vehicleBullet, bool vehicleWash)
        {
            // 宿泊効果
            foreach (HumanEntity he in _saveData._humanEntities)
            {
                // In survival mode, humans at exactly 0 HP are skipped entirely and get neither HP
                // nor skill resets. Each argument switches on one effect: HP, skill uses, repair
                // with SP refill, ammo, or washing.
                if (SurvivalModeFlag && he.Hp == 0)
                {
                    continue;
                }
                if (humanHp)
                {
                    he.Hp = he.HpMax;
                }
                if (humanSkill)
                {
                    foreach (var skill in he.GetAllLearnedSkills())
                    {
                        skill.ResetRemainningCount();
                    }
                }
            }

            // 修理効果
            if (vehicleDamage)
            {
                // Repair covers every owned vehicle body, refilling its SP to maximum, plus every
                // vehicle weapon and engine in the inventory lists.
                foreach (VehicleEntity ve in _saveData._vehicleEntities)
                {
                    ve.RepairDamagedConditionAll(BrokenVehiclePartUtils.DamagedCondition.NORMAL);
                    ve.Sp = ve.SpMax;
                }

                foreach (ItemVehicleWeaponEntity ivwe in _saveData._vehicleWeapons)
                {
                    ivwe.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.NORMAL);
                }
                foreach (ItemVehicleEngineEntity iven in _saveData._vehicleEngines)
                {
                    iven.RequestRepair(BrokenVehiclePartUtils.DamagedCondition.NORMAL);
                }
            }

            if (vehicleBullet)
            {
                foreach (ItemVehicleWeaponEntity ivwe in _saveData._vehicleWeapons)
                {
                    ivwe.ReloadBullets();
                }
            }

            if (vehicleWash)
            {
                foreach (VehicleEntity ve in _saveData._vehicleEntities)
                {
                    ve.Wash();
                }
                foreach (ItemVehicleWeaponEntity ivwe in _saveData._vehicleWeapons)
                {
                    ivwe.Wash();
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="id"></param>
        public void UnlockTrophy(string id)
        {
            // An empty id throws, and an already-unlocked id returns with no side effects. A
            // failed master lookup is tolerated, so ids missing from master data still unlock.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("'id' must not empty.");
            }

            if (_saveData._unlockedTrophies.Contains(id))
            {
                return;
            }
            _saveData._unlockedTrophies.Add(id);

            MmTrophy.Param trophyPeram;
            try
            {
                trophyPeram = Singleton<MasterManager>.Instance.Trophies.Find(id);
            }
            catch (IdNotFoundException)
            {
                trophyPeram = null;
            }

            // コンプリートしたか？
            if (Singleton<MasterManager>.Instance.Trophies.List.Where(x => x.TrophyId != "MMXR_7MRIQJ5V")
                                                               .All(x => _saveData._unlockedTrophies.Contains(x.TrophyId)))
            {
                // After each new unlock, if every master trophy other than "MMXR_7MRIQJ5V" is
                // unlocked, that one unlocks too. The recursive call adds it, runs this check once
                // more, and its own recursive call stops at the duplicate check.
                UnlockTrophy("MMXR_7MRIQJ5V");
            }
        }
        #endregion

        #region Flags

        /// <summary>
        /// フラグへの参照を取得する
        /// SF_CONFIG_DIFFICULTY、SF_MODE_SURVIVALの場合、セーブデータから値を取得する
        /// </summary>
        public int GetIntegerFlag(string flagId)
        {
            // Two ids are virtual: "SF_CONFIG_DIFFICULTY" returns the difficulty's number and
            // "SF_MODE_SURVIVAL" returns 1 or 0 from the config, ignoring anything stored under
            // those keys. Any other missing key reads as 0.
            if (flagId == "SF_CONFIG_DIFFICULTY")
            {
                return (int)_saveData._config_difficulty;
            }
            else if (flagId == "SF_MODE_SURVIVAL")
            {
                return _saveData._config_survivalModeFlag ? 1 : 0;
            }

            if (!_saveData._flags.ContainsKey(flagId))
            {
                return 0;
            }
            return _saveData._flags[flagId];
        }
        /// <summary>
        /// フラグ値取得（小数として取得する）
        /// </summary>
        public float GetFloatFlag(string flagId)
        {
            // The integer flag divided by 1000, so a stored 1234 reads as 1.234.
            return GetIntegerFlag(flagId) / 1000.0f;
        }

        /// <summary>
        /// 
        /// </summary>
        public int SetFlag(string flagId, int value)
        {
            // Removing first and then assigning ends in the same state as a plain indexer
            // assignment. The value is returned unchanged.
            if (_saveData._flags.ContainsKey(flagId))
            {
                _saveData._flags.Remove(flagId);
            }
            _saveData._flags[flagId] = value;

            return value;
        }

        /// <summary>
        /// フラグ値設定 （ 小数点3位までフラグに格納する。4位以下は切り捨て）
        /// </summary>
        public float SetFloatFlag(string flagId, float value)
        {
            // Floors to three decimals. Example: 1.2345 stores 1234, which reads back as 1.234;
            // -0.0005 stores -1, which reads back as -0.001. The method returns the original
            // value, not the floored one.
            SetFlag(flagId, Mathf.FloorToInt((value) * 1000));
            return value;
        }

        /// <summary>
        /// 
        /// </summary>
        public int IncrementFlag(string flagId)
        {
            // A missing flag becomes 1 and an existing one goes up by one; the new value is
            // returned.
            int value = 1;
            if (_saveData._flags.ContainsKey(flagId))
            {
                value = GetIntegerFlag(flagId) + 1;
                _saveData._flags.Remove(flagId);
            }
            _saveData._flags[flagId] = value;

            return value;
        }

        /// <summary>
        /// フラグが 0 の場合のみ 1 を設定する
        /// </summary>
        /// <returns>設定後のフラグ値</returns>
        public int SetTrueBoolFlag(string flagId)
        {
            // Only a 0 becomes 1; any nonzero value, such as 3, is left alone and returned as it
            // is.
            int v = GetIntegerFlag(flagId);
            if (v == 0)
            {
                v = 1;
                SetFlag(flagId, v);
            }
            return v;
        }

        /// <summary>
        /// "LF_" で始まるローカルフラグを全て削除する
        /// </summary>
        public void ClearLocalFlags()
        {
            // Keys are copied to an array first, because removing from a Dictionary while
            // enumerating its Keys would throw.
            string[] keys = _saveData._flags.Keys.ToArray();
            for (int i = keys.Length - 1; i >= 0; i--)
            {
                string key = keys[i];
                if (key.StartsWith("LF_"))
                {
                    _saveData._flags.Remove(key);
                }
            }
        }
        #endregion

        #region MapObj
        /// <summary>
        /// 
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="opentime"></param>
        public void SetMapObj(string objId, double opentime)
        {
            // Overwrites any earlier time for the id.
            _saveData._map_obj[objId] = opentime;
        }

        /// <summary>
        /// 0を返したなら有効
        /// </summary>
        public double GetMapObj(string objId)
        {
            // A missing id gives 0.0, the same as a stored 0.
            double v = 0.0;
            if (_saveData._map_obj.ContainsKey(objId))
            {
                v = _saveData._map_obj[objId];
            }
            return v;
        }


        /// <summary>
        /// 指定のターゲットの破壊回数をインクリメントして、インクリメント後の値を返す
        /// </summary>
        /// <param name="enemyId"></param>
        /// <returns></returns>
        public int IncrementDestroyCount(string enemyId)
        {
            // Reads, adds one and writes back; a missing id starts from 0, so the first call
            // returns 1.
            int count = GetDestroyCount(enemyId);
            count++;
            _saveData._destroyCount[enemyId] = count;
            return count;
        }

        /// <summary>
        /// 指定のターゲットの破壊回数を取得する
        /// </summary>
        /// <param name="enemyId"></param>
        /// <returns></returns>
        public int GetDestroyCount(string enemyId)
        {
            if (_saveData._destroyCount.ContainsKey(enemyId))
            {
                return _saveData._destroyCount[enemyId];
            }
            return 0;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public GameObject GetAttackRangeCone()
        {
            // Each call instantiates a new copy of the prefab, and destroying it is up to the
            // caller; the circle and line variants below work the same way.
            return Instantiate(_prefabAttackRangeCone);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public GameObject GetAttackRangeCircle()
        {
            return Instantiate(_prefabAttackRangeCircle);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <returns></returns>
        public GameObject GetAttackRangeLine()
        {
            return Instantiate(_prefabAttackRangeLine);
        }

        /// <summary>
        /// GameManager.Instance.saveData._currentTimeを加算する
        /// </summary>
        /// <param name="time"></param>
        public void ProgressCurrentTime(int time)
        {
            // Adds whole seconds to the raw clock, whatever the "F_STOP_INGAME_DATETIME" flag
            // holds.
            saveData._currentTime += time;
        }

        /// <summary>
        /// 夜昼を判定し、環境音を切り替える
        /// </summary>
        void SetEnvSoundSwitch()
        {
            // _night_flag starts at 0, so the first call always sends a state. After that, the
            // sound state is sent only on a day/night change (1 is night, 2 is day).
            int old = _night_flag;
            _night_flag = IsNightTime
                        ? 1
                        : 2;
            if (old != _night_flag)
            {
                AkSoundEngine.SetState("Time", _night_flag == 1 ? "Night" : "Day");
            }
        }
        #endregion

        #region Other
        /// <summary>
        /// システムセーブデータの設定に変化が入ったか調べる
        /// </summary>
        /// <param name="reset"></param>
        /// <returns></returns>
        public bool IsSystemSaveDataChange(bool reset = false)
        {
            // Compares the live settings with the snapshot taken by the setter or by the last
            // reset. With reset, it re-snapshots after comparing, so the next call returns false
            // until something changes again.
            bool result = !_systemSaveData.Comp(_systemSaveDataBak);

            if (reset)
            {
                _systemSaveDataBak = _systemSaveData.Clone();
            }
            return result;
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="sceneId"></param>
        public void RecordReachedMap(string sceneId)
        {
            // Adds a scene only once, so the list stays free of duplicates.
            if (!_saveData._reachedMap.Contains(sceneId))
            {
                _saveData._reachedMap.Add(sceneId);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="itemId"></param>
        public void RecordBoughtShopItem(string itemId)
        {
            // Records the purchase once. On every call it then rebuilds the distinct set of all
            // shop item ids from master data and unlocks the trophy when every one of them has
            // been bought.
            if (!_saveData._boughtShopItems.Contains(itemId))
            {
                _saveData._boughtShopItems.Add(itemId);
            }


            List<string> items = new List<string>();
            foreach (MmShop.Param param in Singleton<MasterManager>.Instance.Shops.List)
            {
                items.AddRange(param.ShopItems.Select(x => x.ItemId));
            }

            if (items.Distinct().All(x => _saveData._boughtShopItems.Contains(x)))
            {
                UnlockTrophy("MMXR_PIW2BLSR");
            }
        }


        /// <summary>
        /// 
        /// </summary>
        /// <param name="sceneId"></param>
        public bool IsReachedMap(string sceneId)
        {
            bool ret = _saveData._reachedMap.Contains(sceneId);
            return ret;
        }

        /// <summary>
        /// 
        /// </summary>
        public void BackToTitle(UnityAction callback = null)
        {
            // _isInitialized drops before the coroutine starts, so IsPlaying turns false and
            // Update stops its per-frame gameplay work at once.
            _isInitialized = false;
            StartCoroutine(BackToTitleCoroutine(callback));
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        private IEnumerator BackToTitleCoroutine(UnityAction callback)
        {
            // The title scene loads only after CleanUp finishes, and callback runs after the load
            // completes.
            yield return CleanUp();
            yield return SceneManager.LoadSceneAsync("Title");
            if (callback != null)
            {
                callback();
            }
        }
        #endregion

        /// <summary>
        /// 初期化・クリーンアップ処理ルーチン
        /// </summary>
        /// <returns></returns>
        private IEnumerator CleanUp()
        {
            // WARNING 新しくリセット処理を追加したら、InitializeAsNewGame() LoadSaveData() の順番を意識すること！

            QuestFieldSub.CleanUp();

            // ここではフェードを強制的にOverlayに変更し、暗いままにしておく
            FadeSystem.Instance.SwitchMode(FadeSystem.Mode.OVERLAY);
            // The fade to black completes before any state is torn down.
            yield return FadeSystem.Instance.FadeOut(3.0f, Color.black);

            // Set false here; the map-release listener registered in Start sets it true again on
            // the next release.
            _gameInitializationDone = false;
            yield return Singleton<MapJumpManager>.Instance.CleanUp();
            _temporaryVehicleEntities.Clear();
            _temporaryHumanEntities.Clear();
            // Any outstanding LockPlayerControl calls are discarded here.
            _lockUserControl = 0;
            _decreaseDeathMeter = 0;
            _preDecreaseDeathMeter = 0;
            _leaderIndexAtBattleIn = 0;
            _humanGameObjects.Clear();
            _vehicleGameObjects.Clear();
            _npcGameObjects.Clear();
            _itemsOwned.Clear();
            _dirtyHumanEntities = true;
            _dirtyPcTransform = true;
            // AddListener callbacks still queued from the old session are dropped without running.
            _onInitialized.RemoveAllListeners();

            Singleton<SystemScriptManager>.Instance.CleanUp();
            Singleton<DeathMeterController>.Instance.CleanUp();

            // _saveData is nulled only after IsCurrentSaveLoad turns false, so a save already
            // running finishes with the old data still present.
            yield return new WaitWhile(() => SaveManager.IsCurrentSaveLoad());
            Singleton<QuestFlagManager>.Instance.CleanUp();
            _saveData = null;
        }


        #region Otoriyose
        /// <summary>
        /// 指定した敵を呼び寄せる
        /// </summary>
        /// <param name="enemyId"></param>
        public void Otoriyose(string enemyId, UnityAction<EnemyBrain> callback)
        {
            // Checks the id against the master enemy dictionary before anything starts; the
            // sequence itself then runs as a coroutine.
            if (string.IsNullOrEmpty(enemyId))
            {
                throw new ArgumentException("'enemyId' must not null or empty.");
            }
            if (!Singleton<MasterManager>.Instance.Enemies.Dict.ContainsKey(enemyId))
            {
                throw new ArgumentException(string.Format("Invalid ID. enemyId='{0}'", enemyId));
            }

            StartCoroutine(OtoriyoseSequence(enemyId, callback));
        }

        /// <summary>
        /// 呼出しシーケンス
        /// </summary>
        /// <returns></returns>
        IEnumerator OtoriyoseSequence(string enemyId, UnityAction<EnemyBrain> callback)
        {
            // In-game time is paused and input is locked for the whole sequence, and both are
            // undone at the end of it.
            TimeManager.InGameTime.Pause();

            LockPlayerControl();
            FadeSystem.Instance.SwitchMode(FadeSystem.Mode.OVERLAY);
            yield return FadeSystem.Instance.FadeOut(2.0f, Color.black);

            // OtoriyoseSpawner instances from earlier calls are despawned first.
            foreach (SpawnerBase sp in SpawnerBase.Spawners)
            {
                if (sp != null && sp is OtoriyoseSpawner)
                {
                    ((OtoriyoseSpawner)sp).ForceDespawnNow();
                }
            }

            Transform leader = GetPlayerTransform();

            // A new spawner object is created at the leader's position. The lambda captures the
            // spawned brain, which stays null if nothing spawned.
            GameObject spawnerObject = new GameObject("(OtoriyoseSpawner)");
            spawnerObject.transform.position = leader.position;
            OtoriyoseSpawner spawner = spawnerObject.AddComponent<OtoriyoseSpawner>();
            EnemyBrain enemyBrain = null;
            spawner.Otoriyose(enemyId, (EnemyBrain brain) =>
            {
                enemyBrain = brain;
            });

            // enemyBrain is read only after IsAllDone reports true.
            yield return new WaitUntil(() => spawner.IsAllDone());

            if (enemyBrain != null)
            {
                EnemyBattleBrain battleBrain = enemyBrain.GetComponent<EnemyBattleBrain>();
                CamController.Instance.ActivateLockOnCamera(leader.GetComponent<BattleBrainBase>(), battleBrain);
                // The enemy is given the player as its target only after half a second of scaled
                // time under the lock-on camera.
                yield return new WaitForSeconds(0.5f);

                battleBrain.SetTarget(GetPlayerTransform().GetComponent<BattleBrainBase>());
                enemyBrain.SetStateBattle();
            }

            yield return FadeSystem.Instance.FadeIn(1.0f);
            FadeSystem.Instance.SwitchMode(FadeSystem.Mode.NON_OVERLAY);
            // A failed summon shows a popup on the player brain after the fade-in.
            if (enemyBrain == null)
            {
                DamagePopupSpawner.FailedPopup(GetPlayerBrain());
            }
            UnlockPlayerControl();
            TimeManager.InGameTime.Resume();
            yield break;
        }
        #endregion

        #region Spawner

        public void SetSpawnerDestroyed(string id, float releaseDelay)
        {
            // Stored on the offset clock, CurrentTime, which is the same clock
            // CheckDestroyedSpawnerRespawnCondition compares against. While the entry is present,
            // it lowers GetDeathMeter.
            _saveData._spawnerDestroyed[id] = CurrentTime + releaseDelay;

        }

        /// <summary>
        /// Returns the stored time, or -1.0 for a spawner that is not recorded.
        /// </summary>
        public double GetDestroyedSpawnerRespawnTimeThreshold(string id)
        {
            if (_saveData._spawnerDestroyed.ContainsKey(id))
            {
                return _saveData._spawnerDestroyed[id];
            }
            return -1.0d;
        }

        /// <summary>
        /// スポナー再出現自動チェック処理
        /// </summary>
        void CheckDestroyedSpawnerRespawnCondition()
        {
            // Works through a snapshot of the dictionary, at most 30 entries per frame, collecting
            // expired keys and removing them all once the snapshot is finished. Example: 75
            // entries are scanned over three frames as 0-29, 30-59 and 60-74, the removals happen
            // in the third frame, and the next frame takes a new snapshot. Entries added mid-pass
            // wait for that next snapshot.
            if (_spawnerRespawnCheckerList == null)
            {
                _spawnerRespawnCheckerList = _saveData._spawnerDestroyed.ToList();
            }

            int cursor;
            for (cursor = _spawnerRespawnCheckerIndex; cursor < _spawnerRespawnCheckerList.Count && cursor < _spawnerRespawnCheckerIndex + 30; cursor++)
            {
                KeyValuePair<string, double> pair = _spawnerRespawnCheckerList[cursor];
                // Expiry is inclusive: an entry whose time equals CurrentTime counts as respawned.
                if (pair.Value <= CurrentTime)
                {
                    _spawnerRespawnCheckerToRemoveList.Add(pair.Key);
                }
            }

            // An empty dictionary finishes at once, so the state is reset every frame until
            // entries appear.
            if (cursor == _spawnerRespawnCheckerList.Count)
            {
                foreach (string key in _spawnerRespawnCheckerToRemoveList)
                {
                    _saveData._spawnerDestroyed.Remove(key);
                }
                _spawnerRespawnCheckerToRemoveList.Clear();
                _spawnerRespawnCheckerList = null;
                _spawnerRespawnCheckerIndex = 0;
            }
            else
            {
                _spawnerRespawnCheckerIndex = cursor;
            }
        }

        #endregion

        #region Deathmeter Control

        /// <summary>
        /// -1 never equals a clamped meter value in 0..99, so the first check in Update always
        /// counts as a change.
        /// </summary>
        float _lastDeathmeter = -1;
        /// <summary>
        /// Keys due for removal, cleared after each completed pass; space for 100 is allocated up
        /// front.
        /// </summary>
        List<string> _spawnerRespawnCheckerToRemoveList = new List<string>(100);


        /// <summary>
        /// Only stored and returned; GameManager does not compare it with the live meter.
        /// </summary>
        public void UpdateDeathMeterAtLastShow(float value)
        {
            _deathMeterAtLastShow = value;
        }

        public float GetDeathMeterAtLastShow()
        {
            return _deathMeterAtLastShow;
        }

        #endregion

        #region Autoattack
        /// <summary>
        /// オートアタックがONかOFFか取得する
        /// </summary>
        /// <returns></returns>
        public bool IsAutoAttacking()
        {
            return _saveData._autoAttack;
        }
        #endregion

        #region 親密度 (LB) variables

        /// <summary>
        /// 
        /// </summary>
        public void TalkedTo(string pcId)
        {
            // Looks in the roster and then among temporary NPCs, throwing if neither has pcId. It
            // stores that character's current LikeabilityUpCount, replacing any earlier record.
            HumanEntity player = GetHumanEntity(pcId, true, true);
            _saveData._haveTalkedTo[pcId] = player.LikeabilityUpCount;
        }

        /// <summary>
        /// 会話済みのキャラクターである場合、記録時点での親密度上昇回数を返す　（未会話の場合 -1）
        /// </summary>
        public int HasTalkedTo(string pcId)
        {
            // -1 means the character was never talked to; 0 or more is the LikeabilityUpCount at
            // the last TalkedTo.
            if (!_saveData._haveTalkedTo.ContainsKey(pcId))
            {
                return -1;
            }
            return _saveData._haveTalkedTo[pcId];
        }
        #endregion

        /// <summary>
        /// マップオブジェクト情報のうち、DontReplenishOnGameCompleted が true のものだけを残す
        /// </summary>
        public void ClearMapObjData()
        {
            // Builds a new dictionary instead of removing from the one being enumerated; kept
            // entries retain their original times.
            Dictionary<string, double> newData = new Dictionary<string, double>();
            foreach (KeyValuePair<string, double> pair in _saveData._map_obj)
            {
                string id = pair.Key;
                double time = pair.Value;

                try
                {
                    MmMapObj.Param mop = Singleton<MasterManager>.Instance.MapObj.Find(id);

                    // Both lookups sit inside the try, so an IdNotFoundException from either one
                    // drops the entry.
                    bool dontReplenish = Singleton<MasterManager>.Instance.MapObjType.Find(mop.objType.ToString()).DontReplenishOnGameCompleted;
                    if (dontReplenish)
                    {
                        newData.Add(id, time);
                    }
                }
                catch (IdNotFoundException)
                {
                    // MapObjから消えてるデータは、もう抽選されないので 除外する
                }
            }
            // Replaces the reference, so code holding the old dictionary won't see later changes.
            _saveData._map_obj = newData;
        }

        /// <summary>
        /// Live settings, edited by the Config methods and compared by IsSystemSaveDataChange.
        /// </summary>
        [SerializeField]
        SystemSaveData _systemSaveData;
        /// <summary>
        /// Baseline copy for IsSystemSaveDataChange, taken on assignment or on reset.
        /// </summary>
        [SerializeField]
        SystemSaveData _systemSaveDataBak;
        /// <summary>
        /// Null between CleanUp and the next NewGame or load; most members dereference it without
        /// checks.
        /// </summary>
        [SerializeField]
        SaveData _saveData;

        /// <summary>
        /// Prefabs cloned by the GetAttackRange methods.
        /// </summary>
        [HeaderAttribute("Attack Range Effect")]
        [SerializeField]
        GameObject _prefabAttackRangeCone;
        [SerializeField]
        GameObject _prefabAttackRangeCircle;
        [SerializeField]
        GameObject _prefabAttackRangeLine;

        /// <summary>
        /// True from PostInitializeSaveData until BackToTitle or InitializeWithSaveData. It gates
        /// Update's gameplay work and AddListener's immediate path.
        /// </summary>
        bool _isInitialized;
        /// <summary>
        /// Nesting count for player control locks; UnlockPlayerControl keeps it from going below 0.
        /// </summary>
        int _lockUserControl;
        /// <summary>
        /// Within this class, both of these are only reset by CleanUp and copied in
        /// PostInitializeSaveData.
        /// </summary>
        int _decreaseDeathMeter;
        int _preDecreaseDeathMeter;
        /// <summary>
        /// Leader index saved by BattleInListener and restored by BattleOutListener.
        /// </summary>
        int _leaderIndexAtBattleIn;
        /// <summary>
        /// Public delegate field; SetLeader invokes it with the old and new index, and only when
        /// the index changes.
        /// </summary>
        public UnityAction<int, int> OnLeaderChanged;
        /// <summary>
        /// 0 until the first SetEnvSoundSwitch call, then 1 for night and 2 for day.
        /// </summary>
        int _night_flag;
        float _deathMeterAtLastShow;
        /// <summary>
        /// Public. It is false from session start until the next map release sets it, and
        /// AutoSaveOnMapJump skips saving while it is false.
        /// </summary>
        public bool _gameInitializationDone;
        /// <summary>
        /// Frame number of the last death meter check in Update.
        /// </summary>
        int _lastDeathmeterMiniQuestCheck;
        /// <summary>
        /// Snapshot being scanned by CheckDestroyedSpawnerRespawnCondition; null means the next
        /// call starts a new pass.
        /// </summary>
        List<KeyValuePair<string, double>> _spawnerRespawnCheckerList;
        int _spawnerRespawnCheckerIndex;
        /// <summary>
        /// Cached leader brain and transform, returned while _dirtyPcTransform is false.
        /// </summary>
        CharacterBrainBase _lastPcBrain;
        Transform _lastPcTransform;

        [HeaderAttribute("DayTime Control")]
        List<VehicleEntity> _temporaryVehicleEntities = new List<VehicleEntity>();
        /// <summary>
        /// Humans the game knows about that are not yet in the roster; JoinHuman(string) takes
        /// entries from here, and map release and CleanUp clear it.
        /// </summary>
        List<HumanEntity> _temporaryHumanEntities = new List<HumanEntity>();

        /// <summary>
        /// Spawned party human brains keyed by EntityId. They are filled by the relocation methods
        /// and LocateTalisOnly, and by JoinHuman moving NPC brains over.
        /// </summary>
        Dictionary<string, HumanBrain> _humanGameObjects = new Dictionary<string, HumanBrain>();
        Dictionary<string, VehicleBrain> _vehicleGameObjects = new Dictionary<string, VehicleBrain>();
        Dictionary<string, HumanBrain> _npcGameObjects = new Dictionary<string, HumanBrain>(); //!< マップ上のNPCの探索者Id, NPCのBrainキャッシュ

        /// <summary>
        /// ItemId to count, each value 1 or more. Scrap stacks are counted only by InitItemCount,
        /// not when picked up.
        /// </summary>
        Dictionary<string, int> _itemsOwned = new Dictionary<string, int>();

        /// <summary>
        /// One-shot event: PostInitializeSaveData invokes and empties it, and CleanUp also empties
        /// it.
        /// </summary>
        UnityEvent _onInitialized = new UnityEvent();

        /// <summary>
        /// Both are refilled from the roster by GetAllHumanEntities whenever _dirtyHumanEntities is
        /// set.
        /// </summary>
        List<HumanEntity> _cacheHumanEntitiesIncludeBreakaway = new List<HumanEntity>(MAX_PARTY_MEMBERS);
        List<HumanEntity> _cacheHumanEntitiesExcludeBreakaway = new List<HumanEntity>(MAX_PARTY_MEMBERS);
        /// <summary>
        /// Set by anything that changes roster membership or breakaway state, and by map release
        /// and CleanUp.
        /// </summary>
        bool _dirtyHumanEntities = true;

        /// <summary>
        /// Starts true, so the first GetPlayerBrain call always resolves the leader.
        /// </summary>
        bool _dirtyPcTransform = true;

        /// <summary>
        /// Valid slots are 0 to 9; AutoSave always writes slot 0.
        /// </summary>
        private const int SAVE_DATA_SLOT_MAX = 10;

        /// <summary>
        /// Party array layout: three human slots, then one dog slot, four in total, so the dog
        /// index is MAX_PARTY_MEMBERS - 1.
        /// </summary>
        public const int MAX_PARTY_HUMANS = 3;
        public const int MAX_PARTY_DOGS = 1;
        public const int MAX_PARTY_MEMBERS = MAX_PARTY_HUMANS + MAX_PARTY_DOGS;
    }
}
