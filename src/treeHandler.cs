/*
 * Five times a second, after a one-second delay, enables this object's renderer only while the
 * player is within 250 units and hides it beyond that.
 */
using UnityEngine;

public class treeHandler : MonoBehaviour
{
    Transform target;
    Renderer rnd;

    // Start is called before the first frame update
    void Start()
    {
        target = worldControl.wc.playerTransform;
        rnd = GetComponent<Renderer>();

        InvokeRepeating("optimizedUpdate", 1f, 0.2f);

    }

    void optimizedUpdate()
    {
        // The comparison is strict, so at exactly 250 units the renderer turns off.
        if (Vector3.Distance(transform.position, target.position) < 250f)
        {
            rnd.enabled = true;
        }
        else
        {
            rnd.enabled = false;
        }
    }
}
