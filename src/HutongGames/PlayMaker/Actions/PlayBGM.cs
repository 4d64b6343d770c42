/*
 * Starts a cross-fade to the chosen in-game BGM through the sound manager and finishes at once,
 * without waiting for the fade to complete.
 */
using HutongGames.PlayMaker;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.Serialization;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("BGMを再生する")]
    public class PlayBGM : FsmStateAction
    {
        [RequiredFieldAttribute]
        public SoundManager.InGameBgmType bgmId;

        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            SoundManager.Instance.CrossFadePlayInGameBgm(bgmId);
            Finish();
        }

        void OpenMessage()
        {
        }
    }
}
