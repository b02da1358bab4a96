/*
 * Holds the scene state other scripts read through the static wc. Awake loads the track pack and
 * player car named in DATA.gameData, builds three road segments and creates the live traffic
 * lists. Each physics step shifts the world back toward the origin. spawnRoad adds a segment ahead
 * and drops the oldest, and reloadWorld rebuilds all three.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class worldControl : MonoBehaviour {

	public static worldControl wc;

	public GameObject[] traffic;
	public List<Transform> liveTrafficF;
	public List<Transform> liveTrafficB;
	public Transform playerTransform;
	public Transform playerResetPos;
	public Transform mainCamera;
	public road road1;
	public road road2;
	public road road3;
	roadsPack tempPackX;
	public GameObject[] roadX;

	Vector3 resetValue;
	public int trafficCountF;
	public int trafficCountB;

	void Awake () {
		// Set in Awake, so scripts in the same scene can read wc from their own Start.
		wc = this;
		
		GameObject rPack = (GameObject)Instantiate (Resources.Load (DATA.gameData.lvltrack));
		roadX = rPack.GetComponent<roadsPack> ().roadGroup;
		GameObject plrCar = (GameObject)Instantiate (Resources.Load (DATA.gameData.lvlCar));
		playerTransform = plrCar.transform;

		setupRoads ();

		liveTrafficF = new List<Transform> ();
		liveTrafficB = new List<Transform> ();
	}
	void Start () {
		playerTransform.GetComponent<playerCar>().tuneCar ();
	}

	
	void FixedUpdate () {
		RelocateUpdate ();
	}

	void RelocateUpdate(){ //PROCESSES ORIGIN RELOCATION.

		resetValue = playerTransform.position;
		// The origin check uses the full vector, y included. For example, a player at (600, 2,
		// 700) has magnitude about 922, so everything shifts by (600, 0, 700) and the player ends
		// at (0, 2, 0).
		resetValue.y = 0;

		// Once the player is more than 900 units from the origin, the player, the roads and the
		// traffic all shift by the player's horizontal offset, so their relative positions stay
		// the same.
		if (playerTransform.position.magnitude > 900){
			playerTransform.position = playerTransform.position - resetValue;

			GameObject[] entitiesRes = GameObject.FindGameObjectsWithTag ("Road");
			foreach (GameObject entRes in entitiesRes) {
				entRes.transform.position = entRes.transform.position - resetValue;
			}

			GameObject[] entitiesT = GameObject.FindGameObjectsWithTag ("Traffic");
			foreach (GameObject entT in entitiesT) {
				entT.transform.position = entT.transform.position - resetValue;
			}
		}
	}

	public void spawnRoad(){
		// The integer Random.Range(0, 3) picks roadX index 0, 1 or 2.
		GameObject newRoad = Instantiate (roadX[Random.Range(0, 3)], road1.spawnNext.position, road1.spawnNext.rotation);
		road roadScript = newRoad.GetComponent<road> ();
		roadScript.controlScript = this;

		// The three references form a chain from back to front: road3, road2, road1. The oldest
		// segment is destroyed and the others move back one place.
		Destroy (road3.gameObject);
		road3 = road2;
		road2 = road1;
		road1 = roadScript;		
		// The reset point is always the start of the middle segment.
		playerResetPos = road2.plrStartPos;
	}

	public void setupRoads(){
		
		// The first segment sits 250 units behind the origin. The second is always roadX[2] and
		// holds the player start, and the third is chosen at random.
		GameObject newRoad = Instantiate (roadX[Random.Range(0, 3)], new Vector3 (0, 0, -250), Quaternion.identity);
		road roadScript =  newRoad.GetComponent<road> ();
		roadScript.controlScript = this;
		road3 = roadScript;

		Transform sp = roadScript.spawnNext;

		newRoad.GetComponent<BoxCollider> ().enabled = false; //disable first EndBox

		newRoad = Instantiate (roadX [2], sp.position, sp.rotation);
		roadScript = newRoad.GetComponent<road>();
		roadScript.controlScript = this;
		road2 = roadScript;
		sp = roadScript.spawnNext;
		
		playerTransform.position = roadScript.plrStartPos.position; //place our player correctly on road
		playerTransform.rotation = roadScript.plrStartPos.rotation;

		newRoad = Instantiate (roadX [Random.Range(0, 3)], sp.position, sp.rotation);
		roadScript = newRoad.GetComponent<road>();
		roadScript.controlScript = this;
		road1 = roadScript;

		playerResetPos = road2.plrStartPos;
	}

	/// <summary>
	/// Destroy takes effect only at the end of the frame. The half-second wait lets the old
	/// segments go before setupRoads builds new ones, and this must be started as a coroutine.
	/// </summary>
	public IEnumerator reloadWorld(){
		Destroy (road1.gameObject);
		Destroy (road2.gameObject);
		Destroy (road3.gameObject);
		
		yield return new WaitForSeconds (.5f);
		
		setupRoads ();
	}

}
