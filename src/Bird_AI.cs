/*
 * Flies a bird that climbs to a random cruising height and then wanders. Update does nothing while
 * JumpOver lifts it, and otherwise moves the bird along -forward. In FlyUp the speed ramps from
 * zero to flyingSpeed while the bird climbs at half that speed. Above the chosen height it
 * switches to FreeFly with a sine bob. ChangeDirection picks a new random yaw every 20 to 40 s, or
 * at once when a move is blocked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bird_AI : Character_AI
{
    public enum MoveState
    {
        Idle,
        FlyUp,
        FreeFly
    }

    public float flyingSpeed = 1.0f;
    public Vector2 heightRange = new Vector2(55f, 80f);

    private bool bJumpOver;

    float tempSpeed;
    float currentHeight;

    Animator m_Animator;
    Vector3 movePos;
    Vector3 lastMovePos;
    MoveState moveState;
    CharacterController m_CharacterController;

    void Start()
    {
        m_Animator = GetComponent<Animator>();
        m_CharacterController = GetComponent<CharacterController>();

        moveState = MoveState.FlyUp;

        m_Animator.Play("Fly");

        // A yaw set by InitStartRotation before Start is kept.
        if (!bStartRotationInitialized)
            transform.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);

        // With the defaults this is 55 to 80; FlyUp ends once y passes it.
        currentHeight = Random.Range(heightRange.x, heightRange.y);

        Invoke("ChangeDirection", Random.Range(20f, 40f));
    }

    void Update()
    {
        if (bJumpOver)
            return;

        Vector3 currentMove = Vector3.zero;

        if (moveState == MoveState.FlyUp)
        {
            currentMove = -transform.forward * tempSpeed;

            // tempSpeed grows by 1 per second, so with flyingSpeed 1 the ramp takes about a
            // second.
            currentMove.y += tempSpeed / 2;

            if (tempSpeed < flyingSpeed)
                tempSpeed += Time.deltaTime;

            if (transform.position.y > currentHeight)
            {
                moveState = MoveState.FreeFly;
                currentHeight = transform.position.y;
            }
        }
        else if (moveState == MoveState.FreeFly)
        {
            currentMove = -transform.forward * flyingSpeed;

            // Vertical speed swings between -1 and 1 with a period of about 7.85 s (2π / 0.8).
            currentMove.y += Mathf.Sin(Time.time * 0.8f);
        }
        
        if (moveState != MoveState.Idle)
        {
            lastMovePos = transform.position;
            currentMove = currentMove * Time.deltaTime;

            if (m_CharacterController != null)
                m_CharacterController.Move(currentMove);

            // No movement after a Move that had somewhere to go means the bird is blocked, so it
            // turns at once and the 20 to 40 s timer restarts.
            if (lastMovePos == transform.position && currentMove != Vector3.zero)
                ChangeDirection();

            lastMovePos = transform.position;
        }        
    }

    void ChangeDirection()
    {
        CancelInvoke("ChangeDirection");

        // An Idle bird keeps its heading, but the timer still restarts.
        if (moveState != MoveState.Idle)
            transform.localEulerAngles = new Vector3(0, Random.Range(0, 360), 0);

        Invoke("ChangeDirection", Random.Range(20f, 40f));
    }

    /// <summary>
    /// Applies once; quarters map to yaw sectors, e.g. dir 1 gives 150 to 219°, and a negative dir
    /// leaves yaw and flag unchanged.
    /// </summary>
    public override void InitStartRotation(int dir)
    {
        if (bStartRotationInitialized)
            return;

        base.InitStartRotation(dir);

        if (dir == 0)
            transform.localEulerAngles = new Vector3(0, Random.Range(-45, 45), 0);
        else if (dir == 1)
            transform.localEulerAngles = new Vector3(0, Random.Range(150, 220), 0);
        else if (dir == 2)
            transform.localEulerAngles = new Vector3(0, Random.Range(240, 310), 0);
        else if (dir == 3)
            transform.localEulerAngles = new Vector3(0, Random.Range(45, 135), 0);
    }

    /// <summary>
    /// Lifts the bird over 10 fixed steps; Update does nothing meanwhile.
    /// </summary>
    public IEnumerator JumpOver(float force)
    {
        bJumpOver = true;
        Vector3 vec = Vector3.zero;

        for (int i = 0; i < 10; i++)
        {
            vec.y = force * Time.deltaTime;
            transform.position += vec;

            yield return new WaitForFixedUpdate();
        }

        bJumpOver = false;
    }
}
