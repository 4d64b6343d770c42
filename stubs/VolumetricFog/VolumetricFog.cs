// Stand-in for the Volumetric Fog & Mist plug-in's fog component (plain: draws no fog).
using UnityEngine;

namespace VolumetricFogAndMist
{
	public class VolumetricFog : MonoBehaviour
	{
	}
}
