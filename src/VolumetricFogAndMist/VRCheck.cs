/*
 * Checks XR state through Unity's SubsystemManager: whether any XR display subsystem is
 * registered, and whether one of them is actually running. Each method clears and refills its own
 * static list, which is reused across calls instead of being allocated each time.
 */
namespace VolumetricFogAndMist
{
    
    using UnityEngine;
    using UnityEngine.XR;

    
    public static class VRCheck
    {
        static System.Collections.Generic.List<UnityEngine.XR.XRDisplaySubsystemDescriptor> displaysDescs = new System.Collections.Generic.List<UnityEngine.XR.XRDisplaySubsystemDescriptor>();
        
        public static bool IsActive()
        {
            // The list is cleared so results from earlier calls do not pile up; the result is true
            // when any descriptor exists, even if no display has started.
            displaysDescs.Clear();
            
            UnityEngine.SubsystemManager.GetSubsystemDescriptors<XRDisplaySubsystemDescriptor>(displaysDescs);
            return displaysDescs.Count > 0;
        }
        
        static System.Collections.Generic.List<XRDisplaySubsystem> displays = new System.Collections.Generic.List<XRDisplaySubsystem>();

        public static bool IsVrRunning()
        {
            bool isActive = false;
            
            displays.Clear();
            SubsystemManager.GetInstances(displays);
            // The loop stops at the first running display, and an empty list gives false.
            foreach(XRDisplaySubsystem xrDisplay in displays)
            {
                if (xrDisplay.running)
                {
                    isActive = true;
                    break;
                }
            }
            
            return isActive;
        }
    }
}
