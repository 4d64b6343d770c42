using Pritavex.Character;
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.UI.MainMenu {
    /// <summary>
    /// メインメニューキャラクター要素
    /// </summary>
    public class MenuHumanElement : MainMenuElement {
        /// <summary> キャラクターデータ </summary>
        private HumanEntity _humanEntity = null;

        /// <summary>
        /// キャラクターデータ
        /// </summary>
        public HumanEntity HumanEntity { get { return _humanEntity; } }

        /// <summary>
        /// キャラクター設定
        /// </summary>
        /// <param name="entity"></param>
        public void SetEntity(HumanEntity entity) {
            // Null is accepted and stored as is, as passed for empty entries by MenuHumanCategory.
            _humanEntity = entity;
        }
    }
}
