using UnityEngine;

/// <summary>
/// Links one portal to another; connectedPortal is cleared while the ball passes through and
/// restored from disabledPortal.
/// </summary>
public class PortalController : MonoBehaviour {

    public GameObject connectedPortal;
    [HideInInspector]
    public GameObject disabledPortal;

	// Use this for initialization
	void Start () {
        // Keeps the link set in the Inspector so it can be restored after a pass.
        disabledPortal = connectedPortal;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
