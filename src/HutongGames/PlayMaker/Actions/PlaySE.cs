/*
 * Plays the sound effect named by seId as a common SE through the sound manager and finishes in
 * the same frame, without waiting for playback to end.
 */
using HutongGames.PlayMaker;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.Serialization;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("SEを再生する")]
    public class PlaySE : FsmStateAction
    {
        [RequiredFieldAttribute]
        public string seId;

        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            SoundManager.Instance.PlaySe(seId,SoundManager.SeType.COMMON);
            Finish();
        }

        void OpenMessage()
        {
        }
    }
}
