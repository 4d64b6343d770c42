/*
 * One row of the shop menu, holding the item it shows, its price and the owned count read from
 * GameManager. The category sets the item first, then calls RefreshCount, RefreshEquip and
 * SetPrice, which all work from that item. The text arrays let the same value appear on several
 * labels. HideAll resets the visible parts of the row but leaves the stored item, price and count
 * as they were.
 */
using Pritavex.Core;
using Pritavex.Item;
using static Pritavex.Character.HumanEntity;
using TMPro;
using UnityEngine;
using static Pritavex.Character.VehicleEntity;

namespace Pritavex.UI
{
    public class MenuShopElement : MainMenuElement
    {
        [Header("MenuShopElement")]
        [SerializeField] protected TextMeshProUGUI[] _textPrice;          // 金額
        private ItemEntityBase _itemEntity;                      // アイテムのエンティティー
        private int _price;                                      // 値段
        [SerializeField] protected TextMeshProUGUI[] _textCount;          // 所持数
        /// <summary>
        /// Owned count as last read by RefreshCount, exposed through Count.
        /// </summary>
        private int _shopCount;                                  // "Shop"クラスが保持している数

        /// <summary>
        /// アイテムのエンティティー
        /// </summary>
        public ItemEntityBase ItemEntity { get { return _itemEntity; } }

        /// <summary>
        /// 値段
        /// </summary>
        public int Price { get { return _price; } }

        /// <summary>
        /// "Shop"クラスが保持している数
        /// </summary>
        public int Count { get { return _shopCount; } }

        /// <summary>
        /// アイテムのエンティティーをセットする
        /// </summary>
        /// <param name="itemEntity"></param>
        public void SetItemEntity(ItemEntityBase itemEntity)
        {
            _itemEntity = itemEntity;
        }

        /// <summary>
        /// 値段を設定する
        /// </summary>
        /// <param name="price"></param>
        public void SetPrice(int price)
        {
            // Stores the price and writes it to each price label; visibility is controlled
            // separately by ShowPrice and HidePrice.
            _price = price;
            foreach (var textPrice in _textPrice)
            {
                textPrice.text = _price.ToString();
            }
        }

        /// <summary>
        /// 所持数を更新する
        /// </summary>
        public void RefreshCount()
        {
            // Needs ItemEntity to be set. With no count labels the method does nothing, so
            // _shopCount keeps its previous value.
            if (_textCount.Length > 0)
            {
                // 所持数を取得する
                _shopCount = (int)(Singleton<GameManager>.Instance.HasItem(ItemEntity.ItemId) ? Singleton<GameManager>.Instance.GetItemCount(ItemEntity.ItemId) : 0f);
                // The count is 0 when the item is not held. The conditional makes the value a
                // float, so _shopCount truncates it to an int while each label shows the float's
                // own text.
                foreach (var textCount in _textCount)
                {
                    textCount.text = (Singleton<GameManager>.Instance.HasItem(ItemEntity.ItemId) ? Singleton<GameManager>.Instance.GetItemCount(ItemEntity.ItemId) : 0f).ToString();
                }
            }

        }

        /// <summary>
        /// 装備中かどうかを更新する
        /// </summary>
        /// <returns>true:装備中, false:未装備</returns>
        public bool RefreshEquip()
        {
            // Returns whether the shown item is equipped, and switches the equipped mark to match.
            bool w_equipFlg = false;

            // 非消費アイテム
            if (ItemEntity is ItemHumanWeaponEntity
             || ItemEntity is ItemHumanProtectorEntity
             )
            {
                // For human weapons and protectors, every inventory entry with the same ItemId is
                // checked, so the mark shows if any copy has an owner.
                var items = Singleton<GameManager>.Instance.GetInventoryItems(ItemEntity.ItemId);

                if (items.Count > 0)
                {
                    foreach (var item in items)
                    {
                        if (item is ItemHumanWeaponEntity)
                        {
                            Character.HumanEntity human_entity = ((IHumanOwnership)(ItemHumanWeaponEntity)item).GetOwner();
                            if (human_entity != null)
                            {
                                w_equipFlg = true;
                            }
                        }
                        else if (item is ItemHumanProtectorEntity)
                        {
                            Character.HumanEntity human_entity = ((IHumanOwnership)(ItemHumanProtectorEntity)item).GetOwner();
                            if (human_entity != null)
                            {
                                w_equipFlg = true;
                            }
                        }
                    }
                }
            }
            else if (ItemEntity is ItemVehicleWeaponEntity
                  || ItemEntity is ItemVehicleEngineEntity
                  || ItemEntity is ItemVehicleTraitChipEntity)
            {
                // どれか一種の車両装備
                if (ItemEntity is ItemVehicleWeaponEntity)
                {
                    // Vehicle weapons, engines and trait chips check only this entity's own owner.
                    Character.VehicleEntity ve = ((IVehicleOwnership)(ItemVehicleWeaponEntity)ItemEntity).GetOwner();
                    if (ve != null)
                    {
                        w_equipFlg = true;
                    }
                }
                else if (ItemEntity is ItemVehicleEngineEntity)
                {
                    Character.VehicleEntity ve = ((IVehicleOwnership)(ItemVehicleEngineEntity)ItemEntity).GetOwner();
                    if (ve != null)
                    {
                        w_equipFlg = true;
                    }
                }
                else if (ItemEntity is ItemVehicleTraitChipEntity)
                {
                    Character.VehicleEntity ve = ((IVehicleOwnership)(ItemVehicleTraitChipEntity)ItemEntity).GetOwner();
                    if (ve != null)
                    {
                        w_equipFlg = true;
                    }
                }
            }

            if (w_equipFlg)
            {
                _equip.SetActive(true);
            }
            else
            {
                _equip.SetActive(false);
            }

            // Any other item type leaves the flag false and the mark hidden.
            return w_equipFlg;
        }

        /// <summary>
        /// 値段を非表示にする
        /// </summary>
        public void HidePrice() 
        {
            // Hides the price labels by deactivating them; ShowPrice reactivates them.
            foreach (var textPrice in _textPrice)
            {
                textPrice.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 値段を表示する
        /// </summary>
        public void ShowPrice()
        {
            foreach (var textPrice in _textPrice)
            {
                textPrice.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// カウントを非表示にする
        /// </summary>
        public override void HideCount()
        {
            // Unlike HidePrice, this empties the count labels instead of deactivating them.
            if (_textCount.Length > 0)
            {
                foreach (var textCount in _textCount)
                {
                    textCount.text = "";
                }
            }            
        }

        /// <summary>
        /// 全てを非表示にする
        /// </summary>
        public override void HideAll()
        {
            // Clears the name, count, icon, price and equipped mark.
            SetName("");
            HideCount();
            HideIcon();
            HidePrice();
            SetEquip(false);
        }
    }
}
