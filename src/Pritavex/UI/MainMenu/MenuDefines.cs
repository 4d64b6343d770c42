namespace Pritavex.UI.MainMenu {
    /// <summary>
    /// メインメニュー用定義
    /// </summary>
    public class MenuDefines {
        // キー名
        /// <summary> メニューインのアニメーション名 </summary>
        public static readonly string MenuInAnimationName = "MenuIn";
        /// <summary> メニューアウトのアニメーション名 </summary>
        public static readonly string MenuOutAnimationName = "MenuOut";
        /// <summary> システムメニューを開くキー名 </summary>
        public static readonly string OpenSystemMenuKeyName = "OpenSystemMenu";
        /// <summary> メインメニューを開くキー名 </summary>
        public static readonly string OpenMainMenuKeyName = "OpenMainMenu";
        /// <summary> タブを左にスワイプしたときのキー名 </summary>
        public static readonly string TabNextKeyName = "MainTab Next";
        /// <summary> タブを右にスワイプしたときのキー名 </summary>
        public static readonly string TabPrevKeyName = "MainTab Prev";
        /// <summary> タブのフォーカスアニメーション名 </summary>
        public static readonly string TabAnimationNameFocus = "MenuTabFocus";
        /// <summary> タブのデフォーカスアニメーション名 </summary>
        public static readonly string TabAnimationNameDefocus = "MenuTabDefocus";
        /// <summary> フォーカスアニメーション名 </summary>
        public static readonly string SelectableAnimationNameFocus = "Focus";
        /// <summary> デフォーカスアニメーション名 </summary>
        public static readonly string SelectableAnimationNameDefocus = "Defocus";
        /// <summary> 決定アニメーション名 </summary>
        public static readonly string SelectableAnimationNameDecide = "Decide";
        /// <summary> キャンセルアニメーション名 </summary>
        public static readonly string SelectableAnimationNameCancel = "Cancel";
        /// <summary> リセットアニメーション名 </summary>
        public static readonly string ResetAnimationName = "Reset";
    }
}
