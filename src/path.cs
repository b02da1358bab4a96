/*
 * Holds a direction string set in the Inspector; Start does nothing.
 */
using UnityEngine;

public class path : MonoBehaviour
{
    public string direction;

    void Start()
    {
        	
    }
}
