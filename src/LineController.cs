/*
 * Draws the two-point line from the player to its attachment point. When doExtend is set, Update
 * calls ExtendTo, which spawns a joint object at endPoint, shares its JointController and
 * SpringJoint2D with the Selector, and links it to this body. Reset destroys that joint, queues
 * the selected ScaleChanger to shrink, and hides the line.
 */
using UnityEngine;

public class LineController : MonoBehaviour
{

    private LineRenderer lr;
    private PlayerController pc;
    public bool doExtend;
    [HideInInspector] public GameObject endObject;
    [HideInInspector] public Vector3 endPoint;
    public float extendSpeed = 20f;
    public GameObject jointPrefab;
    [HideInInspector] public ScaleChanger sc;
    public bool connected;

    private Rigidbody2D rb;

    private void Start()
    {
        lr = GetComponent<LineRenderer>();
        lr.startWidth = lr.endWidth = 0.1f;
        lr.positionCount = 2;
        pc = GetComponent<PlayerController>();

        rb = GetComponent<Rigidbody2D>();
    }

    public void SetStartPosition(Vector2 position)
    {
        lr.SetPosition(0, position);
    }

    public void SetEndPosition(Vector2 position)
    {
        lr.SetPosition(lr.positionCount - 1, position);
    }

    public void Reset()
    {
        SetStartPosition(transform.position);
        SetEndPosition(transform.position);
        // A ScaleChanger is added to the player's changedObjects only once, and is then told to
        // shrink.
        if (sc != null && !pc.changedObjects.Contains(sc))
        {
            pc.changedObjects.Add(sc);
            sc.shrink = true;
        }
        if (endObject != null)
        {
            Destroy(endObject);
            // The woosh plays only when the squared speed exceeds 300, that is, above about 17.3
            // units per second.
            if (rb.velocity.sqrMagnitude > 300)
            {
                pc.PlayWooshSound();
            }
        }
        connected = false;
        Disable();
    }

    public void Enable()
    {
        lr.enabled = true;
        pc.PlaySwishShound();
    }

    public void Disable()
    {
        lr.enabled = false;
    }

    public void ExtendTo(Vector3 point)
    {
        // Cleared first, so each request creates exactly one joint.
        doExtend = false;
        SetEndPosition(point);
        this.connected = true;
        GameObject joint = Instantiate(jointPrefab, point, Quaternion.identity);
        endObject = joint;
        JointController jc = joint.GetComponent<JointController>();
        SpringJoint2D sj = joint.GetComponent<SpringJoint2D>();
        Selector selector = GetComponent<Selector>();
        selector.jc = jc;
        selector.sj = sj;
        if (selector.sc != null)
        {
            sc = selector.sc;
        }
        else
        {
            sc = null;
        }
        // JointController defers the actual link by one frame.
        jc.Initialize(GetComponent<Rigidbody2D>());
    }

    private void Update()
    {
        if (doExtend)
        {
            ExtendTo(endPoint);
        }
        // While the line is shown after a connection, both ends follow the player and the joint
        // every frame, so endObject must exist whenever the renderer is enabled.
        if (!doExtend && lr.enabled)
        {
            SetStartPosition(transform.position);
            SetEndPosition(endObject.transform.position);
        }
    }
}
