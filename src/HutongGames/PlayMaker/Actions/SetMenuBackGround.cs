/*
 * Turns the shared black menu background on or off according to _enableFlag and finishes at once.
 */
using HutongGames.PlayMaker;
using Dogs.Map;
using UnityEngine;
using Dogs.Item;
using Garvaren.Core;
using Garvaren.UI;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute( "汎用の黒背景を設定する" )]
    public class SetMenuBackGround : FsmStateAction
    {
        [RequiredFieldAttribute]
        public bool _enableFlag = false;

        public override void Reset ()
        {
        }
        
        /// <summary>
        /// 処理開始.
        /// </summary>
        public override void OnEnter()
        {
            // The true and 0.5 arguments are the same on every call; only the enable flag comes
            // from the inspector.
            MenuManager.Instance.SetCommonBackGroundBlack(_enableFlag,true,0.5f);
            Finish();
        }
    }
}
