/*
 * Hosts two comparison layouts under one menu. The two-panel path shows its root and hands the
 * items to an embedded ItemCompareMenu. The three-panel path compares three weapons against a
 * single main weapon and can also show a background. MenuStart chooses the path from the type of
 * the startup data, then opens a button guide with a back prompt before advancing the sequence;
 * the remaining hooks, apart from the empty MenuStartWait and MenuUpdate, only advance it.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Garvaren.Sound;
using Dogs.Master;
using Dogs.Core;
using Garvaren.Core;

namespace Garvaren.UI
{
    /// <summary>
    /// 武器比較メニュー
    /// </summary>
    public class ItemCompareMenuThreeToOne : MenuSequenceBase
    {
        /// <summary>
        /// メニュー情報
        /// </summary>
        public class ItemCompareInfoThreeToOne
        {
            public Dogs.Item.ItemEntity leftWeapon;
            public Dogs.Item.ItemEntity centerWeapon;
            public Dogs.Item.ItemEntity rightWeapon;
            public Dogs.Item.ItemEntity mainCompareWeapon;
            public bool bgVisible;

            /// <summary>
            /// The first parameter fills leftWeapon. bgVisible defaults to false, which keeps the
            /// background hidden.
            /// </summary>
            public ItemCompareInfoThreeToOne(Dogs.Item.ItemEntity leftWeaopn, Dogs.Item.ItemEntity centerWeapon,
                Dogs.Item.ItemEntity rightWeapon, Dogs.Item.ItemEntity mainCompareWeapon, bool bgVisible = false)
            {
                this.leftWeapon = leftWeaopn;
                this.centerWeapon = centerWeapon;
                this.rightWeapon = rightWeapon;
                this.mainCompareWeapon = mainCompareWeapon;
                this.bgVisible = bgVisible;
            }
        }

        /// <summary>
        /// The three side panels and the main panel are each bound to one weapon slot.
        /// </summary>
        [SerializeField] DogsItemDescription _leftWeaponDescription;
        [SerializeField] DogsItemDescription _centerWeaponDescription;
        [SerializeField] DogsItemDescription _rightWeaponDescription;
        [SerializeField] DogsItemDescription _mainCompareWeaponDescription;
        /// <summary>
        /// The embedded two-panel menu does the actual work for the two-item path.
        /// </summary>
        [SerializeField] ItemCompareMenu _itemCompareMenu;

        [SerializeField] GameObject _bgRoot;
        [SerializeField] GameObject _twoPanelRoot;
        [SerializeField] GameObject _threePanelRoot;

        /// <summary>
        /// アイテム情報セット
        /// </summary>
        /// <param name="itemInfo">アイテム比較メニューの情報</param>
        public void SetItems(ItemCompareMenu.ItemCompareInfo itemInfo)
        {
            SetItems(itemInfo.leftItem, itemInfo.rightItem, itemInfo.descriptionVisible);
        }
        /// <summary>
        /// アイテム情報セット
        /// </summary>
        /// <param name="leftItem">左アイテム</param>
        /// <param name="rightItem">右アイテム</param>
        /// <param name="descriptionVisible">説明文の表示/非表示</param>
        public void SetItems(Dogs.Item.ItemEntity leftItem, Dogs.Item.ItemEntity rightItem, bool descriptionVisible = false)
        {
            // Only one layout root is active at a time; _bgRoot is left untouched on this path and
            // keeps its last state.
            _twoPanelRoot.SetActive(true);
            _threePanelRoot.SetActive(false);

            // The arrow and null-handling rules of ItemCompareMenu.SetItems apply unchanged here.
            _itemCompareMenu.SetItems(leftItem, rightItem, descriptionVisible);
        }

        /// <summary>
        /// 武器情報セット
        /// </summary>
        /// <param name="itemInfo">武器比較メニューの情報</param>
        public void SetItems(ItemCompareInfoThreeToOne itemInfo)
        {
            SetItems(itemInfo.leftWeapon, itemInfo.centerWeapon, itemInfo.rightWeapon, itemInfo.mainCompareWeapon, itemInfo.bgVisible);
        }

        /// <summary>
        /// アイテム情報セット
        /// </summary>
        /// <param name="leftWeapon">左アイテム</param>
        /// <param name="centerWeapon">中央アイテム</param>
        /// <param name="rightWeapon">右アイテム</param>
        /// <param name="mainCompareItem">右側にメインに表示されるアイテム</param>
        /// <param name="bgVisible">backgroundの表示/非表示</param>
        public void SetItems(Dogs.Item.ItemEntity leftWeapon, Dogs.Item.ItemEntity centerWeapon, Dogs.Item.ItemEntity rightWeapon, Dogs.Item.ItemEntity mainCompareItem, bool bgVisible = false)
        {
            // Switches to the three-panel layout and sets the background directly from the flag.
            _twoPanelRoot.SetActive(false);
            _threePanelRoot.SetActive(true);
            _bgRoot.SetActive(bgVisible);           

            // Each side weapon is compared against the main weapon with its description always
            // visible, so a null main weapon is passed on as the comparison target for all three.
            _leftWeaponDescription.SetItemDescription(leftWeapon, mainCompareItem, true);
            _centerWeaponDescription.SetItemDescription(centerWeapon, mainCompareItem, true);
            _rightWeaponDescription.SetItemDescription(rightWeapon, mainCompareItem, true);

            // The main weapon panel is shown on its own, without a comparison target.
            _mainCompareWeaponDescription.SetItemDescription(mainCompareItem, true);
        }

        /// <summary>
        /// メニュー終了
        /// </summary>
        public void Close()
        {
            MenuClose();
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public override void MenuInitualize()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// スタート前
        /// </summary>
        public override void MenuStartWait()
        {

        }

        /// <summary>
        /// メニュー開始
        /// </summary>
        public override void MenuStart()
        {
            // The two info classes are unrelated, so at most one cast succeeds; with neither type,
            // the panels keep their previous content.
            var infoTwo = _startUpData as ItemCompareMenu.ItemCompareInfo;
            var infoThree = _startUpData as ItemCompareInfoThreeToOne;
            if (infoTwo != null)
            {
                SetItems(infoTwo);
            }
            else if (infoThree != null)
            {
                SetItems(infoThree);
            }

            MenuManager.Instance.OpenButtonGuide();
            // The back prompt is bound to the B-type icon, and its label is looked up by message
            // key in the master text table.
            MenuManager.Instance.SetButtonGuide(ButtonGuideMenu.ButtonIconType.TYPE_B, MasterManager.MessageTexts.Find("COMMON_BUTTON_BACK").Text);
            MenuManager.Instance.UpdateButtonGuide();
            // Advances only after the guide is updated, so the guide is set before the menu moves
            // past its start step.
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニューイン演出
        /// </summary>
        public override void MenuIn()
        {

            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニュー更新
        /// </summary>
        public override void MenuUpdate()
        {

        }

        /// <summary>
        /// メニュー終了
        /// </summary>
        public override void MenuEnd()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニューアウト演出
        /// </summary>
        public override void MenuOut()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニュー終了
        /// </summary>
        public override void MenuFinish()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

        /// <summary>
        /// メニュー破棄
        /// </summary>
        public override void MenuDestroy()
        {
            MenuManager.Instance.MenuSequenceNext(this);
        }

    }
}
