/*
 * Holds inspector references to the display objects for three library categories: monsters,
 * vehicle weapons and human weapons.
 */
using UnityEngine;
using TMPro;

namespace  Pritavex.UI.MainMenu{
    /// <summary>
    /// カテゴリ選択画面
    /// </summary>
    public class LibraryCategory : MonoBehaviour {
        [SerializeField,Header("モンスター")] private GameObject _monsterObject;
        [SerializeField,Header("クルマ兵器")] private GameObject _vehicleWeaponObject;
        [SerializeField,Header("人間武器")] private GameObject _humanWeaponObject;

        public void Initialize(DataMenu dataMenu,MenuCursorTarget currentCursor) {
        }

        public void CancelCategory() {
        }
    }
}
