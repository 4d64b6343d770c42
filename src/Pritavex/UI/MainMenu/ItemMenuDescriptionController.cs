/*
 * Switches an item menu's detail area between four description panels according to the runtime
 * type of the selected item. Initialize shows the one panel that fits the item and hides the other
 * three. HideAll hides all four, and SetVisible fades the whole area through a canvas group
 * without changing which panel is shown. The panels share no state here, so the last Initialize or
 * HideAll call decides what is displayed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Pritavex.Character;
using Pritavex.Core;
using Pritavex.Item;
using Pritavex.Master;
using UnityEngine.Assertions;
using Rewired;

namespace Pritavex.UI.MainMenu{
    /// <summary>
    /// アイテムメニュー
    /// 選択しているアイテムの説明文を表示
    /// </summary>
    public class ItemMenuDescriptionController : MonoBehaviour {
        [SerializeField,Header("その他アイテムの詳細")] private ItemDescription _itemDescription;
        [SerializeField,Header("人間アイテムの詳細")] private StatusHumanDescription _statusHumanDescription;
        [SerializeField,Header("車アイテムの詳細")] private StatusVehicleDescription _statusVehicleDescription;
        [SerializeField,Header("シャシーの詳細")] private StatusVehicleData _statusVehicleData;
        [SerializeField,Header("キャンバスグループ")] private CanvasGroup _canvasGroup;
        /// <summary>
        /// A null item returns at once and leaves on screen whatever panels the previous call
        /// showed. The type checks run top to bottom and the first match wins. An item that matches
        /// none of the seven types also leaves the panels untouched.
        /// </summary>
        public void Initialize(ItemEntityBase itemEntity) {
            if(itemEntity == null) {
                return;
            }
            // Every branch keeps the same rule: exactly one of the four panels is filled or shown,
            // and the other three are hidden, so no stale panel from the previous item stays
            // visible.
            if(itemEntity is ItemHumanWeaponEntity) {
                _itemDescription.Hide();
                _statusHumanDescription.SetUpWeapon(itemEntity);
                _statusVehicleDescription.HideAll();
                _statusVehicleData.gameObject.SetActive(false);

            } else if(itemEntity is ItemHumanProtectorEntity) {
                _itemDescription.Hide();
                _statusHumanDescription.SetUpProtector(itemEntity);
                _statusVehicleDescription.HideAll();
                _statusVehicleData.gameObject.SetActive(false);

            } else if(itemEntity is ItemVehicleWeaponEntity) {
                _itemDescription.Hide();
                _statusHumanDescription.HideAll();
                // The false argument is passed the same way to the engine setup below; what it
                // controls is decided inside the vehicle description panel.
                _statusVehicleDescription.SetUpWeapon(itemEntity, false);
                _statusVehicleData.gameObject.SetActive(false);

            } else if(itemEntity is ItemVehicleEngineEntity) {
                _itemDescription.Hide();
                _statusHumanDescription.HideAll();
                _statusVehicleDescription.SetUpEngine(itemEntity, false);
                _statusVehicleData.gameObject.SetActive(false);

            } else if(itemEntity is ItemVehicleTraitChipEntity) {
                _itemDescription.Hide();
                _statusHumanDescription.HideAll();
                _statusVehicleDescription.SetUpChip(itemEntity);
                _statusVehicleData.gameObject.SetActive(false);

            } else if(itemEntity is ItemHumanOtherEntity) {
                _itemDescription.SetUp(itemEntity);
                _statusHumanDescription.HideAll();
                _statusVehicleDescription.HideAll();
                _statusVehicleData.gameObject.SetActive(false);

            } else if(itemEntity is VehicleEntity) {
                _itemDescription.Hide();
                _statusHumanDescription.HideAll();
                _statusVehicleDescription.HideAll();
                _statusVehicleData.gameObject.SetActive(true);
                _statusVehicleData.SetUpParameter((VehicleEntity)itemEntity, false);
            }
        }

        public void HideAll() {
            _itemDescription.Hide();
            _statusHumanDescription.HideAll();
            _statusVehicleDescription.HideAll();
            _statusVehicleData.gameObject.SetActive(false);
        }

        /// <summary>
        /// Only the alpha changes, so the panels stay active and keep their content, and Initialize
        /// and HideAll still work while the area is invisible.
        /// </summary>
        public void SetVisible(bool visible) {
            if(visible) {
                _canvasGroup.alpha = 1;
            } else {
                _canvasGroup.alpha = 0;
            }
        }
    }
}
