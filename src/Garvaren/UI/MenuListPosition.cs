/*
 * Holds two animators for the two places where a menu list can appear. Each Show method fires the
 * same Show trigger on its animator and returns that animator to the caller.
 */
using UnityEngine;

namespace Garvaren.UI
{
    /// <summary>
    /// メニューリスト一つ分の位置制御。ここに位置情報を持たせる
    /// </summary>
    public class MenuListPosition : MonoBehaviour
    {
        //アニメーター
        [SerializeField]
        private Animator _position1Animator;
        [SerializeField]
        private Animator _position2Animator;

        /// <summary>
        /// キー文字列
        /// </summary>
        private string _showKey = "Show";

        /// <summary>
        /// リストの要素プレハブの追加先の出現位置指定
        /// </summary>
        /// <returns>モジュール追加要求されたアニメーター情報</returns>
        public Animator ShowPosition1()
        {
            // A trigger stays set until the animator consumes it, so setting it again before then
            // has no extra effect; the animator is returned either way.
            _position1Animator.SetTrigger(_showKey);
            return _position1Animator;
        }
        /// <summary>
        /// リストの要素プレハブの追加先の出現位置指定
        /// </summary>
        /// <returns>モジュール追加要求されたアニメーター情報</returns>
        public Animator ShowPosition2()
        {
            _position2Animator.SetTrigger(_showKey);
            return _position2Animator;
        }
    }
}
