/*
 * Every half second, while the player is 200 to 300 units away, spawns cars at lane points spLane,
 * indexed by lane minus one. A direction is blocked when any of its live cars is within 20 units.
 * loadCar records each car in worldControl's count and live list.
 */
using UnityEngine;

public class trafficSpawner2 : MonoBehaviour {

	public Transform[] spLane;

	Transform player;
	bool freeF;
	bool freeB;

	void Start () {
		player = worldControl.wc.playerTransform;
		InvokeRepeating ("spawnTraffic", 0.1f, 0.5f);
		// On lvlFlow 2, lane points 3 and 4 are turned to face the opposite way, because they
		// carry the "B" cars.
		if (DATA.gameData.lvlFlow == 2) {
			spLane [2].Rotate (0, 180, 0);
			spLane [3].Rotate (0, 180, 0);
		}
	}

	void spawnTraffic(){

		// Both flags are reset on every call, so a blocked direction frees up once its cars move
		// more than 20 units away.
		freeF = true;
		freeB = true;

		if (Vector3.Distance (transform.position, player.position) > 200 && Vector3.Distance (transform.position, player.position) < 300) {
			
			foreach( Transform t in worldControl.wc.liveTrafficB){
				if( t!=null && Vector3.Distance (transform.position, t.position)<20){
					freeB=false;
				}
			}

			foreach( Transform t in worldControl.wc.liveTrafficF){
				if( t!=null && Vector3.Distance (transform.position, t.position)<20){
					freeF=false;
				}
			}

			if (DATA.gameData.lvlFlow == 2) {
				
				if (freeF && worldControl.wc.trafficCountF < DATA.gameData.MTF) {
					// The integer Random.Range excludes its upper bound, so (1, 3) gives lane 1 or
					// 2 and (3, 5) gives lane 3 or 4.
					loadCar ("F", Random.Range (1, 3));
				}

				if (Vector3.Dot (transform.TransformDirection (Vector3.forward), player.position - transform.position) < 0) {
					if( freeB && worldControl.wc.trafficCountB < DATA.gameData.MTB) {
						loadCar ("B", Random.Range (3, 5));
					}
				}

			} else if (DATA.gameData.lvlFlow == 1) {

				if (freeF && worldControl.wc.trafficCountF < DATA.gameData.MTF) {
					// The forward cap is checked once here, before a car is placed either in any
					// of lanes 1 to 4, or in one lane from 1–2 and another from 3–4.
					if (Random.Range (0, 2) == 0) {
						loadCar ("F", Random.Range (1, 5));
					} else {
						loadCar ("F", Random.Range (1, 3));
						loadCar ("F", Random.Range (3, 5));
					}
				}

			}

		}


	}

	void loadCar(string dir, int lane){
		if (dir == "F") {
			GameObject instance = Instantiate (worldControl.wc.traffic [Random.Range (0, worldControl.wc.traffic.Length)], spLane[lane-1].position, spLane[lane-1].rotation);
			instance.GetComponent<trafficDriver> ().speed = 20;
			instance.GetComponent<trafficDriver> ().lane = lane;
			instance.GetComponent<trafficDriver> ().direction = dir;
			instance.layer = 14;		// send object to front layer
			worldControl.wc.trafficCountF ++;
			worldControl.wc.liveTrafficF.Add(instance.transform);
		} else {
			GameObject instance = Instantiate (worldControl.wc.traffic [Random.Range (0, worldControl.wc.traffic.Length)], spLane[lane-1].position, spLane[lane-1].rotation);
			instance.GetComponent<trafficDriver> ().speed = 20;
			// "B" cars get their lane renumbered within their own carriageway: spawn point 3
			// becomes lane 2 and spawn point 4 becomes lane 1.
			if (lane==3) {
				instance.GetComponent<trafficDriver> ().lane = 2;
			} else {
				instance.GetComponent<trafficDriver> ().lane = 1;
			}
			instance.GetComponent<trafficDriver> ().direction = dir;
			instance.layer = 15;		// send object to rear layer
			worldControl.wc.trafficCountB ++;
			worldControl.wc.liveTrafficB.Add(instance.transform);
		}
	}
}
