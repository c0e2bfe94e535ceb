/*
 * Shows the mesh of any collider tagged "Chunk" while it overlaps this trigger and hides it again
 * on exit, so chunks render only while inside.
 */
using UnityEngine;

public class ObjectEnabler : MonoBehaviour {

    private void Awake()
    {        
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Chunk")
        {
            other.GetComponent<MeshRenderer>().enabled = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Chunk")
        {
            other.GetComponent<MeshRenderer>().enabled = false;
        }
    }    
}
