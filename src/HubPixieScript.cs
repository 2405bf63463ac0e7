/*
 * Moves a hub pixie in a smooth drift between random empty tiles. Start overwrites the animator
 * field with the attached component and plays one of six flash animations at random. Each Update
 * picks a new target when within 32 units or when no target is set. It then turns its velocity
 * vector toward the target direction and moves along it. GetNextLocation needs tileMap and
 * layer_main, which HubMainScript sets right after creating the pixie; without them it returns
 * zero, so a target is requested again every frame.
 */
using UnityEngine;

public class HubPixieScript : MonoBehaviour
{
    public tk2dSpriteAnimator animator;
    public float level_width;
    public float level_height;
    public tk2dTileMap tileMap;
    public int layer_main;
    public Vector3 accel;
    public Vector3 norm;
    public ParticleSystem particles;

    /// <summary>
    /// Vector3.zero doubles as "no target yet".
    /// </summary>
    public Vector3 next_location = Vector3.zero;

    private void Start()
    {
        animator = GetComponent<tk2dSpriteAnimator>();

        int g = Random.Range(0, 6);

        if (g == 0)
        {
            animator.Play("PixieFlashBlue");
        }

        if (g == 1)
        {
            animator.Play("PixieFlashOrange");
        }

        if (g == 2)
        {
            animator.Play("PixieFlashGreen");
        }

        if (g == 3)
        {
            animator.Play("PixieFlashLime");
        }

        if (g == 4)
        {
            animator.Play("PixieFlashPurple");
        }

        if (g == 5)
        {
            animator.Play("PixieFlashRed");
        }
    }

    void Update()
    {
        float dist = Vector3.Distance(next_location, transform.position);
        if (dist < 32 || next_location == Vector3.zero)
        {
            next_location = GetNextLocation();
        }

        norm = Vector3.Normalize(next_location - transform.position);

        // The sprite is flipped while moving right.
        animator.Sprite.FlipX = accel.x > 0;

        // The vector turns toward the unit direction at 0.5 per second, so a full reversal from +1
        // to -1 takes about 4 s. Top speed is 64 units per second.
        accel = Vector3.MoveTowards(accel, norm, Time.deltaTime * 0.5f);

        transform.position += accel * Time.deltaTime * 64;

        var pe = particles.emission;
        // Particles are emitted only while the renderer is visible to some camera.
        pe.enabled = GetComponent<Renderer>().isVisible;
    }

    Vector3 GetNextLocation()
    {
        if (tileMap == null)
        {
            return Vector3.zero;
        }

        Vector3 gotoPos = Vector3.zero;

        int pos_x = 0;
        int pos_y = 0;
        // Accepts a random empty tile only if its distance is below a freshly drawn limit between
        // 128 and 512. For example, a tile 300 units away passes only when the draw exceeds 300,
        // and tiles beyond 512 are never chosen. The z coordinate is kept.
        while (true)
        {
            pos_x = Random.Range(0, tileMap.width);
            pos_y = Random.Range(0, tileMap.height);
            int n = tileMap.GetTile(pos_x, pos_y, layer_main);
            if (n == -1)
            {
                gotoPos = new Vector3(pos_x * 32, pos_y * 32, transform.position.z);
                float dist = Vector3.Distance(gotoPos, transform.position);
                if (dist < Random.Range(128f, 512f))
                {
                    break;
                }
            }
        }

        return gotoPos;
    }
}
