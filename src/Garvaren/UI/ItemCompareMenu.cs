/*
 * Shows two item descriptions side by side and picks, for each panel, which DogsItemDescription
 * overload to call depending on which side is null and whether the item types match. It also
 * switches between two arrow objects: each SetItems call first shows the disposable arrow, then
 * swaps back to the plain arrow when a circlet sits opposite an empty side or both sides are
 * circlets. The data comes either from a direct SetItems call or from an ItemCompareInfo passed as
 * startup data and applied in MenuStart. Every lifecycle hook except MenuStartWait and MenuUpdate
 * immediately asks MenuManager to advance the sequence.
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
    /// アイテム比較メニュー
    /// </summary>
    public class ItemCompareMenu : MenuSequenceBase
    {
        /// <summary>
        /// メニュー情報
        /// </summary>
        public class ItemCompareInfo
        {
            /// <summary>
            /// The constructor takes left before right, the reverse of this field order, so
            /// positional callers must pass left first.
            /// </summary>
            public Dogs.Item.ItemEntity rightItem;
            public Dogs.Item.ItemEntity leftItem;
            public bool descriptionVisible;
            public ItemCompareInfo(Dogs.Item.ItemEntity leftItem, Dogs.Item.ItemEntity rightItem, bool descriptionVisible)
            {
                this.rightItem = rightItem;
                this.leftItem = leftItem;
                this.descriptionVisible = descriptionVisible;
            }
        }

        // 右アイテム
        [SerializeField] DogsItemDescription rightDescription;
        // 左アイテム
        [SerializeField] DogsItemDescription leftDscription;

        // 矢印
        [SerializeField] GameObject _arrow;
        
        // 矢印 (装着解除)
        [SerializeField] GameObject _arrow_disposable;

        // 小スケール比率
        const float smallScaleRate = 0.8f;
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize()
        {
            // Shows the plain arrow; the next SetItems call overrides this and starts again from
            // the disposable arrow.
            _arrow.SetActive(true);
            _arrow_disposable.SetActive(false);
        }

        /// <summary>
        /// アイテム情報セット
        /// </summary>
        /// <param name="leftItem">左アイテム</param>
        /// <param name="rightItem">右アイテム</param>
        public void SetItems(Dogs.Item.ItemEntity leftItem, Dogs.Item.ItemEntity rightItem, bool descriptionVisible = false)
        {
            // Default arrow state for every call; the branches below only ever switch back to the
            // plain arrow.
            _arrow.SetActive(false);
            _arrow_disposable.SetActive(true);

            // 左右アイテムがnull
            if (leftItem == null && rightItem == null)
            {
                // Both panels receive null through the same two-argument overload used for a lone
                // item.
                leftDscription.SetItemDescription(leftItem, descriptionVisible);
                rightDescription.SetItemDescription(rightItem, descriptionVisible);
            }
            else
            {
                // 左アイテムがnull
                if (leftItem == null)
                {
                    // 頭盔の場合はnullを渡す仕様
                    if (rightItem.ItemType == ItemType.CIRCLET)
                    {
                        _arrow.SetActive(true);
                        _arrow_disposable.SetActive(false);
                    }

                    // The empty left panel is given the right item's type, and the right panel is
                    // compared against the null left item.
                    leftDscription.SetItemDescription(leftItem, rightItem.ItemType, descriptionVisible);
                    rightDescription.SetItemDescription(rightItem, leftItem, descriptionVisible);
                }
                // 右アイテムがnull
                else if (rightItem == null)
                {
                    // 頭盔の場合はnullを渡す仕様
                    if (leftItem.ItemType == ItemType.CIRCLET)
                    {
                        _arrow.SetActive(true);
                        _arrow_disposable.SetActive(false);
                    }

                    leftDscription.SetItemDescription(leftItem, descriptionVisible);
                    // The empty right panel gets the left item both as its comparison target and
                    // as the source of its type.
                    rightDescription.SetItemDescription(rightItem, leftItem, leftItem.ItemType, descriptionVisible);
                }
                else
                {
                    // 左右アイテム共に頭盔の場合、矢印表示
                    if (leftItem.ItemType == ItemType.CIRCLET && rightItem.ItemType == ItemType.CIRCLET)
                    {
                        _arrow.SetActive(true);
                        _arrow_disposable.SetActive(false);
                    }

                    leftDscription.SetItemDescription(leftItem, descriptionVisible);

                    // A comparison is drawn only for items of the same type; for example a weapon
                    // on the left and an armor piece on the right leaves the right panel shown
                    // without a comparison.
                    if (leftItem.ItemType == rightItem.ItemType)
                    {
                        rightDescription.SetItemDescription(rightItem, leftItem, descriptionVisible);
                    }
                    else
                    {
                        rightDescription.SetItemDescription(rightItem, descriptionVisible);
                    }
                }
            }
        }

        /// <summary>
        /// アイテム情報セット
        /// </summary>
        /// <param name="itemInfo">メニュー情報</param>
        public void SetItems(ItemCompareInfo itemInfo)
        {
            // Forwards the packed fields unchanged, including the description flag.
            SetItems(itemInfo.leftItem, itemInfo.rightItem, itemInfo.descriptionVisible);
        }

        /// <summary>
        /// メニュー終了
        /// </summary>
        public void Close()
        {
            // Ends the menu through the base class; this is the public way to close it, since
            // MenuUpdate reads no input.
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
            // Startup data of any other type leaves both panels with whatever they showed last.
            var info = _startUpData as ItemCompareInfo;
            if (info != null)
            {
                SetItems(info);
            }

            // The sequence advances whether or not startup data was applied.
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
