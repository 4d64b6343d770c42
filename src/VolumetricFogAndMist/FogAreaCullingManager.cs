/*
 * Ties a VolumetricFog's enabled flag to whether this object's renderer is visible, switching the
 * fog off while no camera sees it.
 */
using UnityEngine;

namespace VolumetricFogAndMist
{
    [AddComponentMenu("")] //prevents the script to be displayed in Component menu
    public class FogAreaCullingManager : MonoBehaviour
    {
        /// <summary>
        /// Volumetric fog to control
        /// </summary>
        public VolumetricFog fog;

        private void OnEnable()
        {
            // The fog is resolved in order: the assigned reference, then a sibling component, then
            // a newly added one, so it is set afterwards.
            if (fog == null)
            {
                fog = GetComponent<VolumetricFog>();
                if (fog == null)
                {
                    fog = gameObject.AddComponent<VolumetricFog>();
                }
            }
        }

        private void OnBecameVisible()
        {
            if (fog != null)
                fog.enabled = true;
        }

        private void OnBecameInvisible()
        {
            if (fog != null)
                fog.enabled = false;
        }
    }
}
