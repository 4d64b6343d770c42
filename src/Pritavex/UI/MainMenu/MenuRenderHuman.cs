/*
 * Loads a human character asset by its asset ID, turns the instance into an inert display copy on
 * the "UI 3D" layer, and passes it to the base class's CreatePhotograph before showing the
 * RawImage. LoadModel stamps each request with a unique target ID and starts Load. Load destroys
 * the previous model, starts the asset load and waits on a local flag that the asset callback
 * sets. Both the callback and the rest of Load compare the ID captured at the start with
 * _targetHumanId, so a superseded load destroys its instance instead of displaying it.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Pritavex.Character;
using Pritavex.Library;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// MenuRenderHuman
    /// </summary>
    public class MenuRenderHuman : MenuRender3D
    {
        #region 型

        /// <summary>
        /// Callback
        /// </summary>
        public delegate void Callback();

        #endregion

        #region Private フィールド

        /// <summary>ターゲットHumanID</summary>
        private string _targetHumanId = "";

        /// <summary>生成物</summary>
        private GameObject _generateObject = null;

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
            // Clearing the target makes an in-flight Load fail its ID check and destroy its
            // instance.
            _targetHumanId = "";
            if (_rawImage != null)
            {
                _rawImage.SetActive(false);
            }

            base.ClearRender3D();
        }

        /// <summary>
        /// モデル生成
        /// </summary>
        /// <param name="loadId">読込ID</param>
        /// <param name="pos">生成位置</param>
        /// <param name="callBack">コールバック</param>
        public void LoadModel(string loadId, Vector3 pos, Callback callBack = null)
        {
            if (_targetHumanId == loadId)
            {
                // 同じNpcだった場合は読み直ししない
                return;
            }
            // The old Load is stopped, but its asset load is not cancelled. If that callback still
            // runs, its ID check destroys the late instance.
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
            // The target ID is the asset ID plus the current time with milliseconds and an index
            // that wraps from 9999 to 0. Repeated requests for one asset therefore get different
            // IDs.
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
            _targetHumanId = loadId + ":" + str_date + ":" + _index.ToString();
            
            // loadId is the name handed to AssetUtils; the stamped ID is used only for staleness
            // checks.
            _loadCoroutine = StartCoroutine(Load(loadId, _targetHumanId));
        }
        /// <summary>
        /// Humanモデル読込
        /// </summary>
        /// <param name="id">ID</param>
        private IEnumerator Load(string loadId, string id)
        {
            // This is a local copy of the request's stamped ID, compared with the field after each
            // wait.
            string humanId = id;
            GameObject loadObject = null;
            if (_generateObject != null)
            {
                // Destroy completes at the end of the frame, and the loop waits until Unity's null
                // check sees the object gone.
                GameObject.Destroy(_generateObject);
            }
            // 生成物が消滅するまで待機
            while (_generateObject != null)
            {
                yield return null;
            }
            // The asset callback sets this in both branches, so the wait below ends whether the
            // copy is kept or destroyed.
            bool end_loading = false;
            AssetUtils.LoadAsset(loadId, (GameObject asset) =>
            {
                loadObject = Instantiate(asset, new Vector3(0, 0, 0), Quaternion.identity);

                loadObject.name = "[UI]MenuRenderHumanObject";
                // The layer is set on the whole hierarchy before the ID check, for kept and
                // discarded copies alike.
                SetLayerName(loadObject, "UI 3D");

                // もしIDが違っていたら生成をやめる
                if (humanId != _targetHumanId)
                {
                    Destroy(loadObject);
                } else
                {
                    // HumanAiInput components are destroyed, not just disabled. Destroy is
                    // deferred, so the disable loop below still reaches them this frame.
                    var tmp_arry = loadObject.GetComponents<HumanAiInput>();
                    foreach (HumanAiInput remove in tmp_arry.ToList())
                    {
                        Destroy(remove);
                    }
                    // Every MonoBehaviour on the root is disabled. NavMeshAgent is not a
                    // MonoBehaviour, so it is handled separately.
                    foreach (MonoBehaviour script in loadObject.GetComponents<MonoBehaviour>().ToList())
                    {
                        script.enabled = false;
                    }
                    UnityEngine.AI.NavMeshAgent nma = loadObject.GetComponent<UnityEngine.AI.NavMeshAgent>();
                    if(nma != null)
                    {
                        nma.enabled = false;
                    }

                    // The child is looked up by a fixed hierarchy path, and a model without it
                    // skips the change.
                    var cape = loadObject.transform.Find("pc000_00/DynamicBone_Setting/manto");
                    if(cape != null)
                    {
                        //時間停止中に止まるので更新モードを時間変更
                        cape.GetComponent<DynamicBone>().m_UpdateMode = DynamicBone.UpdateMode.UnscaledTime;
                    }
                    
                    // The copy is scaled by 3 and placed at the local origin before the base class
                    // receives it.
                    loadObject.transform.localScale = new Vector3(3, 3, 3);
                    loadObject.transform.localPosition = new Vector3(0, 0, 0);
                }

                end_loading = true;
            }, false, false);

            while (!end_loading)
            {
                yield return null;
            }
            // Only the newest request becomes the displayed model.
            if (humanId == _targetHumanId)
            {
                // 生成物
                _generateObject = loadObject;

                // 写真準備
                _photoCoroutine = StartCoroutine(CreatePhotograph(_generateObject, _generatePosition));

                // The coroutine polls the base class until the photograph step reports finished.
                // It then calls back and shows the image, with no fade.
                while (!IsFnishCreatePhotograph())
                {
                    yield return null;
                }

                if (_callBack != null)
                {
                    // コールバック
                    _callBack();
                }
                if (_rawImage != null)
                {
                    _rawImage.SetActive(true);
                }
            }
            // 最新ではなかった
            else if (loadObject != null)
            {
                // This covers a request superseded after the callback had decided to keep the
                // copy.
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
