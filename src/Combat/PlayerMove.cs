/*
 * Drives a networked player's CharacterController on the owning client. Each frame it turns key
 * input into camera-relative motion, then runs the dash, jump and custom gravity steps, all gated
 * by lock flags, chat and UI state, and the current MovementAction. MovementAction is the shared
 * state machine: Set_MovementAction changes it, refuses some transitions, and plays the matching
 * animation both locally and through a command. RayGroundCheck is both the ground test and the
 * landing handler, so any call can reset jump state, and Init_Jump blinds it for a short window so
 * a jump is not cancelled on its first frames. The server holds only the synced move speed and
 * reaches the client through target RPCs that lock movement, force jumps or store bounce values.
 */
using Mirror;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerMove : NetworkBehaviour
{
    /// <summary>
    /// Sibling components cached in Awake; _pWater comes from a child object, the others from this
    /// GameObject.
    /// </summary>
    Player _player;
    PlayerClimbing _pClimb;
    PlayerTargeting _pTargeting;
    PlayerVisual _pVisual;
    PlayerCombat _pCombat;
    PlayerWater _pWater;

    #region General Movement

    [Header("General Movement")]

    [SerializeField]
    private CharacterController _playerController;
    /// <summary>
    /// None lets input through. Hard_lock stops the whole local control loop, gravity included. Any
    /// other value zeroes input and blocks jump, dash and turning, and soft locks clear once
    /// _movLockBuffer runs out on the ground.
    /// </summary>
    public MovementLockType _movementLockType = MovementLockType.None;
    public MovementAction _currentMovementAction = MovementAction.Idle;
    public bool _lockControl = false;
    /// <summary>
    /// Seconds left on the current movement lock; it only counts down on frames where
    /// RayGroundCheck passes, so time in the air does not shorten a lock.
    /// </summary>
    private float _movLockBuffer = 0.0f;
    /// <summary>
    /// Cleared by Lock_LookRotation and restored by an Invoke timer; while false, Handle_Rotation
    /// leaves the facing alone.
    /// </summary>
    private bool _isLookDirection = true;
    /// <summary>
    /// Set by a server RPC and cleared on landing in RayGroundCheck; until then it blocks turning,
    /// horizontal movement and jumping.
    /// </summary>
    public bool _lockControlMidair = false;
    [SerializeField]
    private float normalSpeed = 25.0f;
    [SerializeField]
    private float slopeForce = 4.0f;
    public float _maxRevUpSpeed = 2.5f;
    /// <summary>
    /// Extra speed that grows by 1.15 per second while there is input and drops to zero as soon as
    /// input is zero; growth stops once it reaches _maxRevUpSpeed, so it can overshoot by at most
    /// one frame's step.
    /// </summary>
    public float _currentRevUpSpeed = 0.0f;
    private bool lockDirectionToggle = false;
    public bool _castStrafeLock = false;
    /// <summary>
    /// Horizontal displacement for this frame, already scaled by speed and deltaTime; read by
    /// Apply_Movement, the rotation code and the dash and jump code.
    /// </summary>
    public Vector3 _worldSpaceInput;
    public float baseNormalSpeed = 18.0f;

    [SyncVar]
    public float _movSpeed; //Main Movespeed Value
    /// <summary>
    /// Writes go through this property so Mirror marks the value dirty with bit 1 and sends it to
    /// clients; a direct write to _movSpeed skips that.
    /// </summary>
    public float Network_movSpeed { get => _movSpeed; [param: In] set => GeneratedSyncVarSetter(value, ref _movSpeed, 1UL, null); }

    #endregion

    #region Gravity

    Vector3 _gravity;

    [SerializeField]
    float _baseGravityMultiplier;

    [Header("Gravity")]
    [SerializeField]
    private float gravityScale = 0.8f;
    [SerializeField]
    private float groundDetection = 0.02f;
    [SerializeField]
    private float defaultGravScale = 0.65f;
    [SerializeField]
    private float defaultStepOffset = 1.65f;
    [SerializeField]
    private float defaultSlopeOffset = 90f;
    /// <summary>
    /// Added to gravityScale in Handle_Gravity, for example 0.65 + (-0.3) leaves 0.35 of the global
    /// gravity.
    /// </summary>
    public float _underwaterGravityScaleMod = 0.0f;
    /// <summary>
    /// Grows by gravMultiply per second while airborne and multiplies the gravity step, so fall
    /// speed rises linearly; above 1.0 it also slows air control, and above 1.5 it switches the
    /// action to Falling.
    /// </summary>
    public float _airTime = 0.0f;
    /// <summary>
    /// Airtime growth rate; Reset_PlayerControllerParams restores _baseGravityMultiplier, and
    /// Init_Jump overrides it only with a value above zero.
    /// </summary>
    float gravMultiply;

    #endregion

    #region Jumping

    [Header("Jumping")]
    [SerializeField]
    private float _jumpForce = 20.0f;
    /// <summary>
    /// Forward push per second along transform.forward during Jumping or JumpDashing; zeroed on
    /// reset.
    /// </summary>
    float _jumpForwardForce;

    /// <summary>
    /// Stored by Target_SetBounceParams and replayed by Update as a jump each time the player
    /// touches ground under Soft_lock_bounce.
    /// </summary>
    float _bounceForce = 0.0f;
    float _bounceForwardForce = 0.0f;
    float _bouncGravMultiply = 0.0f;

    [SerializeField]
    private float _standardJumpForce = 20.0f;

    /// <summary>
    /// True for a short window after Init_Jump; Handle_JumpControl refuses new jumps until
    /// JumpPress clears it.
    /// </summary>
    bool initJumpPress = false;
    /// <summary>
    /// True for 0.23 s after a jump; RayGroundCheck reports airborne meanwhile, so the take-off
    /// frame is not treated as a landing.
    /// </summary>
    bool _jumpToLandBuffer = false;
    public bool _isJumpInput = false;
   
    public int _maxJumps = 2;
    /// <summary>
    /// Jumps used since the last ground contact; RayGroundCheck zeroes it, Init_Jump increments it,
    /// and entering Falling counts as one.
    /// </summary>
    int _currentJumps = 0;

    #endregion

    #region Dashing

    [Header("Dash Dodge")]
    [SerializeField]
    float dashSpeed = 105.5f;
    [SerializeField]
    float dashTime = 0.45f;
    [SerializeField]
    float dashCoolDown = 0.65f;
    /// <summary>
    /// Set when a dash starts and cleared by DashEvent after dashTime plus dashCoolDown, 0.45 +
    /// 0.65 = 1.1 s with the defaults.
    /// </summary>
    bool _dashCooldown = false;
    /// <summary>
    /// Last non-zero dash direction, reused when input drops mid-dash.
    /// </summary>
    Vector3 _dashDir;

    #endregion

    #region Slope Sliding

    [Header("Slope Sliding")]
    [SerializeField]
    float _slideVelocity = 15.65f;
    [SerializeField]
    float _slopeDetectRadius = 1.25f;
    [SerializeField]
    float _slopeDetectDistance = 1.5f;

    /// <summary>
    /// Refreshed by IsSlidingOnSlope on each read and applied per second in Apply_Movement.
    /// </summary>
    Vector3 slopeSlideVelocity;
    Vector3 _hitPointNormal;

    /// <summary>
    /// A getter with side effects: every read sphere-casts, refreshes _hitPointNormal and
    /// slopeSlideVelocity, and calls RayGroundCheck with its landing resets.
    /// </summary>
    private bool IsSlidingOnSlope
    {
        get
        {
            if (!isLocalPlayer)
                return false;
            if (_currentMovementAction == MovementAction.OnLedge || _currentMovementAction == MovementAction.Climbing)
                return false;

            PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();
            RaycastHit _slopeHit;

            if (RayGroundCheck() && physicsScene.SphereCast(transform.position, _slopeDetectRadius, Vector3.down, out _slopeHit, _slopeDetectDistance, LayerMask.GetMask("Default", "Ground")))
            { 
                _hitPointNormal = _slopeHit.normal;
                // Projects a vertical vector of length _slideVelocity onto the slope plane,
                // keeping only the part along the surface.
                slopeSlideVelocity = Vector3.ProjectOnPlane(new Vector3(0f, _slideVelocity, 0f), _slopeHit.normal);
                // Sliding only counts when the surface normal tilts more than defaultSlopeOffset
                // degrees from up; with the default 90, the normal must lean past horizontal.
                return (Vector3.Angle(_hitPointNormal, Vector3.up) > defaultSlopeOffset);
            }
            else
                return false;
        }
    }

    #endregion

    void Awake()
    {
        _player = GetComponent<Player>();
        _pVisual = GetComponent<PlayerVisual>();
        _pClimb = GetComponent<PlayerClimbing>();
        _pCombat = GetComponent<PlayerCombat>();
        _pTargeting = GetComponent<PlayerTargeting>();
        _pWater = GetComponentInChildren<PlayerWater>();
    }

    // Start is called before the first frame update
    void Start()
    {
        Reset_PlayerControllerParams();
    }

    public override void OnStartServer()
    {
        base.OnStartServer();
        // The server seeds the synced speed from normalSpeed, 25 by default, before any
        // Change_MoveSpeed deltas apply.
        Network_movSpeed = normalSpeed;
    }

    // Update is called once per frame
    void Update()
    {
        // Runs before the local-player check because Handle_LocalPlayerControl does its own
        // isLocalPlayer test.
        Handle_LocalPlayerControl();

        if (!isLocalPlayer)
            return;

        // The lock timer counts down only while grounded.
        if (_movLockBuffer > 0.0f && RayGroundCheck())
            _movLockBuffer -= Time.deltaTime;

        //Soft lock properties are removed once players are not moving.
        if (_player._currentGameCondition == GameCondition.In_Game && RayGroundCheck())
        {
            if (_movementLockType == MovementLockType.Soft_lock || _movementLockType == MovementLockType.Soft_lock_bounce)
            {
                if (_movLockBuffer <= 0.0f)
                {
                    _movementLockType = MovementLockType.None;
                    _movLockBuffer = 0.0f;
                }

                // Under Soft_lock_bounce each landing starts another bounce; Init_Jump sets
                // _jumpToLandBuffer, so RayGroundCheck fails for 0.23 s and this block does not
                // refire on the next frames. When the buffer has just run out, the type was
                // already set to None above, so no final bounce happens.
                if (_movementLockType == MovementLockType.Soft_lock_bounce)
                {
                    Init_Jump(_bounceForce, _bounceForwardForce, _bouncGravMultiply);
                    _pVisual.Cmd_CrossFadeAnim("hurt_small", 0.0f, 1);
                }
            }
        }
    }

    /// <summary>
    /// Ends any jump state. It restores the slope and step limits that Init_Jump zeroed and resets
    /// jump force, gravity and airtime. It also returns to Idle even if still in the air, after
    /// which Handle_Gravity can move the action to Falling.
    /// </summary>
    [ClientCallback]
    void Reset_PlayerControllerParams()
    {
        if (!NetworkClient.active) return;

        _playerController.slopeLimit = defaultSlopeOffset;
        _playerController.stepOffset = defaultStepOffset;

        _jumpForce = _standardJumpForce;
        _jumpForwardForce = 0.0f;
        gravityScale = defaultGravScale;
        gravMultiply = _baseGravityMultiplier;
        _airTime = 0.0f;
        Set_MovementAction(MovementAction.Idle);
    }

    /// <summary>
    /// A repeated request does nothing, so callers like Handle_Movement that ask every frame do not
    /// restart animations.
    /// </summary>
    [ClientCallback]
    public void Set_MovementAction(MovementAction _mA)
    {
        if (!NetworkClient.active) return;

        if (_mA == _currentMovementAction)
            return;

        // Falling cannot override Jumping, Climbing or OnLedge; a jump stays Jumping until
        // RayGroundCheck or a ceiling hit resets it.
        if (_mA == MovementAction.Falling)
        {
            if (_currentMovementAction == MovementAction.Jumping)
                return;

            if (_currentMovementAction == MovementAction.Climbing)
                return;

            if (_currentMovementAction == MovementAction.OnLedge)
                return;
        }
            

        // Going from a jump-dash back to Jumping only swaps the animation to Fall and skips the
        // buffer reset and the switch below.
        if (_mA == MovementAction.Jumping)
        {
            if (_currentMovementAction == MovementAction.JumpDashing)
            {
                _pVisual.Cmd_CrossFadeAnim("Fall", 0.12f, 0);

                _currentMovementAction = _mA;
                return;
            }
                
        }
            
        _currentMovementAction = _mA;

        // Each animation is started locally for immediate feedback and also sent to the server
        // through the Cmd call.
        _pVisual._currentAnimIterationBuffer = 0.0f;

        switch (_currentMovementAction)
        {
            case MovementAction.Idle:
                _pVisual.Local_CrossFadeAnim("Idle", 0.05f, 0);
                _pVisual.Cmd_CrossFadeAnim("Idle", 0.05f, 0);
                break;
            case MovementAction.Moving:
                _pVisual.Local_CrossFadeAnim("Move", 0.0f, 0);
                _pVisual.Cmd_CrossFadeAnim("Move", 0.0f, 0);
                break;
            // No animation here because Init_Jump plays Jump or Jump_2 itself before switching to
            // Jumping.
            case MovementAction.Jumping:

                break;
            case MovementAction.Dashing:
                _pVisual.Local_CrossFadeAnim("Dash", 0.0f, 0);
                _pVisual.Cmd_CrossFadeAnim("Dash", 0.0f, 0);
                break;
            case MovementAction.JumpDashing:
                _pVisual.Local_CrossFadeAnim("Dash", 0.0f, 0);
                _pVisual.Cmd_CrossFadeAnim("Dash", 0.0f, 0);
                break;
            case MovementAction.Falling:
                _pVisual.Local_CrossFadeAnim("Fall", 0.10f, 0);
                _pVisual.Cmd_CrossFadeAnim("Fall", 0.10f, 0);

                // Walking off an edge uses up the first jump, so with _maxJumps at 2 one mid-air
                // jump remains.
                if (_currentJumps == 0)
                    _currentJumps = 1;

                break;
            case MovementAction.Climbing:
                _pVisual.Local_CrossFadeAnim("Climb", 0.0f, 0);
                _pVisual.Cmd_CrossFadeAnim("Climb", 0.0f, 0);
                break;
            case MovementAction.OnLedge:
                _pVisual.Local_CrossFadeAnim("LedgeHold", 0.0f, 0);
                _pVisual.Cmd_CrossFadeAnim("LedgeHold", 0.0f, 0);
                break;
        }
    }

    /// <summary>
    /// Sent by the server to the owning client only, which applies the lock and its timer there.
    /// </summary>
    [TargetRpc]
    public void Target_LockMovement(MovementLockType _lockType, float _timer)
    {
        Apply_MovementLockCondition(_lockType, _timer);
    }

    /// <summary>
    /// Freezes turning and horizontal control until the next ground contact clears it in
    /// RayGroundCheck.
    /// </summary>
    [TargetRpc]
    public void Target_LockLookRoationMidair()
    {
        _lockControlMidair = true;
    }

    [ClientCallback]
    void Reset_LookRotationLock()
    {
        if (!NetworkClient.active) return;

        _isLookDirection = true;
    }

    /// <summary>
    /// Overwrites any running lock and its remaining time rather than adding to it.
    /// </summary>
    [ClientCallback]
    public void Apply_MovementLockCondition(MovementLockType _lockType, float _timer)
    {
        if (!NetworkClient.active) return;

        _movementLockType = _lockType;
        _movLockBuffer = _timer;
    }

    [ServerCallback]
    public void Reset_MoveSpeed()
    {
        if (!NetworkServer.active) return;

        Network_movSpeed = normalSpeed;
    }

    /// <summary>
    /// Adds a delta to the synced speed and clamps at zero: 25 plus -30 first writes -5, then 0.
    /// </summary>
    [ServerCallback]
    public void Change_MoveSpeed(float _value)
    {
        if (!NetworkServer.active) return;
        Network_movSpeed = _movSpeed + _value;

        if (_movSpeed < 0)
            Network_movSpeed = 0.0f;
    }

    /// <summary>
    /// Prevents Move function from changing rotation.
    /// </summary>
    [ClientCallback]
    public void Lock_LookRotation(float _timer)
    {
        if (!NetworkClient.active) return;

        _isLookDirection = false;

        // Cancelling the pending reset first means the lock always lasts _timer seconds from the
        // most recent call.
        if (IsInvoking("Reset_LookRotationLock"))
            CancelInvoke("Reset_LookRotationLock");

        Invoke("Reset_LookRotationLock", _timer);
    }

    [ClientCallback]
    void Handle_LocalPlayerControl()
    {
        if (!NetworkClient.active) return;

        if (!isLocalPlayer)
            return;

        // While the player is buffering, no movement, jump, dash or gravity runs this frame.
        if (_player._bufferingStatus)
            return;

        // A hard lock also skips gravity and Apply_Movement, leaving the character where it is.
        if (_movementLockType == MovementLockType.Hard_lock)
            return;

        // Order matters: movement fills _worldSpaceInput before the dash and jump code read it,
        // and gravity runs last.
        Handle_MovementControl();
        Handle_DashControl();
        Handle_JumpControl();
        Handle_Gravity();


        //Reset fail-safe
        if (transform.position.y <= -250.0f)
        {
            // The CharacterController is disabled for the teleport because, while enabled, it
            // would override the new transform position.
            _playerController.enabled = false;
            transform.position = new Vector3(0.0f, 500.0f, 0.0f);
            _playerController.enabled = true;
        }
    }

    [ClientCallback]
    public void Handle_MovementControl()
    {
        if (!NetworkClient.active) return;

        Handle_Movement();
        Handle_Rotation();
        Apply_Movement();
    }

    #region Movement

    void Handle_Movement()
    {
        if (_player._currentPlayerCondition == PlayerCondition.Active)
        {
            Vector3 _movement;

            float horizInput = InputControlManager.current.horiz_input;
            float vertInput = InputControlManager.current.vert_input;

            _movement = new Vector3(horizInput, 0, vertInput);

            // Input is normalized so diagonals are no faster; for example _movSpeed 25, no rev-up
            // and a 0.02 s frame give 0.5 units, or 0.35 once airtime passes 1.0.
            if (_airTime > 1.0f)
                _movement = (_movSpeed + _currentRevUpSpeed) * 0.7f * Time.deltaTime * _movement.normalized;
            else
                _movement = (_movSpeed + _currentRevUpSpeed) * Time.deltaTime * _movement.normalized;

            // Input x and z are turned to follow the camera's right and flattened forward; y is
            // cleared next so camera pitch cannot add vertical motion.
            _worldSpaceInput = Get_CameraRelativeInput(_movement, Vector3.up);

            _worldSpaceInput.y = 0.0f;

            // Locks, chat and _lockControl zero the input, which also resets rev-up below.
            if (_movementLockType != MovementLockType.None)
                _worldSpaceInput = Vector3.zero;
 
            if (_player._inChat)
                _worldSpaceInput = Vector3.zero;

            if (_lockControl)
                _worldSpaceInput = Vector3.zero;

            if (_worldSpaceInput == Vector3.zero)
                _currentRevUpSpeed = 0.0f;
            else
            {
                if (_currentRevUpSpeed < _maxRevUpSpeed)
                    _currentRevUpSpeed += 1.15f * Time.deltaTime;
            }

            // Airborne, dash, climbing and ledge states keep their action; only grounded walking
            // and idling are chosen here, though _worldSpaceInput is still set for the others.
            if (_currentMovementAction == MovementAction.Dashing)
                return;

            if (_currentMovementAction == MovementAction.JumpDashing)
                return;

            if (_currentMovementAction == MovementAction.Jumping)
                return;
            if (_currentMovementAction == MovementAction.Falling)
                return;

            if (_currentMovementAction == MovementAction.Climbing)
                return;
            if (_currentMovementAction == MovementAction.OnLedge)
                return;

            if (IsSlidingOnSlope && _currentMovementAction == MovementAction.Moving)
                return;

            if (_worldSpaceInput != Vector3.zero)
            {
                    Set_MovementAction(MovementAction.Moving);
            }
            else
            {
                // Idle is only chosen on the ground, so releasing input in the air leaves the
                // action unchanged.
                if (RayGroundCheck())
                    Set_MovementAction(MovementAction.Idle);
            }
        }
    }

    /// <summary>
    /// Builds a rotation that faces -localUp with the camera forward as its up, then tips it 90
    /// degrees about x, which maps input z onto the camera forward flattened against localUp and
    /// input x onto the camera right.
    /// </summary>
    internal static Vector3 Get_CameraRelativeInput(Vector3 input, Vector3 localUp)
    {
        Transform _cameraTransform = CameraFunction._current._mainCamera.transform;
        Quaternion _cameraRotation = Quaternion.LookRotation(-localUp, _cameraTransform.forward.normalized) * Quaternion.Euler(Vector3.right * -90f);
        return _cameraRotation * input;
    }

    #endregion

    #region Rotation

    void Handle_Rotation()
    {
        // Turning only happens in active movement states, and only when no lock, target,
        // look-rotation lock or control lock is set.
        if (_currentMovementAction != MovementAction.Idle && _currentMovementAction != MovementAction.Climbing && _currentMovementAction != MovementAction.OnLedge)
        {
            if (_movementLockType != MovementLockType.None)
                return;

            if (_pTargeting._targetedEntity)
                return;

            if (!_isLookDirection)
                return;

            if (_lockControlMidair)
                return;

            if (_lockControl)
                return;

            // Two input modes: hold the key to keep direction, or press it to flip
            // lockDirectionToggle.
            if (!InputControlManager.current.isLockDirectionToggled)
            {
                lockDirectionToggle = Input.GetKey(InputControlManager.current.lockDirection); // LOCK ON BEHAVIOUR: HOLD TO LOCK
            }
            else
            {
                //LOCK ON BEHAVIOUR: PRESSES TO TOGGLE LOCK DIRECTION ON/OFF
                if (Input.GetKeyDown(InputControlManager.current.lockDirection))
                {
                    if (!lockDirectionToggle)
                    {
                        lockDirectionToggle = true;
                    }
                    else
                    {
                        lockDirectionToggle = false;
                    }
                }
            }

            bool _lockDirection = lockDirectionToggle; // forced on below for this frame only, leaving the toggle as the key set it

            // A drawn weapon, a casting skill with _strafeDirection, or a recent cast forces
            // strafing.
            if (_pCombat._currentSheathCondition == WeaponSheathCondition.Unsheathed)
                _lockDirection = true;

            if (GetComponent<PlayerCasting>()._currentCastSkill && GetComponent<PlayerCasting>()._currentCastSkill._strafeDirection)
                _lockDirection = true;

            if (_castStrafeLock)
                _lockDirection = true;

            //Camera Direction Strafe
            if (_lockDirection)
            {
                // Strafing turns the body toward the camera yaw; the lerp factor 36.5 * deltaTime
                // is about 0.61 per frame at 60 fps, so it settles within a few frames.
                transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(0f, CameraFunction._current._RotY, 0f), 36.5f * Time.deltaTime);
            }
            else
            {
                    if (_worldSpaceInput != Vector3.zero)
                    {
                      
                        // Otherwise the body snaps to face the movement direction, and zero input
                        // keeps the last facing.
                        transform.rotation = Quaternion.LookRotation(_worldSpaceInput);                        
                    }
            }
        }
    }

    #endregion

    void Apply_Movement()
    {
        if (_currentMovementAction == MovementAction.Climbing)
            return;

        if (_currentMovementAction == MovementAction.OnLedge)
            return;

        bool _isDashing = _currentMovementAction == MovementAction.Dashing || _currentMovementAction == MovementAction.JumpDashing;
        // Dashes move through Handle_DashControl, so regular input movement is skipped then.
        bool _canMove = !_isDashing && !_lockControlMidair && !_lockControl && _player._currentPlayerCondition == PlayerCondition.Active;

        if (_canMove)
            _playerController.Move(_worldSpaceInput);

        // Jump states add upward and forward jump motion. All other states get a constant downward
        // push of 12.75 units per second that keeps the controller in ground contact, plus an
        // extra push on slopes.
        if (_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.JumpDashing)
        {
            Handle_JumpMovement();
        }
        else
        {
            _playerController.Move(12.75f * Time.deltaTime * Vector3.down);

            // The extra push equals half the controller height times slopeForce per second; a
            // height of 2 and slopeForce 4 give 4 units per second.
            if (OnSlope())
                _playerController.Move(Vector3.down * _playerController.height / 2f * slopeForce * Time.deltaTime);
        }

        // Sliding is added on top of whatever moves already happened this frame.
        if (IsSlidingOnSlope)
            _playerController.Move(slopeSlideVelocity * Time.deltaTime);
    }

    /// <summary>
    /// Forces strafing for 0.85 s from the latest call; a repeat call restarts the timer.
    /// </summary>
    public void Apply_CastStrafeLock()
    {
        if (IsInvoking("Reset_CastStrafeLock"))
            CancelInvoke("Reset_CastStrafeLock");

        Invoke("Reset_CastStrafeLock", 0.85f);
        _castStrafeLock = true;
    }

    void Reset_CastStrafeLock()
    {
        _castStrafeLock = false;
    }

    private bool OnSlope()
    {
        if (_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.JumpDashing || _currentMovementAction == MovementAction.Falling)
            return false;

        if (_currentMovementAction == MovementAction.Climbing || _currentMovementAction == MovementAction.OnLedge)
            return false;

        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();
        RaycastHit hit;

        // Ray length is half the controller height times 12.5; any hit whose normal is not exactly
        // up counts as a slope, so even slight tilts trigger the extra push.
        if (physicsScene.Raycast(transform.position, Vector3.down, out hit, _playerController.height / 2 * 12.5f, LayerMask.GetMask("Default", "Ground")))
            if (hit.normal != Vector3.up)
                return true;

        return false;
    }

    //Raycast ground detection
    public bool RayGroundCheck()
    {
        // Reports airborne for 0.23 s after a jump, so the ground under the take-off point does
        // not end the jump at once.
        if (_jumpToLandBuffer)
            return false;

        LayerMask _groundDetect = LayerMask.GetMask("Ground");

        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();
        RaycastHit _groundHit;
        // Grounded if a sphere of radius 0.25 cast down groundDetection units hits the Ground
        // layer, or if the controller itself reports grounded.
        if (physicsScene.SphereCast(transform.position, 0.25f, Vector3.down, out _groundHit, groundDetection, (int)_groundDetect) || _playerController.isGrounded)
        {
            // Landing from any jump or fall resets the controller params and sets the action to
            // Idle; this runs on every call, and several callers invoke it each frame.
            if (_currentMovementAction == MovementAction.Jumping)
                Reset_PlayerControllerParams();

            if (_currentMovementAction == MovementAction.JumpDashing)
                Reset_PlayerControllerParams();

            if (_currentMovementAction == MovementAction.Falling)
                Reset_PlayerControllerParams();

            if (_lockControlMidair)
                _lockControlMidair = false;

            // Landing restores all jumps and clears the jump-input flag.
            _currentJumps = 0;
            _isJumpInput = false;
            return true;
        }
        else
            return false;
    }

    [ClientCallback]
    public void Handle_Gravity() //Custom physics...
    {
        if (!NetworkClient.active) return;

        if (_currentMovementAction == MovementAction.Climbing)
        {
            _airTime = 0;
            return;
        }
            
        if (_currentMovementAction == MovementAction.OnLedge)
        {
            _airTime = 0;
            return;
        }

        // Gravity vector is global gravity times (gravityScale + underwater mod) along up; its
        // direction comes from the sign of GameManager._globalGravity.
        _gravity = GameManager._globalGravity * (gravityScale + _underwaterGravityScaleMod) * Vector3.up;

        if (!RayGroundCheck())
        {
            // Step size is airTime * deltaTime * gravity, so fall speed grows with airtime rather
            // than staying fixed.
            _playerController.Move(_airTime * Time.deltaTime * _gravity);
        }

        #region AirTime Calculation

        // Clamps a negative airtime to zero before accumulating.
        if (_airTime <= 0)
            _airTime = 0.0f;

            if (!RayGroundCheck())
            {
                // With gravMultiply 1, 1.5 s in the air reaches the Falling threshold below; a
                // multiplier of 2 gets there in 0.75 s.
                _airTime += gravMultiply * Time.deltaTime;
            }
            else
            {
                _airTime = 0.0f;
            }

            // Dashes are not interrupted by Falling, and Set_MovementAction also ignores Falling
            // while Jumping.
            if (_airTime > 1.5f && _currentMovementAction != MovementAction.JumpDashing && _currentMovementAction != MovementAction.Dashing)
            {
                Set_MovementAction(MovementAction.Falling);
            }

        #endregion
    }

    #region Jumping

    [ClientCallback]
    public void Handle_JumpControl()
    {
        if (!NetworkClient.active) return;

        // In water the jump-count limit is skipped, so swimming up can repeat.
        if (!_pWater._isInWater)
        {
            if (_currentJumps >= _maxJumps)
                return;
        }

        if (_player._currentPlayerCondition != PlayerCondition.Active)
            return;

        if (_movementLockType != MovementLockType.None)
            return;

        if (_lockControlMidair || _lockControl)
            return;

        if (_jumpToLandBuffer)
            return;

        if (IsSlidingOnSlope)
            return;

        if (_player._inChat)
            return;

        // initJumpPress blocks another press until JumpPress clears it, after 0.10 s on land.
        if (initJumpPress)
            return;

        if (Input.GetKeyDown(InputControlManager.current.jump))
        {
            StartJumpSequence();
        }

    }

    void StartJumpSequence()
    {
        float _jumpStrength = _standardJumpForce;

        // In water without _canSwimUp, a jump cannot be chained from another jump.
        if (_pWater._isInWater && !_pWater._canSwimUp && _currentMovementAction == MovementAction.Jumping)
            return;

        // After 1.5 s in the air underwater, the jump is 2.45 stronger (20 becomes 22.45 with the
        // default force) and plays the swim animation.
        if (_pWater._isInWater && _airTime > 1.5f && (_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.Falling))
        {
            _jumpStrength += 2.45f;
            _pVisual.Cmd_CrossFadeAnim("SwimJump", 0.05f, 0);
        }

        // Standing still jumps straight up; with input, the jump also carries 1.65 per second
        // forward along the facing.
        if (_worldSpaceInput == Vector3.zero)
            Init_Jump(_jumpStrength, 0.0f, 0.0f);
        else
            Init_Jump(_jumpStrength, 1.65f, 0.0f);

        _isJumpInput = true;
    }

    void Handle_JumpMovement()
    {
        float _currentJumpForce = _jumpForce;

        // Jumps after the first lift 8 less per second, so 20 becomes 12.
        if (_currentJumps > 1)
            _currentJumpForce = _jumpForce - 8.0f;

        _playerController.Move(_currentJumpForce * Time.deltaTime * Vector3.up);
        _playerController.Move(_jumpForwardForce * Time.deltaTime * transform.forward);

        PhysicsScene physicsScene = gameObject.scene.GetPhysicsScene();
        // A ceiling counts if the controller hit something above, or if a ray 0.65 long, starting
        // 2.5 above the position, finds Default or Ground.
        bool _hitCeiling = (_playerController.collisionFlags & CollisionFlags.Above) != 0 || physicsScene.Raycast(transform.position + new Vector3(0.0f, 2.5f, 0.0f), Vector3.up, 0.65f, LayerMask.GetMask("Default", "Ground"));

        // Hitting a ceiling ends the jump by resetting to Idle so gravity takes over.
        if (_hitCeiling)
            Reset_PlayerControllerParams();
    }

    [TargetRpc]
    public void Target_InitJump(float _force, float _forwardForce, float _gravityMultiply)
    {
        // The server-forced jump counts as a first jump, so it gets the full force and the normal
        // animation.
        _currentJumps = 0;
        Init_Jump(_force, _forwardForce, _gravityMultiply);
    }

    [TargetRpc]
    public void Target_SetBounceParams(float _force, float _forwardForce, float _gravityMultiply)
    {
        _bounceForce = _force;
        _bounceForwardForce = _forwardForce;
        _bouncGravMultiply = _gravityMultiply;
    }

    [ClientCallback]
    public void Init_Jump(float _force, float _forwardForce, float _gravityMultiply)
    {
        if (!NetworkClient.active) return;

        // Time before another jump press is accepted: 0.10 s normally, or 1.0 s underwater after
        // 1.5 s of airtime.
        float _doubleJumpBuffer = 0.10f;

        if (_pWater._isInWater && _airTime > 1.5f)
            _doubleJumpBuffer = 1.0f;

        // A multiplier of zero or less keeps the current gravMultiply.
        if (_gravityMultiply > 0.0f)
            gravMultiply = _gravityMultiply;
        
        _airTime = 0f;
        _jumpToLandBuffer = true;
        initJumpPress = true;

        // Pending timers are not restarted, so a jump inside an open window keeps the earlier
        // deadline.
        if (!IsInvoking("JumpPress"))
            Invoke("JumpPress", _doubleJumpBuffer);

        if (!IsInvoking("JumpToLandBuffer"))
            Invoke("JumpToLandBuffer", 0.23f);

        _jumpForce = _force;
        _jumpForwardForce = _forwardForce;

        // Both limits stay zero for the jump; Reset_PlayerControllerParams restores the defaults
        // on landing or on a ceiling hit.
        _playerController.slopeLimit = 0.0f;
        _playerController.stepOffset = 0.0f;

        // The count goes up before the check, so the second jump in a row, or the first after
        // walking off an edge, plays Jump_2 with the ring effect.
        _currentJumps++;
        if (_currentJumps > 1)
        {
            _pVisual.Local_CrossFadeAnim("Jump_2", 0.0f, 0);
            _pVisual.Cmd_CrossFadeAnim("Jump_2", 0.0f, 0);

            _pVisual._doubleJumpRingEffect.Play();
        }
        else
        {
            _pVisual.Local_CrossFadeAnim("Jump", 0.05f, 0);
            _pVisual.Cmd_CrossFadeAnim("Jump", 0.05f, 0);
        }
  
        Set_MovementAction(MovementAction.Jumping);
    }

    [ClientCallback]
    void JumpPress()
    {
        if (!NetworkClient.active) return;

        initJumpPress = false;
    }

    [ClientCallback]
    void JumpToLandBuffer()
    {
        if (!NetworkClient.active) return;

        _jumpToLandBuffer = false;
    }

    #endregion

    #region Dashing

    [ClientCallback]
    public void Handle_DashControl()
    {
        #region Dash Movement
        if (!NetworkClient.active) return;

        if (_player._inChat || _player._inUI)
            return;

        if (_movementLockType != MovementLockType.None)
            return;

        if (_player._currentPlayerCondition != PlayerCondition.Active)
            return;

        if (_currentMovementAction == MovementAction.Climbing)
            return;

        if (_currentMovementAction == MovementAction.OnLedge)
            return;

        if (_pCombat._isBlocking)
            return;

        if (_player._bufferingStatus && _currentMovementAction == MovementAction.Dashing)
        {
            Set_MovementAction(MovementAction.Idle);
            return;
        }

        // While dashing, each frame moves _worldSpaceInput times dashSpeed; since the input
        // already includes speed and deltaTime, the dash also scales with move speed and frame
        // time.
        if (_currentMovementAction == MovementAction.Dashing || _currentMovementAction == MovementAction.JumpDashing)
        {
            if (_worldSpaceInput != Vector3.zero)
            {
                _playerController.Move(_worldSpaceInput * dashSpeed);
                _dashDir = _worldSpaceInput;
            }
            else
                _playerController.Move(_dashDir * dashSpeed);
        }

        #endregion

        #region Dash Input Calling

        // A dash needs stamina above zero, non-zero input and no active cooldown.
        if (Input.GetKeyDown(InputControlManager.current.dash))
        {
            if (GetComponent<StatusEntity>()._currentStamina <= 0)
            {
                ErrorPromptTextManager.current.Init_ErrorPrompt("Fatigued");
                return;
            }

            if (_worldSpaceInput == Vector3.zero)
                return;

            if (_dashCooldown)
                return;
       
            _pCombat.Cmd_InterruptCombat(true);

            _dashCooldown = true;

            // Dashing from the air becomes JumpDashing with a forward push of 9.95 per second,
            // which Handle_JumpMovement applies alongside the upward jump force.
            if (_currentMovementAction == MovementAction.Jumping || _currentMovementAction == MovementAction.Falling)
            {
                Set_MovementAction(MovementAction.JumpDashing);
                _jumpForwardForce = 9.95f;
            }
            else
                Set_MovementAction(MovementAction.Dashing);

            StopCoroutine(DashEvent());
            StartCoroutine(DashEvent());
        }

        #endregion
    }

    [ClientCallback]
    IEnumerator DashEvent()
    {
        if (!NetworkClient.active) yield break;

        yield return new WaitForSeconds(dashTime);

        // After dashTime, a ground dash returns to Idle and an air dash returns to Jumping.
        if (_currentMovementAction == MovementAction.Dashing)
            Set_MovementAction(MovementAction.Idle); 

        if (_currentMovementAction == MovementAction.JumpDashing)
            Set_MovementAction(MovementAction.Jumping);

        // The cooldown clears only after this extra wait, 1.1 s after the dash began with the
        // defaults.
        yield return new WaitForSeconds(dashCoolDown);

        _dashCooldown = false;
    }

    #endregion
}
