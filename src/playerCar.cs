using UnityEngine;
using System.Collections;
using EVP;

/// <summary>
/// The player's car. tuneCar applies this car's upgrade levels from DATA, each level adding
/// upgradeStep of the base value; resetCar puts the car back on the road.
/// </summary>
public class playerCar : MonoBehaviour {

	public float astForce;
	public Transform camPosNose;
	public int carIndex; // this car's place in DATA's car arrays
	public float drivePower = 6000;
	public float topSpeed = 45;
	public float brakePower = 12000;
	public float upgradeStep = 0.1f;

	public void tuneCar(){
		VehicleController vc = GetComponent<VehicleController>();
		vc.maxDriveForce = drivePower * (1 + upgradeStep * DATA.gameData.carUpgradePower[carIndex]);
		vc.maxSpeedForward = topSpeed * (1 + upgradeStep * DATA.gameData.carUpgradeSpeed[carIndex]);
		vc.maxBrakeForce = brakePower * (1 + upgradeStep * DATA.gameData.carUpgradeBrakes[carIndex]);
	}

	// Stopped and held at the reset point for half a second, then let go.
	public IEnumerator resetCar(){
		Rigidbody rb = GetComponent<Rigidbody>();
		transform.position = worldControl.wc.playerResetPos.position;
		transform.rotation = worldControl.wc.playerResetPos.rotation;
		rb.velocity = Vector3.zero;
		rb.isKinematic = true;
		yield return new WaitForSeconds(0.5f);
		rb.isKinematic = false;
	}
}
