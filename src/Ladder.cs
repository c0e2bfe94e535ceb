/*
 * Tells a PlayerController when its collider enters or leaves this trigger, passing true on entry
 * and false on exit to MoveToLadder; colliders without one are ignored.
 */
using UnityEngine;

public class Ladder : MonoBehaviour
{
    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.GetComponent<PlayerController>() != null)
        {
            col.gameObject.GetComponent<PlayerController>().MoveToLadder(true);
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (col.gameObject.GetComponent<PlayerController>() != null)
        {
            col.gameObject.GetComponent<PlayerController>().MoveToLadder(false);
        }
    }
}
