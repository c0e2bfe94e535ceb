/*
 * Moves a fish along -forward at moveSpeed on one of four headings, with a yaw wiggle from
 * swimRotationCurve added each frame. Beyond stopDistance from the player its CharacterController
 * is switched off and the fish freezes. It falls under full gravity until first grounded and
 * drifts slowly after that. When blocked it takes a new heading and, if deep below
 * Engine.SeaLevel, rises until above it.
 */
using UnityEngine;
using TelsaVel;

public class Fish_AI : Character_AI
{    
    public float moveSpeed = 1.0f;

    private bool bFirstGround;
    private bool bMoveUp;
    private int currentDir;
    private float animTime;
    private float currentRotY;

    private CharacterController m_CharacterController;

    public AnimationCurve swimRotationCurve;
    private Vector3 lastMovePos;

    public float stopDistance = 20f;

    void Start()
    {        
        m_CharacterController = GetComponent<CharacterController>();

        if (!bStartRotationInitialized)
            Rotate(Random.Range(0, 4));

        // The curve is sampled from its first key's time and wraps back there after its last key.
        animTime = swimRotationCurve[0].time;
    }

    void Update()
    {
        if (transform.position.y < -150)
        {
            Destroy(gameObject);
            return;
        }

        // Out of range, the fish skips all movement and the blocked check.
        if (Vector3.Distance(transform.position, Global.playerController.transform.position) > stopDistance)
        {
            if (m_CharacterController.enabled)
            {
                m_CharacterController.Move(Vector3.zero);
                m_CharacterController.enabled = false;
            }

            return;
        }
        else
        {
            if (!m_CharacterController.enabled)
            {
                m_CharacterController.enabled = true;
            }
        }

        // Advances by the frame time, so the wiggle keeps its speed at any frame rate.
        animTime += Time.deltaTime;

        if(animTime > swimRotationCurve[swimRotationCurve.length-1].time)
            animTime = swimRotationCurve[0].time;

        // The wiggle is added to the base heading, not stored, so the four headings stay exact.
        transform.eulerAngles = new Vector3(transform.eulerAngles.x,
        currentRotY + swimRotationCurve.Evaluate(animTime),
        transform.eulerAngles.z);

        Vector3 currentMove = Vector3.zero;

        currentMove = -transform.forward * moveSpeed;

        currentMove.y = 0f;

        if (!bFirstGround)
        {
            bFirstGround = m_CharacterController.isGrounded;
            currentMove += Physics.gravity;
        }

        if (bMoveUp)
        {
            // One fixed step of gravity gives a slow drift; with gravity -9.81 and a 0.02 s step
            // that is about 0.2 units per second up, or down when not rising.
            currentMove -= Physics.gravity * Time.fixedDeltaTime;

            if (transform.position.y > Engine.SeaLevel)
            {
                bMoveUp = false;
            }
        }     
        else
            currentMove += Physics.gravity * Time.fixedDeltaTime;

        currentMove = currentMove * Time.deltaTime;

        if (m_CharacterController != null)
            m_CharacterController.Move(currentMove);

        if (lastMovePos.x == transform.position.x || lastMovePos.z == transform.position.z)
        {
            int rand;
            do
            {
                rand = Random.Range(0, 4);
            } while (rand == currentDir);

            Rotate(rand);

            // A blocked fish more than 2 below sea level, e.g. at SeaLevel − 3, starts rising.
            if (!bMoveUp)
            {
                if (transform.position.y < Engine.SeaLevel - 2)
                {
                    bMoveUp = true;
                }
            }
        }

        lastMovePos = transform.position;
    }

    /// <summary>
    /// Sets only the base yaw; dir outside 0 to 3 keeps the old yaw but still becomes currentDir.
    /// </summary>
    private void Rotate(int dir)
    {
        if (dir == 0)
            currentRotY = 0;
        else if (dir == 1)
            currentRotY = 180;
        else if (dir == 2)
            currentRotY = 270;
        else if (dir == 3)
            currentRotY = 90;

        currentDir = dir;
    }

    /// <summary>
    /// Applies once; a start direction set before Start stops Start from picking a random one.
    /// </summary>
    public override void InitStartRotation(int dir)
    {
        if (bStartRotationInitialized)
            return;

        base.InitStartRotation(dir);

        Rotate(dir);
    }
}
