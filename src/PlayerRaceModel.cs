/*
 * Sets the look of one race model in a Unity scene. It picks skin, eye, mouth, ear, hair, misc and
 * tail variants from a ScriptablePlayerRace asset and copies colour-adjust values onto their
 * materials. Awake collects the variant renderers from their containers. Callers then set the
 * wrapping index properties and colour profiles and call Apply_CharacterDisplay, which writes
 * textures, blendshape weights and hue/brightness/contrast/saturation, then shows only the chosen
 * variant in each group. Every frame, Update animates random blinks, an occasional alternate idle
 * and timed eye and mouth expressions, and switches jiggle bones from the settings toggle.
 */
using Mirror;
using UnityEngine;

public class PlayerRaceModel : MonoBehaviour
{
    /// <summary>
    /// Supplies the texture arrays that the index properties wrap against and the material slot
    /// indices of the body mesh. It must be assigned before any index setter, Update or
    /// Apply_CharacterDisplay runs.
    /// </summary>
    public ScriptablePlayerRace _scriptablePlayerRace;

    /* References */
    #region -- DISPLAY OPTIONS --
    public bool _isCharacterCreationDisplay = false;
    [Header("Base Display")]
    public Transform _armatureTransform = null;
    public Transform _headBoneTransform = null;
    public SkinnedMeshRenderer _baseBodyMesh = null;
    public SkinnedMeshRenderer _baseArmMesh = null;
    public SkinnedMeshRenderer _baseBoobMesh = null;
    public SkinnedMeshRenderer _baseFeetMesh = null;
    /// <summary>
    /// Copied to _baseBoobMesh.enabled every Update; it also gates Handle_BreastDisplay.
    /// </summary>
    public bool _displayBoobs = false;

    /// <summary>
    /// Set when a blink fires and cleared by ResetRestBlink through Invoke, so no new blink can
    /// start for 0.1 to 4.85 seconds.
    /// </summary>
    private bool _restBlink = false;
    /// <summary>
    /// Cleared when Idle_02 is played and restored by ResetIdleAlt 6.85 to 20.25 seconds later,
    /// which spaces out alternate idles.
    /// </summary>
    private bool _isIdleAnim = true;

    [Header("Animator Params")]
    public float _baseMovementMultiplier = 1;
    public float _ledgeClimbOffset = 1;
    /// <summary>
    /// Overwritten in Awake with the first Animator found in the children.
    /// </summary>
    public Animator _raceAnimator = null;
    public bool _hasAltMovementAnim = false;

    [Header("Hands")]
    public Transform _leftHandBone = null;
    public Transform _rightHandBone = null;

    #endregion

    #region --RACE PARAMS--
    /// <summary>
    /// These values go straight to SetBlendShapeWeight in Handle_RaceParams. _bottomWeight and
    /// _bellyWeight also decide the jiggle bones, at a threshold of 45.
    /// </summary>
    [Header("Blendshape Weights")]
    [HideInInspector] public float _headWidth = 1;
    [HideInInspector] public float _muzzleWeight = 0;
    [HideInInspector] public float _heightWeight = 1;
    [HideInInspector] public float _widthWeight = 1;
    [HideInInspector] public float _torsoWeight = 0;
    [HideInInspector] public float _armWeight = 0;
    [HideInInspector] public float _boobWeight = 0;
    [HideInInspector] public float _bellyWeight = 0;
    [HideInInspector] public float _bottomWeight = 0;
    #endregion

    #region -- DYNAMIC BONES --
    [Header("Dynamic Bones")]
    public DynamicBone[] _boobDynamicBones = new DynamicBone[2];
    public DynamicBone[] _assDynamicBones = new DynamicBone[2];
    public DynamicBone[] _bellyDynamicBone = null;
    #endregion

    #region --CHARACTER EXPRESSION--
    [Header("Eyes / Mouth")]
    public SkinnedMeshRenderer _faceMesh = null;
    /// <summary>
    /// Read every frame to choose the face textures; when its timer runs out it returns to Center,
    /// and the mouth returns to Closed.
    /// </summary>
    private EyeCondition _currentEyeCondition = EyeCondition.Center;
    private MouthCondition _currentMouthCondition = MouthCondition.Closed;
    #endregion

    [Header("Ears")]
    [SerializeField] Transform _earDisplayContainer = null;
    /// <summary>
    /// Replaced in Awake by every SkinnedMeshRenderer under _earDisplayContainer, inactive ones
    /// included.
    /// </summary>
    public SkinnedMeshRenderer[] _earDisplays = null;
    public bool _hideEars = false;

    [Header("HairStyles")]
    public Transform _hairStyleDisplayContainer = null;
    public MeshRenderer[] _hairStyles = null;
    public GameObject _helmHair = null;
    /// <summary>
    /// When true, Handle_HairDisplay colours _helmHair instead of the indexed style and keeps
    /// active only the _hairStyles entry whose GameObject is _helmHair.
    /// </summary>
    public bool _useHelmHair = false;
    public bool _hairHueIsBodyHue = false;

    [Header("Misc Objects")]
    [SerializeField] Transform _miscDisplayContainer = null;
    public bool _copyBodyColorProfile = false;

    [Header("Tails")]
    [SerializeField] Transform _tailDisplayContainer = null;
    public SkinnedMeshRenderer[] _tailDisplays = null;
    /// <summary>
    /// When false, Handle_TailDisplay copies no colour values, so the tail keeps its material's
    /// own.
    /// </summary>
    [SerializeField] bool _tailIsBodyColor = false;

    /* Properties*/
    public int _SetTextureIndex
    {
        get { return _setTextureIndex; }
        // Wraps by one step, not by modulo. With 3 groups, -1 becomes 2 and 3 becomes 0, but 5
        // also becomes 0. With an empty array a negative value is stored as -1.
        // Apply_CharacterDisplay reads the backing field, so only values set through this property
        // are wrapped.
        set
        {
            if (value < 0)
                value = _scriptablePlayerRace._skinTextureGroups.Length - 1;
            if (value >= _scriptablePlayerRace._skinTextureGroups.Length)
                value = 0;

            _setTextureIndex = value;
        }
    }
    public int _SetEyeIndex
    {
        get { return _setEyeIndex; }
        set
        {
            if (value < 0)
                value = _scriptablePlayerRace._eyeTextures.Length - 1;
            if (value >= _scriptablePlayerRace._eyeTextures.Length)
                value = 0;

            _setEyeIndex = value;
        }
    }
    public int _SetMouthIndex
    {
        get { return _setMouthIndex; }
        set
        {
            if (value < 0)
                value = _scriptablePlayerRace._mouthTextures.Length - 1;
            if (value >= _scriptablePlayerRace._mouthTextures.Length)
                value = 0;

            _setMouthIndex = value;
        }
    }
    public int _SetEarIndex
    {
        get { return _setEarIndex; }
        set
        {
            // Wraps against the array that Awake fills, so values set before Awake wrap against
            // the inspector array.
            if (value < 0)
                value = _earDisplays.Length - 1;
            if (value >= _earDisplays.Length)
                value = 0;

            _setEarIndex = value;
        }
    }
    public int _SetHairIndex
    {
        get { return _setHairIndex; }
        set
        {
            if (value < 0)
                value = _hairStyles.Length - 1;
            if (value >= _hairStyles.Length)
                value = 0;

            _setHairIndex = value;
        }
    }
    public int _SetMiscIndex
    {
        get { return _setMiscIndex; }
        set
        {
            // Both misc arrays share one index. A negative value becomes the last skinned index if
            // that array is non-empty, otherwise the last mesh index. The upper bound is then
            // checked against each non-empty array. Example with 3 mesh and 2 skinned displays: -1
            // becomes 1, and 2 fits the mesh array but is reset to 0 by the skinned check. If both
            // arrays are empty, a negative value is kept.
            if (value < 0)
            {
                if (_miscDisplays.Length != 0)
                    value = _miscDisplays.Length - 1;
                if (_miscSkinnedDisplays.Length != 0)
                    value = _miscSkinnedDisplays.Length - 1;
            }
            if (_miscDisplays.Length != 0)
            {
                if (value >= _miscDisplays.Length)
                    value = 0;
            }
            if (_miscSkinnedDisplays.Length != 0)
            {
                if (value >= _miscSkinnedDisplays.Length)
                    value = 0;
            }
            _setMiscIndex = value;
        }
    }
    public int _SetTailIndex
    {
        get { return _setTailIndex; }
        set
        {
            if (value < 0)
                value = _tailDisplays.Length - 1;
            if (value >= _tailDisplays.Length)
                value = 0;

            _setTailIndex = value;
        }
    }

    #region --PRIVATE PROPERTIES--

    private int _setTextureIndex = 0;
    /// <summary>
    /// Apply_CharacterDisplay writes these values to every body material; the other parts that
    /// follow the body colour read them back from those materials.
    /// </summary>
    public ColorAdjustShader_Profile _setSkinColorProfile;
    private int _setEyeIndex = 0;
    private int _setMouthIndex = 0;
    /// <summary>
    /// Length in seconds of the current eye expression; _currentEyeConditionBuffer counts the time
    /// elapsed toward it.
    /// </summary>
    private float _eyeConditionBuffer = 0;
    private float _mouthConditionBuffer = 0;
    private float _currentEyeConditionBuffer = 0;
    private float _currentMouthConditionBuffer = 0;
    /// <summary>
    /// Set when Set_EyeCondition gets a time of zero or less. It stops the timer, so the expression
    /// holds until Reset_Expression or a later call with a positive time.
    /// </summary>
    [HideInInspector] public bool _eyeConditionIsInfinite = false;
    [HideInInspector] public bool _mouthConditionIsInfinite = false;
    private int _setEarIndex = 0;
    public ColorAdjustShader_Profile _setHairColorProfile;
    private int _setHairIndex = 0;
    /// <summary>
    /// Replaced in Awake by every MeshRenderer under the misc container; the skinned array below is
    /// filled from the same container.
    /// </summary>
    public MeshRenderer[] _miscDisplays = null;
    public SkinnedMeshRenderer[] _miscSkinnedDisplays = null;
    public ColorAdjustShader_Profile _setMiscColorProfile;
    private int _setMiscIndex = 0;
    private int _setTailIndex = 0;
    #endregion
    /// <summary>
    /// Each container must be assigned. Passing true includes inactive children; this matters
    /// because the Handle_* methods deactivate every variant that is not selected, and those
    /// variants must still be found on a later load.
    /// </summary>
    private void Awake()
    {
        _earDisplays = _earDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _hairStyles = _hairStyleDisplayContainer.GetComponentsInChildren<MeshRenderer>(true);
        _tailDisplays = _tailDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _miscDisplays = _miscDisplayContainer.GetComponentsInChildren<MeshRenderer>(true);
        _miscSkinnedDisplays = _miscDisplayContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
        _raceAnimator = GetComponentInChildren<Animator>();
    }
    /// <summary>
    /// The blink, alternate idle and expression steps run before the SettingsManager check, so they
    /// keep working when no SettingsManager exists. Only the jiggle-bone handling depends on it.
    /// </summary>
    private void Update()
    {
        Handle_CharacterBlinkEffect();
        Handle_CharacterAltIdle();
        Handle_CharacterExpression();
        _baseBoobMesh.enabled = _displayBoobs;

        if (!SettingsManager._current)
            return;

        // While this toggle is on, all five jiggle bones are disabled every frame. While it is
        // off, Set_DynamicBoneParams decides their state.
        if (SettingsManager._current._jiggleBonesToggle.isOn)
        {
            _assDynamicBones[0].enabled = false;
            _assDynamicBones[1].enabled = false;
            _bellyDynamicBone[0].enabled = false;
            _boobDynamicBones[0].enabled = false;
            _boobDynamicBones[1].enabled = false;
        }
        else
            Set_DynamicBoneParams();
    }

    #region--BASE CHARACTER--
    private void Handle_CharacterExpression()
    {
        // Material slot 0 of the face mesh takes the eye texture and slot 1 takes the mouth
        // texture, so the face mesh needs at least two materials.
        Material[] _faceMaterials = _faceMesh.materials;

        switch (_currentEyeCondition)
        {
            case EyeCondition.Center:
                _faceMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._center;
                break;
            case EyeCondition.Up:
                _faceMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._up;
                break;
            case EyeCondition.Down:
                _faceMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._down;
                break;
            case EyeCondition.Left:
                _faceMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._left;
                break;
            case EyeCondition.Right:
                _faceMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._right;
                break;
            case EyeCondition.Hurt:
                _faceMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._hurt;
                break;
            case EyeCondition.Happy:
                _faceMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._happy;
                break;
            case EyeCondition.Pissed:
                _faceMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._pissed;
                break;
            case EyeCondition.Closed:
                _faceMaterials[0].mainTexture = _scriptablePlayerRace._eyeTextures[_setEyeIndex]._closed;
                break;
        }
        switch (_currentMouthCondition)
        {
            case MouthCondition.Closed:
                _faceMaterials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._closed;
                break;
            case MouthCondition.Open:
                _faceMaterials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._open;
                break;
            case MouthCondition.Hurt:
                _faceMaterials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._hurt;
                break;
            case MouthCondition.Happy:
                _faceMaterials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._happy;
                break;
            case MouthCondition.Pissed:
                _faceMaterials[1].mainTexture = _scriptablePlayerRace._mouthTextures[_setMouthIndex]._pissed;
                break;
        }

        // Timer example: Set_EyeCondition(Happy, 2) sets the buffer to 2 and the counter to 0. The
        // counter grows by deltaTime each frame, and once it reaches 2 the check below puts the
        // eyes back to Center. Infinite conditions never advance and never revert.
        if (_currentEyeConditionBuffer < _eyeConditionBuffer && !_eyeConditionIsInfinite)
            _currentEyeConditionBuffer += Time.deltaTime;
        if (_currentMouthConditionBuffer < _mouthConditionBuffer && !_mouthConditionIsInfinite)
            _currentMouthConditionBuffer += Time.deltaTime;

        if (!_eyeConditionIsInfinite)
            if (_currentEyeConditionBuffer >= _eyeConditionBuffer && _currentEyeCondition != EyeCondition.Center)
                _currentEyeCondition = EyeCondition.Center;
        if (!_mouthConditionIsInfinite)
            if (_currentMouthConditionBuffer >= _mouthConditionBuffer && _currentMouthCondition != MouthCondition.Closed)
                _currentMouthCondition = MouthCondition.Closed;
    }
    private void ResetRestBlink()
    {
        _restBlink = false;
    }
    private void Handle_CharacterBlinkEffect()
    {
        // Random.Range with ints excludes its upper bound. The roll is 0 to 1199, and 1150 to 1199
        // triggers, a 50 in 1200 chance per frame while no rest period is running.
        if (!_restBlink)
        {
            int _randomBlink = Random.Range(0, 1200);
            if (_randomBlink >= 1150)
            {
                // Blendshape 0 of the face is the blink. It snaps fully closed here and the Lerp
                // below opens it again. At 60 fps the factor is about 0.158, so the weight goes
                // 100, about 84, about 71, and so on.
                _faceMesh.SetBlendShapeWeight(0, 100);
                // Invoke looks up the method by name, so renaming ResetRestBlink would stop blinks
                // from resetting without any compile error.
                Invoke("ResetRestBlink", Random.Range(0.1f, 4.85f));
                _restBlink = true;
            }
        }
        _faceMesh.SetBlendShapeWeight(0, Mathf.Lerp(_faceMesh.GetBlendShapeWeight(0), 0, 9.5f * Time.deltaTime));
    }
    private void ResetIdleAlt() { _isIdleAnim = true; }
    private void Handle_CharacterAltIdle()
    {
        // Inside a PlayerVisual, no alternate idle starts when this is the local player and the
        // main player's action is not Idle, or while PlayerCombat reports an air attack. A
        // PlayerCombat must then also be among the parents.
        if (GetComponentInParent<PlayerVisual>())
        {
            PlayerVisual _playerVisual = GetComponentInParent<PlayerVisual>();
            if (_playerVisual.isLocalPlayer && Player._mainPlayer._currentPlayerAction != PlayerAction.Idle)
                return;
            PlayerCombat _playerCombat = GetComponentInParent<PlayerCombat>();
            if (_playerCombat._isAirAttacked)
                return;
        }

        if (!_isIdleAnim)
            return;

        // Uses the same 50 in 1200 roll as blinking. It is skipped while the animator's
        // _inMovement bool is set, and otherwise cross-fades to Idle_02 over 0.12 on layer 0.
        int _alt = Random.Range(0, 1200);
        if (_alt >= 1150)
        {
            if (GetComponentInChildren<Animator>().GetBool("_inMovement"))
                return;

            GetComponentInChildren<Animator>().CrossFade("Idle_02", 0.12f, 0);
            _isIdleAnim = false;
            Invoke("ResetIdleAlt", Random.Range(6.85f, 20.25f));
        }
    }

    /// <summary>
    /// The body materials are written and assigned back first because the arm, feet, breast, ear,
    /// tail and, optionally, hair read their colour values from _baseBodyMesh.material afterwards.
    /// Changing this order would copy stale values.
    /// </summary>
    public void Apply_CharacterDisplay()
    {
        Material[] _materials = _baseBodyMesh.materials;

        _materials[_scriptablePlayerRace._headMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._headTexture;
        _materials[_scriptablePlayerRace._bodyMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
        // Both leg slots share the group's leg texture; the slot indices come from the race asset.
        _materials[_scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;
        _materials[_scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;

        _baseArmMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
        _baseFeetMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._legTexture;

        foreach (Material _mat in _materials)
        {
            _mat.SetFloat(_HUE, _setSkinColorProfile._hue);
            _mat.SetFloat(_BRIGHTNESS, _setSkinColorProfile._brightness);
            _mat.SetFloat(_CONTRAST, _setSkinColorProfile._contrast);
            _mat.SetFloat(_SATURATION, _setSkinColorProfile._saturation);
        }
        // Assigning the edited array back applies the changed materials to the body renderer.
        _baseBodyMesh.materials = _materials;

        Material[] _armMats = _baseArmMesh.materials;
        // Only the arm material slot named by the race asset gets the copied values; the other arm
        // materials keep their own.
        _armMats[_scriptablePlayerRace._armMaterialIndex].SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
        _armMats[_scriptablePlayerRace._armMaterialIndex].SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
        _armMats[_scriptablePlayerRace._armMaterialIndex].SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
        _armMats[_scriptablePlayerRace._armMaterialIndex].SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
        _baseArmMesh.materials = _armMats;

        _baseFeetMesh.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
        _baseFeetMesh.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
        _baseFeetMesh.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
        _baseFeetMesh.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));

        // The variant handlers run after the body colour is in place, and each one also shows or
        // hides its group's objects.
        Handle_RaceParams();
        Handle_BreastDisplay();
        Handle_EarDisplay();
        Handle_HairDisplay();
        Handle_MiscDisplay();
        Handle_TailDisplay();
    }


    private void Set_DynamicBoneParams()
    {
        // The breast bones are enabled only when the RaceModelEquipDisplay on the same GameObject
        // does not set _jiggleLockArmor; otherwise they keep their current state.
        if (!GetComponent<RaceModelEquipDisplay>()._jiggleLockArmor)
        {
            _boobDynamicBones[0].enabled = true;
            _boobDynamicBones[1].enabled = true;
        }

        if (_isCharacterCreationDisplay)
            return;
        // Example: a bottom weight of 50 enables both bottom bones, and a belly weight of 30
        // disables the belly bone.
        _assDynamicBones[0].enabled = _bottomWeight >= 45f;
        _assDynamicBones[1].enabled = _bottomWeight >= 45f;
        _bellyDynamicBone[0].enabled = _bellyWeight >= 45f;
    }
    #endregion

    #region --PUBLIC API--
    /// <summary>
    /// Clears both infinite flags and restores Center and Closed at once; the timers are left as
    /// they are, and the restored states need no timer.
    /// </summary>
    public void Reset_Expression()
    {
        _eyeConditionIsInfinite = false;
        _mouthConditionIsInfinite = false;

        _currentEyeCondition = EyeCondition.Center;
        _currentMouthCondition = MouthCondition.Closed;
    }
    /// <summary>
    /// A time of zero or less makes the condition infinite. Set_EyeCondition(Closed, 0) holds the
    /// eyes closed until Reset_Expression or a later call with a positive time. Every call restarts
    /// the counter.
    /// </summary>
    public void Set_EyeCondition(EyeCondition _eyeCondition, float _time)
    {
        if (_time <= 0)
            _time = 0f;
        _eyeConditionIsInfinite = _time <= 0f;

        _currentEyeCondition = _eyeCondition;
        _eyeConditionBuffer = _time;
        _currentEyeConditionBuffer = 0;
    }
    public void Set_MouthCondition(MouthCondition _mouthCondition, float _time)
    {
        if (_time <= 0)
            _time = 0f;
        _mouthConditionIsInfinite = _time <= 0f;

        _currentMouthCondition = _mouthCondition;
        _mouthConditionBuffer = _time;
        _currentMouthConditionBuffer = 0;
    }
    #endregion

    #region --RACE PARAMETERS--

    /// <summary>
    /// The property IDs are looked up once per class so SetFloat and GetFloat avoid string lookups
    /// every call.
    /// </summary>
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    /// <summary>
    /// Fixed blendshape slots: body 0 belly, 1 bottom, 2 torso, 3 muzzle; face 1 muzzle, since face
    /// 0 is the blink; arm 0; boob 0. The meshes must have their shapes in this order.
    /// </summary>
    private void Handle_RaceParams()
    {
        if (_isCharacterCreationDisplay)
            return;

        _baseBodyMesh.SetBlendShapeWeight(0, _bellyWeight);
        _baseBodyMesh.SetBlendShapeWeight(1, _bottomWeight);
        _baseBodyMesh.SetBlendShapeWeight(2, _torsoWeight);
        _baseBodyMesh.SetBlendShapeWeight(3, _muzzleWeight);
        _faceMesh.SetBlendShapeWeight(1, _muzzleWeight);
        _baseArmMesh.SetBlendShapeWeight(0, _armWeight);
        _baseBoobMesh.SetBlendShapeWeight(0, _boobWeight);
    }
    private void Handle_BreastDisplay()
    {
        // Hidden breasts get neither the texture nor the colour, so they are refreshed only on an
        // Apply made while _displayBoobs is true.
        if (!_displayBoobs)
            return;

        _baseBoobMesh.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._bodyTexture;
        _baseBoobMesh.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
        _baseBoobMesh.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
        _baseBoobMesh.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
        _baseBoobMesh.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
    }
    private void Handle_EarDisplay()
    {
        if (_earDisplays.Length == 0)
            return;


        // Shows or hides the parent of each ear renderer, not the renderer itself. Renderers that
        // share a parent end with whatever state was written last.
        for (int j = 0; j < _earDisplays.Length; j++)
        {
            if (j != _SetEarIndex)
                _earDisplays[j].transform.parent.gameObject.SetActive(false);
            else
                _earDisplays[j].transform.parent.gameObject.SetActive(true);
        }

        var setDisplay = _earDisplays[_setEarIndex];
        // Unity's null check also catches a destroyed renderer.
        if (!setDisplay)
            return;

        // _hideEars switches off only the renderer, so the ear's parent object stays active.
        setDisplay.enabled = !_hideEars;
        // Texture converts to bool as "assigned and not destroyed". Without an ear texture in the
        // group, the ear keeps its own material texture but still takes the body colour.
        bool _useMaterialTextures = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._earTexture;

        if (_useMaterialTextures)
            setDisplay.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._earTexture;

        setDisplay.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
        setDisplay.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
        setDisplay.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
        setDisplay.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
    }
    private void Handle_HairDisplay()
    {
        // With no hair styles, nothing is done, even when _useHelmHair is set.
        if (_hairStyles.Length == 0)
            return;

        MeshRenderer setHair;

        if (_useHelmHair)
            setHair = _helmHair.GetComponent<MeshRenderer>();
        else
            setHair = _hairStyles[_setHairIndex];

        // The hair takes either the body colour values or the separate hair profile, never both.
        if (_hairHueIsBodyHue)
        {
            setHair.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
            setHair.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
            setHair.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
            setHair.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
        }
        else
        {
            setHair.material.SetFloat(_HUE, _setHairColorProfile._hue);
            setHair.material.SetFloat(_BRIGHTNESS, _setHairColorProfile._brightness);
            setHair.material.SetFloat(_CONTRAST, _setHairColorProfile._contrast);
            setHair.material.SetFloat(_SATURATION, _setHairColorProfile._saturation);
        }

        for (int i = 0; i < _hairStyles.Length; i++)
        {

            if (_useHelmHair)
            {
                if (_hairStyles[i].gameObject == _helmHair)
                    _hairStyles[i].gameObject.SetActive(true);
                else
                    _hairStyles[i].gameObject.SetActive(false);

            }
            else
            {
                if (i != _setHairIndex)
                    _hairStyles[i].gameObject.SetActive(false);
                else
                    _hairStyles[i].gameObject.SetActive(true);


            }


        }
    }
    private void Handle_MiscDisplay()
    {
        if (_miscDisplays.Length != 0)
        {
            // The same _setMiscIndex selects in both misc arrays, so it must be in range for each
            // non-empty one, which the _SetMiscIndex setter aims at. The misc items always use
            // their own colour profile.
            MeshRenderer _misc = _miscDisplays[_setMiscIndex];

            _misc.material.SetFloat(_HUE, _setMiscColorProfile._hue);
            _misc.material.SetFloat(_BRIGHTNESS, _setMiscColorProfile._brightness);
            _misc.material.SetFloat(_CONTRAST, _setMiscColorProfile._contrast);
            _misc.material.SetFloat(_SATURATION, _setMiscColorProfile._saturation);


            for (int j = 0; j < _miscDisplays.Length; j++)
            {
                if (j != _setMiscIndex)
                    _miscDisplays[j].gameObject.SetActive(false);
                else
                    _miscDisplays[j].gameObject.SetActive(true);
            }

        }
        if (_miscSkinnedDisplays.Length != 0)
        {
            SkinnedMeshRenderer _misc = _miscSkinnedDisplays[_setMiscIndex];

            _misc.material.SetFloat(_HUE, _setMiscColorProfile._hue);
            _misc.material.SetFloat(_BRIGHTNESS, _setMiscColorProfile._brightness);
            _misc.material.SetFloat(_CONTRAST, _setMiscColorProfile._contrast);
            _misc.material.SetFloat(_SATURATION, _setMiscColorProfile._saturation);

            for (int j = 0; j < _miscSkinnedDisplays.Length; j++)
            {
                if (j != _setMiscIndex)
                    _miscSkinnedDisplays[j].gameObject.SetActive(false);
                else
                    _miscSkinnedDisplays[j].gameObject.SetActive(true);
            }
        }
    }
    private void Handle_TailDisplay()
    {
        if (_tailDisplays.Length == 0)
            return;

        // Works like the ears: the parent of each tail renderer is shown or hidden.
        for (int j = 0; j < _tailDisplays.Length; j++)
        {
            if (j != _setTailIndex)
                _tailDisplays[j].transform.parent.gameObject.SetActive(false);
            else
                _tailDisplays[j].transform.parent.gameObject.SetActive(true);
        }

        var setTail = _tailDisplays[_setTailIndex];

        // The tail texture is replaced only when the skin group provides one; otherwise the tail
        // material keeps its own texture.
        if (_scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._tailTexture)
            setTail.material.mainTexture = _scriptablePlayerRace._skinTextureGroups[_setTextureIndex]._tailTexture;

        if(_tailIsBodyColor)
        {
            setTail.material.SetFloat(_HUE, _baseBodyMesh.material.GetFloat(_HUE));
            setTail.material.SetFloat(_BRIGHTNESS, _baseBodyMesh.material.GetFloat(_BRIGHTNESS));
            setTail.material.SetFloat(_CONTRAST, _baseBodyMesh.material.GetFloat(_CONTRAST));
            setTail.material.SetFloat(_SATURATION, _baseBodyMesh.material.GetFloat(_SATURATION));
        }
    }
    #endregion
}
