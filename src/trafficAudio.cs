using UnityEngine;

public class trafficAudio : MonoBehaviour {
    public AudioSource Engine;
    public trafficDriver driverScript;
    Transform target;
    void Start()
    {
        // Throws if no object is tagged Player when this starts.
        target = GameObject.FindGameObjectWithTag("Player").transform;

        // Checked twice a second after a one-second delay, and the player is found again if it was
        // lost.
        InvokeRepeating("audioUpdate", 1, 0.5f); //check attenuation, player disappear at long distance issue

    }

    void audioUpdate()
    {
        //update target
        if (!target) target = GameObject.FindGameObjectWithTag("Player").transform;
        //outside of active distance attenuation off
        if (Vector3.Distance(transform.position, target.position)<60) Engine.enabled = true;
        else Engine.enabled = false;
        //pitch
        Engine.pitch = Mathf.Clamp(0.1f*driverScript.speed+0.7f,1,2);
    }
}
