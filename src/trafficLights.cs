/*
 * Drives one vehicle's indicator and brake-light objects from two flags the vehicle code sets,
 * flashState and brakesOn. All six lights start hidden. Update turns every light to face the main
 * camera each frame and shows the brake pair while brakesOn holds. flashLights runs every half
 * second, starting one second in, and blinks indicator pairs according to flashState.
 */
using UnityEngine;

public class trafficLights : MonoBehaviour {

	/// <summary>
	/// Any value other than 0, 1 or 2 takes the final branch of flashLights and blinks all four
	/// indicators.
	/// </summary>
	public int flashState; //0off 1l 2r 3on
	public bool brakesOn;
	private Transform mainCamera;
	public Transform BLL;
	public Transform BLR;
	public Transform RBL;
	public Transform RBR;
	public Transform FBR;
	public Transform FBL;

	void Start () {
		mainCamera = GameObject.FindGameObjectWithTag ("MainCamera").transform;
		RBL.gameObject.SetActive (false);
		RBR.gameObject.SetActive (false);
		FBR.gameObject.SetActive (false);
		FBL.gameObject.SetActive (false);
		BLL.gameObject.SetActive (false);
		BLR.gameObject.SetActive (false);
		InvokeRepeating ("flashLights", 1, 0.5f);
	}

	void Update () {
		// This tests Unity's overloaded null check, which also fires once the cached camera object
		// is destroyed, so a replacement camera is picked up again.
		if (!mainCamera) {
			mainCamera = GameObject.FindGameObjectWithTag ("MainCamera").transform;
		}
		RBL.LookAt (mainCamera.position);
		RBR.LookAt (mainCamera.position);
		FBL.LookAt (mainCamera.position);
		FBR.LookAt (mainCamera.position);
		BLL.LookAt (mainCamera.position);
		BLR.LookAt (mainCamera.position);

		if (brakesOn) {
			BLL.gameObject.SetActive (true);
			BLR.gameObject.SetActive (true);
		} else {
			BLL.gameObject.SetActive (false);
			BLR.gameObject.SetActive (false);
		}
	}

	void flashLights(){
		
		if (flashState == 0) {
			RBL.gameObject.SetActive (false);
			RBR.gameObject.SetActive (false);
			FBR.gameObject.SetActive (false);
			FBL.gameObject.SetActive (false);
		} else if (flashState == 1) {
			// The other side's pair is switched off first, so switching from left to right leaves
			// no stale light lit.
			RBR.gameObject.SetActive (false);
			FBR.gameObject.SetActive (false);
			// Each call flips the pair's state, so at the half-second interval one full on-off
			// blink lasts one second.
			if (RBL.gameObject.activeSelf) {
				RBL.gameObject.SetActive (false);
				FBL.gameObject.SetActive (false);
			} else {
				RBL.gameObject.SetActive (true);
				FBL.gameObject.SetActive (true);
			}

		} else if (flashState == 2) {
			RBL.gameObject.SetActive (false);
			FBL.gameObject.SetActive (false);
			if (RBR.gameObject.activeSelf) {
				RBR.gameObject.SetActive (false);
				FBR.gameObject.SetActive (false);
			} else {
				RBR.gameObject.SetActive (true);
				FBR.gameObject.SetActive (true);
			}
		} else {
			// RBL's state alone decides the whole set, so all four indicators flip together.
			if(RBL.gameObject.activeSelf){
			RBR.gameObject.SetActive (false);
			RBL.gameObject.SetActive (false);
			FBR.gameObject.SetActive (false);
			FBL.gameObject.SetActive (false);
			} else {
				RBR.gameObject.SetActive (true);
				RBL.gameObject.SetActive (true);
				FBR.gameObject.SetActive (true);
				FBL.gameObject.SetActive (true);
			}
		}
	}
}
