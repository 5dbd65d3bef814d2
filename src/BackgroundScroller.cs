using UnityEngine;

public class BackgroundScroller : MonoBehaviour {


    Camera cam;
    MeshRenderer mr;

// Use this for initialization
    void Start () {
	    cam = Camera.main as Camera;
        mr = GetComponent<MeshRenderer>();
    }
	
	// Update is called once per frame
	void Update () {
        
        
        // Moving the camera 30 units shifts the texture by one full tile. Camera y drives the
        // negated x offset, and camera x drives y.
        mr.material.SetTextureOffset("_MainTex", new Vector2(-(cam.transform.position.y / (float)30.0), (cam.transform.position.x / (float)30.0)));

	}

}
