/*
 * Static methods for posting sound events and setting RTPC values, states and switches. Every
 * method body here is empty, so these calls have no effect.
 */
using UnityEngine;

namespace Garvaren.Sound
{
	public class AkSoundEngine : MonoBehaviour
	{
		public static void PostEvent(string eventName, object gameObject)
		{
		}

		public static void SetRTPCValue(string name, float value)
		{
		}

		public static void SetState(string stateGroup, string state)
		{
		}

		public static void SetSwitch(string switchGroup, string switchState, object gameObject)
		{
		}

		public static void SetRTPCValue(string name, float value, object gameObject)
		{
		}
	}
}
