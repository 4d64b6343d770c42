/*
 * Builds a minimap mesh from the current navigation mesh and keeps a tracker transform, which
 * carries the minimap camera, on the first player's position. Static Add*Marker methods
 * instantiate marker prefabs under a shared root through the lazily found Instance. Follow markers
 * move with their target and delete themselves once it is destroyed, while OpenedThenHide markers
 * delete themselves when their treasure box opens. Goal and stairs markers get neither component.
 * ChangeZoom toggles the camera between a full-screen view and a small inset.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Rendering;

namespace Dogs.UI
{
    using Dogs.Core;
    using Dogs.Character;
    using Dogs.Map;
    using Dogs.Master;

    /// <summary>
    /// ミニマップ用のレンダリングを行う専用カメラ
    /// </summary>
    internal sealed class MiniMapController : MonoBehaviour
    {
        [SerializeField]
        private int m_renderLayer = 30;

        [SerializeField]
        private MeshFilter m_meshFilter;
        [SerializeField]
        private Transform m_pcTracker;
        [SerializeField]
        private Transform m_markersRoot;

        private Mesh m_renderableNavMesh;

        private bool m_zoom;

        /// <summary>
        /// Cached after the first successful scene search; it is null when no MiniMapController
        /// exists, and every static Add*Marker call depends on it being non-null.
        /// </summary>
        public static MiniMapController Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = FindObjectOfType<MiniMapController>();

                return s_instance;
            }
        }

        private static MiniMapController s_instance;

        /// <summary>
        /// Call after the navigation mesh changes. The previously generated Mesh is destroyed
        /// first, because meshes created in code stay in memory until destroyed.
        /// </summary>
        public void Refresh()
        {
            if (m_renderableNavMesh != null)
                Destroy(m_renderableNavMesh);

            var srcnav = UnityEngine.AI.NavMesh.CalculateTriangulation();
            m_renderableNavMesh = new Mesh();
            m_renderableNavMesh.vertices = srcnav.vertices;
            // The triangulation's indices become a single triangle submesh, and the recalculated
            // bounds give culling the new extent.
            m_renderableNavMesh.SetIndices(srcnav.indices, MeshTopology.Triangles, 0);
            m_renderableNavMesh.RecalculateBounds();
            m_renderableNavMesh.RecalculateNormals();
            m_renderableNavMesh.RecalculateTangents();

            if (null != m_meshFilter)
                m_meshFilter.mesh = m_renderableNavMesh;
        }

        private void Update()
        {
            // Tracking waits until GameManager.IsReady() is true, so player 0 is not looked up
            // before then.
            if (false == Dogs.Core.GameManager.IsReady())
                return;

            // プレイヤーに追従
            var playerObj = GameManager.GetPlayerGameObject(0);
            if (null != m_pcTracker && null != playerObj)
                m_pcTracker.transform.position = playerObj.transform.position;
        }

        #region Marker

        public static GameObject AddMarker(GameObject target, GameObject prefab)
        {
            // The marker is parented to m_markersRoot and placed at the target's position once;
            // only the components added by the callers move it afterwards.
            var instance = Instantiate(prefab, Instance.m_markersRoot);
            instance.transform.position = target.transform.position;
            return instance;
        }

        public static void AddPlayerMarker(GameObject target)
        {
            var marker = GlobalParam.GetMinimapPlayer();

            var ist = AddMarker(target, marker);
            // The brain and icon let Follow hide the player icon whenever the brain's Ignore is
            // true.
            var func = ist.AddComponent<Follow>();
            func.m_target = target.transform;
            func.m_brain = target.GetComponent<CharacterBrain>();
            func.m_icon = ist.GetComponentInChildren<SpriteRenderer>();
        }

        public static void AddEnemyMarker(GameObject target)
        {
            var brain = target.GetComponent<EnemyBrain>();
            if (brain != null)
            {
                var entity = brain.GetEntity();
                if (entity != null)
                {
                    var marker = GlobalParam.GetMinimapEnemy();

                    // ボスか汎用品化を判定
                    if (MasterManager.Wanteds.Dict.ContainsKey(entity.CharacterId)) marker = GlobalParam.GetMinimapBoss();
                    else marker                                                            = GlobalParam.GetMinimapEnemy();

                    var ist  = AddMarker(target, marker);
                    var func = ist.AddComponent<Follow>();
                    func.m_target = target.transform;
                }
            }
        }

        public static void AddTrapMarker(GameObject target)
        {
            var marker = GlobalParam.GetMinimapTrap();

            var ist  = AddMarker(target, marker);
            var func = ist.AddComponent<Follow>();
            func.m_target = target.transform;
        }

        public static void AddGoalMarker(GameObject target)
        {
            var marker = GlobalParam.GetMinimapGoal();

            // No follow or removal component is added, so this marker stays at the target's
            // starting position even if the target moves or is destroyed.
            var ist = AddMarker(target, marker);
        }

        public static void AddStairsMarker(GameObject target)
        {
            var marker = GlobalParam.GetMinimapStairs();

            var ist = AddMarker(target, marker);
        }

        public static void AddTreasureMarker(GameObject target)
        {
            var marker = GlobalParam.GetMinimapTreasure();

            var ist  = AddMarker(target, marker);
            // This marker does not follow its box; it is removed once the box reports IsOpen.
            var func = ist.AddComponent<OpenedThenHide>();
            func.m_target = target.GetComponent<TreasureBox>();
        }

        public static void AddDropItemMarker(GameObject target)
        {
            var marker = GlobalParam.GetMinimapDropItem();

            var ist  = AddMarker(target, marker);
            var func = ist.AddComponent<Follow>();
            func.m_target = target.transform;
        }

        #endregion

        [Conditional("UNITY_EDITOR")]
        void Zoom()
        {
        }

        public void ChangeZoom()
        {
            ApplyZoom();
        }

        private void ApplyZoom()
        {
            if (m_meshFilter != null)
            {
                var renderer = m_meshFilter.GetComponent<MeshRenderer>();
                var camera   = m_pcTracker.GetComponentInChildren<Camera>();

                // m_zoom starts false, so the first ChangeZoom selects the full-screen view:
                // viewport rect 0,0,1,1, orthographic size 60 and a mesh alpha of 40/255.
                if (false == m_zoom)
                {
                    renderer.material.color = new Color(1f, 1f, 1f, 40 / 255f);

                    camera.orthographicSize = 60;
                    camera.rect             = new Rect(0, 0, 1, 1);
                }
                else
                {
                    renderer.material.color = new Color(1f, 1f, 1f, 80 / 255f);

                    camera.orthographicSize = 30;
                    // The inset is 400 by 400 pixels on a 1920 by 1080 reference, in normalized
                    // viewport units: width about 0.208, height about 0.370, left edge at 0.02 and
                    // bottom at 0.53, so its top sits near 0.90.
                    camera.rect             = new Rect(0.02f,
                                                       0.53f,
                                                       400f / 1920f,
                                                       400f / 1080f);
                }

                // The flag flips only when m_meshFilter is set; without it, ChangeZoom changes
                // nothing.
                m_zoom = !m_zoom;
            }
        }

        #region Internal Classes

        /// <summary>
        /// ターゲットに追従してまとめて消す
        /// </summary>
        private class Follow : MonoBehaviour
        {
            public  Transform       m_target;
            public  CharacterBrain  m_brain;
            public  SpriteRenderer  m_icon;

            void Update()
            {
                // Unity's overloaded == reports destroyed objects as null, so the marker removes
                // itself once its target has been destroyed.
                if (true == (m_target == null))
                {
                    Destroy(gameObject);
                    return;
                }

                transform.position = m_target.position;

                if (null != m_brain && null != m_icon)
                {
                    m_icon.enabled = !m_brain.Ignore;
                }
            }
        }

        /// <summary>
        /// オブジェクトを対象に、それが開かれたら自分を削除するコンポーネント
        /// </summary>
        private class OpenedThenHide : MonoBehaviour
        {
            public  TreasureBox m_target;

            void Start()
            {
                if(m_target == null)
                {
                    // Disabling the component stops Update, which would otherwise call IsOpen on a
                    // missing box.
                    enabled = false;
                }
            }

            void Update()
            {
                if (true == m_target.IsOpen())
                    Destroy(gameObject);
            }
        }

        #endregion
    }

}
