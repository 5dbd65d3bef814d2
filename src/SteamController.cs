/*
 * When doCountdown is set, counts stopEmissionAfter down each frame, then stops the particle
 * system and destroys the object destroyTime seconds later.
 */
using UnityEngine;

public class SteamController : MonoBehaviour
{
    public bool doCountdown = false;
    public float stopEmissionAfter = 0.5f;
    public float destroyTime = 1.0f;

	// Use this for initialization
	void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		if(doCountdown)
        {
            stopEmissionAfter -= Time.deltaTime;
            if(stopEmissionAfter < 0.0f)
            {
                GetComponent<ParticleSystem>().Stop();
                doCountdown = false;
                Destroy(gameObject, destroyTime);
            }
        }
	}
}
