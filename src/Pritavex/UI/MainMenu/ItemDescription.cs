/*
 * Fills two text fields with an item's public name and description and shows the panel, or hides
 * it when the item is null.
 */
using System.Runtime.CompilerServices;
using Pritavex.Item;
using TMPro;
using UnityEngine;

namespace Pritavex.UI.MainMenu
{
    public class ItemDescription : MonoBehaviour
    {
        public void SetUp(ItemEntityBase item)
        {
            // On null the texts are left unchanged, so they still hold the last item's values
            // while hidden.
            if (item != null)
            {
                this._textTittle.text = item.MasterData.PublicName;
                this._textDescription.text = item.MasterData.Description;
                this.Show();
                return;
            }
            this.Hide();
        }

        public void Hide()
        {
            this._BG.gameObject.SetActive(false);
        }

        public void Show()
        {
            this._BG.gameObject.SetActive(true);
        }

        [SerializeField]
        private TextMeshProUGUI _textTittle;

        [SerializeField]
        private TextMeshProUGUI _textDescription;

        /// <summary>
        /// Show and Hide only toggle this object's active state.
        /// </summary>
        [SerializeField]
        private GameObject _BG;
    }
}
