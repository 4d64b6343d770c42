/*
 * Loads an enemy model asset, turns it into an inert display copy on the "UI 3D" layer, passes it
 * to the base class's CreatePhotograph, and then fades in the RawImage. LoadModel stamps each
 * request with a unique target ID and starts Load. Load waits for the previous objects to be
 * destroyed and then calls LoadEnemyAsset, whose asset callback starts MakeRenderTexture to finish
 * the display. Each stage compares the ID it was started with against _targetEnemyId, so a
 * superseded request throws its copy away instead of showing it. _nowLoading is set when Load
 * starts and cleared by the asset callback or MakeRenderTexture, and LoadModel ignores calls while
 * it is set.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.UI;
using Pritavex.Character;
using Pritavex.Library;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// MenuRenderEnemy
    /// </summary>
    public class MenuRenderEnemy : MenuRender3D
    {
        #region 型

        /// <summary>
        /// Callback
        /// </summary>
        public delegate void Callback(bool mountUpdate);

        #endregion

        #region Private フィールド

        /// <summary>ターゲットEnemyID</summary>
        private string _targetEnemyId = "";

        /// <summary>登録Enemy</summary>
        private string _baseEnemyId = "";

        /// <summary>読込中ID</summary>
        private string _enemyId = "";

        /// <summary>生成物</summary>
        private GameObject _generateObject = null;

        /// <summary>Levelで読み込んだObject</summary>
        private GameObject _lastLoadObject = null;

        /// <summary>生成位置</summary>
        private Vector3 _generatePosition = Vector3.zero;

        /// <summary>読込kousin</summary>
        private Coroutine _loadCoroutine = null;

        /// <summary>アセットローダー</summary>
        private AssetUtils _assetLoader = null;

        /// <summary>真っ暗生成コルーチン</summary>
        private Coroutine _makeRenderCoroutine = null;

        /// <summary>写真生成コルーチン</summary>
        private Coroutine _photoCoroutine = null;

        /// <summary>コールバック</summary>
        private Callback _callBack = null;

        /// <summary>更新用インデックス</summary>
        private int _index = 0;

        /// <summary>読込中フラグ</summary>
        private bool _nowLoading = false;

        #endregion

        #region Public フィールド

        /// <summary>読込スルーフラグ</summary>
        public bool _throughLoad = false;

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
            // Emptying the target ID makes any load still in flight fail its ID comparison, so it
            // discards its copy instead of displaying it.
            _targetEnemyId = "";
            if (_rawImage != null)
            {
                _rawImage.SetActive(false);
            }
            base.ClearRender3D();
        }

        /// <summary>
        /// モデル生成
        /// </summary>
        /// <param name="enemyEntity">Enemyエンティティ</param>
        /// <param name="pos">生成位置</param>
        /// <param name="callBack">コールバック</param>
        public void LoadModel(EnemyEntity enemyEntity, Vector3 pos, Callback callBack = null)
        {
            // A request made while the flag is set is dropped, not queued, and its callback is
            // never invoked.
            if (_nowLoading)
            {
                return;
            }
            if (_targetEnemyId == enemyEntity.MasterData.Name)
            {
                // 同じEnemyだった場合は読み直ししない
                return;
            }
            // The previous Load is stopped and its asset loader is cancelled before the new
            // request overwrites the shared fields.
            if (_loadCoroutine != null)
            {
                StopCoroutine(_loadCoroutine);
                if (_assetLoader != null)
                {
                    // アセットローダーを止める
                    _assetLoader.Cancel();
                    _assetLoader = null;
                }
            }
            // The photograph and reveal coroutines of the previous request are stopped so they
            // cannot show or fade an old model over the new one.
            if (_photoCoroutine != null)
            {
                StopCoroutine(_photoCoroutine);
            }
            if (_makeRenderCoroutine != null)
            {
                StopCoroutine(_makeRenderCoroutine);
            }
            if (_rawImage != null)
            {
                _rawImage.SetActive(false);
            }
            // The target ID follows the form "<Name>:<date>.<ms>:<index>", with the date in
            // DateTime's default string form. Two requests for the same enemy within one
            // millisecond still differ because _index has moved on.
            DateTime serverDate = DateTime.Now;
            string str_date = serverDate + "." + serverDate.Millisecond;
            ++_index;
            // _index counts 1, 2, … 9999 and then wraps: the increment after 9999 gives 10000,
            // which resets to 0.
            if (_index > 9999)
            {
                _index = 0;
            }
            // The callback and position are kept in fields because MakeRenderTexture reads them
            // later, after the asset has arrived.
            _callBack = callBack;
            _generatePosition = pos;
            // GetID returns this plain master Id, not the stamped target ID.
            _baseEnemyId = enemyEntity.MasterData.Id;
            _targetEnemyId = enemyEntity.MasterData.Name + ":" + str_date + ":" + _index;

            // The stamped ID is passed by value, so later stages can compare it with whatever
            // _targetEnemyId holds by then.
            _loadCoroutine = StartCoroutine(Load(enemyEntity, _targetEnemyId));
        }
        /// <summary>
        /// Levelモデル読みこみ
        /// </summary>
        /// <param name="enemyEntity">Enemyエンティティ</param>
        /// <param name="id">ID</param>
        private void LoadEnemyAsset(EnemyEntity enemyEntity, string id)
        {
            // _enemyId records which request this asset load belongs to, and the callback below
            // compares it with the current target.
            _enemyId = id;
            // The returned loader is kept so that LoadModel and OnDestroy can cancel it and
            // MakeRenderTexture can wait on it.
            _assetLoader = AssetUtils.LoadAsset(enemyEntity.MasterData.AssetName, (GameObject prefab) =>
            {
                // Deactivating the prefab before Instantiate makes the copy start inactive, so its
                // scripts do not run Awake or OnEnable before they are disabled below.
                prefab.SetActive(false);
                // 設定にしたObject
                GameObject instanceObject = GameObject.Instantiate(prefab);
                // The copy is recorded before the ID check so that the next Load or OnDestroy can
                // still find and destroy it.
                _lastLoadObject = instanceObject;
                // A newer LoadModel changed the target while the asset loaded. The copy is
                // destroyed and the busy flag is released so LoadModel accepts requests again.
                if (_enemyId != _targetEnemyId)
                {
                    // 違うEnemyにされていたらリセットする
                    GameObject.Destroy(_lastLoadObject);
                    _nowLoading = false;
                    return;
                }

                // Every MonoBehaviour on the root is disabled so the enemy's own logic does not
                // run on the display copy.
                foreach (MonoBehaviour m in _lastLoadObject.GetComponents<MonoBehaviour>())
                {
                    m.enabled = false; // non active script
                }
                // NavMeshAgent derives from Behaviour, not MonoBehaviour, so the loop above misses
                // it and it needs its own disable.
                NavMeshAgent nma = _lastLoadObject.GetComponent<NavMeshAgent>();
                if (nma != null)
                {
                    nma.enabled = false;
                }
                // Only the first Animator found in the hierarchy, the root included, is changed.
                Animator anim = instanceObject.GetComponentInChildren<Animator>();
                if (anim != null)
                {
                    anim.gameObject.AddComponent<EmptyFxController>();

                    // AlwaysAnimate keeps the Animator updating even when its renderers are not
                    // considered visible.
                    anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                }
                
                // SetLayerName recurses, so the whole hierarchy moves to the "UI 3D" layer.
                SetLayerName(_lastLoadObject, "UI 3D");

                // 写真チェック
                if (_makeRenderCoroutine != null)
                {
                    // Only one reveal coroutine runs at a time; any previous one is stopped before
                    // the new one starts.
                    StopCoroutine(_makeRenderCoroutine);
                }
                _makeRenderCoroutine = StartCoroutine(MakeRenderTexture());
            }
            , false, true);
        }
        /// <summary>
        /// Enemyモデル読込
        /// </summary>
        /// <param name="id">ID</param>
        private IEnumerator Load(EnemyEntity enemyEntity, string id)
        {
            // The flag is set before the first yield so LoadModel rejects overlapping requests
            // while the old objects are torn down.
            _nowLoading = true;
            if (_generateObject != null)
            {
                // Destroy takes effect at the end of the frame, and Unity's overloaded null check
                // turns true only after that, so the loop below waits at least one frame.
                GameObject.Destroy(_generateObject);
            }
            // 生成物が消滅するまで待機
            while (_generateObject != null)
            {
                yield return null;
            }
            // A stale copy made by an earlier callback can sit in _lastLoadObject without being
            // the shown model, so it is destroyed separately.
            if (_lastLoadObject != null)
            {
                GameObject.Destroy(_lastLoadObject);
            }
            // 読み込んだオブジェクトが消滅するまで待機
            while (_lastLoadObject != null)
            {
                yield return null;
            }
            // This only starts the asset load; the rest continues in the asset callback and then
            // in MakeRenderTexture.
            LoadEnemyAsset(enemyEntity, id);
        }
        /// <summary>
        /// 真っ暗生成
        /// </summary>
        private IEnumerator MakeRenderTexture()
        {
            // Clearing the flag here lets LoadModel accept a new request during the photograph and
            // fade. Such a request stops this coroutine.
            _nowLoading = false;
            // The coroutine waits for the loader to report completion before the handle is
            // released.
            yield return _assetLoader.WaitLoading();
            _assetLoader = null;
            // The copy is shown only if no newer request arrived; otherwise it is destroyed in the
            // else branch.
            if (_enemyId == _targetEnemyId)
            {
                // 生成物
                _generateObject = _lastLoadObject;
                // The copy stays inactive while the base class builds the photograph and is
                // activated only after the callback.
                _generateObject.SetActive(false);

                // 写真準備
                _photoCoroutine = StartCoroutine(CreatePhotograph(_generateObject, _generatePosition));

                // The coroutine polls the base class once per frame until the photograph step
                // reports finished.
                while (!IsFnishCreatePhotograph())
                {
                    yield return null;
                }

                // This class always passes false to the callback.
                if (_callBack != null)
                {
                    // コールバック
                    _callBack(false);
                }

                // One frame passes between the callback and activating the model.
                yield return null;
                _generateObject.SetActive(true);

                if (_rawImage != null)
                {
                    _rawImage.SetActive(true);

                    // 車両画像
                    RawImage vehicleImage = _rawImage.GetComponent<RawImage>();
                    // The image starts fully transparent and is held for one more frame before the
                    // fade begins.
                    vehicleImage.color = new Color(1, 1, 1, 0);
                    // なんか表示されないまま映っている場合があるので一旦待つ
                    yield return null;

                    // For this one master ID, the reveal waits an extra 0.2 seconds of unscaled
                    // time; every other ID goes straight to the fade.
                    if (GetID() == "EC02550")
                    {
                        // NavMeshの読み込みが遅いようなので、モデルだけが表示されるのが見えたので、上乗せで待機時間を入れました。
                        float a_WaitTime = 0;
                        while (a_WaitTime < 0.2f)
                        {
                            // Unscaled time keeps the wait and the fade running even when
                            // Time.timeScale is 0.
                            a_WaitTime += Time.unscaledDeltaTime;
                            yield return null;
                        }
                    }

                    if (vehicleImage != null)
                    {
                        vehicleImage.color = new Color(1, 1, 1, 0);
                        float fadeWait = 0f;
                        while (fadeWait < 1f)
                        {
                            vehicleImage.color = new Color(1, 1, 1, fadeWait);
                            // Alpha grows by six times the frame time, so the fade lasts about 1/6
                            // second. At 60 fps each step adds about 0.1, which takes roughly ten
                            // frames.
                            fadeWait += Time.unscaledDeltaTime * 6;
                            yield return null;
                        }
                        // The last value set inside the loop is below 1, so the alpha is forced to
                        // fully opaque.
                        vehicleImage.color = new Color(1, 1, 1, 1);
                    }
                }
            }
            // 最新ではなかった
            else if (_lastLoadObject != null)
            {
                // A superseded copy is destroyed here instead of being displayed.
                GameObject.Destroy(_lastLoadObject);
            }
            _nowLoading = false;
            yield return null;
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
        /// 生成物取得
        /// </summary>
        /// <returns>生成物</returns>
        public string GetID()
        {
            // Returns the master Id of the last accepted request, not the stamped ID.
            // ClearRender3D does not reset it.
            return _baseEnemyId;
        }

        /// <summary>
        /// レイヤー名の変更
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="layerName"></param>
        private void SetLayerName(GameObject obj, string layerName)
        {
            // The layer is set on this object and, through the recursion below, on every
            // descendant.
            obj.layer = LayerMask.NameToLayer(layerName);

            //汚い処理だがイーリーは３Ｄ画像表示の際にマテリアルをコピーしないと、
            //ウインドウにイーリー出すと、ゲーム本編にイーリーが出た際にシルエットになってしまう不具合を不具合を修正
            if (obj.name.Contains("ez522_propeller"))
            {
                // For objects whose name contains this substring, the renderer's first two
                // materials are replaced by new copies made from them. Any exception, such as a
                // missing MeshRenderer or fewer than two materials, is swallowed and the recursion
                // into children still runs.
                try
                {
                    // The materials getter returns an array, and changing its elements alone does
                    // not update the renderer, so the whole array is assigned back at the end.
                    var mat = obj.GetComponent<MeshRenderer>().materials;
                    var plane_mat = new Material(mat[0]);
                    var sphere_mat = new Material(mat[1]);

                    mat[0] = null;
                    mat[1] = null;

                    mat[0] = plane_mat;
                    mat[1] = sphere_mat;

                    obj.GetComponent<MeshRenderer>().materials = mat;
                }
                catch (System.Exception)
                {

                }
            }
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
            // The coroutines are stopped and the loader cancelled first, then the shown model and
            // the last loaded copy are both destroyed.
            if (_loadCoroutine != null)
            {
                StopCoroutine(_loadCoroutine);
                if (_assetLoader != null)
                {
                    _assetLoader.Cancel();
                    _assetLoader = null;
                }
            }
            if (_photoCoroutine != null)
            {
                StopCoroutine(_photoCoroutine);
            }
            if (_makeRenderCoroutine != null)
            {
                StopCoroutine(_makeRenderCoroutine);
            }
            if (_generateObject != null)
            {
                GameObject.Destroy(_generateObject);
            }
            if (_lastLoadObject != null)
            {
                GameObject.Destroy(_lastLoadObject);
            }
        }
    }
}
