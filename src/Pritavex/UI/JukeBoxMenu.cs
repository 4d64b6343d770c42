/*
 * Shows the jukebox list. Static Open instantiates the menu from resources, and Init labels each
 * element from its record, making a track playable only when that record's integer flag is at
 * least 1. The index of the playing track is static, so reopening the menu relights its lamp, and
 * ClearPlaySound forgets it. Deciding an element toggles playback, and cancelling starts the hide
 * coroutine.
 */
using Pritavex.Core;
using Pritavex.Master;
using Pritavex.UI.MainMenu;
using UnityEngine;
using UnityEngine.Events;



namespace Pritavex.UI
{
    public class JukeBoxMenu : MenuBase
    {
        private static JukeBoxMenu _instance;

        [SerializeField]private JukeBoxMenuElement[] _elements;
        [SerializeField]private TMPro.TextMeshProUGUI _textButtonIcon;
        
        /// <summary>
        /// -1 means nothing is playing; the value survives the menu being destroyed.
        /// </summary>
        private static int _playSoundIndex = -1;


        public static JukeBoxMenu Open(Transform root, UnityAction callback)
        {
            // User input is locked while the menu is built and unlocked before returning.
            Singleton<MenuCursor>.Instance.LockUserInput();
            var go = Resources.Load<GameObject>("JukeBoxMenu");
            _instance = Instantiate(go, root).GetComponent<JukeBoxMenu>();
            _instance._canvasGroup.alpha = 0.0f;
            _instance._menuRoot = root;
            _instance._onHideComplete = callback;
            _instance.Init();
            Singleton<MenuCursor>.Instance.UnlockUserInput();
            return _instance;
        }

        public static void ClearPlaySound()
        {
            _playSoundIndex = -1;
        }
        
        protected void Init()
        {
            for (int i = 0; i < _elements.Length; i++)
            {
                var isPlay = (_playSoundIndex == i);
                _elements[i].Setup(i,isPlay);

                var flagId = Singleton<MasterManager>.Instance.Record.Find(_elements[i].ItemId).FlagId;
                // A flag below 1 leaves the row blank and unplayable.
                if (Singleton<GameManager>.Instance.GetIntegerFlag(flagId) < 1)
                {
                    _elements[i].ClearName();
                }
                else
                {
                    _elements[i].CompletedDelivery();
                    
                }
            }

            _textButtonIcon.text = UiUtils.GetButtonIconName(UiUtils.IconType.TYPE_B,false);
            // This flag is set on every open, not just the first.
            Singleton<GameManager>.Instance.SetTrueBoolFlag("SF_CHECKED_JUKEBOX_FIRST_TIME");
            MenuIn();
            
            // With a current target the cursor nests into the first row; otherwise it starts there
            // fresh. Both branches require at least one element.
            if (Singleton<MenuCursor>.Instance.Current)
            {
                Singleton<MenuCursor>.Instance.MoveInto(_elements[0].MenuCursorTarget);
            }
            else
            {
                Singleton<MenuCursor>.Instance.ResetCurrent(_elements[0].MenuCursorTarget);
            }
        }

        public override void MenuStart()
        {
            Singleton<MenuCursor>.Instance.SetAutoButtonSoundPlay(true);
        }

        public override void MenuEnd()
        {
        }

        /// <summary>
        /// Clears only the instance; _playSoundIndex is kept for the next open.
        /// </summary>
        protected override void OnDestroy()
        {
            if (_instance)
            {
                _instance = null;
            }
        }
        
        /// <summary>
        /// IsPlay is read before stopping, because StopBGM clears it. Example: with track 2
        /// playing, deciding 2 stops it and plays nothing; deciding 3 stops 2 and plays 3; deciding
        /// a locked row only stops 2.
        /// </summary>
        public void OnDecide_Common(JukeBoxMenuElement menuElement)
        {
            var isSound = menuElement.IsPlay;
            var p = GetIsPlayElement();

            if (p)
            {
                p.StopBGM();
                ClearPlaySound();
            }

            if (isSound == false && menuElement.CanPlay)
            {
                menuElement.PlayBGM();
                _playSoundIndex = menuElement.Index;
            }
        }

        public void OnCancel_Common()
        {
            StartCoroutine(HideMenu());
        }

        /// <summary>
        /// Returns the first playing element, or null when none plays.
        /// </summary>
        private JukeBoxMenuElement GetIsPlayElement()
        {
            JukeBoxMenuElement element = null;
            foreach (var e in _elements)
            {
                if (e.IsPlay)
                {
                    element = e;
                    break;
                }
            }
            return element;
        }
    }
}
