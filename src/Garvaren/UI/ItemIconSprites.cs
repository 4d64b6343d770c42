/*
 * Stores the item-category icon sprites as a ScriptableObject asset and picks one sprite for a
 * given item. Both GetItemSprite(ItemEntity) and GetItemIcon(MmItem.Param) take the item type,
 * weapon category and item id from their argument and pass them to the three-argument
 * GetItemSprite. That method checks the item id first, then the item type, and for weapons the
 * category. A null item, an unmatched weapon category or an unlisted item type gives null, so
 * callers must handle a missing sprite.
 */
using UnityEngine;
using Dogs.Master;
using Dogs.Item;

namespace Garvaren.UI
{
    /// <summary>
    /// The asset is made from the editor's create menu, and each sprite is assigned in the
    /// inspector; a field left empty makes its property return null.
    /// </summary>
    [CreateAssetMenu(menuName = "UI/ItemIconSprites")]
    public class ItemIconSprites : ScriptableObject
    {
        /// <summary>
        /// アクセサリ
        /// </summary>
        [SerializeField]
        Sprite _accessory;

        /// <summary>
        /// 防護服
        /// </summary>
        [SerializeField]
        Sprite _protector;

        /// <summary>
        /// キャノン
        /// </summary>
        [SerializeField]
        Sprite _cannon;

        /// <summary>
        /// 首輪
        /// </summary>
        [SerializeField]
        Sprite _collar;

        /// <summary>
        /// 消費・その他
        /// </summary>
        [SerializeField]
        Sprite _disposable;

        /// <summary>
        /// イベントアイテム
        /// </summary>
        [SerializeField]
        Sprite _eventItem;

        /// <summary>
        /// マシンガン
        /// </summary>
        [SerializeField]
        Sprite _machinegun;

        /// <summary>
        /// 所持金
        /// </summary>
        [SerializeField]
        Sprite _money;

        /// <summary>
        /// SE
        /// </summary>
        [SerializeField]
        Sprite _se;

        /// <summary>
        /// ID
        /// </summary>
        [SerializeField]
        Sprite _dogTag;
        /// <summary>
        /// Compared by exact string equality in GetItemSprite; an item with this id gets the DogTag
        /// sprite whatever its item type or category.
        /// </summary>
        const string _dogTagId = "DOID_EXTEND_ITEM_025";

        /// <summary>
        /// アクセサリ
        /// </summary>
        public Sprite Accessory
        {
            get
            {
                return _accessory;
            }
        }
        /// <summary>
        /// 防護服
        /// </summary>
        public Sprite Protector
        {
            get
            {
                return _protector;
            }
        }

        /// <summary>
        /// キャノン
        /// </summary>
        public Sprite Cannon
        {
            get
            {
                return _cannon;
            }
        }

        /// <summary>
        /// 首輪
        /// </summary>
        public Sprite Collar
        {
            get
            {
                return _collar;
            }
        }

        /// <summary>
        /// 消費・その他
        /// </summary>
        public Sprite Disposable
        {
            get
            {
                return _disposable;
            }
        }

        /// <summary>
        /// イベントアイテム
        /// </summary>
        public Sprite EventItem
        {
            get
            {
                return _eventItem;
            }
        }

        /// <summary>
        /// マシンガン
        /// </summary>
        public Sprite Machinegun
        {
            get
            {
                return _machinegun;
            }
        }

        /// <summary>
        /// 所持金
        /// </summary>
        public Sprite Money
        {
            get
            {
                return _money;
            }
        }


        /// <summary>
        /// SE
        /// </summary>
        public Sprite SE
        {
            get
            {
                return _se;
            }
        }

        /// <summary>
        /// ドッグ・タグ
        /// </summary>
        public Sprite DogTag
        {
            get
            {
                return _dogTag;
            }
        }

        /// <summary>
        /// A null entity returns null without calling the overload; otherwise the entity's type,
        /// category and id are forwarded unchanged.
        /// </summary>
        public Sprite GetItemSprite(ItemEntity item)
        {
            if (item == null)
            {
                return null;
            }

            return GetItemSprite(item.ItemType, item.Categoly, item.ItemId);
        }

        /// <summary>
        /// The category defaults to NOT_WEAPON, so GetItemSprite(ItemType.WEAPON) with no category
        /// falls through to the null branch; the id defaults to null, which never matches the dog
        /// tag id.
        /// </summary>
        public Sprite GetItemSprite(Dogs.Master.ItemType itemType
            , WeaponCategoly category = Dogs.Master.WeaponCategoly.NOT_WEAPON
            , string itemId = null)
        {
            // ItemId指定の物から
            if (itemId == _dogTagId)
            {
                return DogTag;
            }

            // The id check above runs before this switch, so the dog tag id wins over any item
            // type.
            switch (itemType)
            {
                case Dogs.Master.ItemType.WEAPON:
                    // Only the CANNON, MACHINEGUN and SE categories have weapon sprites; any other
                    // category, NOT_WEAPON included, returns null.
                    if (category == WeaponCategoly.CANNON)
                    {
                        return Cannon;
                    }
                    else if (category == WeaponCategoly.MACHINEGUN)
                    {
                        return Machinegun;
                    }
                    else if (category == WeaponCategoly.SE)
                    {
                        return SE;
                    }
                    else
                    {
                        return null;
                    }

                case Dogs.Master.ItemType.PROTECTOR:
                    return Protector;

                case Dogs.Master.ItemType.COLLAR:
                    return Collar;

                case Dogs.Master.ItemType.ACCESSORY:
                    return Accessory;

                // DISPOSABLE and OTHER share one sprite.
                case Dogs.Master.ItemType.DISPOSABLE:
                case Dogs.Master.ItemType.OTHER:
                    return Disposable;

                case Dogs.Master.ItemType.EVENT:
                    return EventItem;

                case Dogs.Master.ItemType.MONEY:
                    return Money;

                // Any item type not listed above returns null, the same result as an unmatched
                // weapon category.
                default:
                    // 到達するはずない
                    return null;
            }
        }

        /// <summary>
        /// どのアイテムのアイコンかを返す
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public Sprite GetItemIcon(Dogs.Master.MmItem.Param item)
        {
            // Same null guard and forwarding as the ItemEntity overload, so a master-data row and
            // an inventory entity with the same type, category and id get the same sprite.
            if (item == null)
            {
                return null;
            }

            return GetItemSprite(item.ItemType, item.Categoly, item.ItemId);
        }
    }
}
