/*
 * Animates an object's local scale down and back up, either on demand or in a repeating cycle.
 * Setting the public shrink flag makes Update call DoShrink each frame: after the waitTime
 * countdown when shrinkAfterTime is set, or at once when shrinkAfterTouch is. With shrinkAndGrow,
 * _shrink and _grow switch Update between DoShrink and DoGrow, and each finished phase schedules
 * the next one after waitTime seconds. Reset restores the captured start scale, the timer and the
 * collider.
 */
using UnityEngine;

public class ScaleChanger : MonoBehaviour {

    public float shrinkSpeed = 2.0f;
    public bool shrinkAfterTime = true;
    public float waitTime = 2.0f;
    public bool disableCollider = true;
    public bool shrinkAfterTouch;
    public bool shrinkAndGrow;
    public Vector3 maxScale = Vector3.one;
    public float waitUntilStart;
    public bool onlyChangeX;
    public bool onlyChangeY;
    float timer;
    [HideInInspector]
    public Vector3 startScale;
    Vector3 currentScale;
    [HideInInspector]
    public bool shrink;
    /// <summary>
    /// _shrink and _grow select the cyclic phase; each DoShrink or DoGrow that finishes swaps them.
    /// </summary>
    bool _shrink = true;
    bool _grow;
    float nextActionTime;
    Collider2D col;
    float startScaleMag;
    public bool growFirst;
    public bool linearScaleChange;

    // Use this for initialization
    void Start () {
        // With growFirst, maxScale becomes the target and the cycle begins by growing from the
        // current scale; otherwise the current scale is the target.
        timer = waitTime;
        if (growFirst)
        {
            startScale = maxScale;
            _shrink = false;
            _grow = true;
        }
        else
        {
            startScale = transform.localScale;
        }
        currentScale = transform.localScale;
        col = GetComponent<Collider2D>();
        startScaleMag = startScale.sqrMagnitude;
        // An absolute Time.time deadline, so the first cycle step waits for the start delay plus
        // one waitTime.
        nextActionTime = waitUntilStart + waitTime;
	}

    /// <summary>
    /// Restores scale, timer and collider and clears shrink; the cycle flags and nextActionTime
    /// keep their values.
    /// </summary>
    public void Reset()
    {
        shrink = false;
        currentScale = startScale;
        transform.localScale = startScale;
        timer = waitTime;
        col.enabled = true;
    }

    public void DoShrink()
    {
        // Per-frame step: at shrinkSpeed 2 and a 0.016 s frame it is 0.032, so multiplicative mode
        // scales by 0.968 and linear mode subtracts 0.032. The clamp keeps the factor at 0.01 or
        // more on long frames.
        float lerpTime = shrinkSpeed * Time.deltaTime;
        lerpTime = Mathf.Clamp(lerpTime, 0.0f, 0.99f);
        bool condition = false;
        if (onlyChangeX)
        {
            if (linearScaleChange)
            {
                currentScale.x -= lerpTime;
            }
            else
            {
                currentScale.x *= (1 - lerpTime);
            }
            transform.localScale = currentScale;
            if (currentScale.x < 0.1)
            {
                condition = true;
            }
        }
        else if (onlyChangeY)
        {
            if (linearScaleChange)
            {
                currentScale.y -= lerpTime;
            }
            else
            {
                currentScale.y *= (1 - lerpTime);
            }
            transform.localScale = currentScale;
            if (currentScale.y < 0.1)
            {
                condition = true;
            }
        }
        else
        {
            // The uniform case tests the squared length before this frame's step; a scale of (s,
            // s, s) passes once 3s² < 0.1, which is about s < 0.183.
            float currentScaleMag = currentScale.sqrMagnitude;
            currentScale *= (1 - lerpTime);
            transform.localScale = currentScale;
            if (currentScaleMag < 0.1f)
            {
                condition = true;
            }
        }
        // Finishing hands over to growing and, when disableCollider is set, switches the collider
        // off.
        if (condition)
        {
            shrink = false;
            _shrink = false;
            _grow = true;
            if (disableCollider)
            {
                col.enabled = false;
            }
        }
    }

    public void DoGrow()
    {
        // The collider is re-enabled on every grow step, not just the first.
        if (disableCollider )
        {
            col.enabled = true;
        }
        float lerpTime = shrinkSpeed * Time.deltaTime;
        lerpTime = Mathf.Clamp(lerpTime, 0.0f, 0.99f);
        bool condition = false;
        if (onlyChangeX)
        {
            if (linearScaleChange)
            {
                currentScale.x += lerpTime;
            }
            else
            {
                // Multiplicative growth needs a nonzero scale, since an axis at 0 stays 0.
                currentScale.x *= (1 + lerpTime);
            }
            transform.localScale = currentScale;
            // Growth stops at 99% of the start scale on an axis, or once the squared length passes
            // 90% of the start's (about 95% of its size); either way the scale then snaps to
            // startScale.
            if (currentScale.x > 0.99 * startScale.x)
            {
                condition = true;
            }
        }
        else if (onlyChangeY)
        {
            if (linearScaleChange)
            {
                currentScale.y += lerpTime;
            }
            else
            {
                currentScale.y *= (1 + lerpTime);
            }
            transform.localScale = currentScale;
            if (currentScale.y > 0.99 * startScale.y)
            {
                condition = true;
            }
        }
        else
        {
            float currentScaleMag = currentScale.sqrMagnitude;
            currentScale *= (1 + lerpTime);
            transform.localScale = currentScale;
            if (currentScaleMag >  0.9f * startScaleMag)
            {
                condition = true;
            }
        }
        if (condition)
        {
            _grow = false;
            _shrink = true;
            currentScale = startScale;
            transform.localScale = startScale;
        }
    }

    // Update is called once per frame
    void Update ()
    {
        if (shrink)
        {
            if (shrinkAfterTime)
            {
                timer -= Time.deltaTime;
                if (timer < 0.0f)
                {
                    DoShrink();
                }
            }
            else if (shrinkAfterTouch)
            {
                DoShrink();
            }
        }
        if (shrinkAndGrow)
        {
            if (waitUntilStart > 0.0f)
            {
                // waitUntilStart is consumed in place, so the delay applies once.
                waitUntilStart -= Time.deltaTime;
            }
            else
            {
                if (Time.time > nextActionTime)
                {
                    if (_shrink)
                    {
                        DoShrink();
                        if (_grow)
                        {
                            // The pause is set only on the frame a phase finishes; frames in the
                            // middle of a phase keep stepping.
                            nextActionTime = Time.time + waitTime;
                        }
                    }
                    else if (_grow)
                    {
                        DoGrow();
                        if (_shrink)
                        {
                            nextActionTime = Time.time + waitTime;
                        }
                    }
                }
            }
        }
    }
}
