/*
 * Fills an item list row from a positional string list. Entry 0 is a master item id used for the
 * item icon, entry 1 a character key for the owner icon, entry 2 a mod score parsed as an integer
 * for the tint, and entry 3, when it equals the bulk keyword, turns on the multi-select marker.
 * Every call first hides all three optional visuals, so entries that are short, empty or missing
 * leave them hidden.
 */
using System.Collections.Generic;
using Dogs.Core;
using Dogs.Master;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
	public class ItemMenuListFactor : MenuListFactor
	{
        /// <summary>
        /// Entry 3 must match this text exactly, including case, for the bulk marker to show.
        /// </summary>
        public const string bulkKeyward = "Bulk";

        [SerializeField, Header("装備者アイコン")] UnityEngine.UI.Image _characterIcon = null;
        [SerializeField, Header("アイテムアイコン")] UnityEngine.UI.Image _itemIcon = null;
        [SerializeField, Header("複数選択状態")] GameObject _bulkedIcon = null;

        [SerializeField, Header("通常テキスト")] protected MenuText _normalText = null;

        [SerializeField, Header("アイテムアイコンのスプライト格納")] ItemIconSprites _itemSprites = null;

        [SerializeField, Header("キャラアイコンのスプライト格納")] CharcterSprites _characterSprites = null;

        public void ItemIconSetActive(bool active)
        {
            // Null checks let prefabs without this object use the same setters without failing.
            if (_itemIcon == null)
            {
                return;
            }

            _itemIcon.gameObject.SetActive(active);
        }

        public void CharacterIconSetActive(bool active)
        {
            if (_characterIcon == null)
            {
                return;
            }

            _characterIcon.gameObject.SetActive(active);
        }

        public void BulkBgSetActive(bool active)
        {
            if(_bulkedIcon == null)
            {
                return;
            }

            _bulkedIcon.SetActive(active);
        }

        public override void SetExtensionText(List<string> textList)
        {
            ItemIconSetActive(false);
            CharacterIconSetActive(false);
            BulkBgSetActive(false);

            // A null list leaves every optional visual hidden and keeps the previous text color.
            if (textList == null)
            {
                return;
            }

            if (textList.Count >= 1 && !string.IsNullOrEmpty(textList[0]))
            {
                // The icon is chosen from the master item record found for this id.
                MmItem.Param itemParam = MasterManager.Items.Find(textList[0]);
                _itemIcon.sprite = _itemSprites.GetItemIcon(itemParam);
                ItemIconSetActive(true);
            }

            if (textList.Count >= 2 && !string.IsNullOrEmpty(textList[1]))
            {
                _characterIcon.sprite = _characterSprites.GetCharacterSprite(textList[1]);
                CharacterIconSetActive(true);
            }

            int modScore = 0;
            if (textList.Count >= 3 && !string.IsNullOrEmpty(textList[2]))
            {
                // TryParse writes 0 on failure, so a value such as "abc" gives score 0.
                int.TryParse(textList[2], out modScore);
            }

            // The tint is applied even when the icon stays hidden; a list of fewer than three
            // entries gives score 0.
            _normalText.color = _itemIcon.color = UiUtils.GetModScoreColor(modScore);

            if(textList.Count >= 4 && textList[3] == bulkKeyward)
            {
                BulkBgSetActive(true);
            }
        }
    }
}
