/*
 * Runs the character-creation screen. UI buttons and sliders call the public methods, which change
 * the selected race model, its equipment display and the slider values. Update redraws the race
 * header, icons and tabs every frame. While the main menu is in character creation, Update also
 * moves the camera, rerolls stats during a roll, clamps proportions and pushes every slider into
 * the model through Handle_CharacterCreationDisplay. SelectRace sets _currentRaceModel and _eD,
 * which most other methods dereference, so it has to run before them. CreateCharacter copies the
 * final state into the character file shared through ProfileDataManager, saves it and returns to
 * character select.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CharacterCreationManager : MonoBehaviour
{
    private static readonly int _HUE = Shader.PropertyToID("_Hue");
    private static readonly int _SATURATION = Shader.PropertyToID("_Saturation");
    private static readonly int _BRIGHTNESS = Shader.PropertyToID("_Brightness");
    private static readonly int _CONTRAST = Shader.PropertyToID("_Contrast");
    private static readonly int _TINT = Shader.PropertyToID("_ColorTint");

    /// <summary>
    /// Update lerps this manager's camera transform, and the manager also supplies the default
    /// camera position used outside the head tab.
    /// </summary>
    public CharacterSelectManager _charSelectManager;

    [Header("Character Creation Manager")]
    public ScriptablePlayerRace[] _scriptablePlayerRaces = new ScriptablePlayerRace[5];
    public PlayerRaceModel[] _raceDisplayModels = new PlayerRaceModel[5];

    /// <summary>
    /// Set by SelectRace and reassigned every frame in Handle_CharacterCreationDisplay; until one
    /// of them runs it is null, which is why SelectCustomizationTab checks it before touching gear.
    /// </summary>
    private PlayerRaceModel _currentRaceModel = null;
    /// <summary>
    /// Equipment display component of the current model, refetched together with _currentRaceModel;
    /// all gear, dye and armor blend shape changes go through it.
    /// </summary>
    private RaceModelEquipDisplay _eD = null;

    [SerializeField] private Button _createCharacterButton = null;
    [SerializeField] private Text _raceDescriptionHeader = null;
    [SerializeField] private Text _raceDescriptorField = null;
    /// <summary>
    /// Shared index into the race asset, model and icon arrays; SelectRace is the only method here
    /// that changes it.
    /// </summary>
    [SerializeField] private int _currentRaceSelected = 0;
    public ParticleSystem _characterRefreshEffect = null;
    public AudioSource _characterRefreshSound = null;

    [SerializeField] private InputField _characterNameInputField = null;

    [SerializeField] private Image[] _raceIcons = new Image[5];

    [Header("Customization Tabs")]
    [SerializeField] private MenuElement[] _customizationTabs = new MenuElement[4];
    [SerializeField] private int _currentCustomizationTab = 0;

    [Header("Color Customization")]
    [SerializeField] private Slider _hueSlider = null;
    [SerializeField] private Slider _brightnessSlider = null;
    [SerializeField] private Slider _contrastSlider = null;
    [SerializeField] private Slider _saturationSlider = null;
    [Space]
    [SerializeField] private Toggle _hairIsBodyColorToggle = null;
    [SerializeField] private Slider _hairHueSlider;
    [SerializeField] private Slider _hairBrightnessSlider;
    [SerializeField] private Slider _hairContrastSlider;
    [SerializeField] private Slider _hairSaturationSlider = null;
    [SerializeField] private Slider _miscHueSlider;
    [SerializeField] private Slider _miscBrightnessSlider;
    [SerializeField] private Slider _miscContrastSlider;
    [SerializeField] private Slider _miscSaturationSlider = null;

    [Space]
    [SerializeField] private Button[] _colorCategoryTabButtons = new Button[3];
    [SerializeField] private MenuElement[] _colorCategoryElements = new MenuElement[3];
    private int _selectedColorCategory = 0;


    [Header("Body Customization")]
    [SerializeField] private Slider _bodySlider_height = null;
    [SerializeField] private Slider _bodySlider_width = null;
    [SerializeField] private Slider _bodySlider_torsoWidth = null;
    [SerializeField] private Slider _bodySlider_armWidth = null;
    [SerializeField] private Slider _bodySlider_boobSize = null;
    [SerializeField] private Slider _bodySlider_bellySize = null;
    [SerializeField] private Slider _bodySlider_bottomWidth = null;
    [SerializeField] private Image _boobIcon = null;

    [Header("Head Customization")]
    [SerializeField] private Slider _headSlider_headWidth = null;
    [SerializeField] private Slider _headSlider_muzzle = null;
    /// <summary>
    /// Camera local position that Update eases toward while the head tab (1) is open.
    /// </summary>
    [SerializeField] private Vector3 _cameraHeadPosition = Vector3.zero;

    [Header("Audio")]
    [SerializeField] private Slider _voicePitchSlider = null;
    [SerializeField] private AudioSource _aSrcCharacterVoice = null;

    [Header("Trait Customization")]
    [SerializeField] private Text _strengthCounter = null;
    [SerializeField] private Text _mindCounter = null;
    [SerializeField] private Text _dexterityCounter = null;
    [SerializeField] private Text _vitalityCounter = null;
    [SerializeField] private Button _statRollButton = null;

    /// <summary>
    /// Starts empty and is refilled from GameManager at the start of every Apply_ArmorDyeValue
    /// call, so the dye index wrap only sees the real list length from the first dye change on.
    /// </summary>
    private ScriptableArmorDye[] _armorDyes = new ScriptableArmorDye[0];
    /// <summary>
    /// True during the 0.35 seconds between Roll_BaseStats and Stop_StatRoll; in that window Update
    /// rerolls every frame and both the roll and create buttons are disabled.
    /// </summary>
    private bool _isRollingStats = false;
    /// <summary>
    /// Four base values in the order strength, mind, dexterity, vitality, matching the counters in
    /// Update; CreateCharacter reads them by attribute index.
    /// </summary>
    private int[] _attributeBaseValues = new int[4];
    private int _setArmorDyeIndex = 0;
    /// <summary>
    /// Wraps around the dye list: below zero goes to the last index and past the end goes to 0.
    /// With 6 dyes, 5 + 1 gives 0 and 0 - 1 gives 5. The list must be non-empty for the result to
    /// be a valid index.
    /// </summary>
    public int _SetArmorDyeIndex
    {
        get
        {
            return _setArmorDyeIndex;
        }
        set
        {
            if (value < 0)
            {
                value = _armorDyes.Length - 1;
            }

            if (value >= _armorDyes.Length)
            {
                value = 0;
            }

            _setArmorDyeIndex = value;
        }
    }

    private int _setWeaponIndex = 0;
    /// <summary>
    /// Same wrap-around as the dye index, but over the current race's starting weapons, so
    /// _currentRaceModel must already be set when this is written.
    /// </summary>
    public int _SetWeaponIndex
    {
        get
        {
            return _setWeaponIndex;
        }
        set
        {
            if (value < 0)
            {
                value = _currentRaceModel._scriptablePlayerRace._startingWeapons.Length - 1;
            }

            if (value >= _currentRaceModel._scriptablePlayerRace._startingWeapons.Length)
            {
                value = 0;
            }

            _setWeaponIndex = value;
        }
    }

    private int _setChestpieceIndex = 0;
    /// <summary>
    /// Wraps over the current race's starting chestpieces in the same way as the weapon index.
    /// </summary>
    public int _SetChestpieceIndex
    {
        get
        {
            return _setChestpieceIndex;
        }
        set
        {
            if (value < 0)
            {
                value = _currentRaceModel._scriptablePlayerRace._startingChestpieces.Length - 1;
            }

            if (value >= _currentRaceModel._scriptablePlayerRace._startingChestpieces.Length)
            {
                value = 0;
            }

            _setChestpieceIndex = value;
        }
    }

    private int _setLeggingsIndex = 0;
    /// <summary>
    /// Wraps over the current race's starting leggings in the same way as the weapon index.
    /// </summary>
    public int _SetLeggingsIndex
    {
        get
        {
            return _setLeggingsIndex;
        }
        set
        {
            if (value < 0)
            {
                value = _currentRaceModel._scriptablePlayerRace._startingLeggings.Length - 1;
            }

            if (value >= _currentRaceModel._scriptablePlayerRace._startingLeggings.Length)
            {
                value = 0;
            }

            _setLeggingsIndex = value;
        }
    }

    // ======================
    //
    //  UPDATE
    //
    // ======================

    private void Update()
    {
        // Header, description, icons and tab visibility are refreshed before the menu-condition
        // check, so they stay in step with the selection even while another menu is shown.
        _raceDescriptionHeader.text = _scriptablePlayerRaces[_currentRaceSelected]._raceName;
        _raceDescriptorField.text = _scriptablePlayerRaces[_currentRaceSelected]._raceDescription;

        // All icons are greyed first and the selected one is then set to white, so only the
        // current race stands out.
        foreach (UnityEngine.UI.Image grayIcon in _raceIcons)
        {
            grayIcon.color = Color.grey;
        }

        _raceIcons[_currentRaceSelected].color = Color.white;

        // Same pattern as the icons: disable every tab, then enable only the current one.
        foreach (MenuElement menu in _customizationTabs)
        {
            menu.isEnabled = false;
        }

        _customizationTabs[_currentCustomizationTab].isEnabled = true;

        // Everything below, including the per-frame model refresh, runs only while the main menu
        // is in character creation.
        if (MainMenuManager._current._mainMenuCondition != MainMenuCondition.CharacterCreation)
        {
            return;
        }

        // Lerp with 8.5 * deltaTime moves the camera a share of the remaining distance each frame,
        // about 14% at 60 fps (8.5 / 60). The camera therefore eases in and slows as it nears the
        // target.
        if (_currentCustomizationTab == 1)
        {
            _charSelectManager._mainCamTransform.localPosition = Vector3.Lerp(_charSelectManager._mainCamTransform.localPosition,
                                                                            _cameraHeadPosition,
                                                                            8.5f * Time.deltaTime);
        }
        else
        {
            _charSelectManager._mainCamTransform.localPosition = Vector3.Lerp(_charSelectManager._mainCamTransform.localPosition,
                                                                             _charSelectManager._defaultCameraPosition,
                                                                             8.5f * Time.deltaTime);
        }

        if (_isRollingStats)
        {
            // While a roll is running each value is redrawn every frame; the int overload of
            // Random.Range excludes the upper bound, so values run from 1 to 5.
            for (int i = 0; i < _attributeBaseValues.Length; i++)
            {
                _attributeBaseValues[i] = Random.Range(1, 6);
            }
        }

        // With the limit setting on, belly is held to at most 35 and boob and bottom to at most 40
        // on every frame, whatever a preset or randomizer wrote.
        if (SettingsManager._current._limitProportionsToggle.isOn)
        {
            if (_bodySlider_bellySize.value > 35f)
            {
                _bodySlider_bellySize.value = 35f;
            }

            if (_bodySlider_boobSize.value > 40f)
            {
                _bodySlider_boobSize.value = 40f;
            }

            if (_bodySlider_bottomWidth.value > 40f)
            {
                _bodySlider_bottomWidth.value = 40f;
            }
        }

        // Roll_BaseStats pops the counters to 3.5 times their size. Each one shrinks back toward 1
        // at its own rate (4.5, 6.5, 11.5, 18.5), so vitality settles first and strength last.
        _strengthCounter.rectTransform.localScale = Vector2.Lerp(_strengthCounter.rectTransform.localScale,
                                                                 Vector2.one,
                                                                 4.5f * Time.deltaTime);
        _mindCounter.rectTransform.localScale = Vector2.Lerp(_mindCounter.rectTransform.localScale,
                                                            Vector2.one,
                                                            6.5f * Time.deltaTime);
        _dexterityCounter.rectTransform.localScale = Vector2.Lerp(_dexterityCounter.rectTransform.localScale,
                                                                  Vector2.one,
                                                                  11.5f * Time.deltaTime);
        _vitalityCounter.rectTransform.localScale = Vector2.Lerp(_vitalityCounter.rectTransform.localScale,
                                                                 Vector2.one,
                                                                 18.5f * Time.deltaTime);

        _strengthCounter.text = string.Format("{0}", _attributeBaseValues[0]);
        _mindCounter.text = string.Format("{0}", _attributeBaseValues[1]);
        _dexterityCounter.text = string.Format("{0}", _attributeBaseValues[2]);
        _vitalityCounter.text = string.Format("{0}", _attributeBaseValues[3]);

        // Creating also needs a name that is not empty or whitespace, and no roll in progress.
        _statRollButton.interactable = !_isRollingStats;
        _createCharacterButton.interactable = !string.IsNullOrWhiteSpace(_characterNameInputField.text) && !_isRollingStats;

        // Runs last so the model shows this frame's clamped slider values.
        Handle_CharacterCreationDisplay();
    }

    // ======================
    //
    //  METHODS
    //
    // ======================

    public void ClearCharacterNameInputField()
    {
        _characterNameInputField.text = string.Empty;
    }

    /// <summary>
    /// Picks a random default name from the selected race; the int Random.Range excludes the upper
    /// bound, so every index from 0 to Length - 1 can come up.
    /// </summary>
    public void RandomizeCharacterName()
    {
        ScriptablePlayerRace race = _scriptablePlayerRaces[_currentRaceSelected];
        _characterNameInputField.text = race._raceDefaultNames[Random.Range(0, race._raceDefaultNames.Length)];
    }

    /// <summary>
    /// Switches to race _i and resets the model to a fresh random look. _currentRaceModel and _eD
    /// are assigned before the default and randomize calls that write through them. The old gear
    /// display is cleared before the equipment indices are reset.
    /// </summary>
    public void SelectRace(int _i)
    {
        _currentRaceSelected = _i;

        // Every model is hidden and then only the chosen one is shown.
        foreach (PlayerRaceModel prm in _raceDisplayModels)
        {
            prm.gameObject.SetActive(false);
        }

        _raceDisplayModels[_currentRaceSelected].gameObject.SetActive(true);

        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        _eD = _currentRaceModel.GetComponent<RaceModelEquipDisplay>();
        _eD.Remove_HelmDisplay();
        _eD.Remove_ChestPieceDisplay();
        _eD.Remove_LeggingsDisplay();
        _eD.Remove_WeaponDisplay();

        // Every dye slot goes back to the first dye, including the cape.
        _eD._helmDyeIndex = 0;
        _eD._chestDyeIndex = 0;
        _eD._legsDyeIndex = 0;
        _eD._capeDyeIndex = 0;

        _currentRaceModel.Reset_Expression();

        // Body and color are reset to fixed values first, then face, hair, ears, misc, voice and
        // stats are randomized.
        DefaultAll();
        Randomize_HeadSettings();
        Roll_BaseStats();

        // Random.Range(0, 2) gives 0 or 1, an even choice between the two body presets. The chosen
        // preset overwrites several of the body sliders just defaulted.
        int rand_Male_Female = Random.Range(0, 2);
        if (rand_Male_Female == 0)
        {
            SelectBodyPreset_Female();
        }
        else
        {
            SelectBodyPreset_Male();
        }

        // Written to the backing fields, bypassing the wrap setters; 0 is the first entry of each
        // list.
        _setArmorDyeIndex = 0;
        _setChestpieceIndex = 0;
        _setLeggingsIndex = 0;
        _setWeaponIndex = 0;

        // Tab 0 is not the equipment tab, so this call also strips the displayed gear and returns
        // the hold animation to Hold_None.
        SelectCustomizationTab(0);

        _characterRefreshEffect.Play();
        // Stopping before Play restarts the sound from its start when races are switched in quick
        // succession.
        _characterRefreshSound.Stop();
        _characterRefreshSound.Play();
    }

    /// <summary>
    /// Randomizes color, head, body and stats but leaves race, equipment and dyes as they are.
    /// </summary>
    public void RandomizeAll()
    {
        Randomize_ColorSliders();
        Randomize_HeadSettings();
        Randomize_BodySliders();
        Roll_BaseStats();
    }

    /// <summary>
    /// Starts a 0.35 second stat roll, and a call during a running roll is ignored. The numbers
    /// themselves come from Update's per-frame rerolls. The values drawn on the last frame before
    /// Stop_StatRoll runs are kept.
    /// </summary>
    public void Roll_BaseStats()
    {
        if (_isRollingStats)
        {
            return;
        }

        _isRollingStats = true;

        _strengthCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _mindCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _dexterityCounter.rectTransform.localScale = Vector2.one * 3.5f;
        _vitalityCounter.rectTransform.localScale = Vector2.one * 3.5f;

        // Invoke by method name schedules Stop_StatRoll on this component after 0.35 seconds.
        Invoke("Stop_StatRoll", 0.35f);

    }

    /// <summary>
    /// Ends the roll and applies one rule to the result: if all four values came up 5, the maximum,
    /// all four are set to 1. Any other result, such as 5, 5, 5, 4, is kept.
    /// </summary>
    private void Stop_StatRoll()
    {
        _isRollingStats = false;

        if (_attributeBaseValues[0] == 5 && _attributeBaseValues[1] == 5 && _attributeBaseValues[2] == 5 && _attributeBaseValues[3] == 5)
        {
            for (int i = 0; i < _attributeBaseValues.Length; i++)
            {
                _attributeBaseValues[i] = 1;
            }
        }
    }

    /// <summary>
    /// Resets body and color sliders only; head settings, stats and equipment are not touched.
    /// </summary>
    public void DefaultAll()
    {
        DefaultBodySliders();
        DefaultColorSliders();
    }

    /// <summary>
    /// Records the tab for Update. On the equipment tab (3) it reapplies the current gear with a
    /// step of 0, which keeps the indices and just shows the selection. On any other tab it removes
    /// chest, leggings and weapon and cross-fades animator layer 2 to Hold_None over 0.1.
    /// </summary>
    public void SelectCustomizationTab(int _i)
    {
        _currentCustomizationTab = _i;

        if (_currentRaceModel == null)
        {
            return;
        }

        if (_i == 3)
        {
            Apply_ChestpieceValue(0);
            Apply_LeggingsValue(0);
            Apply_WeaponValue(0);
        }
        else
        {
            _currentRaceModel._raceAnimator.CrossFade("Hold_None", 0.1f, 2);
            _eD.Remove_ChestPieceDisplay();
            _eD.Remove_LeggingsDisplay();
            _eD.Remove_WeaponDisplay();
        }
    }

    /// <summary>
    /// Sets arm, torso and height to their slider maxima and bottom and boob to their minima, and
    /// hides boobs in the shared appearance profile; width and belly keep their current values.
    /// </summary>
    public void SelectBodyPreset_Male()
    {
        ProfileDataManager pDM = ProfileDataManager._current;
        PlayerAppearance_Profile pAP = pDM._characterFile._appearanceProfile;

        _bodySlider_armWidth.value = _bodySlider_armWidth.maxValue;
        _bodySlider_torsoWidth.value = _bodySlider_torsoWidth.maxValue;
        _bodySlider_bottomWidth.value = _bodySlider_bottomWidth.minValue;
        _bodySlider_boobSize.value = _bodySlider_boobSize.minValue;
        _bodySlider_height.value = _bodySlider_height.maxValue;

        pAP._displayBoobs = false;
    }

    /// <summary>
    /// Uses fixed values rather than slider limits (arms and torso 0, bottom 35.5, boob 12, height
    /// 1) and shows boobs; width and belly keep their current values.
    /// </summary>
    public void SelectBodyPreset_Female()
    {
        ProfileDataManager pDM = ProfileDataManager._current;
        PlayerAppearance_Profile pAP = pDM._characterFile._appearanceProfile;

        _bodySlider_armWidth.value = 0f;
        _bodySlider_torsoWidth.value = 0f;
        _bodySlider_bottomWidth.value = 35.5f;
        _bodySlider_boobSize.value = 12f;
        _bodySlider_height.value = 1f;

        pAP._displayBoobs = true;
    }

    /// <summary>
    /// Shows only the chosen color panel and makes that tab's button non-interactable, which marks
    /// it as the active one. The loop covers exactly three tabs and panels, so _value must be 0 to
    /// 2.
    /// </summary>
    public void Select_ColorCategory(int _value)
    {
        for (int i = 0; i < 3; i++)
        {
            _colorCategoryTabButtons[i].interactable = true;

            _colorCategoryElements[i].isEnabled = false;
        }

        _colorCategoryTabButtons[_value].interactable = false;

        _colorCategoryElements[_value].isEnabled = true;
    }

    /// <summary>
    /// Each slider gets a uniform float within its own range; the float overload of Random.Range
    /// can return either end of the range.
    /// </summary>
    public void Randomize_ColorSliders()
    {
        _hueSlider.value = Random.Range(_hueSlider.minValue, _hueSlider.maxValue);
        _brightnessSlider.value = Random.Range(_brightnessSlider.minValue, _brightnessSlider.maxValue);
        _contrastSlider.value = Random.Range(_contrastSlider.minValue, _contrastSlider.maxValue);
        _saturationSlider.value = Random.Range(_saturationSlider.minValue, _saturationSlider.maxValue);

        _hairHueSlider.value = Random.Range(_hairHueSlider.minValue, _hairHueSlider.maxValue);
        _hairBrightnessSlider.value = Random.Range(_hairBrightnessSlider.minValue, _hairBrightnessSlider.maxValue);
        _hairContrastSlider.value = Random.Range(_hairContrastSlider.minValue, _hairContrastSlider.maxValue);
        _hairSaturationSlider.value = Random.Range(_hairSaturationSlider.minValue, _hairSaturationSlider.maxValue);

        // A 0 or 1 with even odds decides whether the hair follows the body color.
        int isHairBodyColor = Random.Range(0, 2);

        if (isHairBodyColor == 1)
        {
            _hairIsBodyColorToggle.isOn = true;
        }
        else
        {
            _hairIsBodyColorToggle.isOn = false;
        }

        _miscHueSlider.value = Random.Range(_miscHueSlider.minValue, _miscHueSlider.maxValue);
        _miscBrightnessSlider.value = Random.Range(_miscBrightnessSlider.minValue, _miscBrightnessSlider.maxValue);
        _miscContrastSlider.value = Random.Range(_miscContrastSlider.minValue, _miscContrastSlider.maxValue);
        _miscSaturationSlider.value = Random.Range(_miscSaturationSlider.minValue, _miscSaturationSlider.maxValue);

        // The skin texture is drawn among the race's texture groups, from 0 to Length - 1.
        _currentRaceModel._SetTextureIndex = Random.Range(0, _currentRaceModel._scriptablePlayerRace._skinTextureGroups.Length);
    }

    /// <summary>
    /// Resets all three color groups to hue 1, brightness 0, contrast 1 and saturation 1, and picks
    /// the first skin texture. The hair-follows-body toggle is left as it is.
    /// </summary>
    public void DefaultColorSliders()
    {
        _hueSlider.value = 1;
        _brightnessSlider.value = 0;
        _contrastSlider.value = 1;
        _saturationSlider.value = 1;

        _hairHueSlider.value = 1;
        _hairBrightnessSlider.value = 0;
        _hairContrastSlider.value = 1;
        _hairSaturationSlider.value = 1;

        _miscHueSlider.value = 1;
        _miscBrightnessSlider.value = 0;
        _miscContrastSlider.value = 1;
        _miscSaturationSlider.value = 1;

        _currentRaceModel._SetTextureIndex = 0;
    }

    /// <summary>
    /// Draws all seven body sliders within their ranges. Then, with even odds, it flips boob
    /// visibility through ToggleBoobs, so half the time the previous visibility stays.
    /// </summary>
    public void Randomize_BodySliders()
    {
        _bodySlider_height.value = Random.Range(_bodySlider_height.minValue, _bodySlider_height.maxValue);
        _bodySlider_width.value = Random.Range(_bodySlider_width.minValue, _bodySlider_width.maxValue);
        _bodySlider_torsoWidth.value = Random.Range(_bodySlider_torsoWidth.minValue, _bodySlider_torsoWidth.maxValue);
        _bodySlider_armWidth.value = Random.Range(_bodySlider_armWidth.minValue, _bodySlider_armWidth.maxValue);
        _bodySlider_boobSize.value = Random.Range(_bodySlider_boobSize.minValue, _bodySlider_boobSize.maxValue);
        _bodySlider_bellySize.value = Random.Range(_bodySlider_bellySize.minValue, _bodySlider_bellySize.maxValue);
        _bodySlider_bottomWidth.value = Random.Range(_bodySlider_bottomWidth.minValue, _bodySlider_bottomWidth.maxValue);

        int rndBoobs = Random.Range(0, 2);
        if (rndBoobs == 0)
        {
            ToggleBoobs();
        }
    }

    /// <summary>
    /// Height and width go to 1 and every shape slider to 0.
    /// </summary>
    public void DefaultBodySliders()
    {
        _bodySlider_height.value = 1f;
        _bodySlider_width.value = 1f;
        _bodySlider_torsoWidth.value = 0f;
        _bodySlider_armWidth.value = 0f;
        _bodySlider_boobSize.value = 0f;
        _bodySlider_bellySize.value = 0f;
        _bodySlider_bottomWidth.value = 0f;
    }

    /// <summary>
    /// Decides the new state from whether the model's boob mesh is currently enabled, not from the
    /// profile flag. Handle_CharacterCreationDisplay copies the profile flag back into the model on
    /// every frame.
    /// </summary>
    public void ToggleBoobs()
    {
        ProfileDataManager pDM = ProfileDataManager._current;
        PlayerAppearance_Profile pAP = pDM._characterFile._appearanceProfile;

        if (_currentRaceModel._baseBoobMesh.enabled)
        {
            pAP._displayBoobs = false;
        }
        else
        {
            pAP._displayBoobs = true;
        }
    }

    /// <summary>
    /// Plays cc_boobSurprise on layer 5 with no blend time and sets mouth open and eyes down,
    /// passing 1.25 as the second argument.
    /// </summary>
    public void BoobSurpriseEffect()
    {
        _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("cc_boobSurprise", 0f, 5);
        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 1.25f);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Down, 1.25f);
    }

    /// <summary>
    /// Sets the animator bool that OnBoobSliderRelease clears, and holds the mouth open with eyes
    /// down while the slider is held.
    /// </summary>
    public void OnBoobSliderHold()
    {
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBoob", true);
        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 0);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Down, 0);
    }

    /// <summary>
    /// Clears the bool set on hold, closes the mouth and keeps the eyes down with 1 passed as the
    /// second argument.
    /// </summary>
    public void OnBoobSliderRelease()
    {
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBoob", false);
        _currentRaceModel.Set_MouthCondition(MouthCondition.Closed, 0);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Down, 1f);
    }

    /// <summary>
    /// Same reaction as the boob surprise but with cc_bottomSurprise, a 0.1 blend and eyes looking
    /// left.
    /// </summary>
    public void BottomSurpriseEffect()
    {
        _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("cc_bottomSurprise", 0.1f, 5);
        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 1.25f);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Left, 1.25f);
    }

    /// <summary>
    /// Sets the bool that OnBottomSliderRelease clears, with mouth open and eyes left while held.
    /// </summary>
    public void OnBottomSliderHold()
    {
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBottom", true);
        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 0);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Left, 0);
    }

    public void OnBottomSliderRelease()
    {
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingBottom", false);
        _currentRaceModel.Set_MouthCondition(MouthCondition.Closed, 0);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Left, 1f);
    }

    /// <summary>
    /// Unlike the other holds, this one also cross-fades to cc_armCheck on layer 5 over 0.2 before
    /// setting its bool.
    /// </summary>
    public void OnArmSliderHold()
    {
        _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("cc_armCheck", 0.2f, 5);
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingArm", true);
        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 0f);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Down, 0);
    }

    /// <summary>
    /// Clears the arm bool, closes the mouth and returns the eyes to center.
    /// </summary>
    public void OnArmSliderRelease()
    {
        _currentRaceModel.GetComponentInChildren<Animator>().SetBool("_cc_isModifyingArm", false);
        _currentRaceModel.Set_MouthCondition(MouthCondition.Closed, 0);
        _currentRaceModel.Set_EyeCondition(EyeCondition.Center, 1f);
    }

    /// <summary>
    /// Does nothing for a race without chat voice clips. Otherwise it stops any playing line,
    /// applies the slider value as pitch and plays one random clip at volume 0.65, so the player
    /// hears the new pitch.
    /// </summary>
    public void OnVoiceSliderRelease()
    {
        if (_currentRaceModel._scriptablePlayerRace._chatVoiceClips.Length == 0)
        {
            return;
        }

        _aSrcCharacterVoice.Stop();
        _aSrcCharacterVoice.pitch = _voicePitchSlider.value;
        _aSrcCharacterVoice.PlayOneShot(_currentRaceModel._scriptablePlayerRace._chatVoiceClips[Random.Range(0, _currentRaceModel._scriptablePlayerRace._chatVoiceClips.Length)], 0.65f);

        _currentRaceModel.Set_MouthCondition(MouthCondition.Open, 0.45f);
    }

    /// <summary>
    /// Face and hair come first, then head width, muzzle, voice pitch, ears and misc are drawn
    /// across their full ranges; the int ranges exclude Length, so any index from 0 to Length - 1
    /// can be drawn.
    /// </summary>
    public void Randomize_HeadSettings()
    {
        Randomize_Face();
        Randomize_HairStyle();
        _headSlider_headWidth.value = Random.Range(_headSlider_headWidth.minValue, _headSlider_headWidth.maxValue);
        _headSlider_muzzle.value = Random.Range(_headSlider_muzzle.minValue, _headSlider_muzzle.maxValue);
        _voicePitchSlider.value = Random.Range(_voicePitchSlider.minValue, _voicePitchSlider.maxValue);
        _currentRaceModel._SetEarIndex = Random.Range(0, _currentRaceModel._earDisplays.Length);
        _currentRaceModel._SetMiscIndex = Random.Range(0, _currentRaceModel._miscDisplays.Length);
    }

    /// <summary>
    /// Step buttons pass a signed step, and the model's index property receives the sum; the same
    /// holds for the ear, eye, mouth, misc and tail methods below.
    /// </summary>
    public void Apply_TextureValue(int _value)
    {
        _currentRaceModel._SetTextureIndex += _value;
    }

    public void Apply_EarValue(int _value)
    {
        _currentRaceModel._SetEarIndex += _value;
    }

    public void Apply_EyeValue(int _value)
    {
        _currentRaceModel._SetEyeIndex += _value;
    }

    public void Apply_MouthValue(int _value)
    {
        _currentRaceModel._SetMouthIndex += _value;
    }

    /// <summary>
    /// Steps the hair index by _value, then steps once more in the same direction if it landed on
    /// the helm hair, so browsing skips that entry. With the helm hair at index 2, moving from 1 by
    /// +1 ends on 3.
    /// </summary>
    public void Apply_HairValue(int _value)
    {
        _currentRaceModel._SetHairIndex += _value;
        if (_value < 0)
        {
            // just decrement more if its the helmhair
            if (_currentRaceModel._hairStyles[_currentRaceModel._SetHairIndex].gameObject == _currentRaceModel._helmHair)
            {
                _currentRaceModel._SetHairIndex -= 1;
            }
        }
        if (_value > 0)
        {
            // just increment more if its the helmhair
            if (_currentRaceModel._hairStyles[_currentRaceModel._SetHairIndex].gameObject == _currentRaceModel._helmHair)
            {
                _currentRaceModel._SetHairIndex += 1;
            }
        }
    }

    public void Apply_MiscValue(int _value)
    {
        _currentRaceModel._SetMiscIndex += _value;
    }

    public void Apply_TailValue(int _value)
    {
        _currentRaceModel._SetTailIndex += _value;
    }

    /// <summary>
    /// Draws any hair index and moves one past it if it drew the helm hair entry; returns at once
    /// when the model has no hair styles.
    /// </summary>
    public void Randomize_HairStyle()
    {
        if (_currentRaceModel._hairStyles.Length == 0)
        {
            return;
        }
        int randHairStyleIndex = Random.Range(0, _currentRaceModel._hairStyles.Length);
        if (_currentRaceModel._hairStyles[randHairStyleIndex].gameObject == _currentRaceModel._helmHair)
        {
            randHairStyleIndex++;
        }
        _currentRaceModel._SetHairIndex = randHairStyleIndex;
    }

    /// <summary>
    /// Eye and mouth ranges come from the selected race asset, while the indices are set on the
    /// model; the expression is then reset.
    /// </summary>
    public void Randomize_Face()
    {
        _currentRaceModel._SetEyeIndex = Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._eyeTextures.Length);
        _currentRaceModel._SetMouthIndex = Random.Range(0, _scriptablePlayerRaces[_currentRaceSelected]._mouthTextures.Length);
        _currentRaceModel.Reset_Expression();
    }

    /// <summary>
    /// Steps the weapon index with wrap-around and shows the weapon at the new index. A null entry
    /// counts as no weapon, which clears the display and cross-fades layer 2 to Hold_None. Passing
    /// 0 just redisplays the current choice.
    /// </summary>
    public void Apply_WeaponValue(int _value)
    {
        _SetWeaponIndex += _value;
        // Reads the backing field, which now holds the value the setter wrapped.
        if (_currentRaceModel._scriptablePlayerRace._startingWeapons[_setWeaponIndex] != null)
        {
            _eD.Apply_WeaponDisplay(_currentRaceModel._scriptablePlayerRace._startingWeapons[_setWeaponIndex]);
        }
        else
        {
            _currentRaceModel.GetComponentInChildren<Animator>().CrossFade("Hold_None", 0.1f, 2);
            _eD.Remove_WeaponDisplay();
        }
    }

    /// <summary>
    /// Same stepping as the weapon, but a null chestpiece only removes the chest display, with no
    /// animation change.
    /// </summary>
    public void Apply_ChestpieceValue(int _value)
    {
        _SetChestpieceIndex += _value;
        if (_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex] != null)
        {
            _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex]);
        }
        else
        {
            _eD.Remove_ChestPieceDisplay();
        }
    }

    /// <summary>
    /// Same stepping as the chestpiece, for leggings.
    /// </summary>
    public void Apply_LeggingsValue(int _value)
    {
        _SetLeggingsIndex += _value;
        if (_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex] != null)
        {
            _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex]);
        }
        else
        {
            _eD.Remove_LeggingsDisplay();
        }
    }

    /// <summary>
    /// Refreshes the dye list before stepping, so the wrap in _SetArmorDyeIndex uses the current
    /// length. The one resulting index goes to chest, legs and helm, while the cape keeps its own.
    /// Chest and leggings are then reapplied so the new dye shows on the visible gear.
    /// </summary>
    public void Apply_ArmorDyeValue(int _value)
    {
        _armorDyes = GameManager._current._statLogics._armorDyes;

        _SetArmorDyeIndex += _value;
        _eD._chestDyeIndex = _setArmorDyeIndex;
        _eD._legsDyeIndex = _setArmorDyeIndex;
        _eD._helmDyeIndex = _setArmorDyeIndex;
        if (_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex] != null)
            _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingChestpieces[_setChestpieceIndex]);
        if (_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex] != null)
            _eD.Apply_ArmorDisplay(_currentRaceModel._scriptablePlayerRace._startingLeggings[_setLeggingsIndex]);
    }

    /// <summary>
    /// Per-frame bridge from UI to model. It refetches the model and equipment display for the
    /// selected race and turns on character-creation display mode. It then copies scale, blend
    /// shape weights, dynamic bone switches and color profiles from the sliders.
    /// </summary>
    private void Handle_CharacterCreationDisplay()
    {
        ProfileDataManager pDM = ProfileDataManager._current;
        PlayerAppearance_Profile pAP = pDM._characterFile._appearanceProfile;

        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        _eD = _raceDisplayModels[_currentRaceSelected].GetComponent<RaceModelEquipDisplay>();

        _currentRaceModel._isCharacterCreationDisplay = true;
        _currentRaceModel.Apply_CharacterDisplay();

        // Width scales the armature on x and height on y, while z stays at 1.
        _currentRaceModel._armatureTransform.localScale = new Vector3(_bodySlider_width.value, _bodySlider_height.value, 1f);
        _currentRaceModel._displayBoobs = pAP._displayBoobs;

        // Head width stretches the head bone on x only.
        _currentRaceModel._headBoneTransform.localScale = new Vector3(_headSlider_headWidth.value, 1, 1);

        _currentRaceModel._assDynamicBones[0].enabled = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45f;
        _currentRaceModel._assDynamicBones[1].enabled = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(1) >= 45f;

        _currentRaceModel._bellyDynamicBone[0].enabled = _currentRaceModel._baseBodyMesh.GetBlendShapeWeight(0) >= 45f;

        // The robe skirt currently in use follows the bottom and belly sliders so it matches the
        // body under it.
        _eD._robeSkirtObjects[_eD._currentRobeMeshObjectIndex].SetBlendShapeWeight(0, _bodySlider_bottomWidth.value);
        _eD._robeSkirtObjects[_eD._currentRobeMeshObjectIndex].SetBlendShapeWeight(1, _bodySlider_bellySize.value);

        _currentRaceModel._faceMesh.SetBlendShapeWeight(1, _headSlider_muzzle.value);

        // Base body blend shape slots are 0 belly, 1 bottom, 2 torso and 3 muzzle. The armor body
        // mesh below uses the same slots, so armor follows the body's shape.
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(2, _bodySlider_torsoWidth.value);
        _currentRaceModel._baseBodyMesh.SetBlendShapeWeight(3, _headSlider_muzzle.value);

        _eD._armorBodyMesh.SetBlendShapeWeight(0, _bodySlider_bellySize.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(1, _bodySlider_bottomWidth.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(2, _bodySlider_torsoWidth.value);
        _eD._armorBodyMesh.SetBlendShapeWeight(3, _headSlider_muzzle.value);

        _currentRaceModel._baseBoobMesh.SetBlendShapeWeight(0, _bodySlider_boobSize.value);
        _eD._armorBoobMesh.SetBlendShapeWeight(0, _bodySlider_boobSize.value);

        _currentRaceModel._baseArmMesh.SetBlendShapeWeight(0, _bodySlider_armWidth.value);
        _eD._armorArmMesh.SetBlendShapeWeight(0, _bodySlider_armWidth.value);

        // Bottom and belly jiggle bones turn on only above 45: a bottom slider of 40 leaves them
        // off and 46 turns them on.
        _currentRaceModel._assDynamicBones[0].enabled = _bodySlider_bottomWidth.value > 45f;
        _currentRaceModel._assDynamicBones[1].enabled = _bodySlider_bottomWidth.value > 45f;

        _currentRaceModel._bellyDynamicBone[0].enabled = _bodySlider_bellySize.value > 45f;

        // Skin, hair and misc profiles are overwritten from their slider groups on every frame.
        _currentRaceModel._setSkinColorProfile._hue = _hueSlider.value;
        _currentRaceModel._setSkinColorProfile._brightness = _brightnessSlider.value;
        _currentRaceModel._setSkinColorProfile._contrast = _contrastSlider.value;
        _currentRaceModel._setSkinColorProfile._saturation = _saturationSlider.value;

        _currentRaceModel._setHairColorProfile._hue = _hairHueSlider.value;
        _currentRaceModel._setHairColorProfile._brightness = _hairBrightnessSlider.value;
        _currentRaceModel._setHairColorProfile._contrast = _hairContrastSlider.value;
        _currentRaceModel._setHairColorProfile._saturation = _hairSaturationSlider.value;
        _currentRaceModel._hairHueIsBodyHue = _hairIsBodyColorToggle.isOn;

        _currentRaceModel._setMiscColorProfile._hue = _miscHueSlider.value;
        _currentRaceModel._setMiscColorProfile._brightness = _miscBrightnessSlider.value;
        _currentRaceModel._setMiscColorProfile._contrast = _miscContrastSlider.value;
        _currentRaceModel._setMiscColorProfile._saturation = _miscSaturationSlider.value;

        // Without boobs the icon is hidden and the boob slider is locked with a grey handle.
        _boobIcon.enabled = pAP._displayBoobs;
        _bodySlider_boobSize.interactable = pAP._displayBoobs;
        if (pAP._displayBoobs)
        {
            _bodySlider_boobSize.handleRect.GetComponent<Image>().color = Color.white;
        }
        else
        {
            _bodySlider_boobSize.handleRect.GetComponent<Image>().color = Color.grey;
        }

        // When hair follows the body color, the hair hue slider is locked and its handle greyed.
        _hairHueSlider.interactable = !_currentRaceModel._hairHueIsBodyHue;
        if (!_currentRaceModel._hairHueIsBodyHue)
        {
            _hairHueSlider.handleRect.GetComponent<Image>().color = Color.white;
        }
        else
        {
            _hairHueSlider.handleRect.GetComponent<Image>().color = Color.grey;
        }
    }

    /// <summary>
    /// Writes the whole creation state into the shared character file: name, race, currency 0,
    /// level 1, appearance, inventory and attributes. It then saves, clears the name and returns to
    /// character select.
    /// </summary>
    public void CreateCharacter()
    {
        PlayerAppearance_Profile pAP;
        ProfileDataManager pDM;
        ScriptablePlayerRace scriptRace;

        pDM = ProfileDataManager._current;
        pAP = pDM._characterFile._appearanceProfile;
        scriptRace = _currentRaceModel._scriptablePlayerRace;

        _currentRaceModel = _raceDisplayModels[_currentRaceSelected];
        _eD = _raceDisplayModels[_currentRaceSelected].GetComponent<RaceModelEquipDisplay>();

        // APPLY STARTING ATTRIBUTES
        pAP._setRaceTag = _scriptablePlayerRaces[_currentRaceSelected]._raceName;

        pDM._characterFile._nickName = _characterNameInputField.text;
        pDM._characterFile._currency = 0;
        pDM._characterFile._statsProfile._currentLevel = 1;

        pAP._setEar = _currentRaceModel._SetEarIndex;
        pAP._setHairStyle = _currentRaceModel._SetHairIndex;
        pAP._setMisc = _currentRaceModel._SetMiscIndex;
        pAP._setEye = _currentRaceModel._SetEyeIndex;
        pAP._setMouth = _currentRaceModel._SetMouthIndex;
        pAP._setTail = _currentRaceModel._SetTailIndex;

        pAP._headWidth = _headSlider_headWidth.value;
        pAP._muzzleWeight = _headSlider_muzzle.value;
        pAP._heightWeight = _bodySlider_height.value;
        pAP._widthWeight = _bodySlider_width.value;
        pAP._torsoWeight = _bodySlider_torsoWidth.value;
        pAP._armWeight = _bodySlider_armWidth.value;
        pAP._bellyWeight = _bodySlider_bellySize.value;
        pAP._boobWeight = _bodySlider_boobSize.value;
        pAP._bottomWeight = _bodySlider_bottomWidth.value;

        pAP._voicePitch = _voicePitchSlider.value;
        pAP._setTexture = _currentRaceModel._SetTextureIndex;

        pAP._setSkinColorProfile._hue = _hueSlider.value;
        pAP._setSkinColorProfile._brightness = _brightnessSlider.value;
        pAP._setSkinColorProfile._contrast = _contrastSlider.value;
        pAP._setSkinColorProfile._saturation = _saturationSlider.value;

        pAP._hairColorProfile._hue = _hairHueSlider.value;
        pAP._hairColorProfile._brightness = _hairBrightnessSlider.value;
        pAP._hairColorProfile._contrast = _hairContrastSlider.value;
        pAP._hairColorProfile._saturation = _hairSaturationSlider.value;
        pAP._hairIsBodyColor = _hairIsBodyColorToggle.isOn;

        pAP._miscColorProfile._hue = _miscHueSlider.value;
        pAP._miscColorProfile._brightness = _miscBrightnessSlider.value;
        pAP._miscColorProfile._contrast = _miscContrastSlider.value;
        pAP._miscColorProfile._saturation = _miscSaturationSlider.value;

        // Dye indices are read from the equipment display, where SelectRace and
        // Apply_ArmorDyeValue wrote them.
        pAP._helmDyeIndex = _eD._helmDyeIndex;
        pAP._chestDyeIndex = _eD._chestDyeIndex;
        pAP._legsDyeIndex = _eD._legsDyeIndex;
        pAP._capeDyeIndex = _eD._capeDyeIndex;

        // APPLY STARTING INVENTORY
        List<ItemData> startingItems = new List<ItemData>();

        // Null gear slots in the race asset add nothing. The inventory therefore holds the race's
        // starting items, unequipped with quantity 1, followed by up to three equipped pieces.
        ItemData startingChestpiece = new ItemData();
        ItemData startingLeggings = new ItemData();
        ItemData startingWeapon = new ItemData();

        if (scriptRace._startingItems.Length != 0)
        {
            for (int i = 0; i < scriptRace._startingItems.Length; i++)
            {
                ItemData _iD = new ItemData
                {
                    _itemName = scriptRace._startingItems[i]._itemName,
                    _isEquipped = false,
                    _quantity = 1
                };
                startingItems.Add(_iD);
            }
        }

        if (scriptRace._startingChestpieces[_setChestpieceIndex] != null)
        {
            startingChestpiece._itemName = scriptRace._startingChestpieces[_setChestpieceIndex]._itemName;
            // The stat array of the chosen piece is stored with the item so it keeps its stats.
            startingChestpiece._statStruct = scriptRace._startingChestpieces[_setChestpieceIndex]._statArray;
            startingChestpiece._isEquipped = true;
            startingItems.Add(startingChestpiece);
        }

        if (scriptRace._startingLeggings[_setLeggingsIndex] != null)
        {
            startingLeggings._itemName = scriptRace._startingLeggings[_setLeggingsIndex]._itemName;
            startingLeggings._statStruct = scriptRace._startingLeggings[_setLeggingsIndex]._statArray;
            startingLeggings._isEquipped = true;
            startingItems.Add(startingLeggings);
        }

        if (scriptRace._startingWeapons[_setWeaponIndex] != null)
        {
            startingWeapon._itemName = scriptRace._startingWeapons[_setWeaponIndex]._itemName;
            startingWeapon._statStruct = scriptRace._startingWeapons[_setWeaponIndex]._statArray;
            startingWeapon._isEquipped = true;
            startingItems.Add(startingWeapon);
        }

        pDM._characterFile._inventoryProfile = startingItems.ToArray();

        // APPLY STARTING STATS
        List<AttributeStruct> attributes = new List<AttributeStruct>();

        // One attribute per stat definition, with an id equal to its index and its value from
        // _attributeBaseValues, so the four base values cover at most four definitions.
        for (int i = 0; i < GameManager._current._statLogics._statAttributes.Length; i++)
        {
            AttributeStruct attributeBase = new AttributeStruct
            {
                _attributeName = GameManager._current._statLogics._statAttributes[i]._attributeName,
                _attributeID = i,
                _attributeValue = _attributeBaseValues[i]
            };
            attributes.Add(attributeBase);
        }

        pDM._characterFile._statsProfile._attributes = attributes.ToArray();

        // Saved only after inventory and stats are in place.
        pDM.Save_ProfileData();

        ClearCharacterNameInputField();

        // Leaving the character-creation condition makes Update skip its creation-only work from
        // the next frame on.
        MainMenuManager._current.Set_MenuCondition((byte)MainMenuCondition.CharacterSelect);
    }
}
