/*
 * Creates a render texture shown in a RawImage, plus a camera instantiated from the
 * RenderTextureCamera resource that draws into it. DestroyRenderTexture tears these down in order
 * through a coroutine: first the camera, then the texture, then this GameObject, waiting frames
 * between the steps. The _destroyed flag turns repeated destroy calls into no-ops until the next
 * CreateRenderTexuture resets it. GetCameraComponent and GetCamera expose the camera to callers.
 */
using System.Collections;
using Dogs.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Garvaren.UI
{
    /// <summary>
    /// RenderTextureの描画情報
    /// </summary>
    public class RenderTextureController : MonoBehaviour
    {
        [SerializeField, Header("ImageのTransform")]
        private RectTransform _rectTransfrom;

        [SerializeField, Header("Image")]
        private RawImage _image;

        private GameObject _cameraInstance;
        private Camera _cameraComponent;
        private RenderTexture _renderTexture;

        private bool _destroyed = false;

        /// <summary>
        /// RenderTextureの生成
        /// </summary>
        /// <param name="size"></param>
        public void CreateRenderTexuture(Vector2 size)
        {
            // Sizes are truncated to whole pixels, so (255.7, 128.2) gives a 255×128 texture with
            // a 16-bit depth buffer; SetNativeSize then sizes the image to match.
            _renderTexture = new RenderTexture((int)size.x, (int)size.y, 16, RenderTextureFormat.ARGB32);
            _image.texture = _renderTexture;
            _image.SetNativeSize();

            var cameraPrefab = Resources.Load<GameObject>("RenderTextureCamera");
            _cameraInstance = Instantiate(cameraPrefab);
            _cameraComponent = _cameraInstance.GetComponent<Camera>();
            _cameraComponent.targetTexture = _renderTexture;
            _destroyed = false;
        }

        /// <summary>
        /// RenderTextureの削除
        /// </summary>
        public void DestroyRenderTexture()
        {
            if (_destroyed) return;
            _destroyed = true;
            StartCoroutine(DestroyCoroutine());
        }

        private IEnumerator DestroyCoroutine()
        {
            Debug.LogWarning("削除が呼ばれました");
            Destroy(_cameraInstance);
            yield return null;

            // Unity's overloaded null check turns true once the destroyed camera is actually gone,
            // so the texture it targets is freed only after that.
            while (_cameraInstance != null)
            {
                yield return null;
            }

            Destroy(_renderTexture);
            yield return null;

            while (_renderTexture != null)
            {
                yield return null;
            }
            // Destroying this GameObject also stops this coroutine, so it comes last.
            Destroy(gameObject);
        }

        public Camera GetCameraComponent()
        {
            return _cameraComponent;
        }

        public GameObject GetCamera()
        {
            return _cameraInstance;
        }
    }
}
