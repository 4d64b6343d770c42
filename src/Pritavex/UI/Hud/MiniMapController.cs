/*
 * Draws a HUD minimap: a map sprite that scrolls so the player stays at the centre, rotated player
 * and camera indicators, icons for registered points, and a clamped arrow toward the quest marker.
 * SetMiniMap looks up map data by id and calls SetLayer, which loads the layer's sprite
 * asynchronously; its callback repositions existing icons and sets m_IconInitStart. From then on
 * UpdateOne, run every frame by Update once m_ready is set, creates missing icons and shows each
 * by layer, draw flag and distance. Points live in three MapObjInfo dictionaries filled by the
 * Entry methods and emptied by the Reset methods. Update also fades a CanvasGroup from a
 * hide-request counter and game state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using Cinemachine;
using UnityEngine.UI;
using Pritavex.Master;
using Pritavex.Library;
using Pritavex.Core;
using Pritavex.Character;
using Pritavex.Battle;

namespace Pritavex.UI.Hud
{
    /// <summary>
    /// ミニマップ制御
    /// </summary>
    public class MiniMapController : Singleton<MiniMapController>
    {
        /// <summary>
        /// ミニマップアイコン種類
        /// </summary>
        public enum IconType
        {
            /// <summary>
            /// トラベルポイント
            /// </summary>
            TravelPoint,
            /// <summary>
            /// 宝箱
            /// </summary>
            Treasure,
            /// <summary>
            /// ポップポイント
            /// </summary>
            PopPoint,
            /// <summary>
            /// ガレージ
            /// </summary>
            Reserves,
            /// <summary>
            /// ネフテック採掘
            /// </summary>
            Nephtech,
            /// <summary>
            /// エリアチェンジ
            /// </summary>
            AreaChange,
            /// <summary>
            /// シェルプール　
            /// ※PS5マップ追加による変更
            /// </summary>
            ShellPool,
            /// <summary>
            /// 戦車
            /// ※PS5マップ追加による変更
            /// </summary>
            Tank,
            /// <summary>
            /// イベント（調査ポイント）
            /// </summary>
            Event,
            /// <summary>
            /// Not an icon: m_IconName and the sprite list hold one entry for each member before
            /// this one, in the same order.
            /// </summary>
            Max,
        };

        /// <summary>
        /// A value type, so every read from a dictionary is a copy, and changes such as a new icon
        /// or draw flag must be written back with the indexer to take effect.
        /// </summary>
        public struct MapObjInfo
        {
            public IconType      type;
            public Vector3       pos;
            public GameObject    icon;
            /// <summary>
            /// Compared with m_layer in Check, so only points on the current layer are shown.
            /// </summary>
            public int           layer;
            /// <summary>
            /// Cleared or set through SetDrawMapObject; a registered point starts drawn.
            /// </summary>
            public bool          draw;
        }

        /// <summary>
        /// サークル描画時間
        /// </summary>
        const float SHOW_DURATION = 0.1f;
        
        [SerializeField] private float m_AdjustDrawScale = 1.0f;    //! マップ補正用スケール
        [SerializeField] private float m_AdjustMapScale  = 1.0f;    //! マップ補正用スケール
        /// <summary>
        /// Radius in minimap units; CheckDistance divides it by the layer's DrawScale, so 300 with
        /// DrawScale 2 shows points within 150 world units of the player on the XZ plane.
        /// </summary>
        [SerializeField] private float m_Radius          = 300.0f; //! 距離判定半径

        /// <summary>
        /// Maximum distance, in UI units, of the quest marker arrow from the minimap centre;
        /// AddQuestMarkerIcon clamps to it.
        /// </summary>
        [SerializeField] private float m_magnitude = 175.0f;
        // アイコン名
        // ※PS5マップ追加による追加（旧Enumの追加分まで）
        private string[]       m_IconName   = { "miniMapIcon_TravelPoint" ,
                                                "miniMapIcon_Treasure" ,
                                                "miniMapIcon_PopPoint" ,
                                                "miniMapIcon_Reserves" ,
                                                "miniMapIcon_Nephtech" ,
                                                "miniMapIcon_AreaChange" ,
                                                "miniMapIcon_ShellPool" ,
                                                "miniMapIcon_Tank" ,
                                                "miniMapIcon_Event" ,
                                              };      //! アイコンオブジェクト

        [SerializeField] private GameObject    m_MiniMap;
        [SerializeField] private GameObject    m_PlayerIcon;                //! プレイヤーのターゲット表示プレハブ
        [SerializeField] private GameObject    m_CamRotImage;
        [SerializeField] private GameObject    m_MiniMapImage;
        [SerializeField] public GameObject m_PrefabQuestMarkerIcon;//! PrefabTargetMarkerの設定
        [SerializeField] private CanvasGroup   m_canvasGroup;
        [SerializeField] bool                  m_isAdjust;         //! マップ補正使用
        [SerializeField] int                   m_AdjustOfs_x;      //! マップ補正用オフセット
        [SerializeField] int                   m_AdjustOfs_y;      //! マップ補正用オフセット
        [SerializeField] private bool          m_forceShow;
        public  bool                  ForceShow  { get { return m_forceShow; } set { m_forceShow = value; } }            // 強制表示

        private RectTransform  m_MiniMapImageRect;                              //! レクト情報
        private Image          m_MiniMapImage_img;                              //! ImageComponent
        /// <summary>
        /// False from the start of a layer load until its sprite callback has run; UpdateOne
        /// creates and toggles icons only while this is true.
        /// </summary>
        private bool           m_IconInitStart;                               
        private Transform      m_Player;                                    //! プレイヤー

        private GameObject     m_IconParentObj;                             //! アイコンの親オブジェクト情報

        private MmMap.Param          m_Map;                                       //! 現在のステージ情報
        private int                  m_layer;                                     //! 現在のレイヤー
        private MmMap.MiniMapInfo    m_Mini;                                      //! ミニマップ情報

        private GameObject     m_QuestMarkerIcon;                           //! 目的地アイコン
        private bool           m_IsAddedQuestMarkIcon = false;              //! クエストマーカアイコンが追加されているフラグ

        /// <summary>
        /// Set by SetMiniMap and cleared by ResetMiniMap; Update does nothing until it is true.
        /// </summary>
        private bool           m_ready;
        /// <summary>
        /// Set by the layer sprite callback after it deactivates the map image, so Update
        /// reactivates the image on its next frame.
        /// </summary>
        private bool           m_ActiveReq;

        private Dictionary<string, MapObjInfo> m_MapObjDic;                         //! マップオブジェ情報辞書
        private Dictionary<string, MapObjInfo> m_TravelDic;                         //! トラベルポイント情報辞書
        /// <summary>
        /// Counter appended to the IconType name to build unique keys in EntryOther; no Reset
        /// method clears it.
        /// </summary>
        private int                            m_OtherKey;

        private Dictionary<string, MapObjInfo> m_OtherDic;                          //! その他情報辞書

        /// <summary>
        /// Filled by Awake's load callbacks; CreateMapIcon reads entries by (int)IconType.
        /// </summary>
        private List<Sprite> m_SpliteList;                                 //! アイコン画像格納リスト

        private const float  ICON_ROT_X       = 0.0f;                      //! アイコン回転ベース値

        [NonSerialized] private Vector3 tmpVector;
        /// <summary>
        /// Reused by UpdateOne each frame to hold a copy of a dictionary's keys, so entries can be
        /// written back while looping without enumerating the dictionary itself.
        /// </summary>
        [NonSerialized] private List<string> tmpKeyList = new List<string>(500);
    
        protected override void Awake()
        {
            base.Awake();

            // Cached because UpdateOne and PosResetMapIcon read the image's sizeDelta every frame.
            m_MiniMapImageRect = m_MiniMapImage.transform as RectTransform;

            // On the first call the dictionaries are still null, so these calls only create the
            // three empty dictionaries.
            ResetMapObject();
            ResetTravelPoint();
            ResetOther();

            // Starts fully transparent; Update fades it in once showing is allowed.
            m_canvasGroup.alpha = 0.0f;
            m_ready = false;

            var MiniMapMask = m_MiniMap.transform.Find("MiniMapMask");
            // The child named MiniMapMask must exist under m_MiniMap; CreateMapIcon parents new
            // icons here before moving them under the map image.
            m_IconParentObj = MiniMapMask.gameObject;

            // 画像リソース読み込み
            if (m_SpliteList == null)
            {
                m_SpliteList = new List<Sprite>();

                for (int i = 0; i < m_IconName.Length; i++)
                {
                    AssetUtils.LoadAsset<Sprite>(m_IconName[i],
                    (Sprite sprite) =>
                    {
                        m_SpliteList.Add( sprite );
                    } , true, false);
                }
            }

            // ステージ遷移コールバック登録
            MapJumpManager.Instance.AddReleaseResourcesListener( () => ResetMiniMap() );
        }

        /// <summary>
        /// マップ表示・非表示
        /// </summary>
        public void SetActive( bool active )
        {
            // The minimap stays hidden with no map loaded and for the map whose Id is "IB".
            if (m_Map != null && m_Map.Id != "IB") {
                m_MiniMap.SetActive( active );
            }
            else {
                m_MiniMap.SetActive( false );
            }
        }

        /// <summary>
        /// マップレイヤー設定
        /// </summary>
        /// <param name="layer">レイヤー</param>
        public void SetLayer( int layer, bool force = false )
        {
            // Skips the reload when the layer is unchanged; SetMiniMap passes force so a new map
            // reloads even if its layer number equals the old one.
            if (m_layer == layer && !force) return;

            m_layer = layer;
            m_Mini  = m_Map.GetMiniMapInfo( m_layer );

            // The whole map image is scaled by the layer's DrawScale; icons are its children and
            // scale with it.
            m_MiniMapImageRect.localScale = new Vector3( m_Mini.DrawScale, m_Mini.DrawScale, 1.0f );

            SetActive( false );

            // Cleared so CheckDistance is not reached before UpdateOne fetches the player again.
            m_Player        = null;
            m_IconInitStart = false;
            // The layer's asset path is reduced to a file name without extension, which is the
            // name passed to LoadAsset.
            AssetUtils.LoadAsset<Sprite>( Path.GetFileNameWithoutExtension(m_Mini.AssetName), 
            (Sprite sprite) =>
            {
                var Img            = m_MiniMapImage.GetComponent<Image>();
                    Img.sprite     = sprite; 
                    Img.SetNativeSize();

                    m_MiniMapImage_img = Img;
                    // Kept inactive here; Update sees m_ActiveReq and shows the image on its next
                    // frame.
                    m_MiniMapImage.SetActive( false );
                    m_ActiveReq = true;

                // Icons already created for the previous layer are moved to match the new layer's
                // scale and offsets; the keys are copied first, as in UpdateOne.
                foreach( string key in new List<string>(m_MapObjDic.Keys))
                {
                    var info = m_MapObjDic[key];
                    if (info.icon != null)
                    {
                        PosResetMapIcon(info.icon, info.pos);
                    }
                }

                foreach( string key in new List<string>(m_TravelDic.Keys))
                {
                    var info = m_TravelDic[key];
                    if (info.icon != null)
                    {
                        PosResetMapIcon(info.icon, info.pos);
                    }
                }

                foreach( string key in new List<string>(m_OtherDic.Keys))
                {
                    var info = m_OtherDic[key];
                    if (info.icon != null)
                    {
                        PosResetMapIcon(info.icon, info.pos);
                    }
                }

                m_IconInitStart = true;
                
                // Runs one update right away so the map and icons are placed before the minimap is
                // shown again.
                UpdateOne();

                SetActive( true );
            }, true, false);
        }

        /// <summary>
        /// ミニマップ設定
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="layer">レイヤー</param>
        public void SetMiniMap( string id, int layer = 0 )
        {
            ResetMiniMap();

            // A null id falls back to the current scene name, so callers can pass null for the map
            // of the loaded scene.
            if (id == null)
            {
                id = MapJumpManager.Instance.CurrentSceneName;
            }

            m_Map = MasterManager.Instance.Map.Find( id );
            // The layer sprite arrives later through a callback, while m_ready is set at once;
            // until then Update runs UpdateOne with m_IconInitStart false, so no icons are built.
            SetLayer( layer , true);

            m_ready = true;
        }

        /// <summary>
        /// ミニマップリセット
        /// </summary>
        public void ResetMiniMap()
        {
            SetActive( false );

            m_ready = false;

            // 画像参照解除
            if (m_MiniMapImage_img != null)
            {
                // The sprite is handed back to Addressables before the reference is cleared,
                // releasing the asset loaded for the previous layer.
                Addressables.Release( m_MiniMapImage_img.sprite );
                m_MiniMapImage_img.sprite = null;
                m_MiniMapImage_img        = null;
            }

            ResetMapObject();
            ResetTravelPoint();
            ResetOther();
        }

        /// <summary>
        /// ミニマップ表示設定
        /// </summary>
        /// <param name="isShow">表示か非表示か</param>
        public void ShowMiniMap(bool isShow)
        {
            SetActive( isShow );
        }

        /// <summary>
        /// 表示チェック
        /// </summary>
        /// <param name="info">情報構造体ポインタ</param>
        bool Check( MapObjInfo info)
        {
            // A point is shown only if its draw flag is set, it is on the current layer and it is
            // within the distance radius.
            return info.draw && info.layer == m_layer && CheckDistance(info.pos);
        }

        /// <summary>
        /// 距離チェック
        /// </summary>
        /// <param name="target">位置情報</param>
        bool CheckDistance(Vector3 target)
        {
            // Both heights are zeroed so distance is measured on the XZ plane only.
            Vector3 PlayerPos = m_Player.position;
                    PlayerPos.y = 0.0f;

            Vector3 TargetPos = target;
                    TargetPos.y = 0.0f;

            if (Vector3.Distance(PlayerPos, TargetPos) <= m_Radius / m_Mini.DrawScale)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// ミニマップ内情報更新処理
        /// </summary>
        void UpdateOne()
        {
            // With no player transform nothing is moved or toggled this frame.
            m_Player = GameManager.Instance.GetPlayerTransform(true);

            if (m_Player != null)
            {
                // The adjust branch uses the serialized offsets and scales instead of the layer
                // data, also resets the image scale, and leaves the quest marker untouched.
                if (m_isAdjust == true) 
                {
                    float x_pos = (m_MiniMapImageRect.sizeDelta.x / 2.0f) - m_AdjustOfs_x;
                    float y_pos = (m_MiniMapImageRect.sizeDelta.y / 2.0f) - m_AdjustOfs_y;

                    Vector3 mapPos = Vector3.zero;
                            mapPos.x     =  m_Player.position.x * m_AdjustMapScale + x_pos;
                            mapPos.y     =  m_Player.position.z * m_AdjustMapScale + y_pos;

                    m_MiniMapImage.transform.localPosition = mapPos * m_AdjustDrawScale;

                    tmpVector.Set(m_AdjustDrawScale, m_AdjustDrawScale, 1.0f);
                    m_MiniMapImageRect.localScale = tmpVector;
                }
                else
                {
                    // The map is shifted so the player's spot sits at the centre: with sizeDelta
                    // 1024, Ofs_x 0, MapScale 0.5 and player x 100, mapPos.x is 100 × 0.5 + 512 =
                    // 562, then multiplied by DrawScale.
                    float x_pos = m_MiniMapImageRect.sizeDelta.x / 2.0f - m_Mini.Ofs_x;
                    float y_pos = m_MiniMapImageRect.sizeDelta.y / 2.0f - m_Mini.Ofs_y;

                    Vector3 mapPos = Vector3.zero;
                            mapPos.x     =  m_Player.position.x * m_Mini.MapScale + x_pos;
                            mapPos.y     =  m_Player.position.z * m_Mini.MapScale + y_pos;

                    m_MiniMapImage.transform.localPosition = mapPos * m_Mini.DrawScale;
                    AddQuestMarkerIcon();
                }

                // Converts the world yaw to a UI rotation about Z: a yaw of 90 gives -90 + 180 =
                // 90 degrees.
                m_PlayerIcon.transform.rotation = Quaternion.Euler(0, 0, -m_Player.localEulerAngles.y+180);

                m_CamRotImage.transform.rotation =
                    Quaternion.Euler(0, 0, -(CamController.Instance.Camera.transform.localEulerAngles.y)+180);

                if (m_IconInitStart)
                {
                    tmpKeyList.Clear();
                    tmpKeyList.AddRange(m_MapObjDic.Keys);
                    foreach( string key in tmpKeyList )
                    {
                        var info = m_MapObjDic[key];

                        // Icons are created lazily here rather than at registration, and the copy
                        // holding the new icon is written back to the dictionary.
                        if (info.icon == null)
                        {
                            info.icon = CreateMapIcon(info.type,info.pos);
                            info.icon.name = key;

                            m_MapObjDic[key] = info;
                        }

                        // Hidden icons stay alive and are only deactivated, so they reappear
                        // without being created again.
                        info.icon.SetActive( Check(info) );
                    }

                    tmpKeyList.Clear();
                    tmpKeyList.AddRange(m_TravelDic.Keys);
                    foreach( string key in tmpKeyList )
                    {
                        var info = m_TravelDic[key];

                        if (info.icon == null)
                        {
                            info.icon = CreateMapIcon(info.type,info.pos);
                            info.icon.name = key;

                            m_TravelDic[key] = info;
                        }

                        info.icon.SetActive( Check(info) );
                    }

                    tmpKeyList.Clear();
                    tmpKeyList.AddRange(m_OtherDic.Keys);
                    foreach( string key in tmpKeyList )
                    {
                        var info = m_OtherDic[key];

                        if (info.icon == null)
                        {
                            info.icon = CreateMapIcon(info.type, info.pos);
                            info.icon.name = key;

                            m_OtherDic[key] = info;
                        }

                        info.icon.SetActive( Check(info) );
                    }
                }
            }
        }

        /// <summary>
        /// 目的地アイコン追加
        /// </summary>
        private void AddQuestMarkerIcon()
        {
            if (QuestMarkerManager.QuestMarkerTransform != null)
            {
                // The marker icon is instantiated once under m_MiniMap and reused until
                // ClearQuestMarkerIcon destroys it.
                if (!m_IsAddedQuestMarkIcon)
                {
                    m_IsAddedQuestMarkIcon = true;
                    m_QuestMarkerIcon = Instantiate(m_PrefabQuestMarkerIcon , m_MiniMap.transform);
                }

                var quest_marker_pos = QuestMarkerManager.QuestMarkerTransform.position;
                var player_pos = m_Player.position;
                var relative_vec = quest_marker_pos - player_pos;

                // Example: a marker 400 right and 300 ahead of the player with MapScale 0.5 and
                // DrawScale 1 gives (200, 150).
                Vector2 marker_pos = new Vector2(relative_vec.x, relative_vec.z) * m_Mini.MapScale * m_Mini.DrawScale;
                var marker_image = m_QuestMarkerIcon.GetComponent<Image>();
                marker_image.rectTransform.eulerAngles = new Vector3(ICON_ROT_X, 0, 0);

                // Keeps the marker on the minimap: (200, 150) has length 250, so with m_magnitude
                // 175 it becomes (140, 105) and is placed at (-140, -105), the same negated
                // direction as the point icons.
                Vector2 vector2 = Vector2.ClampMagnitude(marker_pos, m_magnitude);
                marker_image.rectTransform.anchoredPosition = -vector2;
            }
        }

        /// <summary>
        /// 目的地アイコンを削除
        /// </summary>
        public void ClearQuestMarkerIcon()
        {
            // Destroyed immediately and the flag cleared, so the next AddQuestMarkerIcon makes a
            // new icon; the shared transform is nulled so no marker is drawn until a new one is
            // set.
            DestroyImmediate(m_QuestMarkerIcon);
            m_IsAddedQuestMarkIcon = false;
            QuestMarkerManager.QuestMarkerTransform = null;
        }

        /// <summary>
        /// Places an icon in the map image's local space at the negation of the formula UpdateOne
        /// uses for the image. With the image at (P × MapScale + c) × DrawScale and scaled by
        /// DrawScale, the icon lands at (P − Q) × MapScale × DrawScale from the centre, P being the
        /// player and Q the point.
        /// </summary>
        void PosResetMapIcon(GameObject map_obj, Vector3 pos)
        {
            float x_pos = (m_MiniMapImageRect.sizeDelta.x / 2.0f) - m_Mini.Ofs_x;
            float y_pos = (m_MiniMapImageRect.sizeDelta.y / 2.0f) - m_Mini.Ofs_y;

            Vector3 mapPos = Vector3.zero;
                    mapPos.x     -=  pos.x * m_Mini.MapScale + x_pos;
                    mapPos.y     -=  pos.z * m_Mini.MapScale + y_pos;

            map_obj.transform.localPosition = mapPos;
        }

        GameObject CreateMapIcon(IconType type, Vector3 pos)
        {
            // Each icon is a copy of the player icon prefab whose sprite is swapped below.
            var obj = GameObject.Instantiate( m_PlayerIcon );
                obj.transform.SetParent(m_IconParentObj.transform, false);
                obj.name = m_IconName[(int)type];

            float Angle    = 0.0f;
                    obj.transform.rotation = Quaternion.Euler(ICON_ROT_X, 0, Angle);

                // Reparented under the map image so the icon scrolls and scales with the map; its
                // local position is then set by PosResetMapIcon.
                obj.transform.SetParent(m_MiniMapImage.transform);

            PosResetMapIcon(obj, pos);

            var can_Image = obj.GetComponent<Image>();
            can_Image.sprite = m_SpliteList[(int)type];
            can_Image.SetNativeSize();

            return obj;
        }

        /// <summary>
        /// ミニマップオブジェ登録
        /// </summary>
        /// <param name="pos">座標</param>
        /// <param name="id">ID</param>
        /// <paramref name="type"/>種類
        public void EntryMapObject( Vector3 pos, string id, MmMapObj.MapObjType type, int layer)
        {
            IconType icon_type;

            // 「DONT_CLEAR」が付いている場合は小さい数値に変換（「DONT_CLEAR」つきはチュートリアルで登録されます）
            // 通常、チュートリアルはセーブデータに引継ぎされないはずのため
            switch( type )
            {
                case MmMapObj.MapObjType.Treasure:
                    icon_type = IconType.Treasure;
                    break;
                case MmMapObj.MapObjType.PopPoint:
                    icon_type = IconType.PopPoint;
                    break;
                case MmMapObj.MapObjType.Reserves:
                    icon_type = IconType.Reserves;
                    break;
                case MmMapObj.MapObjType.Nephtech:
                    icon_type = IconType.Nephtech;
                    break;
                case MmMapObj.MapObjType.Treasure_DONT_CLEAR:
                    icon_type = IconType.Treasure;
                    break;
                case MmMapObj.MapObjType.PopPoint_DONT_CLEAR:
                    icon_type = IconType.PopPoint;
                    break;
                case MmMapObj.MapObjType.Reserves_DONT_CLEAR:
                    icon_type = IconType.Reserves;
                    break;
                case MmMapObj.MapObjType.Nephtech_DONT_CLEAR:
                    icon_type = IconType.Nephtech;
                    break;

                // Any other map object type is drawn with the treasure icon.
                default:
                    icon_type = IconType.Treasure;
                    break;
            }

            EntryMapObject(pos, id, icon_type, layer);
        }

        /// <summary>
        /// ミニマップオブジェ登録
        /// </summary>
        /// <param name="pos">座標</param>
        /// <param name="id">ID</param>
        /// <paramref name="type"/>種類
        public void EntryMapObject( Vector3 pos, string id, IconType type, int layer)
        {
            MapObjInfo info;

            info.type = type;
            info.pos  = pos;
            info.layer = layer;
            info.draw  = true;
            info.icon  = null;

            // A second registration with the same id is ignored and keeps the first entry.
            if (!m_MapObjDic.ContainsKey(id))
            {
                m_MapObjDic.Add(id, info);
            }
        }

        /// <summary>
        /// ミニマップオブジェ表示設定
        /// </summary>
        /// <param name="id">ID</param>
        /// <param name="draw">表示するか否か</param>
        public void SetDrawMapObject( string id, bool draw )
        {
            // Unknown ids are ignored; the new flag takes effect on the next UpdateOne.
            if (m_MapObjDic.ContainsKey(id))
            { 
                var info = m_MapObjDic[id];

                    info.draw = draw;

                m_MapObjDic[id] =  info;
            }
        }

        /// <summary>
        /// ミニマップオブジェ登録解除
        /// </summary>
        /// <param name="id">ID</param>
        public void RemoveMapObject( string id )
        {
            if (m_MapObjDic.ContainsKey(id))
            { 
                var info = m_MapObjDic[id];

                if (info.icon != null)
                {
                    Destroy(info.icon);
                    info.icon = null;
                    m_MapObjDic[id] = info;
                }

                m_MapObjDic.Remove(id);
            }
        }

        /// <summary>
        /// ミニマップオブジェ情報リセット
        /// </summary>
        public void ResetMapObject()
        {
            // Destroys every created icon, then starts a new empty dictionary.
            if (m_MapObjDic != null)
            {
                foreach( var pair in m_MapObjDic)
                {
                    var info = pair.Value;

                    if (info.icon != null)
                    {
                        Destroy(info.icon);
                        info.icon = null;
                    }
                }
            }

            m_MapObjDic = new Dictionary<string, MapObjInfo>();
        }

        /// <summary>
        /// ミニマップトラベルポイント登録
        /// </summary>
        /// <param name="pos">座標</param>
        public void EntryTravelPoint( Vector3 pos, string id , int layer)
        {
            MapObjInfo info;

            info.type  = IconType.TravelPoint;
            info.pos   = pos;
            info.layer = layer;
            info.draw  = true;
            info.icon  = null;

            // Unlike EntryMapObject, a repeated id makes Dictionary.Add throw an
            // ArgumentException.
            m_TravelDic.Add(id, info);
        }

        /// <summary>
        /// ミニマップオブジェ登録解除
        /// </summary>
        /// <param name="id">ID</param>
        public void RemoveTravelPoint( string id )
        {
            if (m_TravelDic.ContainsKey(id))
            { 
                var info = m_TravelDic[id];

                if (info.icon != null)
                {
                    Destroy(info.icon);
                    info.icon = null;
                    m_TravelDic[id] = info;
                }

                m_TravelDic.Remove(id);
            }
        }

        /// <summary>
        /// ミニマップオブジェ情報リセット
        /// </summary>
        public void ResetTravelPoint()
        {
            if (m_TravelDic != null)
            {
                foreach( var pair in m_TravelDic)
                {
                    var info = pair.Value;

                    if (info.icon != null)
                    {
                        Destroy(info.icon);
                        info.icon = null;
                    }
                }
            }

            m_TravelDic = new Dictionary<string, MapObjInfo>();
        }

        /// <summary>
        /// その他登録
        /// </summary>
        /// <param name="pos">座標</param>
        public void EntryOther( Vector3 pos, IconType type, int layer )
        {
            MapObjInfo info;

            info.type  = type;
            info.pos   = pos;
            info.layer = layer;
            info.draw  = true;
            info.icon  = null;

            // Keys are the type name plus a running counter, such as "Tank0" then "Tank1", so
            // other points cannot be removed one by one, only cleared by ResetOther.
            string m_OtherKeyString = type.ToString()+m_OtherKey.ToString();
            m_OtherDic.Add( m_OtherKeyString, info);
            m_OtherKey++;
        }
        
        
        /// <summary>
        /// その他情報リセット
        /// </summary>
        public void ResetOther()
        {
            if (m_OtherDic != null)
            {
                foreach( var pair in m_OtherDic)
                {
                    var info = pair.Value;

                    if (info.icon != null)
                    {
                        Destroy(info.icon);
                        info.icon = null;
                    }
                }
            }

            m_OtherDic = new Dictionary<string, MapObjInfo>();
        }
        

        
        private int _hideRequestCount = 0;
        void Update()
        {
            if (!m_ready) return;

            // Reactivates the map image one frame after the layer sprite callback deactivated it.
            if (m_ActiveReq == true)
            {
                m_MiniMapImage.SetActive( true );
                m_ActiveReq = false;
            }

            UpdateOne();

            //表示が許可されているか（ゲームが止まるときに非表示要求により切り替わる）
            bool isAllowedShow = m_forceShow || _hideRequestCount == 0;
            
            //戦闘中は表示しない
            bool isNotInWar              = BattleManager.IsInWar;
            // Each of these four flags is true when its condition holds, such as being in a war or
            // the action menu being open, and any true flag hides the minimap even when ForceShow
            // is set.
            bool isNotAnyoneActioning    = BattleManager.IsAnyoneActioning();

            // アクションメニュー下
            bool isNotActionMenuOpened = ActionMenu.Instance.IsOpened;
            
            // 開閉ジャンプ演出中は非表示
            bool isNotJump = MemberParameter.IsExtensionShowTime();
            
            if (isNotActionMenuOpened ||
                isNotAnyoneActioning
                || isNotInWar
                || isNotJump
                )
            {
                isAllowedShow = false;
            }

            //スムーズにフェードするように
            float alpha_vec = ((isAllowedShow) ? 1  : -1) * (TimeManager.RealDeltaTime / SHOW_DURATION);
            // The alpha moves by RealDeltaTime / 0.1 per frame: at 0.016 s per frame that is 0.16,
            // so a full fade takes about seven frames, and Clamp01 keeps it in 0 to 1.
            m_canvasGroup.alpha = Mathf.Clamp01( m_canvasGroup.alpha + alpha_vec);
        }

        /// <summary>
        /// 非表示処理を要求する
        /// </summary>
        public void RequestHide()
        {
            // Hide requests are counted, so the minimap stays hidden until every RequestHide has a
            // matching ReleaseHide.
            _hideRequestCount++;
        }

        /// <summary>
        /// 非表示処理を解除する
        /// </summary>
        public void ReleaseHide()
        {
            _hideRequestCount--;
            // Extra releases cannot drive the count below zero, so a later single request still
            // hides the minimap.
            if (_hideRequestCount < 0)
            {
                 _hideRequestCount = 0;
            }
        }

        /// <summary>
        /// 非表示処理を要求する(非表示になるまで処理が進まない)
        /// </summary>
        public IEnumerator RequestHideWait()
        {
            RequestHide();

            // Clamp01 sets the alpha to exactly 0 once fading finishes, so this test ends the
            // wait; the alpha only changes in Update while m_ready is set.
            yield return new UnityEngine.WaitUntil(() => m_canvasGroup.alpha == 0);
        }
    }
}
