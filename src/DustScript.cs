/*
 * Makes a collectible mote bob in place until the player comes near, then pulls it in and collects
 * it on contact. Start adds the mote to MainScript's dust list and builds a rotating pivot with an
 * offset child. Update copies the child's height to produce the bob. collect() uses the remaining
 * count to set GUI progress, ends the level on the last mote, and removes and destroys the mote.
 */
using UnityEngine;

public class DustScript : MonoBehaviour
{
    MainScript mainScript;
    bool collecting;

    MarioScript hue;
    GameObject orbitPivot;
    GameObject orbit;

    float collect_speed = 32.0f;
    float collect_speed_max = 512.0f;
    float collect_speed_rate = 32.0f;

    float orbitPivotRotateSpeed = 90.0f;
    float orbitHeight = 4.0f;

    void Start()
    {
        mainScript = MainScript.m_instance;
        mainScript.dust.Add(this);

        hue = MainScript.m_instance.player; 
        orbitPivot = new GameObject();
        orbitPivot.transform.position = transform.position;
        orbitPivot.name = "orbitPivot";
        // A random start angle puts each mote at a different point in its bob.
        orbitPivot.transform.Rotate(Vector3.forward, Random.Range(0.0f, 300.0f));

        orbit = new GameObject();
        orbit.transform.parent = orbitPivot.transform;
        orbit.name = "orbit";
        // The child sits 4 units from the pivot, so the mote bobs 4 units above and below its
        // start; at 90°/s one cycle takes 4 seconds.
        orbit.transform.localPosition = new Vector3(orbitHeight, 0.0f, 0.0f);
    }

    void OnBecameVisible()
    {
        enabled = true;
    }

    void Update()
    {
        // Off-screen motes switch Update off; OnBecameVisible switches it back on.
        if (!GetComponent<Renderer>().isVisible)
        {
            enabled = false;
            return;
        }

        if (Vector3.Distance(transform.position, hue.transform.position) < 64.0f)
        {
            // Once set, collecting is never cleared, so the mote keeps chasing even if the player
            // moves away.
            collecting = true;
        }

        if (!collecting)
        {
            orbitPivot.transform.Rotate(Vector3.forward, Time.deltaTime * orbitPivotRotateSpeed);
            transform.position = new Vector3(orbitPivot.transform.position.x, orbit.transform.position.y, transform.position.z);
        }
        else
        {
            if (hue.IsDead())
            {
                collect();
                return;
            }

            // Speed grows by 32 each frame, not each second, capped at 512 units/s.
            collect_speed += collect_speed_rate;
            if (collect_speed > collect_speed_max)
            {
                collect_speed = collect_speed_max;
            }
            transform.position = Vector3.MoveTowards(transform.position, hue.transform.position, collect_speed * Time.deltaTime);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Touch collection checks only that the other collider's name contains "Hue".
        if (other.name.Contains("Hue"))
        {
            collect();
        }
    }

    void collect()
    {
        // Counts motes left once this one is removed. With 41 in the list, count is 40 and pending
        // is 3. Counts between the marks give 0.
        int count = MainScript.m_instance.dust.Count - 1;
        int pending = 0;

        print("dust left " + count);
        if (count == 0)
        {
            pending = 5;
        }
        else if(count == 20)
        {
            pending = 4;
        }
        else if (count == 40)
        {
            pending = 3;
        }
        else if (count == 60)
        {
            pending = 2;
        }
        else if (count == 80)
        {
            pending = 1;
        }
        GUIHandler.SetPending(pending);
        MainScript.m_instance.dust_collected++;
        if (count == 0)
        {
            MainScript.m_instance.player.ExitLevel();
        }
        MainScript.PlaySound("Dust", false, true);

        GameObject particle = (GameObject)Instantiate(Resources.Load("Prefabs/Particles/DustExplosionPrefab"), transform.position, transform.rotation);
        if (particle)
        {
            Destroy(particle, 1.0f);
        }
        
        // Leaves the list before destruction so later counts stay right; the pivot is destroyed
        // too, since it is not a child of the mote.
        mainScript.dust.Remove(this);
        Destroy(orbitPivot);
        Destroy(gameObject);
    }
}
