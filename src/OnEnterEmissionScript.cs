/*
 * When a Player-tagged collider enters this trigger, sets the emission colour to OnEnter, fires
 * the Animator's Open trigger and plays SoundOpen; on exit it uses OnExit, Close and SoundClose.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class OnEnterEmissionScript : MonoBehaviour {

    public AudioClip SoundOpen, SoundClose;
    public Color OnEnter, OnExit;

    [HideInInspector] private Renderer r;

    private void Start()
    {
        // Start also applies OnEnter, so the enter colour shows before any player arrives;
        // material gives this object its own copy.
        GetComponent<Renderer>().material.SetColor("_EmissionColor", OnEnter);
    }

    private void OnTriggerEnter(Collider colider)
    {

        if (colider.gameObject.tag == "Player")
        {
            GetComponent<Renderer>().material.SetColor("_EmissionColor", OnEnter);
            GetComponent<Animator>().SetTrigger("Open");
            GetComponent<AudioSource>().PlayOneShot(SoundOpen);

        }
    }

    private void OnTriggerExit(Collider colider)
    {

        if (colider.gameObject.tag == "Player")
        {
            GetComponent<Renderer>().material.SetColor("_EmissionColor", OnExit);
            GetComponent<Animator>().SetTrigger("Close");
            GetComponent<AudioSource>().PlayOneShot(SoundClose);

        }
    }




}
