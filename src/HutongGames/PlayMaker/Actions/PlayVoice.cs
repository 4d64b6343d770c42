/*
 * Plays the voice clip named by seId through the sound manager and finishes at once, without
 * waiting for the voice to end.
 */
using HutongGames.PlayMaker;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.Serialization;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("ボイスをを再生する")]
    public class PlayVoice : FsmStateAction
    {
        [RequiredFieldAttribute]
        public string seId;

        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            SoundManager.Instance.PlayVoice(seId);
            Finish();
        }

        void OpenMessage()
        {
        }
    }
}
