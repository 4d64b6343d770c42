/// <summary>
/// ジングルサウンドテーブル
/// </summary>
using Garvaren.Core;
using Garvaren.UI;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Asset that lists jingle clips, each tied to a SoundManager jingle type. It is created from the
/// editor's create menu and filled in the inspector.
/// </summary>
[CreateAssetMenu(menuName = "SoundTable/Create JingleSoundTable", fileName = "JingleSoundTable")]
public class JingleSoundTable : ScriptableObject
{
    /// <summary>
    /// SEにコメント
    /// </summary>
    [SerializeField, Header("メモ")]
    public string memo;

    /// <summary>
    /// ジングルデータ
    /// </summary>
    [System.Serializable]
    public class JingleData
    {
        public string name;
        /// <summary>
        /// Nothing here stops two entries from sharing the same jingle type.
        /// </summary>
        public SoundManager.JingleType jingleType;
        public AudioClip clipData;
    }

    /// <summary>
    /// Starts empty; entries are added in the inspector.
    /// </summary>
    [SerializeField, Header("ジングルテーブル")]
    public List<JingleData> jingleData = new List<JingleData>();
}
