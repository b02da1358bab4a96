using UnityEngine;

public class snowFollow : MonoBehaviour {
    Transform target;

    void Awake()
    {
        // Snow only exists on the roads2 track; elsewhere it removes itself.
        if (DATA.gameData.lvltrack!="roads2") Destroy(gameObject);
    }

    // Use this for initialization
    void Start () {
        target = worldControl.wc.playerTransform;
    }
	
	// Update is called once per frame
	void Update () {
        // Follows the player on X and Z, keeping its own height.
        transform.position = new Vector3(target.position.x, transform.position.y, target.position.z);
    }
}
