/*
 * Keeps a pool of copies of one UI prefab. Initialize creates a set number of inactive copies
 * under a chosen parent or this object. GetObject hands out an inactive copy and activates it, or
 * creates a new copy when all are in use. A copy becomes available again once it is deactivated.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Garvaren.UI
{
    /// <summary>
    /// UIのゲームオブジェクトの配置情報など
    /// </summary>
    public class UIIconPool : MonoBehaviour
    {
        /// <summary>
        /// 初期化完了したらTrue
        /// </summary>
        public bool Initialized { get; private set; } = false;

        /// <summary>
        /// UIアイコンのオブジェクト
        /// </summary>
        [SerializeField]
        private GameObject _object;

        /// <summary>
        /// 初期に生成する個数
        /// </summary>
        private int _initialInstantiateAmount = 0;

        /// <summary>
        /// 生成したオブジェクトのリスト
        /// </summary>
        private List<GameObject> _pool = new List<GameObject>();

        /// <summary>
        /// このゲームオブジェクトの自身のトランスフォーム
        /// </summary>
        private Transform _myTransform;

        /// <summary>
        /// 生成したオブジェクトの親のトランスフォーム
        /// </summary>
        private Transform _iconParent;

        //===========================================================================
        // Public function

        /// <summary>
        /// イニシャライズ
        /// </summary>
        /// <param name="initialAmount">初期生成数</param>
        /// <param name="parent">親のトランスフォーム　設定しない場合はこのゲームオブジェクトを親にする</param>
        public void Initialize(int initialAmount, Transform parent = null)
        {
            // Later calls are ignored after the first successful one.
            if (Initialized) return;
            // A negative amount returns without setting Initialized, so GetObject keeps returning
            // null.
            if (initialAmount < 0) return;
            _initialInstantiateAmount = initialAmount;
            _myTransform = transform;
            // New copies go under the given parent, or under this object when none is given.
            _iconParent = parent != null ? parent : _myTransform;
            for (int i = 0; i < _initialInstantiateAmount; i++)
            {
                GameObject instantiateGameObject = null;

                //親トランスフォームが設定されている場合は親トランスフォームを親に持たせる
                if (parent != null)
                {
                    //後で生成するオブジェクトの親に親トランスフォームを記録して、ゲームオブジェクトを生成
                    _iconParent = parent;
                    instantiateGameObject = Instantiate(_object, parent);
                }
                else
                {
                    //後で生成するオブジェクトの親にこのゲームオブジェクトのトランスフォームを記録して、ゲームオブジェクトを生成
                    _iconParent = _myTransform;
                    instantiateGameObject = Instantiate(_object, _myTransform);
                }
                // Copies start inactive, which is what marks them as free for GetObject.
                instantiateGameObject.SetActive(false);

                //Poolに格納
                _pool.Add(instantiateGameObject);
            }

            Initialized = true;
        }

        /// <summary>
        /// Hierarchy上にゲームオブジェクトを返します。
        /// </summary>
        /// <returns>返すゲームオブジェクト</returns>
        public GameObject GetObject()
        {
            // Returns null until Initialize has succeeded.
            if (!Initialized) return null;

            GameObject returnGameObject = null;

            // The scan does not stop at the first match, so the last inactive copy in the list is
            // the one returned.
            foreach (var obj in _pool)
            {
                if (!obj.activeSelf)
                {
                    returnGameObject = obj;
                }
            }

            // When every copy is active, a new one is created under the stored parent and the pool
            // grows by one.
            if (returnGameObject == null)
            {
                returnGameObject = Instantiate(_object, _iconParent);
                _pool.Add(returnGameObject);
            }
            // Activating the copy marks it as taken until something deactivates it.
            returnGameObject.SetActive(true);

            return returnGameObject;
        }
    }
}
