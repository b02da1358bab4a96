using UnityEngine;

public class tfcWheelRoatate : MonoBehaviour {
    public float wheelRadius;
    public trafficDriver driverScript;

    void Update()
    {
        if (!driverScript.crashed && Vector3.Distance(worldControl.wc.playerTransform.position, transform.position) < 15) //optimize: only update near player
        {
            // Speed over circumference gives turns per second.
            transform.Rotate(Time.deltaTime * 360 * (driverScript.speed / (2 * Mathf.PI * wheelRadius)), 0, 0); //360 degrees per rotation
        }
    }
}
