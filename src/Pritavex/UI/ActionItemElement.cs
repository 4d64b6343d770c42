/*
 * Menu element that holds an item entity: SetItemEntity stores it and the read-only ItemEntity
 * property returns it, which is null until something is set.
 */
using Pritavex.Item;

namespace Pritavex.UI
{
    public class ActionItemElement : ActionMenuElement
    {
        private ItemEntityBase _itemEntity;
        public ItemEntityBase ItemEntity
        {
            get
            {
                return this._itemEntity;
            }
        }
        public void SetItemEntity (ItemEntityBase itemEntity) {
            this._itemEntity = itemEntity;
        }
    }
}
