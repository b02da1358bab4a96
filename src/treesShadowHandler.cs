/*
 * Polls the player's distance five times a second, starting one second in, and enables this
 * object's renderer only within 100 units.
 */
using UnityEngine;

public class treesShadowHandler : MonoBehaviour
{
    Transform target;
    Renderer rnd;

    // Start is called before the first frame update
    void Start()
    {
        target = worldControl.wc.playerTransform;
        rnd = GetComponent<Renderer>();

        // Scheduled after both fields are cached, so the first poll already has them set.
        InvokeRepeating("optimizedUpdate", 1f, 0.2f);

    }

    void optimizedUpdate()
    {
        if (Vector3.Distance(transform.position, target.position) < 100f)
        {
            rnd.enabled = true;
        }
        else
        {
            rnd.enabled = false;
        }
    }
}
