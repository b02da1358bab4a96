using UnityEngine;
using System.Collections;

/// <summary>
/// AI car. It steers to hold a set distance from the path, limits its speed to the lower of
/// targetSpeed and holdupSpeed, changes lanes, and hands itself to physics when it crashes.
/// </summary>
public class trafficDriver : MonoBehaviour {

	public Transform driverSensor;
	public Transform driverSensorB2;
	public Transform rotatePivot;
	public trafficLights lightsScript;
	public Renderer rndBody;
	public LayerMask pathMask;
	public LayerMask roadSurfaceMask;
	public LayerMask trafficMask;
	public bool changingLanes;

	public float steer;
	private float heightCorrection;
	public float oldD = -1;
	public float distF = -1;
	public float speed;
	public float targetSpeed;
	public float holdupSpeed;
	public string direction;
	public int lane;
	public bool laneJustChanged;
	Rigidbody rb;
	public bool crashed;
	public bool dying;

	// for PD controller
	float targetDistance; // distance from path when straight and we want to position ourselves in lower clipPoint in-front of us
	float drift;  // distance from target
	float deltaD; // it is distance difference between two last update, gives us tangent line estimation
	float deltaDTarget; // tangent estimation in target
	float deltaDDifference; // difference between tangent estimation and target
	float targetSteer;

	void Start () {
		
		laneJustChanged = false;

		InvokeRepeating ("driverUpdate", .1f, .3f); //no need to be real-time
		InvokeRepeating ("heightUpdate", .1f, .2f);
		InvokeRepeating ("changeSpeed", 1f, 3f);
		InvokeRepeating ("optimize", 1f, 3f);

		// A holdupSpeed of 100 means "not held up", because it is always above targetSpeed (20 to
		// 25).
		holdupSpeed = 100;
		speed = 14;
		targetSpeed = Random.Range (20f, 25f);

		rb = gameObject.GetComponent<Rigidbody>();
	}

	void Update () {
		if (!crashed) {
			// The car moves by transform, not by physics, until it has crashed.
			transform.Translate(0, 0, Time.deltaTime*(speed));
			transform.RotateAround (rotatePivot.position, Vector3.up, Time.deltaTime*speed*2*steer);
		}
	}

	void FixedUpdate () {

		if (!crashed) {
			// Speed creeps up by 0.05 or 0.03 per step but drops by 0.25, so cars brake much
			// faster than they accelerate.
			if (holdupSpeed >= targetSpeed) {
				if (speed < targetSpeed) {
					speed += 0.05f;
				} else {
					speed -= 0.25f;
				}
			} else if (speed < holdupSpeed) {
				speed += 0.03f;
			} else {
				speed -= 0.25f;
			}
		} else { lightsScript.brakesOn = true; }

		// Brake lights come on when speed is more than 3 above either limit.
		if ((speed - holdupSpeed )> 3 || (speed - targetSpeed) > 3 || crashed) {
			lightsScript.brakesOn = true;
		} else {
			lightsScript.brakesOn = false;
		}

		if (crashed) { //for some reason the car sometimes floats back up after being hit, hopefully this prevents it mostly
			if (transform.position.y > 1.5f) {
				if (rb.velocity.y > 0) {
					rb.velocity = new Vector3 (rb.velocity.x, 0, rb.velocity.z);
				}
			}
		}
	}

	void OnTriggerEnter (Collider other){ //process this vehicle crashing into something
		if (other.tag == "Traffic" || other.tag == "Player") {
			// Making the body non-kinematic with gravity hands the car to physics, and the forward
			// push carries its momentum into the crash.
			rb.interpolation = RigidbodyInterpolation.Interpolate;
			rb.useGravity = true;
			rb.isKinematic = false;
			crashed = true;
			rb.AddRelativeForce (Vector3.forward * speed * 50 * rb.mass);
			speed = 0;
			lightsScript.flashState = 3;
			// changeSpeed and optimize keep running after a crash, so crashed cars that have gone
			// out of view are still removed.
			CancelInvoke ("driverUpdate");
			CancelInvoke ("heightUpdate");
			CancelInvoke ("driverUpdate3");
			// The dying flag ensures only the first player hit starts flashAndKill.
			if (!dying && other.tag == "Player") {
				StartCoroutine (flashAndKill ());
			}
		}
	}

	void changeSpeed(){ //change speed periodically
		targetSpeed = Random.Range (20f, 25f);
	}

	void driverUpdate(){ //This function controls speed and lane changes
	
		// Wanted sideways distance from the path: 1.9 for lane 1, then each further lane is 3.7
		// more.
		if (lane == 4) {
			// 2x lane
			targetDistance = 13f;
		} else if (lane == 3) {
			// 2x lane
			targetDistance = 9.3f;
		} else if (lane == 2) {
			targetDistance = 5.6f;
		} else {
			targetDistance = 1.9f;
		}
			
		RaycastHit hit;
		// Casts a sideways ray of up to 15 units to the path. A miss means the car is off the
		// road, and it is destroyed.
		if (Physics.Raycast (driverSensor.position, driverSensor.TransformDirection (Vector3.right), out hit, 15, pathMask)) {
			oldD = distF;
			distF = hit.distance;
		} else {
			Destroy (gameObject);
		}
		// The first reading has nothing to compare against, so the rate term is zero.
		if (oldD < 0) {
			deltaD = 0;
		} else {
			deltaD = oldD - distF;
		}

		drift = targetDistance - distF;
		deltaDTarget = -drift / 6f;
		deltaDDifference = deltaDTarget - deltaD;
		targetSteer = Mathf.Clamp (2 * deltaDDifference, -1f, 1f);
		steer = Mathf.Lerp (steer, targetSteer, Time.fixedDeltaTime * 15f);


		// handle speed control
		bool inTraffic = false;
		if (Physics.SphereCast (driverSensor.position, 1.2f, driverSensor.TransformDirection (Vector3.forward), out hit, 80, trafficMask)) {
			if (hit.collider.gameObject.tag == "Traffic") { //traffic driver on radar
				trafficDriver tScript = hit.collider.gameObject.GetComponent<trafficDriver> (); //cache script on radar object
				if (tScript.direction == direction && tScript.lane == lane) { //same direction and same lane, follow behind it at same speed
					if (speed > tScript.speed) {		//slow down to match speed
						// Follows with a 3-unit gap, capped at targetSpeed. If this car is not
						// faster, holdupSpeed keeps its previous value.
						holdupSpeed = Mathf.Clamp (hit.distance - 3f, 0, targetSpeed);
					}
					if (tScript.speed < 1 && hit.distance < 5) {
						inTraffic = true; //check to see if we're stuck in traffic
					}
				} else if (tScript.crashed) { //in the other lane, it has crashed, slow down and follow
					holdupSpeed = Mathf.Clamp (hit.distance - 3f, 0, targetSpeed);
				} else {
					holdupSpeed = 100; //else don't worry
				}
			} else if (hit.collider.gameObject.tag == "Player") {
				holdupSpeed = Mathf.Clamp (hit.distance - 3f, 0, targetSpeed); //slow down for player car if we see it
			}
		} else {
			holdupSpeed = 100;
		}

		//now the BIG VISION. if something is close but we cant see it

		foreach( Transform t in worldControl.wc.liveTrafficF){
			if (t != null) {
				if (Vector3.Distance (transform.position, t.position) < 90 && Vector3.Dot (t.position - transform.position, transform.TransformDirection (Vector3.forward)) > 0) {

					if (speed - t.GetComponent<trafficDriver> ().speed > 10) {
						if (holdupSpeed > 10) {
							holdupSpeed = 10;
						}
						inTraffic = true;
					}
				}
			}
		}

		foreach( Transform t in worldControl.wc.liveTrafficB){
			if (t != null) {
				if (Vector3.Distance (transform.position, t.position) < 90 && Vector3.Dot (t.position - transform.position, transform.TransformDirection (Vector3.forward)) > 0) {

					if (speed - t.GetComponent<trafficDriver> ().speed > 10) {
						if (holdupSpeed > 10) {
							holdupSpeed = 10;
						}
						inTraffic = true;
					}
				}
			}
		}

		if (Vector3.Distance (transform.position, worldControl.wc.playerTransform.position) < 90 && Vector3.Dot (worldControl.wc.playerTransform.position - transform.position, transform.TransformDirection (Vector3.forward)) > 0) {
			if (speed - worldControl.wc.playerTransform.GetComponent<Rigidbody> ().velocity.magnitude > 10) {	
				if (holdupSpeed > 10) {
					holdupSpeed = 10;
				}
				inTraffic = true;
			}
		}

		//check to see if I want to change lanes
		if (holdupSpeed < 100 || Random.Range(0,1000) > 950) {
			if (!laneJustChanged && !inTraffic) {
				attemptLaneChange ();
			}
		}

	}
	
	void heightUpdate (){ //measures height above the road surface
		RaycastHit hit;
		if (Physics.Raycast (driverSensor.position, driverSensor.TransformDirection (Vector3.down), out hit, 5, roadSurfaceMask)) {
			if (hit.distance > 1.01f) {
				heightCorrection = -(hit.distance - 1.01f);
			} else {
				heightCorrection = 1.01f - hit.distance;
			}
		}
	}

	void driverUpdate3 () {
	}

	void optimize () { //destroy some traffic

		// A stopped car more than 20 units from the player is removed once it is out of view.
		if (speed < 0.5f && Vector3.Distance (worldControl.wc.playerTransform.position, transform.position) > 20 && !rndBody.isVisible) {
			Destroy (gameObject);
		}
		// Rear cars are removed once the player has passed them by more than 50 units. Forward
		// cars are removed when they are more than 100 behind and the player is over 10 faster.
		if (direction == "B" && Vector3.Dot (transform.TransformDirection (Vector3.forward), worldControl.wc.playerTransform.position - transform.position) < 0) {	
			if (Vector3.Distance (transform.position, worldControl.wc.playerTransform.position) > 50) {
				Destroy (gameObject);
			}
		}
		if (direction == "F" && Vector3.Dot (transform.TransformDirection (Vector3.forward), worldControl.wc.playerTransform.position - transform.position) > 0) {	
			if (Vector3.Distance (transform.position, worldControl.wc.playerTransform.position) > 100) {
				if (worldControl.wc.playerTransform.GetComponent<Rigidbody> ().velocity.magnitude - speed > 10) {
					Destroy (gameObject);
				}
			}
		}
		if (!rndBody.isVisible && crashed) {
			Destroy (gameObject);//destroy no longer needed crashed cars
		}
	}

	void attemptLaneChange(){ //see if we can change lanes, check for nearby obstructions
		bool success = true;

		// Within 50 units, any other car in the same direction blocks the change if it is
		// signalling, within 30 units, or more than 2 off this car's speed. The player blocks it
		// the same way.
		Collider[] targets = Physics.OverlapSphere(transform.position, 50, trafficMask);
		for(int i=0; i < targets.Length; i++) {
			if( targets[i].gameObject.tag == "Player") {
				if (targets[i].gameObject.GetComponent<Rigidbody> ().velocity.magnitude - speed > 2 || targets[i].gameObject.GetComponent<Rigidbody> ().velocity.magnitude - speed < -2) {
					// if the player is nearby and not at our speed, dont lane change
					success = false;
				} else if (Vector3.Distance (transform.position, targets [i].transform.position) < 30) {
					success = false;
				}
			} else if (targets[i].gameObject.GetComponent<trafficDriver> ().direction == direction && targets[i].gameObject.GetComponent<trafficDriver> ().lane != lane) {
				if (targets[i].gameObject.GetComponent<trafficDriver> ().changingLanes == true) { 
					// if this car is changing lanes, dont jostle for a spot
					success = false;
				}else if (targets[i].gameObject.GetComponent<trafficDriver> ().speed - speed > 2 || targets[i].gameObject.GetComponent<trafficDriver> ().speed - speed < -2)  { 
					//we only swap if this other car is same speed
					success = false;
				} else if (Vector3.Distance (transform.position, targets[i].transform.position) < 30) { 
					// if this car is nearby, dont lane change either
					success = false;
				}
			}
		}
		if (success) {
			StartCoroutine(changelane ());
		}
	}

	IEnumerator holdLane(){ //stick in new lane for a while
		yield return new WaitForSeconds (UnityEngine.Random.Range(5f,10f));
		laneJustChanged = false;
	}

	IEnumerator changelane(){ //process lane change as well as signaling
		// laneJustChanged is set at once and cleared by holdLane 5 to 10 seconds after the change
		// starts.
		laneJustChanged = true;
		changingLanes = true;
		StartCoroutine (holdLane ());
		int laneStep = 0;
		if (DATA.gameData.lvlLanes == 4) {
			if (lane == 1) {
				laneStep = 1;
			} else if (lane == 2) {
				if (UnityEngine.Random.Range (0, 2) == 0)
					laneStep = -1;
				else
					laneStep = 1;
			} else if (lane == 3) {
				if (UnityEngine.Random.Range (0, 2) == 0)
					laneStep = -1;
				else
					laneStep = 1;
			} else if (lane == 4) {
				laneStep = -1;
			}
		} else { //2 lane
			// On two-lane levels, lane 1 moves up and any other lane moves down.
			if (lane == 1) {
				laneStep = 1;
			} else {
				laneStep = -1;
			}
		}
		// State 1 flashes the left lights and state 2 the right ones.
		if (laneStep == 1) {
			lightsScript.flashState = 1;
		} else {
			lightsScript.flashState = 2;
		}
		// The lane number, and with it the steering target, switches after 1.5 s of signalling;
		// the indicator then runs 2 s longer.
		yield return new WaitForSeconds (1.5f);
		lane = lane + laneStep;
		yield return new WaitForSeconds (2);
		// Leaves state 3, set on a crash, untouched.
		if (lightsScript.flashState != 3) {
			lightsScript.flashState = 0;
		} 
		changingLanes = false;

	}

	IEnumerator flashAndKill () { //the build-up to exploding on the player when we hit them
		dying = true;
		
		// Passing true also gathers inactive children. Three seconds of waiting plus five 0.4 s
		// blinks removes the car about 5 s after the player hit.
		Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>(true);
		yield return new WaitForSeconds (3);
		for (int i = 0; i < 5; i++) {
			foreach (Renderer r in renderers) {
				r.enabled = false;
			}
			yield return new WaitForSeconds (0.2f);
			foreach (Renderer r in renderers) {
				r.enabled = true;
			}
			yield return new WaitForSeconds (0.2f);
		}
		Destroy (gameObject);
	}

	/// <summary>
	/// Runs on every removal path, so counts and lists stay in step. Any direction other than F is
	/// counted as rear.
	/// </summary>
	void OnDestroy(){ //decrement counters
		if (direction == "F") {
			worldControl.wc.liveTrafficF.Remove (transform);
			worldControl.wc.trafficCountF--;
		} else {
			worldControl.wc.liveTrafficB.Remove (transform);
			worldControl.wc.trafficCountB--;
		}
	}
}
