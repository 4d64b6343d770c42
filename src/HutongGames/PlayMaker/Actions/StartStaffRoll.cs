/*
 * Moves to the ending scene. It fades the screen out, waits until the fade manager stops fading,
 * then loads the scene named Ending and finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Garvaren.Core;
using UnityEngine.SceneManagement;
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("スタッフロールに遷移する。")]
    public class StartStaffRoll : FsmStateAction
    {
        /// <summary>
        /// Keeps the transition from starting twice; only Reset clears it, so a later entry starts
        /// the coroutine again only after a reset.
        /// </summary>
        private bool m_starting;

        public override void Reset()
        {
            this.m_starting = false;
        }
        public override void OnEnter()
        {
            GotoEndingScene();
        }

        void GotoEndingScene()
        {
            if (!this.m_starting)
            {
                this.m_starting = true;
                StartCoroutine(GotoEnding());
            }
        }

        IEnumerator GotoEnding()
        {
            SceneFadeManager.FadeOut();
            // The scene load waits for the fade-out to finish.
            yield return new WaitWhile(() => SceneFadeManager.IsFading());

            SceneManager.LoadScene("Ending");
            Finish();
        }
    }
}
