/*
 * Links this box collider to overlapping colliders tagged "Lightning", passing two end points to
 * their LightningAttractor and showing its lightning until they leave.
 */
using UnityEngine;

public class LightningTrigger : MonoBehaviour {

	private BoxCollider2D col;

	// Use this for initialization
	void Start () {
		col = GetComponent<BoxCollider2D> ();

	}

	public void OnTriggerStay2D(Collider2D other) {
		if (other.tag == "Lightning") {
			LightningAttractor ttc = other.GetComponent<LightningAttractor> ();
			Vector3 closestPoint = col.bounds.ClosestPoint (other.transform.position);
			// The start point sits half a unit from the other object's centre toward the nearest
			// point on this box.
			Vector3 closestPoint2 = other.transform.position + (closestPoint-other.transform.position).normalized*.5f; 
			ttc.SetPositions (closestPoint2,closestPoint);
			ttc.lightning.SetActive (true);
		}

	}

	public void OnTriggerEnter2D(Collider2D other) {
		if (other.tag == "Lightning") {
			LightningAttractor ttc = other.GetComponent<LightningAttractor> ();
			Vector3 closestPoint = col.bounds.ClosestPoint (other.transform.position);
			// On entry the start point is instead the nearest point of the other collider's own
			// bounds.
			Vector3 closestPoint2 = other.bounds.ClosestPoint (closestPoint);
			ttc.SetPositions (closestPoint2,closestPoint);
			ttc.lightning.SetActive (true);
		}
	}
	
	public void OnTriggerExit2D(Collider2D other) {
		// Exit has no tag check, so any leaving collider with a LightningAttractor gets its
		// lightning hidden.
		LightningAttractor ttc = other.GetComponent<LightningAttractor> ();
		if (ttc != null) {
			ttc.lightning.SetActive (false);
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
