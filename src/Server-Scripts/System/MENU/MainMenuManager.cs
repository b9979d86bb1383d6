/*
 * Moves the menu between its screens. Set_MenuCondition stores the condition, turns every canvas
 * and the menu camera on or off to match, and sets fog, ambient light and cursor for the screen.
 * It also runs per-screen setup: loading host settings, applying the saved profile slot or
 * randomising the character creator. The singleplayer, host and dedicated server entry points set
 * the network manager's mode flags and start Mirror, and each does nothing if a server is already
 * running. Joining runs a coroutine that connects to the typed address, lets F2 cancel while
 * connecting, and on success hands over to CharacterSelectManager to send the character file.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Mirror;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    /// <summary>
    /// Sibling component used to reset the select camera and to send the character file after a
    /// successful join.
    /// </summary>
    private CharacterSelectManager _characterSelectManager;

    [Header("Main Menu Management")]
    public MainMenuCondition _mainMenuCondition = MainMenuCondition.MainMenu;
    public NetworkInitCondition _networkInitCondition = NetworkInitCondition.Singleplayer;

    [SerializeField] private Camera _mainMenuCamera = null;
    [SerializeField] private Text _versionDisplayText = null;

    [Header("UI Canvas Objects")]
    [SerializeField] private GameObject _mainMenuParentObject = null;
    [SerializeField] private GameObject _mainMenuCanvasObject = null;
    [SerializeField] private GameObject _mainMenuSelectionBarObject = null;

    /// <summary>
    /// Set_MenuCondition shows each of these only for its own screen; the character menu parent is
    /// shared by select and creation.
    /// </summary>
    public GameObject _inGameUIObject, _inGameMenuUIObject, _characterMenuParentObject, _characterSelectUIObject, _characterCreationUIObject;

    // Server Host   
    [Header("Server Host Window")]
    [SerializeField] private InputField _serverNameInput = null;
    [SerializeField] private InputField _serverPasswordInput = null;
    [SerializeField] private InputField _serverPortInput = null;
    [SerializeField] private InputField _serverMaxConnectionsInput = null;
    [SerializeField] private InputField _serverMotd1Input = null;
    [SerializeField] private InputField _serverMotd2Input = null;
    [SerializeField] private InputField _serverMotd3Input = null;

    // Server Join
    [Header("Server Join Prompt")]
    public MenuElement _joinServerElement = null;
    /// <summary>
    /// Taken from the password field only after a connection succeeds, just before the file is
    /// sent, and cleared whenever the main menu opens.
    /// </summary>
    public string _inputPassword = string.Empty;
    [SerializeField] private InputField _ipAddressField = null;
    [SerializeField] private InputField _passwordField = null;

    [Header("Effects")]
    [SerializeField] private Color _mainMenuFogColor = Color.white;
    [SerializeField] private Color _mainmenuAmbientColor = Color.white;
    [SerializeField] float _mainMenuFogDensity = 0.025f;
    
    [Space]
    [SerializeField] private Color _characterSelectFogColor = Color.white;
    [SerializeField] private Color _characterSelectAmbientColor = Color.white;
    [SerializeField] private float _characterselectFogDensity = 0.025f;

    /// <summary>
    /// Assigned in Awake, so the last instance to wake is the one reachable here.
    /// </summary>
    public static MainMenuManager _current { get; private set; }
    
    private void Awake()
    {
        _characterSelectManager = GetComponent<CharacterSelectManager>();
        _current = this;
    }

    /// <summary>
    /// Every canvas starts in the main menu state.
    /// </summary>
    private void Start() => Set_MenuCondition((byte)MainMenuCondition.MainMenu);

    public void Reset_MainMenuConditions() => Set_MenuCondition((byte)MainMenuCondition.MainMenu);

    public void Quit_Game() => Application.Quit();

    /// <summary>
    /// The int is narrowed to a byte before it becomes the enum, so 257 selects the same condition
    /// as 1.
    /// </summary>
    public void Set_MenuCondition(int _index)
    {
        // Menu Condition Configuration
        _mainMenuCondition = (MainMenuCondition)(byte)_index;

        // Canvases
        _mainMenuCamera.enabled                     = _mainMenuCondition == MainMenuCondition.MainMenu;
        // Each flag compares against one condition, so switching screens replaces the visible UI
        // instead of adding to it.
        _mainMenuParentObject.SetActive(_mainMenuCondition == MainMenuCondition.MainMenu);
        _inGameUIObject.SetActive(_mainMenuCondition == MainMenuCondition.In_Game);
        _inGameMenuUIObject.SetActive(_mainMenuCondition == MainMenuCondition.In_Game);
        _characterMenuParentObject.SetActive(_mainMenuCondition == MainMenuCondition.CharacterSelect || _mainMenuCondition == MainMenuCondition.CharacterCreation);
        _characterSelectUIObject.SetActive(_mainMenuCondition == MainMenuCondition.CharacterSelect);
        _characterCreationUIObject.SetActive(_mainMenuCondition == MainMenuCondition.CharacterCreation);

        // Main Menu Configuration
        if ((byte)_index == (byte)MainMenuCondition.MainMenu)
        {
            // Fog follows this component's enabled flag, which is true while it is running.
            RenderSettings.fog                      = enabled;
            RenderSettings.fogDensity               = _mainMenuFogDensity;
            RenderSettings.fogColor                 = _mainMenuFogColor;
            RenderSettings.ambientMode              = UnityEngine.Rendering.AmbientMode.Flat;
            RenderSettings.ambientSkyColor          = _mainmenuAmbientColor;

            // Unlocks the cursor in case the select camera locked it during a right mouse drag.
            Cursor.lockState                        = CursorLockMode.None;
            Cursor.visible                          = true;

            _mainMenuCanvasObject.SetActive(true);
            _mainMenuSelectionBarObject.SetActive(true);
            _versionDisplayText.text                = Application.version;
            // The join address and password fields, and the stored password, are emptied each time
            // the main menu opens.
            _ipAddressField.text                    = string.Empty;
            _passwordField.text                     = string.Empty;
            _inputPassword                          = string.Empty;

            // Host settings are loaded again from the profile each time the main menu opens.
            ProfileDataManager._current.Load_HostSettingsData();
        }
        else
        {
            _mainMenuCanvasObject.SetActive(false);
            _mainMenuSelectionBarObject.SetActive(false);
        }

        if ((byte)_index == (byte)MainMenuCondition.CharacterSelect)
        {
            RenderSettings.fog                      = enabled;
            RenderSettings.fogDensity               = _characterselectFogDensity;
            RenderSettings.fogColor                 = _characterSelectFogColor;
            RenderSettings.ambientMode              = UnityEngine.Rendering.AmbientMode.Flat;
            RenderSettings.ambientSkyColor          = _characterSelectAmbientColor; 
            
            // Applies the current selected file index again, then resets the camera so the view
            // starts from its default angle.
            ProfileDataManager._current.Set_FileIndex(ProfileDataManager._current._SelectedFileIndex);
            _characterSelectManager.Reset_CameraRotation();
        }

        // Each visit to creation starts on tab 0 with a random race, an empty name and random body
        // and color sliders. Random.Range with int bounds excludes the top, so three race models
        // give index 0, 1 or 2.
        if ((byte)_index == (byte)MainMenuCondition.CharacterCreation)
        {
            CharacterCreationManager _characterCreationManager  = GetComponent<CharacterCreationManager>();
            
            // Reset Character Creation Tabs
            _characterCreationManager.SelectCustomizationTab(0);

            // Presets
            _characterCreationManager.SelectRace(UnityEngine.Random.Range(0, _characterCreationManager._raceDisplayModels.Length));
            _characterCreationManager.ClearCharacterNameInputField();
            _characterCreationManager.Randomize_BodySliders();
            _characterCreationManager.Randomize_ColorSliders();
        }

    }

    /// <summary>
    /// The name, password and message lines are saved exactly as typed, empty text included.
    /// </summary>
    public void Save_HostSettingsToProfile()
    {
        ServerHostSettings_Profile _setProfile = new ServerHostSettings_Profile()
        {
            _serverName             = _serverNameInput.text,
            _serverPassword         = _serverPasswordInput.text,
            // an empty or non-numeric field keeps the current host setting
            _maxAllowedConnections  = int.TryParse(_serverMaxConnectionsInput.text, out int _maxConnections) ? _maxConnections : ProfileDataManager._current._hostSettingsProfile._maxAllowedConnections,
            _serverPort             = int.TryParse(_serverPortInput.text, out int _port) ? _port : ProfileDataManager._current._hostSettingsProfile._serverPort,
            _motd_1                 = _serverMotd1Input.text,
            _motd_2                 = _serverMotd2Input.text,
            _motd_3                 = _serverMotd3Input.text
        };
        ProfileDataManager._current.Save_HostSettingsData(_setProfile);
    }

    /// <summary>
    /// Port and connection limit are shown as decimal text, so they can be read back by
    /// Save_HostSettingsToProfile.
    /// </summary>
    public void Load_HostSettings()
    {
        ServerHostSettings_Profile _profile = ProfileDataManager._current._hostSettingsProfile;
        _serverNameInput.text                     = _profile._serverName;
        _serverPasswordInput.text                 = _profile._serverPassword;
        _serverPortInput.text                     = $"{_profile._serverPort}";
        _serverMaxConnectionsInput.text           = $"{_profile._maxAllowedConnections}";
        _serverMotd1Input.text                    = _profile._motd_1;
        _serverMotd2Input.text                    = _profile._motd_2;
        _serverMotd3Input.text                    = _profile._motd_3;
    }



    public void Open_SettingsMenu()
    {
        SettingsManager._current.Open_SettingsMenu();
        // The main menu canvas and bar are hidden while settings are open; Set_MenuCondition shows
        // them again on the next switch to the main menu.
        _mainMenuCanvasObject.SetActive(false);
        _mainMenuSelectionBarObject.SetActive(false);
    }

    /// <summary>
    /// The raw int becomes the NetworkInitCondition that later picks the path in
    /// Select_CharacterFile and the header text.
    /// </summary>
    public void Set_HostMode(int _value) => _networkInitCondition = (NetworkInitCondition)_value;

    public void Init_SingleplayerHost()
    {
        if (NetworkServer.active) return;

        // Mirror's dontListen stops the server from accepting remote connections, so singleplayer
        // serves only the local client.
        NetworkServer.dontListen = true;
        AtlyssNetworkManager._current._inSoloMode  = true;
        AtlyssNetworkManager._current._inServerMode = false;
        AtlyssNetworkManager._current.StartHost();
    }

    public void Init_MultiplayerHost()
    {
        if (NetworkServer.active) return;

        AtlyssNetworkManager._current._inSoloMode = false;
        AtlyssNetworkManager._current._inServerMode = false;
        AtlyssNetworkManager._current.StartHost();
    }

    /// <summary>
    /// Runs a server with no local client and moves to the Dedicated_Server condition. No canvas in
    /// Set_MenuCondition matches that condition, so all of them are hidden.
    /// </summary>
    public void Init_MultiplayerServer()
    {
        if (NetworkServer.active) return;

        AtlyssNetworkManager._current._inSoloMode       = false;
        AtlyssNetworkManager._current._inServerMode     = true;
        AtlyssNetworkManager._current.StartServer();
        Set_MenuCondition((byte)MainMenuCondition.Dedicated_Server);
    }

    public void Connect_ToServer()
    {
        // Only one attempt can run: any connected, connecting or active client makes this a no-op.
        if (NetworkClient.isConnected) return;
        if (NetworkClient.isConnecting) return;
        if (NetworkClient.active) return;
        StartCoroutine(Attempt_Connection());
    }

    IEnumerator Attempt_Connection()
    {
        string _setAddress              = _ipAddressField.text;
        if (string.IsNullOrEmpty(_setAddress))
            _setAddress                 = "localhost";

        HostConsole._current.Init_NetworkStatusMessage("Attempting to connect to " + _setAddress + " (F2 Cancels)");
        // The status message is shown 0.35 seconds before the client starts.
        yield return new WaitForSeconds(0.35f);

        // Checked again after the wait with IsNullOrWhiteSpace, so an address of only spaces also
        // becomes localhost.
        if(string.IsNullOrWhiteSpace(_ipAddressField.text))
            _setAddress = "localhost";

        AtlyssNetworkManager._current.networkAddress = _setAddress;
        AtlyssNetworkManager._current.StartClient();

        // Cancel Connection
        while (NetworkClient.isConnecting)
        {
            // F2 stops and disconnects the client and ends the attempt without a failure message
            // or a return to the main menu.
            if(Input.GetKeyDown(KeyCode.F2))
            {
                AtlyssNetworkManager._current.StopClient();
                NetworkClient.Disconnect();
                yield break;
            }
            // Waits one frame per loop so the key check and connection state update each frame.
            yield return null;
        }

        // Send Character File if connected.
        if(NetworkClient.isConnected)
        {
            HostConsole._current.Init_NetworkStatusMessage("Connection successful! Verifying...");
            _inputPassword = _passwordField.text;
            // Send_CharacterFile then switches to in-game and sends the file, with the password
            // stored just above.
            _characterSelectManager.Send_CharacterFile();
        }

        // Reset, if failed to connect.
        else
        {
            // Reached when connecting ends without a connection; the menu goes back to the main
            // screen, which also clears the address and password fields.
            HostConsole._current.Init_NetworkStatusMessage("Connection to server failed. (" + _setAddress + ")");
            Set_MenuCondition((byte)MainMenuCondition.MainMenu);
        }    
    }

}
