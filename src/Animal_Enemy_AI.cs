/*
 * Drives a creature that wanders, then homes on the player, attacks when close and drops a coin
 * when killed. Update does nothing while the JumpOver coroutine lifts it. Within attackDistance
 * the creature only stands, plays the attack and falls. Otherwise it walks along -forward under
 * gravity, hops while swimming and takes a new heading when blocked. Rotate sets a heading and
 * schedules RotateToEnemy, which then re-aims at the player every 0.1 s. Swimming lasts only while
 * EnterWater keeps being called, and the mesh stays hidden until the creature is first grounded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Animal_Enemy_AI : Character_AI
{
    public float moveSpeed = 1.0f;
    public float attackDistance = 40f;

    public GameObject pf_Coin;

    private bool bMove;
    private bool bJumpOver;
    private bool bSwim;
    private bool bJumpSwim;
    private bool bAttack;
    
    private int currentDir;
    private CharacterController m_CharacterController;
    private Animator m_Animator;
    
    public float m_Damage = 5f;
    public float m_Health = 100f;
    private Vector3 lastMovePos;
    private Transform m_Enemy;
    private bool bMeshEnabled = true;

    void Start()
    {
        ShowMesh(false);

        m_CharacterController = GetComponent<CharacterController>();
        m_Animator = GetComponent<Animator>();

        m_Enemy = Global.playerController.transform;

        // Each creature gets its own pace: a base of 1.0 ends up between 0.75 and 1.2.
        moveSpeed *= Random.Range(0.75f, 1.2f);
    }

    void Update()
    {
        if (bJumpOver)
            return;

        float distance = Vector3.Distance(transform.position, m_Enemy.position);
        if (distance < attackDistance)
        {
            if (m_CharacterController.enabled)
            {
                if (!bAttack)
                {
                    // The walk is stopped once on entering range; the Attack flag then stays set
                    // until the player is beyond attackDistance again.
                    PlayMoveAnim(false);
                    m_CharacterController.Move(Vector3.zero);
                    bAttack = true;
                    m_Animator.SetBool("Attack", true);
                }

                // Gravity and the grounded check still run while attacking, so a creature that
                // spawned in the air lands and is shown.
                m_CharacterController.Move((bSwim ? Physics.gravity / 10 : Physics.gravity) * Time.deltaTime);
                if (!bMeshEnabled && m_CharacterController.isGrounded)
                    ShowMesh(true);
            }

            return;
        }
        else
        {
            if (bAttack)
            {
                bAttack = false;
                m_Animator.SetBool("Attack", false);
            }
        }

        // Below a y of -150 the creature is destroyed with no coin.
        if (transform.position.y < -150)
        {
            Death(false);
            return;
        }

        if (!bMove)
        {
            bMove = true;
            lastMovePos = transform.position;

            // The first move picks a random quarter unless InitStartRotation already aimed the
            // creature; the flag is cleared here, so it affects only that one start.
            if (!bStartRotationInitialized)
                Rotate(Random.Range(0, 4));
            else
                bStartRotationInitialized = false;
        }

        PlayMoveAnim(bMove);

        Vector3 currentMove = Vector3.zero;

        // The model faces backwards, so travel is along -forward; RotateToEnemy adds 180° to
        // match.
        if (bMove)
            currentMove = -transform.forward * moveSpeed;

        currentMove.y = 0f;

        if (bSwim)
        {
            // While swimming, an upward push of 3 is added once and again each time ResetJumpSwim
            // clears the flag 0.33 s later, against gravity cut to a tenth.
            if (!bJumpSwim)
            {
                bJumpSwim = true;
                currentMove.y += 3f;
                Invoke("ResetJumpSwim", 0.33f);                
            }

            currentMove += Physics.gravity / 10;
        }
        else
        {
            currentMove += Physics.gravity;
        }

        currentMove = currentMove * Time.deltaTime;

        if (m_CharacterController != null)
            m_CharacterController.Move(currentMove);

        if (bMove)
        {
            // An unchanged position after Move means the step was blocked; a quarter other than
            // currentDir is drawn, and the loop ends because three others exist.
            if (lastMovePos == transform.position)
            {
                int rand;
                do
                {
                    rand = Random.Range(0, 4);
                } while (rand == currentDir);

                Rotate(rand);
            }

            lastMovePos = transform.position;
        }

        if (!bMeshEnabled)
        {
            if (m_CharacterController.isGrounded)
            {
                ShowMesh(true);
            }
        }
    }

    private void ResetJumpSwim()
    {
        bJumpSwim = false;
    }

    private void ShowMesh(bool enable)
    {
        if (bMeshEnabled == enable)
            return;

        bMeshEnabled = enable;
        transform.GetChild(0).gameObject.SetActive(enable);
    }

    /// <summary>
    /// Maps quarter 0 to 3 to a random yaw in a 90° sector around 0°, 180°, 270° or 90°, and
    /// restarts the 3 to 5.5 s delay before homing resumes; a negative dir changes nothing.
    /// </summary>
    private void Rotate(int dir)
    {
        if (dir < 0)
            return;
        else if (dir == 0)
            transform.localEulerAngles = Vector3.up * Random.Range(-45, 45);
        else if (dir == 1)
            transform.localEulerAngles = Vector3.up * Random.Range(135, 225);
        else if (dir == 2)
            transform.localEulerAngles = Vector3.up * Random.Range(225, 315);
        else if (dir == 3)
            transform.localEulerAngles = Vector3.up * Random.Range(45, 135);

        currentDir = dir;

        CancelInvoke("RotateToEnemy");
        Invoke("RotateToEnemy", Random.Range(3f, 5.5f));
    }

    /// <summary>
    /// LookAt points +forward at the player, then yaw + 180 with pitch and roll zeroed makes
    /// -forward face it; it reschedules itself every 0.1 s until Rotate cancels it.
    /// </summary>
    void RotateToEnemy()
    {
        CancelInvoke("RotateToEnemy");
        transform.LookAt(m_Enemy);
        transform.localEulerAngles = Vector3.up * (transform.localEulerAngles.y + 180f);
        Invoke("RotateToEnemy", 0.1f);
    }

    private void PlayMoveAnim(bool value)
    {
        if (m_Animator == null)
            return;

        m_Animator.SetBool("Idle", !value);
        m_Animator.SetBool("Walk", value);
    }

    /// <summary>
    /// Calls must repeat at least every 0.5 s to keep swimming; the first call after dry land
    /// clears any pending hop so the next Update hops at once.
    /// </summary>
    public void EnterWater()
    {
        if (!bSwim)
        {
            ResetJumpSwim();
            CancelInvoke("ResetJumpSwim");
        }

        bSwim = true;
        CancelInvoke("EndSwim");
        Invoke("EndSwim", 0.5f);
    }

    private void EndSwim()
    {
        bSwim = false;
    }

    public void AttackToPlayer()
    {

    }

    /// <summary>
    /// Ignored after death. HitIndex is 0 or 1 because the int Range excludes 2; e.g. 100 health
    /// falls to zero after 20 hits of 5, which drops the coin.
    /// </summary>
    public void TakeDamage(float damage)
    {
        if (IsDied())
            return;

        m_Health -= damage;
        m_Animator.SetInteger("HitIndex", Random.Range(0, 2));
        m_Animator.SetTrigger("TR_Hit");

        if (m_Health <= 0)
        {
            Death(true);
        }
    }

    private bool IsDied()
    {
        return m_Health <= 0;
    }

    private void Death(bool leaveCoin)
    {
        if (leaveCoin)
            Instantiate(pf_Coin, transform.position, Quaternion.identity);

        // Stops a running JumpOver before the object goes away.
        StopAllCoroutines();
        Destroy(gameObject);
    }

    /// <summary>
    /// Lifts the creature over 15 fixed steps while Update is paused, each rising force times the
    /// step time; e.g. force 10 at 0.02 s gives 0.2 per step, 3 in all.
    /// </summary>
    public IEnumerator JumpOver(float force)
    {
        bJumpOver = true;
        Vector3 vec = Vector3.zero;

        for (int i = 0; i < 15; i++)
        {
            vec.y = force * Time.deltaTime;
            transform.position += vec;

            yield return new WaitForFixedUpdate();
        }
                
        bJumpOver = false;
    }

    /// <summary>
    /// Runs once; the base sets the flag only for dir 0 or more, but homing starts here for any
    /// dir.
    /// </summary>
    public override void InitStartRotation(int dir)
    {     
        if (bStartRotationInitialized)
            return;

        base.InitStartRotation(dir);

        RotateToEnemy();
    }
}
