/*
 * Runs fixed system event scenes built on PlayMaker FSMs, and turns mini-quest checkpoints into
 * rewards once their system flags reach a target. Start waits for MasterManager, registers a
 * listener that collects the auto-clearable mini-quest checkpoints, and disables every event FSM.
 * Each public event method checks its configured owner and starts Call, which locks player
 * control, loads an FsmTemplate, runs it through EventScriptEngine, releases the asset, unlocks
 * control and fires the callback. Update only works while play is live, unlocked and unpaused with
 * no quest window open. It then has QueueMiniQuests scan every fifteenth pass and
 * RewardClearedMiniQuests open one reward window per pass.
 */
using Pritavex.Character;
using Pritavex.Library;
using Pritavex.Map;
using Pritavex.Master;
using Pritavex.ScriptEngine;
using Pritavex.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;

namespace Pritavex.Core
{
    /// <summary>
    /// システムイベントシーン用スクリプト.
    /// </summary>
    public class SystemScriptManager : Singleton<SystemScriptManager>
    {
        //-----------

        IEnumerator Start()
        {
            //
            // シーン内にあるイベントシーン用FSMスクリプトは全て無効状態にしておく
            //

            // GameManagerのAwake前に呼ばれても良いように、 MasterManager が利用可能になるまで待つ
            yield return new WaitWhile(() => MasterManager.Instance == null);

            // _miniQuests is built only inside this listener, so it stays null until MasterManager
            // invokes it, and Update skips mini quests until then. Each invocation replaces the
            // list instead of appending to it.
            MasterManager.Instance.AddListener(() =>
            {
                IReadOnlyList<MmQuestGuide.Param> quests = MasterManager.Instance.QuestGuides.List;

                _miniQuests = new List<MiniQuestInfo>();
                for (int i = 0; i < quests.Count; i++)
                {
                    MmQuestGuide.Param quest = quests[i];
                    if (quest.questType == MmQuestGuide.QuestGuideType.MINI)
                    {
                        for (int j = 0; j < quest.CheckPoints.Count; j++)
                        {
                            // CheckPoints hands out ICheckPointMaster, so the cast is needed to
                            // reach Bit and the auto-clear flag fields. An element of another type
                            // throws InvalidCastException.
                            MmQuestGuide.CheckPoint cp = (MmQuestGuide.CheckPoint)quest.CheckPoints[j];
                            // Bit 0 is read later as the quest-level release flag, so only
                            // checkpoints with a positive bit and a flag name to watch are
                            // tracked. One quest can add several entries.
                            if (cp.Bit > 0 && !string.IsNullOrEmpty(cp.AutoClearSystemFlagName))
                            {
                                _miniQuests.Add(new MiniQuestInfo(quest, cp));
                            }
                        }
                    }
                }
            });

            // These FSMs stay disabled from scene start so they never run on their own; they are
            // only driven through Call.
            _ironbaseTerminal.fsmOwner.GetComponent<PlayMakerFSM>().enabled = false;
            _eVacMessage.fsmOwner.GetComponent<PlayMakerFSM>().enabled = false;
            _lessSpTutorial.fsmOwner.GetComponent<PlayMakerFSM>().enabled = false;
            _lessBulletsTutorial.fsmOwner.GetComponent<PlayMakerFSM>().enabled = false;
            _vehicleBrokenTutorial.fsmOwner.GetComponent<PlayMakerFSM>().enabled = false;
            _firstNephtech.fsmOwner.GetComponent<PlayMakerFSM>().enabled = false;
            _firstCaution.fsmOwner.GetComponent<PlayMakerFSM>().enabled = false;
        }

        //-----------

        [Serializable]
        class SystemScript
        {
            /// <summary>
            /// Scene object whose PlayMakerFSM receives the loaded template and the INTERACT event.
            /// </summary>
            public GameObject fsmOwner;
            /// <summary>
            /// Appended to "EventScript/" to form the addressable key, e.g. "Intro" loads
            /// "EventScript/Intro".
            /// </summary>
            public string fsmTemplate;
        }

        /// <summary>
        /// Each SystemScript field backs one public method of the same name below.
        /// </summary>
        [SerializeField]
        SystemScript _ironbaseTerminal;

        [SerializeField]
        SystemScript _eVacMessage;

        [SerializeField]
        SystemScript _lessSpTutorial;

        [SerializeField]
        SystemScript _lessBulletsTutorial;

        [SerializeField]
        SystemScript _vehicleBrokenTutorial;

        [SerializeField]
        SystemScript _firstNephtech;

        [SerializeField]
        SystemScript _firstCaution;

        /// <summary>
        /// 指定したイベントシーンを実行する.
        /// </summary>
        /// <param name="target">実行するイベントシーンを持つGameObject.</param>
        /// <param name="callback">終了時に実行するコールバック.</param>
        /// <returns>コルーチン.</returns>
        IEnumerator Call(SystemScript target, UnityAction callback)
        {
            // Runs as a coroutine, so the steps are spread over frames: lock, load and attach the
            // template, run the FSM, wait for its return, release, unlock, callback.
            if (target == null || target.fsmOwner == null)
            {
                throw new InvalidProgramException("'targetObj' must not null.");
            }

            // Locking control also pauses mini-quest handling, because Update returns while
            // IsUserControlLocked is set.
            GameManager.Instance.LockPlayerControl();

            // Templateを差し替える.
            FsmTemplate template = null;
            {
                var fsm = target.fsmOwner.GetComponent<PlayMakerFSM>();
                // The load callback keeps the asset for the later Release, swaps it into the FSM,
                // and leaves the FSM disabled so it does not start before the INTERACT call.
                var loader = AssetUtils.LoadAsset<FsmTemplate>("EventScript/" + target.fsmTemplate, x =>
                {
                    template = x;

                    fsm.SetFsmTemplate(x);
                    fsm.enabled = false;
                });

                yield return loader.WaitLoading();
            }

            bool done = false;
            // Any return code counts as finished; only completion is waited for.
            EventScriptEngine.Instance.Call(target.fsmOwner, "INTERACT", returnCode => done = true);
            yield return new WaitUntil(() => done);

            //解放する
            Addressables.Release(template);

            GameManager.Instance.UnlockPlayerControl();

            // Runs after control is unlocked, so the callback may start another event scene.
            callback?.Invoke();
        }

        /// <summary>
        /// All public event methods share this shape: check the owner, then start Call on this
        /// component. The optional callback runs after the scene ends.
        /// </summary>
        public void FirstNephtech(UnityAction callback = null)
        {
            if (_firstNephtech.fsmOwner == null)
            {
                throw new InvalidOperationException("'_firstNephtech' must not null.");
            }

            StartCoroutine(Call(_firstNephtech, callback));
        }

        public void FirstCaution(UnityAction callback = null)
        {
            if (_firstCaution.fsmOwner == null)
            {
                throw new InvalidOperationException("'_firstCaution' must not null.");
            }

            StartCoroutine(Call(_firstCaution, callback));
        }

        public void IronbaseTerminal(UnityAction callback = null)
        {
            if (_ironbaseTerminal.fsmOwner == null)
            {
                throw new InvalidOperationException("'_ironbaseTerminal' must not null.");
            }

            StartCoroutine(Call(_ironbaseTerminal, callback));
        }

        /// <summary>
        /// This check and the one in LessSpTutorial look at the SystemScript reference. A null
        /// owner is then caught by Call's own check.
        /// </summary>
        public void EvacMessage(UnityAction callback = null)
        {
            if(_eVacMessage == null)
            {
                throw new InvalidOperationException("'_eVacMessage' not null.");
            }

            StartCoroutine(Call(_eVacMessage, callback));
        }

        public void LessSpTutorial(UnityAction callback = null)
        {
            if(_lessSpTutorial == null)
            {
                throw new InvalidOperationException("'_lessSpTutorial' not null.");
            }

            StartCoroutine(Call(_lessSpTutorial, callback));
        }

        public void LessBulletsTutorial(UnityAction callback = null)
        {
            if(_lessBulletsTutorial.fsmOwner == null)
            {
                throw new InvalidOperationException("'_lessBulletsTutorial' not null.");
            }

            StartCoroutine(Call(_lessBulletsTutorial, callback));
        }

        public void VehicleBrokenTutorial(UnityAction callback = null)
        {
            if(_vehicleBrokenTutorial.fsmOwner == null)
            {
                throw new InvalidOperationException("'_vehicleBrokenTutorial' not null.");
            }

            StartCoroutine(Call(_vehicleBrokenTutorial, callback));
        }

        #region - MiniQuest -

        /// <summary>
        /// Scan every 15 passes of Update that reach QueueMiniQuests; guarded frames do not advance
        /// the count.
        /// </summary>
        private const int MINIQUEST_CHECK_FRAME_INTERVAL = 15;

        /// <summary>
        /// Pairs a quest with one of its checkpoints, so queue entries and rewards work per
        /// checkpoint.
        /// </summary>
        private class MiniQuestInfo
        {
            public MmQuestGuide.Param quest;
            public MmQuestGuide.CheckPoint checkpoint;

            public MiniQuestInfo(MmQuestGuide.Param quest, MmQuestGuide.CheckPoint checkpoint)
            {
                this.quest = quest;
                this.checkpoint = checkpoint;
            }
        }

        /// <summary> MiniQuest一覧 </summary>
        private List<MiniQuestInfo> _miniQuests = null;

        /// <summary> フレーム更新数 </summary>
        private int _miniQuestCheckInterval = 0;

        private void Update()
        {
            // ゲーム中でなければ実行しない.
            if (!GameManager.IsPlaying())
            {
                return;
            }

            // _miniQuests が読み込まれる前に一度でも呼ばれた時の対策
            if (_miniQuests == null)
            {
                return;
            }

            // For example, while Call runs an event scene, control is locked and no mini quest is
            // queued or rewarded.
            if (GameManager.Instance.IsUserControlLocked
                || TimeManager.SystemTime.IsStopped
                || TimeManager.InGameTime.IsStopped)
            {
                return;
            }

            // QUEST OR その他ウィンドウが開いている場合は実行しない.
            if (!QuestFieldSub.IsEnd())
            {
                // While the quest window is open nothing is queued or dequeued, so rewards appear
                // one window at a time.
                return;
            }

            // Queueing first lets a checkpoint found this pass open its window in the same pass.
            QueueMiniQuests();
            RewardClearedMiniQuests();
        }

        /// <summary>
        /// Drops pending rewards without showing them; the mini-quest list and the scan counter are
        /// kept.
        /// </summary>
        public void CleanUp()
        {
            _queueMiniQuestCleared.Clear();
        }

        /// <summary>
        /// クリアしたMiniQuestをキューに入れて順番に処理する.
        /// </summary>
        private Queue<MiniQuestInfo> _queueMiniQuestCleared = new Queue<MiniQuestInfo>();

        /// <summary>
        /// クリアしたMiniQuestをキューに入れる.
        /// </summary>
        private void QueueMiniQuests()
        {
            var qfm = QuestFlagManager.Instance;

            // 全MiniQuestのクリアチェックは負荷が高いためチェック間隔を空ける
            _miniQuestCheckInterval++;
            // The counter runs 1 to 14 and returns each time; on the 15th pass it resets to 0 and
            // scans.
            if (_miniQuestCheckInterval < MINIQUEST_CHECK_FRAME_INTERVAL)
            {
                return;
            }
            _miniQuestCheckInterval = 0;

            for (int i = 0; i < _miniQuests.Count; i++)
            {
                MiniQuestInfo miniQuest = _miniQuests[i];
                // A checkpoint counts as released only when both the quest-level flag (bit 0) and
                // its own bit are set.
                bool isQuestReleased = qfm.GetQuestReleaseFlag(miniQuest.quest.QuestId, 0) &&
                                       qfm.GetQuestReleaseFlag(miniQuest.quest.QuestId, miniQuest.checkpoint.Bit);

                // Enqueued when released, not yet cleared, the integer system flag has reached the
                // threshold, and no entry for it is already waiting.
                if (isQuestReleased &&
                    !qfm.GetQuestClearFlag(miniQuest.quest.QuestId, miniQuest.checkpoint.Bit) &&
                    GameManager.Instance.GetIntegerFlag(miniQuest.checkpoint.AutoClearSystemFlagName) >= miniQuest.checkpoint.AutoClearSystemFlagValue &&
                    !IsQueued(miniQuest.quest, miniQuest.checkpoint))
                {
                    _queueMiniQuestCleared.Enqueue(miniQuest);
                }
            }
        }

        /// <summary>
        /// Linear scan of the pending queue; entries are compared with == against the same master
        /// objects stored in _miniQuests.
        /// </summary>
        bool IsQueued(MmQuestGuide.Param quest, ICheckPointMaster cp)
        {
            foreach (var questInfo in _queueMiniQuestCleared)
            {
                if (questInfo.quest == quest && questInfo.checkpoint == cp)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// クリアしたMiniQuestに対して報酬を出し終わるまで表示する.
        /// </summary>
        private void RewardClearedMiniQuests()
        {
            // At most one entry is dequeued per pass.
            if (_queueMiniQuestCleared.Count == 0)
            {
                return;
            }

            MiniQuestInfo clearedMQ = _queueMiniQuestCleared.Dequeue();

            bool isAllClear = true;
            // Index 0 is skipped. The checkpoint being rewarded counts as cleared even though its
            // clear flag is not read. E.g. checkpoints [0, A, B] with B already cleared: rewarding
            // A gives isAllClear true.
            for (int i = 1; i < clearedMQ.quest.CheckPoints.Count; i++)
            {
                ICheckPointMaster cp = clearedMQ.quest.CheckPoints[i];
                bool checkpointCleared = cp.Bit == clearedMQ.checkpoint.Bit || QuestFlagManager.Instance.GetQuestClearFlag(clearedMQ.quest.QuestId, cp.Bit);
                if (!checkpointCleared)
                {
                    isAllClear = false;
                    break;
                }
            }

            // The window gets the quest, the cleared bit, 0, and whether this clear completes
            // every checkpoint after index 0.
            QuestFieldSub.Open(clearedMQ.quest.QuestId, clearedMQ.checkpoint.Bit, 0, isAllClear);
        }

        #endregion
    }
}
