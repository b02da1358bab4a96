/*
 * Each frame stores and prints the angle, 0 to 180 degrees, between this object's forward axis and
 * the direction to target.
 */
using UnityEngine;

public class angleCheck : MonoBehaviour {
    public Transform target;
    public float angle;

    // Update is called once per frame
    void Update()
    {
        Vector3 vDirToTarget = target.position - transform.position;
        Vector3 vCarForward = transform.forward;
        angle = Vector3.Angle(vDirToTarget, vCarForward);
        print(angle);
    }
}
