/*
 * Loading screen singleton that starts hidden and, on each Show, activates exactly one image
 * picked at random from m_images.
 */
using System.Linq;
using Garvaren.Core;
using UnityEngine;

namespace Garvaren.UI
{
    public class LoadingPanel : Core.Singleton<LoadingPanel>
    {
        [SerializeField]
        GameObject[] m_images;

        protected override void Awake()
        {
            base.Awake();
            Hide();
        }

        internal void HideAllImages()
        {
            m_images.ToList().ForEach(x => x.SetActive(false));
        }

        public void Show()
        {
            this.HideAllImages();
            // Random.Range with ints excludes the maximum, so 3 images give index 0, 1 or 2; at
            // least one image is needed.
            this.m_images[UnityEngine.Random.Range(0, this.m_images.Length)].SetActive(true);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }

}
