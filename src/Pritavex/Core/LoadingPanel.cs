/*
 * Shows a loading panel that picks one random image from either the night set or the day set,
 * depending on the game's night-time flag, and switches the panel off in Awake so it stays hidden
 * until Show is called.
 */
using System.Linq;
using UnityEngine;

namespace Pritavex.Core
{
    /// <summary>
    /// ロードパネル
    /// </summary>
    public class LoadingPanel : Singleton<LoadingPanel>
    {
        /// <summary>
        /// 全画像群→昼
        /// </summary>
        [SerializeField]
        private GameObject[] _dayImages;

        /// <summary>
        /// 全画像群→夜
        /// </summary>
        [SerializeField]
        private GameObject[] _nightImages;

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            Hide();
        }

        /// <summary>
        /// 全ての画像を非アクティブにする
        /// </summary>
        internal void HideAllImages()
        {
            _dayImages.ToList().ForEach(x => x.SetActive(false));
            _nightImages.ToList().ForEach(x => x.SetActive(false));
        }

        /// <summary>
        /// 表示
        /// </summary>
        public void Show()
        {
            // Every image in both sets is switched off first, so only the newly picked one stays
            // active, even if the day or night flag changed since the last Show.
            HideAllImages();

            GameObject[] images = GameManager.Instance.IsNightTime ? _nightImages : _dayImages;
            // The integer Random.Range excludes its upper bound, so the index runs from 0 to
            // Length minus 1.
            images[Random.Range(0, images.Length)].SetActive(true);

            gameObject.SetActive(true);
        }

        /// <summary>
        /// 非表示
        /// </summary>
        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
