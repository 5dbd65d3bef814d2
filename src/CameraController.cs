/*
 * Moves the camera after the player within fixed world bounds. LateUpdate calls DoCameraMove only
 * when allowCameraMove is set and lockCamera is not. Running it there means the player has already
 * moved this frame. ResetCamera and SetStartPosition let other code pull the camera back toward a
 * stored start point.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public Vector3 startPosition;
    public GameObject player;

    [HideInInspector]
    public bool allowCameraMove;
    [HideInInspector]
    public bool lockCamera;
    [HideInInspector]
    public bool lockCameraStartingState;

    // Use this for initialization
    void Start ()
    {
        
    }

    public void SetStartPosition(Vector3 position)
    {
        startPosition = position;
    }

    /// <summary>
    /// Each call covers half the remaining distance, so it has to be called repeatedly to get
    /// close.
    /// </summary>
    public void ResetCamera()
    {
        transform.position = Vector3.Lerp(transform.position,startPosition,0.5f);
    }

    public void DoCameraMove()
    {
        if (player == null)
        {
            return;
        }
        Vector3 playerPosition = player.transform.position;
        float newY = this.transform.position.y;
        float newX = this.transform.position.x;
        // Near the player (under 5 units), the camera stays put unless it lags by more than 4
        // units. Farther away, it moves 20% of the gap per call. For example, camera x 10 and
        // player x 20 gives x = 12.
        if (Mathf.Abs(newX - playerPosition.x) < 5)
        {
            newX = Mathf.Clamp(newX, playerPosition.x - 4, playerPosition.x+ 4);
        }
        else
        {
            newX = Mathf.Lerp(newX, playerPosition.x, 0.2f);
        }
        if (Mathf.Abs(newY- playerPosition.y) < 5)
        {
            newY = Mathf.Clamp(newY, playerPosition.y - 4, playerPosition.y + 4);
        }
        else {
            newY = Mathf.Lerp(newY, playerPosition.y, 0.2f);
        }

        // The world limits apply after following, so they win. x stays between 0 and 100, and y
        // between -100 and -10.
        newY = Mathf.Clamp(newY, -100, -10);
        newX = Mathf.Clamp(newX, 0, 100);


        this.transform.position = new Vector3(newX, newY, this.transform.position.z);
    }

    // Update is called once per frame
    void FixedUpdate ()
    {
        
    }

 	void Update()
    {
        
    }

    void LateUpdate() {
        if (allowCameraMove && !lockCamera) {
            DoCameraMove();
        }
    }
}
