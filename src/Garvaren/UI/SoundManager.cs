/*
 * Plays background music, jingles, sound effects and voices through AudioSource components that
 * are added at run time. Sound tables are first loaded from Resources, either blocking or by
 * coroutine. Initialize then copies their rows into dictionaries keyed by ID and finds or adds the
 * looping BGM source on the listener object. Play calls only look clips up in those dictionaries,
 * so Initialize must run after loading. Each effect or voice gets a new AudioSource, which is kept
 * in one list and destroyed by Update once it stops. Cross-fades, jingles and fade-outs run as
 * coroutines that report progress through boolean flags callers can poll.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Dogs.Core;
using Garvaren.Library;
using Rewired;

namespace Garvaren.UI
{
    /// <summary>
    /// Derives from Garvaren.Core.Singleton with itself as the type argument. Every coroutine here
    /// is started on this component, so they all end if it is destroyed or its GameObject is
    /// deactivated.
    /// </summary>
    public class SoundManager : Garvaren.Core.Singleton<SoundManager>
    {
        /// <summary>
        /// ゲーム内BGM
        /// </summary>
        public enum InGameBgmType
        {
            /// <summary>
            /// BGM_NONE is the starting value of _nowPlayBgmType, so the first cross-fade to any
            /// real type is never skipped as a repeat.
            /// </summary>
            BGM_NONE,               //なし
            M01_BATTLE,
            M02_BATTLE,
            M03_BATTLE,
            M04_BATTLE,
            M05_BATTLE,
            M06_BATTLE,
            M07_BATTLEBOSS,
            M08_BATTLEWANTED,
            M09_BATTLERIVAL,
            M10_BATTLEBOSSLAST01,
            M11_BATTLEBOSSLAST02,
            M12_BATTLEBOSSLAST03,
            M13_BATTLEBOSSLAST04,
            M14_ENDING,
            M15_TITLE,
            M16_CAMP01,
            M17_CAMP02,
            M18_CAMP03,
            M19_BATTLESLOW,
            M20_BATTLE,
            /// <summary>
            /// Never used as a dictionary key: CrossFadePlayInGameBgm swaps it for a GetRandomBgmId
            /// pick before any lookup.
            /// </summary>
            BGM_RANDOM,
            BGM_MUTE,
        }
        /// <summary>
        /// ジングル
        /// </summary>
        public enum JingleType
        {
            JINGLE_NONE,
            JINGLE_RESULT,
            JINGLE_DEAD,
            JINGLE_BOUNTY,
            JINGLE_QUESTSUCCESS,
        }
        /// <summary>
        /// SE種類
        /// </summary>
        public enum SeType
        {
            /// <summary>
            /// COMMON reads seTableDictionary and FX reads seTableFxDictionary in PlaySe and
            /// PlaySe3D.
            /// </summary>
            COMMON,
            ENEMY,
            FX
        }
        /// <summary>
        /// ボイスタイプ
        /// </summary>
        public enum VoiceType
        {
            /// <summary>
            /// VoiceResourceLoad treats ACTOR_A as the primary table and every other value, NONE
            /// included, as the B table.
            /// </summary>
            NONE,
            ACTOR_A,
            ACTOR_B,
            ACTOR_C,
        }


        /// <summary>
        /// Every effect and voice source this manager has started. CheckPlayingSe destroys the
        /// finished ones each frame, and IsSeSimultaneousPlay scans this list to throttle repeats.
        /// </summary>
        private List<AudioSource> listSeComponent = new List<AudioSource>();
        /// <summary>
        /// Keeps loaded enemy tables referenced until EnemySoundResourceUnLoad clears them before
        /// unused assets are released.
        /// </summary>
        private List<SoundTable> enemySoundTable = new List<SoundTable>();

        private float rootVolume = 1.0f;

        /// <summary>
        /// bgmVolume is the target level. PlayInGameBgm, the end of a cross-fade, the restore after
        /// a jingle and SetBgmVolume all bring bgmSource to this value.
        /// </summary>
        private float bgmVolume = 1.0f;
        /// <summary>
        /// Read only when a new effect or voice source is created, so a change does not reach
        /// sources that are already playing.
        /// </summary>
        private float seVolume = 1.0f;
        private float voiceVolume = 1.0f;

        // BGM対応
        private Dictionary<InGameBgmType, AudioClip> IngameBgmDictionary = new Dictionary<InGameBgmType, AudioClip>();

        // Jingle対応
        private Dictionary<JingleType, AudioClip> jingleDictionary = new Dictionary<JingleType, AudioClip>();

        // SE対応
        private Dictionary<string, AudioClip> seTableDictionary = new Dictionary<string, AudioClip>();

        // Voice対応
        private Dictionary<string, AudioClip> voiceTableDictionary = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Built once in Initialize and checked before the character voices in PlayVoice, so it
        /// survives each VoiceResourceLoad rebuild of voiceTableDictionary.
        /// </summary>
        private Dictionary<string, AudioClip> eventVoiceTableDictionary = new Dictionary<string, AudioClip>();

        // Fx対応
        private Dictionary<string, AudioClip> seTableFxDictionary = new Dictionary<string, AudioClip>();
        /// <summary>
        /// For each FX ID, tells SeFluctuationEffect whether to pick a random variant instead of
        /// the base clip. Initialize adds a row here for each ID it adds to seTableFxDictionary,
        /// and SeFluctuationEffect indexes it without a check.
        /// </summary>
        private Dictionary<string, bool> seTableFxFluctuationDictionary = new Dictionary<string, bool>();

        // 敵SE対応
        private Dictionary<string, AudioClip> seTableEnemyDictionary = new Dictionary<string, AudioClip>();

        // その他SE対応
        private Dictionary<string, string> seTableFowardDictionary = new Dictionary<string, string>();

        // マスタの敵SEテーブル
        private const string ENEMY_SOUNDTABLE_FOLDER = "ENEMY/";

        /// <summary>
        /// Despite the name, Initialize sets this to _soundListerObject. The 2D effect, voice,
        /// jingle and cross-fade sources are all added to it.
        /// </summary>
        private GameObject mainCamera;

        /// <summary>
        /// The current looping music source. CrossFadePlay destroys it and puts a new component
        /// here, so a reference held elsewhere can end up pointing at a destroyed source.
        /// </summary>
        private AudioSource bgmSource;
        /// <summary>
        /// Set only while a jingle component exists; PlayJingle refuses a second jingle while it is
        /// set.
        /// </summary>
        private AudioSource jingleSource;
        /// <summary>
        /// The public tables can be set in the inspector. Any left null are filled by
        /// SoundResourcesLoad or its async version, and Initialize reads all of them except
        /// voiceSoundTable.
        /// </summary>
        public SoundTable soundTable;
        public SoundTable fxTable;
        public BgmSoundTable bgmSoundTable;
        public JingleSoundTable jingleSoundTable;
        /// <summary>
        /// Filled only by VoiceResourceLoadCoroutine through AssetUtils, not by the general
        /// loaders.
        /// </summary>
        public SoundTable voiceSoundTable;
        public SoundTable eventVoiceSoundTable;

        /// <summary>
        /// Object that receives the BGM and 2D sources; Initialize copies it into mainCamera.
        /// </summary>
        [SerializeField] private GameObject _soundListerObject;

        /// <summary>
        /// Recorded only after a voice table finishes loading. VoiceResourceLoad compares its
        /// arguments with these to skip reloading the same table.
        /// </summary>
        private string _dogVoiceID = "";
        private VoiceType _dogVoiceType = VoiceType.ACTOR_A;

        /// <summary>
        /// Stops a second voice load from overlapping the first. It also makes PlayVoice return
        /// early while voiceTableDictionary is being rebuilt.
        /// </summary>
        private bool _voiceLoading = false;

        // SE同時発音抑制0(時間内の重複は発音しない、1は超えたら)0なら通常の半分
        float SE_SIMULTANEOUS_WAIT = 10.0f;

        // パーティ用
        private bool finishFadeOut = true;

        private void Start()
        {
        }

        /// <summary>
        /// Without this per-frame sweep, finished sources would pile up as components on the
        /// listener and target objects and in listSeComponent.
        /// </summary>
        private void Update()
        {
            // 再生し終わったSEの削除
            CheckPlayingSe();
        }

        private void FixedUpdate()
        {
        }

        /// <summary>
        /// サウンドリソースのロード
        /// </summary>
        public void SoundResourcesLoad()
        {
            // Uses blocking Resources.Load, and only for tables still null, so inspector
            // assignments are kept. The flag is set and cleared inside this one call, so no other
            // caller sees it as true.
            _soundResourcesLoading = true;

            if (soundTable == null)
            {
                soundTable = Resources.Load<SoundTable>("Common/CommonSoundTable");
            }
            if (fxTable == null)
            {
                fxTable = Resources.Load<SoundTable>("FXSoundTable");
            }
            if (bgmSoundTable == null)
            {
                bgmSoundTable = Resources.Load<BgmSoundTable>("BgmSoundTable");
            }
            if (jingleSoundTable == null)
            {
                jingleSoundTable = Resources.Load<JingleSoundTable>("JingleSoundTable");
            }
            if (eventVoiceSoundTable == null)
            {
                eventVoiceSoundTable = Resources.Load<SoundTable>("VoiceEventTable");
            }

            _soundResourcesLoading = false;
        }
        /// <summary>
        /// Holds the callback of the most recent async load request. Each coroutine calls this
        /// field when it finishes, not the callback it was started with.
        /// </summary>
        public delegate void ResourceLoadCallback();
        public ResourceLoadCallback resourceLoadCallback;
        /// <summary>
        /// _soundResourcesLoading is true while the full async table load runs, and both async
        /// entry points return early while it is set.
        /// </summary>
        private bool _soundResourcesLoading = false;
        /// <summary>
        /// _enemySoundLoding is true during EnemySoundLoadCoroutine and makes PlayEnemySe return
        /// early.
        /// </summary>
        private bool _enemySoundLoding = false;
        /// <summary>
        /// _nowCrossFade blocks new cross-fades and jingles. It is cleared one frame after
        /// CrossFadePlay installs the new source, and reset by the first Initialize that builds the
        /// dictionaries.
        /// </summary>
        private bool _nowCrossFade = false;
        /// <summary>
        /// _nowJinglePlaying covers both the jingle clip and the music fading back in afterwards,
        /// not just the clip.
        /// </summary>
        private bool _nowJinglePlaying = false;

        /// <summary>
        /// サウンドリソースの非同期ロード
        /// </summary>
        public void SoundResourcesLoadAsync(ResourceLoadCallback callBack)
        {
            // A call made while the full load is running is dropped, and its callback is never
            // called.
            if (_soundResourcesLoading == true)
            {
                return;
            }

            Debug.LogWarning("サウンドリソース非同期読み込み");
            // Stored before the coroutine starts because the coroutine reads the field, not a
            // parameter, when it finishes.
            resourceLoadCallback = callBack;
            StartCoroutine(SoundResourcesLoadAsyncCoroutine());
        }
        /// <summary>
        /// Loads each missing table one after another, yielding each frame until that request is
        /// done.
        /// </summary>
        private IEnumerator SoundResourcesLoadAsyncCoroutine()
        {
            _soundResourcesLoading = true;

            ResourceRequest asyncLoadRequest;

            if (soundTable == null)
            {
                asyncLoadRequest = Resources.LoadAsync<SoundTable>("Common/CommonSoundTable");
                while (!asyncLoadRequest.isDone)
                {
                    yield return null;
                }
                // The as cast leaves the field null if the asset is missing or of another type, so
                // the next load call will try that table again.
                soundTable = asyncLoadRequest.asset as SoundTable;
            }
            if (fxTable == null)
            {
                asyncLoadRequest = Resources.LoadAsync<SoundTable>("FXSoundTable");
                while (!asyncLoadRequest.isDone)
                {
                    yield return null;
                }
                fxTable = asyncLoadRequest.asset as SoundTable;
            }
            if (bgmSoundTable == null)
            {
                asyncLoadRequest = Resources.LoadAsync<BgmSoundTable>("BgmSoundTable");
                while (!asyncLoadRequest.isDone)
                {
                    yield return null;
                }
                bgmSoundTable = asyncLoadRequest.asset as BgmSoundTable;
            }
            if (jingleSoundTable == null)
            {
                asyncLoadRequest = Resources.LoadAsync<JingleSoundTable>("JingleSoundTable");
                while (!asyncLoadRequest.isDone)
                {
                    yield return null;
                }
                jingleSoundTable = asyncLoadRequest.asset as JingleSoundTable;
            }
            if (eventVoiceSoundTable == null)
            {
                asyncLoadRequest = Resources.LoadAsync<SoundTable>("VoiceEventTable");
                while (!asyncLoadRequest.isDone)
                {
                    yield return null;
                }
                eventVoiceSoundTable = asyncLoadRequest.asset as SoundTable;
            }

            // 非同期用
            Debug.LogWarning("非同期サウンドリソース読み込み完了");
            // The callback runs before the flag is cleared, so IsLoadingSoundResources still
            // returns true inside it.
            resourceLoadCallback();
            _soundResourcesLoading = false;
        }
        public bool IsLoadingSoundResources()
        {
            return _soundResourcesLoading;
        }

        /// <summary>
        /// BGMのみのリソースロード
        /// </summary>
        public void BgmResourcesLoadAsync(string tableName, ResourceLoadCallback callBack)
        {
            // Dropped while the full table load is running.
            if (_soundResourcesLoading == true)
            {
                return;
            }

            Debug.LogWarning("BGMのみ：サウンドリソース非同期読み込み");
            resourceLoadCallback = callBack;
            StartCoroutine(BgmResourcesLoadAsyncCoroutine(tableName));
        }
        /// <summary>
        /// Unlike the full loader, this always loads the named table and replaces any bgmSoundTable
        /// already set. It then rebuilds the BGM dictionary itself, so new tracks take effect
        /// without Initialize.
        /// </summary>
        private IEnumerator BgmResourcesLoadAsyncCoroutine(string tableName)
        {
            ResourceRequest asyncLoadRequest;

            asyncLoadRequest = Resources.LoadAsync<BgmSoundTable>(tableName);
            while (!asyncLoadRequest.isDone)
            {
                yield return null;
            }
            bgmSoundTable = asyncLoadRequest.asset as BgmSoundTable;


            // Cleared first so that types missing from the new table stop resolving. The first row
            // for a type wins and rows without a clip are skipped; for example, two rows for
            // M01_BATTLE keep only the earlier one.
            IngameBgmDictionary.Clear();
            foreach (var bgmData in bgmSoundTable.bgmData)
            {
                if (!IngameBgmDictionary.ContainsKey(bgmData.bgmType) && bgmData.clipData != null)
                {
                    IngameBgmDictionary.Add(bgmData.bgmType, bgmData.clipData);
                }
            }

            resourceLoadCallback();
            Debug.LogWarning("BGMのみ：非同期サウンドリソース読み込み完了");
            _soundResourcesLoading = false;
        }

        /// <summary>
        /// ボイスリソースのロード
        /// </summary>
        public void VoiceResourceLoad(string dogID, VoiceType voiceType = VoiceType.ACTOR_A)
        {
            // A reload happens only when the ID or voice type differs from the last finished load.
            // SetVoiceType clears the recorded ID when the type changes, so a later call
            // reloads.
            if (_dogVoiceID != dogID || _dogVoiceType != voiceType)
            {
                // The three lists sort character IDs into voice table families. They are rebuilt
                // on every call that passes the check above, and an ID found in none of them falls
                // back to VoiceShibaTable whatever the voice type.
                List<string> listDoguniShiba = new List<string>();
                List<string> listDoguniDorber = new List<string>();
                List<string> listDoguniBull = new List<string>();

                string tableName = "";

                    listDoguniShiba.Add("DC001");
                    listDoguniShiba.Add("DC004");
                    listDoguniShiba.Add("DC005");
                    listDoguniShiba.Add("DC006");
                    listDoguniShiba.Add("DC017");
                    listDoguniShiba.Add("DC018");
                    listDoguniShiba.Add("DC019");
                    listDoguniShiba.Add("DC020");
                    listDoguniShiba.Add("DC_2P");

                    listDoguniDorber.Add("DC002");
                    listDoguniDorber.Add("DC007");
                    listDoguniDorber.Add("DC008");
                    listDoguniDorber.Add("DC009");
                    listDoguniDorber.Add("DC013");
                    listDoguniDorber.Add("DC014");
                    listDoguniDorber.Add("DC015");
                    listDoguniDorber.Add("DC016");

                    listDoguniBull.Add("DC003");
                    listDoguniBull.Add("DC010");
                    listDoguniBull.Add("DC011");
                    listDoguniBull.Add("DC012");

                    // Any type other than ACTOR_A selects the B table; for example, DC004 with
                    // ACTOR_B gives VoiceShibaBTable.
                    if (listDoguniShiba.Contains(dogID))
                    {
                        if (voiceType == VoiceType.ACTOR_A)
                        {
                            tableName = "VoiceShibaTable";
                        }
                        else
                        {
                            tableName = "VoiceShibaBTable";
                        }
                    }
                    else if (listDoguniDorber.Contains(dogID))
                    {
                        if (voiceType == VoiceType.ACTOR_A)
                        {
                            tableName = "VoiceDorberTable";
                        }
                        else
                        {
                            tableName = "VoiceDorberBTable";
                        }
                    }
                    else if (listDoguniBull.Contains(dogID))
                    {
                        if (voiceType == VoiceType.ACTOR_A)
                        {
                            tableName = "VoiceBullTable";
                        }
                        else
                        {
                            tableName = "VoiceBullBTable";
                        }
                    }
                    else
                    {
                        tableName = "VoiceShibaTable";
                    }

                Debug.LogWarning("ボイス読み込み対象:" + tableName);

                // A request made while a load runs is dropped, not queued. Because _dogVoiceID
                // changes only at the end of a load, calling again after IsVoiceResourceLoading
                // turns false still reloads if the wanted table differs.
                if (!_voiceLoading)
                {
                    StartCoroutine(VoiceResourceLoadCoroutine(tableName, dogID, voiceType));
                }
            }
        }
        /// <summary>
        /// Waits for AssetUtils.LoadAsset to report through its callback, then rebuilds
        /// voiceTableDictionary from the loaded table and asks Unity to release assets nothing
        /// references.
        /// </summary>
        private IEnumerator VoiceResourceLoadCoroutine(string tableName, string dogID, VoiceType voiceType)
        {
            _voiceLoading = true;

            bool loadFlag = false;
            // The lambda both stores the table and releases the wait loop below, which checks once
            // per frame.
            AssetUtils.LoadAsset<SoundTable>(tableName, (soundtable) => { voiceSoundTable = soundtable; loadFlag = true; return; }, false, true);
            while(!loadFlag)
            {
                yield return null;
            }
            // As in the other table builders, the first row per ID wins and rows without a clip
            // are dropped.
            voiceTableDictionary.Clear();
            foreach (var seData in voiceSoundTable.seData)
            {
                if (!voiceTableDictionary.ContainsKey(seData.seID) && seData.clipData != null)
                {
                    voiceTableDictionary.Add(seData.seID, seData.clipData);
                }
            }
            // 不要情報はアンロード
            StartCoroutine(ResourceUnload());
            // Recorded only after the dictionary is rebuilt, so while a load is pending
            // VoiceResourceLoad still compares against the previous table.
            _dogVoiceID = dogID;
            _dogVoiceType = voiceType;
            _voiceLoading = false;
        }
        public bool IsVoiceResourceLoading()
        {
            return _voiceLoading;
        }

        /// <summary>
        /// ボイスタイプ選択
        /// </summary>
        public void SetVoiceType(VoiceType voiceType)
        {
            // Nothing is loaded here; the new type takes effect at the next VoiceResourceLoad
            // call.
            if (_dogVoiceType != voiceType)
            {
                _dogVoiceID = "";
            }
            _dogVoiceType = voiceType;
        }

        /// <summary>
        /// ボイスタイプ取得
        /// </summary>
        public VoiceType GetVoiceType()
        {
            return _dogVoiceType;
        }

        /// <summary>
        /// 敵固有SEのロード
        /// </summary>
        public void EnemySoundResourceLoadAsync(List<string> listEnemyID)
        {
        }
        /// <summary>
        /// Loads one sound table per distinct enemy asset name from the ENEMY/ Resources folder and
        /// merges its clips into seTableEnemyDictionary. IDs unknown to MasterManager.Enemies are
        /// skipped, and a yield after each ID spreads the work over frames.
        /// </summary>
        private IEnumerator EnemySoundLoadCoroutine(List<string> listEnemyID)
        {
            _enemySoundLoding = true;
            List<string> listLoadeadAssetName = new List<string>();
            listLoadeadAssetName.Clear();

            foreach (string enemyID in listEnemyID)
            {
                if (MasterManager.Enemies.Dict.ContainsKey(enemyID))
                {
                    string assetName = MasterManager.Enemies.Dict[enemyID].AssetName;
                    // Enemies that share an AssetName load their table only once per call; two IDs
                    // mapping to the same asset cause a single LoadAsync.
                    if (!listLoadeadAssetName.Contains(assetName))
                    {
                        listLoadeadAssetName.Add(assetName);

                        ResourceRequest asyncLoadRequest = Resources.LoadAsync<SoundTable>(ENEMY_SOUNDTABLE_FOLDER + assetName);
                        while (!asyncLoadRequest.isDone)
                        {
                            yield return null;
                        }
                        SoundTable loadEnemySoundTable = asyncLoadRequest.asset as SoundTable;
                        // A missing table is logged and skipped. Here continue also skips the
                        // yield at the end of the loop body, so the next ID is handled in the same
                        // frame.
                        if (loadEnemySoundTable == null)
                        {
                            Debug.LogWarning("EnemySoundResource Not Found! " + assetName);
                            continue;
                        }

                        enemySoundTable.Add(loadEnemySoundTable);

                        foreach (var seData in loadEnemySoundTable.seData)
                        {
                            string seID = seData.seID;
                            // Spaces are removed from IDs before they are used as keys, so "a b"
                            // and "ab" share one entry and the first one loaded wins.
                            seID = seID.Replace(" ", "");
                            if (!seTableEnemyDictionary.ContainsKey(seID) && seData.clipData != null)
                            {
                                seTableEnemyDictionary.Add(seID, seData.clipData);
                            }
                        }
                    }
                }

                yield return null;
            }

            _enemySoundLoding = false;
            yield return null;
        }
        /// <summary>
        /// Drops the dictionary and table references first so that UnloadUnusedAssets can release
        /// the enemy clips.
        /// </summary>
        public void EnemySoundResourceUnLoad()
        {
            seTableEnemyDictionary.Clear();
            enemySoundTable.Clear();
            StartCoroutine(ResourceUnload());
        }

        /// <summary>
        /// Public so callers can yield on it; it resumes once Unity's pass over unreferenced assets
        /// completes.
        /// </summary>
        public IEnumerator ResourceUnload()
        {
            yield return Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// 初期化
        /// </summary>
        private bool makedDictionary = false;
        /// <summary>
        /// Returns at once while soundTable is null, so loading must finish first. The dictionaries
        /// are built only by the first call that gets past that check. Later calls only fetch the
        /// BGM source again and flush the effect sources, so later table loads other than
        /// BgmResourcesLoadAsync are not picked up.
        /// </summary>
        public void Initialize()
        {
            if (soundTable == null)
            {
                return;
            }

            if (!makedDictionary)
            {
                IngameBgmDictionary.Clear();
                // Only soundTable is checked above. The BGM, FX, jingle and event voice tables
                // read here must also be loaded before this call.
                foreach (var bgmData in bgmSoundTable.bgmData)
                {
                    if (!IngameBgmDictionary.ContainsKey(bgmData.bgmType) && bgmData.clipData != null)
                    {
                        IngameBgmDictionary.Add(bgmData.bgmType, bgmData.clipData);
                    }
                }
                seTableDictionary.Clear();
                seTableFxFluctuationDictionary.Clear();
                seTableFowardDictionary.Clear();
                foreach (var seData in soundTable.seData)
                {
                    if (!seTableDictionary.ContainsKey(seData.seID) && seData.clipData != null)
                    {
                        seTableDictionary.Add(seData.seID, seData.clipData);
                        // A forward row makes one ID play another ID's clip. Only rows that have a
                        // clip of their own can register a forward.
                        if (!string.IsNullOrEmpty(seData.forwardSeID) && seData.forwardSeID != "")
                        {
                            seTableFowardDictionary.Add(seData.seID, seData.forwardSeID);
                        }
                    }
                }
                foreach (var seData in fxTable.seData)
                {
                    if (!seTableFxDictionary.ContainsKey(seData.seID) && seData.clipData != null)
                    {
                        seTableFxDictionary.Add(seData.seID, seData.clipData);
                        // Added together with the clip, so every FX ID has a fluctuation flag.
                        seTableFxFluctuationDictionary.Add(seData.seID, seData.fluctuationEffect);
                        if (!string.IsNullOrEmpty(seData.forwardSeID) && seData.forwardSeID != "")
                        {
                            seTableFowardDictionary.Add(seData.seID, seData.forwardSeID);
                        }
                    }
                }
                jingleDictionary.Clear();
                foreach (var jingleData in jingleSoundTable.jingleData)
                {
                    if (!jingleDictionary.ContainsKey(jingleData.jingleType) && jingleData.clipData != null)
                    {
                        jingleDictionary.Add(jingleData.jingleType, jingleData.clipData);
                    }
                }
                eventVoiceTableDictionary.Clear();
                foreach (var seData in eventVoiceSoundTable.seData)
                {
                    if (!eventVoiceTableDictionary.ContainsKey(seData.seID) && seData.clipData != null)
                    {
                        eventVoiceTableDictionary.Add(seData.seID, seData.clipData);
                    }
                }
                makedDictionary = true;

                // Cleared here so that a cross-fade flag left over from before initialisation
                // cannot block music.
                _nowCrossFade = false;
            }

            // メインカメラにコンポーネント追加
            mainCamera = _soundListerObject;

            // BGMリソース追加
            if (mainCamera != null)
            {
                // An AudioSource already on the listener object is reused with its settings. Only
                // a newly added one is set to loop at volume 0, so it stays silent until
                // PlayInGameBgm or a cross-fade applies bgmVolume.
                bgmSource = mainCamera.GetComponent<AudioSource>();
                if (bgmSource == null)
                {
                    bgmSource = mainCamera.AddComponent<AudioSource>();
                    bgmSource.loop = true;
                    bgmSource.volume = 0;
                }
            }

            if (mainCamera != null && bgmSource == null)
            {
                Debug.LogWarning("SoundManager BgmSource NULL!");
            }

            // 再生中SEの削除（初期化時）
            CheckPlayingSe(false);
            // CheckPlayingSe(false) has just destroyed every tracked source, playing or not; the
            // Clear drops any entries that remain.
            listSeComponent.Clear();
        }

        /// <summary>
        /// BGM準備チェック
        /// </summary>
        public bool IsStanbyBgm()
        {
            // True once Initialize has found or added the BGM source; it says nothing about
            // whether any clips were loaded.
            if (bgmSource == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ゲーム用BGM再生
        /// </summary>
        public void PlayInGameBgm(InGameBgmType playType)
        {
            // Switches the clip at once with no fade and ignores types that are unknown or have no
            // clip. It leaves _nowPlayBgmType unchanged, so a later cross-fade to the same type
            // still plays.
            if (IngameBgmDictionary == null)
            {
                return;
            }
            if (!IngameBgmDictionary.ContainsKey(playType))
            {
                return;
            }
            if (IngameBgmDictionary[playType] == null)
            {
                return;
            }

            bgmSource.clip = IngameBgmDictionary[playType];
            bgmSource.volume = bgmVolume;
            bgmSource.Play();
        }

        /// <summary>
        /// _nowPlayBgmType is the track installed by the last completed cross-fade;
        /// _lastRamdomPlayBgmType is the last random pick.
        /// </summary>
        private InGameBgmType _nowPlayBgmType = InGameBgmType.BGM_NONE;
        private InGameBgmType _lastRamdomPlayBgmType = InGameBgmType.BGM_NONE;

        /// <summary>
        /// ゲーム用BGM再生（クロスフェード）
        /// </summary>
        public void CrossFadePlayInGameBgm(InGameBgmType playType,bool forcePlay = false)
        {
            Debug.LogWarning(">>>PlayCrossFade_A:" + playType);
            // The random pick is made before the same-track test, so BGM_RANDOM is still skipped
            // when it lands on the track already playing, for example M03_BATTLE while M03_BATTLE
            // plays.
            if (playType == InGameBgmType.BGM_RANDOM)
            {
                playType = GetRandomBgmId();
                _lastRamdomPlayBgmType = playType;
            }
            if (_nowPlayBgmType == playType && !forcePlay)
            {
                return;
            }
            // Requests made during a fade are dropped, not queued. With forcePlay the current
            // track starts again on a new source.
            if (_nowCrossFade)
            {
                return;
            }
            // The flag is set after the dictionary checks, only when the coroutine that clears it
            // is started.
            if (IngameBgmDictionary == null)
            {
                return;
            }
            if (!IngameBgmDictionary.ContainsKey(playType))
            {
                return;
            }
            if (IngameBgmDictionary[playType] == null)
            {
                return;
            }
            _nowCrossFade = true;
            StartCoroutine(CrossFadePlay(playType));
        }
        public bool IsCorssFading()
        {
            return _nowCrossFade;
        }

        /// <summary>
        /// Picks evenly from the eleven listed types. The previous pick is not excluded, so the
        /// same track can come up twice in a row.
        /// </summary>
        private InGameBgmType GetRandomBgmId()
        {
            List<InGameBgmType> listBgm = new List<InGameBgmType>();

            listBgm.Clear();

            listBgm.Add(InGameBgmType.M01_BATTLE);
            listBgm.Add(InGameBgmType.M02_BATTLE);
            listBgm.Add(InGameBgmType.M03_BATTLE);
            listBgm.Add(InGameBgmType.M04_BATTLE);
            listBgm.Add(InGameBgmType.M05_BATTLE);
            listBgm.Add(InGameBgmType.M06_BATTLE);
            listBgm.Add(InGameBgmType.M09_BATTLERIVAL);
            listBgm.Add(InGameBgmType.M11_BATTLEBOSSLAST02);
            listBgm.Add(InGameBgmType.M13_BATTLEBOSSLAST04);

            listBgm.Add(InGameBgmType.M10_BATTLEBOSSLAST01);
            listBgm.Add(InGameBgmType.M12_BATTLEBOSSLAST03);

            // The integer overload of Random.Range excludes the upper bound, so the index runs
            // from 0 to Count - 1, here 0 to 10.
            int random = UnityEngine.Random.Range(0, listBgm.Count);

            return listBgm[random];
        }

        /// <summary>
        /// ゲーム用BGM再生（クロスフェード時の処理）
        /// </summary>
        private IEnumerator CrossFadePlay(InGameBgmType playType)
        {
            // Starts the new track on a second source at volume 0. Each frame it lowers the old
            // source and raises the new one by the same step, using unscaled time so the fade
            // keeps running when Time.timeScale is 0.
            AudioSource crossFadeBgmSource;

            crossFadeBgmSource = mainCamera.AddComponent<AudioSource>();
            crossFadeBgmSource.loop = true;
            crossFadeBgmSource.clip = IngameBgmDictionary[playType];
            crossFadeBgmSource.volume = 0;
            crossFadeBgmSource.Play();

            float crossFadeVolume = 0;
            float baseBgmVolume = bgmSource.volume;
            float tempBgmVolume = bgmSource.volume;
            // The rate is one volume unit per second. With the old source at 0.8 and bgmVolume at
            // 1, the loop ends after about 0.8 s with the new source near 0.8, and it then jumps
            // to 1.
            float crossFadeTime = 1f;
            while (true)
            {
                baseBgmVolume -= crossFadeTime * Time.unscaledDeltaTime;
                crossFadeVolume += crossFadeTime * Time.unscaledDeltaTime;

                // If the old source disappears mid-fade, the loop stops and the new source still
                // takes over below.
                if (bgmSource == null)
                {
                    Debug.LogError("SoundManager CrossFadePlay bgmSource is NULL.");
                    break;
                }

                // フェードアウト完了
                if (baseBgmVolume < 0)
                {
                    baseBgmVolume = 0;
                    bgmSource.volume = baseBgmVolume;
                    crossFadeVolume = bgmVolume;
                    crossFadeBgmSource.volume = crossFadeVolume;
                    yield return null;
                    break;
                }
                else
                {
                    bgmSource.volume = baseBgmVolume;
                }
                crossFadeBgmSource.volume = crossFadeVolume;
                yield return null;
            }
            if (bgmSource != null)
            {
                // Destroy takes effect at the end of the frame. After that, Unity's overloaded
                // null check treats the field as null and the wait ends.
                Destroy(bgmSource);
                while (bgmSource != null)
                {
                    yield return null;
                }
            }
            Debug.LogWarning("BGMクロスフェード完了A：" + playType);
            // The new source becomes bgmSource only here, so SetBgmVolume, StopBGM and SetBGMPitch
            // act on the old source during the fade. A pitch set earlier is not copied to the new
            // component.
            bgmSource = crossFadeBgmSource;
            bgmSource.volume = bgmVolume;
            Debug.LogWarning("BGMクロスフェード完了B：" + playType);
            _nowPlayBgmType = playType;
            yield return null;
            // The flag drops one frame after the swap, so pollers see the new source already in
            // place.
            _nowCrossFade = false;
            yield return null;
        }

        /// <summary>
        /// BGMのpitch指定
        /// </summary>
        public void SetBGMPitch(float setPitch)
        {
            if (bgmSource == null)
            {
                return;
            }
            bgmSource.pitch = setPitch;
        }

        /// <summary>
        /// 再生中BGM停止
        /// </summary>
        public void StopBGM()
        {
            if (bgmSource == null)
            {
                return;
            }
            // Stops without a fade and leaves _nowPlayBgmType unchanged, so a cross-fade to that
            // same type is ignored unless forcePlay is set.
            bgmSource.Stop();
        }

        /// <summary>
        /// ジングル再生
        /// </summary>
        public void PlayJingle(JingleType jingleType)
        {
            // A request during a cross-fade is dropped; PlayWantedKillCoroutine waits out fades
            // before calling this.
            if (_nowCrossFade)
            {
                return;
            }

            // The flag is set after the duplicate and missing-type checks, only when the
            // coroutine that clears it is started.
            // 再生中のジングルは重複ブロック
            if (jingleSource != null)
            {
                return;
            }
            // ジングルのタイプ指定チェック
            if (!jingleDictionary.ContainsKey(jingleType))
            {
                return;
            }

            _nowJinglePlaying = true;
            // The jingle is its own non-looping source on the listener object and plays at
            // bgmVolume, not seVolume.
            jingleSource = mainCamera.AddComponent<AudioSource>();
            jingleSource.clip = jingleDictionary[jingleType];
            jingleSource.loop = false;
            jingleSource.volume = bgmVolume;

            float tempbgmVolume = bgmSource.volume;
            // The music is cut to silence at once, not faded; JinglePlayingCoroutine brings it
            // back afterwards.
            bgmSource.volume = 0.0f;
            jingleSource.Play();

            StartCoroutine(JinglePlayingCoroutine());
        }
        /// <summary>
        /// Checks every frame until the clip stops, destroys the source, then raises the music by
        /// one volume unit per unscaled second up to bgmVolume. Going from 0 to a bgmVolume of 0.5
        /// takes about 0.5 s.
        /// </summary>
        private IEnumerator JinglePlayingCoroutine()
        {
            while (jingleSource != null)
            {
                if (jingleSource.isPlaying == false || jingleSource == null)
                {
                    break;
                }
                yield return null;
            }

            if (jingleSource != null)
            {
                Destroy(jingleSource);
            }

            if (bgmSource != null)
            {
                // Fading toward bgmVolume rather than a saved level means a SetBgmVolume call made
                // during the jingle sets the level the music returns to.
                while (bgmSource.volume < bgmVolume)
                {
                    bgmSource.volume = bgmSource.volume + Time.unscaledDeltaTime;
                    if (bgmSource.volume > bgmVolume)
                    {
                        bgmSource.volume = bgmVolume;
                    }
                    yield return null;
                }
            }
            _nowJinglePlaying = false;

            yield return null;
        }

        /// <summary>
        /// ジングル中か
        /// </summary>
        public bool IsJinglePlaying()
        {
            return _nowJinglePlaying;
        }

        /// <summary>
        /// 再生中のBGMを徐々にフェードアウト　パーティ演出用
        /// </summary>
        public bool IsFinishFadeOut()
        {
            return finishFadeOut;
        }

        /// <summary>
        /// finishFadeOut is set false before the coroutine starts, so IsFinishFadeOut reports false
        /// from this call until the fade ends. The coroutine is started by name, so it can be
        /// stopped with StopCoroutine("BgmFadeOut").
        /// </summary>
        public void NowPlayingBgmFadeOut()
        {
            finishFadeOut = false;
            StartCoroutine("BgmFadeOut");
        }
        /// <summary>
        /// Starts from bgmVolume, not the source's current volume, and drops two units per scaled
        /// second: 1.0 reaches 0 in about 0.5 s, and the fade stalls while Time.timeScale is 0.
        /// bgmVolume itself is left alone, so the music stays silent until something sets its
        /// volume again.
        /// </summary>
        IEnumerator BgmFadeOut()
        {

            if (bgmSource != null)
            {
                float bgmvol = bgmVolume;

                while (bgmvol > 0)
                {
                    bgmvol = bgmvol - Time.deltaTime * 2;

                    if (bgmSource != null)
                    {
                        if (bgmvol < 0)
                        {
                            // Setting -1 makes the loop condition fail once the source has been
                            // silenced.
                            bgmvol = -1.0f;
                            bgmSource.volume = 0;
                        }
                        else
                        {
                            bgmSource.volume = bgmvol;
                        }
                    }

                    yield return null;
                }

                if (bgmSource != null)
                {
                    bgmSource.volume = 0;
                }
            }
            finishFadeOut = true;
        }

        /// <summary>
        /// グルドライブ時のサウンド感強化用　GunBaseで使用していた処理だがSEとして再生するため無効化
        /// </summary>
        private float sePitchChange = 0;
        private float pitchChangeWait = 0;


        private void SePitchChangeWait()
        {
            pitchChangeWait += Time.deltaTime;
            if (pitchChangeWait > 1.5f)
            {
                pitchChangeWait = 1.5f;
                sePitchChange = 0;
            }
        }

        /// <summary>
        /// SE再生
        /// </summary>
        public void PlaySe(string seID, SeType type = SeType.COMMON)
        {
            // Replaces the ID once through the forward table (one step, not chained). It then
            // checks the clip against the repeat throttle, adds a new 2D source to the listener
            // object, plays it at seVolume and tracks it for cleanup.
            bool playBlock = false;
            if (mainCamera == null)
            {
                return;
            }

            // 音源指定
            AudioSource seSource = null;
            float playSeValue = seVolume;

            // 流用処理（１つのIDでパターン２つの場合）
            string forwardSeID;
            // If X forwards to Y, Y is the ID looked up in both the common and FX dictionaries.
            if (seTableFowardDictionary.ContainsKey(seID) == true)
            {
                forwardSeID = seTableFowardDictionary[seID];
                seID = forwardSeID;
            }

            if (type == SeType.COMMON)
            {
                if (seTableDictionary.ContainsKey(seID) == false)
                {
                    Debug.LogWarning("SoundManager Play SeType.COMMON Not Found ID:" + seID);
                    return;
                }
                AudioClip sound = seTableDictionary[seID];
                // The throttle compares clip objects, so two IDs that share one clip also block
                // each other.
                if (IsSeSimultaneousPlay(sound))
                {
                    // 再生抑制
                    return;
                }

                seSource = mainCamera.AddComponent<AudioSource>();
                seSource.clip = seTableDictionary[seID];
                playSeValue = seVolume;
            }
            else if (type == SeType.FX)
            {
                if (seTableFxDictionary.ContainsKey(seID) == false)
                {
                    return;
                }

                // For FX the variant is chosen before the throttle check, so only a repeat of that
                // exact variant clip is blocked.
                AudioClip sound = SeFluctuationEffect(seID);
                if (IsSeSimultaneousPlay(sound))
                {
                    // 再生抑制
                    return;
                }

                seSource = mainCamera.AddComponent<AudioSource>();
                if (seTableFxDictionary.ContainsKey(seID))
                {
                    seSource.clip = sound;
                }
                else
                {
                    Debug.LogWarning("SoundManager Weapon SE NotFound:" + seID);
                }
                playSeValue = seVolume;
            }
            else if (type == SeType.ENEMY)
            {
                return;
            }

            // 音源チェック
            if (seSource == null)
            {
                return;
            }
            if (seSource.clip == null)
            {
                if (seSource != null)
                {
                    Destroy(seSource);
                }
                return;
            }

            // SE再生
            float addPitch = 0.0f;

            if (playBlock == true)
            {
                if (seSource != null)
                {
                    Destroy(seSource);
                }
                return;
            }

            seSource.pitch = 1.0f + addPitch;
            seSource.volume = playSeValue;
            seSource.Play();
            // Tracking the source lets Update destroy it when the clip ends and lets later calls
            // throttle against it.
            listSeComponent.Add(seSource);
        }

        /// <summary>
        /// 敵SE再生
        /// </summary>
        public void PlayEnemySe(string eventID)
        {
            // Returns during an enemy table load; otherwise the ID goes to PlaySe with
            // SeType.ENEMY.
            if (_enemySoundLoding)
            {
                // 敵Seロード中なら処理しない
                return;
            }

            PlaySe(eventID, SeType.ENEMY);
        }

        /// <summary>
        /// 敵SE再生
        /// </summary>
        public void PlayEnemySe3D(GameObject obj, string eventID, float distance)
        {
            PlaySe3D(obj, eventID, distance, SeType.ENEMY);
        }

        /// <summary>
        /// FxSE再生
        /// </summary>
        public void PlayFxEffectSe3D(GameObject obj, string seID, float distance = 10f)
        {
            PlaySe3D(obj, seID, distance, SeType.FX);
        }

        /// <summary>
        /// SEテーブルからの自動再生追加
        /// </summary>
        public void PlaySeFromSoundTable()
        {
        }

        /// <summary>
        /// SE再生（距離減衰あり）
        /// </summary>
        public void PlaySe3D(GameObject obj, string seID, float maxDistance = 10f, SeType type = SeType.COMMON)
        {
            // 音源指定
            AudioSource seSource = null;
            // Follows the same lookup path as PlaySe, but adds the source to the target object so
            // the sound moves with it, with full 3D blend and linear falloff out to maxDistance.
            float playSeValue = seVolume;

            if (obj == null)
            {
                Debug.LogWarning("SoundManager Tareget GameObject Not Found");
                return;
            }

            // 流用処理（１つのIDでパターン２つの場合）
            string forwardSeID;
            if (seTableFowardDictionary.ContainsKey(seID) == true)
            {
                forwardSeID = seTableFowardDictionary[seID];
                seID = forwardSeID;
            }

            // Seの種類に応じて、テーブルから参照し、音源をセット
            if (type == SeType.COMMON)
            {
                AudioClip sound = seTableDictionary[seID];

                if (IsSeSimultaneousPlay(sound))
                {
                    // 再生抑制
                    return;
                }

                seSource = obj.AddComponent<AudioSource>();
                seSource.clip = seTableDictionary[seID];
                playSeValue = seVolume;

            }
            else if (type == SeType.FX)
            {
                if (seTableFxDictionary.ContainsKey(seID) == false)
                {
                    return;
                }

                AudioClip sound = SeFluctuationEffect(seID);

                if (IsSeSimultaneousPlay(sound))
                {
                    // 再生抑制
                    return;
                }

                seSource = obj.AddComponent<AudioSource>();
                if (seTableFxDictionary.ContainsKey(seID))
                {
                    seSource.clip = sound;
                }
                else
                {
                    Debug.LogWarning("SoundManager Weapon SE NotFound:" + seID);
                }
                playSeValue = seVolume;
            }
            else if (type == SeType.ENEMY)
            {
                playSeValue = seVolume;
                return;
            }

            // 音源チェック
            if (seSource == null)
            {
                return;
            }
            if (seSource.clip == null)
            {
                if (seSource != null)
                {
                    Destroy(seSource);
                }
                return;
            }

            // AudioSourceパラメータ設定
            seSource.spatialBlend = 1f;  // 3D対応 (2Dは0)
            seSource.rolloffMode = AudioRolloffMode.Linear; // 音の減衰タイプ 距離に比例して音が減衰
            // With minDistance 1 and maxDistance 10, linear rolloff gives full volume within 1
            // unit, about half at 5.5 units and silence from 10 units on.
            seSource.minDistance = 1f;

            // 減衰で音が小さくなる距離調整
            seSource.maxDistance = maxDistance;

            // SE再生
            float addPitch = 0.0f;

            seSource.pitch = 1.0f + addPitch;
            seSource.volume = playSeValue;
            seSource.Play();
            // The component stays on obj until Update finds it has stopped playing.
            listSeComponent.Add(seSource);
        }

        /// <summary>
        /// SE［Fx］タイプ変動（低、中、高）
        /// </summary>
        private AudioClip SeFluctuationEffect(string seID)
        {
            // With the flag set, it checks which of seID#F00, seID#F01 and seID#F02 exist and
            // picks one evenly; with only #F00 and #F02 present, each has a half chance. Without
            // the flag it returns the base clip, and the callers have already checked that seID is
            // a key.
            int fluctuationNum = 3;
            if (seTableFxFluctuationDictionary[seID])
            {
                List<string> listSeID = new List<string>();
                for (int i = 0; i < fluctuationNum; i++)
                {
                    string fx = seID + "#F0" + i;
                    if (seTableFxDictionary.ContainsKey(fx))
                    {
                        listSeID.Add("#F0" + i);
                    }
                }
                string tempSeID = seID + listSeID[UnityEngine.Random.Range(0, listSeID.Count)];
                if (seTableFxDictionary.ContainsKey(tempSeID))
                {
                    seID = tempSeID;
                }
            }
            return seTableFxDictionary[seID];
        }

        /// <summary>
        /// ボイス再生
        /// </summary>
        public void PlayVoice(string voiceID)
        {
            // Returns early while a voice table loads. An event voice wins over a character voice
            // with the same ID, and only character voices get a random variant.
            if (mainCamera == null)
            {
                return;
            }

            if (_voiceLoading)
            {
                return;
            }

            if (!voiceTableDictionary.ContainsKey(voiceID) && !eventVoiceTableDictionary.ContainsKey(voiceID))
            {
                Debug.LogWarning("SoundManager Voice Not Found:" + voiceID);
                return;
            }

            // 音源指定
            AudioSource voiceSource = null;
            float playVoiceValue = voiceVolume;

            AudioClip voiceClip = null;
            if (eventVoiceTableDictionary.ContainsKey(voiceID))
            {
                voiceClip = eventVoiceTableDictionary[voiceID];
            }
            else
            {
                voiceClip = VoiceFluctuationEffect(voiceID);
            }
            if (voiceClip == null)
            {
                Debug.LogWarning("SoundManager VoiceFluctuation Not Found:" + voiceID);
                return;
            }

            voiceSource = mainCamera.AddComponent<AudioSource>();
            voiceSource.clip = voiceClip;

            // 音源チェック
            if (voiceSource == null)
            {
                return;
            }
            if (voiceSource.clip == null)
            {
                if (voiceSource != null)
                {
                    Destroy(voiceSource);
                    Debug.LogWarning("SoundManager Voice Not Found:" + voiceID);
                }
                return;
            }

            // ボイス再生
            voiceSource.pitch = 1f;
            voiceSource.volume = playVoiceValue;
            voiceSource.Play();
            // Voices share listSeComponent with effects, so they are cleaned up the same way and
            // count in the throttle scan, though PlayVoice does no throttling itself.
            listSeComponent.Add(voiceSource);
        }

        /// <summary>
        /// Voiceタイプ変動
        /// </summary>
        private AudioClip VoiceFluctuationEffect(string voiceID)
        {
            // Up to ten variant suffixes are checked. Once any variant exists the base entry is
            // left out of the pool; with abc#F00 and abc#F01 present, abc itself never plays.
            int fluctuationNum = 10;
            List<string> listVoiceID = new List<string>();
            for (int i = 0; i < fluctuationNum; i++)
            {
                string fx = voiceID + "#F0" + i;
                if (voiceTableDictionary.ContainsKey(fx))
                {
                    listVoiceID.Add("#F0" + i);
                }
            }
            // Voice variants are seID + "#F00".."#F09". With none present, the base entry is
            // used if it exists.
            if (listVoiceID.Count == 0)
            {
                return voiceTableDictionary.ContainsKey(voiceID) ? voiceTableDictionary[voiceID] : null;
            }
            string tempSeID = voiceID + listVoiceID[UnityEngine.Random.Range(0, listVoiceID.Count)];
            if (voiceTableDictionary.ContainsKey(tempSeID))
            {
                voiceID = tempSeID;
                return voiceTableDictionary[voiceID];
            }

            return null;
        }

        /// <summary>
        /// SE停止
        /// </summary>
        public void StopSe(string seID)
        {
        }

        /// <summary>
        /// BGM音量調整
        /// </summary>
        public void SetBgmVolume(float setVolume)
        {
            // Stored even when there is no BGM source, so later plays and fades use it. It is
            // applied at once to the current source, which also ends the silence a jingle sets.
            bgmVolume = setVolume;
            if (bgmSource == null)
            {
                return;
            }
            bgmSource.volume = setVolume;
        }

        /// <summary>
        /// SE音量調整
        /// </summary>
        public void SetSeVolume(float setVolume)
        {
            // Only sources created after this call pick up the new volume.
            seVolume = setVolume;
        }

        /// <summary>
        /// ボイス音量調整
        /// </summary>
        public void SetVoiceVolume(float setVolume)
        {
            // Only voice sources created after this call pick up the new volume.
            voiceVolume = setVolume;
        }

        /// <summary>
        /// SE同時再生チェック
        /// </summary>
        private bool IsSeSimultaneousPlay(AudioClip audioClip)
        {
            // Returns true when any tracked source holding the same clip is still in the first
            // length / SE_SIMULTANEOUS_WAIT seconds of playback. At the value 10, a 2 s clip
            // blocks repeats until the earlier copy passes 0.2 s. Entries that are null or have no
            // clip are ignored.
            for (int removeCount = listSeComponent.Count - 1; removeCount >= 0; removeCount--)
            {
                AudioSource targetSource = listSeComponent[removeCount];
                if (targetSource == null || targetSource.clip == null)
                {
                    continue;
                }
                if (targetSource.clip == audioClip)
                {
                    // SEを同時再生できるかチェック
                    if (targetSource.time < audioClip.length / SE_SIMULTANEOUS_WAIT)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 再生しているSEの削除
        /// </summary>
        private void CheckPlayingSe(bool checkPlaying = true)
        {
            // With checkPlaying true, only sources that have stopped are destroyed. With false, as
            // Initialize passes, every tracked source is destroyed. Walking backwards keeps the
            // indices valid while entries are removed.
            listSeComponent.Remove(null);

            for (int removeCount = listSeComponent.Count - 1; removeCount >= 0; removeCount--)
            {
                AudioSource removeSource = listSeComponent[removeCount];
                if (removeSource != null)
                {
                    if (!checkPlaying)
                    {
                        Destroy(removeSource);
                        listSeComponent.Remove(removeSource);
                    }
                    // 再生終わったSEの削除
                    if (checkPlaying && !removeSource.isPlaying)
                    {
                        Destroy(removeSource);
                        listSeComponent.Remove(removeSource);
                    }
                }
            }
        }

        /// <summary>
        /// リバング討伐演出
        /// </summary>
        private bool _wantedKillPlaying = false;
        /// <summary>
        /// The flag is set before the coroutine starts, so IsPlayWantedKill is already true when
        /// this call returns.
        /// </summary>
        public void PlayWantedKill()
        {
            _wantedKillPlaying = true;
            StartCoroutine(PlayWantedKillCoroutine());
        }
        public bool IsPlayWantedKill()
        {
            return _wantedKillPlaying;
        }
        /// <summary>
        /// Waits for any jingle and cross-fade, pauses 1 s, waits again and plays the bounty
        /// jingle. It then waits 1 s, waits for the jingle, its music restore and any fade, and
        /// pauses another 1 s before clearing the flag, so the sequence takes at least about 3 s.
        /// The scaled WaitForSeconds pauses stall while Time.timeScale is 0.
        /// </summary>
        private IEnumerator PlayWantedKillCoroutine()
        {
            while (IsJinglePlaying())
            {
                yield return null;
            }
            while (IsCorssFading())
            {
                yield return null;
            }

            yield return new WaitForSeconds(1.0f);

            while (IsCorssFading())
            {
                yield return null;
            }
            while (IsJinglePlaying())
            {
                yield return null;
            }
            // If the jingle table has no JINGLE_BOUNTY, PlayJingle does nothing and the jingle
            // waits below pass at once.
            PlayJingle(JingleType.JINGLE_BOUNTY);

            yield return null;

            yield return new WaitForSeconds(1.0f);

            while (IsJinglePlaying())
            {
                yield return null;
            }
            while (IsCorssFading())
            {
                yield return null;
            }
            yield return null;
            yield return null;

            yield return new WaitForSeconds(1.0f);

            while (IsCorssFading())
            {
                yield return null;
            }
            _wantedKillPlaying = false;

            yield return null;
        }

        /// <summary>
        /// Returns a new list of the loaded character voice keys, variant keys with their #F0n
        /// suffix included. The result changes whenever VoiceResourceLoad finishes a reload.
        /// </summary>
        public List<string> GetVoiceKeyList()
        {
            List<string> retList = new List<string>();
            foreach (var key in voiceTableDictionary.Keys)
            {
                retList.Add(key);
            }
            return retList;
        }
    }
}
