/*
 * Makes paired teleport mushrooms. In Start each mushroom joins a static list, takes its color
 * from its object name, and links itself both ways to an earlier registered mushroom of the other
 * color with the same pairing_id. When the player's object (name containing "Hue") enters an awake
 * mushroom's trigger, both mushrooms burst particles, the partner goes to sleep, screen effects
 * run, and the player is sent to the partner. The partner wakes once the player leaves its
 * trigger, so arriving there does not send the player straight back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MushroomScript : MonoBehaviour
{
    /// <summary>
    /// The static list is shared by all mushrooms; entries for destroyed ones are skipped by the
    /// Unity object check in Start.
    /// </summary>
    public static List<MushroomScript> mushrooms;

    public bool isBlue;
    public MushroomScript partner;
    public int pairing_id;

    public float portWaitTime = 0.5f;

    MainScript mainScript;

    bool sleep = false;

    public float shiftRightStart;

    public ParticleSystem particles;

    ParticleSystem burst;

    void Start()
    {
        transform.Translate(Vector3.right * shiftRightStart);
        mainScript = MainScript.m_instance;

        if (mushrooms == null)
        {
            mushrooms = new List<MushroomScript>();
        }

        mushrooms.Add(this);

        if (gameObject.name.Contains("Blue"))
        {
            isBlue = true;
        }
        else
        {
            isBlue = false;
        }

        // Each mushroom gets its own copy of the particle system, centered on it.
        burst = Instantiate<ParticleSystem>(particles);
        burst.transform.parent = transform;
        burst.transform.localPosition = Vector3.zero;


        // Only mushrooms already registered are searched, so whichever of a pair starts second
        // makes the link for both.
        foreach(MushroomScript m in mushrooms)
        {
            if(m && m != this)
            {
                if((isBlue && !m.isBlue) || (!isBlue && m.isBlue))
                {
                    if(pairing_id == m.pairing_id)
                    {
                        partner = m;
                        partner.partner = this;
                        break;
                    }
                }
            }
        }
    }



    private void Update()
    {
        // Nothing is needed per frame.
        enabled = false;
    }

    private void OnTriggerEnter(UnityEngine.Collider other)
    {
        // The sleep flag stops the partner's trigger from firing when the player arrives there.
        if(!sleep && other.gameObject.name.Contains("Hue"))
        {
            burst.Play();
            var emission = burst.emission;
            emission.enabled = true;

            partner.Sleep();
            mainScript.HueShift();
            mainScript.RadialBlur();

            mainScript.player.PortalTo(partner.transform.position, portWaitTime);
        }
    }

    private void OnTriggerExit(UnityEngine.Collider other)
    {
        if(sleep && other.gameObject.name.Contains("Hue"))
        {
            sleep = false;
        }
    }

    private void Sleep()
    {
        sleep = true;
        burst.Play();
        var emission = burst.emission;
        emission.enabled = true;
    }
}
