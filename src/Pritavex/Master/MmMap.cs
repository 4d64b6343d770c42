/*
 * Defines the map master rows. Each Param holds a map id, per-language names and subnames, a BGM
 * name, a main asset, a list of minimap layers, a flashlight setting and several flags.
 * GetMiniMapInfo finds the minimap entry for a layer by searching that list. MiniMapInfo rows are
 * built separately and passed to the Param constructor as a list, which the Param keeps as given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Master
{
    public class MmMap : MasterData<MmMap.Param>
    {
        // マスターデータの構造体を定義するエリアです
        #region Define Data of MasterData structure.
        [Serializable]
        public class MiniMapInfo
        {
            #region Copy from MiniMapMaster.cs
            [SerializeField]
            private string _assetName;
            /// <summary>
            /// Key matched by GetMiniMapInfo; if two entries share a layer, only the first one in
            /// the list is ever returned.
            /// </summary>
            [SerializeField]
            private int _layer;
            [SerializeField]
            private float _drawScale;
            [SerializeField]
            private float _mapScale;
            /// <summary>
            /// The offsets and scales are stored as given; nothing here applies them.
            /// </summary>
            [SerializeField]
            private int _ofs_x;
            [SerializeField]
            private int _ofs_y;

            public string AssetName { get { return _assetName; } }
            public int Layer { get { return _layer; } }
            public float DrawScale { get { return _drawScale; } }
            public float MapScale { get { return _mapScale; } }
            public int Ofs_x { get { return _ofs_x; } }
            public int Ofs_y { get { return _ofs_y; } }
            #endregion

            public MiniMapInfo(string assetName, int layer, float drawScale, float mapScale, int ofs_x, int ofs_y)
            {
                #region Copy from MiniMapMaster.cs
                _assetName = assetName;
                _layer = layer;
                _drawScale = drawScale;
                _mapScale = mapScale;
                _ofs_x = ofs_x;
                _ofs_y = ofs_y;
                #endregion
            }
        }

        /// <summary>
        /// Parsed from the first digit of the flashlight column: 0 gives DEFAULT, 1 ALWAYS and 2
        /// NEVER, and any other digit gives an unnamed value.
        /// </summary>
        [Serializable]
        public enum FlashlightControl
        {
            DEFAULT = 0,
            ALWAYS,
            NEVER
        }

        [Serializable]
        public new class Param : IMasterDataParam
        {
            #region Copy from GameMap.cs
            [SerializeField]
            private string                  _mapId;
            [SerializeField]
            private string[]                _publicNames;
            [SerializeField]
            private string[]                _subNames;
            [SerializeField]
            private string                  _bgmName;
            [SerializeField]
            private string                  _mainAsset;
            /// <summary>
            /// Kept by reference from the constructor; MiniMapInfo returns this same list, so
            /// changes made by a caller alter the master row.
            /// </summary>
            [SerializeField]
            private List<MiniMapInfo>       _miniMapInfo;
            [SerializeField]
            private FlashlightControl       _flashlight;
            [SerializeField]
            private bool                    _isActionMenuBanned;
            [SerializeField]
            private string                  _flagName;
            [SerializeField]
            private bool                    _indoor;
            [SerializeField]
            private bool                    _dungeonCamera;

            // ショートカットプロパティ
            public string Id { get { return _mapId; } }

            public string MapId { get { return _mapId; } }
            /// <summary>
            /// Both name getters index their arrays by the current language cast to int and throw
            /// IndexOutOfRangeException when the language has no entry.
            /// </summary>
            public string PublicName { get { return (_publicNames[(int)GameManager.Instance.Language]); } }
            public string SubName { get { return (_subNames[(int)GameManager.Instance.Language]); } }
            public string BgmName { get { return _bgmName; } }
            public string MainAsset { get { return _mainAsset; } }
            public List<MiniMapInfo> MiniMapInfo { get { return _miniMapInfo; } }
            public FlashlightControl Flashlight {get{return _flashlight;} }
            public bool IsActionMenuBanned {get{return _isActionMenuBanned;} }
            public string FlagName { get { return _flagName; } }
            public bool Indoor { get { return _indoor; } }
            public bool DungeonCamera { get { return _dungeonCamera; } }
            #endregion

            /// <summary>
            /// The flashlight column is read by its first character, so an empty or null value
            /// throws. dungeonCamera also arrives as a string and becomes a flag by its presence,
            /// unlike indoor, which arrives as a bool.
            /// </summary>
            public Param(string mapId, string[] publicNames, string[] subNames, string bgmName, string mainAsset, List<MiniMapInfo> miniMapInfo, string flashlight, bool isActionMenuBanned, string flagName, bool indoor, string dungeonCamera)
            {
                #region Copy from GameMap.cs
                _mapId = mapId;
                _publicNames = publicNames;
                _subNames = subNames;
                _bgmName = bgmName;
                _mainAsset = mainAsset;
                _miniMapInfo = miniMapInfo;
                _flashlight = (FlashlightControl)int.Parse(flashlight.Substring(0, 1));
                _isActionMenuBanned = isActionMenuBanned;
                _flagName = flagName;
                _indoor = indoor;
                // Any non-empty text, even "0", turns the dungeon camera flag on.
                _dungeonCamera = (string.IsNullOrEmpty(dungeonCamera) == false);
                #endregion
            }
            
            /// <summary>
            /// Searches the list linearly, in list order. A null list throws
            /// NullReferenceException. An unknown layer logs an error with the map id and the
            /// layer, then returns null, so callers must check the result.
            /// </summary>
            public MiniMapInfo GetMiniMapInfo(int layer)
            {
                foreach (MiniMapInfo info in _miniMapInfo)
                {
                    if (info.Layer == layer)
                        return info;
                }

                Debug.LogErrorFormat("<ERROR> [MmMap] Invalid MiniMapInfo layer. _mapId:{0} _bit:{1}", _mapId, layer);

                return null;
            }
        }
        #endregion
    }
}
