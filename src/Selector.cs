/*
 * Turns touch or mouse input into throws of the player's line. A press looks for a ThrowArea
 * collider within fatFingerRadius of the pointer, snaps the aim to that area's nearest point and
 * starts the LineController extending. While the line is connected, dragging moves the
 * JointController target, and a release resets the line. Outside sandbox mode, a press with no
 * ThrowArea nearby resets the line instead, and Update toggles the SpringJoint2D each frame.
 */
using UnityEngine;

public class Selector : MonoBehaviour {

    Camera cam;
    [HideInInspector]
    public Rigidbody2D rb;
    [HideInInspector]
    public LineController lc;
    /// <summary>
    /// Start does not assign sj or jc; Update and the move phase read them while lc.connected is
    /// true.
    /// </summary>
    [HideInInspector]
    public SpringJoint2D sj;
    [HideInInspector]
    public JointController jc;
    [HideInInspector]
    public ScaleChanger sc;
    public GameObject jointPrefab;
    GameController gameController;
    LevelController levelController;
    bool mousePhaseBegan;
    bool mousePhaseMoved;
    bool mousePhaseEnded;
    public bool allowThrow = true;
    public bool allowPlayerControl = true;
    /// <summary>
    /// Reused buffer for OverlapCircleNonAlloc, so at most 10 hits are reported per query.
    /// </summary>
    Collider2D[] overlaps = new Collider2D[10];
    float fatFingerRadius = 3.0f;

    // Use this for initialization
    void Start()
    {
        cam = Camera.main;
        lc = GetComponent<LineController>();
        rb = GetComponent<Rigidbody2D>();
        levelController = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>();
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (allowThrow)
        {
            if (Input.touchCount > 0 && allowPlayerControl)
            {
                HandleTouchPerspective();
            }

            if (lc.connected)
            {
                // The spring is off while the player is nearer the target than the joint distance,
                // so it pulls only from farther away; a distance of 3 with sj.distance 5 leaves it
                // off.
                if (Vector3.Distance(jc.nextPosition, transform.position) < sj.distance)
                {
                    sj.enabled = false;
                }
                else if (lc.connected && !sj.enabled)
                {
                    sj.enabled = true;
                }
            }
        }
        else
        {
            // Clearing allowThrow, as the player's ThrowArea exit does, drops the connection here.
            if (lc.connected)
            {
                lc.connected = false;
                lc.Reset();
            }
        }
    }

    /// <summary>
    /// Simulates touch phases from mouse input: the first call begins, the second moves, and
    /// mouseUp ends; the next call after an end begins again.
    /// </summary>
    public void HandleMouse(bool mouseUp = false)
    {
        if (!mousePhaseBegan && !mousePhaseMoved)
        {
            mousePhaseBegan = true;
            mousePhaseEnded = false;
        }
        else if (mousePhaseBegan && !mousePhaseMoved && !mousePhaseEnded)
        {
            mousePhaseMoved = true;
            mousePhaseBegan = false;
        }
        // Calls after the second match neither branch above, so the phase stays moved until
        // mouseUp; a mouseUp on the very first call ends the press in that same call, so no throw
        // begins.
        if (mouseUp)
        {
            mousePhaseEnded = true;
            mousePhaseBegan = false;
            mousePhaseMoved = false;
        }

        Vector3 mousePos = Input.mousePosition;
        // For a camera facing +z, using the camera's negated z as the depth makes
        // ScreenToWorldPoint land on the z = 0 plane.
        mousePos.z = -cam.transform.position.z;
        Vector2 mouseWorldPos = cam.ScreenToWorldPoint(mousePos);

        GameObject throwedObject = null;
        if (!gameController.sandboxMode)
        {
            Ray mouseRay = cam.ScreenPointToRay(mousePos);
            RaycastHit2D hit = Physics2D.GetRayIntersection(mouseRay);
            // Stale entries are cleared before each query, and the first ThrowArea in the results
            // wins.
            System.Array.Clear(overlaps, 0, 10);
            bool valid = false;
            int overlapCount = Physics2D.OverlapCircleNonAlloc(mouseWorldPos, fatFingerRadius, overlaps);
            if (overlapCount > 0)
            {
                for (int i = 0; i < overlapCount; i++)
                {
                    if (overlaps[i].tag == "ThrowArea")
                    {
                        sc = overlaps[i].GetComponent<ScaleChanger>();
                        // The aim is snapped to the area's bounds, so a press up to 3 units
                        // outside still lands on the area's edge.
                        mouseWorldPos = overlaps[i].bounds.ClosestPoint(mouseWorldPos);
                        valid = true;
                        throwedObject = overlaps[i].gameObject;
                        break;
                    }
                }
            }
            if (!valid)
            {
                // Extension stops only if the line is not yet connected, but the line is reset
                // either way.
                if (!lc.connected)
                {
                    lc.doExtend = false;
                }
                lc.Reset();
                return;
            }
        }

        if (mousePhaseBegan && !lc.connected)
        {
            if(rb.gravityScale != 1.0f)
            {
                // Gravity goes back to 1 on each new throw.
                rb.gravityScale = 1.0f;
            }
            lc.endPoint = mouseWorldPos;
            lc.doExtend = true;
            lc.Enable();
            levelController.TouchHit();
            levelController.ThrowerHit(throwedObject);
        }

        if (mousePhaseMoved && lc.connected)
        {
            jc.nextPosition = mouseWorldPos;
        }

        if (mousePhaseEnded)
        {
            if (!lc.connected)
            {
                lc.doExtend = false;
            }

            lc.Reset();
        }

        
    }

    /// <summary>
    /// Follows the same flow as HandleMouse, but reads the first touch's own phase instead of the
    /// simulated phase flags.
    /// </summary>
    public void HandleTouchPerspective()
    {
        Touch touch = Input.GetTouch(0);

        Vector3 touchPos = touch.position;
        touchPos.z = -cam.transform.position.z;
        Vector2 touchWorldPos = cam.ScreenToWorldPoint(touchPos);
        GameObject throwedObject = null;

        if (!gameController.sandboxMode)
        {
            Ray touchRay = cam.ScreenPointToRay(touchPos);
            RaycastHit2D hit = Physics2D.GetRayIntersection(touchRay);
            System.Array.Clear(overlaps, 0, 10);
            bool valid = false;
            int overlapCount = Physics2D.OverlapCircleNonAlloc(touchWorldPos, fatFingerRadius, overlaps);
            if (overlapCount > 0)
            {
                for (int i = 0; i < overlapCount; i++)
                {
                    if (overlaps[i].tag == "ThrowArea")
                    {
                        sc = overlaps[i].GetComponent<ScaleChanger>();
                        touchWorldPos = overlaps[i].bounds.ClosestPoint(touchWorldPos);
                        valid = true;
                        throwedObject = overlaps[i].gameObject;
                        break;
                    }
                }
            }
            if (!valid)
            {
                if (!lc.connected)
                {
                    lc.doExtend = false;
                }
                lc.Reset();
                return;
            }
        }

        if (touch.phase == TouchPhase.Began && !lc.connected)
        {
            if (rb.gravityScale != 1.0f)
            {
                rb.gravityScale = 1.0f;
            }
            lc.endPoint = touchWorldPos;
            lc.doExtend = true;
            lc.Enable();
            levelController.TouchHit();
            levelController.ThrowerHit(throwedObject);
        }

        if (touch.phase == TouchPhase.Moved && lc.connected)
        {
            jc.nextPosition = touchWorldPos;
        }

        if (touch.phase == TouchPhase.Ended)
        {
            if (!lc.connected)
            {
                lc.doExtend = false;
            }

            lc.Reset();
        }
    }
}
