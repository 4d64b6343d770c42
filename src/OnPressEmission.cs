/*
 * Lets a player standing in this trigger toggle a door with the E key. Entering or leaving the
 * trigger shows or hides doorText and sets playerNear; Update reads playerNear and, on each E
 * press, alternates between Open and Close, switching the emission colour and sound to match.
 * trigger records which of the two was sent last.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class OnPressEmission : MonoBehaviour {

    Animator animator;
    bool trigger;

    public Color OnEnter, OnExit;
    public AudioClip SoundOpen, SoundClose;
    public GameObject doorText;

    [HideInInspector] private Renderer r;

    bool playerNear;

    private void Start()
    {
        animator = GetComponent<Animator>();
        trigger = false;
        doorText.SetActive(false);
    }

    private void Update()
    {

        if (playerNear)
        {
            
            // trigger flips only here, so leaving the trigger while open keeps it open and the
            // next press closes it.
            if (Input.GetKeyDown("e") && !trigger)
            {
                animator.SetTrigger("Open");
                trigger = true;
                GetComponent<Renderer>().material.SetColor("_EmissionColor", OnEnter);
                GetComponent<AudioSource>().PlayOneShot(SoundOpen);
            }
            else if (Input.GetKeyDown("e") && trigger)
            {
                animator.SetTrigger("Close");
                trigger = false;
                GetComponent<Renderer>().material.SetColor("_EmissionColor", OnExit);
                GetComponent<AudioSource>().PlayOneShot(SoundClose);
            }
        }
    }

    private void OnTriggerEnter(Collider colider)
    {

        if (colider.gameObject.tag == "Player")
        {
            doorText.SetActive(true);
            playerNear = true;
        }
    }

    private void OnTriggerExit(Collider colider)
    {

        if (colider.gameObject.tag == "Player")
        {
            doorText.SetActive(false);
            playerNear = false;
        }
    }

}
