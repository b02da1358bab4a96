using UnityEngine;

public class camFollow : MonoBehaviour {
	
	public Transform target;
	
	public float distance = 10.0f;
	public float height = 5.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;

	public float adjust;
	
	void Start(){
		// fetch specific player transform
		target = worldControl.wc.playerTransform;
		
	}
	
	void LateUpdate ()
	{
		if (!target){
			//if player isn't assigned to target, return
			return;
		}
		
		float wantedRotationAngle = target.eulerAngles.y + adjust;
		float wantedHeight = target.position.y + height;
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		// Damp the rotation around the y-axis
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		// Damp the height
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);

		// Convert the angle into a rotation
		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		// Set the position of the camera on the x-z plane to:
		// distance meters behind the target
		transform.position = target.position;
		// Only yaw is used, so the camera stays level behind the car whatever its pitch or roll.
		transform.position -= currentRotation * Vector3.forward * distance;
		
		// Set the height of the camera
		// Height is applied after the offset so it uses the damped value, not the target's own y.
		transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
		
		// Always look at the target
		transform.LookAt (target);
	}
		
}
