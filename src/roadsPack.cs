/*
 * Holds an Inspector-set array of road GameObjects as one group.
 */
using UnityEngine;

public class roadsPack: MonoBehaviour {
	public GameObject[] roadGroup;
}
