/*
 * Runs a level-exit portal. Eight shard sprites ride a rotating pivot above the object and slide
 * between a tight closed cluster and a spread open ring. Awake caches and silences three child
 * particle systems. Start builds the pivot and shards and needs those caches, so the children must
 * exist. Each Update chooses open or closed from player distance, the hub lock and forced_open,
 * moves the shards in pivot-local space, drives emission and records the open portal in the static
 * active_portal. Reaching the centre of a non-hub portal calls the player's ExitLevel.
 */
using UnityEngine;
using System.Collections;

public class PortalScript : MonoBehaviour
{
    /// <summary>
    /// Shared by all portals. It is set by whichever open portal updated last, and only that same
    /// portal clears it on closing, so one portal closing never wipes another's claim.
    /// </summary>
    public static PortalScript active_portal = null;
    private GameObject pivot;
    /// <summary>
    /// Filled once in Start with eight Shard values and only read after that. Update moves each
    /// shard through its gameObject reference, so the struct copies that foreach makes still act on
    /// the real objects.
    /// </summary>
    private ArrayList shards;
    public ArrayList shard_particles;
    private MainScript mainScript;
    private ParticleSystem particles;
    public bool hub;
    bool locked = false;
    public bool forced_open = false;
    public bool hardmode = false;
    private ParticleSystem hardmode_particles;
    private ParticleSystem dust_particles;

    /// <summary>
    /// The open and close positions are in the pivot's local space. Because the shards are children
    /// of the pivot, lerping localPosition toward them keeps the whole pattern turning with the
    /// pivot.
    /// </summary>
    struct Shard
    {
        public GameObject gameObject;
        public Vector3 open_position;
        public Vector3 close_position;

        public Shard(GameObject gameObject, Vector3 open_position, Vector3 close_position)
        {
            this.gameObject = gameObject;
            this.open_position = open_position;
            this.close_position = close_position;
        }
    }

    /// <summary>
    /// Matches direct children by a substring of their names and switches emission off, so nothing
    /// shows before Update decides the state. A missing particles child leaves its field null, and
    /// Start or Update then throws when it uses that field.
    /// </summary>
    void Awake()
    {
        shards = new ArrayList();
        shard_particles = new ArrayList();

        ParticleSystem.EmissionModule emission;

        foreach (Transform child in this.transform)
        {
            if (child.gameObject.name.Contains("NormalPortalParticles"))
            {
                particles = child.gameObject.GetComponent<ParticleSystem>();

                emission = particles.emission;
                emission.enabled = false;
            }
            if (child.gameObject.name.Contains("DustParticles"))
            {
                dust_particles = child.gameObject.GetComponent<ParticleSystem>();

                emission = dust_particles.emission;
                emission.enabled = false;
            }
            if (child.gameObject.name.Contains("HardModeParticles"))
            {
                hardmode_particles = child.gameObject.GetComponent<ParticleSystem>();

                emission = hardmode_particles.emission;
                emission.enabled = false;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // The portal's own sprite is made fully transparent, so only the shards and particles
        // show. Its Renderer is still checked for visibility in Update.
        gameObject.GetComponent<tk2dSprite>().color = Color.clear;

        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();

        GameObject tmp = null;

        // The pivot sits 128 units above the portal. Both mode particle systems are moved onto it
        // and pushed one unit along z in their parent's space before the pivot is parented.
        // Setting parent keeps the pivot's world position.
        tmp = new GameObject("PortalPivot");
        tmp.transform.position = this.transform.position + Vector3.up * 128;
        particles.transform.position = tmp.transform.position;
        particles.transform.localPosition += Vector3.forward;
        hardmode_particles.transform.position = tmp.transform.position;
        hardmode_particles.transform.localPosition += Vector3.forward;
        tmp.transform.parent = this.transform;
        pivot = tmp;

        Vector3 open_position;
        Vector3 close_position;
        string prefab_name = "Prefabs/PortalShardPrefab";
        if (name.ToLower().Contains("boss"))
        {
            prefab_name = "Prefabs/PortalShardBossPrefab";
        }

        // Axial shards open 64 units from the pivot and close at 8. Diagonal ones open at 0.75*64
        // = 48 on each axis, about 68 units out, and close at 6,6, about 8.5 out.
        float offset = 64;

        open_position = pivot.transform.position + Vector3.right * offset;
        close_position = pivot.transform.position + Vector3.right * 8;
        // Each shard spawns at its closed spot. Its targets are converted with
        // InverseTransformPoint so they stay pivot-local as the pivot rotates.
        tmp = GameObject.Instantiate(Resources.Load(prefab_name), close_position, Quaternion.identity) as GameObject;
        tmp.transform.parent = pivot.transform;

        shards.Add(new Shard(tmp, pivot.transform.InverseTransformPoint(open_position), pivot.transform.InverseTransformPoint(close_position)));

        open_position = pivot.transform.position + Vector3.left * offset;
        close_position = pivot.transform.position + Vector3.left * 8;
        tmp = GameObject.Instantiate(Resources.Load(prefab_name), close_position, Quaternion.identity) as GameObject;
        tmp.transform.parent = pivot.transform;

        shards.Add(new Shard(tmp, pivot.transform.InverseTransformPoint(open_position), pivot.transform.InverseTransformPoint(close_position)));

        open_position = pivot.transform.position + Vector3.up * offset;
        close_position = pivot.transform.position + Vector3.up * 8;
        tmp = GameObject.Instantiate(Resources.Load(prefab_name), close_position, Quaternion.identity) as GameObject;
        tmp.transform.parent = pivot.transform;

        shards.Add(new Shard(tmp, pivot.transform.InverseTransformPoint(open_position), pivot.transform.InverseTransformPoint(close_position)));

        open_position = pivot.transform.position + Vector3.down * offset;
        close_position = pivot.transform.position + Vector3.down * 8;
        tmp = GameObject.Instantiate(Resources.Load(prefab_name), close_position, Quaternion.identity) as GameObject;
        tmp.transform.parent = pivot.transform;

        shards.Add(new Shard(tmp, pivot.transform.InverseTransformPoint(open_position), pivot.transform.InverseTransformPoint(close_position)));

        open_position = pivot.transform.position + Vector3.up * offset * 0.75f + Vector3.right * offset * 0.75f;
        close_position = pivot.transform.position + Vector3.up * 6 + Vector3.right * 6;
        tmp = GameObject.Instantiate(Resources.Load(prefab_name), close_position, Quaternion.identity) as GameObject;
        tmp.transform.parent = pivot.transform;

        shards.Add(new Shard(tmp, pivot.transform.InverseTransformPoint(open_position), pivot.transform.InverseTransformPoint(close_position)));

        open_position = pivot.transform.position + Vector3.up * offset * 0.75f + Vector3.left * offset * 0.75f;
        close_position = pivot.transform.position + Vector3.up * 6 + Vector3.left * 6;
        tmp = GameObject.Instantiate(Resources.Load(prefab_name), close_position, Quaternion.identity) as GameObject;
        tmp.transform.parent = pivot.transform;

        shards.Add(new Shard(tmp, pivot.transform.InverseTransformPoint(open_position), pivot.transform.InverseTransformPoint(close_position)));

        open_position = pivot.transform.position + Vector3.down * offset * 0.75f + Vector3.right * offset * 0.75f;
        close_position = pivot.transform.position + Vector3.down * 6 + Vector3.right * 6;
        tmp = GameObject.Instantiate(Resources.Load(prefab_name), close_position, Quaternion.identity) as GameObject;
        tmp.transform.parent = pivot.transform;

        shards.Add(new Shard(tmp, pivot.transform.InverseTransformPoint(open_position), pivot.transform.InverseTransformPoint(close_position)));

        open_position = pivot.transform.position + Vector3.down * offset * 0.75f + Vector3.left * offset * 0.75f;
        close_position = pivot.transform.position + Vector3.down * 6 + Vector3.left * 6;
        tmp = GameObject.Instantiate(Resources.Load(prefab_name), close_position, Quaternion.identity) as GameObject;
        tmp.transform.parent = pivot.transform;

        shards.Add(new Shard(tmp, pivot.transform.InverseTransformPoint(open_position), pivot.transform.InverseTransformPoint(close_position)));

        // Only direct children of each shard are searched for a ParticleSystem.
        foreach (Shard shard in shards)
        {
            foreach (Transform child in shard.gameObject.transform)
            {
                if (child && child.GetComponent<ParticleSystem>())
                {
                    shard_particles.Add(child.GetComponent<ParticleSystem>());
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While a hub portal's GUI reports paused, the whole update is skipped, so the shards, the
        // spin and the particles freeze as they are.
        if (hub && HubGUIHandlerScript.GetInstance().paused)
        {
            return;
        }

        ParticleSystem.EmissionModule emission;
        
        // The particle system for the unused mode is silenced every frame, so a change to hardmode
        // takes effect on the next frame.
        if (hardmode)
        {
            emission = particles.emission;
            emission.enabled = false;
        }
        if (!hardmode)
        {
            emission = hardmode_particles.emission;
            emission.enabled = false;
        }

        // By operator precedence this reads (near && !locked) || forced_open, so forced_open opens
        // even a locked portal. Near means within 128 horizontally and 256 vertically of the
        // pivot. For example, a player 100 right and 200 up of the pivot opens an unlocked portal,
        // but 130 right does not.
        if (Mathf.Abs(mainScript.player.transform.position.x - pivot.transform.position.x) < 128 &&
            Mathf.Abs(mainScript.player.transform.position.y - pivot.transform.position.y) < 256 && !locked || forced_open)
        {

            foreach (Shard shard in shards)
            {
                // A lerp with t = 2*deltaTime covers that fraction of the remaining distance each
                // frame, giving an ease-out. At 60 fps this is about 3.3% per frame.
                shard.gameObject.transform.localPosition = Vector3.Lerp(shard.gameObject.transform.localPosition, shard.open_position, Time.deltaTime * 2.0f);
            }

            // This loop variable hides the particles field only inside the loop. After it,
            // particles again means the normal-mode system.
            foreach (ParticleSystem particles in shard_particles)
            {
                emission = particles.emission;
                // Shard and dust particles emit only while the portal's Renderer is visible to
                // some camera.
                emission.enabled = GetComponent<Renderer>().isVisible;
            }

            emission = dust_particles.emission;
            emission.enabled = GetComponent<Renderer>().isVisible;
            pivot.transform.Rotate(Vector3.forward, 45 * Time.deltaTime);
            if (!hardmode)
            {
                if (!particles.isPlaying)
                {
                    particles.Play();
                }
                emission = particles.emission;
                emission.enabled = true;
            }
            else
            {
                if (!hardmode_particles.isPlaying)
                {
                    hardmode_particles.Play();
                }
                emission = hardmode_particles.emission;
                emission.enabled = true;
            }

            active_portal = this;

            // Hub portals never exit. Elsewhere, being within 64 units of the pivot on both axes
            // calls ExitLevel, and it is called again on every frame the player stays inside.
            if (!hub && Mathf.Abs(mainScript.player.transform.position.x - pivot.transform.position.x) < 64 &&
                Mathf.Abs(mainScript.player.transform.position.y - pivot.transform.position.y) < 64)
            {
                mainScript.player.ExitLevel();
            }
        }
        else
        {
            foreach (Shard shard in shards)
            {
                shard.gameObject.transform.localPosition = Vector3.Lerp(shard.gameObject.transform.localPosition, shard.close_position, Time.deltaTime * 2.0f);
            }
            foreach (ParticleSystem particle in shard_particles)
            {
                emission = particle.emission;
                emission.enabled = false;
            }

            emission = dust_particles.emission;
            emission.enabled = false;
            pivot.transform.Rotate(Vector3.forward, 5 * Time.deltaTime);

            emission = particles.emission;
            emission.enabled = false;
            emission = hardmode_particles.emission;
            emission.enabled = false;

            if (active_portal == this)
            {
                active_portal = null;
            }
        }

        // The shards inherit the pivot's rotation, so their world rotation is reset every frame.
        // They circle with the pivot but stay upright.
        foreach (Shard shard in shards)
        {
            shard.gameObject.transform.rotation = Quaternion.identity;
        }
    }

    public Vector3 GetPivotPosition()
    {
        return pivot.transform.position;
    }

    public GameObject GetPivot()
    {
        return pivot;
    }

    internal void SetHubLocked(bool locked)
    {
        this.locked = locked;
    }


    /// <summary>
    /// Clears forced_open after delay seconds. The method is invoked by name, so renaming
    /// ClearForcedFlag breaks it silently.
    /// </summary>
    internal void ClearForced(float delay)
    {
        Invoke("ClearForcedFlag", delay);
    }

    /// <summary>
    /// Target of the delayed Invoke. After it runs, Update goes back to the proximity and lock
    /// test.
    /// </summary>
    void ClearForcedFlag()
    {
        forced_open = false;
    }
}
