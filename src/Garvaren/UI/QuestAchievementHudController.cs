/*
 * Shows the quest achievement HUD once the goal is met. MenuUpdate asks UiUtils.IsClearGoalTerms
 * about once per interval of frame time. On the first success, Show plays a sound, fires the Show
 * trigger and latches isShow, so no further checks happen until MenuInitualize resets it. For
 * QUEST_010, Show also opens the clear-check tutorial while its flag is still 0.
 */
using Dogs.Core;
using Dogs.Map;
using Garvaren.Core;
using UnityEngine;

namespace Garvaren.UI
{
    /// <summary>
    /// クエスト達成HUD。
    /// </summary>
    public class QuestAchievementHudController : MenuSequenceBase
    {
        [SerializeField] Animator _animator = default;

        /// <summary>
        /// Seconds of accumulated frame time between goal checks.
        /// </summary>
        private float interval = 1f;

        float currentTime;
        /// <summary>
        /// Latch that stops polling once shown; only MenuInitualize clears it.
        /// </summary>
        bool isShow;

        /// <summary>
        /// 開始時。 
        /// </summary>
        public void Show()
        {
            Singleton<SoundManager>.Instance.PlaySe("ITEM_GET_HUD", SoundManager.SeType.COMMON);

            isShow = true;
            _animator.SetTrigger("Show");

            // The tutorial window opens only for this quest and only while the flag reads 0.
            if (DungeonManager.GetLastPlayDungeonQuestID() == "QUEST_010" && FlagManager.GetIntegerFlag("F_TUTORIAL_CLEARCHECK_OPENED") == 0)
            {
                Singleton<MenuManager>.Instance.OpenTutorialWindow("TUTORIAL_CLEARCHECK");
            }
        }

        // 初期化
        public override void MenuInitualize()
        {
            interval = 1f;
            currentTime = 0f;
            isShow = false;
            // Keeps the shown state of the animator when the HUD object is disabled and
            // re-enabled.
            _animator.keepAnimatorControllerStateOnDisable = true;
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {

        }

        /// <summary>
        /// シーケンス開始。
        /// </summary>
        public override void MenuStart()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// シーケンス開始。
        /// </summary>
        public override void MenuIn()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            // すでに表示中なら処理を抜ける
            if (isShow)
            {
                return;
            }

            // The timer resets whether or not the goal is met; at 60 frames per second with an
            // interval of 1, a check runs about every 61 frames.
            currentTime += Time.deltaTime;
            if (currentTime > interval)
            {
                if (UiUtils.IsClearGoalTerms())
                {
                    Show();
                }

                currentTime = 0f;
            }
        }

        public override void MenuEnd()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// シーケンス完了。
        /// </summary>
        public override void MenuFinish()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            Singleton<MenuManager>.Instance.MenuSequenceNext(this);
        }
    }
}
