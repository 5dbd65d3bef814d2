/*
 * Lets the user place, stretch and delete level pieces with the mouse on a 2D level. Update
 * scrolls the camera with the arrow keys and picks a prefab with keys 1 to 4 or D through
 * SetPiecePrefab. It then raycasts the cursor with GetInputInfo. A stretchable piece takes two
 * clicks. The first press creates it with CreatePiece under a temporary pivot, and holding the
 * button drags that pivot. The first release starts rotate-and-stretch mode, and the second
 * release finalises the piece. The pieceCreated and allowTransform flags carry this state between
 * frames, while pivotObject and endObject are the shared helper objects.
 */
using UnityEngine;

public class LevelEditor: MonoBehaviour
{
    /// <summary>
    /// Result of GetInputInfo: obj is the object under the cursor or null, and position is the hit
    /// point or else the cursor's world position.
    /// </summary>
    public struct InputInfo
    {
        public GameObject obj;
        public Vector3 position;
    }

    private Camera cam;
    /// <summary>
    /// Screen pixel ranges as (min, max), captured once in Start; Update ignores the cursor on or
    /// beyond these edges.
    /// </summary>
    private Vector2 camWidthBounds;
    private Vector2 camHeightBounds;

    /// <summary>
    /// Empty helper at the piece's start point; the piece is parented to it, so rotating it swings
    /// the piece around that end.
    /// </summary>
    private GameObject pivotObject;
    /// <summary>
    /// Helper placed at the far end of the piece; StretchPiece moves it to the cursor to measure
    /// the length.
    /// </summary>
    private GameObject endObject;
    private Vector3 pieceStartPoint;
    private Vector3 pieceEndPoint;
    
    private GameObject piecePrefab;
    private GameObject selectedPiece;

    public GameObject startPrefab;
    public GameObject finishPrefab;
    public GameObject destroyerPrefab;
    public GameObject wallPrefab;
    /// <summary>
    /// Same object as pivotObject once a piece exists, fetched from the new piece's parent.
    /// </summary>
    private GameObject newPivot;

    private bool pieceCreated = false;
    private bool allowTransform = false;
    public bool snapToAngle = true;

    private void Start()
    {
        cam = Camera.main;
        camWidthBounds = new Vector2(0, Screen.width);
        camHeightBounds = new Vector2(0, Screen.height);
    }

    public InputInfo GetInputInfo(Vector3 mousePos)
    {
        Vector3 mousePosWorldSpace = cam.ScreenToWorldPoint(mousePos);
        // Flattened to z = 0 so the ray below aims at the plane the pieces lie in.
        mousePosWorldSpace.z = 0;

        Ray ray = new Ray();
        ray.origin = cam.transform.position;
        // Points from the camera through the cursor's world point, so GetRayIntersection can find
        // 2D colliders along it.
        ray.direction = mousePosWorldSpace - cam.transform.position;

        InputInfo info = new InputInfo();
        RaycastHit2D hit = Physics2D.GetRayIntersection(ray);
        
        if(hit.collider != null)
        {
            GameObject obj = hit.collider.transform.gameObject;
            info.obj = obj;
            info.position = hit.point;
            return info;
        }

        info.position = mousePosWorldSpace;
        return info;
    }

    public GameObject CreatePiece(GameObject piece, InputInfo info)
    {
        GameObject newPiece = Instantiate(piece, info.position, Quaternion.identity);
        // Removes Unity's clone suffix, so "Wall(Clone)" becomes "Wall".
        newPiece.name = newPiece.name.Split('(')[0];
        if (newPiece.GetComponent<Collider2D>() != null) {
            // The collider stays off while the piece is placed, so GetInputInfo's ray passes
            // through it; Update turns it back on when the piece is finalised.
            newPiece.GetComponent<Collider2D>().enabled = false;
        }
        // Shown white while being placed; the prefab's own colour is copied back on finalise.
        newPiece.GetComponent<SpriteRenderer>().color = Color.white;

        
        // Setup
        Transform newPieceTransform = newPiece.transform;
        pivotObject = new GameObject();
        endObject = new GameObject();
        // Ends sit half a unit inside each edge: a piece at x = 3 with x scale 5 gets a start at 1
        // and an end at 5.
        pieceStartPoint = new Vector3(newPieceTransform.position.x - ((newPieceTransform.localScale.x / 2) - 0.5f), newPieceTransform.position.y, newPieceTransform.position.z);
        pieceEndPoint = new Vector3(newPieceTransform.position.x + ((newPieceTransform.localScale.x / 2) - 0.5f), newPieceTransform.position.y, newPieceTransform.position.z);
        pivotObject.transform.position = pieceStartPoint;
        endObject.transform.position = pieceEndPoint;
        // From here on the piece moves and turns with the pivot until Update detaches it.
        newPiece.transform.SetParent(pivotObject.transform);

        return newPiece;
    }

    public void RotatePiece(Transform pivot, Vector3 mousePos)
    {
        Vector3 pivotPos = pivot.position;
        Vector3 pos = mousePos;

        // Angle in degrees from pivot to target: a target straight above gives 90, and one to the
        // left gives 180.
        float rot = Mathf.Atan2(pos.y - pivotPos.y, pos.x - pivotPos.x) * 180 / Mathf.PI;
        
        pivot.rotation = Quaternion.Euler(pivot.rotation.x, pivot.rotation.y, rot);
    }

    public void StretchPiece(Transform pivot, Transform end, Transform piece, Vector3 mousePos)
    {
        end.position = mousePos;
        float length = Vector3.Distance(pivot.position, end.position);
        // Worked case: pivot at (0,0) and cursor at (4,0) give length 4, centre (2,0) and x scale
        // 5, which matches the half-unit insets used in CreatePiece.
        piece.position = (pivot.position + end.position) / 2;
        piece.localScale = new Vector3(length + 1, piece.localScale.y, piece.localScale.z);
    }

    public void SnapRotation(Transform t, float factor = 15f)
    {
        float angle = t.eulerAngles.z;
        // Rounds to the nearest multiple: 52 degrees with factor 15 gives round(3.47) = 3, so 45.
        angle = Mathf.Round(angle / factor) * factor;
        t.rotation = Quaternion.Euler(t.rotation.x, t.rotation.y, angle);
    }

    public Vector3 SnapPosition(Vector3 input, float factor = 10f)
    {
        // Rounds x and z to multiples of factor and sets y to 0: (23, 5, 17) becomes (20, 0, 20).
        float x = Mathf.Round(input.x / factor) * factor;
        float z = Mathf.Round(input.z / factor) * factor;
        return new Vector3(x, 0, z);
    }

    public static Vector3 NearestPointOnLine(Vector3 linePoint, Vector3 lineDir, Vector3 point)
    {
        // Returns the foot of the perpendicular from point to the line; for line (0,0) along (1,0)
        // and point (3,2) it returns (3,0).
        lineDir.Normalize();
        Vector3 v = point - linePoint;
        float d = Vector3.Dot(v, lineDir);
        return linePoint + lineDir * d;
    }

    public Vector3 SnapToObject(InputInfo info)
    {
        Vector3 pos = info.obj.transform.position;
        float objRotationZ = info.obj.transform.eulerAngles.z * Mathf.Deg2Rad;
        // Direction of the object's local x axis, built from its z rotation.
        Vector3 dir = new Vector3(Mathf.Cos(objRotationZ), Mathf.Sin(objRotationZ), 0).normalized;
        // Projects the hit point onto the line through the object's centre along that axis.
        Vector3 res = NearestPointOnLine(pos, dir, info.position);
        Debug.DrawRay(Vector3.zero, res, Color.green);
        return res;
    }

    public void SetPiecePrefab(string pieceName)
    {
        switch(pieceName)
        {
            case "StartPosition":
                piecePrefab = startPrefab;
                break;
            case "Finish":
                piecePrefab = finishPrefab;
                break;
            case "Destroyer":
                piecePrefab = destroyerPrefab;
                break;
            case "Wall":
                piecePrefab = wallPrefab;
                break;
            case "Delete":
                piecePrefab = null;
                break;
            // Any unrecognised name falls back to the destroyer prefab.
            default:
                piecePrefab = destroyerPrefab;
                break;
        }
        Debug.Log(piecePrefab != null ? piecePrefab.name : pieceName);
    }

    private void Update()
    {
        Vector3 mousePos = Input.mousePosition;

        if(Input.GetKey(KeyCode.DownArrow))
        {
            // Scrolls 5 world units per second; the return skips all selection and placement input
            // for this frame.
            cam.transform.position += Vector3.down * 5 * Time.deltaTime;
            return;
        }
        if (Input.GetKey(KeyCode.UpArrow))
        {
            cam.transform.position += Vector3.up * 5 * Time.deltaTime;
            return;
        }

        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            SetPiecePrefab("StartPosition");
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            SetPiecePrefab("Finish");
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            SetPiecePrefab("Destroyer");
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            SetPiecePrefab("Wall");
        }
        if (Input.GetKeyDown(KeyCode.D))
        {
            SetPiecePrefab("Delete");
        }

        // Check if mouse is outside camera bounds
        if (mousePos.x <= camWidthBounds.x || mousePos.x >= camWidthBounds.y || mousePos.y <= camHeightBounds.x || mousePos.y >= camHeightBounds.y)
        {
            return;
        }

        InputInfo inputInfo = GetInputInfo(mousePos);

        // One time interactions
        if (Input.GetMouseButtonDown(0))
        {
            // A null prefab is delete mode: a click removes whatever object the ray hit.
            if(piecePrefab == null)
            {
                if (inputInfo.obj != null)
                {
                    Destroy(inputInfo.obj);
                }
            }
            else
            {
                // The start marker is dropped once per click with no stretching.
                if (piecePrefab == startPrefab)
                {
                    GameObject pointer = Instantiate(piecePrefab, inputInfo.position, Quaternion.identity);
                    pointer.name = "StartPosition";
                }
            }
                
        }

        // Only stretchable pieces reach the drag, rotate and finalise states below.
        if (piecePrefab == null || piecePrefab == startPrefab) return;

        if (Input.GetMouseButton(0) && allowTransform == false)
        {
            if (!pieceCreated)
            {
                // Returns straight after creating, so the piece starts moving on the next frame.
                selectedPiece = CreatePiece(piecePrefab, inputInfo);
                newPivot = selectedPiece.transform.parent.gameObject;
                pieceCreated = true;
                return;
            }
            else
            {
                if (inputInfo.obj == null)
                {
                    // While the button is held, the pivot follows the cursor; over an object it
                    // slides onto that object's axis line and copies its rotation.
                    newPivot.transform.position = inputInfo.position;
                }
                else
                {
                    newPivot.transform.position = SnapToObject(inputInfo);
                    newPivot.transform.rotation = inputInfo.obj.transform.rotation;
                }
            }
        }

        // The first release enters transform mode; the release after the next click finalises the
        // piece.
        if(Input.GetMouseButtonUp(0) && pieceCreated == true)
        {
            if (allowTransform == false)
            {
                allowTransform = true;
            }
            else
            {
                allowTransform = false;
                pieceCreated = false;

                if (selectedPiece.GetComponent<Collider2D>() != null)
                {
                    selectedPiece.GetComponent<Collider2D>().enabled = true;
                }

                // Restores the prefab colour and detaches the piece so it survives when the
                // helpers are destroyed.
                selectedPiece.GetComponent<SpriteRenderer>().color = piecePrefab.GetComponent<SpriteRenderer>().color;
                selectedPiece.transform.SetParent(null);
                DestroyImmediate(pivotObject);
                DestroyImmediate(endObject);
                selectedPiece = null;
            }
        }

        // Runs every frame with the button up, so the piece follows the cursor until the next
        // click.
        if (allowTransform == true && selectedPiece != null)
        {
            if (inputInfo.obj == null)
            {
                RotatePiece(pivotObject.transform, inputInfo.position);
                StretchPiece(pivotObject.transform, endObject.transform, selectedPiece.transform, inputInfo.position);

                if (snapToAngle == true)
                {
                    float distance = Vector3.Distance(pivotObject.transform.position, inputInfo.position);
                    float snap;
                    // Finer steps further away: 5 units from the pivot snaps to 2.5 degrees, and
                    // within 2 units it snaps to 7.5.
                    if (distance > 6f)
                    {
                        snap = 1.25f;
                    }
                    else if (distance > 4f)
                    {
                        snap = 2.5f;
                    }
                    else if (distance > 2f)
                    {
                        snap = 5f;
                    }
                    else
                    {
                        snap = 7.5f;
                    }
                    SnapRotation(pivotObject.transform, snap);
                }
            }
            else
            {
                // Over an object, the cursor is first projected onto that object's axis and used
                // as the end target.
                Vector3 newPos = SnapToObject(inputInfo);
                RotatePiece(pivotObject.transform, newPos);
                float objAngle = Vector3.Angle(pivotObject.transform.up, inputInfo.obj.transform.up);
                StretchPiece(pivotObject.transform, endObject.transform, selectedPiece.transform, newPos);

                // When the piece is nearly perpendicular to the object, it is re-aimed at the
                // point on the object's axis nearest the pivot, so it meets the object at a right
                // angle; the length set above is kept.
                if (objAngle > 85f && objAngle < 95f)
                {
                    Debug.DrawRay(pivotObject.transform.position, (NearestPointOnLine(inputInfo.obj.transform.position, inputInfo.obj.transform.up, pivotObject.transform.position)), Color.green);
                    RotatePiece(pivotObject.transform, NearestPointOnLine(inputInfo.obj.transform.position, inputInfo.obj.transform.right, pivotObject.transform.position));
                }
            }
        }
    }
}
