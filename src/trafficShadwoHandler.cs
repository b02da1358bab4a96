/*
 * Five times a second, after a one-second delay, keeps the shadow object active only while the
 * player is near and the body is visible.
 */
using UnityEngine;

public class trafficShadwoHandler : MonoBehaviour
{
    Transform target;
    public GameObject shadow;
    public Renderer body;
    private void Awake()
    {
        // Needs worldControl.wc assigned before this Awake runs.
        target = worldControl.wc.playerTransform;
    }

    // Start is called before the first frame update
    void Start()
    {
        InvokeRepeating("optimizedUpdate", 1f, 0.2f);
    }

    void optimizedUpdate()
    {
        if (Vector3.Distance(transform.position, target.position) < 75f && body.isVisible)
        {
            shadow.SetActive(true);
        }
        else
        {
            shadow.SetActive(false);
        }
    }
}
