/*
 * Drives a voxel-world player. Each frame while standing, Update turns keys and on-screen arrow
 * flags into a move vector, shapes it for walking, ladders, flying or swimming, adds carried
 * velocity and gravity, and hands the result to the CharacterController, while third-person
 * animator states follow movement and idle time. Awake starts the Loading coroutine, which keeps
 * the controller off until the saved pose is read from PlayerData.pix, then sets bLoaded, which
 * flight depends on. SetCameraMode and ChangeCondition share a saved standing pose, so a sitting
 * or lying player can switch view and later be restored. CompressData and DecompressData write and
 * read the same six sign-and-value character pairs.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using TelsaVel;

/// <summary>
/// The CharacterController is fetched in Awake and turned off and on again by Loading, JumpOver and
/// sit or lie conditions.
/// </summary>
[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
    public Joystick moveTouchPad;
    public CustomPerson firstPerson;
    public CustomPerson thirdPerson;
    public Material[] charMaterials;
    /// <summary>
    /// The inspector value is only the starting view; Start applies it through SetCameraMode.
    /// </summary>
    public CameraMode cameraMode;

    public CameraEventsSender cameraEventsSender;

    public GameObject audioSrc_AddBlock;

    public GameObject ps_DeleteBlock;
    public GameObject ps_WaterSplash;

    public GameObject m_BlockInventory;

    public float forwardSpeed = 4;
    public float backwardSpeed = 1;
    public float sidestepSpeed = 1;
    public float jumpSpeed = 8;
    public float inAirMultiplier = 0.25f;
    public float eventDelay = 0.1f;

    public float m_Health = 100;
    public float m_Damage = 20;

    public Transform skyDome;

    /// <summary>
    /// Flight takes effect only once Loading has set bLoaded, since Update uses bCanFly &amp;&amp;
    /// bLoaded.
    /// </summary>
    [HideInInspector]
    public bool bCanFly = false;

    /// <summary>
    /// Any value other than Stand makes Update stop right after the sky dome follow, so movement
    /// input is ignored until ChangeCondition restores Stand.
    /// </summary>
    [HideInInspector]
    public Condition currentCondition = Condition.Stand;

    /// <summary>
    /// These flags are ORed with W, S, D, A and the arrow keys, so on-screen buttons and keys feed
    /// one move vector; up wins over down and right over left when both are set.
    /// </summary>
    [HideInInspector]
    public bool bMoveArrowUp = false;
    public bool bMoveArrowDown = false;
    public bool bMoveArrowRight = false;
    public bool bMoveArrowLeft = false;

    private int fingerID = -1;

    private CharacterController characterController;
    private SimpleMouseRotator simpleRotator;
    private SoundController soundController;

    /// <summary>
    /// Carried motion from jumps, falls and swim or fly lift, added to each frame's input
    /// direction; it is zeroed whenever a move ends grounded.
    /// </summary>
    private Vector3 velocity;

    /// <summary>
    /// True from Space down to Space up; it means jump when grounded and rise when swimming or
    /// flying.
    /// </summary>
    private bool canJump;

    internal bool bLoaded = false;
    private bool bSwim;
    /// <summary>
    /// True for 0.38 s after entering water; during that window Update neither sets the swim lift
    /// nor skips the slow sink.
    /// </summary>
    private bool bStartSwim;
    /// <summary>
    /// Third person only: true while movement input is held; its first frame turns the body toward
    /// the camera.
    /// </summary>
    private bool bStartMove;

    private bool bTouchMoved = false;

    /// <summary>
    /// Number of ladder volumes currently entered; above zero, Update climbs and adds no gravity.
    /// </summary>
    private int ladderCount;
    /// <summary>
    /// Amount last added to cameraEventsSender.Range on entering third person, taken off again on
    /// returning to first person.
    /// </summary>
    private int eventRange;
    private int m_CurrentBlockEvent = 0;
    private float mouseDownTime;
    /// <summary>
    /// A random idle may start once Time.time - startIdleTime exceeds randomIdleTime;
    /// PlayDefaultIdleAnimation resets these to now and 10 s.
    /// </summary>
    private float startIdleTime;
    private float randomIdleTime = 10;

    private float maxHealth;

    private Vector2 touchPos;
    /// <summary>
    /// Standing pose snapshot taken when entering sit or lie and restored by
    /// ChangeCondition(Stand).
    /// </summary>
    private Vector3 standPos;
    private Vector3 standRot;
    private Vector3 standFPSCameraRot;
    private Vector3 standTPSCharacterRot;
    private Vector3 standTPSCameraPos;
    private Vector3 standTPSCameraRot;
    /// <summary>
    /// Body rotation from the last load or movement start; the camera's local yaw is added to its y
    /// when the next third-person movement begins.
    /// </summary>
    private Vector3 currentThirdPersonRotation;

    private Vector3 mousePos;
    /// <summary>
    /// Target position and rotation of the current sit or lie, kept so SetCameraMode can re-enter
    /// the condition after switching view.
    /// </summary>
    private Vector3 noneStandConditionPos;
    private Vector3 noneStandConditionRot;

    private GameObject currentInventoryObject;

    /// <summary>
    /// None plays the idle pose, Set the add-block pose and Remove the remove-block pose, all on
    /// animator layer 1. Any other value is stored but plays nothing.
    /// </summary>
    public int CurrentBlockEvent
    {
        get { return m_CurrentBlockEvent; }
        set
        {
            m_CurrentBlockEvent = value;
            if (m_CurrentBlockEvent == (int)CurrentBlock.None)
            {
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.Play("Idle", 1);
                }
                else
                {
                    firstPerson.animator.Play("FPS_Idle", 1);
                }
            }
            else if (m_CurrentBlockEvent == (int)CurrentBlock.Set)
            {
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.Play("AddBlock", 1);
                }
                else
                {
                    firstPerson.animator.Play("AddBlock", 1);
                }
            }
            else if (m_CurrentBlockEvent == (int)CurrentBlock.Remove)
            {
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.Play("RemoveBlock", 1);
                }
                else
                {
                    firstPerson.animator.Play("RemoveBlock", 1);
                }
            }
        }
    }

    /// <summary>
    /// Registers this controller in Global and caches components before Loading starts; Loading's
    /// first step turns the controller off until the world is ready.
    /// </summary>
    private void Awake()
    {
        Global.playerController = this;

        characterController = GetComponent<CharacterController>();
        simpleRotator = GetComponent<SimpleMouseRotator>();
        soundController = GetComponent<SoundController>();
        StartCoroutine(Loading());
    }

    private void Start()
    {
        maxHealth = m_Health;
        // The inspector's mode is set up from no mode, so the same-mode guard lets it through.
        CameraMode startMode = cameraMode;
        cameraMode = CameraMode.None;
        SetCameraMode(startMode);

        // Pushes the idle timer 20 s ahead, so the first random idle can come only after 30 s: 20
        // plus the 10 s randomIdleTime.
        startIdleTime = Time.time + randomIdleTime * 2;
    }

    /// <summary>
    /// Linear search of this frame's touches by fingerId.
    /// </summary>
    private bool HasTouch(int fingerID)
    {
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].fingerId == fingerID)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns a default Touch when no touch has that id, so HasTouch is the way to tell whether
    /// the id is present.
    /// </summary>
    private Touch GetTouch(int fingerID)
    {
        for (int i = 0; i < Input.touches.Length; i++)
        {
            if (Input.touches[i].fingerId == fingerID)
            {
                return Input.touches[i];
            }
        }

        return new Touch();
    }

    private void Update()
    {
        // More than 5 units outside the world's vertical range, the player is put at highLimit + 5
        // with no velocity, so a fall below the floor ends in a drop from the top.
        if (transform.position.y < Engine.lowLimit - 5 || transform.position.y > Engine.highLimit + 5)
        {
            transform.position = new Vector3(transform.position.x, Engine.highLimit + 5, transform.position.z);
            velocity = Vector3.zero;
        }

        // The sky dome follows x and z only, keeping its own height.
        skyDome.position = new Vector3(transform.position.x, skyDome.position.y, transform.position.z);

        if (currentCondition != Condition.Stand)
        {
            return;
        }

        // Flight stays off until Loading finishes, even when bCanFly is already set.
        bool bFly = bCanFly && bLoaded;
        Vector2 move = Vector2.zero;

        if (!bFly && !bSwim && cameraMode == CameraMode.ThirdPerson && Time.time - startIdleTime > randomIdleTime)
        {
            // Moving, airborne or running a block animation resets the idle timer instead; the
            // airborne test reduces to not grounded.
            if (CurrentBlockEvent != (int)CurrentBlock.None || bStartMove || (!characterController.isGrounded && !bStartMove))
            {
                PlayDefaultIdleAnimation();
            }
            else if (thirdPerson.animator.GetInteger("Idle_ID") == 0 && CurrentBlockEvent == (int)CurrentBlock.None)
            {
                // A new random idle starts only when none is playing, that is Idle_ID is 0.
                PlayRandomIdleAnimations();
            }
        }

        if (Input.GetKey(KeyCode.W) || Input.GetKey(KeyCode.UpArrow) || bMoveArrowUp)
        {
            move.y = 1;
        }
        else if (Input.GetKey(KeyCode.S) || Input.GetKey(KeyCode.DownArrow) || bMoveArrowDown)
        {
            move.y = -1;
        }

        if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow) || bMoveArrowRight)
        {
            move.x = 1;
        }
        else if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow) || bMoveArrowLeft)
        {
            move.x = -1;
        }

        // Diagonal input is scaled by 0.7, about 1/√2, so (1,1) becomes (0.7,0.7) with length
        // 0.99.
        if (move.x != 0 && move.y != 0)
        {
            move *= 0.7f;
        }

        // Space press and release set canJump, which stays true while Space is held.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            Jump(true);
        }
        else if (Input.GetKeyUp(KeyCode.Space))
        {
            Jump(false);
        }

        if (cameraMode == CameraMode.ThirdPerson) // if cam - third person
        {
            if (move != Vector2.zero)
            {
                // On the first frame of movement the body takes the camera's local yaw on top of
                // its stored rotation and the camera rotator's X angle is set to 0, so input is
                // applied relative to where the camera looked.
                if (!bStartMove)
                {
                    Vector3 eulerAngles = transform.eulerAngles;
                    eulerAngles.y = currentThirdPersonRotation.y + thirdPerson.camera.transform.localEulerAngles.y;
                    transform.eulerAngles = eulerAngles;
                    currentThirdPersonRotation = transform.eulerAngles;
                    thirdPerson.cameraRotator.SetXAngle(0);
                    bStartMove = true;
                    PlayMoveAnim(true);
                }

                // The character model turns locally by the angle from forward to the input while
                // the body keeps its rotation: (0,-1) gives 180, (-1,0) gives -90 and (0.7,0.7)
                // gives 45.
                float angle = Vector2.Angle(new Vector2(0, 1), move);
                Vector3 thirdEulerAngles = thirdPerson.character.transform.localEulerAngles;
                if (move.x < 0)
                {
                    thirdEulerAngles.y = -angle;
                }
                else
                {
                    thirdEulerAngles.y = angle;
                }
                thirdPerson.character.transform.localEulerAngles = thirdEulerAngles;
            }
            else if (bStartMove)
            {
                bStartMove = false;
                PlayMoveAnim(false);
            }
        }

        // On a ladder, forward input also climbs at half rate: (0,1) becomes (0,0.5,1) in body
        // space, and backward input descends.
        Vector3 directionVector;
        if (ladderCount > 0)
        {
            directionVector = new Vector3(move.x, move.y / 2, move.y);
            directionVector = transform.TransformDirection(directionVector);
        }
        else if (bFly)
        {
            // First-person flight follows the camera's full orientation, so pressing W while
            // looking up rises.
            if (cameraMode == CameraMode.FirstPerson)
            {
                directionVector = new Vector3(move.x, 0, move.y);
                directionVector = firstPerson.camera.transform.TransformDirection(directionVector);
            }
            else
            {
                // Third-person flight takes only the vertical part of the camera's forward, for
                // forward or sideways input, and adds it to body-relative horizontal movement.
                Vector3 upDown = new Vector3(0, 0, Mathf.Abs(move.x) + move.y);
                upDown = thirdPerson.camera.transform.TransformDirection(upDown);
                upDown.x = 0;
                upDown.z = 0;
                directionVector = new Vector3(move.x, 0, move.y);
                directionVector = transform.TransformDirection(directionVector);
                directionVector += upDown;
            }
        }
        else
        {
            // Walking drops any vertical part that the body's tilt would add.
            directionVector = new Vector3(move.x, 0, move.y);
            directionVector = transform.TransformDirection(directionVector);
            directionVector.y = 0;
        }

        // Normalizing keeps only the direction; speed is set next from whichever input axis is
        // larger.
        directionVector.Normalize();

        Vector2 absMove = new Vector2(Mathf.Abs(move.x), Mathf.Abs(move.y));

        // Diagonals take the sidestep branch because absMove.y equals absMove.x: W+D gives
        // sidestepSpeed*0.7 = 0.7 with defaults, while W alone gives forwardSpeed*1 = 4.
        if (absMove.y > absMove.x)
        {
            if (move.y > 0)
            {
                directionVector *= forwardSpeed * absMove.y;
            }
            else
            {
                directionVector *= backwardSpeed * absMove.y;
            }
        }
        else
        {
            directionVector *= sidestepSpeed * absMove.x;
        }

        // After the 0.38 s entry window, holding Space in water sets upward speed to jumpSpeed/3,
        // about 2.7 with defaults; otherwise vertical velocity is held at 0.
        if (!bStartSwim && bSwim)
        {
            if (canJump)
            {
                velocity.y = jumpSpeed / 3;
            }
            else
            {
                velocity.y = 0;
            }
        }

        // Flight uses the same lift, and releasing Space stops vertical drift.
        if (bFly)
        {
            if (canJump)
            {
                velocity.y = jumpSpeed / 3;
            }
            else
            {
                velocity.y = 0;
            }
        }

        if (characterController.isGrounded)
        {
            bool jump = false;
            if (!bFly && !bSwim)
            {
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.SetBool("Falling", false);
                }

                // A grounded jump also cancels any random idle.
                if (canJump)
                {
                    jump = true;
                    PlayDefaultIdleAnimation();
                }
                else if (cameraMode == CameraMode.ThirdPerson && thirdPerson.animator.GetInteger("Idle_ID") != -1)
                {
                    // Once Idle_ID is no longer -1, the walk value set by PlayMoveAnim, bStartMove
                    // is cleared so the next input frame runs the movement start again.
                    bStartMove = false;
                }
            }

            if (jump)
            {
                // The jump keeps the controller's current velocity, sets vertical speed to
                // jumpSpeed and sets horizontal parts to inAirMultiplier times the input, e.g.
                // forward at 4 gives 1, which later airborne frames add on top of the input.
                velocity = characterController.velocity;
                velocity.y = jumpSpeed;

                if (velocity.x > directionVector.x * inAirMultiplier)
                {
                    velocity.x = directionVector.x * inAirMultiplier;
                }
                else if (velocity.x < directionVector.x * inAirMultiplier)
                {
                    velocity.x = directionVector.x * inAirMultiplier;
                }

                if (velocity.z > directionVector.z * inAirMultiplier)
                {
                    velocity.z = directionVector.z * inAirMultiplier;
                }
                else if (velocity.z < directionVector.z * inAirMultiplier)
                {
                    velocity.z = directionVector.z * inAirMultiplier;
                }

                soundController.PlaySound();
                if (cameraMode == CameraMode.ThirdPerson)
                {
                    thirdPerson.animator.SetTrigger("Jump");
                    thirdPerson.animator.SetBool("Falling", true);
                }
            }
        }
        else if (ladderCount == 0 && !bFly && !bSwim)
        {
            if (cameraMode == CameraMode.ThirdPerson)
            {
                thirdPerson.animator.SetBool("Falling", true);
            }

            // Fall speed builds up from gravity only while velocity.y is above -15.
            if (velocity.y > -15)
            {
                velocity.y += Physics.gravity.y * Time.deltaTime;
            }
        }

        directionVector += velocity;

        if (!bFly)
        {
            if (bSwim)
            {
                // In water, sinking adds a tenth of gravity when Space is not held or during the
                // entry window, and only while vertical speed is above gravity's y.
                if (!canJump || bStartSwim)
                {
                    if (directionVector.y > Physics.gravity.y)
                    {
                        directionVector += Physics.gravity / 10;
                    }
                }
            }
            else
            {
                // On foot off a ladder, full gravity is added every frame as a fixed downward
                // speed, separate from what velocity has built up.
                if (ladderCount == 0) // Normal on ground
                {
                    directionVector += Physics.gravity;
                }
            }
        }

        // Any downward speed beyond 11 is replaced by 9 before the move.
        if (directionVector.y < -11)
        {
            directionVector.y = -9;
        }

        // Speeds become this frame's displacement, as Move expects.
        directionVector *= Time.deltaTime;

        if (characterController != null && characterController.enabled)
        {
            characterController.Move(directionVector);
        }

        // Grounded clears carried motion; in the air horizontal velocity loses deltaTime times
        // itself each frame, about 1/60 per frame at 60 fps.
        if (characterController.isGrounded)
        {
            velocity = Vector3.zero;
        }
        else
        {
            velocity.x -= velocity.x * Time.deltaTime;
            velocity.z -= velocity.z * Time.deltaTime;
        }

        // Each swimming frame queues DisableSwim 0.3 s later; Swim cancels all queued calls, so
        // swimming ends about 0.3 s after Swim stops being called.
        if (bSwim)
        {
            Invoke("DisableSwim", 0.3f);
        }
    }

    /// <summary>
    /// Picks Idle_ID 1 to 4 with 80% chance, else 5 or 6, since integer Random.Range excludes its
    /// maximum; IDs above 2 return to default idle after 1.5 s, IDs 1 and 2 after 9 s.
    /// </summary>
    void PlayRandomIdleAnimations()
    {
        if (cameraMode != CameraMode.ThirdPerson)
        {
            return;
        }

        int randomIdleAnimation = 0;
        if (Random.Range(0.0f, 1.0f) < 0.8f)
        {
            randomIdleAnimation = Random.Range(1, 5);
        }
        else
        {
            randomIdleAnimation = Random.Range(5, 7);
        }

        thirdPerson.animator.SetInteger("Idle_ID", randomIdleAnimation);

        if (randomIdleAnimation > 2)
        {
            Invoke("PlayDefaultIdleAnimation", 1.5f);
        }
        else
        {
            Invoke("PlayDefaultIdleAnimation", 9.0f);
        }

        // The doubled wait lasts until the queued PlayDefaultIdleAnimation puts it back to 10 s.
        randomIdleTime *= 2;
    }

    void PlayDefaultIdleAnimation()
    {
        if (cameraMode != CameraMode.ThirdPerson)
        {
            return;
        }

        // Cancels a pending return from an earlier random idle so it cannot cut a later one short.
        CancelInvoke("PlayDefaultIdleAnimation");
        thirdPerson.animator.SetInteger("Idle_ID", 0);
        startIdleTime = Time.time;
        randomIdleTime = 10;
    }

    /// <summary>
    /// True sets Idle_ID to -1 and fires Walk; false returns to default idle; nothing happens
    /// without an enabled animator.
    /// </summary>
    void PlayMoveAnim(bool value)
    {
        if (thirdPerson.animator == null)
        {
            return;
        }

        if (!thirdPerson.animator.enabled)
        {
            return;
        }

        if (value)
        {
            thirdPerson.animator.SetInteger("Idle_ID", -1);
            thirdPerson.animator.SetTrigger("Walk");
        }
        else
        {
            PlayDefaultIdleAnimation();
        }
    }

    /// <summary>
    /// Shows the held item under m_BlockInventory: 156 maps to Sword_156, a voxel carrying
    /// VoxelCharacterEvents to Characters/Char_&lt;id&gt;, any other id to Blocks/Block_&lt;id&gt;,
    /// e.g. 7 to Block_7 when not a character; -1 only hides the previous item.
    /// </summary>
    public void SetCurrentBlock(int id)
    {
        if (currentInventoryObject != null)
        {
            currentInventoryObject.SetActive(false);
        }

        if (id == -1)
        {
            return;
        }

        if (id == 156) // sword
        {
            currentInventoryObject = m_BlockInventory.transform.Find("Sword_156").gameObject;
        }
        else if (Engine.GetVoxelGameObject((ushort)id).GetComponent<VoxelCharacterEvents>() != null)
        {
            currentInventoryObject = m_BlockInventory.transform.Find("Characters").Find("Char_" + id).gameObject;
        }
        else
        {
            currentInventoryObject = m_BlockInventory.transform.Find("Blocks").Find("Block_" + id).gameObject;
        }

        if (currentInventoryObject != null)
        {
            currentInventoryObject.SetActive(true);
        }
    }

    /// <summary>
    /// Ends swimming and the water overlay; if Space is still held, 0.7 of gravity's magnitude is
    /// added to vertical velocity as an upward push out of the water.
    /// </summary>
    void DisableSwim()
    {
        Swim(false);
        ShowCameraEffect(false);

        if (canJump)
        {
            velocity.y -= Physics.gravity.y * 0.7f;
        }
    }

    /// <summary>
    /// Steps run in order: physics off, wait each fixed step until Global.uiController exists, show
    /// the loading screen, restore the saved pose after 0.5 s, re-enable physics and start clouds 2
    /// s later, then after a random 2.3 to 4.5 s hide the screen, save a new world once and set
    /// bLoaded.
    /// </summary>
    IEnumerator Loading()
    {
        characterController.enabled = false;
        GetComponent<ColliderEventsSender>().enabled = false;

        while (Global.uiController == null)
        {
            yield return new WaitForFixedUpdate();
        }
        Global.uiController.loadingScreen.SetActive(true);

        yield return new WaitForSeconds(0.5f);
        LoadPlayerData();
        yield return new WaitForSeconds(2);

        characterController.enabled = true;
        GetComponent<ColliderEventsSender>().enabled = true;

        Global.cloudController.Initialize();

        yield return new WaitForSeconds(Random.Range(2.3f, 4.5f));

        Global.uiController.loadingScreen.SetActive(false);

        if (Global.loadType == Global.LoadType.New)
        {
            Engine.SaveWorldInstant();
        }

        bLoaded = true;
    }

    /// <summary>
    /// canJump is read by Update and DisableSwim.
    /// </summary>
    public void Jump(bool bValue)
    {
        canJump = bValue;
    }

    /// <summary>
    /// Lifts the player by moving the transform with the controller off, force*deltaTime per fixed
    /// step for 15 steps; e.g. force 10 at 0.02 s per step lifts 3 units. Carried velocity is
    /// cleared at the end.
    /// </summary>
    public IEnumerator JumpOver(float force)
    {
        characterController.enabled = false;
        Vector3 vec = Vector3.zero;
        for (int f = 0; f < 15; f++)
        {
            vec.y = force * Time.deltaTime;
            transform.position += vec;
            yield return new WaitForFixedUpdate();
        }

        characterController.enabled = true;
        velocity = Vector3.zero;
    }

    /// <summary>
    /// Counts nesting so overlapping ladders keep climbing: two entries then one exit leaves 1, and
    /// extra exits stop at 0.
    /// </summary>
    public void MoveToLadder(bool move)
    {
        if (move)
        {
            ladderCount++;
        }
        else
        {
            ladderCount--;
        }
        if (ladderCount < 0)
        {
            ladderCount = 0;
        }
    }

    public void MultiplySensitivity(float coe)
    {
        simpleRotator.SetSensitivityX(simpleRotator.lSensitivityX * coe);
        simpleRotator.SetSensitivityY(simpleRotator.lSensitivityY * coe);

        firstPerson.cameraRotator.SetSensitivityX(simpleRotator.lSensitivityX * coe);
        firstPerson.cameraRotator.SetSensitivityY(simpleRotator.lSensitivityY * coe);

        thirdPerson.cameraRotator.SetSensitivityX(simpleRotator.lSensitivityX * coe);
        thirdPerson.cameraRotator.SetSensitivityY(simpleRotator.lSensitivityY * coe);
    }

    /// <summary>
    /// A sitting or lying player is stood up first so the standing pose is restored; after the
    /// switch the same condition is re-entered with its stored target, applying the new view's
    /// height offsets. Third person adds 3 to cameraEventsSender.Range and first person takes off
    /// the last amount, so Range 5 becomes 8 and back to 5; the start from None subtracts 0.
    /// </summary>
    public void SetCameraMode(CameraMode camMode)
    {
        if (cameraMode == camMode)
        {
            return;
        }

        Condition cond = currentCondition;
        if (currentCondition != Condition.Stand)
        {
            ChangeCondition(Condition.Stand, Vector3.zero, Vector3.zero);
        }

        cameraMode = camMode;
        if (cameraMode == CameraMode.FirstPerson)
        {
            cameraEventsSender.Range -= eventRange;
            firstPerson.camera.SetActive(true);
            thirdPerson.camera.SetActive(false);
            thirdPerson.character.SetActive(false);
            simpleRotator.enabled = true;
            firstPerson.animator.Play("FPS_Idle", 1);

            // First person starts with zero camera pitch, keeping yaw and roll.
            firstPerson.camera.transform.eulerAngles = new Vector3(0, firstPerson.camera.transform.eulerAngles.y, firstPerson.camera.transform.eulerAngles.z);
            // The held-item holder moves under the active view's inventory point with its local
            // transform reset.
            m_BlockInventory.transform.parent = firstPerson.inventoryPoint;
            m_BlockInventory.transform.localPosition = Vector3.zero;
            m_BlockInventory.transform.localEulerAngles = Vector3.zero;
            m_BlockInventory.transform.localScale = Vector3.one;
        }
        else
        {
            eventRange = 3;
            cameraEventsSender.Range += eventRange;
            firstPerson.camera.SetActive(false);
            thirdPerson.camera.SetActive(true);
            thirdPerson.character.SetActive(true);
            simpleRotator.enabled = false;
            thirdPerson.animator.Play("Idle", 1);

            if (thirdPerson.character != null)
            {
                m_BlockInventory.transform.parent = thirdPerson.inventoryPoint;
                m_BlockInventory.transform.localPosition = Vector3.zero;
                m_BlockInventory.transform.localEulerAngles = Vector3.zero;
                m_BlockInventory.transform.localScale = Vector3.one;
            }
        }

        if (cond != Condition.Stand)
        {
            ChangeCondition(cond, noneStandConditionPos, noneStandConditionRot);
        }
    }

    /// <summary>
    /// index is 1-based: 1 uses charMaterials[0], and both meshes get the same material.
    /// </summary>
    public void SetThirdPersonCharacter(int index)
    {
        firstPerson.skinnedMesh.material = charMaterials[index - 1];
        thirdPerson.skinnedMesh.material = charMaterials[index - 1];
    }

    /// <summary>
    /// When not already swimming, a call spawns a splash, clears carried velocity and opens the
    /// 0.38 s entry window; every call cancels queued DisableSwim calls.
    /// </summary>
    public void Swim(bool value)
    {
        if (!bSwim) // swim started
        {
            Instantiate(ps_WaterSplash, transform.position, ps_WaterSplash.transform.rotation);

            velocity = Vector3.zero;

            bStartSwim = true;
            CancelInvoke("ResetStartSwim");
            Invoke("ResetStartSwim", 0.38f);
        }

        bSwim = value;
        CancelInvoke("DisableSwim");
    }

    /// <summary>
    /// The water overlay is changed only when its active state differs.
    /// </summary>
    public void ShowCameraEffect(bool enable)
    {
        if (Global.uiController.waterEffect.activeSelf == enable)
        {
            return;
        }

        Global.uiController.waterEffect.SetActive(enable);
    }

    void ResetStartSwim()
    {
        bStartSwim = false;
    }

    public void ChangeCondition(Condition cond, Vector3 pos, Vector3 rot)
    {
        currentCondition = cond;
        // Stand restores the snapshot from the last sit or lie and turns physics back on.
        if (currentCondition == Condition.Stand)
        {
            transform.position = standPos;
            transform.localEulerAngles = standRot;
            firstPerson.camera.transform.localEulerAngles = standFPSCameraRot;
            thirdPerson.character.transform.localEulerAngles = standTPSCharacterRot;
            thirdPerson.camera.transform.position = standTPSCameraPos;
            thirdPerson.camera.transform.localEulerAngles = standTPSCameraRot;
            characterController.enabled = true;
            GetComponent<ColliderEventsSender>().enabled = true;

            if (cameraMode == CameraMode.ThirdPerson)
            {
                thirdPerson.animator.Play("Idle");
            }
        }
        else
        {
            // Sit or lie first stores the target for SetCameraMode and snapshots the standing
            // pose, then turns physics off so Update leaves the player in place.
            noneStandConditionPos = pos;
            noneStandConditionRot = rot;
            standPos = transform.position;
            standRot = transform.localEulerAngles;
            standFPSCameraRot = firstPerson.camera.transform.localEulerAngles;
            standTPSCharacterRot = thirdPerson.character.transform.localEulerAngles;
            standTPSCameraPos = thirdPerson.camera.transform.position;
            standTPSCameraRot = thirdPerson.camera.transform.localEulerAngles;
            characterController.enabled = false;
            GetComponent<ColliderEventsSender>().enabled = false;

            // First person raises the target by 0.5 for lying and 0.2 for sitting.
            if (cameraMode == CameraMode.FirstPerson)
            {
                if (currentCondition == Condition.Lie)
                {
                    pos.y += 0.5f;
                }
                else if (currentCondition == Condition.Sit)
                {
                    pos.y += 0.2f;
                }

                transform.position = pos;
                transform.localEulerAngles = rot;
            }
            else
            {
                // Third person raises by 0.75 for lying, keeping only yaw and moving 0.7 units
                // forward along it, or by 0.7 for sitting; the model's local rotation is zeroed so
                // it lines up with the body for the clip.
                if (currentCondition == Condition.Lie)
                {
                    pos.y += 0.75f;
                    transform.position = pos;

                    rot.x = 0;
                    rot.z = 0;

                    transform.localEulerAngles = rot;
                    transform.position += transform.forward * 0.7f;

                    thirdPerson.character.transform.localEulerAngles = Vector3.zero;

                    thirdPerson.animator.Play("Lying");
                }
                else if (currentCondition == Condition.Sit)
                {
                    pos.y += 0.7f;
                    transform.position = pos;
                    transform.localEulerAngles = rot;

                    thirdPerson.character.transform.localEulerAngles = Vector3.zero;

                    thirdPerson.animator.Play("Sitting");
                }
            }
        }
    }

    /// <summary>
    /// Creates the world folder when missing and writes the compressed pose to PlayerData.pix
    /// there.
    /// </summary>
    public void SavePlayerData()
    {
        if (!Directory.Exists(Engine.WorldPath))
        {
            Directory.CreateDirectory(Engine.WorldPath);
        }

        Global.WriteFile(Engine.WorldPath + "PlayerData.pix", CompressData());
    }

    /// <summary>
    /// Writes six char pairs: a flag, 1 for positive and 0 for zero or negative, then the truncated
    /// absolute value, positions in tenths and rotations in whole degrees. Position x -12.34 gives
    /// (0,123) and reads back as -12.3; a char holds 0 to 65535, so positions up to 6553.5 units
    /// from the origin fit.
    /// </summary>
    public string CompressData()
    {
        string data;
        using (StringWriter writer = new StringWriter())
        {
            int state = 0;
            if (transform.position.x > 0)
            {
                state = 1;
            }
            writer.Write((char)state);
            writer.Write((char)(int)Mathf.Abs(transform.position.x * 10));

            state = 0;
            if (transform.position.y > 0)
            {
                state = 1;
            }
            writer.Write((char)state);
            writer.Write((char)(int)Mathf.Abs(transform.position.y * 10));

            state = 0;
            if (transform.position.z > 0)
            {
                state = 1;
            }
            writer.Write((char)state);
            writer.Write((char)(int)Mathf.Abs(transform.position.z * 10));

            // A first-person lying player holds the lie target's rotation, so the standing
            // rotation is saved instead; angles from localEulerAngles lie in 0 to 360, e.g. 270.6
            // is stored as 270.
            Vector3 rot = transform.localEulerAngles;
            if (currentCondition == Condition.Lie && cameraMode == CameraMode.FirstPerson)
            {
                rot = standRot;
            }

            state = 0;
            if (rot.x > 0)
            {
                state = 1;
            }
            writer.Write((char)state);
            writer.Write((char)(int)Mathf.Abs(rot.x));

            state = 0;
            if (rot.y > 0)
            {
                state = 1;
            }
            writer.Write((char)state);
            writer.Write((char)(int)Mathf.Abs(rot.y));

            state = 0;
            if (rot.z > 0)
            {
                state = 1;
            }
            writer.Write((char)state);
            writer.Write((char)(int)Mathf.Abs(rot.z));

            data = writer.ToString();
            writer.Flush();
        }
        return data;
    }

    /// <summary>
    /// Without a save file the current transform stays; currentThirdPersonRotation is set from the
    /// result so the first third-person move starts from it.
    /// </summary>
    void LoadPlayerData()
    {
        Vector3 pos = transform.position;
        Vector3 rot = transform.localEulerAngles;
        if (File.Exists(Engine.WorldPath + "PlayerData.pix"))
        {
            DecompressData(Global.ReadFile(Engine.WorldPath + "PlayerData.pix"), out pos, out rot);
        }

        transform.position = pos;
        transform.localEulerAngles = rot;
        currentThirdPersonRotation = transform.eulerAngles;
    }

    /// <summary>
    /// Reads the pairs in CompressData's order; flag 0 negates: (0,123) gives -12.3 for a position
    /// and (1,270) gives 270 degrees.
    /// </summary>
    public void DecompressData(string data, out Vector3 pos, out Vector3 rot)
    {
        using (StringReader reader = new StringReader(data))
        {
            int state = 0;
            state = reader.Read();
            if (state == 0)
            {
                pos.x = -reader.Read() / 10.0f;
            }
            else
            {
                pos.x = reader.Read() / 10.0f;
            }

            state = reader.Read();
            if (state == 0)
            {
                pos.y = -reader.Read() / 10.0f;
            }
            else
            {
                pos.y = reader.Read() / 10.0f;
            }

            state = reader.Read();
            if (state == 0)
            {
                pos.z = -reader.Read() / 10.0f;
            }
            else
            {
                pos.z = reader.Read() / 10.0f;
            }


            state = reader.Read();
            if (state == 0)
            {
                rot.x = -reader.Read();
            }
            else
            {
                rot.x = reader.Read();
            }

            state = reader.Read();
            if (state == 0)
            {
                rot.y = -reader.Read();
            }
            else
            {
                rot.y = reader.Read();
            }

            state = reader.Read();
            if (state == 0)
            {
                rot.z = -reader.Read();
            }
            else
            {
                rot.z = reader.Read();
            }
        }
    }

    /// <summary>
    /// The objects of one view, set in the inspector; first and third person each get one.
    /// </summary>
    [System.Serializable]
    public class CustomPerson
    {
        public GameObject camera;
        public GameObject character;
        public SkinnedMeshRenderer skinnedMesh;
        public Transform inventoryPoint;
        public Animator animator;
        public SimpleMouseRotator cameraRotator;
    }

    /// <summary>
    /// None is only the starting value Start uses to get past SetCameraMode's same-mode check.
    /// </summary>
    public enum CameraMode { None, FirstPerson, ThirdPerson }
    public enum Condition { Stand, Lie, Sit }
    /// <summary>
    /// Compared as int by CurrentBlockEvent.
    /// </summary>
    public enum CurrentBlock { None, Set, Remove }
}
