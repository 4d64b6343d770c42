/*
 * Keeps track of which MenuCursorTarget holds focus and turns per-frame button and stick input
 * into focus moves and target events. Update polls Unity's Input each frame: direction input calls
 * Move toward a neighbour link, while decide, cancel and function buttons invoke the target's
 * events. Decide may descend through MoveInto, which records the previous target so MoveBack can
 * return to it. The history list can be copied into two spare lists and restored later. Two
 * counters gate the work: one stops Update and the Move methods and makes ResetCurrent throw, the
 * other stops only Update.
 */
using Cinemachine;
using Pritavex.Core;
using Pritavex.UI.MainMenu;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Pritavex.UI
{
    public class MenuCursor : Singleton<MenuCursor>
    {
        /// <summary>
        /// Polled frames an up or down input must stay held, after its first move, before it starts
        /// repeating; frames skipped by the key wait are not counted.
        /// </summary>
        const int CURSOR_MOVE_FRAME_VERTICAL = 20;
        /// <summary>
        /// Length of the left/right repeat cycle: a held horizontal stick moves on one polled
        /// frame, then waits while its counter climbs past this value and wraps back to zero.
        /// </summary>
        const int CURSOR_MOVE_FRAME_HORIZONTAL = 10;
        /// <summary>
        /// Stick deflection threshold on each axis; readings strictly between minus and plus this
        /// value count as neutral.
        /// </summary>
        const float GET_AXIS_EFFECTIVE_ANGLE = 0.5f;

        /// <summary>
        /// Seconds left before Update may act on input again; counted down in unscaled time by
        /// KeyWaitUpdate.
        /// </summary>
        float _keyWait;
        /// <summary>
        /// Wait set after each move or button action, so one press cannot trigger actions on
        /// consecutive frames.
        /// </summary>
        const float SAFE_WAIT_TIME = 0.07f;

        /// <summary>
        /// Names of Unity Input buttons; Update skips any button check whose name is null or empty.
        /// </summary>
        [SerializeField]
        private string _up;
        [SerializeField]
        private string _down;
        [SerializeField]
        private string _left;
        [SerializeField]
        private string _right;
        [SerializeField]
        private string _decide;
        [SerializeField]
        private string _function1;
        [SerializeField]
        private string _function2;
        [SerializeField]
        private string _function3;
        [SerializeField]
        private string _calcel;

        /// <summary>
        /// Target that receives the input events; while null, Update handles no input.
        /// </summary>
        MenuCursorTarget _current;
        public MenuCursorTarget Current => _current;

        int _inputSafeFrame;
        /// <summary>
        /// Per-direction hold counters keyed by the direction button names, driving the repeat
        /// timing in Update.
        /// </summary>
        Dictionary<string, int> _inputCursorMoveFrame;

        /// <summary>
        /// Set by ResetCurrent so a stick already held when focus is reset cannot move the new
        /// target; cleared once both axes are back inside the neutral threshold. Up and down
        /// buttons still work while it is set.
        /// </summary>
        bool _isStickNeutralRequired = false;

        /// <summary>
        /// Lock depth from LockInput/UnlockInput; while it is one or more, Update and the Move
        /// methods do nothing and ResetCurrent throws.
        /// </summary>
        int _semaphore = 0;

        public bool IsUserInputLocked => _semaphoreUserInput >= 1;
        /// <summary>
        /// Lock depth from LockUserInput/UnlockUserInput; while positive only Update stops, so code
        /// can still move the cursor.
        /// </summary>
        int _semaphoreUserInput = 0;

        /// <summary>
        /// While set, the four held-direction checks are skipped until the stick returns to
        /// neutral, but the left/right press, decide, cancel and function checks still run.
        /// </summary>
        bool _actionMenuNeutralRequired = false;

        /// <summary>
        /// Targets left by MoveInto, most recent last; MoveBack pops from the end.
        /// </summary>
        List<MenuCursorHistory> _historyList = new List<MenuCursorHistory>();
        /// <summary>
        /// Save slots for _historyList filled by the push methods; they share entry objects with it
        /// instead of cloning them.
        /// </summary>
        List<MenuCursorHistory> _historyStack = new List<MenuCursorHistory>();
        List<MenuCursorHistory> _historyStackSub = new List<MenuCursorHistory>();

        /// <summary>
        /// When false, decide and cancel play no sound; the cursor move sound in Move is
        /// unaffected.
        /// </summary>
        bool _autoSoundPlayFlag = true;

        /// <summary>
        /// Keeps the target's GameObject beside the target so the history walkers can apply Unity's
        /// destroyed-object check before using the target.
        /// </summary>
        private class MenuCursorHistory
        {
            public MenuCursorTarget menuCursorTarget;
            public GameObject menuCursorObject;
        }

        /// <summary>
        /// Adds a zero counter for each direction name; Dictionary.Add throws if two of these names
        /// are equal or any is null, so the four inspector names must be distinct and set. Both
        /// lock counts also start at zero here.
        /// </summary>
        protected override void Awake()
        {
            _inputCursorMoveFrame = new Dictionary<string, int>();
            _inputCursorMoveFrame.Add(_up, 0);
            _inputCursorMoveFrame.Add(_down, 0);
            _inputCursorMoveFrame.Add(_left, 0);
            _inputCursorMoveFrame.Add(_right, 0);

            _semaphore = 0;
            _semaphoreUserInput = 0;
        }

        /// <summary>
        /// Replaces focus without sound: the old target, if still active in the hierarchy, gets
        /// OnDefocus with the new target as argument, the normal history list is discarded (the two
        /// saved copies are kept), and the new target gets OnFocus. Passing null leaves no target,
        /// so Update handles nothing until one is set. Throws when locked instead of ignoring the
        /// call like the Move methods.
        /// </summary>
        public void ResetCurrent(MenuCursorTarget target = null)
        {
            if (_semaphore >= 1)
            {
                throw new System.InvalidProgramException("MenuCursor is locked. Please unlock first.");
            }

            if (_current != null && _current.gameObject.activeInHierarchy)
            {
                _current.OnDefocus.Invoke(target);
            }

            _historyList.Clear();

            _current = target;
            _inputSafeFrame = 0;

            // Forces the stick back to neutral before it can move the new target.
            _isStickNeutralRequired = true;

            //フォーカス
            _current?.OnFocus.Invoke(target);
        }

        /// <summary>
        /// Sideways move used for direction input: a null target is ignored with no event and no
        /// sound, so a missing neighbour link leaves focus where it is. Otherwise the old target
        /// gets OnDefocus with itself as argument and the new one OnFocus, and history is not
        /// touched.
        /// </summary>
        public void Move(MenuCursorTarget target)
        {
            if (_semaphore >= 1)
            {
                return;
            }

            if (target != null)
            {
                if (_current != null)
                {
                    _current.OnDefocus.Invoke(_current);
                }
                _current = target;
                _current.OnFocus.Invoke(target);

                // カーソルの移動音再生
                AkSoundEngine.PostEvent("Play_Cursor", Singleton<CamController>.Instance.Camera.gameObject);
            }
            _inputSafeFrame = 0;
        }

        /// <summary>
        /// Descends into target and pushes the current one onto history so MoveBack can return to
        /// it. Unlike Move, the previous target gets no OnDefocus and no sound plays; a current
        /// target is required because its gameObject is read for the history entry.
        /// </summary>
        public void MoveInto(MenuCursorTarget target)
        {
            if (_semaphore >= 1)
            {
                return;
            }

            if (target != null)
            {
                MenuCursorHistory history = new MenuCursorHistory();
                history.menuCursorTarget = _current;
                history.menuCursorObject = _current.gameObject;
                _historyList.Add(history);   //履歴保存
                _current = target;
                _current.OnFocus.Invoke(target);
            }
            _inputSafeFrame = 0;
        }

        /// <summary>
        /// Pops the most recent history entry and focuses it again after defocusing the current
        /// target; with empty history nothing changes.
        /// </summary>
        public void MoveBack()
        {
            if (_semaphore >= 1)
            {
                return;
            }

            if (_historyList.Count > 0)
            {
                if(_current != null)
                {
                    _current.OnDefocus.Invoke(_current);
                }
                _current = _historyList[_historyList.Count - 1].menuCursorTarget;
                _historyList.RemoveAt(_historyList.Count - 1);
                _current.OnFocus.Invoke(_current);
            }
            _inputSafeFrame = 0;
        }

        /// <summary>
        /// 履歴バッファについてアンフォーカスする
        /// </summary>
        public void DefocusHistoryAll()
        {
            // Entries are shared between the lists after a push, so an entry present in several
            // lists is defocused once per list.
            DefocusHistory(_historyList);
            DefocusHistory(_historyStack);
            DefocusHistory(_historyStackSub);


            if (Current != null)
            {
                Current.GetComponent<SelectableElement>()?.ReplaceDefocus();
            }
        }

        /// <summary>
        /// 履歴バッファ中のアニメーションをリセット
        /// </summary>
        public void ResetAnimationHistoryAll()
        {
            ResetAnimationHistory(_historyList);
            ResetAnimationHistory(_historyStack);
            ResetAnimationHistory(_historyStackSub);


            if (Current != null)
            {
                ResetAnimation(Current.GetComponent<Animator>());
            }
        }

        private void DefocusHistory(List<MenuCursorHistory> history)
        {
            foreach (var h in history)
            {
                // Unity's overloaded null check is also true for destroyed objects, so entries
                // whose GameObject has been destroyed are skipped.
                if(h.menuCursorObject != null)
                {
                    h.menuCursorTarget.GetComponent<SelectableElement>()?.ReplaceDefocus();
                }
            }
        }

        private void ResetAnimationHistory(List<MenuCursorHistory> history)
        {
            foreach (var h in history)
            {
                if (h.menuCursorObject != null)
                {
                    ResetAnimation(h.menuCursorTarget.GetComponent<Animator>());
                }
            }
        }

        /// <summary>
        /// 単一アニメーションのリセット
        /// </summary>
        private void ResetAnimation(Animator animator)
        {
            // The implicit bool conversion is false for both null and destroyed animators.
            if (animator)
            {
                // Clearing the pending focus, defocus, decide and cancel triggers first keeps a
                // queued one from firing after the reset trigger.
                animator.ResetTrigger(MenuDefines.SelectableAnimationNameFocus);
                animator.ResetTrigger(MenuDefines.SelectableAnimationNameDefocus);
                animator.ResetTrigger(MenuDefines.SelectableAnimationNameDecide);
                animator.ResetTrigger(MenuDefines.SelectableAnimationNameCancel);

                animator.SetTrigger(MenuDefines.ResetAnimationName);

            }
        }

        /// <summary>
        /// 通常履歴と退避履歴をすべて消去
        /// </summary>
        public void HistoryClearAll()
        {
            _historyList.Clear();
            _historyStack.Clear();
            _historyStackSub.Clear();
        }

        /// <summary>
        /// 通常履歴を退避履歴へコピー（履歴は削除しない）
        /// </summary>
        public void MoveHistoryPush()
        {
            // Replaces any earlier copy; only the list is new, the entries are the same objects as
            // in _historyList.
            _historyStack.Clear();
            foreach (var history in _historyList)
            {
                _historyStack.Add(history);
            }
        }

        /// <summary>
        /// 退避履歴を通常履歴へコピー （履歴は削除しない）
        /// </summary>
        public void MoveHistoryPop()
        {
            // Discards the current history, including anything added since the matching push.
            _historyList.Clear();
            foreach (var history in _historyStack)
            {
                _historyList.Add(history);
            }
        }

        /// <summary>
        /// 通常履歴を退避履歴へコピー（履歴は削除しない）
        /// </summary>
        public void MoveHistoryPushSub()
        {
            // Second save slot, independent of _historyStack; pushing here leaves that copy
            // untouched.
            _historyStackSub.Clear();
            foreach (var history in _historyList)
            {
                _historyStackSub.Add(history);
            }
        }

        /// <summary>
        /// 退避履歴を通常履歴へコピー （履歴は削除しない）
        /// </summary>
        public void MoveHistoryPopSub()
        {
            _historyList.Clear();
            foreach (var history in _historyStackSub)
            {
                _historyList.Add(history);
            }
        }

        /// <summary>
        /// Uses real elapsed time, so the wait also runs out while Time.timeScale is zero, and
        /// clamps at zero.
        /// </summary>
        void KeyWaitUpdate()
        {
            _keyWait -= Time.unscaledDeltaTime;
            if (_keyWait < 0f)
            {
                _keyWait = 0f;
            }
        }

        /// <summary>
        /// True once the wait has run out; anything below 0.001 seconds counts as expired.
        /// </summary>
        bool IsKeyWaitOver()
        {
            if (_keyWait < 0.001f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// One input step per frame. Locks exit early; then the two neutral flags are cleared if
        /// the stick is centred, the wait timer advances, and, when a target is active and the wait
        /// is over, at most one held direction is handled in the order up, down, left, right. Only
        /// if no direction was active are single presses checked, in the order left, right, decide,
        /// cancel, function 1 to 3, and only the first one found acts.
        /// </summary>
        public void Update()
        {
            if (_semaphore >= 1)
            {
                return;
            }

            if (_semaphoreUserInput >= 1)
            {
                return;
            }

            if (_actionMenuNeutralRequired)
            {
                if (   Input.GetAxis("Move Vertical") < GET_AXIS_EFFECTIVE_ANGLE
                    && Input.GetAxis("Move Vertical") > -GET_AXIS_EFFECTIVE_ANGLE
                    && Input.GetAxis("Move Horizontal") < GET_AXIS_EFFECTIVE_ANGLE
                    && Input.GetAxis("Move Horizontal") > -GET_AXIS_EFFECTIVE_ANGLE
                    )
                {
                    _actionMenuNeutralRequired = false;
                }
            }

            // Both flags use the same test, each axis strictly inside ±0.5, and are cleared even
            // while the key wait is running.
            if (_isStickNeutralRequired)
            {
                if (   Input.GetAxis("Move Vertical") < GET_AXIS_EFFECTIVE_ANGLE
                    && Input.GetAxis("Move Vertical") > -GET_AXIS_EFFECTIVE_ANGLE
                    && Input.GetAxis("Move Horizontal") < GET_AXIS_EFFECTIVE_ANGLE
                    && Input.GetAxis("Move Horizontal") > -GET_AXIS_EFFECTIVE_ANGLE
                    )
                {
                    _isStickNeutralRequired = false;
                }
            }

            KeyWaitUpdate();

            // isNeutral is set when a held direction input is active this frame; while set, the
            // single-press checks below are skipped.
            bool isNeutral = false;
            // isActiveAndEnabled stops input while the target's object is inactive or the
            // component disabled; during the key wait the whole block is skipped, so hold counters
            // do not advance.
            if (_current != null && _current.isActiveAndEnabled && IsKeyWaitOver())
            {
                bool isMoved = false;
                //ジョイスティックは (!_isStickNeutralRequired) で排除
                if (!_actionMenuNeutralRequired)
                {
                    //上
                    if (!isMoved)
                    {
                        // Precedence groups this as (up button named and held) or (stick pushed up
                        // past 0.5 and no neutral required), so the button works even while a
                        // neutral stick is required.
                        if (!string.IsNullOrEmpty(_up) && Input.GetButton(_up) || Input.GetAxis("Move Vertical") > 0.5f && !_isStickNeutralRequired)
                        {
                            isMoved = true;
                            isNeutral = true;
                            _inputCursorMoveFrame[_up]++;
                            //連打速度制御
                            if (_inputCursorMoveFrame[_up] == 1 || _inputCursorMoveFrame[_up] > CURSOR_MOVE_FRAME_VERTICAL)
                            {
                                Move(_current.Up);
                                // Move ignores a null neighbour, but OnUp still fires, so
                                // listeners see the press at an edge too.
                                _current.OnUp.Invoke(_current);
                                _keyWait = SAFE_WAIT_TIME;
                            }
                        }
                        else
                        {
                            // Releasing resets the count so the next press moves at once.
                            _inputCursorMoveFrame[_up] = 0;
                        }
                    }

                    //下
                    if (!isMoved)
                    {
                        // Same grouping and timing as the up branch; reached only when up is not
                        // active.
                        if (!string.IsNullOrEmpty(_down) && Input.GetButton(_down) || Input.GetAxis("Move Vertical") < -0.5f && !_isStickNeutralRequired)
                        {
                            isMoved = true;
                            isNeutral = true;
                            _inputCursorMoveFrame[_down]++;
                            //連打速度制御
                            if (_inputCursorMoveFrame[_down] == 1 || _inputCursorMoveFrame[_down] > CURSOR_MOVE_FRAME_VERTICAL)
                            {
                                Move(_current.Down);
                                _current.OnDown.Invoke(_current);
                                _keyWait = SAFE_WAIT_TIME;
                            }
                        }
                        else
                        {
                            _inputCursorMoveFrame[_down] = 0;
                        }
                    }

                    //左
                    if (!isMoved)
                    {
                        // Held left and right use only the stick; their buttons are handled as
                        // single presses further down.
                        if (!string.IsNullOrEmpty(_left) && Input.GetAxis("Move Horizontal") < -0.5f && !_isStickNeutralRequired)
                        {
                            // Moves when the counter is zero, before incrementing. Traced: 0 moves
                            // and becomes 1; after the wait, counts 1 to 10 pass without a move
                            // and the step from 10 to 11 wraps to 0, so the next polled frame
                            // moves again, one move every 11 polled frames with no longer first
                            // delay.
                            if (_inputCursorMoveFrame[_left] == 0)
                            {
                                Move(_current.Left);
                                _current.OnLeft.Invoke(_current);
                                _keyWait = SAFE_WAIT_TIME;
                            }
                            isMoved = true;
                            isNeutral = true;
                            _inputCursorMoveFrame[_left]++;
                            if (_inputCursorMoveFrame[_left] > CURSOR_MOVE_FRAME_HORIZONTAL)
                            {
                                _inputCursorMoveFrame[_left] = 0;
                            }
                        }
                        else
                        {
                            _inputCursorMoveFrame[_left] = 0;
                        }
                    }

                    //右
                    if (!isMoved)
                    {
                        if (!string.IsNullOrEmpty(_right) && Input.GetAxis("Move Horizontal") > 0.5f && !_isStickNeutralRequired)
                        {
                            if (_inputCursorMoveFrame[_right] == 0)
                            {
                                Move(_current.Right);
                                _current.OnRight.Invoke(_current);
                                _keyWait = SAFE_WAIT_TIME;
                            }
                            isMoved = true;
                            isNeutral = true;
                            _inputCursorMoveFrame[_right]++;
                            if (_inputCursorMoveFrame[_right] > CURSOR_MOVE_FRAME_HORIZONTAL)
                            {
                                _inputCursorMoveFrame[_right] = 0;
                            }
                        }
                        else
                        {
                            _inputCursorMoveFrame[_right] = 0;
                        }
                    }
                }

                if (!isNeutral)
                {
                    // Single presses fire once per press with no repeat and return, so nothing
                    // else is handled this frame.
                    if (!string.IsNullOrEmpty(_left) && Input.GetButtonDown(_left))
                    {
                        Move(_current.Left);
                        _current.OnLeft.Invoke(_current);
                        _keyWait = SAFE_WAIT_TIME;
                        return;
                    }
                    if (!string.IsNullOrEmpty(_right) && Input.GetButtonDown(_right))
                    {
                        Move(_current.Right);
                        _current.OnRight.Invoke(_current);
                        _keyWait = SAFE_WAIT_TIME;
                        return;
                    }

                    //決定キー
                    if (!string.IsNullOrEmpty(_decide) && Input.GetButtonDown(_decide))
                    {
                        _keyWait = SAFE_WAIT_TIME;
                        // The sound depends on whether OnDecide has listeners assigned in the
                        // inspector: GetPersistentEventCount ignores listeners added from code, so
                        // a target wired only at runtime plays the failure sound.
                        if (_current != null && _autoSoundPlayFlag)
                        {
                            // PersistentEventCount取得
                            int playEventCount = _current.OnDecide.GetPersistentEventCount();
                            PlayButtonSound(playEventCount, "Play_Decide", "Play_failed");
                        }
                        // Into is read before the listeners run, and the cursor descends only if
                        // the current target's Into still equals it afterwards; a listener that
                        // clears or replaces Into, or moves focus to a target with a different
                        // Into, stops the automatic MoveInto. Without a descent the else-if chain
                        // still skips cancel and function checks this frame.
                        MenuCursorTarget into = _current.Into;
                        _current.OnDecide.Invoke(_current);
                        if (into != null && into == _current.Into)
                        {
                            MoveInto(_current.Into);
                            return;
                        }

                    }
                    //キャンセルキー
                    else if (!string.IsNullOrEmpty(_calcel) && Input.GetButtonDown(_calcel))
                    {
                        _keyWait = SAFE_WAIT_TIME;
                        if (_current != null && _autoSoundPlayFlag)
                        {
                            // PersistentEventCount取得
                            int playEventCount = _current.OnCancel.GetPersistentEventCount();
                            PlayButtonSound(playEventCount, "Play_Cansel", "Play_failed");
                        }
                        // Cancel does not call MoveBack itself; going back is left to the OnCancel
                        // listeners.
                        _current.OnCancel.Invoke(_current);
                        return;
                    }
                    else if (!string.IsNullOrEmpty(_function1) && Input.GetButtonDown(_function1))
                    {
                        // Function buttons play no sound, whatever the auto sound flag says.
                        _keyWait = SAFE_WAIT_TIME;
                        _current.OnFunction1.Invoke(_current);
                        return;
                    }
                    else if (!string.IsNullOrEmpty(_function2) && Input.GetButtonDown(_function2))
                    {
                        _keyWait = SAFE_WAIT_TIME;
                        _current.OnFunction2.Invoke(_current);
                        return;
                    }
                    else if (!string.IsNullOrEmpty(_function3) && Input.GetButtonDown(_function3))
                    {
                        _keyWait = SAFE_WAIT_TIME;
                        _current.OnFunction3.Invoke(_current);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Posts the success event when eventCount is positive and the failure event otherwise, on
        /// the camera GameObject of the CamController singleton.
        /// </summary>
        public void PlayButtonSound(int eventCount, string playEventName, string playFaildName)
        {
            if (eventCount > 0)
            {
                AkSoundEngine.PostEvent(playEventName, Singleton<CamController>.Instance.Camera.gameObject);
            }
            else
            {
                AkSoundEngine.PostEvent(playFaildName, Singleton<CamController>.Instance.Camera.gameObject);
            }
        }

        /// <summary>
        /// Maps short codes to the configured button names for callers outside Update; any other
        /// code returns false. The lock counters and the key wait are not checked.
        /// </summary>
        public bool GetKeyDown(string key)
        {
            switch (key)
            {
                case "U":
                    return Input.GetButtonDown(_up);
                case "D":
                    return Input.GetButtonDown(_down);
                case "L":
                    return Input.GetButtonDown(_left);
                case "R":
                    return Input.GetButtonDown(_right);
                case "OK":
                    return Input.GetButtonDown(_decide);
                case "Cancel":
                    return Input.GetButtonDown(_calcel);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Counted, so nested callers each need one matching UnlockInput; an extra unlock drives
        /// the count below zero, and the next lock then does not take effect.
        /// </summary>
        public void LockInput()
        {
            _semaphore++;
        }
        public void UnlockInput()
        {
            _semaphore--;
        }

        /// <summary>
        /// Stops only Update; Move, MoveInto, MoveBack and ResetCurrent keep working. Counted like
        /// LockInput.
        /// </summary>
        public void LockUserInput()
        {
            _semaphoreUserInput++;
        }
        public void UnlockUserInput()
        {
            _semaphoreUserInput--;
        }

        /// <summary>
        /// Passing true makes Update ignore held directions until both axes read neutral; Update
        /// clears the flag itself, so false is only needed to cancel early.
        /// </summary>
        public void SetActionMenuNeutralRequired(bool setFlag)
        {
            _actionMenuNeutralRequired = setFlag;
        }


        /// <summary>
        /// Affects only the decide and cancel sounds played from Update.
        /// </summary>
        public void SetAutoButtonSoundPlay(bool soundFlag)
        {
            _autoSoundPlayFlag = soundFlag;
        }
    }
}
