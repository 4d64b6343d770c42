/*
 * An empty MonoBehaviour with no fields or behavior of its own.
 */
using UnityEngine;

namespace Garvaren.Sound
{
	public class AkGameObj : MonoBehaviour
	{
	}
}
