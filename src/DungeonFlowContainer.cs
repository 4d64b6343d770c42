/*
 * Asset that pairs a DunGen DungeonFlow graph with a background ID string, which defaults to
 * WATER. Both fields are set in the inspector.
 */
using Dogs.Core;
using DunGen;
using DunGen.Adapters;
using DunGen.Graph;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(menuName = "DungeonFlow/CreateDungeonFlowContainer")]
public class DungeonFlowContainer : ScriptableObject
{
    [SerializeField, Header("ダンジョンフロー")]
    public DungeonFlow _dungeonFlow;

    //ダンジョン背景
    [SerializeField, Header("背景ID")]
    public string _dungeonBackGround = "WATER";
}
