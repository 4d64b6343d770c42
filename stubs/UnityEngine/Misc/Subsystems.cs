// Stand-in for UnityEngine's SubsystemManager and UnityEngine.XR (plain: no XR device is present).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class SubsystemManager
	{
		public static void GetSubsystemDescriptors<T>(List<T> descriptors) { descriptors.Clear(); }
		public static void GetInstances<T>(List<T> instances) { instances.Clear(); }
	}
}

namespace UnityEngine.XR
{
	public class XRDisplaySubsystemDescriptor { }

	public class XRDisplaySubsystem
	{
		public bool running => false;
	}
}
