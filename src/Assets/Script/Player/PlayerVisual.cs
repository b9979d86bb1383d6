/*
 * Builds, shows and animates the visible model of a networked player. Once the synced appearance
 * struct carries a race tag, a coroutine instantiates that race's model under the container,
 * caches its renderer, animator and equipment-display components, and applies appearance and gear
 * to it. Every frame, Update refreshes the animator's movement speed and the model's rotation
 * easing. It also shows or culls the model depending on whether it shares a scene with the main
 * player, and drives water ripple particles from physics casts. The local player's animation
 * changes travel as Commands to the server, which applies them and relays them to clients through
 * ClientRpcs. The _preventRotationLerp flag is shared by the per-frame easing, the spin RPCs and a
 * timed reset coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class PlayerVisual : NetworkBehaviour
{
    // Components
    private PlayerMove _pMove;
    private PlayerSound _pSound;
    private PlayerEquipment _pEquip;
    private PlayerCombat _pCombat;

    [Header("Player Model")]
    [SerializeField] private Transform _raceModelContainer = null;
    /// <summary>
    /// Its own layer doubles as the visibility state: Emit_RenderDisplay switches it with all its
    /// children, and Handle_PeerCullDisplay reads it back. Its local rotation is eased toward
    /// identity every frame unless _preventRotationLerp is set.
    /// </summary>
    public RotateObject _raceModelRotater = null;
    /// <summary>
    /// While true, the per-frame easing back to identity is paused; Rpc_PreventRotationLerp sets
    /// it, and the reset coroutine, the spin reset or death clears it.
    /// </summary>
    public bool _preventRotationLerp = false;
    /// <summary>
    /// Set once by Locate_RaceTag; if it is already assigned when Start runs, no model is loaded.
    /// </summary>
    public GameObject _raceModelObject = null;
    public PlayerRaceModel _playerRaceModel = null;
    public RaceModelEquipDisplay _raceModelED = null;
    public RenderModify _raceModelRenderMod = null;
    private bool _isRenderingDisplay = false;


    [Header("Player Animator")]
    public Animator _visualAnimator = null;
    [HideInInspector] public bool _isIdleAnim = true;
    /// <summary>
    /// Added to the race model's base multiplier to form the animator's "_movAnimSpd"; the local
    /// player changes it with Change_MovAnimSpeed and pushes it to others in
    /// Iterate_AnimationCondition.
    /// </summary>
    public float _movementAnimSpeedMod = 0.0f;
    /// <summary>
    /// Gathers deltaTime until it reaches _animIterationBuffer (0.95 s), so the local player
    /// resends its movement animation about once every 0.95 seconds.
    /// </summary>
    public float _currentAnimIterationBuffer = 0.0f;
    private float _animIterationBuffer = 0.95f;

    /// <summary>
    /// Cached property IDs for the colour-adjust shader's hue, saturation, brightness, contrast and
    /// tint.
    /// </summary>
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    [Header("Effects")]
    public LerpScale _blockOrbEffect = null;
    [SerializeField] private ParticleSystem _teleportEffect = null;
    public ParticleSystem _doubleJumpRingEffect = null;
    public ParticleSystem _blockShatterEffect = null;
    public ParticleSystem _dashEffect = null;
    public ParticleSystem _levelupEffect = null;
    public ParticleSystem _hurtCloudEffect = null;
    public ParticleSystem _knockbackCloudEffect = null;
    public ParticleSystem _waterEnterEffect = null;
    public ParticleSystem _waterExitEffect = null;
    public ParticleSystem _waterRippleEffect = null;
    public ParticleSystem _waterRippleEffectFoot = null;
    public ParticleSystem[] _footStepEffects = null;

    /// <summary>
    /// The body ray starts 9.5 units above the player, so at 3.5 it only hits water whose surface
    /// lies between 9.5 and 6 units above the player's origin.
    /// </summary>
    public float _wateRippleDetector = 3.5f;
    /// <summary>
    /// The foot sphere cast starts 3.5 units up with a radius of 0.3, so at 3.5 it reaches water
    /// whose surface lies between that start point and about the player's origin.
    /// </summary>
    public float _wateRippleFootDetector = 3.5f;

    [Header("Player Visual Parameters")]
    [SyncVar] public PlayerAppearanceStruct _playerAppearanceStruct;

    private void Awake()
    {
        // Cache our components
        _pMove = GetComponent<PlayerMove>();
        _pSound = GetComponent<PlayerSound>();
        _pEquip = GetComponent<PlayerEquipment>();
        _pCombat = GetComponent<PlayerCombat>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Check if we are missing the race model
        if (!_raceModelObject)
        {
            // Only starts loading when no model was assigned beforehand.
            Init_CheckRaceTag();
        }
    }

    private void Init_CheckRaceTag() => StartCoroutine(Locate_RaceTag());


    /// <summary>
    /// The do-while yields at least one frame even if the tag is already set, then polls every
    /// frame while the tag stays null or empty. After building the model, it waits 0.45 s before
    /// setting up the camera and appearance. If the race lookup finds nothing, _playerRaceModel
    /// stays null, so the coroutine ends after that wait and the player has no model.
    /// </summary>
    IEnumerator Locate_RaceTag()
    {
        // Wait until we recieve a race tag
        do { yield return null; } while (string.IsNullOrEmpty(_playerAppearanceStruct._setRaceTag));

        // Check if we already have a player race model
        if (_raceModelObject)
            yield break;
        
        // Retrieve race model
        ScriptablePlayerRace _findRace = GameManager._current.LocateRace(_playerAppearanceStruct._setRaceTag);

        if(_findRace)
        {
            // Adjust our race model
            _raceModelObject = Instantiate(_findRace._raceModel);

            // SetParent keeps the world position here, which is why the local position is zeroed a
            // few lines below.
            _raceModelObject.transform.SetParent(_raceModelContainer);

            // Grab your components
            _raceModelRenderMod = _raceModelObject.GetComponentInChildren<RenderModify>();
            // RenderModify and Animator may sit on any child, but PlayerRaceModel and
            // RaceModelEquipDisplay must be on the model's root object.
            _visualAnimator = _raceModelObject.GetComponentInChildren<Animator>();
            _playerRaceModel = _raceModelObject.GetComponent<PlayerRaceModel>();
            _raceModelED = _raceModelObject.GetComponent<RaceModelEquipDisplay>();

            _raceModelObject.transform.localPosition = Vector3.zero;
            _raceModelObject.transform.rotation = transform.rotation;

            // Reset our model

            _raceModelED.Remove_ChestPieceDisplay();
            // Clears every equipment slot on the fresh model so that
            // Apply_NetworkedCharacterDisplay rebuilds them from the current equipment.
            _raceModelED.Remove_HelmDisplay();
            _raceModelED.Remove_LeggingsDisplay();
            _raceModelED.Remove_WeaponDisplay();

            // Setup animation managers
            PlayerModelAnimManager _pAnimManager = _playerRaceModel.GetComponentInChildren<PlayerModelAnimManager>();
            // Gives the model's animation manager references back to this player's components.
            _pAnimManager._player = GetComponent<Player>();
            _pAnimManager._pCombat = this.GetComponent<PlayerCombat>();
            _pAnimManager._pSound = this.GetComponent<PlayerSound>();
            _pAnimManager._pVisual = this;

            // The model starts on the cull layer with a teleport burst; Handle_PeerCullDisplay
            // reveals it once the player is in the main player's scene.
            RenderPlayerModel(false);
            
            // Refreshes the sound component's audio sources now that the model is parented under
            // this player.
            _pSound.ReCache_AudioSources();
        }

        yield return new WaitForSeconds(0.45f);

        // No race model without a known race
        if (!_playerRaceModel)
            yield break;

        // Centres the camera on the head only for the owning client: x and z are zeroed and 0.45
        // is added to y, so a head at (4, 1.6, -2) gives (0, 2.05, 0).
        if(isLocalPlayer)
        {
            // Center our player in the camera
            Vector3 _headPos = _playerRaceModel._headBoneTransform.position;
            _headPos.x = 0;
            _headPos.z = 0;
            _headPos.y += 0.45f;
            CameraFunction._current.positionAdjust = _headPos;
        }



        Apply_NetworkedCharacterDisplay();

        yield break;
    }

    // Update is called once per frame
    private void Update()
    {
        // Animation and visibility are updated before the water ripples are handled.
        Iterate_AnimationCondition();
        Handle_PeerCullDisplay();

        // Fire raycast to emit water ripples
        PhysicsScene _pScene = gameObject.scene.GetPhysicsScene();

        // Body ripple
        RaycastHit _ripple;
        // The body ripple follows the hit point and plays only while PlayerWater reports the
        // player as in water; otherwise it is stopped. The isEmitting check keeps Play from
        // restarting the effect every frame.
        if (_pScene.Raycast(transform.position + Vector3.up * 9.5f, Vector3.down, out _ripple, _wateRippleDetector, LayerMask.GetMask("Water")))
        {
            if (GetComponentInChildren<PlayerWater>()._isInWater)
            {
                // Align the ripple effect
                _waterRippleEffect.transform.position = _ripple.point;

                // Emit but only once
                if (!_waterRippleEffect.isEmitting)
                {
                    _waterRippleEffect.Play();
                }
            }
            else
            {
                _waterRippleEffect.Stop();
            }
        }
        else
        {
            _waterRippleEffect.Stop();
        }

        // Foot ripple
        Vector3 _ripplePos = transform.position; _ripplePos.y = transform.position.y + 3.5f;
        RaycastHit _footRipple;
        // The foot ripple is the reverse of the body ripple: it plays when the cast touches water
        // but the player is not in water (wading). As a result, the two ripples never both start
        // playing in the same frame.
        if (_pScene.SphereCast(_ripplePos, 0.3f, Vector3.down, out _footRipple, _wateRippleFootDetector, LayerMask.GetMask("Water")))
        {
            if (!GetComponentInChildren<PlayerWater>()._isInWater)
            {
                // Align the ripple effect
                _waterRippleEffectFoot.transform.position = _footRipple.point;

                // Emit but only once
                if (!_waterRippleEffectFoot.isEmitting)
                {
                    _waterRippleEffectFoot.Play();
                }
            }
            else
            {
                // Stop is only called while the effect is emitting, so it is not issued every
                // frame.
                if (_waterRippleEffectFoot.isEmitting)
                {
                    _waterRippleEffectFoot.Stop();
                }
            }
        }
        else
        {
            if (_waterRippleEffectFoot.isEmitting)
            {
                _waterRippleEffectFoot.Stop();
            }
        }
    }

    /// <summary>
    /// Compares the scene against the rotater's current layer, so each show/cull transition and its
    /// teleport effect fire once per change rather than every frame. If there is no main player and
    /// the model is already visible, it returns early. The first branch catches the case with no
    /// main player and a culled model, so the later branches only run when Player._mainPlayer
    /// exists. Nothing changes unless the player's game condition is In_Game.
    /// </summary>
    private void Handle_PeerCullDisplay()
    {
        // Safeguard until our race model is loaded
        if (!_playerRaceModel)
            return;

        // Safeguard in case local player is destroyed at anytime (a culled peer is still shown below)
        if (!Player._mainPlayer && _raceModelRotater.gameObject.layer == LayerMask.NameToLayer("Default"))
            return;

        if (GetComponent<Player>()._currentGameCondition != GameCondition.In_Game)
            return; // Do nothing

        // Handle rending culling
        if (!Player._mainPlayer && _raceModelRotater.gameObject.layer != LayerMask.NameToLayer("Default"))
        {
            // With no main player, a culled model is shown again without the teleport sound.
            Emit_RenderDisplay(true);
            _teleportEffect.Play();
        } // We are NOT in the same scene as we are by ourselves but account for location where we destroyed it
        else if (gameObject.scene != Player._mainPlayer.gameObject.scene && _raceModelRotater.gameObject.layer != LayerMask.NameToLayer("Cull Object Render"))
        {
            _teleportEffect.Play();

            // Play teleport sound effect
            _pSound._aSrcGeneral.PlayOneShot(_pSound._teleport, 1.05f);
            Emit_RenderDisplay(false);
        }
        // We ARE in the same scene as we are by ourselves
        else if (gameObject.scene == Player._mainPlayer.gameObject.scene && _raceModelRotater.gameObject.layer == LayerMask.NameToLayer("Cull Object Render"))
        {
            _teleportEffect.Play();

            // Play teleport sound effect
            _pSound._aSrcGeneral.PlayOneShot(_pSound._teleport, 1.05f);

            Emit_RenderDisplay(true);
        }
    }

    /// <summary>
    /// Copies the synced appearance onto the race model and the equipment display, applies it, then
    /// adds equipment and makes RenderModify re-collect the renderers. Returns early until a model
    /// is loaded, and it can also be triggered from the inspector context menu.
    /// </summary>
    [ContextMenu("Apply_Display(Debug)")]
    public void Apply_NetworkedCharacterDisplay()
    {
        // Safeguard
        if (!_playerRaceModel)
            return;

        _playerRaceModel._SetTextureIndex = _playerAppearanceStruct._textureID;
        _playerRaceModel._displayBoobs = _playerAppearanceStruct._displayBoobs;
        // The head is scaled on x only; the armature gets width on x and height on y.
        _playerRaceModel._headBoneTransform.localScale = new Vector3(_playerAppearanceStruct._headWidth, 1, 1);
        _playerRaceModel._armatureTransform.localScale = new Vector3(_playerAppearanceStruct._widthWeight, _playerAppearanceStruct._heightWeight, 1);

        // This is a local setting, so clients can see different proportions. When it is on, belly
        // is capped at 35 and chest and bottom at 40; for example, a synced belly of 60 shows as
        // 35, while 20 stays 20.
        if (SettingsManager._current._limitProportionsToggle.isOn)
        {
            _playerRaceModel._bellyWeight = Mathf.Min(_playerAppearanceStruct._bellyWeight, 35.0f);
            _playerRaceModel._boobWeight = Mathf.Min(_playerAppearanceStruct._boobWeight, 40.0f);
            _playerRaceModel._bottomWeight = Mathf.Min(_playerAppearanceStruct._bottomWeight, 40.0f);
        }
        else
        {
            _playerRaceModel._bellyWeight = _playerAppearanceStruct._bellyWeight;
            _playerRaceModel._boobWeight = _playerAppearanceStruct._boobWeight;
            _playerRaceModel._bottomWeight = _playerAppearanceStruct._bottomWeight;
        }

        _playerRaceModel._torsoWeight = _playerAppearanceStruct._torsoWeight;
        _playerRaceModel._muzzleWeight = _playerAppearanceStruct._muzzleWeight;
        _playerRaceModel._armWeight = _playerAppearanceStruct._armWeight;
        _playerRaceModel._SetEarIndex = _playerAppearanceStruct._earID;
        _playerRaceModel._SetHairIndex = _playerAppearanceStruct._hairStyleID;
        _playerRaceModel._SetMiscIndex = _playerAppearanceStruct._miscID;
        _playerRaceModel._SetEyeIndex = _playerAppearanceStruct._eyeID;
        _playerRaceModel._SetMouthIndex = _playerAppearanceStruct._mouthID;
        _playerRaceModel._SetTailIndex = _playerAppearanceStruct._tailID;

        ColorAdjustShader_Profile _skinProfile = new ColorAdjustShader_Profile { _hue = _playerAppearanceStruct._bodyColorHue, _brightness = _playerAppearanceStruct._bodyColorBrightness, _contrast = _playerAppearanceStruct._bodyColorContrast, _saturation = _playerAppearanceStruct._bodyColorSaturation };
        ColorAdjustShader_Profile _hairProfile = new ColorAdjustShader_Profile { _hue = _playerAppearanceStruct._hairStyleHue, _brightness = _playerAppearanceStruct._hairStyleBrightness, _contrast = _playerAppearanceStruct._hairStyleContrast, _saturation = _playerAppearanceStruct._hairStyleSaturation };
        ColorAdjustShader_Profile _miscProfile = new ColorAdjustShader_Profile { _hue = _playerAppearanceStruct._miscHue, _brightness = _playerAppearanceStruct._miscBrightness, _contrast = _playerAppearanceStruct._miscContrast, _saturation = _playerAppearanceStruct._miscSaturation };
        _playerRaceModel._setSkinColorProfile = _skinProfile;
        _playerRaceModel._setHairColorProfile = _hairProfile;
        _playerRaceModel._setMiscColorProfile = _miscProfile;
        _playerRaceModel._hairHueIsBodyHue = _playerAppearanceStruct._hairIsBodyColor;

        _raceModelED._helmDyeIndex = _playerAppearanceStruct._helmDyeIndex;
        _raceModelED._chestDyeIndex = _playerAppearanceStruct._chestDyeIndex;
        _raceModelED._legsDyeIndex = _playerAppearanceStruct._legsDyeIndex;
        _raceModelED._capeDyeIndex = _playerAppearanceStruct._capeDyeIndex;

        // Called only after every field and colour profile above has been set.
        _playerRaceModel.Apply_CharacterDisplay();

        // Each armor piece is shown. Weapons match only the exact ScriptableWeapon type
        // (subclasses fail the GetType test), and are shown only when their alt flag matches the
        // combat component's current alt-weapon use.
        for (int i = 0; i < _pEquip._equips.Length; i++)
        {
            if (_pEquip._equips[i]._scriptableEquip != null)
            {
                if (_pEquip._equips[i]._scriptableEquip._isArmor)
                {
                    ScriptableArmor _findArmor = (ScriptableArmor)_pEquip._equips[i]._scriptableEquip;

                    _raceModelED.Apply_ArmorDisplay(_findArmor);
                }

                if (_pEquip._equips[i]._scriptableEquip.GetType() == typeof(ScriptableWeapon))
                {
                    if (_pCombat._isUsingAltWeapon && _pEquip._equips[i]._heldItem._isAltWeapon)
                    {
                        ScriptableWeapon _findWeapon = (ScriptableWeapon)_pEquip._equips[i]._scriptableEquip;

                        _raceModelED.Apply_WeaponDisplay(_findWeapon);
                    }

                    if (!_pCombat._isUsingAltWeapon && !_pEquip._equips[i]._heldItem._isAltWeapon)
                    {
                        ScriptableWeapon _findWeapon = (ScriptableWeapon)_pEquip._equips[i]._scriptableEquip;

                        _raceModelED.Apply_WeaponDisplay(_findWeapon);
                    }
                }
            }
        }

        // Re-collects renderers after the gear changes so that later render changes cover the new
        // parts.
        _raceModelRenderMod.FindRenders();
    }

    /// <summary>
    /// _index must lie within _footStepEffects.
    /// </summary>
    public void Play_FootstepEffect(int _index) => _footStepEffects[_index].Play();

    #region Animation State

    /// <summary>
    /// Runs on the server: crossfades the server's own animator, then relays the same call to every
    /// client, including the owner. If the server has no animator, the call stops there and no
    /// client is updated.
    /// </summary>
    [Command]
    public void Cmd_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        if (!_visualAnimator)
            return;

        // Update animations on server
        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);

        // Update animations on clients
        Rpc_CrossFadeAnim(_animName, _animFadeTime, _animLayer);
    }

    /// <summary>
    /// Keeps the animator bools consistent before each crossfade. Any call clears _inAltMovement
    /// unless the name is "Alt_Move". Base-layer calls set _inMovement to true unless the name is
    /// "Idle". A layer-3 or layer-9 call while in alt movement first snaps the base layer to
    /// "Move". Other-layer calls while not moving snap the base layer to "Idle", and a layer-3 call
    /// empties layer 9. For example, ("Alt_Move", 0.2, 0) sets both bools to true and then fades.
    /// </summary>
    [ClientRpc]
    public void Rpc_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        // Update player animations
        if (_visualAnimator)
        {
            // Fix animation conditions
            if ((_animLayer == 3 || _animLayer == 9) && _visualAnimator.GetBool("_inAltMovement"))
            {
                _visualAnimator.CrossFade("Move", 0.0f, 0);
            }

            // Make sure we have the correct condition
            _visualAnimator.SetBool("_inAltMovement", _animName == "Alt_Move");

            if (_animLayer == 0)
            {
                _visualAnimator.SetBool("_inMovement", _animName != "Idle");
            }

            if (_animLayer != 0 && _visualAnimator.GetBool("_inMovement") == false)
            {
                _visualAnimator.CrossFade("Idle", 0.0f, 0);
            }

            // Fix animation conditions?
            if (_animLayer == 3)
            {
                _visualAnimator.CrossFade("Empty", 0.0f, 9);
            }

            // Play the animation
            _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
        }
    }

    /// <summary>
    /// Plays only on this machine with no network traffic and no bool bookkeeping; the only fix it
    /// keeps is emptying layer 9 for layer-3 animations.
    /// </summary>
    public void Local_CrossFadeAnim(string _animName, float _animFadeTime, int _animLayer)
    {
        if (!_visualAnimator)
            return;

        // Fix animation conditions?
        if (_animLayer == 3)
        {
            _visualAnimator.CrossFade("Empty", 0.0f, 9);
        }

        // Play the animation
        _visualAnimator.CrossFade(_animName, _animFadeTime, _animLayer);
    }

    /// <summary>
    /// Stores the value on the server and relays it to the other clients; the owner is excluded
    /// because it sent the value.
    /// </summary>
    [Command]
    public void Cmd_SetMoveAnimModSpeed(float _value)
    {
        _movementAnimSpeedMod = _value;
        Rpc_SetMoveAnimModSpeed(_value);
    }

    [ClientRpc(includeOwner = false)]
    private void Rpc_SetMoveAnimModSpeed(float _value)
    {
        _movementAnimSpeedMod = _value;
    }

    /// <summary>
    /// Sets the climb speed on the server's animator and relays it to all clients; nothing is sent
    /// if the server has no animator.
    /// </summary>
    [Command]
    public void Cmd_ChangeClimbAnimationSpeed(float _value)
    {
        if (!_visualAnimator)
            return;

        _visualAnimator.SetFloat("_climbAnimSpd", _value);

        // Make sure everyone else sees the new speed
        Rpc_SetPlaybackSpeed(_value);
    }

    [ClientRpc]
    private void Rpc_SetPlaybackSpeed(float _value)
    {
        // make sure everyone else sees the new speed
        if (!_visualAnimator)
            return;

        _visualAnimator.SetFloat("_climbAnimSpd", _value);
    }

    /// <summary>
    /// Only changes the local additive modifier; other clients receive it through the next
    /// Cmd_SetMoveAnimModSpeed while moving.
    /// </summary>
    public void Change_MovAnimSpeed(float _value)
    {
        _movementAnimSpeedMod += _value;
    }

    /// <summary>
    /// Not run on a server-only instance. The first part runs for every player on a client; the
    /// buffered animation resend runs only for the local player.
    /// </summary>
    [ClientCallback]
    void Iterate_AnimationCondition()
    {
        if (!NetworkClient.active) return;

        if (!_playerRaceModel)
            return;

        // For example, a base multiplier of 1.0 and a modifier of 0.25 give a "_movAnimSpd" of
        // 1.25.
        _visualAnimator.SetFloat("_movAnimSpd", _playerRaceModel._baseMovementMultiplier + _movementAnimSpeedMod);

        if (!_preventRotationLerp)
        {
            // Rotation back to zero
            _raceModelRotater.gameObject.transform.localRotation = Quaternion.Lerp(_raceModelRotater.gameObject.transform.localRotation, Quaternion.identity, (18.5f) * Time.deltaTime);
        }

        // While dead, the rotation values are cleared and the rotation is snapped to identity
        // every frame, and easing is re-enabled.
        if(GetComponent<Player>()._currentPlayerCondition == PlayerCondition.Dead)
        {
            _raceModelRotater.Alter_RotationValues(Vector3.zero);
            _raceModelRotater.gameObject.transform.localRotation = Quaternion.identity;
            _raceModelRotater.Alter_RotationValues(Vector3.zero);
            _preventRotationLerp = false;
        }

        // Server should not iterate animations, only set the local players
        if (!isLocalPlayer)
            return;

        // Animation iteration buffer
        if (_currentAnimIterationBuffer < _animIterationBuffer)
            _currentAnimIterationBuffer += Time.deltaTime;

        // When we are ready to iterate the next animation
        if (_currentAnimIterationBuffer >= _animIterationBuffer)
        {
            // Find what movement state we are in
            switch (_pMove._currentMovementAction)
            {
                // Moving
                case MovementAction.Moving:

                    // At full rev-up speed, races with an alt move animation use it while the
                    // weapon is sheathed; in every other moving case "Move" plays. Only the Moving
                    // action is handled, but the buffer resets whatever the action is.
                    if (_pMove._currentRevUpSpeed >= _pMove._maxRevUpSpeed)
                    {
                        // Find what movement animation we should use
                        if (_playerRaceModel._hasAltMovementAnim && _pCombat._currentSheathCondition == WeaponSheathCondition.Sheathed)
                        {
                            Cmd_CrossFadeAnim("Alt_Move", 0.2f, 0);
                        }
                        else
                        {
                            Cmd_CrossFadeAnim("Move", 0.15f, 0);
                        }
                    }
                    else
                    {
                        // Find what movement animation we should use
                        Cmd_CrossFadeAnim("Move", 0.15f, 0);
                    }

                    // Sent on each iteration while moving, so other clients pick up changes made
                    // with Change_MovAnimSpeed.
                    Cmd_SetMoveAnimModSpeed(_movementAnimSpeedMod);

                    break;
            }

            // Reset iteration buffer
            _currentAnimIterationBuffer = 0.0f;
        }
    }
    #endregion

    // Player Model Display
    #region Player Model Display
    public void RenderPlayerModel(bool _isTrue)
    {
        // Safeguard
        if (!_playerRaceModel)
            return;

        // Emit rendering
        Emit_RenderDisplay(_isTrue);

        // Emit teleport particles
        _teleportEffect.Play();
    }

    /// <summary>
    /// Puts the rotater and all its descendants, including inactive ones, on the Default or "Cull
    /// Object Render" layer. The rotater's own layer is the state that Handle_PeerCullDisplay
    /// reads. Does nothing until both the race model and RenderModify are present.
    /// </summary>
    private void Emit_RenderDisplay(bool _isTrue)
    {
        // Safeguard
        if (!_playerRaceModel)
            return;

        // Safeguard
        if (!_raceModelRenderMod)
            return; // Not applicable

        // The true argument includes inactive children, so hidden parts get the right layer if
        // they are enabled later.
        Transform[] _transforms = _raceModelRotater.gameObject.GetComponentsInChildren<Transform>(true);

        for (int i = 0; i < _transforms.Length; i++)
        {
            if (_isTrue)
            {
                // Set to default layer
                _transforms[i].gameObject.layer = LayerMask.NameToLayer("Default");
            }
            else
            {
                // Set to cull layer
                _transforms[i].gameObject.layer = LayerMask.NameToLayer("Cull Object Render");
            }
        }
    }
    #endregion

    #region Preview Display
    /// <summary>
    /// Resets the spin on the server, then repeats the reset on all clients.
    /// </summary>
    [Command]
    public void Cmd_ResetSpinPlayerModel()
    {
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _raceModelRotater.gameObject.transform.localRotation = Quaternion.identity;
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _preventRotationLerp = false;

        // Send off to everyone else
        Rpc_ResetSpinPlayerModel();
    }

    /// <summary>
    /// Each client draws its own random values, so the spin differs between clients. Each axis
    /// falls between -_value and _value; for example, 30 gives angles from -30 to 30.
    /// </summary>
    [ClientRpc]
    public void Rpc_RandomSpinPlayerModel(float _value)
    {
        float x = Random.Range(-_value, _value);
        float y = Random.Range(-_value, _value);
        float z = Random.Range(-_value, _value);
        _raceModelRotater.Alter_RotationValues(new Vector3(x, y, z));
    }

    [ClientRpc]
    public void Rpc_ResetSpinPlayerModel()
    {
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _raceModelRotater.gameObject.transform.localRotation = Quaternion.identity;
        _raceModelRotater.Alter_RotationValues(Vector3.zero);
        _preventRotationLerp = false;
    }

    /// <summary>
    /// The string-named Stop and Start restart the reset timer, so repeated calls keep the flag set
    /// until _time seconds after the latest call.
    /// </summary>
    [ClientRpc]
    public void Rpc_PreventRotationLerp(float _time)
    {
        _preventRotationLerp = true;
        StopCoroutine("PreventRotationLerp_Reset");
        StartCoroutine("PreventRotationLerp_Reset", _time);
    }

    /// <summary>
    /// Must stay started by name so that the StopCoroutine call in Rpc_PreventRotationLerp can
    /// cancel it.
    /// </summary>
    IEnumerator PreventRotationLerp_Reset(float _time)
    {
        yield return new WaitForSeconds(_time);
        _preventRotationLerp = false;
    }
    #endregion
}
