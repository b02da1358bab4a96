/*
 * Hides this renderer while the player is 100 units or more away, checking every 0.3 seconds after
 * a one-second delay.
 */
using UnityEngine;

public class foilageHandler : MonoBehaviour {

	Transform target;
	Renderer rnd;
	void Start () {
		target = worldControl.wc.playerTransform;
		rnd = GetComponent<Renderer>();
		InvokeRepeating("optimizedUpdate", 1, .3f);
	}
	
	void optimizedUpdate(){
		if(Vector3.Distance(transform.position, target.position) < 100){
			rnd.enabled = true;
		}else{
			rnd.enabled = false;
		}
	}
		
}
