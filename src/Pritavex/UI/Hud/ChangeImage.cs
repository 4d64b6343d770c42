/*
 * Loads a sprite by asset name and puts it, at native size, on the Image component of the given
 * GameObject once the asynchronous load calls back.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Pritavex.Library;

namespace Pritavex.UI.Hud
{
    /// <summary>
    /// タイプ別で切り替え
    /// </summary>
    public class ChangeImage
    {
        GameObject m_obj;
        string     m_assetName;

        public void Exec( GameObject obj, string assetName )
        {
            // The callback reads this field at call time, and a destroyed Unity object compares
            // equal to null, which is what the check below relies on.
            m_obj       = obj;
            m_assetName = assetName;

            AssetUtils.LoadAsset<Sprite>( assetName, 
            (Sprite sprite) =>
            {
                // ※LoadAssetはキャンセル不可能
                // 呼ばれるタイミングはそこそこ遅いので、
                // 呼ばれたタイミングでオブジェクトがなかったのならば、
                // 中断と判断する
                if (m_obj == null)
                {
                    return;
                }

                var Img     = m_obj.GetComponent<Image>();
                    Img.sprite = sprite;
                    Img.SetNativeSize();
            } , true, false);
        }
    }
}
