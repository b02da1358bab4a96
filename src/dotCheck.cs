/*
 * Each frame prints the dot of forward with the unit direction to target: 1 ahead, 0 beside, -1
 * behind.
 */
using UnityEngine;

public class dotCheck : MonoBehaviour {
    public Transform target;
    public float dot;

    void Update()
    {
        Vector3 dirForward = transform.TransformDirection(Vector3.forward);
        Vector3 dirToTarget = (target.position - transform.position);
        dot = Vector3.Dot(dirToTarget.normalized, dirForward);
        print(dot);
    }
}
