/*
 * Renders a model into a render texture for the main menu through a Photograph3D instance created
 * in Awake. ShowModel gives the loader a callback that starts CreatePhotograph with the loaded
 * model. Each request increments a counter, and a request that is no longer the newest stops at
 * its next check, so only the latest model ends up shown. The Camera child is disabled while the
 * model is placed and re-enabled at the end, after which IsFnishCreatePhotograph reports true.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI.MainMenu
{
    /// <summary>
    /// メインメニュー：メニュー用の3Dオブジェクト表示
    /// </summary>
    public class MenuRender3D : MonoBehaviour
    {
        [SerializeField]
        private RenderTexture _renderTexture;

        [SerializeField]
        private GameObject _photograph3dPrefab;

        private GameObject _targetRoot;

        protected Photograph3D _photograph3d;

        private bool _finishCreatePhotograph = false;

        private GameObject _lastModel;

        private int _createPhotographCount = 0;

        private void Awake()
        {
            // The prefab is parented under this transform, and the render texture is assigned to
            // it once.
            _photograph3d = Instantiate(_photograph3dPrefab, transform).GetComponent<Photograph3D>();
            _targetRoot = _photograph3d.gameObject;

            _photograph3d.SetRenderTexture(_renderTexture);
        }

        public virtual void ClearRender3D()
        {
            if (_lastModel)
            {
                Destroy(_lastModel);
            }
        }

        public IEnumerator ShowModel( Vector3 CreatePos, UnityAction<UnityAction<GameObject>> loadModel)
        {
            loadModel((GameObject model) => StartCoroutine(CreatePhotograph(model, CreatePos)));
            yield return null;
        }

        protected IEnumerator CreatePhotograph(GameObject model, Vector3 CreatePos, int SetFov = -1)
        {
            // Example: if requests 1 and 2 overlap, request 1 sees the count at 2 at its next
            // check and stops, and only request 2 finishes.
            int createId = ++_createPhotographCount;
            _finishCreatePhotograph = false;

            if (_lastModel != null)
            {
                ClearRender3D();
            }

            // Destroy takes effect at the end of the frame, so this loop waits until the old model
            // compares equal to null.
            while (_lastModel != null)
            {
                yield return null;
            }

            if (createId != _createPhotographCount)
            {
                if (model != null)
                {
                    Destroy(model);
                }
                yield break;
            }

            _lastModel = model;

            // The camera is found by its child name "Camera" under the Photograph3D instance.
            GameObject cameraObject = _targetRoot.transform.Find("Camera").gameObject;
            Camera cameraComponent = cameraObject.GetComponent<Camera>();

            cameraObject.SetActive(false);
            cameraComponent.enabled = false;

            yield return null;

            if (createId != _createPhotographCount) yield break;

            // The default of -1 leaves the camera's field of view unchanged.
            if ( SetFov > 0)
            {
                cameraComponent.fieldOfView = SetFov;
            }

            _photograph3d.transform.localPosition = CreatePos;

            yield return null;

            if (createId != _createPhotographCount) yield break;

            if (model != null)
            {
                yield return _photograph3d.SetModel(model, (Camera camera) => {
                });
            }

            yield return null;

            if (createId != _createPhotographCount) yield break;

            cameraComponent.enabled = true;
            cameraObject.SetActive(true);

            yield return null;


            if (createId != _createPhotographCount) yield break;

            _finishCreatePhotograph = true;
        }

        protected bool IsFnishCreatePhotograph()
        {
            return _finishCreatePhotograph;
        }

    }

}
