/*
 * Builds a display copy of a vehicle through AssetUtils.InstantiateVehicleAsset on the "UI 3D"
 * layer and photographs it with the base class, using an optional field-of-view value. It also
 * collects the vehicle's cannon, machine-gun and SE mount objects for other code. LoadModel skips
 * a request for the vehicle already targeted unless forced; otherwise it stamps a unique target ID
 * and starts Load. Load destroys the previous instances and waits for the instantiation callback
 * to set a local flag. It then either shows the new model with a short RawImage fade or destroys
 * it if a newer request has replaced the target ID. The mount lists keep the same List objects and
 * are cleared and refilled in place.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Pritavex.Character;
using Pritavex.Library;
using System.Collections.Generic;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// MenuRenderVehicle
    /// </summary>
    public class MenuRenderVehicle : MenuRender3D
    {
        #region 型

        /// <summary>
        /// Callback
        /// </summary>
        public delegate void Callback(bool mountUpdate);
        public delegate void CallbackLoaded();

        #endregion

        #region Private フィールド

        /// <summary>ターゲットVehicleID</summary>
        private string _targetVehicleId = "";
        private string _targetVehiclePublicName = "";

        /// <summary>生成物</summary>
        private GameObject _generateObject = null;

        /// <summary>生成物</summary>
        private GameObject _lastLoadObject = null;

        /// <summary>生成位置</summary>
        private Vector3 _generatePosition = Vector3.zero;

        /// <summary>読込kousin</summary>
        private Coroutine _loadCoroutine = null;

        /// <summary>写真生成コルーチン</summary>
        private Coroutine _photoCoroutine = null;

        /// <summary>車両ブレイン</summary>
        private VehicleBrain _vehicleBrain = null;

        /// <summary>コールバック</summary>
        private Callback _callBack = null;

        /// <summary>更新用インデックス</summary>
        private int _index = 0;

        /// <summary>砲台パーツ</summary>
        private List<GameObject> _listCannonMount = new List<GameObject>();

        /// <summary>機銃パーツ</summary>
        private List<GameObject> _listMachineGunMount = new List<GameObject>();

        /// <summary>SEパーツ</summary>
        private List<GameObject> _listSeMount = new List<GameObject>();

        #endregion

        #region Unity Inspecter

        /// <summary>Rawimageオブジェクト</summary>
        [SerializeField, Header("RawImageObject")]
        private GameObject _rawImage = null;

        #endregion

        #region private変数

        private int _setFov = 0;
        #endregion

        /// <summary>
        /// 表示のクリア
        /// </summary>
        public override void ClearRender3D()
        {
            // Clearing the public name lets the next LoadModel for the same vehicle reload.
            // Clearing the target ID makes an in-flight Load discard its instance.
            _targetVehiclePublicName = "";
            _targetVehicleId = "";
            // The lists are cleared in place, so callers holding them from the getters see them
            // empty.
            _listCannonMount.Clear();
            _listMachineGunMount.Clear();
            _listSeMount.Clear();
            if (_rawImage != null)
            {
                _rawImage.SetActive(false);
            }
            base.ClearRender3D();
        }

        public void LoadModel(VehicleEntity vehicleEntity, Vector3 pos, bool forceFlag = false, Callback callBack = null, CallbackLoaded callBackLoaded = null,int SetFov = -1)
        {
            // The value is stored even when the request is skipped below, and Load reads it when
            // it starts the photograph.
            _setFov = SetFov;
            // With the same public name and no force flag, nothing reloads and callBackLoaded runs
            // at once. This is the only place callBackLoaded is invoked.
            if (!forceFlag && _targetVehiclePublicName == vehicleEntity.MasterData.PublicName)
            {
                // 同じWeaponだった場合は読み直ししない
                if (callBackLoaded != null)
                {
                    callBackLoaded();
                }
                return;
            }
            // The name is recorded before loading, so a second request for the same vehicle during
            // the load is also skipped.
            _targetVehiclePublicName = vehicleEntity.MasterData.PublicName;
            // The previous Load and photograph are stopped, but the instantiation request is not
            // cancelled. A late callback from it fails the ID check and destroys its copy.
            if (_loadCoroutine != null)
            {
                StopCoroutine(_loadCoroutine);
            }
            if (_photoCoroutine != null)
            {
                StopCoroutine(_photoCoroutine);
            }
            if (_rawImage != null)
            {
                _rawImage.SetActive(false);
            }
            // The stamp takes the form "<PublicName>:<date>.<ms>:<index>", with _index wrapping
            // from 9999 to 0, so repeated loads of one vehicle get different IDs.
            System.DateTime t_ServerDate = System.DateTime.Now;
            string str_date = t_ServerDate + "." + t_ServerDate.Millisecond;
            ++_index;
            if (_index > 9999)
            {
                _index = 0;
            }
            _callBack = callBack;
            _generatePosition = pos;
            _targetVehicleId = vehicleEntity.MasterData.PublicName + ":" + str_date + ":" + _index.ToString();
            _loadCoroutine = StartCoroutine(Load(vehicleEntity, _targetVehicleId));
        }
        /// <summary>
        /// Levelモデル読みこみ
        /// </summary>
        /// <param name="vehicleEntity">車両エンティティ</param>
        /// <param name="id">ID</param>
        private IEnumerator Load(VehicleEntity vehicleEntity, string id)
        {
            // This local copy of the stamped ID is compared with _targetVehicleId in the callback
            // and after the wait.
            string vehicleId = id;
            GameObject loadObject = null;
            VehicleBrain loadBrain = null;
            if (_generateObject != null)
            {
                // Both the shown model and the last instantiated copy are destroyed. Each is
                // followed by a frame-by-frame wait until Unity's null check reports it gone.
                GameObject.Destroy(_generateObject);
            }
            // 生成物が消滅するまで待機
            while (_generateObject != null)
            {
                yield return null;
            }
            if (_lastLoadObject != null)
            {
                GameObject.Destroy(_lastLoadObject);
            }
            // 読み込んだオブジェクトが消滅するまで待機
            while (_lastLoadObject != null)
            {
                yield return null;
            }

            bool end_loading = false;

            // The mount lists are emptied before instantiation, so they do not hold parts of the
            // old vehicle while the new one loads.
            _listCannonMount.Clear();
            _listMachineGunMount.Clear();
            _listSeMount.Clear();
            // 砲台パーツリセット
            AssetUtils.InstantiateVehicleAsset(vehicleEntity, (VehicleBrain vehicleBrain) =>
            {
                // 生成された
                loadBrain = vehicleBrain;
                // The model is the GameObject carrying the VehicleBrain. _lastLoadObject is set
                // before the ID check so that the next Load can destroy even a stale copy.
                loadObject = vehicleBrain.gameObject;
                _lastLoadObject = loadObject;

                // The AI input component is removed from the display copy.
                VehicleAiInput vai = loadObject.GetComponent<VehicleAiInput>();
                if(vai != null)
                {
                    //怪生成時のAI生成物の削除
                    GameObject.Destroy(vai);
                }
                CharacterDitherFade cdf = loadObject.GetComponent<CharacterDitherFade>();
                if (cdf != null)
                {
                    //スライド持続中に消滅する場合があるためフェードを無効にするのに透過してみる
                    cdf.Show(0f, true, 0f);
                }

                // The collider object is found by its direct child name and deactivated when
                // present.
                Transform camera_overlap_collision = loadObject.transform.Find("camera_overlap_collision");
                if(camera_overlap_collision != null)
                {
                    //なぜか移動したりすることあるからコライダーを非アクティブ型する　よくわからんけどなぜかウインドウでスライド表示してても時間たつと移動したりするから追加した。
                    camera_overlap_collision.gameObject.SetActive(false);
                }
                // Destroy is deferred to the end of the frame, so the SetActive call below still
                // works on a stale copy.
                if (vehicleId != _targetVehicleId)
                {
                    Destroy(loadObject);
                }
                // The copy stays inactive until Load decides to show it.
                loadObject.SetActive(false);

                end_loading = true;
            },
            LayerMask.NameToLayer("UI 3D"));
            while (!end_loading)
            {
                yield return null;
            }

            // Only the newest request becomes the displayed model and VehicleBrain.
            if (vehicleId == _targetVehicleId)
            {
                // 生成物
                _vehicleBrain = loadBrain;
                _generateObject = loadObject;

                // E3ビークルパッド用の膨張エフェクトの消滅処理
                _generateObject.SetActive(true); 
                // Activating and then deactivating within one frame runs the components' OnEnable
                // and OnDisable handlers once before the photograph.
                _generateObject.SetActive(false);

                // 写真準備
                _photoCoroutine = StartCoroutine(CreatePhotograph(_generateObject, _generatePosition , _setFov));

                while (!IsFnishCreatePhotograph())
                {
                    yield return null;
                }
                // The lists are cleared again after the photograph and filled from
                // VehicleBehavior's CMounts, MMounts and SMounts. Each list then holds only this
                // vehicle's mounts, and with no VehicleBehavior all three stay empty.
                _listCannonMount.Clear();
                _listMachineGunMount.Clear();
                _listSeMount.Clear();
                // 一通り取れた後にマウント関係取得
                VehicleBehavior vehicleBehavior = loadBrain.GetComponent<VehicleBehavior>();
                if (vehicleBehavior != null)
                {
                    foreach(VehicleMountBehavior vmt in vehicleBehavior.CMounts)
                    {
                        _listCannonMount.Add(vmt.gameObject);
                    }
                    foreach(VehicleMountBehavior vmt in vehicleBehavior.MMounts)
                    {
                        _listMachineGunMount.Add(vmt.gameObject);
                    }
                    foreach (VehicleMountBehavior vmt in vehicleBehavior.SMounts)
                    {
                        _listSeMount.Add(vmt.gameObject);
                    }
                }

                // The mount lists are already filled when the callback runs, and it always
                // receives false.
                if (_callBack != null)
                {
                    // コールバック
                    _callBack(false);
                }
                // One frame passes before the model is activated and the image fades in.
                yield return null;
                // 生成物
                _generateObject.SetActive(true);
                if (_rawImage != null)
                {
                    _rawImage.SetActive(true);

                    // 車両画像
                    RawImage vehicleImage = _rawImage.GetComponent<RawImage>();
                    if (vehicleImage != null)
                    {
                        vehicleImage.color = new Color(1, 1, 1, 0);
                        float fadeWait = 0;
                        while (fadeWait < 1)
                        {
                            vehicleImage.color = new Color(1, 1, 1, fadeWait);
                            // Alpha rises by six times the unscaled frame time, so the fade takes
                            // about 1/6 second, roughly ten frames at 60 fps, regardless of
                            // Time.timeScale.
                            fadeWait += Time.unscaledDeltaTime * 6;
                            yield return null;
                        }
                        // The loop's last value is below 1, so full opacity is forced here.
                        vehicleImage.color = new Color(1, 1, 1, 1);
                    }
                }
            }
            // 最新ではなかった
            else if (loadObject != null)
            {
                // This destroys a copy whose request was superseded after its callback ran.
                Destroy(loadObject);
            }
            yield return null;
        }
        /// <summary>
        /// レイヤー名の変更
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="layerName"></param>
        private void SetLayerName(GameObject obj, string layerName)
        {
            // The layer is set on this object and, recursively, on every descendant.
            obj.layer = LayerMask.NameToLayer(layerName);
            foreach (Transform t in obj.transform)
            {
                SetLayerName(t.gameObject, layerName);
            }
        }
        /// <summary>
        /// 生成物取得
        /// </summary>
        /// <returns>生成物</returns>
        public VehicleBrain GetVehicleBrain()
        {
            // This is null until a load is accepted, and it is set together with _generateObject.
            return _vehicleBrain;
        }
        /// <summary>
        /// 生成物取得
        /// </summary>
        /// <returns>生成物</returns>
        public GameObject GetModel()
        {
            return _generateObject;
        }
        /// <summary>
        /// 砲台パーツ取得
        /// </summary>
        /// <returns>生成物</returns>
        public List<GameObject> GetCannonMountObject()
        {
            // Returns the live list, which ClearRender3D and Load clear and refill in place.
            return _listCannonMount;
        }
        /// <summary>
        /// 機銃パーツ取得
        /// </summary>
        /// <returns>生成物</returns>
        public List<GameObject> GetMachineGunMountObject()
        {
            return _listMachineGunMount;
        }
        /// <summary>
        /// SEパーツ取得
        /// </summary>
        /// <returns>生成物</returns>
        public List<GameObject> GetSeMountObject()
        {
            return _listSeMount;
        }
        /// <summary>
        /// 削除
        /// </summary>
        private void OnDestroy()
        {
            // The coroutines are stopped and the displayed model is destroyed.
            if (_loadCoroutine != null)
            {
                StopCoroutine(_loadCoroutine);
            }
            if (_photoCoroutine != null)
            {
                StopCoroutine(_photoCoroutine);
            }
            if (_generateObject != null)
            {
                GameObject.Destroy(_generateObject);
            }
        }
    }
}
