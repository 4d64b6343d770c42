/*
 * One disposable item slot in the HUD, made of an icon, count, name, no-equip text and a disable
 * overlay with a reason line. Initialize loads the HP-full message once and resets the slot to
 * empty. SetItem then fills the slot from the item master by id.
 */
using Dogs.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    public class DisposableItemPlate : MonoBehaviour
    {
        [SerializeField]
        private Image _itemIcon;

        [SerializeField]
        private TextMeshProUGUI _itemCount;
        
        [SerializeField]
        private TextMeshProUGUI _itemName;

        [SerializeField]
        private GameObject _noEquipText;

        [SerializeField]
        private Image _disableItem;

        [SerializeField]
        private MenuText _disableReasonText;

        private const string emptyText = "";
        /// <summary>
        /// Loaded in Initialize, which must run before SetItem is given a stocked item, or the
        /// reason text stays unset.
        /// </summary>
        private string _hpFullMessage;

        public void Initialize()
        {
            _hpFullMessage = Dogs.Core.MasterManager.MessageTexts.Find("DISPOSABLE_ITEM_HUD_HP_FULL").Text;
            SetItem(null, 0);
            SetActive(false);
        }
        
        public void SetItem(string id, int count, bool isActive = true)
        {
            // A null or empty id shows only the no-equip text and keeps the overlay hidden.
            if (string.IsNullOrEmpty(id))
            {
                _itemCount.text = emptyText;
                _itemName.text = emptyText;
                _itemIcon.gameObject.SetActive(false);
                _disableItem.gameObject.SetActive(false);
                _noEquipText.SetActive(true);
                return;
            }

            // Only the item's PublicName is read from the item master.
            _itemName.text = Dogs.Core.MasterManager.Items.Find(id).PublicName;
            _itemCount.text = count.ToString();
            // isActive true shows the disable overlay, which marks the item as unusable.
            _disableItem.gameObject.SetActive(isActive);
            if (isActive)
            {
                // A count of 0 shows the overlay with no reason. Any other count shows the HP-full
                // message.
                if (count == 0)
                {
                    _disableReasonText.SetText(string.Empty);
                }
                else
                {
                    _disableReasonText.SetText(_hpFullMessage);
                }
            }
            _itemIcon.gameObject.SetActive(true);
            _noEquipText.SetActive(false);
        }

        /// <summary>
        /// Only the disable overlay is toggled, and the rest of the plate stays as it is.
        /// </summary>
        public void SetActive(bool active)
        {
            _disableItem.gameObject.SetActive(active);
        }
    }
}
