/*
 * Opens the tutorial window for tutorialId and finishes only when the window calls OnMessageEject,
 * so the state waits for that callback rather than moving on at once.
 */
using HutongGames.PlayMaker;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.Serialization;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("チュートリアルを表示する。メッセージウィンドウと異なり、Closeは不要")]
    public class TutorialShow : FsmStateAction
    {
        [RequiredFieldAttribute]
        public string tutorialId;

        public override void Reset()
        {
            tutorialId = null;
        }

        public override void OnEnter()
        {
            ShowMessage();
        }

        void ShowMessage()
        {
            // OnMessageEject is the only path to Finish, so this action depends on the window
            // invoking the callback.
            MenuManager.Instance.OpenTutorialWindow(tutorialId ,OnMessageEject);
        }

        void OnMessageEject()
        {
            Finish();
        }
    }
}
