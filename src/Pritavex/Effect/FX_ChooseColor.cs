/*
 * Sets the particle system's start colour once in Awake, always from the first entry of the colour
 * array; later entries are not read here.
 */
using UnityEngine;

namespace Pritavex.Effect
{
    public class FX_ChooseColor : MonoBehaviour
    {
        [SerializeField] ParticleSystem _targetEmitter;
        [SerializeField] Color[] _startColors;

        void Awake()
        {
            ParticleSystem.MainModule m = _targetEmitter.GetComponent<ParticleSystem>().main;

            m.startColor = _startColors[0];
        }
    }
}
