using UnityEngine;

public class rotatePedestal : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Spins 45 degrees per second about the vertical axis.
        this.transform.Rotate(0, Time.deltaTime * 45, 0);
    }
}
