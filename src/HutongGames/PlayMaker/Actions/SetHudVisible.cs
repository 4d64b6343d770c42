/*
 * Shows or hides the HUD canvas according to visibleEnable through the menu manager. The work runs
 * in a coroutine that sets the visibility and calls Finish before its first yield, so both happen
 * in the frame the coroutine starts.
 */
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute("zaldaTra Game Framework")]
    [TooltipAttribute("HUDの表示非表示をコントロールする")]
    public class SetHudVisible : FsmStateAction
    {
        [RequiredFieldAttribute]
        public bool visibleEnable = true;

        /// <summary>
        /// 初期化.
        /// </summary>
        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            StartCoroutine(ChangeHudVisible());
        }

        private IEnumerator ChangeHudVisible()
        {
            MenuManager.Instance.SetHudCanvasVisible(visibleEnable);
            Finish();
            yield return null;
        }
    }
}
