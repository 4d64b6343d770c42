/*
 * A TextMeshProUGUI subclass that, once master data is loaded, asks the required MenuLocalize
 * component whether to swap its text and font. A text swap always brings a font swap with it,
 * while a font-only swap keeps the authored text.
 */
using UnityEngine;
using TMPro;
using Garvaren.Core;

namespace Garvaren.UI
{
    [RequireComponent(typeof(MenuLocalize))]
    public class MenuText : TextMeshProUGUI
    {
        private MenuLocalize _menuLocalizeComponent;

        private void Start()
        {
            // Start runs only once, so a label created before master data loads keeps its authored
            // text and font.
            if (MasterManagerBase.IsLoaded() == false)
            {
                return;
            }

            _menuLocalizeComponent = GetComponent<MenuLocalize>();

            if (_menuLocalizeComponent.IsTextSwap())
            {
                SwapFontAsset();
                SetText(_menuLocalizeComponent.GetLocalizedText());
                return;
            }
            if (_menuLocalizeComponent.IsFontAssetSwap())
            {
                SwapFontAsset();
            }
        }

        private void SwapFontAsset()
        {
            // アセットを取得
            var fontAsset = UiUtils.LoadFontAsset();
            var fontMat = UiUtils.LoadFontMaterial(fontMaterial, fontAsset);

            // A null font asset leaves font and material untouched; the material is replaced only
            // when it loaded as well. The mesh is rebuilt so the change shows in the same frame.
            if (fontAsset != null)
            {
                this.font = fontAsset;
                if (fontMat != null)
                {
                    fontMaterial = fontMat;
                }

                UpdateFontAsset();

                ForceMeshUpdate();
            }
        }
    }
}
