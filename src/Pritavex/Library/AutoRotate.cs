/*
 * Spins the object every frame about its own local axes, turning by the per-second Euler rate
 * times the frame time.
 */
using UnityEngine;

namespace Pritavex.Library {
	public class AutoRotate : MonoBehaviour {
		[SerializeField]
		private Vector3 _rotatePerSecound;

		private MeshRenderer _renderer;

		private void Awake() {
			_renderer = GetComponent<MeshRenderer>();
		}

		private void Update() {
			transform.Rotate(_rotatePerSecound * Time.deltaTime, Space.Self);
		}
	}
}
