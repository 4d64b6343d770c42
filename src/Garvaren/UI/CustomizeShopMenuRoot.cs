/*
 * Builds a small customize-shop command menu whose entries depend on two progress flags, then
 * opens the customize shop as an overlay in the chosen mode. MakeList fills _commandList and a
 * parallel list of menu parameters in the same order. Because of that, the row index the list
 * module reports back selects the matching command in DecideCallback. Each lifecycle override ends
 * by calling MenuManager.Instance.MenuSequenceNext to advance the menu sequence; MenuIn and
 * MenuOut do so only after their animation finishes. Cancel on the list closes this menu.
 */
using Dogs.Core;
using Garvaren.Core;
using System.Collections.Generic;
using UnityEngine;

namespace Garvaren.UI
{
    public class CustomizeShopMenuRoot : MenuSequenceBase
    {
        /// <summary>
        /// メニューリスト
        /// </summary>
        [SerializeField]
        private MenuListModule _customizeMenuList;

        /// <summary>
        /// メニューリストの配置位置データ
        /// </summary>
        [SerializeField]
        private MenuListPosition _menuListPosition;

        /// <summary>
        /// メニューの開閉アニメーション
        /// </summary>
        [SerializeField]
        private Animator _menuInOutAnimator;

        /// <summary>
        /// Commands the menu can offer; their position in _commandList, not their enum values,
        /// decides which row each one occupies.
        /// </summary>
        private enum CustomType
        {
            RELOT_ALL,
            RELOT_SLOT,
            RANKUP
        }

        /// <summary>
        /// Rebuilt by MakeList; index i holds the command shown on row i, which DecideCallback
        /// relies on to map a row id back to a command.
        /// </summary>
        private List<CustomType> _commandList = new List<CustomType>();

        /// <summary>
        /// メニュー内リストの作成
        /// </summary>
        public void MakeList()
        {
            List<MenuListModuleParameterBase> parameterList = new List<MenuListModuleParameterBase>();

            // リストのクリア
            _commandList.Clear();

            // 初期でリロットを開けるようにしておく
            _commandList.Add(CustomType.RELOT_ALL);

            // イベントによってリロットを開けれるようにする
            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_005") >= 1)
            {
                // Because rows are built from this list in order, leaving this entry out shifts
                // RANKUP up from row 2 to row 1.
                _commandList.Add(CustomType.RELOT_SLOT);
            }

            // ランクアップを開けれるようにする
            if (FlagManager.GetIntegerFlag("SF_EXTEND_FLAG_006") >= 1)
            {
                _commandList.Add(CustomType.RANKUP);
            }

            // Builds one parameter per command in the same order, all sharing DecideCallback and
            // OnCancel. Example: with flag 005 at 0 and flag 006 at 2 the rows are RELOT_ALL and
            // RANKUP, and picking row 1 opens the shop with "RANKUP".
            for (int i = 0; i < _commandList.Count; i++)
            {
                // メニュー型を作成する
                MenuListModuleParameterBase param = new MenuListModuleParameterBase();

                // 型の初期化
                // 名前を設定
                param.SetName(GetListName(_commandList[i]));
                // コールバックを設定
                param.decideCallback = DecideCallback;
                // キャンセルの時もcancel処理を設定
                param.cancelCallback = OnCancel;

                parameterList.Add(param);
            }

            // メニューの初期化
            _customizeMenuList.Initialize(parameterList, parameterList.Count, true);
        }

        /// <summary>
        /// カスタマイズメニューの表示
        /// </summary>
        /// <param name="id"></param>
        public void DecideCallback(int id)
        {
            string select;
            // id is the row index from the list module, so it must lie within _commandList as last
            // built by MakeList.
            switch (_commandList[id])
            {
                case CustomType.RELOT_ALL:
                    select = "RELOT";
                    break;
                case CustomType.RELOT_SLOT:
                    select = "SLOT";
                    break;
                case CustomType.RANKUP:
                    select = "RANKUP";
                    break;
                // Any other value falls back to the same mode string as RELOT_ALL.
                default:
                    select = "RELOT";
                    break;
            }
            // Opens the customize shop in overlay mode, passing the mode string chosen above as
            // its argument.
            MenuManager.Instance.MenuOpen(MenuManager.MenuID.CUSTOMIZE_SHOP, MenuManager.MenuOpenType.OVERRAY, select, null);
        }

        /// <summary>
        /// キャンセルを押した場合のコールバック
        /// </summary>
        /// <param name="id"></param>
        public void OnCancel(int id)
        {
            // Cancel on any row closes this menu; the row id is ignored.
            MenuClose();
        }

        public override void MenuInitualize()
        {
            // The list is rebuilt on every initialization, so flag changes made since the last
            // opening show up in the rows.
            MakeList();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuStartWait()
        {
        }

        public override void MenuStart()
        {
            _menuListPosition.ShowPosition1();

            // Shows the decide and back button guide with texts from the message master;
            // CloseButtonGuide in MenuFinish hides it again.
            MenuManager.Instance.OpenButtonGuide();
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
            MenuManager.Instance.UpdateButtonGuide();

            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuIn()
        {
            // Plays the open animation and advances the sequence only once WaitAnimation reports
            // that it has finished.
            _menuInOutAnimator.SetTrigger("MenuIn");
            StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
            {
                MenuManager.Instance.MenuSequenceNext(this);
            }));
        }

        public override void MenuUpdate()
        {
            // Forwards per-frame handling to the list module, which calls DecideCallback or
            // OnCancel with the current row index.
            _customizeMenuList.ModuleUpdate();
        }

        public override void MenuEnd()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuOut()
        {
            _menuInOutAnimator.SetTrigger("MenuOut");
            StartCoroutine(WaitAnimation(_menuInOutAnimator, () =>
            {
                MenuManager.Instance.MenuSequenceNext(this);
            }));
        }

        public override void MenuFinish()
        {
            MenuManager.Instance.CloseButtonGuide();
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        public override void ResumeMenuOverRay()
        {
            // Sets the same button guide as MenuStart, so it shows decide and back again when this
            // menu is resumed after an overlay.
            MenuManager.Instance.OpenButtonGuide();
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_A, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_DECIDE").Text);
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, (string)MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
            MenuManager.Instance.UpdateButtonGuide();
        }

        private string GetListName(CustomType type)
        {
            // Returned for any value outside the three commands; the real names are looked up in
            // the text master by key.
            string errorLog = "Error";
            switch (type)
            {
                default:
                    return errorLog;

                case CustomType.RELOT_ALL:
                    return UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_CMD_RELOT");

                case CustomType.RELOT_SLOT:
                    return UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_CMD_SLOT");

                case CustomType.RANKUP:
                    return UiUtils.GetTextMessageMaster("CUSTOMIZE_SHOP_CMD_RANKUP");
            }
        }
    }
}
