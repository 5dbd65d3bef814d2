/*
 * Moves an object back and forth between two points, each distFromStart from its start along
 * direction. Vertical takes precedence over horizontal; with neither set, the inspector direction
 * is used.
 */
using UnityEngine;

public class PieceMover : MonoBehaviour
{
    public float distFromStart;
    public bool vertical;
    public bool horizontal;
    public Vector3 direction;

    private Vector3 startPos;
    private Vector3 pointA;
    private Vector3 pointB;
    /// <summary>
    /// Exactly one of the two flags is true at any time; they are toggled together.
    /// </summary>
    private bool goToPointA = true;
    private bool goToPointB;
    public float speed = 0.2f;

    private void Start()
    {
        startPos = transform.position;
        if (vertical)
        {
            direction = Vector3.up;
        }
        else if (horizontal)
        {
            direction = Vector3.right;
        }
        pointA = transform.position + direction * distFromStart;
        pointB = transform.position - direction * distFromStart;
    }

    private void Update()
    {
        float dist = (transform.position - startPos).magnitude;
        if (goToPointA)
        {
            // Speed is in units per second: with distFromStart 3 and speed 0.2, the first leg
            // takes about 15 s.
            transform.position = Vector3.MoveTowards(transform.position, pointA, speed * Time.deltaTime);
        }
        if (goToPointB)
        {
            transform.position = Vector3.MoveTowards(transform.position, pointB, speed * Time.deltaTime);
        }
        // Within about 0.32 units of the end it heads to (squared distance 0.1), the target
        // switches.
        if ((goToPointA && (pointA - transform.position).sqrMagnitude < 0.1f) || (goToPointB && (pointB - transform.position).sqrMagnitude < 0.1f))
        {
            goToPointA = !goToPointA;
            goToPointB = !goToPointB;
        }
    }
}
