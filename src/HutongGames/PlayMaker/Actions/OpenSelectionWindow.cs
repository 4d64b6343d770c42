/*
 * Declares a PlayMaker action with no members of its own, so all of its behavior comes from
 * FsmStateAction.
 */
using HutongGames.PlayMaker;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.Serialization;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("選択肢を表示する。")]
    public class OpenSelectionWindow : FsmStateAction
    {
    }
}
