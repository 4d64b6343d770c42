/*
 * Toggles a door with the E key while a Player-tagged collider is inside this trigger, showing
 * doorText only then. Update alternates the Open and Close animator triggers and sounds, with
 * trigger holding the last one sent; the emission colour is fixed in Start.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class OnPressScript : MonoBehaviour {

    Animator animator;
    bool trigger;
    bool playerInside;

    public Color EmissionColor;
    public AudioClip SoundOpen, SoundClose;
    public GameObject doorText;

    [HideInInspector] private Renderer r;

    private void Start()
    {
        animator = GetComponent<Animator>();
        trigger = false;
        // Hidden until a player enters the trigger.
        doorText.SetActive(false);
        GetComponent<Renderer>().material.SetColor("_EmissionColor", EmissionColor);

    }

    private void Update()
    {
        if (playerInside)
        {
            // GetKeyDown is true only in the frame the key goes down, so holding E toggles just
            // once.
            if (Input.GetKeyDown("e") && !trigger)
            {
                animator.SetTrigger("Open");
                trigger = true;
                GetComponent<AudioSource>().PlayOneShot(SoundOpen);
            }
            else if (Input.GetKeyDown("e") && trigger)
            {
                animator.SetTrigger("Close");
                trigger = false;
                GetComponent<AudioSource>().PlayOneShot(SoundClose);
            }
        }
    }

    private void OnTriggerEnter(Collider colider)
    {
        if (colider.gameObject.tag == "Player")
        {
            playerInside = true;
            doorText.SetActive(true);
        }
    }
    private void OnTriggerExit(Collider colider)
    {
        if (colider.gameObject.tag == "Player")
        {
            playerInside = false;
            doorText.SetActive(false);
        }
    }

}
