/*
 * Five times a second, wheels of uncrashed traffic cars within 10 units of the player steer, if
 * steerable, and are kept wheelRadius above the road below.
 */
using UnityEngine;

public class tfcWheelParent : MonoBehaviour {
    public float wheelRadius;
    public LayerMask roadSurfaceMask;
    public bool steerable;
    public trafficDriver driverScript;

    void Start()
    {
        InvokeRepeating("OptimizedUpdate", 1f, 0.2f);
    }

    void OptimizedUpdate()
    {
        if (!driverScript.crashed && Vector3.Distance(worldControl.wc.playerTransform.position,transform.position)<10) //optimize: only update near player
        {
            //steerable wheel
            if (steerable && driverScript.speed > 0.2f)
            {
                // The speed check above 0.2 keeps this division from blowing up.
                transform.localEulerAngles = new Vector3(0, 35 * driverScript.steer / driverScript.speed, 0);
            }

            //correct position
            RaycastHit hit;
            if (Physics.Raycast(transform.position, Vector3.down, out hit, 1f, roadSurfaceMask))
            {
                // Either branch leaves the wheel wheelRadius above the hit, e.g. hit 0.5, radius
                // 0.3: down 0.2.
                if (hit.distance > wheelRadius)
                    transform.Translate(0, -(hit.distance - wheelRadius), 0, Space.World);
                else
                    transform.Translate(0, wheelRadius - hit.distance, 0, Space.World);
            }
        }
    }
}
