/*
 * Carries the data behind one item row in a list. It holds either an item entity or an id, rarity
 * and type triple. The two SetItem overloads each fill only their own fields and leave the other
 * fields unchanged, so which getters return data depends on the overload that was called.
 */
using Pritavex.Item;

namespace Pritavex.UI
{
    public class ListControllerParameterItem : ListControllerParameterBase
    {
        ItemEntityBase _itemEntity;
        private string _itemId;
        /// <summary>
        /// Stays at -1 until the id-based SetItem is called.
        /// </summary>
        int _rarity = -1;
        private ItemType _itemType;

        /// <summary>
        /// The values are set explicitly, so the numbers of existing members must not change if
        /// members are reordered or inserted.
        /// </summary>
        public enum ItemType
        {
            VehicleWeapon = 0,
            VehicleEngine = 1,
            VehicleChip = 2,
            HumanWeapon = 3,
            HumanProtector = 4,
            HumanOther = 5,
        }

        public string ItemId
        {
            get { return _itemId; }
        }
        public int Rarity
        {
            get { return _rarity; }
        }
        public ItemType Type
        {
            get { return _itemType; }
        }

        /// <summary>
        /// アイテム情報からのセット
        /// </summary>
        /// <param name="itemEntity"></param>
        public void SetItem(ItemEntityBase itemEntity)
        {
            _itemEntity = itemEntity;
        }
        /// <summary>
        /// アイテムIDとレア度からのセット
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="rarity"></param>
        /// <param name="type"></param>
        public void SetItem(string itemId, int rarity, ItemType type)
        {
            _itemId = itemId;
            _rarity = rarity;
            _itemType = type;
        }

        /// <summary>
        /// 商品の取得
        /// </summary>
        /// <returns></returns>
        public ItemEntityBase GetItem()
        {
            // Returns null if only the id-based SetItem was called.
            return _itemEntity;
        }

    }
}
