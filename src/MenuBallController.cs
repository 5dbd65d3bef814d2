/*
 * Simulates a menu ball on a rope. Device tilt pushes the ball, a soft limit pulls it back once it
 * strays past its starting distance, a line is drawn between the anchor and the ball, and touching
 * the ball pushes it away from the touched side.
 */
using UnityEngine;

public class MenuBallController : MonoBehaviour {

    public GameObject ball;
    public GameObject joint;
    private Rigidbody rb;
    private ConfigurableJoint cj;
    private LineRenderer lr;
    private float maxDist;

    private void Start()
    {
        rb = ball.GetComponent<Rigidbody>();
        lr = GetComponent<LineRenderer>();
        lr.startWidth = lr.endWidth = 0.1f;
        // A squared distance, to match the sqrMagnitude tests: a start 2 units apart gives 4 + 3 =
        // 7, a limit of about 2.65 units.
        maxDist = (joint.transform.position - ball.transform.position).sqrMagnitude + 3f;
    }

    private void FixedUpdate()
    {
        Vector3 accel = Input.acceleration;
        // The z axis of the tilt is flipped before it is applied as a force.
        accel.z *= -1;
        rb.AddForce(accel * 10);
        float dist = (joint.transform.position - rb.transform.position).sqrMagnitude;
        if (dist > maxDist)
        {
            Vector3 dir = (joint.transform.position - rb.position).normalized;
            // Past the limit, velocity is damped and the pull grows with the square of the excess:
            // at 9 against 7 the excess is 2, giving a force of 4 × 20 = 80.
            rb.AddForce(-rb.velocity);
            rb.AddForce(dir * (dist - maxDist) * (dist - maxDist) * 20f);
        }
    }

    private void Update()
    {
        lr.SetPosition(0, joint.transform.position);
        lr.SetPosition(1, ball.transform.position);
        if (Input.touchCount > 0)
        {
            HandleTouch();
        }
    }

    private void HandleTouch()
    {
        Touch touch = Input.GetTouch(0);
        Vector3 touched = touch.position;
        touched.z = -10;

        Ray ray = Camera.main.ScreenPointToRay(touched);
        RaycastHit touchedObject;
        bool isHit = Physics.Raycast(ray, out touchedObject);
        if (isHit && touchedObject.collider.tag == "Player")
        {
            // The push runs against the surface normal, into the ball from the touched side.
            rb.AddForce(-touchedObject.normal * 50);
        }
    }
}
