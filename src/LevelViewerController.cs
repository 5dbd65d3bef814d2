/*
 * Lets the player look around the level while viewing is allowed: one finger pans, two fingers
 * pinch-zoom, and three fingers turn the camera about its y axis. ReturnCamera eases the camera
 * back to the pause view, then hands control back to the player's Selector and the
 * CameraController.
 */
using System.Collections;
using UnityEngine;

public class LevelViewerController : MonoBehaviour
{
	private Camera cam;

    public bool allowLevelView;

    /// <summary>
    /// ReturnCamera moves the camera back to this position and field of view.
    /// </summary>
    public Vector3 viewOnPause;
    public float fieldOfViewOnPause;
    public Quaternion originalRotation;

    public float perspectiveZoomSpeed = 0.5f;
    public float orthoZoomSpeed = 0.5f;

    private void Start()
    {
        cam = GetComponent<Camera>();
        originalRotation = transform.rotation;
    }

    public void ReturnCamera()
    {
        StartCoroutine(DoReturnCamera());
    }

    private IEnumerator DoReturnCamera()
    {
        bool doReturn = true;
        GameController gc = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
        // Moves at 200 units per second and halves the field-of-view and rotation gaps each frame.
        // The loop ends only when all three match their targets exactly, or when the
        // GameController reports its own camera reset running.
        while (doReturn && gc.resetCameraCoroutineIsRunning == false)
        {
            transform.position = Vector3.MoveTowards(transform.position, viewOnPause, 200f * Time.deltaTime);
            cam.fieldOfView = Mathf.Lerp(cam.fieldOfView, fieldOfViewOnPause, 0.5f);
            transform.rotation = Quaternion.Slerp(transform.rotation, originalRotation, 0.5f);

            if (transform.position == viewOnPause && cam.fieldOfView == fieldOfViewOnPause && Quaternion.Angle(transform.rotation, originalRotation) == 0)
            {
                doReturn = false;
            }
            yield return null;
        }
        // The player needs a Selector component; control passes back only after the loop ends.
        GameObject player = gc.player;
        if (player != null)
        {
            player.GetComponent<Selector>().enabled = true;
        }
        allowLevelView = false;
        cam.GetComponent<CameraController>().enabled = true;
    }

	void Update ()
	{
        if (!allowLevelView)
        {
            return;
        }
        // pan
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            // Touch movement is scaled by 0.1 and subtracted, so the scene follows the finger: a
            // 40 px drag to the right moves the camera 4 units left. The position is then clamped
            // to ±50 in x and ±30 in y.
            Vector3 position = new Vector3(touch.deltaPosition.x * 0.1f, touch.deltaPosition.y * 0.1f);
            if (touch.phase == TouchPhase.Moved)
            {
                cam.transform.position -= position;
                float maxClampValueX = 50f;
                float maxClampValueY = 30f;
                float x = cam.transform.position.x;
                float y = cam.transform.position.y;
                cam.transform.position = new Vector3(Mathf.Clamp(x, -maxClampValueX, maxClampValueX), Mathf.Clamp(y, -maxClampValueY, maxClampValueY), cam.transform.position.z);
            }
        }
        // zoom
        else if (Input.touchCount == 2)
        {
            // Store both touches.
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            // Find the position in the previous frame of each touch.
            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            // Find the magnitude of the vector (the distance) between the touches in each frame.
            float prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

            // Find the difference in the distances between each frame.
            float deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

            // test camera mode
            if (cam.orthographic)
            {
                // If the camera is orthographic...
                // ... change the orthographic size based on the change in distance between the touches.
                cam.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;

                // Make sure the orthographic size never drops below 0.1.
                cam.orthographicSize = Mathf.Max(cam.orthographicSize, 0.1f);
            }
            else
            {
                // Otherwise change the field of view based on the change in distance between the touches.
                cam.fieldOfView += deltaMagnitudeDiff * perspectiveZoomSpeed;

                // Clamp the field of view to make sure it's between 60 and 100.
                cam.fieldOfView = Mathf.Clamp(cam.fieldOfView, 60f, 100f);
            }
        }
        else if (Input.touchCount == 3)
        {
            Touch one = Input.GetTouch(0);
            Touch two = Input.GetTouch(1);
            Touch three = Input.GetTouch(2);

            Touch temp;
            // Picks the highest touch (largest y); on a tie the earlier touch wins.
            if (one.position.y >= two.position.y)
            {
                temp = one;
            }
            else
            {
                temp = two;
            }
            if (three.position.y >= temp.position.y)
            {
                temp = three;
            }

            // Yaws by -dx/10 degrees, so 30 px to the right turns the camera -3°.
            cam.transform.Rotate(0, -temp.deltaPosition.x/10, 0);

            Vector3 euler = cam.transform.eulerAngles;
            // eulerAngles.y lies in [0, 360). Angles above 120 and up to 180 snap to 120, and
            // angles between 180 and 240 snap to 240, which keeps the yaw within 120° either side
            // of zero.
            if (euler.y > 120)
            {
                if (euler.y > 180 && euler.y < 240)
                {
                    euler.y = 240;
                }
                else if (euler.y > 120 && euler.y <= 180)
                {
                    euler.y = 120;
                }
                cam.transform.rotation = Quaternion.Euler(euler);
            }
        }
	}
}
