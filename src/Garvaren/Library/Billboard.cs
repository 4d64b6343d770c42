/*
 * Turns the object each LateUpdate so its forward axis points at the main camera, using world up
 * or the camera's up as the roll reference.
 */
using UnityEngine;

namespace Garvaren.Library
{
    public class Billboard : MonoBehaviour
    {
        enum UpMode
        {
            WORLD,
            CAMERA,
        }

        [SerializeField]
        private UpMode _upMode;
        
        void LateUpdate()
        {
            if( _upMode == UpMode.WORLD ) transform.LookAt(Camera.main.transform, Vector3.up);
            else transform.LookAt(Camera.main.transform, Camera.main.transform.up);
        }
    }
}
