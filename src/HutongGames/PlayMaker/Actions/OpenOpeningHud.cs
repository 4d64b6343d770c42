/*
 * Asks the menu manager to open the opening HUD and finishes in the same frame, without waiting
 * for the HUD.
 */
using HutongGames.PlayMaker;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("オープニング用のHUDを起動する")]
    public class OpenOpeningHud : FsmStateAction
    {
        public override void Reset ()
        {
        }
        
        public override void OnEnter ()
        {
            MenuManager.Instance.OpenOpeningHud();
            Finish();
        }
    }
}
