// WwiseUnity plugin stub
using UnityEngine;

namespace Pritavex
{
	/// <summary>
	/// Component with no members, so sound-engine objects can be attached without the real engine.
	/// </summary>
	public class AkGameObj : MonoBehaviour
	{
	}
}
