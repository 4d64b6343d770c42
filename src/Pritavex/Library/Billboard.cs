/*
 * Turns the object every late frame to face the CamController singleton's camera, using either
 * world up or the camera's own up as the up direction.
 */
using Pritavex.Core;
using UnityEngine;

namespace Pritavex.Library {
	public class Billboard : MonoBehaviour {
		private enum UpMode {
			WORLD,
			CAMERA,
		}

		[SerializeField]
		private UpMode _upMode;

		private void LateUpdate() {
			if (_upMode == UpMode.WORLD) {
				transform.LookAt(Singleton<CamController>.Instance.Camera.transform, Vector3.up);
			} else {
				transform.LookAt(Singleton<CamController>.Instance.Camera.transform, Singleton<CamController>.Instance.Camera.transform.up);
			}
		}
	}
}
