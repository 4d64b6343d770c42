/*
 * Shows the on-screen button hints for the field and for battle, picking one of several fixed
 * layouts each frame from game state. Awake hides the guide and starts a coroutine that waits for
 * MasterManager before it builds the table of localized hint texts; until that table exists,
 * Update keeps the empty layout. Update decides visibility from ForceHidden, GameManager and
 * EventScriptEngine. It then picks a layout and passes it to SetButtonGuide, which rewrites the
 * eight ButtonGuide slots only when the layout changes. In battle, the auto and escape hint texts
 * are refreshed every frame on top of that layout.
 */
#define UNITY_ASSERTIONS
using Pritavex.Battle;
using Pritavex.Core;
using Pritavex.ScriptEngine;
using Pritavex.UI.MainMenu;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pritavex.UI
{
    public class FieldCommandGuide : Singleton<FieldCommandGuide>
    {
        /// <summary>
        /// Keys for the localized hint texts held in _buttonGuideDictionary; each one is filled in
        /// LoadButtonGuideDictionary and used as the label of one slot.
        /// </summary>
        private enum ButtonGuideMessage
        {
            CHARACTER_SWITCHING,
            COMMAND,
            MAIN_MENU,
            SYSTEM_MENU,
            ESCAPE,
            ESCAPE_CANCEL,
            AUTO,
            MANUAL,
            EXTINCT
        }
        /// <summary>
        /// Layouts SetButtonGuide can draw; the default value of _currentButtonGuideType is
        /// FIELD_NORMAL, the first member.
        /// </summary>
        private enum ButtonGuideType
        {
            FIELD_NORMAL,
            FIELD_IB,
            CAUTION,
            BATTLE,
            EXTINCT,
            NONE
        }
        [SerializeField]
        private GameObject _rootPanel;
        /// <summary>
        /// When true, Update deactivates the root panel whatever the game state; Awake sets it to
        /// true, so the guide stays hidden until other code clears it.
        /// </summary>
        [SerializeField]
        private bool _forceHidden;

        /// <summary>
        /// Null until LoadButtonGuideDictionary finishes; every layout except NONE reads from it,
        /// so Update falls back to NONE while it is null.
        /// </summary>
        private Dictionary<ButtonGuideMessage, string> _buttonGuideDictionary;

        public bool ForceHidden
        {
            get { return _forceHidden; }
            set { _forceHidden = value; }
        }

        [SerializeField] private ButtonGuide _buttonGuide;
        /// <summary>
        /// Last layout drawn; SetButtonGuide compares against it so the eight slots are rebuilt
        /// only on a layout change, not every frame.
        /// </summary>
        private ButtonGuideType _currentButtonGuideType;

        /// <summary>
        /// Writes all eight slots 0 to 7 for the given layout, passing true plus a label and icon
        /// for used slots and false with empty strings for the rest. Because it returns early when
        /// the layout is unchanged, any text that can change within one layout must be updated
        /// separately, as the BATTLE branch of Update does.
        /// </summary>
        private void SetButtonGuide(ButtonGuideType type)
        {
            if (_currentButtonGuideType != type)
            {
                _currentButtonGuideType = type;

                switch (type)
                {
                case ButtonGuideType.FIELD_NORMAL:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.CHARACTER_SWITCHING], UiUtils.IconType.TYPE_Y);
                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.COMMAND], UiUtils.IconType.TYPE_X);
                    _buttonGuide.InitializeElement(2, true, _buttonGuideDictionary[ButtonGuideMessage.MAIN_MENU], UiUtils.IconType.TYPE_PLUS);
                    _buttonGuide.InitializeElement(3, true, _buttonGuideDictionary[ButtonGuideMessage.SYSTEM_MENU], UiUtils.IconType.TYPE_MINUS);
                    _buttonGuide.InitializeElement(4, false, "", "");
                    _buttonGuide.InitializeElement(5, false, "", "");
                    _buttonGuide.InitializeElement(6, false, "", "");
                    _buttonGuide.InitializeElement(7, false, "", "");
                    break;
                case ButtonGuideType.FIELD_IB:
                    _buttonGuide.InitializeElement(0, false, "", "");
                    _buttonGuide.InitializeElement(1, false, "", "");
                    _buttonGuide.InitializeElement(2, true, _buttonGuideDictionary[ButtonGuideMessage.MAIN_MENU], UiUtils.IconType.TYPE_PLUS);
                    _buttonGuide.InitializeElement(3, true, _buttonGuideDictionary[ButtonGuideMessage.SYSTEM_MENU], UiUtils.IconType.TYPE_MINUS);
                    _buttonGuide.InitializeElement(4, false, "", "");
                    _buttonGuide.InitializeElement(5, false, "", "");
                    _buttonGuide.InitializeElement(6, false, "", "");
                    _buttonGuide.InitializeElement(7, false, "", "");
                    break;
                case ButtonGuideType.CAUTION:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.CHARACTER_SWITCHING], UiUtils.IconType.TYPE_Y);
                    _buttonGuide.InitializeElement(1, false, "", "");
                    _buttonGuide.InitializeElement(2, false, "", "");
                    _buttonGuide.InitializeElement(3, false, "", "");
                    _buttonGuide.InitializeElement(4, false, "", "");
                    _buttonGuide.InitializeElement(5, false, "", "");
                    _buttonGuide.InitializeElement(6, false, "", "");
                    _buttonGuide.InitializeElement(7, false, "", "");
                    break;
                case ButtonGuideType.BATTLE:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.CHARACTER_SWITCHING], UiUtils.IconType.TYPE_Y);
                    _buttonGuide.InitializeElement(1, true, _buttonGuideDictionary[ButtonGuideMessage.ESCAPE], UiUtils.IconType.TYPE_B, false, true);
                    // The auto/manual label is chosen here only for the first frame of the layout;
                    // later toggles are picked up by UpdateButtonGuideByAutoAttack.
                    _buttonGuide.InitializeElement(2, true, GameManager.Instance.IsAutoAttacking() ? _buttonGuideDictionary[ButtonGuideMessage.MANUAL] : _buttonGuideDictionary[ButtonGuideMessage.AUTO], UiUtils.IconType.TYPE_PLUS);
                    _buttonGuide.InitializeElement(3, false, "", "");
                    _buttonGuide.InitializeElement(4, false, "", "");
                    _buttonGuide.InitializeElement(5, false, "", "");
                    _buttonGuide.InitializeElement(6, false, "", "");
                    _buttonGuide.InitializeElement(7, false, "", "");
                    break;
                case ButtonGuideType.EXTINCT:
                    _buttonGuide.InitializeElement(0, true, _buttonGuideDictionary[ButtonGuideMessage.EXTINCT], UiUtils.IconType.TYPE_A);
                    _buttonGuide.InitializeElement(1, false, "", "");
                    _buttonGuide.InitializeElement(2, false, "", "");
                    _buttonGuide.InitializeElement(3, false, "", "");
                    _buttonGuide.InitializeElement(4, false, "", "");
                    _buttonGuide.InitializeElement(5, false, "", "");
                    _buttonGuide.InitializeElement(6, false, "", "");
                    _buttonGuide.InitializeElement(7, false, "", "");
                    break;
                // The only case that reads nothing from the dictionary, so it is the one that can
                // run before LoadButtonGuideDictionary completes.
                case ButtonGuideType.NONE:
                    _buttonGuide.InitializeElement(0, false, "", "");
                    _buttonGuide.InitializeElement(1, false, "", "");
                    _buttonGuide.InitializeElement(2, false, "", "");
                    _buttonGuide.InitializeElement(3, false, "", "");
                    _buttonGuide.InitializeElement(4, false, "", "");
                    _buttonGuide.InitializeElement(5, false, "", "");
                    _buttonGuide.InitializeElement(6, false, "", "");
                    _buttonGuide.InitializeElement(7, false, "", "");
                    break;
                }

            }
        }

        /// <summary>
        /// Relabels slot 2 on every battle frame: MANUAL while GameManager reports auto attacking,
        /// AUTO otherwise, because SetButtonGuide will not redraw an unchanged layout.
        /// </summary>
        private void UpdateButtonGuideByAutoAttack()
        {
            _buttonGuide.SetTextGuide(
                    2,
                    GameManager.Instance.IsAutoAttacking() ? 
                    _buttonGuideDictionary[ButtonGuideMessage.MANUAL] : _buttonGuideDictionary[ButtonGuideMessage.AUTO]
                    );
        }

        /// <summary>
        /// Relabels slot 1 on every battle frame: ESCAPE_CANCEL while BattleManager.Runaway is set,
        /// ESCAPE otherwise.
        /// </summary>
        private void UpdateButtonGuideByEscape()
        {
            _buttonGuide.SetTextGuide(
                    1,
                    BattleManager.Runaway ?
                    _buttonGuideDictionary[ButtonGuideMessage.ESCAPE_CANCEL] : _buttonGuideDictionary[ButtonGuideMessage.ESCAPE]
                    );
        }

        override protected void Awake()
        {
            ForceHidden = true;
            // The stored layout starts as FIELD_NORMAL, so this call does differ and clears all
            // slots; NONE can run here because it does not touch the still-null dictionary.
            SetButtonGuide(ButtonGuideType.NONE);
            StartCoroutine(LoadButtonGuideDictionary());
        }

        private void Update()
        {
            // Before save data is initialized nothing is touched, so the panel keeps whatever
            // active state it already had.
            if (!GameManager.IsSaveDataInitialized) return;

            // The guide is hidden if forced, if either manager singleton is missing, if user
            // control is locked, or if the script engine is in exclusive mode. Each null check
            // comes before the member read it guards, so short-circuiting keeps a missing
            // singleton from being dereferenced.
            bool hidden = ForceHidden || Singleton<GameManager>.Instance == null 
                || Singleton<GameManager>.Instance.IsUserControlLocked 
                || Singleton<EventScriptEngine>.Instance == null 
                || Singleton<EventScriptEngine>.Instance.IsInExclusiveMode;

            _rootPanel.gameObject.SetActive(!hidden);

            if (hidden) return;

            // While the message table is still loading, the empty layout is shown instead of one
            // that would look up missing entries.
            if (_buttonGuideDictionary == null)
            {
                SetButtonGuide(ButtonGuideType.NONE);
                return;
            }

            // Layouts go by priority: the flag check wins over battle, battle wins over the IB
            // scene, and FIELD_NORMAL is the fallback. For example, during a war with the flag at
            // 1 the EXTINCT layout is shown, not BATTLE.
            if (Singleton<GameManager>.Instance.GetIntegerFlag("SF_Z_EVENT_0010_ZENMETSU") >= 1)
            {
                SetButtonGuide(ButtonGuideType.EXTINCT);
            }
            else if (BattleManager.IsInWar)
            {
                SetButtonGuide(ButtonGuideType.BATTLE);
                UpdateButtonGuideByAutoAttack();
                UpdateButtonGuideByEscape();
            }
            else if (Singleton<GameManager>.Instance.LastSceneName == "IB")
            {
                SetButtonGuide(ButtonGuideType.FIELD_IB);
            }
            else
            {
                SetButtonGuide(ButtonGuideType.FIELD_NORMAL);
            }
        }

        /// <summary>
        /// Polls once per frame until a MasterManager instance exists, then looks up all nine
        /// messages. The table is assigned to the field only once it is complete, so Update never
        /// sees a partly filled dictionary.
        /// </summary>
        private IEnumerator LoadButtonGuideDictionary()
        {
            while (Singleton<MasterManager>.Instance == null)
            {
                yield return null;
            }

            _buttonGuideDictionary = new Dictionary<ButtonGuideMessage, string>()
            {
                {ButtonGuideMessage.CHARACTER_SWITCHING, TextUtils.GetMessage("ui_400_00_0000")},
                {ButtonGuideMessage.COMMAND, TextUtils.GetMessage("ui_400_00_0001")},
                {ButtonGuideMessage.MAIN_MENU, TextUtils.GetMessage("ui_400_00_0002") },
                {ButtonGuideMessage.SYSTEM_MENU, TextUtils.GetMessage("ui_400_00_0003") },
                {ButtonGuideMessage.ESCAPE, TextUtils.GetMessage("ui_400_00_0004") },
                {ButtonGuideMessage.ESCAPE_CANCEL, TextUtils.GetMessage("ui_400_00_0008") },
                {ButtonGuideMessage.AUTO, TextUtils.GetMessage("ui_400_00_0005") },
                {ButtonGuideMessage.MANUAL, TextUtils.GetMessage("ui_400_00_0006") },
                {ButtonGuideMessage.EXTINCT, TextUtils.GetMessage("ui_400_00_0007") },
            };
        }
    }
}
