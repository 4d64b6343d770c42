/*
 * Holds a destination scene name and point name. Jump passes both to the MapJumpManager singleton
 * to move there. All three strings, including the release flag, are exposed as read-only
 * properties, and Awake caches the required ContactableArea.
 */
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Interact
{
    /// <summary>
    /// 画面外シーンに飛ばすコントローラー。<br/>
    /// ContactableArea.OnInteractにJumpを登録して使います。
    /// </summary>
    [RequireComponent(typeof(ContactableArea))]
    public class MapJumpHandler : MonoBehaviour
    {
        [SerializeField]
        string _sceneName;
        [SerializeField]
        string _pointName;
        [SerializeField]
        string _releaseFlag;

        ContactableArea _contactableArea;

        public string SceneName
        {
            get { return _sceneName; }
        }
        public string PointName
        {
            get { return _pointName; }
        }
        public string ReleaseFlag
        {
            get { return _releaseFlag; }
        }

        void Awake()
        {
            _contactableArea = GetComponent<ContactableArea>();
        }

        /// <summary>
        /// Scene遷移を実行するメソッド
        /// </summary>
        void Jump()
        {
            Singleton<MapJumpManager>.Instance.Jump(_sceneName, _pointName);
        }
    }
}
