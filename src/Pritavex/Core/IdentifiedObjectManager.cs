using System;
using System.Collections.Generic;
using UnityEngine;
#if GARVAREN
using Garvaren.Master;
#else
using Pritavex.Master;
#endif

namespace Pritavex.Core
{
    /// <summary>
    /// 識別名つきオブジェクトの管理とアクセス
    /// </summary>
    public static class IdentifiedObjectManager
    {
        /// <summary>
        /// 登録
        /// </summary>
        public static void Register(string identity, GameObject target)
        {
            if (_dict.ContainsKey(identity))
            {
                _dict.Remove(identity);
            }

            _dict.Add(identity, target);
        }

        /// <summary>
        /// 登録解除
        /// </summary>
        public static void Unregister(string identity)
        {
            if (_dict.ContainsKey(identity))
            {
                _dict.Remove(identity);
            }
        }


        /// <summary>
        /// identityから取得。IdentifiedObject であることを期待する。
        /// </summary>
        public static GameObject Get(string identity, bool strict = false)
        {
            if (identity == "PLAYER")
            {
                var idObj = GameManager.Instance.GetPlayerTransform(false).GetComponent<IdentifiedObject>();
                if (idObj != null)
                {
                    identity = idObj.Id;
                }
            }

            if (!_dict.ContainsKey(identity))
            {
                if (strict)
                {
                    throw new ArgumentException(string.Format("identity '{0}' has not managed. return null.", identity));
                }
                else
                {
                    return null;
                }
            }
            return _dict[identity];
        }

        /// <summary>
        /// identifyで識別できるオブジェクトの存在チェック。
        /// </summary>
        public static bool Exists(string identity)
        {
            return _dict.ContainsKey(identity);
        }

        private static Dictionary<string, GameObject> _dict = new Dictionary<string, GameObject>();

    }

}
