/*
 * Draws a two-layer beam from two line renderers that follow the same points: a white glow under a
 * coloured ray. A ground particle effect sits at the beam's end point. Start loads the particle
 * prefab from Resources, hides everything and disables the component. Callers then drive the beam
 * through SetPosition, SetColors, On, Off and Pulse.
 */
using UnityEngine;

public class LaserScript : MonoBehaviour {

    public LineRenderer one;
    public LineRenderer two;

    /// <summary>
    /// Pulse flips the coloured ray's width at most once per pulse_rate seconds, and pulse_timer
    /// holds the Time.time after which the next flip may happen.
    /// </summary>
    private float pulse_timer = 0;
    private float pulse_rate = .1f;
    private float pulse_amount = 5;
    private float base_width = 30;
    private bool pulse_mode = false;

    private ParticleSystem particles_ground;

    void Start()
    {
        GameObject particlesObject = (GameObject)Instantiate(Resources.Load("Prefabs/Pacers/PurplePacerParticlesPrefab"));

        if (particlesObject)
            particles_ground = particlesObject.GetComponent<ParticleSystem>();

        Off();

        //the script stays disabled until it is needed
        enabled = false;

    }
    internal void SetPosition(int id, Vector3 pos)
    {
        one.SetPosition(id, pos);
        two.SetPosition(id, pos);

        // Only point index 1 moves the ground particles, so they stay at that end of the beam.
        if (id == 1)
            particles_ground.transform.position = pos;

    }

    internal void SetColors(Color color1, Color color2)
    {
        //White is the glow from both lasers, the color is the actual 
        //ray
        one.SetColors(Color.white, Color.white);
        two.SetColors(color1, color2);
    }

    public void Off()
    {
        ParticleSystem.EmissionModule emis = particles_ground.emission;
        emis.enabled = false;

        one.GetComponent<Renderer>().enabled = false;
        two.GetComponent<Renderer>().enabled = false;
    }
    public void On()
    {
        ParticleSystem.EmissionModule emis = particles_ground.emission;
        emis.enabled = true;

        one.GetComponent<Renderer>().enabled = true;
        two.GetComponent<Renderer>().enabled = true;
    }
    internal void Pulse()
    {
        On();

        // With base 30 and amount 5, calling this every frame makes the width go 25, 35, 25 and so
        // on, changing each 0.1 seconds and starting at 25.
        if (Time.time > pulse_timer)
        {
            //pulse thickness of laser
            if (pulse_mode)
                two.SetWidth(base_width + pulse_amount, base_width + pulse_amount);
            else
                two.SetWidth(base_width - pulse_amount, base_width - pulse_amount);
            pulse_mode = !pulse_mode;
            pulse_timer = Time.time + pulse_rate;
        }
    }
}
