// WwiseUnity plugin stub
using UnityEngine;

namespace Pritavex
{
	/// <summary>
	/// Every method has an empty body, so posting events or setting RTPC values, states and
	/// switches has no effect and returns at once.
	/// </summary>
	public class AkSoundEngine : MonoBehaviour
	{
		public static void PostEvent( string a, object b )
		{
		}
		public static void SetRTPCValue( string a, float b )
		{
		}
		public static void SetState( string a, string b )
		{
		}
		public static void SetSwitch( string a, string b, object c )
		{
		}
		public static void SetRTPCValue( string a, float b, object c )
		{
		}
	}
}
