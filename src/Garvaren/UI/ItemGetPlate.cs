/*
 * Represents one item-get notification row. SetItem writes the item name followed by a localized
 * suffix, chooses an icon from item type, weapon category and id, and tints both the name and the
 * icon by mod score. Show and Hide drive the Animator, UpScroll and SetLocalPosition move the row,
 * and InActive restores full alpha before disabling the object. Component references are cached in
 * Awake and fetched again on demand where a method may run before that.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Dogs.Master;
using Dogs.Core;

namespace Garvaren.UI
{
	public class ItemGetPlate : MonoBehaviour
	{
        [SerializeField] private MenuText _itemName;
        [SerializeField] private Animator _myAnimator;
        [SerializeField] private Image _itemIcon;
        [SerializeField] private ItemIconSprites _itemIconSprites;
        private RectTransform _myRectTransform;
        private CanvasGroup _canvasGroup;
        /// <summary>
        /// Show uses this as a trigger name, while Hide uses its key as a bool parameter.
        /// </summary>
        const string _showKey = "Show";
        const string _hideKey = "Hide";

        public void Awake()
        {
            _myRectTransform = GetComponent<RectTransform>();
            _canvasGroup = GetComponent<CanvasGroup>();
        }

        /// <summary>
        /// 名前のSet
        /// </summary>
        /// <param name="item">アイテム</param>
        public void SetItem(Dogs.Item.ItemEntity item)
        {
            // The text is the public name plus the message text stored under the ITEM_GETHUD_GET
            // key.
            _itemName.text = item.PublicName + MasterManager.MessageTexts.Find("ITEM_GETHUD_GET").Text;
            SetIcon(item);
            SetColor(item.GetModTotalScore());
        }

        public void SetItem(string itemName, ItemType itemType, WeaponCategoly categoly = WeaponCategoly.NOT_WEAPON, int modScore = 0, string itemId = null)
        {
            _itemName.text = itemName + MasterManager.MessageTexts.Find("ITEM_GETHUD_GET").Text;
            SetIcon(itemType, categoly, itemId);
            SetColor(modScore);
        }

        void SetIcon(Dogs.Item.ItemEntity item)
        {
            // A null entity leaves the current sprite in place.
            if (item == null)
            {
                return;
            }

            SetIcon(item.ItemType, item.Categoly, item.ItemId);
        }

        void SetIcon(ItemType type, WeaponCategoly categoly, string itemId = null)
        {
            _itemIcon.sprite = _itemIconSprites.GetItemSprite(type, categoly, itemId);
        }

        void SetColor(int modScore)
        {
            // The name and the icon always share one color, derived from the mod score alone.
            _itemName.color = _itemIcon.color = UiUtils.GetModScoreColor(modScore);
        }

        public void Show()
        {
            _myAnimator.SetTrigger(_showKey);
        }

        public void Hide()
        {
            // A bool, unlike Show's trigger, stays set on the Animator once raised.
            _myAnimator.SetBool(_hideKey, true);
        }

        public void SetText(string text)
        {
            _itemName.text = text;
        }

        public void InActive()
        {
            // Looked up again in case this runs before Awake has cached the component.
            if(_canvasGroup == null)
            {
                _canvasGroup = GetComponent<CanvasGroup>();
            }
            // Full alpha is restored before disabling, so the next activation of this object
            // starts visible.
            this._canvasGroup.alpha = 1;
            this.gameObject.SetActive(false);
        }
        
        public void SetLocalPosition(Vector2 position)
        {
            if(_myRectTransform == null)
            {
                _myRectTransform = GetComponent<RectTransform>();
            }
            this._myRectTransform.localPosition = position;
        }

        public void UpScroll(float deltaY)
        {
            if(_myRectTransform == null)
            {
                _myRectTransform = GetComponent<RectTransform>();
            }
            // Keeps x and adds deltaY to y; a positive delta moves the plate up.
            this._myRectTransform.localPosition = new Vector2(_myRectTransform.localPosition.x, _myRectTransform.localPosition.y + deltaY);
        }
    }
}
