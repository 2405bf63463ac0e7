using UnityEngine;

public class LimitScript : MonoBehaviour {
    public bool lock_camera;

    //Must equal the number of limit cubes exactly
    static int count = 0;
    void OnLevelWasLoaded(int level)
    {
        count = 0;
    }

    // Use this for initialization
    void Start () {

        //count is a static variable since there can be many limitscript objects in a level, we need to keep
        //track of which index it is, so we know when we are at the last limitscript object, to then set the limits
        CameraScript.m_instance.limits.Add(this);
        count++;
        // Limits are applied after four markers, or early when a marker locks the camera; the
        // count then restarts for the next group.
        if (count == 4 || lock_camera)
        {
            CameraScript.m_instance.SetLimits();
            count = 0;
        }
    }
}
