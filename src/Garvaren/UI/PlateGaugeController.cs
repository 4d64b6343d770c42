/*
 * Shows a menu setting's level as a row of plates by setting each plate's CanvasGroup alpha to 1
 * or 0. The plates light either as a filled bar or as a single plate. Initialize picks the range
 * from canMute. With CanMute the level runs from 0 to the plate count, and 0 lights nothing.
 * Otherwise it runs from 0 to count minus 1, and 0 lights the first plate. AddLevel and
 * SubtractLevel step the shared level inside that range, redraw, pass the new level to
 * onValueChange and play a cursor sound.
 */
using Garvaren.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Garvaren.UI
{
    public class PlateGaugeController : MenuCursorTarget
    {
        [Header("プレートを一つだけ点灯させる")]
        public bool lightOnOnePlate = default;
        [SerializeField] CanvasGroup[] _activePlates = new CanvasGroup[5];
        [SerializeField] MenuText[] _onTexts = new MenuText[5];
        [SerializeField] MenuText[] _offTexts = new MenuText[5];
        /// <summary>
        /// Shared by the Set, Add and Subtract methods; its meaning depends on CanMute, so the same
        /// number can light different plates in the two modes.
        /// </summary>
        private int _level;
        [SerializeField] GameObject _mouseAssistArrows;
        string focusKey = "Focus";
        [SerializeField] Animator _focusAnimator;
        public bool CanMute { get; private set; }
        public PlateGaugeEvent onValueChange = new PlateGaugeEvent();

        /// <summary>
        /// Falls back to the first Animator among the children. Keeping the controller state on
        /// disable lets the focus bool survive the object being turned off and on.
        /// </summary>
        public void Awake()
        {
            if (_focusAnimator == null)
            {
                _focusAnimator = GetComponentInChildren<Animator>();
            }
            _focusAnimator.keepAnimatorControllerStateOnDisable = true;
        }

        /// <summary>
        /// Each index gets the same string on its on-label and off-label. Fewer texts than labels
        /// leave the later labels unchanged.
        /// </summary>
        public void SetTexts(string[] texts)
        {
            for (int i = 0; i < texts.Length; i++)
            {
                _offTexts[i].text = texts[i];
                _onTexts[i].text = texts[i];
            }
        }

        /// <summary>
        /// Sets the level without raising onValueChange or playing a sound. A level out of range
        /// for the chosen mode is ignored and the previous level stays.
        /// </summary>
        public void Initialize(int level, bool canMute)
        {
            CanMute = canMute;
            if (canMute)
            {
                SetLevel0_5(level);
            }
            else
            {

                SetLevel0_4(level);
            }
        }

        /// <summary>
        /// Plate index equals level. With five plates, level 2 lights plates 0 to 2 in bar mode, or
        /// only plate 2 in single mode.
        /// </summary>
        private void SetLevel0_4(int level)
        {
            if (level < 0)
            {
                return;
            }
            if (level >= _activePlates.Length)
            {
                return;
            }
            _level = level;
            if (lightOnOnePlate)
            {
                for (int i = 0; i < _activePlates.Length; i++)
                {
                    if (i == level)
                    {
                        _activePlates[i].alpha = 1f;
                    }
                    else
                    {
                        _activePlates[i].alpha = 0f;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _activePlates.Length; i++)
                {
                    if (i <= level)
                    {
                        _activePlates[i].alpha = 1f;
                    }
                    else
                    {
                        _activePlates[i].alpha = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Plate index is level minus 1, so level 0 lights nothing. With five plates, level 3
        /// lights plates 0 to 2, and level 5 lights all five.
        /// </summary>
        private void SetLevel0_5(int level)
        {
            if (level < 0)
            {
                return;
            }
            if (level > _activePlates.Length)
            {
                return;
            }
            _level = level;
            if (lightOnOnePlate)
            {
                for (int i = 0; i < _activePlates.Length; i++)
                {
                    if (i == level - 1)
                    {
                        _activePlates[i].alpha = 1f;
                    }
                    else
                    {
                        _activePlates[i].alpha = 0f;
                    }
                }
            }
            else
            {
                for (int i = 0; i < _activePlates.Length; i++)
                {
                    if (i <= level - 1)
                    {
                        _activePlates[i].alpha = 1f;
                    }
                    else
                    {
                        _activePlates[i].alpha = 0f;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the Animator here as well, in case focus starts before Awake has run.
        /// </summary>
        public void StartFocusAnimation()
        {
            if (_focusAnimator == null)
            {
                _focusAnimator = GetComponentInChildren<Animator>();
                _focusAnimator.keepAnimatorControllerStateOnDisable = true;
            }
            _focusAnimator.SetBool(focusKey, true);
            if (_mouseAssistArrows != null)
            {
                _mouseAssistArrows.SetActive(true);
            }
        }

        public void EndFocusAnimation()
        {
            if (_focusAnimator == null)
            {
                _focusAnimator = GetComponentInChildren<Animator>();
                _focusAnimator.keepAnimatorControllerStateOnDisable = true;
            }
            _focusAnimator.SetBool(focusKey, false);
            if (_mouseAssistArrows != null)
            {
                _mouseAssistArrows.SetActive(false);
            }
        }


        public void AddLevel()
        {
            if (CanMute)
            {
                AddLevel0_5();
            }
            else
            {
                AddLevel0_4();
            }
        }

        /// <summary>
        /// The lower bound of 0 holds in both modes. The level is lowered first, and the matching
        /// Set method then redraws that value.
        /// </summary>
        public void SubtractLevel()
        {
            if (_level <= 0)
            {
                return;
            }
            _level--;
            if (CanMute)
            {
                SetLevel0_5(_level);
            }
            else
            {
                SetLevel0_4(_level);
            }
            onValueChange.Invoke(_level);

            Singleton<SoundManager>.Instance.PlaySe("CURSOR_DECIDE", SoundManager.SeType.COMMON);
        }

        /// <summary>
        /// The upper bound is the last plate index, 4 with five plates.
        /// </summary>
        private void AddLevel0_4()
        {
            if (_level >= _activePlates.Length - 1)
            {
                return;
            }
            _level++;
            SetLevel0_4(_level);
            onValueChange?.Invoke(_level);
            Singleton<SoundManager>.Instance.PlaySe("CURSOR_DECIDE", SoundManager.SeType.COMMON);
        }

        /// <summary>
        /// The upper bound is the plate count, 5 with five plates. This is one step more than
        /// AddLevel0_4 because level 0 here means no plate lit.
        /// </summary>
        private void AddLevel0_5()
        {
            if (_level >= _activePlates.Length)
            {
                return;
            }
            _level++;
            SetLevel0_5(_level);
            onValueChange?.Invoke(_level);
            Singleton<SoundManager>.Instance.PlaySe("CURSOR_DECIDE", SoundManager.SeType.COMMON);
        }

        /// <summary>
        /// A non-generic subclass so the int event can be serialized and wired up in the Inspector.
        /// </summary>
        public class PlateGaugeEvent : UnityEvent<int> { }
    }
}
