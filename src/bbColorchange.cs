/*
 * Copies the colour of the light tagged Skylight onto this object's material once, when it starts.
 */
using UnityEngine;

public class bbColorchange : MonoBehaviour {

	Material mat;
	Light skyLight;
	// Use this for initialization
	void Start () {
		mat = this.gameObject.GetComponent<Renderer>().material;
		skyLight = GameObject.FindGameObjectWithTag("Skylight").GetComponent<Light>();
		doColorChange();
	}
	
	void doColorChange () {
		mat.color = skyLight.color;
	}
}
