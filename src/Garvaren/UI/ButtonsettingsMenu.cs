/*
 * Option menu page where the player picks which face button confirms, using a two-plate selector
 * that writes the swap flag to GameManager. MenuInitualize registers the selector's listeners;
 * MenuStart shows a back guide, sets the plate from GameManager's current decide button, fills
 * localized texts and then advances the sequence. Changing the plate calls
 * GameManager.SetControllerButtonSwap at once, with LEFT meaning unswapped. Closing depends on the
 * scene: outside the dungeon the selector's cancel event closes the menu, while inside it
 * MenuUpdate polls input directly.
 */
using Garvaren.Core;
using UnityEngine;
using Dogs.Core;
using UnityEngine.Events;

namespace Garvaren.UI
{
    public class ButtonSettingsMenu : OptionMenuBase
    {
        /// <summary>
        /// NONE results when GameManager reports neither button name, and the plate is then left at
        /// its current position.
        /// </summary>
        private enum DecideButton
        {
            CIRCLE = 0,
            CROSS,
            NONE
        }

        [SerializeField]
        private MenuText _menuTitle = null;
        [SerializeField]
        private MenuText _menuSubTitle = null;

        [SerializeField]
        private SelectPlateController _decideButtonSelect = null;

        [SerializeField]
        private MenuText _plateTitle = null;
        /// <summary>
        /// Called from MenuInitualize; AddListener appends, so calling this again would register
        /// both handlers a second time.
        /// </summary>
        public void Initialize()
        {
            _decideButtonSelect.onValueChange.AddListener(ChangeDecideButton);
            _decideButtonSelect.OnCancel.AddListener(Close);
        }

        void SetTexts()
        {
            _menuTitle.text = MasterManager.MessageTexts.Find("OPTION_BUTTON_SETTINGS_TITLE").Text;
            _menuSubTitle.text = MasterManager.MessageTexts.Find("OPTION_BUTTON_SETTINGS_SUB_TITLE").Text;

            _decideButtonSelect.SetValuText(MasterManager.MessageTexts.Find("OPTION_BUTTON_SETTINGS_A_BUTTON").Text,
            MasterManager.MessageTexts.Find("OPTION_BUTTON_SETTINGS_B_BUTTON").Text);

            _plateTitle.text = MasterManager.MessageTexts.Find("OPTION_BUTTON_SETTINGS_PLATE_DECIDE").Text;
        }

        private void ButtonSettingsMenuStart()
        {
            var buttonType = GetDecideButton();
            if (buttonType == DecideButton.CIRCLE)
            {
                // Plate mapping is LEFT for CIRCLE and RIGHT for CROSS, as ChangeDecideButton
                // treats LEFT as unswapped. These two mappings must be kept consistent with each
                // other.
                _decideButtonSelect.SetLevel(SelectPlateController.Plate.LEFT);
            }
            else if (buttonType == DecideButton.CROSS)
            {
                _decideButtonSelect.SetLevel(SelectPlateController.Plate.RIGHT);
            }

            _menuCursor.SetStickLeftRightCallBack(true);
            SetTexts();
        }

        private void ChangeDecideButton(SelectPlateController.Plate plate)
        {
            // Any plate other than LEFT counts as swapped, and the setting takes effect as soon as
            // the selection changes, with no confirm step.
            if (plate == SelectPlateController.Plate.LEFT)
            {
                // スワップをしていない(CIRCLE)
                GameManager.SetControllerButtonSwap(false);
            }
            else
            {
                // スワップをしている(CROSS)
                GameManager.SetControllerButtonSwap(true);
            }
        }

        private DecideButton GetDecideButton()
        {
            string button = GameManager.GetControllerButtonDecide();
            DecideButton decideButton = DecideButton.NONE;
            // Example: a decide button reported as "Decide" gives CIRCLE and the LEFT plate;
            // "Cancel" gives CROSS and the RIGHT plate.
            if (button == "Decide")
            {
                decideButton = DecideButton.CIRCLE;
            }
            else if (button == "Cancel")
            {
                decideButton = DecideButton.CROSS;
            }

            return decideButton;
        }

        void Close(MenuCursorTarget target)
        {
            // ダンジョン外でのみキャンセルキーで閉じる処理を行う
            if (MenuManager.Instance.GetSceneID() != MenuManager.SceneID.DUNGEON)
            {
                MenuClose();
            }
        }

        public override void MenuChangeLanguage(Garvaren.Master.Language lang)
        {
            // Re-reads every label from MessageTexts so the page follows a language switch while
            // it is open.
            SetTexts();
        }

        public override void MenuInitualize()
        {
            Initialize();
            // Each lifecycle step except MenuStartWait and MenuUpdate ends with MenuSequenceNext
            // to pass control to the next phase.
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
        }

        public override void MenuStart()
        {
            MenuManager.Instance.OpenButtonGuide();
            // Only a back entry is shown in the guide.
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B,
                            MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
            MenuManager.Instance.UpdateButtonGuide();

            ButtonSettingsMenuStart();
            CheckInput();

            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            if (MenuManager.Instance.GetSceneID() == MenuManager.SceneID.DUNGEON)
            {
                // In the dungeon, Close ignores the selector's cancel event, so closing is polled
                // here: a system-menu press, a keyboard cancel press, or the release of the button
                // GameManager names as cancel.
                if (Input.GetButtonDown("OpenSystemMenu") ||
                    Input.GetButtonUp(GameManager.GetControllerButtonCancel()) ||
                    Input.GetButtonDown("Cancel KeyBoard"))
                {
                    MenuClose();
                }
            }
            // Base handling still runs on the frame in which MenuClose was called.
            base.MenuUpdate();
        }

        public override void MenuEnd()
        {
            // The cursor lock is released before the sequence advances.
            ReleaseCursorLock();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuFinish()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }
    }
}
