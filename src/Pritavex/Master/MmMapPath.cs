/*
 * Holds, as a ScriptableObject asset, one PathList per scene. Each PathList pairs the scene name
 * with the ids of the points passable there. Count reports how many scenes are listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pritavex.Master
{
    /// <summary>
    /// 場所ごとの通過可能ポイント経路リストを格納したマスターデータ。
    /// テーブル名と名前が一致するスクリプトタイプと、格納するカテゴリを指す構造体タイプの２つを重ねることが本アセットの都合。
    /// 格納するカテゴリとは場所名であった。
    /// </summary>
    [Serializable]
    public class MmMapPath : ScriptableObject, IMasterData
    {
        /// <summary>
        /// 「指定したローカルマップで通行可能なポイント」のテーブル。場所名をキーに、通行可能ポイントIDだけが入っている。
        /// 通行可能ポイントIDは、同一シーンごとにユニークである。
        /// </summary>
        [SerializeField]
        public List<PathList> list = new List<PathList>();

        public int Count { get { return list.Count; } }

        /// <summary>
        /// 通行可能な各シーンの、通行可能な位置IDリストまとめ構造体。
        /// </summary>
        [Serializable]
        public struct PathList
        {
            /// <summary>
            /// シーン名（場所名）（常にシーン名のアルファベット小文字化の文字列形式）
            /// </summary>
            [SerializeField]
            public string _owner;
            /// <summary>
            /// 通行可能なポイントIDリスト（各IDは、通行先のシーン内で重複なく示されている）
            /// </summary>
            [SerializeField]
            public List<string> _paths;
            
            public string Owner { get { return _owner; } }
            /// <summary>
            /// Returns the list itself; because PathList is a struct, every copy of it still shares
            /// this one list.
            /// </summary>
            public List<string> Paths { get { return _paths; } }

            public PathList(string owner, List<string> paths)
            {
                _owner = owner;
                _paths = paths;
            }

            /// <summary>
            /// データの中の通行可能ポイントIDリストから、重複を排除する。
            /// 生成時に使うのみで、実行時の使用はありえない。
            /// </summary>
            public void Distinct()
            {
                // Replaces _paths with a new list that has no duplicates. Because PathList is a
                // struct, calling this on a copy such as list[i] or a foreach variable leaves the
                // stored element unchanged, so the result must be written back. A null _paths
                // throws.
                _paths = _paths.Distinct().ToList();
            }
        }
    }
}
