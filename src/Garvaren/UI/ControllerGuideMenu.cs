/*
 * Shows a controller and keyboard control guide whose button labels are filled with localized
 * strings looked up by key in MasterManager.MessageTexts. It runs as a phase-driven menu under
 * OptionMenuBase: MenuInitualize hides all three guide panels, and MenuStart sets up the shared
 * button guide, makes the Steam panel visible and fills every label through SetTexts. Each phase
 * except MenuStartWait and MenuUpdate ends by calling MenuManager.Instance.MenuSequenceNext(this).
 * Closing depends on the scene: in the dungeon, MenuUpdate closes the menu on input; elsewhere,
 * the menu closes only when Close is called. A language change re-runs SetTexts so the labels
 * follow the new language.
 */
using UnityEngine;
using Garvaren;
using Garvaren.Core;
using Garvaren.Master;
using Garvaren.Platform;
using Garvaren.Sound;
using Dogs.Core;

namespace Garvaren.UI
{
    public class ControllerGuideMenu : OptionMenuBase
    {
        /// <summary>
        /// Guide panels are shown and hidden through CanvasGroup.alpha only.
        /// </summary>
        [SerializeField] private CanvasGroup _switcGuide;
        [SerializeField] private CanvasGroup _ps4Guide;
        [SerializeField] private CanvasGroup _steamGuide;

        /// <summary>
        /// Each button maps to an array so that several labels can show the same text; SetTexts
        /// writes one string to every element, and an empty array simply gets no text.
        /// </summary>
        [SerializeField] private MenuText[] _rTrigger;
        [SerializeField] private MenuText[] _rButton;
        [SerializeField] private MenuText[] _plusButton;
        [SerializeField] private MenuText[] _xButton;
        [SerializeField] private MenuText[] _aButton;
        [SerializeField] private MenuText[] _bButton;
        [SerializeField] private MenuText[] _yButton;
        [SerializeField] private MenuText[] _rStick;

        [SerializeField] private MenuText[] _lTrigger;
        [SerializeField] private MenuText[] _lbutton;
        [SerializeField] private MenuText[] _minusButton;
        [SerializeField] private MenuText[] _lStick;
        [SerializeField] private MenuText[] _rCross;
        [SerializeField] private MenuText[] _lCross;
        [SerializeField] private MenuText[] _upCross;
        [SerializeField] private MenuText[] _downCross;

        //キーボード
        [Header("キーボード")]
        [SerializeField] private MenuText _lKey;
        [SerializeField] private MenuText _eKey;
        [SerializeField] private MenuText _gKey;
        [SerializeField] private MenuText _xKey;
        [SerializeField] private MenuText _zKey;
        [SerializeField] private MenuText _wKey;
        [SerializeField] private MenuText _aKey;
        [SerializeField] private MenuText _sKey;
        [SerializeField] private MenuText _dKey;
        [SerializeField] private MenuText _fKey;
        [SerializeField] private MenuText _cKey;

        //タイトル謙説明
        [Header("タイトル")]
        [SerializeField] private MenuText _menuTitle;
        [SerializeField] private MenuText _subTitle;

        /// <summary>
        /// 初期化する
        /// </summary>
        public void Initialize()
        {
            // All three panels start fully transparent, so only a panel raised afterwards, as in
            // StartControllerGuideMenu, becomes visible.
            _switcGuide.alpha = 0f;
            _ps4Guide.alpha = 0f;
            _steamGuide.alpha = 0f;
        }

        public void StartControllerGuideMenu()
        {
            // Only the Steam panel is raised here; the other two keep the alpha of 0 set by
            // Initialize.
            _steamGuide.alpha = 1f;
            SetTexts();
        }

        public void Close()
        {
            // In the dungeon this call does nothing, because MenuUpdate closes the menu from input
            // there.
            var currentSceneID = MenuManager.Instance.GetSceneID();
            if (currentSceneID != MenuManager.SceneID.DUNGEON)
            {
                MenuClose();
            }
        }

        public void SetTexts()
        {
            // Every label is rebuilt from the message table on each call, so calling it again
            // after a language change replaces all visible text.
            _menuTitle.text = (string)MasterManager.MessageTexts.Find("OPTION_CONTROLLER_TITLE").Text;
            _subTitle.text  = (string)MasterManager.MessageTexts.Find("OPTION_CONTROLLER_SUB_TITLE").Text;

            foreach (var item in _rTrigger)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_DODGE_ACTION").Text);
            }

            foreach (var item in _rButton)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_ALL_RELOAD").Text);
            }

            foreach (var item in _plusButton)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_MAINMENU").Text);
            }

            foreach (var item in _xButton)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_WEAPON_C").Text);
            }

            // The A and B slots always receive opposite labels: whichever one shows Decide, the
            // other shows Cancel.
            foreach (var item in _aButton)
            {
                // テキスト差し替え対応
                if (GameManager.IsPlayStation4Platform())
                {
                    // ボタン入れ替え処理(ゲーム入場の案内出力)
                    if (PS4ButtonBehavior.IsSwappedForPS4Button())
                    {
                        // 「×」との入れ替えをされているのでCancel表記を行う
                        item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_WEAPON_R_CANCEL").Text);
                    }
                    else
                    {
                        // 入れ替えしてないので、「×」はDecide表記を行う
                        item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_DECIDE").Text);
                    }
                }
                else
                {
                    // Outside PS4, the decide button comes from the controller setting; a value of
                    // "Decide" gives A the Decide label and B the Cancel label, and any other
                    // value reverses them.
                    if (GameManager.GetControllerButtonDecide() == "Decide")
                    {
                        item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_DECIDE").Text);
                    }
                    else
                    {
                        item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_WEAPON_R_CANCEL").Text);
                    }
                }

            }

            // This mirrors the A-button logic with the labels swapped; for example, a PS4 without
            // the swap gives A Decide and B Cancel.
            foreach (var item in _bButton)
            {
                if (GameManager.IsPlayStation4Platform())
                {
                    // ボタン入れ替え処理(ゲーム入場の案内出力)
                    if (PS4ButtonBehavior.IsSwappedForPS4Button())
                    {
                        // 「○」の入れ替えを行っているので、Decide表記を行う
                        item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_DECIDE").Text);
                    }
                    else
                    {
                        // 「○」の入れ替えを行っていないので、WEAPON_R_CANCEL（Cancel）表記を行う
                        item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_WEAPON_R_CANCEL").Text);
                    }
                }
                else
                {
                    // This matches the comparison used for the A slot, so one setting value
                    // decides both labels together.
                    if (GameManager.GetControllerButtonDecide() == "Decide")
                    {
                        item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_WEAPON_R_CANCEL").Text);
                    }
                    else
                    {
                        item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_DECIDE").Text);
                    }
                }
            }

            foreach (var item in _yButton)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_WEAPON_L").Text);
            }

            foreach (var item in _lTrigger)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_ROCK_ON").Text);
            }

            foreach (var item in _lbutton)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_COLLAR_ACTION").Text);
            }

            foreach (var item in _minusButton)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_OPTION").Text);
            }

            foreach (var item in _lStick)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_CURSOR_MOVE").Text);
            }

            foreach (var item in _rStick)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_TARGET_CHANGE").Text);
            }

            foreach (var item in _rCross)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_ITEM_USE_2").Text);
            }

            foreach (var item in _lCross)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_ITEM_USE_1").Text);
            }

            foreach (var item in _upCross)
            {
                item.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_MINIMAP").Text);
            }

            //キーボード
            _lKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_WEAPON_R").Text);
            // Keyboard keys are single labels, not arrays, so each key gets exactly one string.
            _eKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_SELECTION_RELEASE").Text);
            _gKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_BULK_SALE").Text);
            _xKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_SORT").Text);
            _zKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_CHARACTER_SWITCHING").Text);
            _wKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_MOVE_UP").Text);
            _aKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_MOVE_LEFT").Text);
            _sKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_MOVE_DOWN").Text);
            _dKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_MOVE_RIGHT").Text);
            _fKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_DECIDE").Text);
            _cKey.SetText((string)MasterManager.MessageTexts.Find("CONTROLLER_GUIDE_CANCEL").Text);

        }

        /// <summary>
        /// The lang argument is not used; SetTexts reads from the message table, so it relies on
        /// that table already holding the new language.
        /// </summary>
        public override void MenuChangeLanguage(Language lang)
        {
            SetTexts();
        }

        public override void MenuInitualize()
        {
            // Resetting alpha here means the panels stay hidden until MenuStart raises one.
            Initialize();

            // Reports that the initialize phase is finished so MenuManager can move the menu
            // forward.
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait() { }

        /// <summary>
        /// The TYPE_B label is set before UpdateButtonGuide so the refreshed guide shows "back" for
        /// that icon.
        /// </summary>
        public override void MenuStart()
        {
            //ボタンガイドの起動処理
            MenuManager.Instance.OpenButtonGuide();
            //ボタンガイドのTYPE_BのテキストをBackにするように変更
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);

            //ボタンガイドの更新処理
            MenuManager.Instance.UpdateButtonGuide();
            // The panel is raised and filled after the shared button guide has been set up.
            StartControllerGuideMenu();

            // No wait phase is needed, since MenuStartWait is empty, so the sequence is advanced
            // right away.
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuUpdate()
        {
            // The MenuManager instance is cached once for this frame's scene check.
            var workMenuManager = MenuManager.Instance;
            //ゲーム内オプション起動 或いはBback入力で一つ前のメニューに戻る
            if (workMenuManager.GetSceneID() == MenuManager.SceneID.DUNGEON)
            {
                // Any one of three inputs closes the menu: a press of OpenSystemMenu, a release of
                // the controller's cancel button whose name comes from GameManager, or a press of
                // "Cancel KeyBoard". Outside the dungeon, input here is ignored.
                if (Input.GetButtonDown("OpenSystemMenu") ||
                    Input.GetButtonUp(GameManager.GetControllerButtonCancel()) ||
                    Input.GetButtonDown("Cancel KeyBoard"))
                {
                    // Closing here is what lets the player back out of this menu in the dungeon,
                    // because Close refuses to act in that scene.
                    MenuClose();
                }
            }
        }

        /// <summary>
        /// Like MenuFinish and MenuDestroy, this only advances the menu sequence and does no
        /// cleanup of its own.
        /// </summary>
        public override void MenuEnd()
        {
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
