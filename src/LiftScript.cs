using UnityEngine;

/// <summary>
/// Lift that moves along liftDir while the player stands on it, up to maxLiftTiles tiles of 32
/// units, and drifts back to start when empty.
/// </summary>
public class LiftScript : MonoBehaviour {

    MainScript mainScript;

    public Vector3 liftDir = Vector3.up;
    public Vector3 fallDir = Vector3.down;
    Vector3 start_pos;

    public bool moveHorz;

    public bool liftUpOrRight = true;
    public float maxLiftTiles = 5;

    public float rate_up = 2;
    public float rate_down = 1;

    public int shiftRightPix = 0;
    public int shiftUpPix = 0;

    public void reset()
    {
        transform.position = start_pos;
    }


    // Use this for initialization
    void Start()
    {
        // Pixel nudges are applied before start_pos is stored, so reset and return travel use the
        // shifted position.
        transform.Translate(Vector3.up * shiftUpPix);
        transform.Translate(Vector3.right * shiftRightPix);

        start_pos = transform.position;

        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();

        if (!moveHorz)
        {
            if (!liftUpOrRight)
            {
                liftDir = Vector3.down;
                fallDir = Vector3.up;
            }
        }else
        {
            if (liftUpOrRight)
            {
                liftDir = Vector3.right;
                fallDir = Vector3.left;
            }else
            {
                liftDir = Vector3.left;
                fallDir = Vector3.right;
            }
        }


        mainScript = GameObject.Find("MainScript").GetComponent<MainScript>();
        mainScript.lifts.Add(this);
    }

    // Update is called once per frame
    void Update()
    {
        // axisPos and axisStart are the current and start positions on the active axis: x for horizontal lifts,
        // y for vertical ones.
        float axisPos = transform.position.y;
        float axisStart = start_pos.y;
        if (moveHorz)
        {
            axisPos = transform.position.x;
            axisStart = start_pos.x;
        }


        // The pass-through test always uses y, even for horizontal lifts.
        if (transform.position.y > mainScript.player.transform.position.y)
        {
            //Lift is above the player, let the player pass through it
            GetComponent<Collider>().enabled = false;
        }
        else
        {
            GetComponent<Collider>().enabled = true;

        }


        if (mainScript.player.parentPlatform == transform)
        {

            // Probes start 16 units to each side across liftDir and 16 ahead along it, about the
            // lift's edges, and look 2 units for ground so the lift stops at walls.
            Vector3 side = moveHorz ? Vector3.up : Vector3.right;
            Vector3 offset_right = transform.position + side * 16;
            Vector3 offset_left = transform.position - side * 16;

            offset_right += liftDir * 16;
            offset_left += liftDir * 16;

            if (!Physics.Raycast(offset_right, liftDir, 2, 1 << MainScript.LAYER_GROUND) && !Physics.Raycast(offset_left, liftDir, 2, 1 << MainScript.LAYER_GROUND))
            {
                // For example, maxLiftTiles 5 lets the lift travel up to 160 units from start.
                if ((liftUpOrRight && axisPos < (maxLiftTiles * 32) + axisStart) ||
                 (!liftUpOrRight && axisPos > axisStart - (maxLiftTiles * 32)))
                {

                    transform.Translate(liftDir * Time.deltaTime * 32 * rate_up);
                }
            }
        }
        else
        {
            if ((liftUpOrRight && axisPos > axisStart) ||
                 (!liftUpOrRight && axisPos < axisStart))
            {
                transform.Translate(fallDir * Time.deltaTime * 32 * rate_down);
            }
            else
            {
                // Snaps back to exactly start_pos once the lift passes it, so overshoot from the
                // last frame's step is removed.
                transform.position = start_pos;
            }
        }

    }
}
