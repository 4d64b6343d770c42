using System;
using System.Collections;
using System.Collections.Generic;
using Garvaren.Core;
using Garvaren.UI;
using Garvaren.Debugging;
using Garvaren.Master;

using System.Runtime.CompilerServices;
using System.Diagnostics;

using Dogs.Master;
using Dogs.Character;
using Dogs.Item;
using Dogs.Map;

using Dogs.DLC;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

using Logger = Garvaren.Debugging.Logger;
using Random = UnityEngine.Random;
using Debug = UnityEngine.Debug;



namespace Dogs.Core
{
    /// <summary>
    /// Game data holder.
    /// </summary>
    public partial class GameManager : Singleton<GameManager>
    {
        /// <summary>
        /// GameManagerの初期化が終わっているかどうかを確認する。
        /// <para>GameManagerを使用する前に必ずチェックすること。</para>
        /// </summary>
        public static bool IsReady()
        {
            return Instance != null && Instance._isInitialized;
        }



        [SerializeField] private GameSaveData m_saveData;



        public static string PlayerName => "";
        public static int Gold => Instance.m_saveData.Gold;

        public static float LettersPerSecond
        {
            get
            {
                if (SystemConfig.MessageSpeed < 0 || 4 < SystemConfig.MessageSpeed) SystemConfig.SetMessageSpeed(1);

                int value;
                switch (SystemConfig.MessageSpeed)
                {
                    case 0: value = Const.GetInt("MESSAGE_TEXT_LETTERS_PER_SECOND_1"); break;
                    case 1: value = Const.GetInt("MESSAGE_TEXT_LETTERS_PER_SECOND_2"); break;
                    case 2: value = Const.GetInt("MESSAGE_TEXT_LETTERS_PER_SECOND_3"); break;
                    case 3: value = Const.GetInt("MESSAGE_TEXT_LETTERS_PER_SECOND_4"); break;
                    case 4: value = Const.GetInt("MESSAGE_TEXT_LETTERS_PER_SECOND_5"); break;

                    default:// ここに来るなら SystemConfig クラスの実装に不備があったということなので例外にする
                        throw new InvalidProgramException(string.Format(
                            "_config_messageSpeed must greater equal 0 and less than 5. _messageSpeed={0}",
                            SystemConfig.MessageSpeed));
                }
                return value;
            }
        }


        /// <summary>
        /// ゲーム開始時に選んだ難易度設定を取得する
        /// </summary>
        public static GameSaveData.Difficulty Difficulty => Instance.m_saveData.ConfigDifficulty;



        /// <summary>
        /// クエストの実行状態を一元管理する変数
        /// </summary>
        public static string ActiveQuestId
        {
            get { return Instance.m_saveData.ActiveQuestId; }
            set { Instance.m_saveData.SetActiveQuestId(value); }
        }

        public static Dictionary<int, string> MessageVariables => Instance.m_saveData.MessageVariables;

        /// <summary>
        /// 既に情報確認した事のあるアイテムIDのリスト
        /// </summary>
        public static IReadOnlyList<string> KnownItemIdSet => Instance.m_saveData.KnownItemIdSet;





        /// <summary>
        /// プレイヤーの操作が無効化されているかどうかを取得する
        /// </summary>
        public static bool IsUserControlLocked => Instance._lockUserControl > 0;

        // プレイヤーコントロールのロック解除回数、ロックの回数以上回数行わないようにすること
        private int _lockUserControl;





        private List<KeyValuePair<string, double>> _spawnerRespawnCheckerList;   // ex. (spawnerId, lastCallTime)
        private int _spawnerRespawnCheckerIndex;
        private List<string> _spawnerRespawnCheckerToRemoveList = new List<string>(100/*default size*/);   // 負荷軽減のため、あらかじめデフォルトサイズを指定しておく

        private bool _isInitialized;

        private bool _isSystemTimePausedOnApplicationPause;

        private static List<GameObject> _playerGameObject = new List<GameObject>();
        private static bool _enableMultiPlayer = false;





        public static InputMode _inputMode = InputMode.GAME_PAD;

        public enum InputMode
        {
            GAME_PAD = 0,
            MOUSE = 1,
        }

        private void Start()
        {
            // インスタンス作ります
            gameObject.AddComponent<PlatformDialogManager>();
            
            // Switchはボタン位置を固定する
            if (IsNintendoSwitchPlatform())
            {
                _decideButtonSwap = false;
            }
        }

        public static bool _saveError = false;
        public static IEnumerator ManualSave(int slot)
        {
            _saveError = false;
            string place = GetPlaceString();
            Instance.m_saveData.SetInDungeonSaveData(false);
            yield return SaveExec(slot, place);
        }

        public static bool IsManualSaveError()
        {
            return _saveError;
        }

        public static void AutoSaveInCamp()
        {
            Logger.Important("");
            Instance.StartCoroutine(AutoSave(false));
        }

        public static void AutoSaveInDungeon()
        {
            Logger.Important("");
            Instance.StartCoroutine(AutoSave(true));
        }

        private void Update()
        {
            IsReady();

            MouseCursorVisibleControl();
        }

        public static void InitializeAsNewGame()
        {
            Random.InitState(DateTime.Now.Millisecond);
            // start new game
            FlagManager.Instance.Initialize();
            QuestFlagManager.Instance.Initialize();
            InventoryManager.Instance.Initialize();
            GameSaveData.NewGame(out GameSaveData saveData); // New game
            Instance.m_saveData = saveData;
            Instance.PostInitializeSaveData(true);
        }

        /// <summary>
        /// セーブデータからゲーム状態を復元する。
        /// <para>MenuManager の SetSceneID にて第二引数を設定するかシーンを遷移する必要あり</para>
        /// </summary>
        public static IEnumerator InitializeWithSaveData(int slot)
        {
            if (slot < 0 || 3 <= slot)
                throw new InvalidProgramException(string.Format("Invalid slot number. slot={0} SlotMax={1}", slot,
                    3));

            Random.InitState(DateTime.Now.Millisecond);
            yield return Instance.LoadSaveData(slot);
        }

        private void PostInitializeSaveData(bool isNewGame)
        {
            if (isNewGame)
            {
                _ = SystemConfig.MaxDifficulty;
            }

            Logger.Important("GameManager initialized.");
            _isInitialized = true;
        }

        private IEnumerator LoadSaveData(int slot)
        {
            if (slot < 0 || 3 <= slot)
                throw new InvalidProgramException(string.Format("Invalid slot number. slot={0} SlotMax={1}", slot,
                    3));

            if (SaveManager.GetSaveDataHeader(slot) == null)
                throw new InvalidProgramException(string.Format("Must not null SaveDataHeader. slot={0}", slot));

            yield return LoadExec(slot);
        }

        private IEnumerator LoadExec(int slot)
        {
            yield return CleanUp();

            SaveManager.Load(slot);
            yield return new WaitWhile(() => { return SaveManager.IsCurrentSaveLoad(); });

            PostInitializeSaveData(false);

            //過去バージョンセーブデータ用装備例外修正処理
            FixExceptionEquipItem();
        }

        public static IEnumerator AutoSave(bool inDungeon)
        {
            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") != 0) { yield break; }
            string place = GetPlaceString();

            Instance.m_saveData.SetInDungeonSaveData(inDungeon);

            yield return SaveExec(0, place);
            Logger.Important("AutoSave started. place={0} isAtMapJump={1}", place, inDungeon);
        }

        private static string GetPlaceString()
        {

            string placeNumberString;
            CharacterEntity pc;
            string floorNumberString = "";

            if (MenuManager.Instance.GetSceneID() == MenuManager.SceneID.CAMP)
            {
                placeNumberString = "CAMP";
                pc = GetActivePc();
            }
            else
            {
                placeNumberString = DungeonManager.GetLastPlayDungeonQuestID();
                pc = GetActivePc();
                floorNumberString = ((DungeonManager.GetNowFloor() + 1) + "F");
            }

            int hardDegree = FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001");
            string difficultyDegree = "HARD";
            if (hardDegree == 0) { difficultyDegree = "CASUAL"; }

            SoundManager.VoiceType presetKind = SoundManager.Instance.GetVoiceType();
            string voiceType = "ACTOR_A";
            if (presetKind == SoundManager.VoiceType.ACTOR_A) { voiceType = "ACTOR_A"; }
            else if (presetKind == SoundManager.VoiceType.ACTOR_B) { voiceType = "ACTOR_B"; }
            else if (presetKind == SoundManager.VoiceType.ACTOR_C) { voiceType = "ACTOR_C"; }
            else { voiceType = "ACTOR_A"; }

            return pc.CharacterId + ":" + placeNumberString + ":" + floorNumberString + ":" + difficultyDegree + ":" + voiceType;
        }

        private static IEnumerator SaveExec(int slot, string place)
        {
            yield return new WaitWhile(() => { return SaveManager.IsCurrentSaveLoad(); });
            SaveManager.Save(slot, place);
            yield return new WaitWhile(() => { return SaveManager.IsCurrentSaveLoad(); });
        }

        public static bool IsRequiredToRedumeDungeon()
        {
            return Instance.m_saveData.InDungeonSaveData;
        }

        /// <summary>
        /// 他からはロック解除を出来ないユーザ操作のロック処理
        /// </summary>
        public static void LockPlayerControl([CallerFilePath] string filePath = "",
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            Instance._lockUserControl++;
        }

        /// <summary>
        /// 他からはロック解除を出来ないユーザ操作のロック解除処理
        /// </summary>
        public static void UnlockPlayerControl([CallerFilePath] string filePath = "",
            [CallerLineNumber] int lineNumber = 0, [CallerMemberName] string methodName = "")
        {
            Instance._lockUserControl--;
            if (Instance._lockUserControl < 0)
            {
                // ロック回数解除回数が異常値なので補正する
                Instance._lockUserControl = 0;
            }
        }

        public static IReadOnlyList<CharacterEntity> GetAllCharacterEntities()
        {
            return Instance.m_saveData.CharacterEntities;
        }

        public static CharacterEntity GetActivePc()
        {
            for (int i = 0; i < Instance.m_saveData.CharacterEntities.Count; ++i)
            {
                if (Instance.m_saveData.CharacterEntities[i].EntityId == Instance.m_saveData.ActivePc)
                    return Instance.m_saveData.CharacterEntities[i];
            }

            throw new ArgumentException(string.Format("Unknown entity. Instance.m_saveData.ActivePc='{0}'", Instance.m_saveData.ActivePc));
        }

        public static CharacterEntity GetSubPc()
        {
            CharacterEntity  returnValue = null;
            var characterEntityList = GetAllCharacterEntities();
            string findTargetId = "DC_2P";
            foreach (var characterEntity in characterEntityList)
            {
                if (characterEntity.CharacterId == findTargetId)
                {
                    returnValue = characterEntity;
                    break;
                }
            }

            return returnValue;
        }

        public static void SetActivePc(ulong entityId)
        {
            CharacterEntity entity = null;
            for (int i = 0; i < Instance.m_saveData.CharacterEntities.Count; ++i)
            {
                if (Instance.m_saveData.CharacterEntities[i].EntityId == entityId)
                    entity = Instance.m_saveData.CharacterEntities[i];
            }

            SetActivePc(entity);
        }

        public static void SetActivePc(CharacterEntity entity)
        {
            if (entity != null)
            {
                Instance.m_saveData.SetActivePc(entity.EntityId);
            }
        }

        public static CharacterEntity GetCharacterEntity(ulong entityId, bool strict = true, bool temporaryNpc = false)
        {
            CharacterEntity returnValue = null;
            for (int i = 0; i < Instance.m_saveData.CharacterEntities.Count; ++i)
            {
                if (Instance.m_saveData.CharacterEntities[i].EntityId == entityId)
                    returnValue = Instance.m_saveData.CharacterEntities[i];
            }

            if (returnValue == null && strict)
                throw new ArgumentException(string.Format("CharacterEntity '{0}' not exists.", entityId));

            return returnValue;
        }


        /// <summary>
        /// プレイヤースタート位置にいるプレイヤーを登録する
        /// </summary>
        /// <param name="obj"></param>
        public static void RegistrationPlayerGameObject(GameObject obj)
        {
            _playerGameObject.Add(obj);
            Debug.Log("プレイヤーオブジェクト追加:" + _playerGameObject.Count);
        }

        /// <summary>
        /// 登録されているプレイヤーの中から指定したプレイヤーを返す
        /// 0～1
        /// </summary>
        /// <param name="playerCount">0=メインプレイヤー、1=サブプレイヤー</param>
        /// <returns></returns>
        public static GameObject GetPlayerGameObject(int playerCount = 0)
        {
            if (_playerGameObject.Count == 0)
            {
                return null;
            }

            return _playerGameObject[playerCount];
        }

        /// <summary>
        /// プレイヤーオブジェクトの登録を解除する
        /// </summary>
        public static void ClearPlayerGameObject()
        {
            _playerGameObject.Clear();
            Debug.Log("プレイヤーオブジェクトクリア");
        }

        /// <summary>
        /// マルチプレイヤーゲームか（プレイヤーキャラクタを複数人動かすか）のフラグを返す
        /// </summary>
        /// <returns></returns>
        public static bool IsMultiPlayerGameObject()
        {
            if (_playerGameObject.Count <= 1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// マルチプレイフラグをON
        /// </summary>
        public static void SetMultiPlayer()
        {
            _enableMultiPlayer = true;
        }

        /// <summary>
        /// マルチプレイフラグを返す
        /// </summary>
        /// <returns></returns>
        public static bool IsMultiPlayer()
        {
            return _enableMultiPlayer;
        }




        /// <summary>
        /// Goldに指定値を加える
        /// </summary>
        public static void AddGold(int gold)
        {
            if (Instance.m_saveData.Gold + gold < 999999999)
            {
                Instance.m_saveData.SetGold(Instance.m_saveData.Gold + gold);
            }
            else
            {
                Instance.m_saveData.SetGold(999999999);
            }
            // 各種共用
            if (gold > 0 && gold > FlagManager.GetIntegerFlag("SF_ACHIEVEMENT_MAX_GOLD")) FlagManager.SetFlag("SF_ACHIEVEMENT_MAX_GOLD", gold);
        }

        /// <summary>
        /// Goldから指定値を減らす
        /// </summary>
        public static void PayGold(int gold)
        {
            if (gold > Instance.m_saveData.Gold)
                throw new ArgumentException(string.Format("gold:{0} is greater than Instance.m_saveData.Gold:{1}.", gold,
                    Instance.m_saveData.Gold));

            Instance.m_saveData.SetGold(Instance.m_saveData.Gold - gold);
        }


        /// <summary>
        /// 自PCに指定の経験値を付与する。
        /// </summary>
        public static void AddExp(int exp, bool includeDead = false, bool includeNotBattleMember = false)
        {
            GetActivePc().AddExp(exp);
            // 各種共用
            //最大経験値かどうか
            if (exp > 0 && exp > FlagManager.GetIntegerFlag("SF_ACHIEVEMENT_MAX_EXP")) FlagManager.SetFlag("SF_ACHIEVEMENT_MAX_EXP", exp);
            //累計経験値
            var total_exp = FlagManager.GetIntegerFlag("SF_ACHIEVEMENT_TOTAL_EXP");
            total_exp += exp;
            FlagManager.SetFlag("SF_ACHIEVEMENT_TOTAL_EXP", total_exp);
        }

        /// <summary>
        /// ゲームスタート時に選んだ難易度を登録する
        /// </summary>
        public static void ConfigDifficulty(GameSaveData.Difficulty difficulty)
        {
            Instance.m_saveData.SetConfigDifficulty(difficulty);
        }

        public static void Exterminated()
        {
            TimeManager.InGameTime.Pause();
            StopInGameObjects();
            Instance.StartCoroutine(Instance.ExterminatedStage());
        }

        private IEnumerator ExterminatedStage()
        {
            FlagManager.SetFlag("SF_Z_EVENT_0010_ZENMETSU", 1);

            var pc = GetActivePc();
            pc.HealBadCondition(CharacterEntity.ConditionType.BURNING);
            pc.HealBadCondition(CharacterEntity.ConditionType.FREEZE);
            pc.HealBadCondition(CharacterEntity.ConditionType.POISON);
            pc.HealBadCondition(CharacterEntity.ConditionType.SLOW);
            
            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_001") != 0)
            {


                //装備ウェポンは強制的に全て解除して破棄する。
                MenuManager.Instance.UnEquipAndDeleteWeapon();


                foreach (var inventoryInfo in InventoryManager.Instance.GetInventoryInfo(ItemType.DISPOSABLE))
                {
                    // 消耗品（使用可能アイテムは全て削除する)
                    int count = inventoryInfo.count;
                    if (count > 0)
                    {
                        for (int j = count; j >= 0; j--)
                        {
                            InventoryManager.Instance.GetInventoryItem(inventoryInfo, true);
                        }
                    }
                }
                //経験値は強制的にゼロクリアする。
                GetActivePc().ZeroClearExp();

            }

            Debug.LogWarning("JingleWaitStart");
            while (SoundManager.Instance.IsJinglePlaying()) yield return null;
            Debug.LogWarning("JingleWaitFinish");

            MenuManager.Instance.HudOpen(MenuManager.MenuID.GAME_OVER);
            if (!DungeonManager.IsFirstQuest())
            {
                MenuManager.Instance.SetReturnScriptID("CAMPIN_RESTART");
            }

            GameOverMenu gameOverMenuComponent = MenuManager.Instance.GetGameOverMenuComponent();

            while (!gameOverMenuComponent.IsFinishGameOver())
            {
                yield return null;
            }

            MenuManager.Instance.GotoTown();

            TimeManager.InGameTime.Resume();
        }

        /// <summary>
        /// トロフィーのロック解除を行う
        /// </summary>
        public static void UnlockTrophy(string id)
        {
            if (string.IsNullOrEmpty(id)) throw new ArgumentException("'id' must not empty.");

            if (Instance.m_saveData.UnlockedTrophies.Contains(id))
            {
                return;
            }

            Instance.m_saveData.UnlockedTrophies.Add(id);
            try
            {
                var trophy = MasterManager.Trophies.Find(id);
            }
            catch (IdNotFoundException)
            {
                // マスタに無いIDは無視する
            }
            // 全トロフィー解除済みかチェックする
            var unlAllArt = true;
            foreach (var trophyIdx in  MasterManager.Trophies.List)
            {
                if (trophyIdx.TrophyId != "MMXR_WSRGG1SQ")
                {
                    var query = Instance.m_saveData.UnlockedTrophies.Contains(trophyIdx.TrophyId);
                    if (!query)
                    {
                        unlAllArt = false;
                        break;
                    }
                }
            }
            if (unlAllArt) { UnlockTrophy("MMXR_WSRGG1SQ"); }
        }

        /// <summary>
        /// 指定した敵の撃破回数を増やす
        /// </summary>
        public static int IncrementDestroyCount(string enemyId)
        {
            int count = GetDestroyCount(enemyId);
            count++;
            Instance.m_saveData.DestroyCount[enemyId] = count;
            return count;
        }

        /// <summary>
        /// 指定した敵の撃破回数を取得する
        /// </summary>
        public static int GetDestroyCount(string enemyId)
        {
            if (Instance.m_saveData.DestroyCount.ContainsKey(enemyId))
            {
                return Instance.m_saveData.DestroyCount[enemyId];
            }
            return 0;
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                _isSystemTimePausedOnApplicationPause = TimeManager.SystemTime.IsStopped;
                if (!_isSystemTimePausedOnApplicationPause)
                {
                    Logger.Important("Pause TimeManager.SystemTime.");
                    TimeManager.SystemTime.Pause();
                }
            }
            else
            {
                if (!_isSystemTimePausedOnApplicationPause)
                {
                    Logger.Important("Resume TimeManager.SystemTime.");
                    TimeManager.SystemTime.Resume();
                }
            }
        }

        private static void StopInGameObjects()
        {
            // FSM を止めて、敵の動きを止める
            foreach (var enemyAi in GetableAllEnabled<EnemyAi>.GetAll())
            {
                if (enemyAi != null)
                {
                    if(enemyAi.GetFsm() != null)
                    {
                        enemyAi.GetFsm().enabled = false;
                    }
                    enemyAi.StopAllCoroutines();
                }
            }

            // CharacterBrain を停止する。
            var characterBrains = CharacterBrain.GetAll();
            for (int i = characterBrains.Count - 1; i >= 0; i--)
            {
                if (characterBrains[i] != null)
                {
                    characterBrains[i].enabled = false;
                }
            }
        }

        public static void BackToTitle(UnityAction callback = null)
        {
            StopInGameObjects();
            Instance._isInitialized = false;
            Instance.StartCoroutine(Instance.BackToTitleCoroutine(callback));
        }

        private IEnumerator BackToTitleCoroutine(UnityAction callback)
        {
            yield return CleanUp();

            yield return SceneManager.LoadSceneAsync("Title");
            if (callback != null) callback();
        }

        private IEnumerator CleanUp()
        {
            Logger.Important("start.");

            _isInitialized = false;

            _lockUserControl = 0;

            yield return new WaitWhile(() => { return SaveManager.IsCurrentSaveLoad(); });
            m_saveData = null;

            Logger.Important("done.");
        }

        [Conditional("DEBUG")]
        private static void CheckReady()
        {
            if (!IsReady())
            {
                throw new InvalidProgramException("GameManager is not ready yet.");
            }
        }


        /// <summary>
        /// 渡したIDのDOGがすでに加入済みか調べる
        /// </summary>
        /// <param name="AddDogId"></param>
        /// <returns></returns>
        public static bool IsAddedDogCharacter(string AddDogId)
        {
            bool isFindEntity = false;
            foreach (var characterEntity in Instance.m_saveData.CharacterEntities)
            {
                if (characterEntity.CharacterId == AddDogId)
                {
                    isFindEntity = true;
                }
            }

            return isFindEntity;
        }

        /// <summary>
        /// 追加DOGキャラを加入する
        /// </summary>
        /// <param name="AddDogId"></param>
        public static void AddDogCharacter(string AddDogId)
        {
            IReadOnlyList<MmCharacter.Param> characterParameters = MasterManager.Characters.List;
            //DogIdが存在するかチェック
            bool isFindCharacterParam = false;
            foreach (var param in characterParameters)
            {
                if (param.PcId == AddDogId)
                {
                    isFindCharacterParam = true;
                }
            }

            if (isFindCharacterParam == false)
            {
                //存在しないDogIdを指定された場合は何もしない
                return;
            }
            
            // 加入済みなら何もしない
            bool isFindEntity = false;
            foreach (var characterEntity in Instance.m_saveData.CharacterEntities)
            {
                if (characterEntity.CharacterId == AddDogId)
                {
                    isFindEntity = true;
                }
            }

            if (isFindEntity)
            {
                return;
            }
            
            CharacterEntity characterEntity1 = CharacterEntity.CreateAsDog(AddDogId, true);
            if (characterEntity1 != null)
            {
                Instance.m_saveData.CharacterEntities.Add(characterEntity1);
            }

            // 全PC加入でトロフィー
            if (Instance.m_saveData.CharacterEntities.Count >= 3) { GameManager.UnlockTrophy("MMXR_15351IUP"); }
        }

        public static string GetControllerButtonDecide()
        {
            // PS4の決定ボタンは変更できない
            if (IsPlayStation4Platform())
            {
                return "Decide";
            }

            // スワップしていない場合
            if (_decideButtonSwap == false)
            {
                return "Decide";
            }
            return "Cancel";
        }

        public static string GetControllerButtonCancel()
        {
            // PS4のキャンセルボタンは変更できない
            if (IsPlayStation4Platform())
            {
                return "Cancel";
            }

            // スワップしていない場合
            if (_decideButtonSwap == false)
            {
                return "Cancel";
            }
            return "Decide";
        }

        /// <summary>
        /// ゲーム動作中の●×ボタンスワップ
        /// true:×ボタンキャンセル
        /// false：○ボタンキャンセル
        /// </summary>
        /// <param name="swapFlag"></param>
        public static void SetControllerButtonSwap(bool swapFlag)
        {
            _decideButtonSwap = swapFlag;

            // ボタン入れ替えの状態で最大難易度を切り替える
            if (swapFlag)
            {
                SystemConfig.SetMaxDifficulty(GameSaveData.Difficulty.NORMAL);
            }
            else
            {
                SystemConfig.SetMaxDifficulty(GameSaveData.Difficulty.HELL);
            }
        }

        /// <summary>
        /// 現在のボタンのスワップ状態
        /// true:×ボタンキャンセル
        /// false：○ボタンキャンセル
        /// </summary>
        /// <returns></returns>
        public static bool IsControllerButtonSwap()
        {
            return _decideButtonSwap;
        }

        // true:×ボタンキャンセル、false：○ボタンキャンセル
        private static bool _decideButtonSwap = true;

        // アプリケーションを終了する
        public static void QuitGame()
        {
            UnityEngine.Cursor.visible = true;
            Application.Quit();
        }

        /// <summary>
        /// ゲームパッドモードかどうか取得する
        /// true:ゲームパッドモード、false：マウスモード
        /// </summary>
        /// <returns></returns>
        public static bool IsGamePadMode()
        {
            bool toReturn = false;
            if(_inputMode == InputMode.GAME_PAD)
            {
                toReturn = true;
            }
            return toReturn;
        }

        // マウスの左・右・中ボタンがこのフレームで押されたか
        private static bool IsMouseLClick() { return Input.GetMouseButtonDown(0); }
        private static bool IsMouseRClick() { return Input.GetMouseButtonDown(1); }
        private static bool IsMouseMiddleClick() { return Input.GetMouseButtonDown(2); }

        /// <summary>
        /// マウスカーソルの表示を制御する
        /// </summary>
        private static void MouseCursorVisibleControl()
        {
            //　マウスモードに切り替える
            if(IsMouseLClick() || IsMouseRClick() || IsMouseMiddleClick())
            {
                if( IsNintendoSwitchPlatform() == false &&
                    IsPlayStation4Platform() == false &&
                    _inputMode == InputMode.GAME_PAD)
                {
                    _inputMode = GameManager.InputMode.MOUSE;
                    if (MenuManager.Instance != null)
                    {
                        MenuManager.Instance.ForceDefocusActiveMenu();
                    }
                    Debug.LogWarning("マウスモードに切り替えました");
                }
            }
            // ゲームパッドモードに切り替える
            else if(_inputMode == InputMode.MOUSE)
            {
                List<string> checkButtonList = new List<string>()
                {
                   // 方向キー
                   "Cursor Up",
                   "Cursor Down",
                   "Cursor Left",
                   "Cursor Left",
                   "Cursor Right",
                   // 所謂、○×ボタン
                   "Decide",
                   "Cancel",
                   // アクションメニュー切り替え
                   "Function1",
                   "Function1",
                   // ボタン説明コーチマーク切り替え
                   "ActionMenuInformation",
                   // タレット視点
                   "Turret Rotate R"
                };

                foreach(var buttonName in checkButtonList)
                {
                    if( Input.GetButtonUp(buttonName) )
                    {
                        _inputMode = GameManager.InputMode.GAME_PAD;
                        Debug.LogWarning("ゲームパッドモードに切り替えました");
                    }
                }
            }

            // マウスモードの場合
            if(_inputMode == InputMode.MOUSE)
            {
                // カーソルを表示
                if(UnityEngine.Cursor.visible == false)
                {
                    UnityEngine.Cursor.visible = true;
                }
            }
            else
            {
                // カーソルを非表示
                if(UnityEngine.Cursor.visible == true)
                {
                    UnityEngine.Cursor.visible = false;
                }
            }
        }

        /// <summary>
        /// アクティブPCがDLC専用のDOGでDLCが無効な場合、武器を外して先頭のPCをアクティブにする
        /// </summary>
        public static void FixExceptionDLCDog()
        {
            if (IsSteamPlatform())
            {
                var pc = GetActivePc();
                var characterParameters = MasterManager.Characters.List;
                foreach (var param in characterParameters)
                {
                    // アクティブPCがPC情報のPCIDと一致するか
                    if (pc.CharacterId == param.PcId)
                    {
                        // アクティブがDLCの専用DOGだったら
                        if (string.IsNullOrEmpty(param.NeedDLCFlagId) == false)
                        {
                            // 使用するフラグが無効だったら
                            if (DLCManager.IsFlagEnable(param.NeedDLCFlagId) == false)
                            {
                                //武器装備 全部外す
                                MenuManager.Instance.UnEquipAndDeleteWeapon(false);
                                
                                //今加入しているPCの一番上を強制的にアクティブにする
                                SetActivePc(GameManager.GetAllCharacterEntities()[0]);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// DLCが無効なアイテムを装備から外し、インベントリとストレージから削除する
        /// </summary>
        public static void FixExceptionDLCItem()
        {
            Debug.Log("DLC用アイテム例外処理");
            foreach (var pc in Instance.m_saveData.CharacterEntities)
            {
                if (pc != null)
                {
                    List<CharacterEntity.EquipSlot> slots = new List<CharacterEntity.EquipSlot>();
                    slots.Clear();
                    //武器装備
                    slots.Add(CharacterEntity.EquipSlot.WEAPON_CENTER);
                    slots.Add(CharacterEntity.EquipSlot.WEAPON_LEFT);
                    slots.Add(CharacterEntity.EquipSlot.WEAPON_RIGHT);
                    //プロテクター
                    slots.Add(CharacterEntity.EquipSlot.PROTECTOR);
                    //カラー
                    slots.Add(CharacterEntity.EquipSlot.COLLAR);
                    foreach (CharacterEntity.EquipSlot slot in slots)
                    {
                        var item = pc.GetEquipment(slot);
                        if (item != null)
                        {
                            var itemParam = MasterManager.Items.Find(item.ItemId);
                            // アイテムチェック
                            if (string.IsNullOrEmpty(itemParam.NeedDLCFlagId) == false)
                            {
                                // DLCアイテムか？
                                var enable = DLCManager.IsFlagEnable(itemParam.NeedDLCFlagId);
                                if (enable == false)
                                {
                                    // フラグが無い時は未使用
                                    Debug.Log("DLC用アイテム例外処理" + itemParam.NeedDLCFlagId);
                                    pc.Unequip(slot);
                                    UiUtils.EquipEmptyWeapon(pc);
                                }
                            }
                        }
                    }
                }
            }
            // アイテム削除
            foreach (var inventoryInfo in InventoryManager.Instance.GetAllInventoryInfo())
            {
                var itemParam = MasterManager.Items.Find(inventoryInfo.id);
                if (string.IsNullOrEmpty(itemParam.NeedDLCFlagId) == false)
                {
                    // フラグが無い時は未使用
                    var enable = DLCManager.IsFlagEnable(itemParam.NeedDLCFlagId);
                    if (enable == false)
                    {
                        // 削除
                        if (inventoryInfo.stack)
                        {
                            InventoryManager.Instance.RemoveStackInventoryItem(inventoryInfo.id, inventoryInfo.count);
                        }
                        else
                        {
                            var item = InventoryManager.Instance.GetInventoryItem(inventoryInfo.entityID);
                            InventoryManager.Instance.RemoveInventoryItem(item);
                        }
                    }
                }
            }

            // ストレージ削除
            foreach (var inventoryInfo in InventoryManager.Instance.GetAllStorageInfo())
            {
                var itemParam = MasterManager.Items.Find(inventoryInfo.id);
                if (string.IsNullOrEmpty(itemParam.NeedDLCFlagId) == false)
                {
                    // フラグが無い時は未使用
                    var enable = DLCManager.IsFlagEnable(itemParam.NeedDLCFlagId);
                    if (enable == false)
                    {
                        // 削除
                        if (inventoryInfo.stack)
                        {
                            InventoryManager.Instance.RemoveStackStorageItem(inventoryInfo.id, inventoryInfo.count);
                        }
                        else
                        {
                            var item = InventoryManager.Instance.GetStorageItem(inventoryInfo.entityID);
                            InventoryManager.Instance.RemoveStorageItem(item);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 装備アイテム例外処理
        /// スロットに合わないアイテムタイプの装備を強制アンイクイップする。
        /// </summary>
        void FixExceptionEquipItem()
        {
            foreach (var pc in Instance.m_saveData.CharacterEntities)
            {
                if (pc != null)
                {
                    Dictionary<CharacterEntity.EquipSlot  ,ItemType> equipItemTypeDictionary = new Dictionary<CharacterEntity.EquipSlot, ItemType>();
                    equipItemTypeDictionary.Clear();
                    //武器装備
                    equipItemTypeDictionary.Add(CharacterEntity.EquipSlot.WEAPON_CENTER, ItemType.WEAPON);
                    equipItemTypeDictionary.Add(CharacterEntity.EquipSlot.WEAPON_LEFT , ItemType.WEAPON);
                    equipItemTypeDictionary.Add(CharacterEntity.EquipSlot.WEAPON_RIGHT, ItemType.WEAPON);
                    //プロテクター
                    equipItemTypeDictionary.Add(CharacterEntity.EquipSlot.PROTECTOR , ItemType.PROTECTOR);
                    //カラー
                    equipItemTypeDictionary.Add(CharacterEntity.EquipSlot.COLLAR , ItemType.COLLAR);
                    
                    List<CharacterEntity.EquipSlot> slots = new List<CharacterEntity.EquipSlot>();
                    slots.Clear();
                    //武器装備
                    slots.Add(CharacterEntity.EquipSlot.WEAPON_CENTER);
                    slots.Add(CharacterEntity.EquipSlot.WEAPON_LEFT);
                    slots.Add(CharacterEntity.EquipSlot.WEAPON_RIGHT);
                    //プロテクター
                    slots.Add(CharacterEntity.EquipSlot.PROTECTOR);
                    //カラー
                    slots.Add(CharacterEntity.EquipSlot.COLLAR);
                    
                    foreach (CharacterEntity.EquipSlot slot in slots)
                    {
                        var item = pc.GetEquipment(slot);
                        if (item != null)
                        {
                            // アイテムチェック
                            if (item.ItemType != equipItemTypeDictionary[slot])
                            {
                                // アイテムタイプが不正だったらアンイクを強制実行
                                Debug.LogWarning("装備アイテムに不正な例外を検出:" + slot + " ItemID:" + item.ItemId);
                                pc.Unequip(slot);
                                UiUtils.EquipEmptyWeapon(pc);
                            }
                        }
                    }//foreach
                }//if (pc != null)
            }//foreach
        }

        /// <summary>
        /// ライブラリをSteam用にコンパイルしているかどうかを取得する
        /// </summary>
        /// <returns></returns>
        public static bool IsSteamPlatform()
        {
            bool toReturn = false;
            #if STEAM
            toReturn = true;
            #endif
            return toReturn;
        }

        /// <summary>
        /// ライブラリをニンテンドースイッチ用にコンパイルしているかどうかを取得する
        /// </summary>
        /// <returns></returns>
        public static bool IsNintendoSwitchPlatform()
        {
            bool toReturn = false;
            #if NINTENDO_SWITCH
            toReturn = true;
            #endif
            return toReturn;
        }
        
        /// <summary>
        /// ライブラリをPS4用にコンパイルしているかどうかを取得する
        /// </summary>
        /// <returns></returns>
        public static bool IsPlayStation4Platform()
        {
            bool toReturn = false;
            #if PLAY_STATION_4
            toReturn = true;
            #endif
            return toReturn;
        }
    }
}
