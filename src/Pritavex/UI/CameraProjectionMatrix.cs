/*
 * Shifts the camera's projection vertically for each render by overwriting the m12 term before
 * rendering, then restores the camera-computed matrix afterwards.
 */
using UnityEngine;

namespace Pritavex.UI {
	public class CameraProjectionMatrix : MonoBehaviour {
		[SerializeField] Camera _camera;
		[SerializeField] float _shiftY;

		void OnPreRender() {
			var matrix = _camera.projectionMatrix;
			matrix.m12 = _shiftY;
			_camera.projectionMatrix = matrix;
		}

		void OnPostRender() {
			_camera.ResetProjectionMatrix();
		}
	}
}
