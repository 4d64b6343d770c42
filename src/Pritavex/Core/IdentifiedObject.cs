using System;
using UnityEngine;
#if GARVAREN
using Garvaren.Master;
#else
using Pritavex.Master;
#endif

namespace Pritavex.Core
{
    /// <summary>
    /// 識別名つきオブジェクトのコンポーネント
    /// </summary>
    #pragma warning disable 0108
    [DisallowMultipleComponent]
    [SelectionBase]
    public class IdentifiedObject : MonoBehaviour
    #pragma warning restore 0108
    {
        /// <summary>
        /// Awake時に自動登録するかどうか
        /// </summary>
        [SerializeField]
        private bool _dontAutoRegister;

        /// <summary>
        /// 登録済み
        /// </summary>
        private bool _registered;

        /// <summary>
        /// ID
        /// </summary>
        public string Id => _id;

        /// <summary>
        /// 自身のID
        /// </summary>
        [SerializeField]
        private string _id = "";

        /// <summary>
        /// 初期化
        /// </summary>
        private void Awake()
        {
            Auto();
        }


        /// <summary>
        /// 開放時
        /// </summary>
        private void OnDestroy()
        {
            if (_registered && IdentifiedObjectManager.Get(Id) == gameObject)
            {
                IdentifiedObjectManager.Unregister(Id);
            }
        }



        /// <summary>
        /// 自動登録
        /// </summary>
        public void Auto()
        {
            if (!_registered && !_dontAutoRegister && !string.IsNullOrEmpty(Id))
            {
                IdentifiedObjectManager.Register(Id, gameObject);
                _registered = true;
            }
        }

        /// <summary>
        /// 登録
        /// </summary>
        public void Register(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentException("<ERROR> null or empty.");
            }

            if (_registered)
            {
                throw new InvalidProgramException("<ERROR> already registered.");
            }

            _id = id;
            IdentifiedObjectManager.Register(id, gameObject);
            _registered = true;
        }

        /// <summary>
        /// 登録解除
        /// </summary>
        public void Unregister()
        {
            if (!_registered)
            {
                throw new InvalidProgramException("<ERROR> not registered.");
            }

            IdentifiedObjectManager.Unregister(_id);
            _registered = false;
        }

        /// <summary>
        /// 登録済みかどうか
        /// </summary>
        public bool IsRegistered()
        {
            return _registered;
        }

    }
}
