/*
 * Runs the main menu as a single reused instance with four tabs: Status, Map, Item and Data, which
 * the L and R buttons cycle through. Open locks player and cursor input, loads every submenu,
 * instantiates the prefab on first use and calls Init. Init shows the blur, then disables the game
 * camera and opens the Status tab. ChangeTab wraps the tab index, clears cursor history, animates
 * the old submenu out and opens the new one. Every submenu receives a close callback that starts
 * HideMenu, which closes the menus under _parent, animates out, invokes the caller's callback and
 * deactivates the object, so OnDisable runs its teardown.
 */
using Pritavex.Core;
using Rewired;
using Rewired.Integration.UnityUI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Pritavex.UI.MainMenu
{
    public class MainMenuRoot : MenuRoot
    {
        public enum MainMenuTab
        {
            Status,
            Map,
            Item,
            Data,
            Max
        }

        /// <summary>
        /// Created on the first Open and reactivated on later opens instead of being instantiated
        /// again.
        /// </summary>
        private static MainMenuRoot _instanceMainMenu;
        private const MainMenuTab _defaultStartTab = MainMenuTab.Status;

        [SerializeField] CanvasGroup _mainTabRoot;
        [SerializeField] List<Animator> _menuTabList;

        private MainMenuTab _currentMenuTab;
        private UnityAction _callback;

        [SerializeField] TextMeshProUGUI _textTabGuideLeft;
        [SerializeField] TextMeshProUGUI _textTabGuideRight;

        //メニューを開く前の初回1フレ目が描画されないデバイスにて
        // 不正にベースシーンが表示されてしまう問題に対応。
        // 最初の１回をプリロード中に軽くインスタンスをコールしておく。
        public static void PreLoad()
        {
            StatusMenu.Load();
            ItemMenu.Load();
            MapMenu.Load();
            DataMenu.Load();
            StatusHumanMenu.Load();
            StatusVehicleMenu.Load();

        }

        public static MenuRoot Open(UnityAction callback = null)
        {
            // Player control stays locked until OnDisable unlocks it. Cursor input is unlocked
            // again at the end of Open.
            Singleton<CamController>.Instance.LockPlayerControl();

            Singleton<MenuCursor>.Instance.LockUserInput();

            GameObject prefab = Resources.Load<GameObject>("Prefabs/Common/MainMenuRoot");
                      
            StatusMenu.Load();
            ItemMenu.Load();
            MapMenu.Load();
            DataMenu.Load();
            StatusHumanMenu.Load();
            StatusVehicleMenu.Load();


            if (_instanceMainMenu == null)
            {
                _instanceMainMenu = Instantiate(prefab).GetComponent<MainMenuRoot>();
            }

            _instanceMainMenu.gameObject.SetActive(true);
            // Every open starts fully transparent, and the callback is replaced, so only the
            // latest caller's callback runs on close.
            _instanceMainMenu._canvasGroup.alpha = 0.0f;
            _instanceMainMenu._callback = callback;
            _instanceMainMenu._closeKey = MenuDefines.OpenMainMenuKeyName;

            _instanceMainMenu.Init();

            Singleton<MenuCursor>.Instance.UnlockUserInput();

            return _instanceMainMenu;
        }

        protected override void Init()
        {
            _currentMenu = null;
            Singleton<MenuCursor>.Instance.ResetCurrent();

            _currentMenuTab = _defaultStartTab;

            //コントローラー表示
            _textTabGuideLeft.text = UiUtils.GetButtonIconName(UiUtils.IconType.TYPE_L);
            _textTabGuideRight.text = UiUtils.GetButtonIconName(UiUtils.IconType.TYPE_R);

            // The game camera is disabled only inside the blur callback, after the blur is ready.
            StartCoroutine(ShowBlur(() =>
            {
                Singleton<CamController>.Instance.Camera.enabled = false;

                _currentMenu = StatusMenu.Open(_parent, () => StartCoroutine(HideMenu()), true);
                _menuTabList[(int)_currentMenuTab].SetTrigger(MenuDefines.TabAnimationNameFocus);
                MenuIn();
            }));
        }

        protected override IEnumerator HideMenu()
        {
            // Cursor input is locked and cursor history is cleared before anything animates out,
            // so no input reaches menus that are closing.
            Singleton<MenuCursor>.Instance.LockUserInput();

            AkSoundEngine.PostEvent("MenuOut", Singleton<CamController>.Instance.Camera.gameObject);

            Singleton<MenuCursor>.Instance.DefocusHistoryAll();
            Singleton<MenuCursor>.Instance.ResetAnimationHistoryAll();
            Singleton<MenuCursor>.Instance.HistoryClearAll();

            // Each menu under _parent closes in turn before this root plays its own out animation.
            yield return (StartCoroutine(HideParentMenu()));  // 背面メニューを隠す
            yield return (StartCoroutine(MenuOut()));
            HideBlur();
            _callback?.Invoke();
            gameObject.SetActive(false);

            Singleton<MenuCursor>.Instance.UnlockUserInput();

            Singleton<CamController>.Instance.Camera.enabled = true;
        }

        private void NextTab()
        {
            AkSoundEngine.PostEvent("Play_Tab", Singleton<CamController>.Instance.Camera.gameObject);
            ChangeTab(true);
        }
        private void PrevTab()
        {
            AkSoundEngine.PostEvent("Play_Tab", Singleton<CamController>.Instance.Camera.gameObject);
            ChangeTab(false);
        }

        private void ChangeTab(bool isNext)
        {
            if (_currentMenu == null)
            {
                return;
            }
            // 次のタブ
            int index = isNext ? (int)(_currentMenuTab + 1) : (int)(_currentMenuTab - 1);
            if (index >= (int)(MainMenuTab.Max))
            {
                index = (int)MainMenuTab.Status;
            }
            if(index < 0)
            {
                index = (int)MainMenuTab.Data;
            }
            Singleton<MenuCursor>.Instance.DefocusHistoryAll();
            Singleton<MenuCursor>.Instance.ResetAnimationHistoryAll();
            Singleton<MenuCursor>.Instance.HistoryClearAll();

            // 現在のタブを閉じるアニメーション
            StartCoroutine(_currentMenu.MenuOut());
            Singleton<MenuCursor>.Instance.ResetCurrent();

            // This must run before _currentMenuTab is updated, because it defocuses the tab
            // animator at the old index.
            PlayTabAnimation((MainMenuTab)index);

            _currentMenuTab = (MainMenuTab)index;

            switch (_currentMenuTab)
            {
                case MainMenuTab.Status:
                    _currentMenu = StatusMenu.Open(_parent, () => StartCoroutine(HideMenu()), true);
                    break;
                case MainMenuTab.Item:
                    _currentMenu = ItemMenu.Open(_parent, () => StartCoroutine(HideMenu()));
                    break;
                case MainMenuTab.Map:
                    _currentMenu = MapMenu.Open(_parent, () => StartCoroutine(HideMenu()));
                    break;
                case MainMenuTab.Data:
                    _currentMenu = DataMenu.Open(_parent, () => StartCoroutine(HideMenu()));
                    break;
                default:
                    // It is reached only if the enum changes without this switch, since the wrap
                    // above keeps the index between 0 and 3.
                    throw new System.InvalidProgramException();
            }
        }

        private void PlayTabAnimation(MainMenuTab nextTab)
        {
            _menuTabList[(int)_currentMenuTab]?.SetTrigger(MenuDefines.TabAnimationNameDefocus);
            _menuTabList[(int)nextTab].SetTrigger(MenuDefines.TabAnimationNameFocus);
        }

        protected override void Update()
        {
            // The tab bar is hidden while any hide request is pending. This is checked again every
            // frame before base.Update.
            if(Singleton<UiTabManager>.Instance.HideRequestCount > 0)
            {
                _mainTabRoot.alpha = 0.0f;
            }
            else
            {
                _mainTabRoot.alpha = 1.0f;
            }

            base.Update();
        }

        protected void OnEnable()
        {
            //L+Rボタンが押されたときのリスナ設置
            Singleton<UiTabManager>.Instance.PushButtonDownLRInListener(PrevTab, NextTab);

            base.OnEnable();
        }

        protected void OnDisable()
        {
            //L+Rボタンが押されたときのリスナ削除
            Singleton<UiTabManager>.Instance.PopButtonDownLRInListenerForLast();

            // Deactivates every submenu, including the human and vehicle status menus that the
            // tabs open indirectly.
            StatusMenu.Deactivate();
            ItemMenu.Deactivate();
            MapMenu.Deactivate();
            DataMenu.Deactivate();
            StatusHumanMenu.Deactivate();
            StatusVehicleMenu.Deactivate();

            Singleton<CamController>.Instance.UnlockPlayerControl();

            base.OnDisable();
        }

        //背面のメニューを隠す
        private IEnumerator HideParentMenu()
        {
            foreach (Transform child in _parent.transform)
            {
                // Expects each child of _parent to carry a MenuBase. The children are closed one
                // after another, not in parallel.
                yield return StartCoroutine(child.gameObject.GetComponent<MenuBase>().Close());
            }
        }
    }
}
