/*
 * Moves a hopping creature that rests at its starting height and jumps in damped, bouncing arcs
 * within a fixed range either side of where it was placed. Start records home and range. Update
 * switches between SITTING, which waits a random time and turns toward home, and JUMPING, which
 * runs until a bounce is too weak to continue.
 */
using UnityEngine;

public class CritterScript : MonoBehaviour {
    public float minWaitTime = 0.5f;
    public float maxWaitTime = 5.0f;

    public float landedTime = -1.0f;
    public float waitTime;

    public float minHorzSpeed = 10.0f;
    public float horzSpeed = 30.0f;
    public float horzCurrent;

    public float minVertSpeed = 50.0f;
    public float vertSpeed = 120.0f;
    public float vertCurrent = 0.0f;
    public float vertDecel = 150.0f;
    public float landVertSpeed = 15.0f;

    public float landDecelFactor = 0.65f;

    public float maxDistanceTiles = 4.0f;

    public float curveDistance = 10.0f;
    public float curveDecel = 100.0f;
    
    public bool isFacingLeft;

    private tk2dSprite sprite;

    private float baseY;
    private float baseX;
    public float leftBoundX;
    public float rightBoundX;

    public static byte SITTING = 0;
    public static byte JUMPING = 1;
    public byte status = SITTING;

    // Use this for initialization
    void Start()
    {
        sprite = GetComponent<tk2dSprite>();
        baseY = transform.position.y;
        baseX = transform.position.x;
        // Range is 32 units per tile either side of home: with maxDistanceTiles 4 that is baseX ±
        // 128.
        leftBoundX = baseX - (32.0f * maxDistanceTiles);
        rightBoundX = baseX + (32.0f * maxDistanceTiles);
        landedTime = Time.time;
        waitTime = Random.Range(minWaitTime, maxWaitTime);

        // Half the critters are nudged just right of home. The facing checks treat x > baseX as
        // face-left, so at exactly baseX every first jump would go right.
        if (Random.Range(0.0f, 1.0f) >= 0.5f)
        {
            transform.Translate(Vector3.right * 0.01f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (status == SITTING)
        {
            // Halfway through the rest the critter already turns toward home; the jump itself
            // comes at full waitTime.
            if (Time.time > landedTime + (waitTime / 2.0f))
            {
                if (transform.position.x > baseX)
                {
                    isFacingLeft = true;
                    sprite.FlipX = false;
                }
                else
                {
                    isFacingLeft = false;
                    sprite.FlipX = true;
                }
            }

            if (Time.time > landedTime + waitTime)
            {
                // Launch speeds are drawn fresh each jump, so arcs vary in height and length.
                horzCurrent = Random.Range(minHorzSpeed, horzSpeed);
                vertCurrent = Random.Range(minVertSpeed, vertSpeed);
                if (transform.position.x > baseX)
                {
                    isFacingLeft = true;
                    sprite.FlipX = false;
                }
                else
                {
                    isFacingLeft = false;
                    sprite.FlipX = true;
                }
                
                if (this.GetComponent<Renderer>().isVisible)
                {
                    MainScript.PlaySound("CritterJump", false, false);
                }

                status = JUMPING;
            }
        }
        else if (status == JUMPING)
        {
            // vertDecel acts as gravity: at 150, upward speed drops 150 units/s every second, and
            // the arc peaks when it crosses zero.
            vertCurrent -= vertDecel * Time.deltaTime;
            float delta = vertCurrent * Time.deltaTime;
            // Ground is tested only while descending, and only against baseY.
            if (delta <= 0.0f)
            {
                if (transform.position.y + delta < baseY)
                {
                    // A bounce reverses vertical speed and scales both speeds by landDecelFactor.
                    // Falling at -100 gives 65 upward and still bounces; -20 gives 13, below
                    // landVertSpeed 15, so the critter lands.
                    vertCurrent = (-vertCurrent) * landDecelFactor;
                    horzCurrent = horzCurrent * landDecelFactor;
                    if (vertCurrent < landVertSpeed)
                    {
                        vertCurrent = 0.0f;
                        status = SITTING;
                        landedTime = Time.time;
                        // Snaps exactly onto baseY and draws a new rest time; the return skips
                        // this frame's movement.
                        transform.position = new Vector3(transform.position.x, baseY, transform.position.z);
                        waitTime = Random.Range(minWaitTime, maxWaitTime);
                        return;
                    }
                }
            }
            // Edge braking can push horzCurrent below zero; clamping stops the critter from
            // sliding backwards.
            if (horzCurrent <= 0.0f)
            {
                horzCurrent = 0.0f;
            }
            if (isFacingLeft)
            {
                // If the next step would cross the range edge the critter turns around; within
                // curveDistance of the edge it brakes by curveDecel per second.
                if (transform.position.x - (horzCurrent * Time.deltaTime) < leftBoundX)
                {
                    isFacingLeft = false;
                    sprite.FlipX = true;
                }
                else if (transform.position.x < leftBoundX + curveDistance)
                {
                    horzCurrent -= curveDecel * Time.deltaTime;
                }
            }
            else
            {
                if (transform.position.x + (horzCurrent * Time.deltaTime) > rightBoundX)
                {
                    isFacingLeft = true;
                    sprite.FlipX = false;
                }
                else if (transform.position.x > rightBoundX - curveDistance)
                {
                    horzCurrent -= curveDecel * Time.deltaTime;
                }
            }

            transform.Translate(Vector3.up * vertCurrent * Time.deltaTime);
            transform.Translate((isFacingLeft ? Vector3.left : Vector3.right) * horzCurrent * Time.deltaTime);
        }
    }

    void OnBecameVisible()
    {
    }
}
