/// <summary>
/// BGMサウンドテーブル
/// </summary>
using Garvaren.Core;
using Garvaren.UI;
using System.Collections.Generic;
using UnityEngine;



/// <summary>
/// Asset that ties each SoundManager BGM kind to an audio clip. One asset is made from the editor's
/// create menu and its list is filled in the inspector.
/// </summary>
[CreateAssetMenu(menuName = "SoundTable/Create BgmSoundTable", fileName = "BgmSoundTable")]
public class BgmSoundTable : ScriptableObject
{
    /// <summary>
    /// SEにコメント
    /// </summary>
    [SerializeField, Header("メモ")]
    public string memo;

    /// <summary>
    /// BGMデータ
    /// </summary>
    [System.Serializable]
    public class BgmData
    {
        public string name;
        /// <summary>
        /// Enum value that links this clip to a BGM kind. Nothing here keeps these values unique
        /// across entries.
        /// </summary>
        public SoundManager.InGameBgmType bgmType;
        public AudioClip clipData;
    }

    /// <summary>
    /// Serialized list that starts empty and is edited in the inspector.
    /// </summary>
    [SerializeField, Header("BGMテーブル")]
    public List<BgmData> bgmData = new List<BgmData>();

    
}
