/*
 * Places the start and end objects at positions the caller supplies. Start and Update are empty,
 * so nothing else moves them, and the caller must call SetPositions whenever the segment changes.
 */
using UnityEngine;

// Sort of not what the name says anymore, but originally used for lightning effect when bull was dead
// Currently used for ribbon effect for sword swipe
public class LightningAttractor : MonoBehaviour
{
    public GameObject lightning, end, start;

    void Start()
    {
        
    }

    // Set positions for ribbon (from player sword collider to swing collider)
    public void SetPositions(Vector3 startPosition, Vector3 endPosition)
    {
        start.transform.position = startPosition;
        end.transform.position = endPosition;
    }

    void Update()
    {
    }
}
