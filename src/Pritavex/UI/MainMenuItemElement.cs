/*
 * An item menu row that also remembers which item entity it shows, so that menu actions can read
 * it back.
 */
using UnityEngine;

namespace Pritavex.UI
{
    public class MainMenuItemElement : MainMenuElement
    {
        Item.ItemEntityBase _itemEntity;
        public Item.ItemEntityBase ItemEntity { get { return _itemEntity; } }
        public void SetItemEntity(Item.ItemEntityBase itemEntity)
        {
            _itemEntity = itemEntity;
        }

    }
}
