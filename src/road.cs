/*
 * Road segment that hides its spawn points at start; the first Player-tagged trigger entry makes
 * controlScript spawn a road.
 */
using UnityEngine;

public class road : MonoBehaviour
{
    public Transform plrStartPos;
    public Transform spawnNext;
    public worldControl controlScript;
    public GameObject spawnPoints;

    void Start()
    {
        disableSpawn();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            controlScript.spawnRoad();
            // Removing the trigger keeps each segment to one spawn.
            Destroy(GetComponent<Collider>());
        }
    }

    public void disableSpawn()
    {
        spawnPoints.SetActive(false);
    }
}
