/*
 * Moves the player from one map to another and rebuilds the scene around them. Jump locks player
 * control, disables contactables and pauses in-game time. It then goes straight on, or first lets
 * the field controller's map-out event accept or cancel the move. On acceptance the screen fades
 * out and LoadScenes runs: cleanup, record the destination, autosave, notify release listeners,
 * load the four scene parts, warm up shaders once, and place the party at the named point. Finally
 * it relocates scene behaviors and runs the map-in event, whose completion restores control. The
 * static cleaning flag and the pending completion callback carry state across these coroutine
 * steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.AddressableAssets;
using Pritavex.Battle;
using Pritavex.Character;
using Pritavex.Interact;
using Pritavex.Item;
using Pritavex.Library;
using Pritavex.Map;
using Pritavex.Master;
using Pritavex.UI;
using Pritavex.UI.Hud;
using Pritavex.UI.MainMenu;
using AK;

namespace Pritavex.Core
{
    public class MapJumpManager : Singleton<MapJumpManager>
    {
        public static readonly string EVENT_MAP_IN = "MAP_IN";
        public static readonly string EVENT_MAP_OUT = "MAP_OUT";
        public static readonly float MAP_IN_FADE_DURATION = 2f;
        /// <summary>
        /// Seconds of fade to black that must finish before MapOutAccepted starts loading.
        /// </summary>
        public static readonly float MAP_OUT_FADE_DURATION = 1f;
        public static readonly Color MAP_OUT_FADE_COLOR = Color.black;

        private readonly int FIFTHDAY = 5;
        private readonly float DEATHMETER_FIVEDAYLATER = 15f;

        /// <summary>
        /// Invoked once per jump, after the autosave and before the destination scenes load.
        /// </summary>
        private UnityEvent _onReleaseResources = new UnityEvent();
        /// <summary>
        /// Static so IsMapCleaning can be queried without an instance; CleanUpCoroutine sets it on
        /// entry and clears it on exit.
        /// </summary>
        private static bool _isMapCleaning;
        private string _currentSceneName;
        private string _currentPointName;
        private float _preDay;
        /// <summary>
        /// Holds the caller's callback from Jump until the new map is ready; a second Jump before
        /// then overwrites it.
        /// </summary>
        private UnityAction _onJumpCompleted;
        /// <summary>
        /// Per-instance, so the shader warm-up in LoadScenes runs on the first jump only.
        /// </summary>
        private bool _shaderPreloaded;
        /// <summary>
        /// Handles are kept so UnloadAddressablesScenes can release each scene during cleanup.
        /// </summary>
        private List<AsyncOperationHandle<SceneInstance>> _loadedAddressablesScenes = new List<AsyncOperationHandle<SceneInstance>>();

        public static bool IsMapCleaning() => _isMapCleaning;

        public string CurrentSceneName => _currentSceneName;

        /// <summary>
        /// Counts every Jump call, including ones whose map-out event is later canceled.
        /// </summary>
        public int JumpCount { get; private set; }
        
        /// <summary>
        /// Set by JumpToPoint; null if no tagged point matched the name.
        /// </summary>
        public MapJumpTo LastMapPoint { get; private set; }

        private enum Source
        {
            SceneManager = default,
            Addressables,
        }

        protected override void Awake()
        {
            base.Awake();
            // Counts whole five-day periods of game time: with CurrentTime 1,000,000 and
            // SecondsInFullDay 86400, 1,000,000 / 432,000 = 2.31, floored to 2.
            _preDay = Mathf.Floor((float)Singleton<GameManager>.Instance.CurrentTime / (Singleton<GameManager>.Instance.SecondsInFullDay * 5f));
        }

        public void AddReleaseResourcesListener(UnityAction listener) => _onReleaseResources.AddListener(listener);

        public void RemoveReleaseResourcesListener(UnityAction listener) => _onReleaseResources.RemoveListener(listener);

        public void Jump(string sceneName, string pointName, UnityAction onJumpCompleted = null, bool ignoreMapOutEvent = false)
        {
            _onJumpCompleted = onJumpCompleted;

            JumpCount++;

            Singleton<GameManager>.Instance.LockPlayerControl();
            ContactableBase.DisableAll();
            TimeManager.InGameTime.Pause();
            // On the first jump there is no current scene, so there is no map-out event to ask.
            if (string.IsNullOrEmpty(_currentSceneName) || ignoreMapOutEvent)
            {
                MapOutAccepted(sceneName, pointName);
            }
            else
            {
                // The field controller calls back either accept or cancel; nothing proceeds until
                // it does.
                FieldController.Instance.CallMapOutEvent(() => MapOutAccepted(sceneName, pointName), () => MapOutCanceled());
            }
        }

        /// <summary>
        /// Undoes the three locks taken in Jump; JumpCount stays incremented.
        /// </summary>
        private void MapOutCanceled()
        {
            ContactableBase.EnableAll();
            Singleton<GameManager>.Instance.UnlockPlayerControl();
            TimeManager.InGameTime.Resume();
        }

        private void MapOutAccepted(string sceneName, string pointName)
        {
            // Overlay mode lets the fade cover everything while scenes are swapped; LoadScenes
            // switches back to non-overlay once loading is done.
            Singleton<FadeSystem>.Instance.SwitchMode(FadeSystem.Mode.OVERLAY);
            Singleton<FadeSystem>.Instance.FadeOut(MAP_OUT_FADE_DURATION, MAP_OUT_FADE_COLOR, delegate
            {
                StartCoroutine(LoadScenes(sceneName, pointName));
            });
            // Runs right away, before the fade-out completes and loading begins.
            Singleton<GameManager>.Instance.ClearLocalFlags();
        }

        private IEnumerator UnloadAddressablesScenes()
        {
            // Each unload is awaited in turn, and the list is cleared only after all of them
            // finish.
            foreach (var scene in _loadedAddressablesScenes)
            {
                yield return Addressables.UnloadSceneAsync(scene);
            }

            _loadedAddressablesScenes.Clear();
        }

        private IEnumerator LoadScene(string name, LoadSceneMode mode, Source source)
        {
            switch (source)
            {
                case Source.SceneManager:
                    var asyncLoad = SceneManager.LoadSceneAsync(name, mode);
                    // A null operation ends this step without waiting, and the caller carries on
                    // as if the load had finished.
                    if (asyncLoad == null)
                    {
                        yield break;
                    }

                    while (!asyncLoad.isDone)
                    {
                        yield return null;
                    }
                    break;
                case Source.Addressables:
                    // Addressable scenes are keyed as "Scene/" plus the name, and the handle is
                    // kept for later unloading.
                    var handle = Addressables.LoadSceneAsync($"Scene/{name}", mode, priority: 100);
                    yield return handle;
                    _loadedAddressablesScenes.Add(handle);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(source));
            }
        }

        private IEnumerator CleanUpCoroutine()
        {
            _isMapCleaning = true;
            Singleton<MiniMapController>.Instance.ResetMiniMap();
            Singleton<ExpHudController>.Instance.ForceHide();
            Singleton<ItemHudController>.Instance.RemoveReservedQueue();
            Singleton<GoldHudController>.Instance.RemoveReservedQueue();

            EnemyEntity.ClearNameSuffixes();

            // Addressable scenes go first, while they are still tracked, before the single-mode
            // load below replaces everything.
            yield return UnloadAddressablesScenes();

            AssetUtils.StopAllLoadOperations();
            Utils.StopAllAsyncOperations();
            ReferenceHelper.Clear();

            // A single-mode load of "Empty" unloads every open scene, so old map objects are gone
            // before spawners and assets are cleaned.
            yield return LoadScene("Empty", LoadSceneMode.Single, Source.SceneManager);

            SpawnerBase.CleanUp();
            // Real-time wait, so it still lasts one second while game time is paused or scaled.
            yield return new WaitForSecondsRealtime(1f);

            if (Singleton<ActionMenu>.Instance.IsOpened)
            {
                Singleton<ActionMenu>.Instance.ForceClose();
            }

            Singleton<EffectAssetManager>.Instance.CleanUp();
            AssetUtils.UnloadAllAssets();
            // Runs after the asset utilities have released their assets, so they can count as
            // unused here.
            yield return Resources.UnloadUnusedAssets();
            GC.Collect();
            // Unity 2019系以上だと下記一回だけだとほぼ終わらない
            yield return null;
            yield return null;

            _isMapCleaning = false;
        }

        private IEnumerator LoadScenes(string sceneName, string pointName)
        {
            // Panel stays up and camera stays off until the relocate callback at the end reverses
            // both.
            Singleton<LoadingPanel>.Instance.Show();
            Singleton<CamController>.Instance.Camera.enabled = false;
            // These stop events pair with the start events posted after relocation.
            AkSoundEngine.PostEvent("BGM_Maps_Stop", Singleton<CamController>.Instance.Camera.gameObject);
            AkSoundEngine.PostEvent("Enviroment_Stop", Singleton<CamController>.Instance.Camera.gameObject);

            yield return CleanUp();

            // Done before the autosave, so GameManager's last scene and point already name the
            // destination.
            SetCurrentInfo(sceneName, pointName);
            yield return Singleton<GameManager>.Instance.AutoSaveOnMapJump();
            _onReleaseResources.Invoke();

            Singleton<MapNameController>.Instance.ChangeMap(sceneName);
            // The map part must load in single mode first; loading the event, enemy and sound
            // parts additively keeps all four open. For "Town" this loads "Town_map", then
            // "Town_event", "Town_enemy" and "Town_sound".
            yield return LoadScene(sceneName + "_map", LoadSceneMode.Single, Source.SceneManager);
            yield return LoadScene(sceneName + "_event", LoadSceneMode.Additive, Source.SceneManager);
            yield return LoadScene(sceneName + "_enemy", LoadSceneMode.Additive, Source.SceneManager);
            yield return LoadScene(sceneName + "_sound", LoadSceneMode.Additive, Source.SceneManager);

            if (!_shaderPreloaded)
            {
                // Shared with the load callback; each WaitUntil resumes only after that callback
                // has run WarmUp.
                var warmup = false;
                Debug.Log("#### load EffectShaderVariants.");
                AssetUtils.LoadAsset<ShaderVariantCollection>("EffectShader/EffectShaderVariants", (variants) =>
                {
                    Debug.Log("#### Warm-up EffectShaderVariants.");
                    variants.WarmUp();
                    warmup = true;
                }, true);
                yield return new WaitUntil(() => warmup);

                warmup = false;
                Debug.Log("#### load CharaShaderVariants.");
                AssetUtils.LoadAsset<ShaderVariantCollection>("CharaShader/CharaShaderVariants", (variants) =>
                {
                    variants.WarmUp();
                    Debug.Log("#### Warm-up CharaShaderVariants.");
                    warmup = true;
                }, true);
                yield return new WaitUntil(() => warmup);

                _shaderPreloaded = true;
            }

            // Runs after SetCurrentInfo, so UIPreLoad's check of LastSceneName sees the
            // destination.
            UIPreLoad();
            Singleton<FadeSystem>.Instance.SwitchMode(FadeSystem.Mode.NON_OVERLAY);
            // Settingのパラメータなどを更新する必要があって、1度も処理が呼ばれていない場
            // 合は次のフレームまで待たなければならない
            for (int i = 0; i < 3; i++)
            {
                yield return new WaitForEndOfFrame();
            }
            // With no point name the party and LastMapPoint keep their earlier values.
            if (!string.IsNullOrEmpty(pointName))
            {
                JumpToPoint(sceneName, pointName);
            }
            // Order in the callback: run Auto on every identified object, show the camera, hide
            // the loading panel, fire and clear the jump callback, start sounds, and finally run
            // the map-in event, which ends in MapInCompleted.
            FieldController.Instance.RelocateSceneBehaviors(() =>
            {
                var idComponents = FindObjectsOfType<IdentifiedObject>();
                foreach (var item2 in idComponents)
                {
                    item2.Auto();
                }
                Singleton<CamController>.Instance.Camera.enabled = true;
                Singleton<LoadingPanel>.Instance.Hide();
                _onJumpCompleted?.Invoke();
                _onJumpCompleted = null;
                AkSoundEngine.PostEvent("BGM_Maps", Singleton<CamController>.Instance.Camera.gameObject);
                AkSoundEngine.PostEvent("Enviroment", Singleton<CamController>.Instance.Camera.gameObject);
                FieldController.Instance.CallMapInEvent(MapInCompleted);
            });
        }

        public MapJumpTo FindJumpToPoint(string sceneName, string pointName)
        {
            // Linear search over tagged objects that returns the first whose PointName matches, or
            // null.
            GameObject[] jumpPoints = GameObject.FindGameObjectsWithTag(MapJumpTo.TAG_NAME);
            MapJumpTo result = null;
            GameObject[] candidates = jumpPoints;
            for (int i = 0; i < candidates.Length; i++)
            {
                MapJumpTo mapJumpTo = candidates[i].GetComponent<MapJumpTo>();
                if (mapJumpTo.PointName == pointName)
                {
                    result = mapJumpTo;
                    break;
                }
            }

            return result;
        }
        /// <summary>
        /// Records where each character and vehicle will stand. Human and vehicle point arrays are
        /// indexed by party slot, so they need an entry for every slot in use.
        /// </summary>
        private void JumpToPoint(string sceneName, string pointName)
        {
            MapJumpTo mapJumpTo = FindJumpToPoint(sceneName, pointName);
            this.LastMapPoint = mapJumpTo;
            if (sceneName == Const.IRONBASE_SCENE)
            {
                // In this scene only the one entity is placed, at the first human point.
                HumanEntity @object = Singleton<GameManager>.Instance.GetHumanEntity(Const.TARIS_PCID, true, false);
                @object.LastSceneName = sceneName;
                @object.LastPosition = mapJumpTo.HumanPoints[0].position;
                // Only the yaw of the point's rotation is kept; pitch and roll are zeroed.
                @object.LastRotation = new Vector3(0f, mapJumpTo.HumanPoints[0].rotation.eulerAngles.y, 0f);
            }
            else
            {
                for (int i = 0; i < 4; i++)
                {
                    if (!(Singleton<GameManager>.Instance.GetPartyMenber(i) == null))
                    {
                        HumanEntity partyMenber = Singleton<GameManager>.Instance.GetPartyMenber(i);
                        // Members with no HP keep their old position, but their vehicle is still
                        // handled below.
                        if (partyMenber.Hp > 0)
                        {
                            partyMenber.LastSceneName = sceneName;
                            partyMenber.LastPosition = mapJumpTo.HumanPoints[i].position;
                            partyMenber.LastRotation = new Vector3(0f, mapJumpTo.HumanPoints[i].rotation.eulerAngles.y);
                        }

                        if (!partyMenber.IsRiding)
                        {
                            continue;
                        }

                        // First travel-point entry that matches both scene and point, or null.
                        MmTravelPoint.Param param = MasterManager.Instance.TravelPoint.List.Where((MmTravelPoint.Param x) => x.SceneName == sceneName && x.MapPointName == pointName).FirstOrDefault();
                        // A travel point with a vehicle scene makes the member dismount and parks
                        // the vehicle in that other scene at the slot's place. Otherwise the
                        // vehicle is placed at this point's vehicle slot.
                        if (param != null && !string.IsNullOrEmpty(param.VehicleScene))
                        {
                            partyMenber.OutVehicle();
                            VehicleEntity lastVehicle = partyMenber.GetLastVehicle();
                            lastVehicle.LastSceneName = param.VehicleScene;
                            lastVehicle.LastPosition = new Vector3(param.VehiclePlaces[i].PosX, param.VehiclePlaces[i].PosY, param.VehiclePlaces[i].PosZ);
                            lastVehicle.LastRotation = new Vector3(0f, param.VehiclePlaces[i].RotY, 0f);
                        }
                        else
                        {
                            VehicleEntity vehicle = partyMenber.GetVehicle();
                            vehicle.LastSceneName = sceneName;
                            vehicle.LastPosition = mapJumpTo.VehiclePoints[i].position;
                            vehicle.LastRotation = mapJumpTo.VehiclePoints[i].rotation.eulerAngles;
                            // A heavily broken vehicle is still placed here, but the member is
                            // left on foot.
                            if (BrokenVehiclePartUtils.GetDamagedCondition(partyMenber.GetVehicle()) == BrokenVehiclePartUtils.DamagedCondition.LARGE_BROKEN)
                            {
                                partyMenber.OutVehicle();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Releases the locks that Jump took, once the map-in event reports it is done.
        /// </summary>
        private void MapInCompleted()
        {
            ContactableBase.EnableAll();
            Singleton<GameManager>.Instance.UnlockPlayerControl();
            TimeManager.InGameTime.Resume();
            FieldController.Instance.MapInEventFinished();
            // マップイベント終了と共に強制イベント終了フラグをクリア
            Singleton<GameManager>.Instance.SetFlag("SF_Z_EVENT_0010_ZENMETSU", 0);
        }

        /// <summary>
        /// Stored both here and on GameManager, which reads them elsewhere.
        /// </summary>
        private void SetCurrentInfo(string sceneName, string pointName)
        {
            _currentSceneName = sceneName;
            _currentPointName = pointName;
            Singleton<GameManager>.Instance.LastSceneName = _currentSceneName;
            Singleton<GameManager>.Instance.LastPointName = _currentPointName;
        }

        /// <summary>
        /// Public entry to the same cleanup that LoadScenes runs before loading.
        /// </summary>
        public IEnumerator CleanUp()
        {
            yield return CleanUpCoroutine();
        }

        private void UIPreLoad()
        {
            MainMenuRoot.PreLoad();

            // Only this scene name loads the shop menu; any other scene clears the guide's forced
            // hiding.
            if (Singleton<GameManager>.Instance.LastSceneName == "IB")
            {
                ShopMenu.Load();
            }
            else
            {
                Singleton<FieldCommandGuide>.Instance.ForceHidden = false;
            }
        }
    }
}
