/*
 * Tilts this object toward the terrain normal under its parent while following the parent's
 * heading. The ground raycast and the camera-distance check run only every few frames, and the
 * intervals stretch as the camera moves away. The rotation eases toward the target, and local yaw
 * is then zeroed.
 */
using UnityEngine;
using Pritavex.Core;

namespace Pritavex
{
	public class KeepPerpendicularToGround : MonoBehaviour
	{
		private Vector3 _groundNormal = Vector3.up;
		private const int INTERVAL_OF_DISTANT = 6;
		private const int INTERVAL_OF_RAYCAST = 12;
		private int _distantInterval = INTERVAL_OF_DISTANT;
		private int _raycastInterval = INTERVAL_OF_RAYCAST;
		private float _precise = 1f;

		private LayerMask _terrainLayermask;
		private bool _raycastLastResult;

		void Start()
		{
			_terrainLayermask = LayerMask.GetMask( Const.FIELD_COLLISION );
		}

		void LateUpdate()
		{
			Transform parent = this.transform.parent;

			if ( _distantInterval >= INTERVAL_OF_DISTANT * _precise ) {
				float dist = ( CamController.Instance.Camera.transform.position - this.transform.position ).magnitude;
				// Example: at 200 units, precise = 1 + (200 - 100) / 50 = 3, so the distance check
				// runs every 18 frames and the raycast every 36; within 100 units they run every 6
				// and 12 frames.
				_precise = 1f + ( Mathf.Clamp( dist, 100f, float.MaxValue ) - 100f ) / 50f;
				_distantInterval = 0;
			}
			_distantInterval ++;

			if ( _raycastInterval >= INTERVAL_OF_RAYCAST * _precise ) {
				RaycastHit hitInfo;
				_raycastLastResult = Physics.Raycast(
					new Vector3( parent.position.x, parent.position.y + 2f, parent.position.z ), -Vector3.up,
					out hitInfo, 3f, _terrainLayermask
				);
				if ( _raycastLastResult ) {
					// A miss keeps the previous normal.
					_groundNormal = hitInfo.normal;
				}
				_raycastInterval = 0;
			}
			_raycastInterval ++;

			Quaternion ownerLot = Quaternion.LookRotation( parent.forward, Vector3.up );
			Quaternion floorLot = Quaternion.FromToRotation( Vector3.up, _groundNormal );

			this.transform.rotation = Quaternion.RotateTowards( this.transform.rotation, floorLot * ownerLot, 10f * TimeManager.SystemTime.DeltaTime );

			Vector3 euler = this.transform.localRotation.eulerAngles;
			this.transform.localRotation = Quaternion.Euler(
				euler.x,
				0f,
				euler.z
			);
		}
	}
}
