using UnityEngine;
using UnityEngine.UI;
using EVP;

public class rotateCar : MonoBehaviour {
    VehicleController myCar;

	// Use this for initialization
	void Start () {
        myCar = this.GetComponent<VehicleController>();
	}
	
	// Update is called once per frame
	void Update () {
        // Spins 45 degrees per second with the handbrake held on.
        this.transform.Rotate(0,Time.deltaTime*45,0);
        myCar.handbrakeInput = 1;
    }
}
