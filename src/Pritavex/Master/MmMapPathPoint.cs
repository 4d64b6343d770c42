/*
 * Holds, as a ScriptableObject asset, a flat list of PathPoint entries. Each entry has an id, X, Y
 * and Z coordinates, two scene names and a release flag name. IsMapJumpHandler marks a point as a
 * scene change point from its owner scene name alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.Master
{
    /// <summary>
    /// 通行可能ポイント座標リストを格納したマスターデータ。
    /// テーブル名と名前が一致するスクリプトタイプと、通行可能ポイント座標のデータ=構造体タイプの２つを重ねることが本アセットの都合。
    /// </summary>
    [Serializable]
    public class MmMapPathPoint : ScriptableObject, IMasterData
    {
        /// <summary>
        /// 通行可能ポイント座標テーブル。“場所（シーン）に関係なく順に並んでいる。
        /// </summary>
        [SerializeField]
        public List<PathPoint> list = new List<PathPoint>();

        /// <summary>
        /// Number of points across all scenes, since the list is not split by scene.
        /// </summary>
        public int Count { get { return list.Count; } }

        /// <summary>
        /// 通行可能ポイントの座標や、ポイントIDと、接続を行うポイントIDを格納した構造体。
        /// </summary>
        [Serializable]
        public struct PathPoint
        {
            /// <summary>
            /// 通過先のポイントID
            /// </summary>
            [SerializeField]
            private string _id;
            /// <summary>
            /// X座標
            /// </summary>
            [SerializeField]
            private float _x;
            /// <summary>
            /// Y座標
            /// </summary>
            [SerializeField]
            private float _y;
            /// <summary>
            /// Z座標
            /// </summary>
            [SerializeField]
            private float _z;
            /// <summary>
            /// このポイントがシーン移動ポイントである場合、移動後生成するシーン名「SV_Hogehoge」
            /// </summary>
            [SerializeField]
            private string _ownerSceneName;
            /// <summary>
            /// このポイントがシーン移動ポイントである場合、移動後生成するシーン名「SV_Hogehoge」 が次に通過できるポイントIDを指定すs
            /// </summary>
            [SerializeField]
            private string _jumpToSceneName;
            /// <summary>
            /// このポイントへ移動可能とするフラグ
            /// </summary>
            [SerializeField]
            private string _releaseFlag;

            /// <summary>
            /// Every getter returns its field as stored; the struct has no setters, so a point
            /// changes only by building a new one.
            /// </summary>
            public string Id { get { return _id; } }
            public float X { get { return _x; } }
            public float Y { get { return _y; } }
            public float Z { get { return _z; } }
            public string OwnerSceneName { get { return _ownerSceneName; } }
            public string JumpToSceneName { get { return _jumpToSceneName; } }
            public string ReleaseFlag { get { return _releaseFlag; } }

            /// <summary>
            /// True as soon as _ownerSceneName has any text, whatever _jumpToSceneName holds; a
            /// point with an empty owner scene name is never treated as a jump point.
            /// </summary>
            public bool IsMapJumpHandler { get { return string.IsNullOrEmpty(_ownerSceneName) == false; } }

            /// <summary>
            /// Stores every argument as given, with no check that the id is unique or that the
            /// scene names are set.
            /// </summary>
            public PathPoint(string id, float x, float y, float z, string ownerSceneName, string jumpToSceneName, string releaseFlag)
            {
                _id = id;
                _x = x;
                _y = y;
                _z = z;
                _ownerSceneName = ownerSceneName;
                _jumpToSceneName = jumpToSceneName;
                _releaseFlag = releaseFlag;
            }
        }
    }
}
