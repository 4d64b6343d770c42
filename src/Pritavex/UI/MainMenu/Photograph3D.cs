/*
 * Places a model under _targetRoot with zero local position, identity rotation and unit scale,
 * then passes the camera to a callback; the camera renders into any texture given to
 * SetRenderTexture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Pritavex.UI.MainMenu
{
	public class Photograph3D : MonoBehaviour
	{
		[SerializeField]
		private Transform _targetRoot;
		[SerializeField]
		private Camera _camera;

		public void SetRenderTexture(RenderTexture tex)
		{
			_camera.targetTexture = tex;
		}

		public IEnumerator SetModel(GameObject target, UnityAction<Camera> completed)
		{
			target.transform.SetParent(_targetRoot);
			target.transform.localPosition = Vector3.zero;
			target.transform.localRotation = Quaternion.identity;
			target.transform.localScale = Vector3.one;

			// The callback runs on the coroutine's first step, before its single one-frame yield.
			completed(_camera);

			yield return null;
			yield break;
		}
	}
}
