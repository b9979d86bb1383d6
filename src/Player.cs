using System;
using Mirror;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// this is the player base script that handles all player-relevant actions that need to be registered across both the server and client.
public class Player : NetworkBehaviour
{
    public static Player _mainPlayer; //reference to the local player's own instance of this character.

    // auxiliary player script calls.
    private PlayerMove _pMove;
    private PlayerStats _pStats;
    private PlayerCombat _pCombat;
    private PlayerVisual _pVisual;
    private StatusEntity _statusEntity;

    // general network sync variables.
    [Header("Player General Params")]
    [SyncVar] public string _nickname = "null";
    [SyncVar(hook = nameof(OnGameConditionChange))] public GameCondition _currentGameCondition = GameCondition.Loading_Game;
    [SyncVar(hook = nameof(OnPlayerConditionChange))] public PlayerCondition _currentPlayerCondition = PlayerCondition.Connecting;
    [SyncVar(hook = nameof(OnVersusConditionChange))] public VersusCondition _currentVersusCondition = VersusCondition.Pve;
    [SyncVar] public ZoneType _playerZoneType = ZoneType.Safe;
    [SyncVar] public PlayerAction _currentPlayerAction = PlayerAction.Idle;
    [SyncVar] public bool _isHostPlayer = false;
    [SyncVar(hook = nameof(OnPlayerIFrame))] public bool _inIFrame = false;
    /// <summary>
    /// Each setter passes its own power-of-two dirty bit (1, 2, 4, 16, 32, 64, 128, 256) so only
    /// changed fields are sent. Assign through these properties, not the raw fields, or the change
    /// is neither synced nor hooked on the host.
    /// </summary>
    public string Network_nickname { get => _nickname; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _nickname, 1UL, null); }
    public GameCondition Network_currentGameCondition { get => _currentGameCondition; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currentGameCondition, 2UL, OnGameConditionChange); }
    public PlayerCondition Network_currentPlayerCondition { get => _currentPlayerCondition; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currentPlayerCondition, 4UL, OnPlayerConditionChange); }
    public ZoneType Network_playerZoneType { get => _playerZoneType; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _playerZoneType, 16UL, null); }
    public PlayerAction Network_currentPlayerAction { get => _currentPlayerAction; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _currentPlayerAction, 32UL, null); }
    public bool Network_isHostPlayer { get => _isHostPlayer; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _isHostPlayer, 64UL, null); }
    public bool Network_inIFrame { get => _inIFrame; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _inIFrame, 128UL, OnPlayerIFrame); }
    public bool Network_isHurt { get => _isHurt; [param: System.Runtime.InteropServices.In] set => GeneratedSyncVarSetter(value, ref _isHurt, 256UL, OnPlayerHurt); }

    // local player status.
    [Header("Local Conditions")]
    [Tooltip("This is set to true when the player is loading into a map or connecting to the server.")] public bool _bufferingStatus = false;
    [Tooltip("This is set to true when the player is looking in the Tab menu or on the general game menu.")] public bool _inUI = false;
    [Tooltip("This is set to true when the player is currently in the chat input field box.")] public bool _inChat = false;

    // hurt buffer.
    [Header("Player Hurt Buffer")]
    [SyncVar(hook = nameof(OnPlayerHurt))] public bool _isHurt = false;
    public float _currentHurtBuffer = 0f;
    private float _currentIFrameBuffer = 0f;
    
    // player world UI.
    [Header("Player World UI")]
    [SerializeField] private Text _nicknameText = null;
    [SerializeField] private GameObject[] _NonLocalPlayerDisableObjects;
    private string _lvlDisp;
    
    //this piece of code is used to display your player as hurt, showing hit-effects for a short while.
    void OnPlayerHurt(bool oldBool, bool newBool)
    {
        if (newBool)
        {
            _pVisual._raceModelRenderMod.Tint_Shader(Color.red);
            // Stops the shader refresh so the red tint stays until the hurt flag clears.
            _pVisual._raceModelRenderMod._RefreshShader = false;
            _pVisual._hurtCloudEffect.Play();
            _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 0f);
        }
        else
        {
            // Turns the refresh back on so the normal shader returns.
            _pVisual._raceModelRenderMod.Enable_RefreshShader();
            _pVisual._playerRaceModel.Set_EyeCondition(EyeCondition.Hurt, 2.25f);
        }
    }
    void OnPlayerIFrame(bool _oldBool, bool _newBool) { } //hook that fires once the _inIFrame boolean value is changed.

    // method that's fired when the game condition is changed.
    void OnGameConditionChange(GameCondition oldCondition, GameCondition newCondition)
    {
        // executed code when condition change occurs.
        if (isLocalPlayer)
        {
            // Only the owning client changes its own load screen, camera and movement.
            switch (newCondition)
            {
                case GameCondition.Loading_Game:
                    LoadSceneManager._current.Init_LoadScreen();
                    break;
                case GameCondition.In_Game:
                    SettingsManager._current.Set_TextureFilterToggle();
                    LoadSceneManager._current.Disable_LoadScreen();
                    CameraFunction._current.unlockedCamera = false;
                    _pMove.Set_MovementAction(MovementAction.Idle);
                    break;
            }
        }

        // triggerable effects.
        switch (newCondition)
        {
            case GameCondition.In_Shop:
                _pVisual.RenderPlayerModel(false);
                break;
        }
    }

    // method that's fired when the player's condition is changed.
    void OnPlayerConditionChange(PlayerCondition oldCondition, PlayerCondition newCondition)
    {
        if (newCondition == PlayerCondition.Dead)
        {
            Player_OnDeath();
        }

        if (newCondition == PlayerCondition.Active)
        {
            // Layer 8 is where death plays "PreDeath", so this clears it when the player becomes
            // active again.
            _pVisual.Local_CrossFadeAnim("Empty", 0f, 8);
        }
    }

    // hook that fires when the versus condition is changed.
    void OnVersusConditionChange(VersusCondition oldCondition, VersusCondition newCondition) { }

    // Player script components references.
    private void Awake()
    {
        _pMove = GetComponent<PlayerMove>();
        _pStats = GetComponent<PlayerStats>();
        _pCombat = GetComponent<PlayerCombat>();
        _pVisual = GetComponent<PlayerVisual>();
        _statusEntity = GetComponent<StatusEntity>();
    }

    // runs once player is spawned.
    public override void OnStartAuthority()
    {
        base.OnStartAuthority();
        LoadSceneManager._current.Init_LoadScreen(); //while you're connecting, it'll show you the loading screen.
        // Only a host is both server and client, so this is false on a remote client.
        Network_isHostPlayer = isServer && isClient;
        _mainPlayer = this;
    }

    // This method executes all the conditional code that needs to be run at any given time.
    void Update()
    {
        // this is run every update method tick.
        _bufferingStatus = _currentPlayerCondition == PlayerCondition.Connecting || _currentGameCondition == GameCondition.Loading_Game;
        Handle_ClientConditions(); // for clients to handle their own peer conditions.
        Handle_ServerConditions(); // for the server-host machine to handle their connected peers.

        // to declutter unwanted gameobjects on a list of other player gameobjects.
        if (!isLocalPlayer)
        {
            // This runs every frame for remote players. A null entry in the array would throw.
            for (int i = 0; i < _NonLocalPlayerDisableObjects.Length; i++)
            {
                _NonLocalPlayerDisableObjects[i].SetActive(false);
            }
        }

        // for low health blinking notifier effect prompt.
        if (!_bufferingStatus)
        {
            if (_statusEntity._currentHealth <= 10 && _currentPlayerCondition == PlayerCondition.Active)
            {
                // The IsInvoking check stops a second repeat from stacking each frame. The flash
                // starts at once and repeats every 2.3 seconds.
                if (!IsInvoking(nameof(FlashPlayerLowHealth))) InvokeRepeating(nameof(FlashPlayerLowHealth), 0f, 2.3f);
            }
            else
            {
                // While buffering neither branch runs, so a flash that has already started keeps
                // repeating.
                CancelInvoke(nameof(FlashPlayerLowHealth));
            }
        }
    }

    // The method that is used to toggle the flashing red low-hp indicator. it is invoked repeatedly from the Update method.
    [ClientCallback]
    void FlashPlayerLowHealth()
    {
        if (!NetworkClient.active) return;
        _pVisual._raceModelRenderMod.Tint_Shader(Color.red);
        _pVisual._raceModelRenderMod.Enable_RefreshShader();
    }

    // method that will be ran solely on the client machine.
    [ClientCallback]
    void Handle_ClientConditions()
    {
        if (!NetworkClient.active) return;

        // Skipped on a host, so the name with the connection ID from Handle_ServerConditions is
        // kept.
        if (isClientOnly) //clientObject rename code.
        {
            gameObject.name = $"_player({_nickname})";
        }

        Handle_NameTag();// for displaying peer name tags

        // to make sure if any UI is opened that the player will also not have camera control locked behind any opened windows.
        if (isLocalPlayer)
        {
            // A free camera counts as UI unless the player is targeting an entity.
            _inUI = TabMenu._current._isOpen || HostConsole._current._isOpen || (CameraFunction._current.unlockedCamera && !GetComponent<PlayerTargeting>()._isTargetingEntity);
            _inChat = GetComponent<ChatBehaviour>()._focusedInChat || HostConsole._current._focusedInInput;
        }
    }

    // method for display peer names (and levels) via the world-cavas above the head.
    [ClientCallback]
    void Handle_NameTag()
    {
        if (!NetworkClient.active) return;

        // _mainPlayer is set in OnStartAuthority, so players handled before that frame skip the
        // tag.
        if (!_mainPlayer) return; //null ref exception if _mainPlayer object hasn't hooked in yet.

        //nametag displays when condition is met based on range and player's current scene.
        if (gameObject.scene != _mainPlayer.gameObject.scene || _bufferingStatus) { _nicknameText.transform.parent.gameObject.SetActive(false); return; }
        float _distancePosition = Vector3.Distance(transform.position, _mainPlayer.transform.position);
        // Name tags show only within 25.95 units of the local player.
        if (_distancePosition <= 25.95f) { _nicknameText.transform.parent.gameObject.SetActive(true); }
        else { _nicknameText.transform.parent.gameObject.SetActive(false); }

        // Later checks overwrite earlier ones. With the local player at level 10: level 7 (-3) is
        // lime, 8 (-2) is yellow, 15 (+5) is orange and 17 (+7) is red.
        int _levelDiffrence = _pStats._currentLevel - _mainPlayer._pStats._currentLevel;
        if (_levelDiffrence < -2) { _lvlDisp = $"<color=lime>(lv-{_pStats._currentLevel})</color>"; }
        if (_levelDiffrence >= -2) { _lvlDisp = $"<color=yellow>(lv-{_pStats._currentLevel})</color>"; }
        if (_levelDiffrence >= 5) { _lvlDisp = $"<color=orange>(lv-{_pStats._currentLevel})</color>"; }
        if (_levelDiffrence >= 7) { _lvlDisp = $"<color=red>(lv-{_pStats._currentLevel})</color>"; }

        _nicknameText.text = $"{_nickname} <b>{_lvlDisp}</b>";
    }

    // this function is dedicated to running server-sided actions from the main host.
    [ServerCallback]
    void Handle_ServerConditions()
    {
        if (!NetworkServer.active) return;

        gameObject.name = $"[connID: {connectionToClient.connectionId}] _player({_nickname})"; // for manageable indexing.

        // The flags are read before the buffers are decremented, so they turn false one frame
        // after a buffer runs out.
        Network_inIFrame = _currentIFrameBuffer > 0f;
        // Whatever sets _currentHurtBuffer drives the hurt visuals on every client through this
        // flag.
        Network_isHurt = _currentHurtBuffer > 0f;
        // A buffer can end slightly below zero; only the sign is tested.
        if (_currentIFrameBuffer > 0f) { _currentIFrameBuffer -= Time.deltaTime; }
        if (_currentHurtBuffer > 0f) { _currentHurtBuffer -= Time.deltaTime; }
    }

    // method for applying I-Frames to the player.
    [ServerCallback]
    public void Set_IFrame(float _time)
    {
        if (!NetworkServer.active) return;

        _currentIFrameBuffer = _time;
        // Set directly so the flag is true in this frame, before Handle_ServerConditions next
        // reads the buffer.
        Network_inIFrame = true;
    }

    //runs the list of player events that happen on the player character's death.
    public void Player_OnDeath()
    {
        // The hook runs on clients too; only a host also interrupts combat here.
        if (isServer)
        {
            _pCombat.Server_InterruptCombat(true);
        }

        _pVisual.Local_CrossFadeAnim("Idle", 0f, 0);
        _pVisual.Local_CrossFadeAnim("PreDeath", 0f, 8);
    }

    // save profile.
    [TargetRpc]
    public void Target_SaveProfile()
    {
        // Skips saving while loading or connecting.
        if (_bufferingStatus) return;
        ProfileDataManager._current.Save_ProfileData();
    }

    // TARGET RPCS & CMDS
    [Command] public void Cmd_SceneTransport(string _subScene, string _spawnTag)
    {
        // This runs on the server. The weapon is sheathed before the peer is sent on, with its
        // current scene path as the source.
        _pCombat.Network_currentSheathCondition = WeaponSheathCondition.Sheathed;
        MapInstancingManager _instanceManager = AtlyssNetworkManager._current._mapInstanceManager;
        NetworkIdentity _identity = GetComponent<NetworkIdentity>();
        _instanceManager.Init_SendPeer_ToScene(_identity.connectionToClient, gameObject.scene.path, _subScene, _spawnTag);
    }

    // sets the zone instance and title of the map the server sent this peer to.
    [TargetRpc]
    public void Target_SetZoneInstance(string _scenePath)
    {
        if (!isLocalPlayer) return;

        foreach (GameObject _root in UnityEngine.SceneManagement.SceneManager.GetSceneByPath(_scenePath).GetRootGameObjects())
        {
            MapInstance _mapInstance = _root.GetComponentInChildren<MapInstance>();
            // The first root object with a MapInstance in its children sets the zone and title.
            if (!_mapInstance) continue;

            InGameUI._current._setInstance = _mapInstance;
            InGameUI._current.ZoneTitlePrompt(_mapInstance._mapName, _mapInstance._zoneType);
            break;
        }
    }
}
