/*
 * Fires the Animator's Open trigger and plays SoundOpen when a Player-tagged collider enters this
 * trigger, and Close with SoundClose on exit. The emission colour is set once in Start.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class OnEnterScript : MonoBehaviour {

    public AudioClip SoundOpen, SoundClose;
    public Color EmissionColor;

    [HideInInspector] private Renderer r;

    private void Start()
    {
        // Accessing material makes a per-object copy, so objects sharing the material keep their
        // colour.
        GetComponent<Renderer>().material.SetColor("_EmissionColor", EmissionColor);
    }

    private void OnTriggerEnter(Collider colider)
    {

        if (colider.gameObject.tag == "Player")
        {
            GetComponent<Animator>().SetTrigger("Open");
            GetComponent<AudioSource>().PlayOneShot(SoundOpen);
        }
    }

    private void OnTriggerExit(Collider colider)
    {

        if (colider.gameObject.tag == "Player")
        {
            GetComponent<Animator>().SetTrigger("Close");
            GetComponent<AudioSource>().PlayOneShot(SoundClose);
        }
    }




}
