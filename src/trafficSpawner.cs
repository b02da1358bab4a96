/*
 * Every half second, places a random traffic prefab at this spawner when no traffic-layer collider
 * is within 20 units and the player is between 200 and 300 units away. Per-direction counts on
 * worldControl are capped by MTF or MTB.
 */
using UnityEngine;

public class trafficSpawner : MonoBehaviour {

	public string direction;
	public bool oneWayExtra; //select to exclude this spawner from spawning on one-way roads
	Transform player;
	public LayerMask trafficLM;

	void Start () {
		player = worldControl.wc.playerTransform;
		// Destroy(this) removes only this component, leaving the GameObject in place.
		if (DATA.gameData.lvlLanes ==4 && direction == "B") {
			Destroy (this);
		} else if (DATA.gameData.lvlFlow == 2 && oneWayExtra) {
			Destroy (this);
		} else {
			InvokeRepeating ("spawnTraffic", 0.1f, 0.5f);
		}
	}
		
	void spawnTraffic(){
		if (!Physics.CheckSphere (transform.position, 20, trafficLM)) {
			// A negative dot product means the player lies behind the spawner's forward axis.
			if (direction == "B" && Vector3.Dot (transform.TransformDirection (Vector3.forward), player.position - transform.position) < 0) {
				return;		//if rear lane of traffic and player is behind the spawner, return
			}
		
			if (Vector3.Distance (transform.position, player.position) > 200 && Vector3.Distance (transform.position, player.position) < 300) {
				if (direction == "F" && worldControl.wc.trafficCountF < DATA.gameData.MTF) {
					GameObject instance = Instantiate (worldControl.wc.traffic [Random.Range (0, worldControl.wc.traffic.Length)], transform.position, transform.rotation);
					instance.GetComponent<trafficDriver> ().speed = 20;
					instance.layer = 14;		// send object to front layer
					worldControl.wc.trafficCountF++;
				} else if(direction == "B" && worldControl.wc.trafficCountB < DATA.gameData.MTB) {
					GameObject instance = Instantiate (worldControl.wc.traffic [Random.Range (0, worldControl.wc.traffic.Length)], transform.position, transform.rotation);
					instance.GetComponent<trafficDriver> ().speed = 20;
					instance.layer = 15;		// send object to rear layer
					worldControl.wc.trafficCountB++;
				}
			}
		}
	}

	/// <summary>
	/// Draws a half-transparent red sphere of radius 4 in the editor so the spawner can be located.
	/// </summary>
	void OnDrawGizmos(){
		Gizmos.color = new Color (1,0,0,0.5F);
		Gizmos.DrawSphere (transform.position, 4);
	}
}
