/*
 * Keeps the game's video, audio and camera options in a persistent singleton that mirrors UI
 * controls to a JSON profile file and to the running engine. The widgets hold the live values.
 * Save_SettingsData copies them into _settingsProfile and writes the file, and Load_SettingsData
 * reads the file back into the widgets. Update pushes widget values into quality settings, camera
 * components, shaders, shake and the audio mixer every frame. Opening the menu caches the main
 * menu manager that closing later relies on, and closing reloads the file, discarding unsaved
 * widget changes.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Audio;

public class SettingsManager : MonoBehaviour
{
    /// <summary>
    /// The single surviving instance, set by the first Awake; later copies destroy themselves.
    /// </summary>
    public static SettingsManager _current { get; private set; } = null;

    MainMenuManager _mainMenuManager;

    [SerializeField] MenuElement _settingsMenuElement = null;

    /// <summary>
    /// Overwritten in Awake with a folder under Application.dataPath, so an inspector value is
    /// replaced at runtime.
    /// </summary>
    [SerializeField] string _dataPath = string.Empty;

    /// <summary>
    /// Serialized with JsonUtility into settings.json and refilled from it on load.
    /// </summary>
    [HeaderAttribute("Save Profile")] public SettingsProfile _settingsProfile;

    /* Video Settings */
    enum SettingsMenuSelection : byte
    {
        Video,
        Audio,
        Input,
        Network
    }
    /// <summary>
    /// The current tab; the enum order matches the integer indices passed to
    /// Set_SettingMenuSelectionIndex.
    /// </summary>
    [SerializeField] SettingsMenuSelection _currentSettingsMenuSelection = SettingsMenuSelection.Video;
    public bool _isOpen = false;
    [SerializeField] MenuElement _videoTabElement = null;
    [SerializeField] Toggle _fullScreenToggle = null;
    [HeaderAttribute("Video Settings Elements")]
    [SerializeField] RectTransform _videoTabContent;
    [SerializeField] Dropdown _fullScreenResolutionDropdown = null;
    [SerializeField] Dropdown _antiAliasingDropdown = null;
    [SerializeField] Dropdown _textureFilterDropdown = null;
    [SerializeField] Toggle _vSyncToggle = null;
    [SerializeField] Slider _cameraFieldOfViewSlider = null;
    [SerializeField] Text _cameraFieldOfViewText = null;
    [SerializeField] Slider _cameraSensitivitySlider = null;
    [SerializeField] Slider _cameraSmoothingSlider = null;
    [SerializeField] Slider _cameraHorizPosSlider = null;
    [SerializeField] Slider _cameraVertPosSlider = null;
    [SerializeField] Text _cameraSmoothingText = null;
    [SerializeField] Text _cameraSensitivityText = null;
    [SerializeField] Text _cameraHorizText = null;
    [SerializeField] Text _cameraVertText = null;
    [SerializeField] Toggle _cameraBitCrushShaderToggle = null;
    [SerializeField] Toggle _cameraUnderwaterShaderToggle = null;
    [SerializeField] Toggle _cameraShakeToggle = null;
    public Toggle _jiggleBonesToggle = null;
    public Toggle _goreEffectToggle = null;
    public Toggle _limitProportionsToggle = null;
    Resolution[] _resolutions;
    /// <summary>
    /// Resolutions at the current refresh rate; its indices line up with the dropdown options,
    /// which SetResolution relies on.
    /// </summary>
    List<Resolution> _filteredResolutions;
    int _currentResolutionIndex = 0;
    Scr_QualityCrush[] _camCrushes;
    MilkShake.Shaker[] _camShakes;
    /// <summary>
    /// The refresh rate at startup, used as the filter for the resolution list.
    /// </summary>
    float _currentRefreshRate;

    /* Audio Settings */
    [SerializeField] MenuElement _audioTabElement = null;
    [SerializeField] AudioMixer _masterMixer = null;
    [SerializeField] Slider _masterVolumeSlider = null;
    [SerializeField] Slider _gameVolumeSlider = null;
    [SerializeField] Slider _guiVolumeSlider = null;
    [SerializeField] Slider _ambienceVolumeSlider = null;
    [SerializeField] Slider _musicVolumeSlider = null;
    [SerializeField] Slider _voiceVolumeSlider = null;
    [SerializeField] Toggle _muteAllSoundToggle = null;
    [SerializeField] Toggle _muteMusicToggle = null;
    [HeaderAttribute("Audio Settings Elements")]
    [SerializeField] RectTransform _audioTabContent;

    /* Input Settings */
    [SerializeField] MenuElement _inputTabElement = null;
    [HeaderAttribute("Input Settings Elements")]
    [SerializeField] RectTransform _inputTabContent;

    /* Network Settings */
    [SerializeField] MenuElement _networkTabElement = null;
    [HeaderAttribute("Network Settings Elements")]
    [SerializeField] RectTransform _networkTabContent;

    void Awake()
    {
        if(_current == null)
        {
            // Keeps the manager across scene loads; a second instance removes its whole GameObject
            // and skips setting the data path.
            DontDestroyOnLoad(this);
            _current = this;
        }
        else
        {
            Destroy(this.gameObject);
            return;
        }

        // The profile folder; file paths append "/settings.json" to it.
        _dataPath = Application.dataPath + "/profileCollections/";
    }
    void Start()
    {
        _settingsMenuElement.isEnabled = false;
        // The menu starts hidden on the Video tab.
        Set_SettingMenuSelectionIndex((int)SettingsMenuSelection.Video);

        Init_ResolutionCache();
        // Loading runs after the menu setup; if no settings file exists yet, the widgets keep
        // their scene values.
        Load_SettingsData();
    }

    [ContextMenu("Save Settings Profile")]
    public void Save_SettingsData()
    {
        // Creates the profile folder on first save so the write below does not fail on a missing
        // directory.
        if(!System.IO.Directory.Exists(_dataPath))
            System.IO.Directory.CreateDirectory(_dataPath);

        _settingsProfile._textureFilterSetting = _textureFilterDropdown.value;
        _settingsProfile._antiAliasingSetting = _antiAliasingDropdown.value;
        _settingsProfile._isVsync = _vSyncToggle.isOn;
        _settingsProfile._cameraFieldOfView = _cameraFieldOfViewSlider.value;
        _settingsProfile._cameraSensitivity = _cameraSensitivitySlider.value;
        _settingsProfile._cameraSmoothing = _cameraSmoothingSlider.value;
        _settingsProfile._cameraHoriz = _cameraHorizPosSlider.value;
        _settingsProfile._cameraVert = _cameraVertPosSlider.value;
        _settingsProfile._cameraBitCrushEnabled = _cameraBitCrushShaderToggle.isOn;
        _settingsProfile._cameraUnderwaterShaderEnabled = _cameraUnderwaterShaderToggle.isOn;
        _settingsProfile._cameraShakeEnabled = _cameraShakeToggle.isOn;
        _settingsProfile._disableJiggleBones = _jiggleBonesToggle.isOn;
        _settingsProfile._disableGore = _goreEffectToggle.isOn;
        _settingsProfile._limitProportions = _limitProportionsToggle.isOn;
        _settingsProfile._masterVolume = _masterVolumeSlider.value;
        _settingsProfile._gameVolume = _gameVolumeSlider.value;
        _settingsProfile._guiVolume = _guiVolumeSlider.value;
        _settingsProfile._ambienceVolume = _ambienceVolumeSlider.value;
        _settingsProfile._musicVolume = _musicVolumeSlider.value;
        _settingsProfile._voiceVolume = _voiceVolumeSlider.value;
        _settingsProfile._muteApplication = _muteAllSoundToggle.isOn;
        _settingsProfile._muteMusic = _muteMusicToggle.isOn;

        // Pretty-printed JSON; the file is overwritten whole on each save.
        string _json = JsonUtility.ToJson(_settingsProfile, true);
        System.IO.File.WriteAllText(_dataPath + "/settings.json", _json);
    }

    [ContextMenu("Load Settings Profile")]
    public void Load_SettingsData()
    {
        // With no saved file, both the widgets and the profile keep their current values.
        if(!System.IO.File.Exists( _dataPath + "/settings.json"))
            return;

        string _json = System.IO.File.ReadAllText(_dataPath + "/settings.json");
        _settingsProfile = JsonUtility.FromJson<SettingsProfile>(_json);
        // Fullscreen follows the actual screen state rather than the file, since Save_SettingsData
        // stores no fullscreen value.
        _fullScreenToggle.isOn = Screen.fullScreen;
        _textureFilterDropdown.value = _settingsProfile._textureFilterSetting;
        _antiAliasingDropdown.value = _settingsProfile._antiAliasingSetting;
        _vSyncToggle.isOn = _settingsProfile._isVsync;
        _cameraFieldOfViewSlider.value = _settingsProfile._cameraFieldOfView;
        _cameraSensitivitySlider.value = _settingsProfile._cameraSensitivity;
        _cameraSmoothingSlider.value = _settingsProfile._cameraSmoothing;
        _cameraHorizPosSlider.value = _settingsProfile._cameraHoriz;
        _cameraVertPosSlider.value = _settingsProfile._cameraVert;
        _cameraBitCrushShaderToggle.isOn = _settingsProfile._cameraBitCrushEnabled;
        _cameraUnderwaterShaderToggle.isOn = _settingsProfile._cameraUnderwaterShaderEnabled;
        _cameraShakeToggle.isOn = _settingsProfile._cameraShakeEnabled;
        _jiggleBonesToggle.isOn = _settingsProfile._disableJiggleBones;
        _goreEffectToggle.isOn = _settingsProfile._disableGore;
        _limitProportionsToggle.isOn = _settingsProfile._limitProportions;
        _masterVolumeSlider.value = _settingsProfile._masterVolume;
        _gameVolumeSlider.value = _settingsProfile._gameVolume;
        _guiVolumeSlider.value = _settingsProfile._guiVolume;
        _ambienceVolumeSlider.value = _settingsProfile._ambienceVolume;
        _musicVolumeSlider.value = _settingsProfile._musicVolume;
        _voiceVolumeSlider.value = _settingsProfile._voiceVolume;
        _muteAllSoundToggle.isOn = _settingsProfile._muteApplication;
        _muteMusicToggle.isOn = _settingsProfile._muteMusic;
        // Applies the texture filter after a 0.2 second delay through Unity's Invoke, which looks
        // the method up by name, so renaming Set_TextureFilterToggle would break this call without
        // an error.
        Invoke("Set_TextureFilterToggle", 0.2f);
    }

    void Init_ResolutionCache()
    {
        _resolutions = Screen.resolutions;
        _filteredResolutions = new List<Resolution>();
        _fullScreenResolutionDropdown.ClearOptions();
        _currentRefreshRate = Screen.currentResolution.refreshRate;

        for(int i = 0; i < _resolutions.Length; i++)
        {
            if(_resolutions[i].refreshRate == _currentRefreshRate)
            {
                _filteredResolutions.Add(_resolutions[i]);
            }
        }

        List<string> _options = new List<string>();
        for(int i = 0; i < _filteredResolutions.Count; i++)
        {
            // Option text, e.g. a 1920 by 1080 mode at 60 Hz reads "1920x1080 60 Hz".
            string _resolutionOption = _filteredResolutions[i].width.ToString() + "x" + _filteredResolutions[i].height.ToString() + " " + _filteredResolutions[i].refreshRate.ToString() + " Hz";
            _options.Add(_resolutionOption);

            // Selects the entry that matches the current window size; with several matches the
            // last wins, and with none the index stays 0.
            if (_filteredResolutions[i].width == Screen.width && _filteredResolutions[i].height == Screen.height)
            {
                _currentResolutionIndex = i;
            }
        }

        _fullScreenResolutionDropdown.AddOptions(_options);
        _fullScreenResolutionDropdown.value = _currentResolutionIndex;
        _fullScreenResolutionDropdown.RefreshShownValue();
    }

    public void SetResolution(int _index)
    {
        // The index comes from the dropdown, which maps one-to-one onto _filteredResolutions.
        Resolution _resolution = _filteredResolutions[_index];
        Screen.SetResolution(_resolution.width, _resolution.height, _fullScreenToggle.isOn);
    }

    public void Set_FullScreenToggle()
    {
        Screen.fullScreen = _fullScreenToggle.isOn;
    }

    public void Set_TextureFilterToggle()
    {
        VisualManager _visualManager = GetComponent<VisualManager>();
        // Dropdown entry 0 means bilinear filtering and every other entry means point filtering;
        // VisualManager must sit on the same GameObject.
        if(_textureFilterDropdown.value == 0)
        {
            _visualManager.Apply_FilteringMode(FilterMode.Bilinear);
        }
        else
        {
            _visualManager.Apply_FilteringMode(FilterMode.Point);
        }
    }

    public void Set_SettingMenuSelectionIndex(int _index)
    {
        // Casts through byte; indices 0 to 3 map to Video, Audio, Input and Network.
        _currentSettingsMenuSelection = (SettingsMenuSelection)(byte)_index;

        //Elements
        _videoTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Video ? true : false;
        _audioTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Audio ? true : false;
        _inputTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Input ? true : false;
        _networkTabElement.isEnabled = _currentSettingsMenuSelection == SettingsMenuSelection.Network ? true : false;

        // Every content panel is reset to position zero, so switching tabs always shows each panel
        // from its start.
        _videoTabContent.anchoredPosition = Vector2.zero;
        _audioTabContent.anchoredPosition = Vector2.zero;
        _inputTabContent.anchoredPosition = Vector2.zero;
        _networkTabContent.anchoredPosition = Vector2.zero;
    }

    public void Open_SettingsMenu()
    {
        // Caches the main menu manager because Close_SettingsMenu uses it, so the menu must be
        // opened through this method before it is closed.
        _mainMenuManager = MainMenuManager._current;
        _settingsMenuElement.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        _settingsMenuElement.isEnabled = true;
        Set_SettingMenuSelectionIndex((int)SettingsMenuSelection.Video);
        _isOpen = true;
    }

    public void Close_SettingsMenu()
    {
        _settingsMenuElement.isEnabled = false;
        Set_SettingMenuSelectionIndex((int)SettingsMenuSelection.Video);
        _isOpen = false;

        // Reloading from disk reverts any widget changes that were not saved first.
        Load_SettingsData();

        // Re-applies the main menu condition only when the main menu is already in that state.
        if(_mainMenuManager._mainMenuCondition == MainMenuCondition.MainMenu)
        {
            _mainMenuManager.Set_MenuCondition((byte)MainMenuCondition.MainMenu);
        }
    }

    public void Set_DefaultSettings()
    {

    }

    /// <summary>
    /// Runs every frame, so widget changes take effect immediately, even before they are saved.
    /// </summary>
    void Update()
    {
        Apply_VolumeMixerValues();
        _cameraFieldOfViewText.text = string.Format("{0}", _cameraFieldOfViewSlider.value);
        _cameraSensitivityText.text = string.Format("{0}", _cameraSensitivitySlider.value);
        _cameraSmoothingText.text = string.Format("{0}", _cameraSmoothingSlider.value);
        _cameraHorizText.text = string.Format("{0}", _cameraHorizPosSlider.value);
        _cameraVertText.text = string.Format("{0}", _cameraVertPosSlider.value);

        // Maps dropdown entries to MSAA sample counts: 0 is off, 1 is 2x, 2 is 4x and 3 is 8x; any
        // other value leaves the setting unchanged.
        switch(_antiAliasingDropdown.value)
        {
            case 0:
                QualitySettings.antiAliasing = 0;
            break;
            case 1:
                QualitySettings.antiAliasing = 2;
            break;
            case 2:
                QualitySettings.antiAliasing = 4;
            break;
            case 3:
                QualitySettings.antiAliasing = 8;
            break;
        }

        // Camera settings apply only once a camera exists; the sliders give the horizontal and
        // vertical offset of the dolly direction, whose depth stays at -0.4.
        if(CameraFunction._current)
        {
            CameraFunction._current._mainCamera.fieldOfView = _cameraFieldOfViewSlider.value;
            CameraFunction._current.inputSensitivity = _cameraSensitivitySlider.value;
            CameraFunction._current.step = _cameraSmoothingSlider.value;
            CameraCollision _camCollision = CameraFunction._current._mainCamera.GetComponent<CameraCollision>();
            _camCollision.dollyDir = new Vector3(_cameraHorizPosSlider.value, _cameraVertPosSlider.value, -0.4f);
        }

        // Searches the scene every frame, inactive objects included, so components that appear
        // later also follow the toggles.
        _camCrushes = FindObjectsOfType<Scr_QualityCrush>(true);
        _camShakes = FindObjectsOfType<MilkShake.Shaker>(true);
        for(int i = 0; i < _camCrushes.Length; i++)
        {
            _camCrushes[i].enabled = _cameraBitCrushShaderToggle.isOn;
        }
        for(int i = 0; i < _camShakes.Length; i++)
        {
            _camShakes[i].enabled = _cameraShakeToggle.isOn;
        }

        // When on, the engine waits one vertical blank per frame; when off, vertical sync is
        // disabled.
        if(_vSyncToggle.isOn)
        {
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = 60;
        }
        else
        {
            QualitySettings.vSyncCount = 0;
            Application.targetFrameRate = 60;
        }

        // The underwater wobble intensity switches between 0 and 8 once the main player exists;
        // this path expects the camera and its WaterCamera to be present by then.
        if(Player._mainPlayer)
        {
            GameObject _camObj = CameraFunction._current._mainCamera.gameObject;

            if(!_cameraUnderwaterShaderToggle.isOn)
            {
                _camObj.GetComponent<WaterCamera>().Wobble.SetFloat("_Intensity", 0);
            }
            else
            {
                _camObj.GetComponent<WaterCamera>().Wobble.SetFloat("_Intensity", 8);
            }
        }

        // Escape closes the menu only while it is open, and closing also reloads the saved
        // profile.
        if(Input.GetKeyDown(KeyCode.Escape) && _isOpen == true)
        {
            Close_SettingsMenu();
        }
    }

    public void Recache_PlayerDisplayRaceModels()
    {
        // Does nothing when there is no client at all, as in a server-only process.
        if(!NetworkClient.active && !NetworkClient.isConnected)
            return;

        // Re-applies the networked character display on every player visual in the scene.
        PlayerVisual[] _players = FindObjectsOfType<PlayerVisual>();
        for(int i = 0; i < _players.Length; i++)
        {
            _players[i].Apply_NetworkedCharacterDisplay();
        }
    }

    void Apply_VolumeMixerValues()
    {
        //Mute sound when running as a server without a client
        if(NetworkServer.active && !NetworkClient.active)
        {
            // A server running without a local client is always silent, whatever the mute toggle
            // says.
            AudioListener.volume = 0;
        }
        else
        {
            //Check if application is muted
            if(_muteAllSoundToggle.isOn)
            {
                AudioListener.volume = 0;
            }
            else
            {
                AudioListener.volume = 1;
            }
        }

        //Mute Music
        if(_muteMusicToggle.isOn)
        {
            // -80 dB is used as silence for the music group while music is muted.
            _masterMixer.SetFloat("musicVolume", -80);
        }
        else
        {
            // Converts the linear slider value to decibels: 1 gives 0 dB, 0.5 about -6 dB and 0.1
            // gives -20 dB.
            _masterMixer.SetFloat("musicVolume", Mathf.Log10(_musicVolumeSlider.value) * 20);
        }

        //Volume
        _masterMixer.SetFloat("masterVolume", Mathf.Log10(_masterVolumeSlider.value) * 20);
        // Like master above, the game, ambience, GUI and voice groups get the same
        // linear-to-decibel conversion every frame.
        _masterMixer.SetFloat("gameVolume", Mathf.Log10(_gameVolumeSlider.value) * 20);
        _masterMixer.SetFloat("ambienceVolume", Mathf.Log10(_ambienceVolumeSlider.value) * 20);
        _masterMixer.SetFloat("guiVolume", Mathf.Log10(_guiVolumeSlider.value) * 20);
        _masterMixer.SetFloat("voiceVolume", Mathf.Log10(_voiceVolumeSlider.value) * 20);
    }
}
