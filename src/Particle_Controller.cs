/*
 * When destoryAfterEndPlay is set, destroys this object m_LifeTime seconds after Start; otherwise
 * the object stays.
 */
using UnityEngine;

public class Particle_Controller : MonoBehaviour {
    public bool destoryAfterEndPlay = false;
    public float m_LifeTime = 5.0f;

    // Use this for initialization
    void Start ()
    {
        if(destoryAfterEndPlay)
        {
            Destroy(gameObject, m_LifeTime);
        }

    }
}
