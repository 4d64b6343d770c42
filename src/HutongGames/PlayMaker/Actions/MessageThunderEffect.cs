/*
 * Plays an electric-shock effect during a conversation. One sound effect plays, then 16 frames on
 * the shared effect layer alternate between two sprites at a random scale of 1.0 to 1.05. Each
 * frame is held for a random 0.04 to 0.06 seconds of unscaled time. Afterwards the effect sprite
 * is hidden, the message's black background is cleared and the action finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;
using UnityEngine.Serialization;


namespace HutongGames.PlayMaker.Actions
{
    [ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [TooltipAttribute("会話中電撃エフェクト")]
    public class MessageThunderEffect : FsmStateAction
    {
        [RequiredFieldAttribute]
        public Sprite thunderSprite_A;
        public Sprite thunderSprite_B;

        public override void Reset()
        {
        }

        public override void OnEnter()
        {
            StartCoroutine(EffectCoroutine());
        }

        IEnumerator EffectCoroutine()
        {
            SoundManager.Instance.PlaySe("MINCH_ELECTORIC_SHOCK", SoundManager.SeType.COMMON);
            for (int counter = 0; counter < 16; counter++)
            {
                float scaleRandom = UnityEngine.Random.Range(1.0f, 1.05f);
                // Even counters show sprite A and odd counters show sprite B, so each sprite
                // appears 8 times.
                if ((counter % 2) == 0)
                {
                    MenuManager.Instance.SetCommonEffectSprite(true, thunderSprite_A, scaleRandom, 1.0f);
                }
                else
                {
                    MenuManager.Instance.SetCommonEffectSprite(true, thunderSprite_B, scaleRandom, 1.0f);
                }

                // 更新待つ
                float wait = UnityEngine.Random.Range(0.04f, 0.06f);
                float effectWait = 0.0f;
                // The wait counts unscaled time, so the flicker keeps going while the time scale
                // is slowed or zero.
                while(effectWait < wait)
                {
                    effectWait += Time.unscaledDeltaTime;
                    yield return null;
                }
            }

            // 終了
            MenuManager.Instance.SetCommonEffectSprite(false, thunderSprite_A, 0.0f, 1.0f);
            MenuManager.Instance.ClearMessageBackGroundBlack();
            Finish();
            yield return null;
        }
    }
}
