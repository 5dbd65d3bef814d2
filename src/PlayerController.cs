/*
 * Drives the player ball: Start looks up the GameController, AudioController and LevelController
 * in the scene, then applies the physics and trail settings that the GameController holds. Trigger
 * and collision callbacks act by tag. A Finish trigger freezes and shrinks the ball before the win
 * action, and Destroyer hits reset the registered ScaleChangers and the line before restarting.
 * Portals hand the ball on through GameController.PortalAction, and magnets push or pull it on
 * every physics step the ball stays inside them. Once levelComplete is set, triggers other than
 * Finish are ignored, and ShrinkAndDestroy switches off input and rendering before removing the
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    GameController gameController;
    Rigidbody2D rb;
    /// <summary>
    /// Player type string stored by SetPlayerType; OnTriggerExit2D compares it with "GrappelBall".
    /// </summary>
    string type;
    public enum TailType {Default = 1, Rainbow, Flames, StarDots, BlackWhite, Lengthy, BigBoned, Worm}
    string tailType;
    AudioController ac;
    /// <summary>
    /// Set on entering a Finish trigger; from then on OnTriggerEnter2D skips every other tag.
    /// </summary>
    bool levelComplete = false;
    LevelController lc;
    TrailRenderer tr;
    /// <summary>
    /// Instantiated on finishing and on Destroyer hits; the code fetches both a ParticleSystem and
    /// a SteamController from each instance.
    /// </summary>
    public GameObject steamPrefab;
    /// <summary>
    /// ScaleChangers to restore on a Destroyer hit; each one gets Reset before the restart.
    /// </summary>
    [HideInInspector]
    public List<ScaleChanger> changedObjects;

    void Start ()
    {
        gameController = GameObject.Find("GameController").GetComponent<GameController>();
        ac = GameObject.Find("AudioController").GetComponent<AudioController>();
        // rb and tr are assigned before SetPlayerType and SetTailType because both methods write
        // to them.
        rb = GetComponent<Rigidbody2D>();
        tr = GetComponent<TrailRenderer>();
        SetPlayerType(gameController.currentPlayerType);
        SetTailType(gameController.currentTailType);
        // Creates the list if none exists, so a Destroyer hit can iterate it.
        if (changedObjects == null)
        {
            changedObjects = new List<ScaleChanger>();
        }
        // lc is used by the trigger and collision handlers for timing, death and hit reporting.
        lc = GameObject.FindGameObjectWithTag("Level").GetComponent<LevelController>();
    }

    public void PlayWooshSound()
    {
        ac.playWoosh();
    }

    public void PlaySteamSound()
    {
        ac.playSteam();
    }

    public void PlayTwangSound()
    {
        // Twangs play only when the vertical speed is above 1, so wall contacts with little
        // vertical motion stay silent.
        if (Mathf.Abs(rb.velocity.y) > 1.0f)
        {
            // Random.Range with int arguments excludes the upper bound, so i is 1, 2 or 3 and each
            // case can be chosen.
            int i = Random.Range(1, 4);
            switch (i)
            {
                case 1:
                    ac.playTwang1();
                    break;
                case 2:
                    ac.playTwang2();
                    break;
                case 3:
                    ac.playTwang3();
                    break;
            }
        }
    }

    public void PlaySwishShound()
    {
        ac.playSwish();
    }

    public IEnumerator LevelComplete()
    {
        // Stops and freezes the body, then spawns steam tinted the same green as the recolored
        // trail.
        rb.velocity = Vector3.zero;
        rb.constraints = RigidbodyConstraints2D.FreezeAll;
        GameObject steam = Instantiate(steamPrefab, transform.position, Quaternion.identity);
        Color color = new Color32(39, 246, 0, 255);
        // MainModule is a handle onto the particle system, so setting startColor on this local
        // copy changes the instance.
        ParticleSystem.MainModule main = steam.GetComponent<ParticleSystem>().main;
        main.startColor = color;
        tr.startColor = tr.endColor = color;
        SteamController sc = steam.GetComponent<SteamController>();
        // The steam stops emitting after 1 s and its object is destroyed 1.5 s after that.
        sc.stopEmissionAfter = 1.0f;
        sc.destroyTime = 1.5f;
        sc.doCountdown = true;
        // Each frame multiplies the scale by 0.95 until x is at most 0.05; from a scale of 1 this
        // takes 59 frames (0.95^59 ≈ 0.048). The trail width shrinks at the same rate.
        while (transform.localScale.x > 0.05f)
        {
            transform.localScale *= 0.95f;
            tr.startWidth *= 0.95f;
            yield return null;
        }
        // The GameController performs the win action one second after the shrink ends.
        yield return new WaitForSeconds(1.0f);
        gameController.DoWinAction();
    }

    public void OnTriggerEnter2D(Collider2D collider)
    {

        // Finish is checked before the levelComplete guard, so each Finish entry runs this branch.
        if (collider.tag == "Finish")
        {

            // Set before the coroutine starts, so triggers entered while the ball shrinks are
            // ignored.
            levelComplete = true;
            lc.UpdateTimer();
            StartCoroutine(LevelComplete());
        }
        else if (!levelComplete)
        {
            if (collider.tag == "Destroyer")
            {
                // Death path: restore each shrunk object and the line, report the death and clear
                // the achievement counters, then play steam and restart.
                foreach (ScaleChanger s in changedObjects)
                {
                    s.Reset();
                }
                GetComponent<LineController>().Reset();
                lc.DeathHit();
                lc.ResetAchievementCounters();
                PlaySteamSound();
                Vector3 colliderScale = collider.transform.localScale;
                // Steam rotation follows the killer's shape: a scale of (4, 1) is wider than tall
                // and gives 0°, while (1, 4) or an equal (2, 2) gives -90°.
                float rot = colliderScale.x > colliderScale.y ? 0 : -90;
                GameObject steam = Instantiate(steamPrefab, transform.position, Quaternion.Euler(0.0f, 0.0f, rot));
                steam.GetComponent<SteamController>().doCountdown = true;
                gameController.Restart();
            }
            else if (collider.tag == "GameArea")
            {
                // Entering a GameArea trigger restarts without the death bookkeeping above.
                gameController.Restart();
            }
            else if (collider.tag == "PortalBlue" || collider.tag == "PortalWhite")
            {
                // Runs as a coroutine because the portal hand-off waits frames before moving the
                // ball.
                StartCoroutine(DoPortalAction(collider));
            }
            else if (collider.tag == "CameraUnlocker")
            {
                // Releases the main camera's lock; nothing in this class sets it back.
                Camera.main.GetComponent<CameraController>().lockCamera = false;
            }
        }
    }

    public void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Wall")
        {
            // Each Wall contact tries a twang and always reports the hit to the LevelController.
            PlayTwangSound();
            lc.WallHit();
        }
    }

    public void OnTriggerExit2D(Collider2D col)
    {
        // Leaving a ThrowArea stops throwing for every type except "GrappelBall": throwing is
        // disallowed, extension stops and the line resets.
        if (col.tag == "ThrowArea" && type != "GrappelBall")
        {
            Selector sel = GetComponent<Selector>();
            sel.allowThrow = false;
            sel.lc.doExtend = false;
            sel.lc.Reset();
        }
        else if (col.tag == "PortalBlue" || col.tag == "PortalWhite")
        {
            PortalController pc = col.GetComponent<PortalController>();
            // Restores the link that DoPortalAction cleared on a destination portal. For a portal
            // that was never a destination, disabledPortal still holds the value
            // PortalController.Start copied from connectedPortal.
            pc.connectedPortal = pc.disabledPortal;

        }
    }

    public void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.tag == "MagnetPush" || col.gameObject.tag == "MagnetPull")
        {
            // dir points from the magnet to the player; a push keeps that direction and a pull
            // flips it toward the magnet.
            Vector3 dir = (transform.position - col.transform.position);
            dir *= col.gameObject.tag == "MagnetPush" ? 1 : -1;
            // Force is 1000 over the clamped squared distance. At distance 2 it is 1000/4 = 250;
            // at distance 10 the square of 100 clamps to 50, giving 20; the lower clamp of 0.5
            // caps it at 2000.
            float clampMag = Mathf.Clamp(dir.sqrMagnitude, 0.5f, 50);
            rb.AddForce(dir.normalized * (1000 / clampMag));
            Debug.DrawRay(transform.position, transform.position + dir.normalized * clampMag, Color.green);
        }
    }

    IEnumerator DoPortalAction(Collider2D col)
    {
        // The entry velocity, the contact point in the entry portal's local space and the current
        // link are captured before the first frame wait.
        Vector2 velocity = new Vector2();
        velocity = rb.velocity;
        PortalController pc = col.GetComponent<PortalController>();
        Vector3 closestPoint = col.transform.InverseTransformPoint(col.bounds.ClosestPoint(transform.position));
        GameObject connectedPortal = pc.connectedPortal;
        yield return null;
        // A null link means this portal is currently disabled as a destination, so nothing
        // happens.
        if (connectedPortal != null)
        {
            PortalController connectedPC = connectedPortal.GetComponent<PortalController>();
            // Clears the destination's link back so the ball, arriving inside it, is not sent
            // straight back; OnTriggerExit2D restores it from disabledPortal.
            connectedPC.connectedPortal = null;
            connectedPC.disabledPortal = pc.gameObject;
            yield return null;
            Vector2 portalInUp = col.transform.up;
            Vector2 portalOutUp = connectedPortal.transform.up;
            // Reflects the current direction off the entry portal's up axis, so (0, -1) against an
            // up of (0, 1) becomes (0, 1). It then maps that direction from entry-local space to
            // exit-world space, so the ball leaves relative to the exit's orientation.
            Vector2 reflectDirection = (col.transform.InverseTransformDirection(Vector2.Reflect(rb.velocity.normalized, portalInUp)));
            Vector2 newDirection = (connectedPortal.transform.TransformDirection(reflectDirection));
            // The exit position is the same local contact point on the connected portal, and the
            // speed passed is the one saved before the first wait.
            gameController.PortalAction(connectedPortal.transform.TransformPoint(closestPoint), newDirection.normalized, velocity);
        }
        yield return null;

    }

    public void SetPlayerType(string playerType)
    {
        // An unknown type string leaves the body unchanged but is still stored in type.
        switch (playerType)
        {
            case "PaperBall":
                rb.mass = 1.0f;
                rb.drag = 1.0f;
                rb.sharedMaterial = (PhysicsMaterial2D)Resources.Load("PhysicsMaterials/Paper");
                break;
            case "RubberBall":
                rb.mass = 1.0f;
                rb.drag = 0.2f;
                rb.sharedMaterial = (PhysicsMaterial2D)Resources.Load("PhysicsMaterials/Rubber");
                break;
            // GrappelBall uses the rubber settings; in this class its one difference is being
            // exempt from the ThrowArea exit check.
            case "GrappelBall":
                rb.mass = 1.0f;
                rb.drag = 0.2f;
                rb.sharedMaterial = (PhysicsMaterial2D)Resources.Load("PhysicsMaterials/Rubber");
                break;
        }
        type = playerType;
    }

    public void SetTailType(TailType tailType)
    {
        // Every alpha key uses this value, so each gradient tail is fully opaque along its length.
        float alpha = 1.0f;
        Gradient gradient = new Gradient();
        switch (tailType)
        {
            case TailType.BigBoned:
                tr.material = (Material)Resources.Load("Tails/Tail");
                tr.time = 0.4f;
                tr.startWidth = 2.0f;
                tr.endWidth = 0.01f;
                gradient.SetKeys(
                     new GradientColorKey[] { new GradientColorKey(Color.cyan, 0.0f), new GradientColorKey(Color.blue, 1.0f) },
                     new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0.0f), new GradientAlphaKey(alpha, 1.0f) }
                );
                tr.colorGradient = gradient;
                break;
            case TailType.Lengthy:
                tr.material = (Material)Resources.Load("Tails/Tail");
                tr.time = 2.0f;
                tr.startWidth = 1.0f;
                tr.endWidth = 0.01f;
                gradient.SetKeys(
                     new GradientColorKey[] { new GradientColorKey(Color.blue, 0.0f), new GradientColorKey(Color.green, 1.0f) },
                     new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0.0f), new GradientAlphaKey(alpha, 1.0f) }
                );
                tr.colorGradient = gradient;
                break;
            case TailType.Rainbow:
                tr.material = (Material)Resources.Load("Tails/Tail");
                tr.time = 0.5f;
                tr.startWidth = 1.0f;
                tr.endWidth = 0.01f;
                gradient.SetKeys(
                     new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(new Color32(254, 161, 0, 1), 0.15f),
                         new GradientColorKey(Color.yellow, 0.3f), new GradientColorKey(Color.green, 0.45f), new GradientColorKey(Color.blue, 0.6f),
                         new GradientColorKey(new Color32(240, 85, 253, 1), 0.8f)},
                     new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0.0f), new GradientAlphaKey(alpha, 0.2f), new GradientAlphaKey(alpha, 0.4f),
                         new GradientAlphaKey(alpha, 0.6f), new GradientAlphaKey(alpha, 0.8f), new GradientAlphaKey(alpha, 1.0f) }
                );
                tr.colorGradient = gradient;
                break;
            // Flames, StarDots and Worm take their look from the material, replace the gradient
            // with a fresh Gradient and add a TrailController to the object.
            case TailType.Flames:
                tr.colorGradient = new Gradient();
                tr.material = (Material)Resources.Load("Tails/Flames");
                tr.time = 0.4f;
                tr.startWidth = 1.0f;
                tr.endWidth = 0.01f;
                gameObject.AddComponent<TrailController>();
                break;
            case TailType.StarDots:
                tr.colorGradient = new Gradient();
                tr.material = (Material)Resources.Load("Tails/StarDots");
                tr.time = 0.4f;
                tr.startWidth = 1.0f;
                tr.endWidth = 0.01f;
                TrailController tc = gameObject.AddComponent<TrailController>();
                tc.velocityMultiplier = 1.8f;
                break;
            case TailType.BlackWhite:
                tr.material = (Material)Resources.Load("Tails/Tail");
                tr.time = 1.0f;
                tr.startWidth = 1.0f;
                tr.endWidth = 0.01f;
                gradient.SetKeys(
                     new GradientColorKey[] { new GradientColorKey(Color.black, 0.0f), new GradientColorKey(Color.white, 0.15f), new GradientColorKey(Color.black, 0.3f),
                                            new GradientColorKey(Color.white, 0.45f), new GradientColorKey(Color.black, 0.6f), new GradientColorKey(Color.white, 0.8f)},
                     new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0.0f), new GradientAlphaKey(alpha, 0.2f), new GradientAlphaKey(alpha, 0.4f),
                                            new GradientAlphaKey(alpha, 0.6f), new GradientAlphaKey(alpha, 1.00f) }
                );
                tr.colorGradient = gradient;
                break;
            case TailType.Default:
                tr.material = (Material)Resources.Load("Tails/Tail");
                tr.time = 0.3f;
                tr.startWidth = 0.5f;
                tr.endWidth = 0.01f;
                gradient.SetKeys(
                     new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.red, 1.0f) },
                     new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0.0f), new GradientAlphaKey(alpha, 1.0f) }
                );
                tr.colorGradient = gradient;
                break;
            case TailType.Worm:
                tr.colorGradient = new Gradient();
                tr.material = (Material)Resources.Load("Tails/Worm");
                tr.time = 0.4f;
                tr.startWidth = 1.0f;
                // Worm ends at half its start width instead of tapering to 0.01.
                tr.endWidth = 0.5f;
                TrailController tc2 = gameObject.AddComponent<TrailController>();
                tc2.changeOffset = false;
                tc2.velocityMultiplier = 1.8f;
                break;
            // Values outside the named members, such as a cast 0 (the enum starts at 1), get the
            // same settings as Default.
            default:
                tr.material = (Material)Resources.Load("Tails/Tail");
                tr.time = 0.3f;
                tr.startWidth = 0.5f;
                tr.endWidth = 0.01f;
                gradient.SetKeys(
                     new GradientColorKey[] { new GradientColorKey(Color.red, 0.0f), new GradientColorKey(Color.red, 1.0f) },
                     new GradientAlphaKey[] { new GradientAlphaKey(alpha, 0.0f), new GradientAlphaKey(alpha, 1.0f) }
                );
                tr.colorGradient = gradient;
                break;
        }
    }

    public void ShrinkAndDestroy()
    {
        // Starts the shrink-and-remove coroutine; the object is destroyed once its x scale is at
        // most 0.05.
        StartCoroutine(DoShrinkAndDestroy());
    }

    IEnumerator DoShrinkAndDestroy()
    {
        // Rendering, collision, the line and input are switched off before shrinking, so the
        // fading ball can no longer be hit or thrown; the trail stays on and narrows with it.
        GetComponent<MeshRenderer>().enabled = false;
        GetComponent<Collider2D>().enabled = false;
        GetComponent<LineRenderer>().enabled = false;
        GetComponent<Selector>().enabled = false;
        GetComponent<LineController>().enabled = false;
        yield return null;
        while (transform.localScale.x > 0.05f)
        {
            transform.localScale *= 0.95f;
            tr.startWidth *= 0.95f;
            yield return null;
        }
        Destroy(gameObject);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
