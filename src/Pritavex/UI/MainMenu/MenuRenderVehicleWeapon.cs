/*
 * Loads a vehicle weapon model from its master asset name and makes a display copy on the "UI 3D"
 * layer with its root scripts disabled. The base class photographs the copy before the RawImage is
 * shown. LoadModel stamps each request with a unique target ID and starts Load. Load destroys the
 * previous instances, starts the asset load and waits on a local flag that the asset callback
 * sets. The captured ID is compared with _targetVehicleWeaponId in the callback and again after
 * the wait, so only the newest request is shown, and its callback receives the weapon's item ID
 * and type.
 */
using System.Collections;
using UnityEngine;
using Pritavex.Item;
using Pritavex.Library;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// MenuRenderVehicleWeapon
    /// </summary>
    public class MenuRenderVehicleWeapon : MenuRender3D
    {
        #region 型

        /// <summary>
        /// Callback
        /// </summary>
        public delegate void Callback(string id, Master.MmItemVehicleWeapon.VehicleWeaponType type);

        #endregion

        #region Private フィールド

        /// <summary>ターゲットVehicleWeaponID</summary>
        private string _targetVehicleWeaponId = "";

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

        /// <summary>コールバック</summary>
        private Callback _callBack = null;

        /// <summary>更新用インデックス</summary>
        private int _index = 0;

        #endregion

        #region Unity Inspecter

        /// <summary>Rawimageオブジェクト</summary>
        [SerializeField, Header("RawImageObject")]
        private GameObject _rawImage = null;

        #endregion

        /// <summary>
        /// 表示のクリア
        /// </summary>
        public override void ClearRender3D()
        {
            // Clearing the target makes an in-flight Load fail its ID check and destroy its copy.
            _targetVehicleWeaponId = "";
            if (_rawImage != null)
            {
                _rawImage.SetActive(false);
            }
            base.ClearRender3D();
        }

        /// <summary>
        /// モデル生成
        /// </summary>
        /// <param name="vehicleWeaponEntity">車両武器エンティティ</param>
        /// <param name="pos">生成位置</param>
        /// <param name="callBack">コールバック</param>
        public void LoadModel(ItemVehicleWeaponEntity vehicleWeaponEntity, Vector3 pos, Callback callBack = null)
        {
            if (_targetVehicleWeaponId == vehicleWeaponEntity.MasterData.PublicName)
            {
                // 同じWeaponだった場合は読み直ししない
                return;
            }
            // The previous Load and photograph are stopped, but the asset load is not cancelled. A
            // late callback fails the ID check and destroys its copy.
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
            // The target ID is the public name plus the current time with milliseconds and an
            // index wrapping from 9999 to 0, so repeated requests for one weapon differ.
            System.DateTime t_ServerDate = System.DateTime.Now;
            string str_date = t_ServerDate + "." + t_ServerDate.Millisecond;
            ++_index;
            if (_index > 9999)
            {
                _index = 0;
            }
            // These are stored for Load to read after the asset arrives.
            _callBack = callBack;
            _generatePosition = pos;
            _targetVehicleWeaponId = vehicleWeaponEntity.MasterData.PublicName + ":" + str_date + ":" + _index.ToString();

            _loadCoroutine = StartCoroutine(Load(vehicleWeaponEntity, _targetVehicleWeaponId));
        }
        /// <summary>
        /// VehicleWeaponモデル読込
        /// </summary>
        /// <param name="id">ID</param>
        private IEnumerator Load(ItemVehicleWeaponEntity vehicleWeaponEntity, string id)
        {
            // This local copy of the stamped ID is compared with the field in the callback and
            // after the wait.
            string vechicleWeaponId = id;
            GameObject loadObject = null;
            if (_generateObject != null)
            {
                // Destroy completes at the end of the frame, and the loop waits until Unity's null
                // check reports the object gone.
                GameObject.Destroy(_generateObject);
            }
            // 生成物が消滅するまで待機
            while (_generateObject != null)
            {
                yield return null;
            }
            // The last instantiated copy may be a stale one that was never shown, so it is
            // destroyed separately.
            if (_lastLoadObject != null)
            {
                GameObject.Destroy(_lastLoadObject);
            }
            // 読み込んだオブジェクトが消滅するまで待機
            while (_lastLoadObject != null)
            {
                yield return null;
            }

            // The master asset name is the path handed to AssetUtils.
            string path = vehicleWeaponEntity.MasterData.AssetName;
            bool end_loading = false;
            AssetUtils.LoadAsset(path, (GameObject asset) =>
            {
                // 生成
                loadObject = Instantiate(asset, new Vector3(0, 0, 0), Quaternion.identity);
                // The layer, name and inactive state are set before the ID check. _lastLoadObject
                // is recorded so the next Load can destroy even a stale copy.
                SetLayerName(loadObject, "UI 3D");
                loadObject.name = "[UI]WEAPON";
                loadObject.SetActive(false);
                _lastLoadObject = loadObject;
                if (vechicleWeaponId != _targetVehicleWeaponId)
                {
                    Destroy(loadObject);
                }
                else
                {
                    // Only MonoBehaviours on the root object are disabled; scripts on child
                    // objects are left as they are.
                    foreach (MonoBehaviour script in loadObject.GetComponents<MonoBehaviour>())
                    {
                        script.enabled = false;
                    }
                }
                // This is set in both branches so the wait below always ends once the callback has
                // run.
                end_loading = true;
            }
            , false, false);
            while (!end_loading)
            {
                yield return null;
            }
            if (vechicleWeaponId == _targetVehicleWeaponId)
            {
                // 生成物
                _generateObject = loadObject;
                // The weapon is active while the base class photographs it, which differs from the
                // enemy and vehicle renderers.
                _generateObject.SetActive(true);

                // 写真準備
                _photoCoroutine = StartCoroutine(CreatePhotograph(_generateObject, _generatePosition));

                // The coroutine polls the base class once per frame until the photograph step
                // reports finished.
                while (!IsFnishCreatePhotograph())
                {
                    yield return null;
                }

                // The callback receives this weapon's master ItemId and Type, and the image then
                // appears without a fade.
                if (_callBack != null)
                {
                    // コールバック
                    _callBack(vehicleWeaponEntity.MasterData.ItemId, vehicleWeaponEntity.MasterData.Type);
                }
                if (_rawImage != null)
                {
                    _rawImage.SetActive(true);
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
        /// 生成物取得
        /// </summary>
        /// <returns>生成物</returns>
        public GameObject GetModel()
        {
            // The model is assigned as soon as the newest load's callback has run, before its
            // photograph completes.
            return _generateObject;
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
