/*
 * Shows a choice window: fills as many slots as there are texts, links them for cursor movement
 * and passes the chosen slot's SelectionIndex to the caller's callback. OnDecide closes the window
 * before running the callback, and closing turns the cursor's automatic button sound back on after
 * Open turned it off.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Pritavex.Core;
using Cinemachine;
using Cinemachine.Utility;
using Pritavex.UI.MainMenu;

namespace Pritavex.UI
{
    /// <summary>
    /// はい　いいえ　的なウィンドウ
    /// </summary>
    public class SelectionWindow : Singleton<SelectionWindow>
    {
        /// <summary>
        /// Option slots in display order; Open puts the cursor on index 0, so this array must hold
        /// at least one element.
        /// </summary>
        [SerializeField]
        MenuCursorTarget[] _elements;
        [SerializeField]
        UiCameraController _uiCamera;
        [SerializeField]
        Animator[] _flickeringAnimators;

        /// <summary>
        /// Set on each Open; a later Open replaces the callback.
        /// </summary>
        UnityAction<int> _callback;

        private void Start()
        {
            Deactivate();
        }

        public void Open(string[] messageTexts, UnityAction<int> callback)
        {
            _callback = callback;

            gameObject.SetActive(true);

            foreach (var element in _elements)
            {
                element.GetComponent<SelectionElement>().Activate = false;
            }
            foreach (var animator in _flickeringAnimators)
            {
                UiUtils.FlickeringEnd(animator);
            }

            for (int i = 0; i < _elements.Length; i++)
            {
                if (i < messageTexts.Length)
                {
                    _elements[i].GetComponent<SelectionElement>().GetText().text = messageTexts[i];

                    // With three slots and two texts, slot 0 gets Down = slot 1, slot 1 gets Up =
                    // slot 0 and Down = null, and slot 2 is hidden, so the cursor cannot reach a
                    // hidden slot.
                    if (i > 0)
                        _elements[i].Up = _elements[i - 1];

                    if (i < _elements.Length - 1)
                        _elements[i].Down = (i < messageTexts.Length - 1) ? _elements[i + 1] : null;

                    // Clearing first stops OnDecide from being added again on every Open.
                    _elements[i].OnDecide.RemoveAllListeners();
                    _elements[i].OnDecide.AddListener(OnDecide);
                    _elements[i].gameObject.SetActive(true);
                }
                else
                {
                    _elements[i].gameObject.SetActive(false);
                }
            }

            MenuCursor.Instance.SetAutoButtonSoundPlay(false);
            foreach (var cursorTarget in _elements)
            {
                MenuCursor.Instance.Move(cursorTarget);
            }

            // After the Move calls have visited each slot, the cursor is placed on the first
            // option.
            MenuCursor.Instance.ResetCurrent(_elements[0]);
        }

        public void Close()
        {
            MenuCursor.Instance.SetAutoButtonSoundPlay(true);
            Deactivate();
        }

        private void Deactivate()
        {
            foreach (var element in _elements)
            {
                element.GetComponent<SelectionElement>().Activate = false;
            }
            gameObject.SetActive(false);
        }

        private void OnDecide(MenuCursorTarget sendor)
        {
            AkSoundEngine.PostEvent("Play_Decide", CamController.Instance.Camera.gameObject);
            var item = sendor.gameObject.GetComponent<SelectionElement>();
            // Because the window closes before the callback runs, the callback can open it again
            // without it being hidden afterwards.
            Close();
            _callback(item.SelectionIndex);
        }

        public void OnFocusFlickeringAnimation(Animator animator)
        {
            UiUtils.FlickeringStart(animator);
            AkSoundEngine.PostEvent("Play_Cursor", CamController.Instance.Camera.gameObject);
        }

        public void OnDefocusFlickeringAnimation(Animator animator)
        {
            UiUtils.FlickeringEnd(animator);
        }
    }
}
