/*
 * A joint body that eases toward nextPosition every physics step and, once initialized, connects
 * its SpringJoint2D to a given body at their current distance.
 */
using System.Collections;
using UnityEngine;

public class JointController : MonoBehaviour
{
    public Vector2 nextPosition;
    public float distance;

    private Rigidbody2D rb;
    private SpringJoint2D sj;

    private void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        sj = GetComponent<SpringJoint2D>();
        nextPosition = transform.position;
    }

    public void Initialize(Rigidbody2D body)
    {
        StartCoroutine(WaitAndInitialize(body));
    }

    /// <summary>
    /// The one-frame wait lets Start assign rb and sj first, because LineController calls
    /// Initialize right after Instantiate.
    /// </summary>
    public IEnumerator WaitAndInitialize(Rigidbody2D body)
    {
        yield return null;
        sj.connectedBody = body;
        sj.distance = Vector3.Distance(rb.position, body.position);
    }

    private void FixedUpdate()
    {
        if (rb.position != nextPosition)
        {
            // Each step covers 70% of the remaining gap (a gap of 1 becomes 0.3, then 0.09).
            rb.MovePosition(Vector3.Lerp(rb.position, nextPosition, 0.7f));
        }
    }

    private void Update()
    {
    }
}
