/*
 * Description panel for disposable items, built on the equipment description base. SetTitle blanks
 * the equipment-only parts: mod, rarity, dog type icon and the mod efficiency plate. A master
 * param or an item entity supplies the name and description, and a null input shows the
 * COMMON_NONE message with the description hidden.
 */
using Dogs.Core;
using Dogs.Item;
using Dogs.Master;

namespace Garvaren.UI
{
    public class DisposableItemDescription: EquipItemDescriptionBase
    {
        protected override void SetTitle()
        {
            // Null mod, rarity -1 and DogType.NONE clear the equipment-only fields for a
            // disposable item.
            SetMod(null, 0);
            SetRarity(-1);
            SetDogTypeIcon(DogType.NONE);
            _modEfficientPlate.SetActive(false);
        }

        public override void SetItemDescription(MmItem.Param param, bool descriptionVisible = true)
        {
            if (param == null)
            {
                SetName(UiUtils.GetTextMessageMaster("COMMON_NONE"), 0);
                SetDescriptionText(string.Empty);
                SetDescriptionVisible(false);
                return;
            }
            
            SetName(param.PublicName, 0);
            SetDescriptionText(param.Description);
            // The description is made visible whenever an item is given, whatever value
            // descriptionVisible has.
            SetDescriptionVisible(true);
        }

        public override void SetItemDescription(ItemEntity item, bool descriptionVisible = true)
        {
            if (item == null)
            {
                SetName(UiUtils.GetTextMessageMaster("COMMON_NONE"), 0);
                SetDescriptionText(string.Empty);
                SetDescriptionVisible(false);
                return;
            }

            SetName(item.PublicName, 0);
            SetDescriptionText(item.Description);
            SetDescriptionVisible(true);
        }

        public override void SetItemDescription(ItemEntity item, ItemEntity preveiousItem, bool descriptionVisible = true)
        {
            // The previous item is not compared, so this overload shows only the new item.
            SetItemDescription(item,descriptionVisible);
        }
    }
}
