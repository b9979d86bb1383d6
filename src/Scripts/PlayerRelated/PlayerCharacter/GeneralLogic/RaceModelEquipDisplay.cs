/*
 * Shows equipped armor, dyes and weapons on a character model by driving the PlayerRaceModel on
 * the same GameObject. Awake gathers renderers from child containers, and Start places the hip
 * weapon container and registers weapon and shield renderers with a RenderModify found among the
 * parents. Each frame, Update copies the race model's body shape weights onto the armor overlay
 * and the active skirt and cuff meshes, and sets the boob animator layer. Apply_ArmorDisplay and
 * the Remove_ methods write textures and hue, saturation, brightness and contrast values onto
 * per-slot materials. They share the current skirt and cuff indices, the cached leggings and the
 * upper-leg cull flag, and removing a chestpiece reapplies the cached leggings.
 * Apply_WeaponDisplay hides the unused weapon renderers, then shows one renderer chosen by the
 * wielder's sheath state.
 */
using UnityEngine;
using Mirror;

/*	
 * 	This script handles the visual display of equipment.
*/
public class RaceModelEquipDisplay : MonoBehaviour
{
	// Get Player Race Model
	private PlayerRaceModel _pRM;
	/// <summary>
	/// Overlay meshes drawn over the base body. Body materials are addressed through the race's
	/// material indices (body, upper leg, lower leg); the boob and feet meshes only ever use
	/// material slot 0, and every arm slot gets the same values.
	/// </summary>
	[Header("Armor Overlay / Meshes")]
	public SkinnedMeshRenderer _armorBodyMesh = null;
	public SkinnedMeshRenderer _armorArmMesh = null;
	public SkinnedMeshRenderer _armorBoobMesh = null;
	public SkinnedMeshRenderer _armorFeetMesh = null;

    /// <summary>
    /// Property IDs are resolved once for the class, so the many SetFloat and SetColor calls below
    /// skip the string lookup. _TINT is only ever set to Color.clear or Color.white, which hides or
    /// restores the upper legs.
    /// </summary>
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    /// <summary>
    /// Texture written into a slot when its armor is removed, in place of the armor texture.
    /// </summary>
    [Space]
	[SerializeField]
	private Texture _clearTexture = null;

	// Helms
	[Header("Helm Display Rendering")]
	public EquipDisplayArray _helms = null;

	// Chestpieces
	[Header("Chestpiece Display Rendering")]
	[SerializeField]
	private Transform _robeSkirtObjectContainer = null;
	/// <summary>
	/// The three cuff and skirt containers are read once in Awake; their SkinnedMeshRenderer
	/// children, inactive ones included, become the arrays below.
	/// </summary>
	[SerializeField]
	private Transform _armCuffObjectContainer = null;
	/// <summary>
	/// Its mesh is swapped per chestpiece, and it is hidden when the chestpiece has no collar mesh.
	/// </summary>
	public MeshFilter _neckCollarMesh = null;
	/// <summary>
	/// Element 0 is the pad that the Left display type shows and element 1 the pad that Right
	/// shows, so the array needs both entries.
	/// </summary>
	public MeshFilter[] _shoulderPadRenders = new MeshFilter[2];
	/// <summary>
	/// Zero-based index into _robeSkirtObjects, set to the chestpiece's one-based _robeSkirtIndex
	/// minus 1. Update writes blend shapes to this entry every frame without a length check, so the
	/// skirt container needs at least one renderer even if no skirt is ever shown.
	/// </summary>
	[HideInInspector]
	public int _currentRobeMeshObjectIndex = 0;
	/// <summary>
	/// Zero-based like the skirt index; Update only uses it when _armCuffObjects is non-empty.
	/// </summary>
	[HideInInspector]
	public int _currentArmCuffObjectIndex = 0;
	/// <summary>
	/// The arrays are filled in Awake, and their order is the order the containers' children are
	/// found in, which is what the one-based armor indices count into.
	/// </summary>
	[HideInInspector]
	public SkinnedMeshRenderer[] _robeSkirtObjects;
	[HideInInspector]
	public SkinnedMeshRenderer[] _armCuffObjects;
	[HideInInspector]
	public SkinnedMeshRenderer[] _bootCuffObjects;
	/// <summary>
	/// When true, applying a chestpiece leaves the arm materials untouched and removing one does
	/// not clear them.
	/// </summary>
	public bool _preventArmTexturing = false;
	/// <summary>
	/// Mirrors the last applied chestpiece's _disableJiggleBoobBones flag.
	/// </summary>
	public bool _jiggleLockArmor = false;
	/// <summary>
	/// Read every frame by Update to pick the animator state on layer 6. It is set by a chestpiece
	/// and reset by Remove_ChestPieceDisplay.
	/// </summary>
	private bool _usingBoobLockArmor = false;
	/// <summary>
	/// Set only when a chestpiece with a skirt is applied. While it is true, Update keeps writing a
	/// clear tint onto the upper-leg material of both the base and armor meshes, and
	/// Remove_ChestPieceDisplay turns it off and restores a white tint.
	/// </summary>
	private bool _cullUpperLegs = false;


	// Leggings
	[Header("Legging Display Rendering")]
	[SerializeField]
	private Transform _bootCuffObjectContainer = null;
	/// <summary>
	/// Zero-based index into _bootCuffObjects, derived from the leggings' one-based _bootCuffIndex.
	/// </summary>
	[HideInInspector]
	public int _currentBootCuffObjectIndex = 0;

	// Cape Display Rendering
	[Header("Cape Display Rendering")]
	public GameObject _capeContainer = null;


	// Armor Dye Display Variables
	[Header("Armor Dye Display")]
	[HideInInspector] public int _helmDyeIndex;
	/// <summary>
	/// These four indices select entries of GameManager's _armorDyes array. All four are looked up
	/// on every Apply_ArmorDisplay call, whatever the armor slot, so each must be in range.
	/// </summary>
	[HideInInspector] public int _chestDyeIndex;
	[HideInInspector] public int _legsDyeIndex;
	[HideInInspector] public int _capeDyeIndex;
	/// <summary>
	/// The leggings last applied, kept so that removing a chestpiece can repaint the legs it
	/// covered. Remove_LeggingsDisplay clears it.
	/// </summary>
	private ScriptableArmor _cachedLegs;
	/// <summary>
	/// The dyes are resolved from the indices on each apply. A missing dye makes the dyeable-armor
	/// branch fall back to the default dye values.
	/// </summary>
	ScriptableArmorDye _helmDye = null;
	ScriptableArmorDye _chestDye = null;
	ScriptableArmorDye _legsDye = null;
	ScriptableArmorDye _capeDye = null;

	// Weapon Display Variables
	[HideInInspector]
	public ScriptableWeaponType _scriptWeaponType = null;
	/// <summary>
	/// Parents of the weapon renderers for each carry position; the three hip position transforms
	/// only provide target positions for the hip container.
	/// </summary>
	[Header("Weapon Mesh Display")]
	public Transform _backWeaponRenderContainer;
	public Transform _hipWeaponRenderContainer;
	public Transform _hipWeaponPos_skinny;
	public Transform _hipWeaponPos_medium;
	public Transform _hipWeaponPos_fat;
	public Transform _rightHandWeaponRenderContainer;
	public Transform _leftHandWeaponRenderContainer;
	[Space]
	public MeshRenderer[] _backWeaponRenders;
	public MeshRenderer[] _hipWeaponRenders;
	public MeshRenderer[] _rightHandWeaponRenders;
	public MeshRenderer[] _leftHandWeaponRenders;

	// Shield Display
	[Header("Shield Display")]
	public MeshRenderer _sheathedShieldRender;
	public MeshRenderer _unsheathedShieldRender;

	/// <summary>
	/// Awake runs before any Start, so the renderer arrays and _pRM are ready before Start uses
	/// them and before other components call the Apply methods.
	/// </summary>
	private void Awake()
	{
		_robeSkirtObjects = _robeSkirtObjectContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		_armCuffObjects = _armCuffObjectContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		_bootCuffObjects = _bootCuffObjectContainer.GetComponentsInChildren<SkinnedMeshRenderer>(true);

		// Weapons
		_backWeaponRenders 			= _backWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);
		_hipWeaponRenders 			= _hipWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);
		_rightHandWeaponRenders 	= _rightHandWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);
		_leftHandWeaponRenders 		= _leftHandWeaponRenderContainer.GetComponentsInChildren<MeshRenderer>(true);

		// Every weapon renderer object starts active, including ones that were inactive in the
		// hierarchy, and stays so until Remove_WeaponDisplay hides it.
		for (int i = 0; i < _backWeaponRenders.Length; i++) 	_backWeaponRenders[i].gameObject.SetActive(true);
		for (int i = 0; i < _hipWeaponRenders.Length; i++) 		_hipWeaponRenders[i].gameObject.SetActive(true);
		for (int i = 0; i < _rightHandWeaponRenders.Length; i++) _rightHandWeaponRenders[i].gameObject.SetActive(true);
		for (int i = 0; i < _leftHandWeaponRenders.Length; i++) _leftHandWeaponRenders[i].gameObject.SetActive(true);

		// Every other method dereferences _pRM, so a PlayerRaceModel must sit on the same
		// GameObject.
		_pRM = GetComponent<PlayerRaceModel>();
	}

	/// <summary>
	/// Hip placement reads _bottomWeight once here, so a later weight change does not move the hip
	/// container.
	/// </summary>
	private void Start()
	{
		Init_HipWeaponPositioning();
		Apply_WeaponMeshesToRenderModifier();
	}

    /// <summary>
    /// Per-frame refresh that keeps the armor overlay in step with body shape changes made
    /// elsewhere.
    /// </summary>
    private void Update()
    {
        Apply_EquipmentVisualDisplay();
    }

    private void Apply_EquipmentVisualDisplay()
    {
        // The boob overlay is shown or hidden to match the race model's own flag.
        _armorBoobMesh.enabled = _pRM._displayBoobs;

        // A zero-length CrossFade on layer 6 jumps straight to the state, so calling it every
        // frame holds the layer in Boob_Armor or Empty.
        if (_usingBoobLockArmor) _pRM._raceAnimator.CrossFade("Boob_Armor", 0f, 6);
        else _pRM._raceAnimator.CrossFade("Empty", 0f, 6);

        // Renderer.materials hands back this renderer's own material instances, so setting the
        // tint on an element changes what is drawn without assigning the array back.
        if (_cullUpperLegs) {
            var baseMaterials = _pRM._baseBodyMesh.materials;
            var armorMaterials = _armorBodyMesh.materials;

            baseMaterials[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.clear);
            armorMaterials[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.clear);
        }

        // Character-creation previews stop here, after the tint and boob layer are updated, so
        // they get no buffering check and no overlay blend-shape copying.
        if (_pRM._isCharacterCreationDisplay) return;

        // Remove the weapon display if player is buffering
        if (GetComponentInParent<Player>())
        {
            Player player = GetComponentInParent<Player>();
            // While buffering, all weapon renderers except the current weapon type's are hidden
            // every frame through Remove_WeaponDisplay.
            if (player._bufferingStatus) Remove_WeaponDisplay();
        }

        // Apply Body Morphing Via Mesh Blend Shapes
        // Armor weight shape keys being applied
        _armorArmMesh.SetBlendShapeWeight(0, _pRM._armWeight);
        _armorBodyMesh.SetBlendShapeWeight(0, _pRM._bellyWeight);
        _armorBodyMesh.SetBlendShapeWeight(1, _pRM._bottomWeight);
        _armorBodyMesh.SetBlendShapeWeight(2, _pRM._torsoWeight);
        _armorBodyMesh.SetBlendShapeWeight(3, _pRM._muzzleWeight);

        // Boob size shape key being applied
        _armorBoobMesh.SetBlendShapeWeight(0, _pRM._boobWeight);

        // These two don't need to be on two lines, but are kept consistent with the other bone shape key weight updates.
        _robeSkirtObjects[_currentRobeMeshObjectIndex].SetBlendShapeWeight(0, _pRM._bottomWeight);
        _robeSkirtObjects[_currentRobeMeshObjectIndex].SetBlendShapeWeight(1, _pRM._bellyWeight);

        // The cuff arrays may be empty, unlike the skirt array, so these writes are guarded.
        if (_armCuffObjects.Length != 0)
        {
            _armCuffObjects[_currentArmCuffObjectIndex].SetBlendShapeWeight(0, _pRM._armWeight);
        }

        if (_bootCuffObjects.Length != 0)
        {
            _bootCuffObjects[_currentBootCuffObjectIndex].SetBlendShapeWeight(0, _pRM._bottomWeight);
        }
    }

    /// <summary>
    /// Selects a branch by exact runtime type, so a subclass of ScriptableHelm,
    /// ScriptableChestpiece or ScriptableLeggings matches no branch and only the refresh calls at
    /// the end run. Every branch writes straight into material instances, then RenderModify and the
    /// race model are refreshed.
    /// </summary>
    public void Apply_ArmorDisplay(ScriptableArmor _scriptArmor)
    {
        ScriptablePlayerRace _sPR = _pRM._scriptablePlayerRace;

        // The four dye lookups happen for every armor slot, so a bad index for any slot fails even
        // when a different slot is applied.
        _helmDye = GameManager._current._statLogics._armorDyes[_helmDyeIndex];
        _chestDye = GameManager._current._statLogics._armorDyes[_chestDyeIndex];
        _legsDye = GameManager._current._statLogics._armorDyes[_legsDyeIndex];
        _capeDye = GameManager._current._statLogics._armorDyes[_capeDyeIndex];

        // Renderer material instances; the body, feet and boob arrays are never assigned back,
        // which works because their elements are the renderer's own instances.
        var armorBodyMaterials = _armorBodyMesh.materials;
        var armorFeetMaterials = _armorFeetMesh.materials;
        var armorBoobMaterials = _armorBoobMesh.materials;

        // Set dye color levels
        float hue;
        float sat;
        float bright;
        float contrast;

        // Colour precedence: a dyeable chestpiece with _chestDye set uses that dye, a dyeable one
        // without it uses the default dye, and non-dyeable armor uses its own _colorAdjustParams
        // and ignores any slot dye. The helm and legs branches follow the same pattern with their
        // own dyes.
        if (_scriptArmor._canDyeArmor)
        {
            hue = GameManager._current._statLogics._defaultArmorDye._dyeParams._hue;
            sat = GameManager._current._statLogics._defaultArmorDye._dyeParams._saturation;
            bright = GameManager._current._statLogics._defaultArmorDye._dyeParams._brightness;
            contrast = GameManager._current._statLogics._defaultArmorDye._dyeParams._contrast;
        }
        else
        {
            hue = _scriptArmor._colorAdjustParams._hue;
            sat = _scriptArmor._colorAdjustParams._saturation;
            bright = _scriptArmor._colorAdjustParams._brightness;
            contrast = _scriptArmor._colorAdjustParams._contrast;
        }

        // HELM DISPLAY
        if (_scriptArmor.GetType() == typeof(ScriptableHelm))
        {
            // The helm index addresses _displayArray directly, with no minus-one offset, unlike
            // the skirt, cuff and boot cuff indices.
            ScriptableHelm sH = (ScriptableHelm)_scriptArmor;

            if (_scriptArmor._canDyeArmor && _helmDye)
            {
                hue = _helmDye._dyeParams._hue;
                sat = _helmDye._dyeParams._saturation;
                bright = _helmDye._dyeParams._brightness;
                contrast = _helmDye._dyeParams._contrast;
            }

            // Every helm is hidden first, so exactly one helm object is active after the next
            // line.
            foreach (GameObject helm in _helms._displayArray)
                helm.SetActive(false);

            _helms._displayArray[sH._helmIndex].SetActive(true);

            // If hair style display array exists
            if (_pRM._hairStyles.Length != 0)
            {
                // (un)set helm hair false
                _pRM._useHelmHair = sH._useHelmHairDisplay;

                // Display the helm's hairstyle, and hide the default hair display.
                if (sH._useHelmHairDisplay)
                {
                    // Disable default hair
                    _pRM._hairStyles[_pRM._SetHairIndex].gameObject.SetActive(false);

                    // Enable helm hair
                    _pRM._helmHair.SetActive(true);
                }

                // Hide default hair display if helm specifies it, or vice-versa.
                // This is done irrespective of whether the helm hair mesh is being used,
                // which is also designed that way.
                _pRM._hairStyleDisplayContainer.gameObject.SetActive(!sH._hideHair);
            }

            // Takes effect through the Apply_CharacterDisplay call at the end of this method.
            _pRM._hideEars = sH._hideEars;

            // Only colour values are written to the helm; its texture is whatever its own material
            // already holds. Accessing .material gives this renderer its own instance, so other
            // helms are not tinted.
            MeshRenderer mR = _helms._displayArray[sH._helmIndex].GetComponent<MeshRenderer>();

            mR.material.SetFloat(_HUE, hue);
            mR.material.SetFloat(_BRIGHTNESS, bright);
            mR.material.SetFloat(_CONTRAST, contrast);
            mR.material.SetFloat(_SATURATION, sat);
        }

        if (_scriptArmor.GetType() == typeof(ScriptableChestpiece))
        {
            // The chestpiece branch paints the torso, boob, optional arms, skirt, cuff and upper
            // legs with one set of colour values, and toggles the collar, shoulder pads and jiggle
            // bones.
            ScriptableChestpiece sCP = (ScriptableChestpiece)_scriptArmor;

            if (_scriptArmor._canDyeArmor && _chestDye)
            {
                hue = _chestDye._dyeParams._hue;
                sat = _chestDye._dyeParams._saturation;
                bright = _chestDye._dyeParams._brightness;
                contrast = _chestDye._dyeParams._contrast;
            }

            // Check if we're using armor that locks boob display for displaying its texture
            _usingBoobLockArmor = sCP._lockBoobs;

            // Check if jiggle bones are to be disabled
            _jiggleLockArmor = sCP._disableJiggleBoobBones;
            // The race model must provide at least two dynamic bone components.
            if (sCP._disableJiggleBoobBones)
            {
                _pRM._boobDynamicBones[0].enabled = false;
                _pRM._boobDynamicBones[1].enabled = false;
            }
            else
            {
                _pRM._boobDynamicBones[0].enabled = true;
                _pRM._boobDynamicBones[1].enabled = true;
            }

            // Torso
            armorBodyMaterials[_sPR._bodyMaterialIndex].mainTexture = _scriptArmor._armorTexture;
            // The torso slot is found through the race's _bodyMaterialIndex, so each race asset
            // must match its body mesh's material order.
            armorBodyMaterials[_sPR._bodyMaterialIndex].SetFloat(_HUE, hue);
            armorBodyMaterials[_sPR._bodyMaterialIndex].SetFloat(_SATURATION, sat);
            armorBodyMaterials[_sPR._bodyMaterialIndex].SetFloat(_BRIGHTNESS, bright);
            armorBodyMaterials[_sPR._bodyMaterialIndex].SetFloat(_CONTRAST, contrast);

            // Boob
            armorBoobMaterials[0].mainTexture = _scriptArmor._armorTexture;
            // The boob overlay uses the same texture and colour values as the torso.
            armorBoobMaterials[0].SetFloat(_HUE, hue);
            armorBoobMaterials[0].SetFloat(_SATURATION, sat);
            armorBoobMaterials[0].SetFloat(_BRIGHTNESS, bright);
            armorBoobMaterials[0].SetFloat(_CONTRAST, contrast);

            // Arms
            if (sCP._textureArms && !_preventArmTexturing)
            {
                // Unlike the body, the arm array is assigned back after editing.
                var arms = _armorArmMesh.materials;
                for (int i = 0; i < arms.Length; i++)
                {
                    arms[i].mainTexture = _scriptArmor._armorTexture;
                    arms[i].SetFloat(_HUE, hue);
                    arms[i].SetFloat(_SATURATION, sat);
                    arms[i].SetFloat(_BRIGHTNESS, bright);
                    arms[i].SetFloat(_CONTRAST, contrast);
                }
                _armorArmMesh.materials = arms;
            }

            // Neck collar
            if (sCP._neckCollarMesh != null)
            {
                // The collar object is enabled before its mesh is swapped.
                _neckCollarMesh.gameObject.SetActive(true);
                _neckCollarMesh.mesh = sCP._neckCollarMesh;
            }
            else
            {
                _neckCollarMesh.gameObject.SetActive(false);
            }

            // Robe skirt
            if (sCP._robeSkirtIndex > 0)
            {
                // A one-based index where 0 means no skirt; for example, _robeSkirtIndex 2 shows
                // _robeSkirtObjects[1], and Update then shapes that entry.
                _currentRobeMeshObjectIndex = sCP._robeSkirtIndex - 1;
                _robeSkirtObjects[_currentRobeMeshObjectIndex].gameObject.SetActive(true);
            
                // A dedicated skirt texture wins; otherwise the skirt shares the chest armor
                // texture.
                if (sCP._robeSkirtTexture)
                {
                    _robeSkirtObjects[_currentRobeMeshObjectIndex].material.mainTexture = sCP._robeSkirtTexture;
                }
                else
                {
                    _robeSkirtObjects[_currentRobeMeshObjectIndex].material.mainTexture = _scriptArmor._armorTexture;
                }

                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_HUE, hue);
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_SATURATION, sat);
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_BRIGHTNESS, bright);
                _robeSkirtObjects[_currentRobeMeshObjectIndex].material.SetFloat(_CONTRAST, contrast);

                // Upper legs
                _cullUpperLegs = sCP._cullUpperLegs;
                // _cullUpperLegs is only written inside this skirt branch, so a skirtless
                // chestpiece leaves the previous value in place. When culling, the upper-leg
                // material is left alone because Update makes it clear.
                if (!_cullUpperLegs)
                {
                    if (sCP._legOverrideTexture)
                    {
                        armorBodyMaterials[_sPR._upperLegMaterialIndex].mainTexture = sCP._legOverrideTexture;
                    }
                    else
                    {
                        armorBodyMaterials[_sPR._upperLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                    }
                
                    armorBodyMaterials[_sPR._upperLegMaterialIndex].SetFloat(_HUE, hue);
                    armorBodyMaterials[_sPR._upperLegMaterialIndex].SetFloat(_SATURATION, sat);
                    armorBodyMaterials[_sPR._upperLegMaterialIndex].SetFloat(_BRIGHTNESS, bright);
                    armorBodyMaterials[_sPR._upperLegMaterialIndex].SetFloat(_CONTRAST, contrast);
                }
            }
            else
            {
                // With no skirt, every skirt object is hidden, which lets the leggings' upper-leg
                // check below see no active skirt.
                for (int i = 0; i < _robeSkirtObjects.Length; i++)
                    _robeSkirtObjects[i].gameObject.SetActive(false);
            }

            // Armcuff
            if (sCP._armCuffIndex > 0)
            {
                // One-based like the skirt index: _armCuffIndex 1 shows _armCuffObjects[0]. Cuffs
                // always use the chest armor texture.
                _currentArmCuffObjectIndex = sCP._armCuffIndex - 1;
                _armCuffObjects[_currentArmCuffObjectIndex].gameObject.SetActive(true);

                _armCuffObjects[_currentArmCuffObjectIndex].material.mainTexture = _scriptArmor._armorTexture;
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_HUE, hue);
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_SATURATION, sat);
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_BRIGHTNESS, bright);
                _armCuffObjects[_currentArmCuffObjectIndex].material.SetFloat(_CONTRAST, contrast);
            }
            else
            {
                for (int i = 0; i < _armCuffObjects.Length; i++)
                    _armCuffObjects[i].gameObject.SetActive(false);
            }

            // Shoulderpad display type
            switch (sCP._shoulderPadDisplayType)
            {
                // None hides both pads, Both shows both, Left shows only element 0 and Right only
                // element 1.
                case ScriptableChestpiece.ShoulderPadDisplayType.None:
                    _shoulderPadRenders[0].gameObject.SetActive(false);
                    _shoulderPadRenders[1].gameObject.SetActive(false);
                    break;
                case ScriptableChestpiece.ShoulderPadDisplayType.Both:
                    _shoulderPadRenders[0].gameObject.SetActive(true);
                    _shoulderPadRenders[1].gameObject.SetActive(true);
                    break;
                case ScriptableChestpiece.ShoulderPadDisplayType.Left:
                    _shoulderPadRenders[0].gameObject.SetActive(true);
                    _shoulderPadRenders[1].gameObject.SetActive(false);
                    break;
                case ScriptableChestpiece.ShoulderPadDisplayType.Right:
                    _shoulderPadRenders[0].gameObject.SetActive(false);
                    _shoulderPadRenders[1].gameObject.SetActive(true);
                    break;
            }

            // Shoulderpad
            if (sCP._shoulderpadMesh)
            {
                // Both pads share one mesh and texture. A chestpiece without a pad mesh keeps the
                // previous mesh and texture, while visibility still follows the display type
                // above.
                _shoulderPadRenders[0].mesh = sCP._shoulderpadMesh;
                _shoulderPadRenders[1].mesh = sCP._shoulderpadMesh;
                _shoulderPadRenders[0].GetComponent<MeshRenderer>().material.mainTexture = sCP._shoulderpadTexture;
                _shoulderPadRenders[1].GetComponent<MeshRenderer>().material.mainTexture = sCP._shoulderpadTexture;
            }
        }

        // LEGGING AND BOOTS DISPLAY
        if (_scriptArmor.GetType() == typeof(ScriptableLeggings))
        {
            // The cached leggings let Remove_ChestPieceDisplay repaint the legs after a chestpiece
            // is removed.
            ScriptableLeggings sL = (ScriptableLeggings)_scriptArmor;
            _cachedLegs = _scriptArmor;

            if (_scriptArmor._canDyeArmor && _legsDye)
            {
                hue = _legsDye._dyeParams._hue;
                sat = _legsDye._dyeParams._saturation;
                bright = _legsDye._dyeParams._brightness;
                contrast = _legsDye._dyeParams._contrast;
            }

            // Lower leg textures with legging armor overlay
            if (!sL._textureUpperLegOnly)
            {
                // Leggings marked upper-leg-only leave the lower-leg material as it was.
                armorBodyMaterials[_sPR._lowerLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                armorBodyMaterials[_sPR._lowerLegMaterialIndex].SetFloat(_HUE, hue);
                armorBodyMaterials[_sPR._lowerLegMaterialIndex].SetFloat(_SATURATION, sat);
                armorBodyMaterials[_sPR._lowerLegMaterialIndex].SetFloat(_BRIGHTNESS, bright);
                armorBodyMaterials[_sPR._lowerLegMaterialIndex].SetFloat(_CONTRAST, contrast);
            }

            // Upper leg textures if no chestpiece overrides upper leg display
            for (int i = 0; i < _robeSkirtObjects.Length; i++)
            {
                // The upper legs are painted only if no skirt object is active, since a skirt owns
                // that material. Any active skirt breaks out at once; otherwise the loop skips
                // ahead until the last index and paints there. With three skirts all hidden, i=0
                // and i=1 continue and i=2 paints. An empty skirt array paints nothing.
                if (_robeSkirtObjects[i].gameObject.activeInHierarchy) break;
                if (i < (_robeSkirtObjects.Length - 1)) continue;

                armorBodyMaterials[_sPR._upperLegMaterialIndex].mainTexture = _scriptArmor._armorTexture;
                armorBodyMaterials[_sPR._upperLegMaterialIndex].SetFloat(_HUE, hue);
                armorBodyMaterials[_sPR._upperLegMaterialIndex].SetFloat(_SATURATION, sat);
                armorBodyMaterials[_sPR._upperLegMaterialIndex].SetFloat(_BRIGHTNESS, bright);
                armorBodyMaterials[_sPR._upperLegMaterialIndex].SetFloat(_CONTRAST, contrast);
                break;
            }

            // Bootcuff
            if (sL._bootCuffIndex > 0)
            {
                // The boot cuff index is the index within the equip display array, minus 1
                // because the first index in the equip display array (0) is the null item
                _currentBootCuffObjectIndex = sL._bootCuffIndex - 1;

                // The boot cuff uses the leggings texture and colour values, like the other leg
                // slots.
                _bootCuffObjects[_currentBootCuffObjectIndex].gameObject.SetActive(true);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.mainTexture = _scriptArmor._armorTexture;
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_HUE, hue);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_SATURATION, sat);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_BRIGHTNESS, bright);
                _bootCuffObjects[_currentBootCuffObjectIndex].material.SetFloat(_CONTRAST, contrast);
            }
            else
            {
                // Leggings with no cuff hide every boot cuff object.
                for (int i = 0; i < _bootCuffObjects.Length; i++)
                    _bootCuffObjects[i].gameObject.SetActive(false);
            }

            // Feet
            if (sL._textureFeet)
            {
                // Feet are painted only when the leggings ask for it; otherwise the feet material
                // keeps whatever it had.
                armorFeetMaterials[0].mainTexture = _scriptArmor._armorTexture;
                armorFeetMaterials[0].SetFloat(_HUE, hue);
                armorFeetMaterials[0].SetFloat(_SATURATION, sat);
                armorFeetMaterials[0].SetFloat(_BRIGHTNESS, bright);
                armorFeetMaterials[0].SetFloat(_CONTRAST, contrast);
            }
        }

        // RenderModify is taken from this GameObject here, while weapon registration looks it up
        // in the parents. The race model refresh then applies hair and ear flags set above.
        GetComponent<RenderModify>().FindRenders();
        _pRM.Apply_CharacterDisplay();
    }

    /// <summary>
    /// Uses the same exact-type matching as Apply_ArmorDisplay, so other ScriptableArmor types
    /// remove nothing.
    /// </summary>
    public void Remove_ArmorDisplay(ScriptableArmor _scriptArmor)
    {
        if (_scriptArmor.GetType() == typeof(ScriptableHelm))
        {
            Remove_HelmDisplay();
        }

        if (_scriptArmor.GetType() == typeof(ScriptableChestpiece))
        {
            Remove_ChestPieceDisplay();
        }

        if (_scriptArmor.GetType() == typeof(ScriptableLeggings))
        {
            Remove_LeggingsDisplay();
        }
    }

    /// <summary>
    /// Clears the helm's hair and ear flags, then refreshes the race model so it redraws hair and
    /// ears without them.
    /// </summary>
    public void Remove_HelmDisplay()
    {
        foreach (GameObject helm in _helms._displayArray)
            helm.SetActive(false);

        _pRM._useHelmHair = false;
        _pRM._hideEars = false;
        _pRM.Apply_CharacterDisplay();
    }

    /// <summary>
    /// Resets every slot a chestpiece can touch, then repaints the legs. The skirts are hidden
    /// before the cached leggings are reapplied, so the leggings' skirt check finds none active and
    /// repaints the upper legs.
    /// </summary>
    public void Remove_ChestPieceDisplay()
    {
        var armorBodyMaterials = _armorBodyMesh.materials;
        var armorBoobMaterials = _armorBoobMesh.materials;
        var armorArmMaterials = _armorArmMesh.materials;

        ScriptablePlayerRace _sPR = _pRM._scriptablePlayerRace;

        armorBodyMaterials[_sPR._bodyMaterialIndex].mainTexture = _clearTexture;
        armorBoobMaterials[0].mainTexture = _clearTexture;
        
        // Arms left untouched while applying are also left untouched here, and the edited array is
        // assigned back as in the apply branch.
        if (!_preventArmTexturing)
        {
            for (int i = 0; i < armorArmMaterials.Length; i++)
                armorArmMaterials[i].mainTexture = _clearTexture;

            _armorArmMesh.materials = armorArmMaterials;
        }

        for (int i = 0; i < _robeSkirtObjects.Length; i++)
            _robeSkirtObjects[i].gameObject.SetActive(false);

        for (int i = 0; i < _armCuffObjects.Length; i++)
            _armCuffObjects[i].gameObject.SetActive(false);

        // Turning the flag off stops Update from re-clearing the tint, and white restores the
        // upper legs on both meshes.
        _cullUpperLegs = false;
        var baseMaterials = _pRM._baseBodyMesh.materials;
        var armorMaterials = _armorBodyMesh.materials;
        baseMaterials[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.white);
        armorMaterials[_pRM._scriptablePlayerRace._upperLegMaterialIndex].SetColor(_TINT, Color.white);

        _neckCollarMesh.gameObject.SetActive(false);
        _shoulderPadRenders[0].gameObject.SetActive(false);
        _shoulderPadRenders[1].gameObject.SetActive(false);

        // With leggings cached, the full Apply_ArmorDisplay path runs again, including the
        // renderer and race model refresh. Without them, both leg slots are cleared and no refresh
        // call is made.
        if (_cachedLegs)
        {
            Apply_ArmorDisplay(_cachedLegs);
        }
        else
        {
            armorBodyMaterials[_sPR._lowerLegMaterialIndex].mainTexture = _clearTexture;
            armorBodyMaterials[_sPR._upperLegMaterialIndex].mainTexture = _clearTexture;
        }

        // Restores the Empty state on boob layer 6 from the next Update and re-enables both jiggle
        // bones.
        _usingBoobLockArmor = false;
        _pRM._boobDynamicBones[0].enabled = true;
        _pRM._boobDynamicBones[1].enabled = true;
    }
    /// <summary>
    /// Clears the leggings slots. Unlike Apply_ArmorDisplay, this ends without a RenderModify or
    /// race model refresh.
    /// </summary>
    public void Remove_LeggingsDisplay()
    {
        var armorBodyMaterials = _armorBodyMesh.materials;
        var armorFeetMaterials = _armorFeetMesh.materials;

        ScriptablePlayerRace _sPR = _pRM._scriptablePlayerRace;

        armorBodyMaterials[_sPR._lowerLegMaterialIndex].mainTexture = _clearTexture;

        // The same walk as in Apply_ArmorDisplay: the upper-leg slot is cleared only when no skirt
        // is active, so a chestpiece's skirt leg texture survives.
        for (int i = 0; i < _robeSkirtObjects.Length; i++)
        {
            if (_robeSkirtObjects[i].gameObject.activeInHierarchy) break;
            if (i < (_robeSkirtObjects.Length - 1)) continue;

            armorBodyMaterials[_sPR._upperLegMaterialIndex].mainTexture = _clearTexture;
            break;
        }

        for (int i = 0; i < _bootCuffObjects.Length; i++)
            _bootCuffObjects[i].gameObject.SetActive(false);

        armorFeetMaterials[0].mainTexture = _clearTexture;

        // Clearing the cache stops a later chestpiece removal from bringing the removed leggings
        // back.
        _cachedLegs = null;
    }

    /// <summary>
    /// Adds every weapon renderer, active or not, plus both shield renderers to RenderModify's
    /// dynamic list. It is called from Start only, so the list gets these renderers once per
    /// instance.
    /// </summary>
    private void Apply_WeaponMeshesToRenderModifier()
    {
        // Get render modifier script from root player gameobject
        RenderModify renderModifier = GetComponentInParent<RenderModify>();

        // Add all renders to renderer array for RenderModify to apply shader
        foreach (MeshRenderer render in _rightHandWeaponRenders)        renderModifier._dynamicObjRenders.Add(render);
        foreach (MeshRenderer render in _leftHandWeaponRenders)         renderModifier._dynamicObjRenders.Add(render);
        foreach (MeshRenderer render in _backWeaponRenders)             renderModifier._dynamicObjRenders.Add(render);
        foreach (MeshRenderer render in _hipWeaponRenders)              renderModifier._dynamicObjRenders.Add(render);
        renderModifier._dynamicObjRenders.Add(_sheathedShieldRender);
        renderModifier._dynamicObjRenders.Add(_unsheathedShieldRender);
    }

    /// <summary>
    /// Thresholds on _bottomWeight: -20 or below uses the skinny spot, above -20 and below 90 the
    /// medium spot, and 90 or more the fat spot. For example, -20 is skinny, 0 and 89 are medium,
    /// and 90 is fat; the three tests never overlap.
    /// </summary>
    private void Init_HipWeaponPositioning()
    {
        if (_pRM._bottomWeight <= -20)
        {
            _hipWeaponRenderContainer.position = _hipWeaponPos_skinny.position;
        }

        if (_pRM._bottomWeight > -20 && _pRM._bottomWeight < 90)
        {
            _hipWeaponRenderContainer.position = _hipWeaponPos_medium.position;
        }

        if (_pRM._bottomWeight >= 90)
        {
            _hipWeaponRenderContainer.position = _hipWeaponPos_fat.position;
        }
    }

    /// <summary>
    /// A null weapon returns before anything changes. Otherwise the weapon type is stored, unused
    /// renderers are hidden, and one renderer is shown if the weapon has a mesh.
    /// </summary>
    public void Apply_WeaponDisplay(ScriptableWeapon _scriptWeapon)
    {
        if (!_scriptWeapon) return;

        _scriptWeaponType = _scriptWeapon.weaponType;

        // Remove_WeaponDisplay decides what stays visible from the parent PlayerCombat's current
        // weapon type, not from _scriptWeaponType set just above.
        Remove_WeaponDisplay();

        if (_scriptWeapon.weaponMesh)
        {
            Check_SheathedOrUnsheathed();
        }
        else
        {
            // Without a mesh nothing new is shown; only what Remove_WeaponDisplay left active
            // stays visible.
            Debug.LogError("Weapon Display Scriptable Weapon Object " + _scriptWeapon._itemName + " does not have a mesh.");
            
        }

        // Sheath state comes from a PlayerCombat among the parents, otherwise from the main
        // player's PlayerCombat. With neither, the weapon is shown unsheathed in hand, and a
        // sheath state other than Sheathed or Unsheathed shows nothing.
        void Check_SheathedOrUnsheathed()
        {
            MeshFilter _unsheathedFilter = null;
            Material _unsheathedMat = null;
            MeshFilter _sheathedFilter = null;
            Material _sheathedMat = null;

            if (GetComponentInParent<PlayerCombat>())
            {
                PlayerCombat playerCombat = GetComponentInParent<PlayerCombat>();
                
                if (playerCombat._currentSheathCondition == WeaponSheathCondition.Unsheathed)
                {
                    Apply_RightHandWeaponUnsheathedDisplay();
                }
                if (playerCombat._currentSheathCondition == WeaponSheathCondition.Sheathed)
                {
                    Apply_SheathedWeaponDisplay();
                }
            }
            else if (Player._mainPlayer)
            {
                PlayerCombat playerCombat = Player._mainPlayer.GetComponent<PlayerCombat>();
                switch (playerCombat._currentSheathCondition)
                {
                    case WeaponSheathCondition.Unsheathed:
                        Apply_RightHandWeaponUnsheathedDisplay();
                        break;
                    case WeaponSheathCondition.Sheathed:
                        Apply_SheathedWeaponDisplay();
                        break;
                }
            }
            else
            {
                Apply_RightHandWeaponUnsheathedDisplay();
            }

            // _rightHandWeapon picks the hand. The chosen renderer gets the weapon mesh, texture
            // and colour values, a MeleeWeaponTrail on it gets the weapon's trail colours, and
            // animator layer 2 jumps to the type's sheathe clip, or to an empty name when none is
            // set.
            void Apply_RightHandWeaponUnsheathedDisplay()
            {
                MeleeWeaponTrail trail;

                if (_scriptWeaponType._rightHandWeapon)
                {
                    _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].gameObject.SetActive(true);
                    
                    trail = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].GetComponent<MeleeWeaponTrail>();

                    _unsheathedFilter = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].GetComponent<MeshFilter>();
                    _unsheathedMat = _rightHandWeaponRenders[_scriptWeaponType._rightHandWeaponindex].material;
                }
                else
                {
                    _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].gameObject.SetActive(true);
                    
                    trail = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].GetComponent<MeleeWeaponTrail>();

                    _unsheathedFilter = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].GetComponent<MeshFilter>();
                    _unsheathedMat = _leftHandWeaponRenders[_scriptWeaponType._leftHandWeaponIndex].material;
                }

                if (trail)
                {
                    trail._colors = _scriptWeapon.trailColors;
                }

                _unsheathedFilter.mesh = _scriptWeapon.weaponMesh;
                _unsheathedMat.mainTexture = _scriptWeapon.weaponTexture;
                _unsheathedMat.SetFloat(_HUE, _scriptWeapon._textureColorAdjust._hue);
                _unsheathedMat.SetFloat(_BRIGHTNESS, _scriptWeapon._textureColorAdjust._brightness);
                _unsheathedMat.SetFloat(_CONTRAST, _scriptWeapon._textureColorAdjust._contrast);
                _unsheathedMat.SetFloat(_SATURATION, _scriptWeapon._textureColorAdjust._saturation);

                _pRM._raceAnimator.CrossFade(_scriptWeapon.weaponType._weaponTypeSheatheClipHandle ?? "", 0, 2);
            }

            // _heldOnHip picks the hip or back renderer, which receives the same mesh, texture and
            // colour values, and animator layer 2 jumps to Hold_None.
            void Apply_SheathedWeaponDisplay()
            {
                if (_scriptWeaponType._heldOnHip)
                {
                    _hipWeaponRenders[_scriptWeaponType._hipWeaponIndex].gameObject.SetActive(true);
                    _sheathedFilter = _hipWeaponRenders[_scriptWeaponType._hipWeaponIndex].GetComponent<MeshFilter>();
                    _sheathedMat = _hipWeaponRenders[_scriptWeaponType._hipWeaponIndex].material;
                }
                else
                {
                    _backWeaponRenders[_scriptWeaponType._backWeaponIndex].gameObject.SetActive(true);
                    _sheathedFilter = _backWeaponRenders[_scriptWeaponType._backWeaponIndex].GetComponent<MeshFilter>();
                    _sheathedMat = _backWeaponRenders[_scriptWeaponType._backWeaponIndex].material;
                }

                _sheathedFilter.mesh = _scriptWeapon.weaponMesh;
                _sheathedMat.mainTexture = _scriptWeapon.weaponTexture;
                _sheathedMat.SetFloat(_HUE, _scriptWeapon._textureColorAdjust._hue);
                _sheathedMat.SetFloat(_BRIGHTNESS, _scriptWeapon._textureColorAdjust._brightness);
                _sheathedMat.SetFloat(_CONTRAST, _scriptWeapon._textureColorAdjust._contrast);
                _sheathedMat.SetFloat(_SATURATION, _scriptWeapon._textureColorAdjust._saturation);

                _pRM._raceAnimator.CrossFade("Hold_None", 0, 2);
            }
        }
    }

    /// <summary>
    /// Hides every weapon renderer except the one matching the parent PlayerCombat's weapon type at
    /// its current carry spot. For example, a sheathed back weapon with _backWeaponIndex 3 keeps
    /// _backWeaponRenders[3] and hides all other back, hip and hand renderers.
    /// </summary>
    public void Remove_WeaponDisplay()
    {
        if (GetComponentInParent<PlayerCombat>())
        {
            PlayerCombat playerCombat = GetComponentInParent<PlayerCombat>();

            if (playerCombat._equippedWeapon && playerCombat._currentScriptableWeaponType)
            {
                if (playerCombat._currentSheathCondition == WeaponSheathCondition.Sheathed)
                {
                    if (!playerCombat._currentScriptableWeaponType._heldOnHip) {
                        // A sheathed weapon keeps its back or hip renderer, chosen by _heldOnHip,
                        // and the other carry spot is fully hidden.
                        for (int i = 0; i < _backWeaponRenders.Length; i++)
                            if (i != playerCombat._currentScriptableWeaponType._backWeaponIndex)
                                _backWeaponRenders[i].gameObject.SetActive(false);
                    } else
                    {
                        for (int i = 0; i < _backWeaponRenders.Length; i++)
                            _backWeaponRenders[i].gameObject.SetActive(false);
                    }

                    if (!playerCombat._currentScriptableWeaponType._heldOnHip) {
                        for (int i = 0; i < _hipWeaponRenders.Length; i++)
                            _hipWeaponRenders[i].gameObject.SetActive(false);
                    } else
                    {
                        for (int i = 0; i < _hipWeaponRenders.Length; i++)
                            if (i != playerCombat._currentScriptableWeaponType._hipWeaponIndex)
                                _hipWeaponRenders[i].gameObject.SetActive(false);
                    }

                    for (int i = 0; i < _rightHandWeaponRenders.Length; i++)
                        _rightHandWeaponRenders[i].gameObject.SetActive(false);

                    for (int i = 0; i < _leftHandWeaponRenders.Length; i++)
                        _leftHandWeaponRenders[i].gameObject.SetActive(false);
                }

                if (playerCombat._currentSheathCondition == WeaponSheathCondition.Unsheathed)
                {
                    // Unsheathed, only the renderer of the weapon's hand survives; the other hand
                    // and both sheathed spots are fully hidden.
                    if (playerCombat._currentScriptableWeaponType._rightHandWeapon)
                    {
                        for (int i = 0; i < _rightHandWeaponRenders.Length; i++)
                            if (i != playerCombat._currentScriptableWeaponType._rightHandWeaponindex)
                                _rightHandWeaponRenders[i].gameObject.SetActive(false);

                        for (int i = 0; i < _leftHandWeaponRenders.Length; i++)
                            _leftHandWeaponRenders[i].gameObject.SetActive(false);
                    }
                    else
                    {
                        for (int i = 0; i < _leftHandWeaponRenders.Length; i++)
                            if (i != playerCombat._currentScriptableWeaponType._leftHandWeaponIndex)
                                _leftHandWeaponRenders[i].gameObject.SetActive(false);

                        for (int i = 0; i < _rightHandWeaponRenders.Length; i++)
                            _rightHandWeaponRenders[i].gameObject.SetActive(false);
                    }

                    for (int i = 0; i < _backWeaponRenders.Length; i++)
                        _backWeaponRenders[i].gameObject.SetActive(false);

                    for (int i = 0; i < _hipWeaponRenders.Length; i++)
                        _hipWeaponRenders[i].gameObject.SetActive(false);
                }
            } else
            {
                // With no equipped weapon or weapon type, or no PlayerCombat among the parents,
                // every weapon renderer is hidden.
                Hide_All();
            }
        } else
        {
            Hide_All();
        }

        void Hide_All()
        {
            for (int i = 0; i < _rightHandWeaponRenders.Length; i++) _rightHandWeaponRenders[i].gameObject.SetActive(false);
            for (int i = 0; i < _leftHandWeaponRenders.Length; i++) _leftHandWeaponRenders[i].gameObject.SetActive(false);
            for (int i = 0; i < _backWeaponRenders.Length; i++)     _backWeaponRenders[i].gameObject.SetActive(false);
            for (int i = 0; i < _hipWeaponRenders.Length; i++)      _hipWeaponRenders[i].gameObject.SetActive(false);
        }
    }
}
