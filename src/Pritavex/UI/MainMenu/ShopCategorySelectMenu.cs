/*
 * Opens a shop menu where the player picks a category, vehicle or human, for buying or selling.
 * The static Open loads the prefab under the given root, stores the mode and the callback for when
 * the menu hides, and runs Init. Init sets the button guide, shows the buy or sell visuals, plays
 * the in animation and places the cursor. Picking a category plays the out animation and opens
 * ShopMenu, whose completion plays the in animation again; cancel hides the menu.
 */
using Pritavex.Core;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI.MainMenu
{
    public class ShopCategorySelectMenu : MenuBase
    {
        private static ShopCategorySelectMenu _instance;
        [SerializeField]
        private MenuCursorTarget _defaultCursorTarget;
        [SerializeField]
        private ButtonGuide _buttonGuide;
        [SerializeField]
        private GameObject _buyIconObj;
        [SerializeField]
        private GameObject _buyTextObj;
        [SerializeField]
        private GameObject _sellIconObj;
        [SerializeField]
        private GameObject _sellTextObj;
        private bool _isSell;
        /// <summary>Button guide slots by the button they show.</summary>
        private static class Type
        {
            /// <summary>
            /// Maps each guide slot to the element type used as its index in the button guide.
            /// </summary>
            public const int CONTROL = (int)UiUtils.ElementType.TYPE_B, DOT = (int)UiUtils.ElementType.TYPE_A,
                RIGHT_BUMPE = (int)UiUtils.ElementType.TYPE_R1, LEFT_BUMPE = (int)UiUtils.ElementType.TYPE_L1,
                RIGHT_TRIGGER = (int)UiUtils.ElementType.TYPE_R2, LEFT_TRIGGER = (int)UiUtils.ElementType.TYPE_L2;
        }

        /// <summary>
        /// メニューを開く
        /// </summary>
        /// <param name="root">保持するメニューの子の場所</param>
        /// <param name="isSell">売却かどうか</param>
        /// <param name="callback">コールバック</param>
        public static ShopCategorySelectMenu Open(Transform root, bool isSell, UnityAction callback)
        {
            //カーソル操作の禁止
            MenuCursor.Instance.LockUserInput();

            // Each call instantiates a new copy and overwrites the static reference to the
            // previous one.
            _instance = Instantiate(Resources.Load<GameObject>("Prefabs/Shop/Prefabs/ShopSelect2"), root).GetComponent<ShopCategorySelectMenu>();
            _instance._canvasGroup.alpha = 0;
            // These fields are set on the new instance before Init runs, because Init reads the
            // sell flag.
            _instance._menuRoot = root;
            _instance._isSell = isSell;

            _instance._onHideComplete = callback;
            _instance.Init();

            //カーソル操作の許可
            MenuCursor.Instance.UnlockUserInput();

            return _instance;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void Init()
        {
            SetButtonGuide();

            // エフェクトの切り替え
            _buyIconObj.SetActive(!_isSell);
            // Buy and sell visuals are set to opposite states, so exactly one pair shows.
            _buyTextObj.SetActive(!_isSell);
            _sellIconObj.SetActive(_isSell);
            _sellTextObj.SetActive(_isSell);

            MenuIn();

            // When a cursor target is already current, the cursor moves into the default target;
            // otherwise the cursor is reset to start there.
            if (MenuCursor.Instance.Current)
            {
                MenuCursor.Instance.MoveInto(_defaultCursorTarget);
            }
            else
            {
                MenuCursor.Instance.ResetCurrent(_defaultCursorTarget);
            }
        }

        //メニューが最前面に移行時の関数
        public override void MenuStart()
        {
            // Turns on automatic cursor button sounds each time this menu becomes the frontmost
            // one.
            MenuCursor.Instance.SetAutoButtonSoundPlay(true);
        }

        public override void MenuEnd()
        {
        }

        //オブジェクト破棄時に呼ばれる関数
        protected override void OnDestroy()
        {
            // Clears the shared static reference so it no longer points to a destroyed menu.
            if (_instance)
            {
                _instance = null;
            }
        }

        /// <summary>
        ///  乗物ショップを開く
        /// </summary>
        public void OnDecide_Vehicle()
        {
            StartCoroutine(MenuOut(null));
            // The out animation and the shop opening start in the same frame; the shop's
            // completion callback ignores its result and only plays this menu's in animation
            // again.
            ShopMenu.Open(_menuRoot, _isSell? ShopMenu.Type.Sell: ShopMenu.Type.Buy, ShopMenu.Category.Vehicle, "DEFAULT_SHOP_ID", (ret) =>
            {
                MenuIn();
            });
        }

        /// <summary>
        ///  人間のショップを開く
        /// </summary>
        public void OnDecide_Human()
        {
            StartCoroutine(MenuOut(null));
            ShopMenu.Open(_menuRoot, _isSell ? ShopMenu.Type.Sell : ShopMenu.Type.Buy, ShopMenu.Category.Human, "DEFAULT_SHOP_ID", (ret) =>
            {
                MenuIn();
            });
        }

        public void OnCancel_Common()
        {
            StartCoroutine(HideMenu());
        }

        #region Private

        /// <summary>
        /// ボタンガイドのセット
        /// </summary>
        private void SetButtonGuide()
        {
            // Only the two face-button entries are shown with their messages; the bumper and
            // trigger slots are hidden with empty text.
            _buttonGuide.InitializeElement(Type.CONTROL, true, TextUtils.GetMessage("ui_000_00_0087"), UiUtils.IconType.TYPE_B, false, false);
            _buttonGuide.InitializeElement(Type.DOT, true, TextUtils.GetMessage("ui_000_00_0086"), UiUtils.IconType.TYPE_A, false, false);
            _buttonGuide.InitializeElement(Type.RIGHT_TRIGGER, false, "", "", false);
            _buttonGuide.InitializeElement(Type.LEFT_TRIGGER, false, "", "", false);
            _buttonGuide.InitializeElement(Type.RIGHT_BUMPE, false, "", "", false);
            _buttonGuide.InitializeElement(Type.LEFT_BUMPE, false, "", "", false);
        }

        #endregion
    }
}
