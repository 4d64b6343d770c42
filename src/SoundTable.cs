/// <summary>
/// SEサウンドテーブル
/// </summary>
using Garvaren.Core;
using Garvaren.UI;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Asset that lists sound effects, each with a string seID, a clip and per-entry settings. It is
/// created from the editor's create menu and filled in the inspector.
/// </summary>
[CreateAssetMenu(menuName = "SoundTable/Create SoundTable", fileName = "SoundTable")]
public class SoundTable : ScriptableObject
{
    /// <summary>
    /// SEにコメント
    /// </summary>
    [SerializeField, Header("メモ")]
    public string memo;

    /// <summary>
    /// SEサウンドテーブル
    /// </summary>
    [System.Serializable]
    public class SeData
    {
        public string name;
        /// <summary>
        /// Nothing here keeps seID values unique across entries.
        /// </summary>
        public string seID;
        public AudioClip clipData;
        public string forwardSeID;
        public float trimStart;
        public float trimEnd;
        public bool fluctuationEffect;
    }

    /// <summary>
    /// Starts empty; entries are edited in the inspector.
    /// </summary>
    [SerializeField, Header("SEデータ")]
    public List<SeData> seData = new List<SeData>();
}
