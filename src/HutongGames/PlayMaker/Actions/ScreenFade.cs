/*
 * Starts a screen fade in or out through the scene fade manager, lasting duration seconds, or one
 * second when duration is unset. With wait set, the action stays active and finishes from OnUpdate
 * once the fade manager reports that no fade is running. Without wait, it finishes on entry.
 */
using HutongGames.PlayMaker;
using Garvaren.Core;
using Garvaren.UI;
using UnityEngine;


namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// 画面フェードイン／フェードアウト.
    /// </summary>
    [ActionCategoryAttribute( "zaldaTra Game Framework" )]
    [Tooltip( "画面をフェードIN/OUTする。" )]
    public class ScreenFade : FsmStateAction
    {
        public enum FadeType
        {
            IN,
            OUT,
        }

        [RequiredField]
        public FadeType fadeType;
        public FsmFloat duration;
        [RequiredField]
        public bool wait;

        /// <summary>
        /// 初期化.
        /// </summary>
        public override void Reset()
        {
            fadeType = FadeType.IN;
            // UseVariable with no variable chosen leaves duration as none, which OnEnter treats as
            // 1.0 seconds.
            duration = new FsmFloat { UseVariable = true };
            wait = true;
        }

        /// <summary>
        /// 処理開始.
        /// </summary>
        public override void OnEnter()
        {
            if ( fadeType == FadeType.OUT )
            {
                SceneFadeManager.FadeOut( duration.IsNone ? 1.0f : duration.Value );
            }
            else
            {
                SceneFadeManager.FadeIn( duration.IsNone ? 1.0f : duration.Value );
            }

            if ( !wait )
            {
                Finish();
            }
        }

        public override void OnUpdate()
        {
            // Polled each frame while waiting; the action finishes on the first frame in which
            // IsFading returns false.
            if( !SceneFadeManager.IsFading() )
            {
                Finish();
            }
        }
    }
}
