/*
 * Extends Mirror's NetworkManager and routes lifecycle events to the game's helpers. When the
 * server starts, it registers ProfileDataSender's handler for the profile message, and that
 * handler creates each player. When the server stops, it unloads the map instances. When a client
 * leaves, it passes that player's scene and object to Server_UnloadIfEmpty. Client lifecycle
 * events and incoming ServerMessages become status lines in HostConsole, which must already be
 * awake. Other scripts reach this manager through the static _current.
 */
using Mirror;
using UnityEngine;

public class AtlyssNetworkManager : NetworkManager
{
    public static AtlyssNetworkManager _current;

    [Header("Atlyss Network Manager")]
    public bool _inSoloMode = false;
    public bool _inServerMode = false;
    public MapInstancingManager _mapInstanceManager = null;
    public ProfileDataSender _profileDataSender = null;
    public NetworkObjectLibrary _networkObjectLibrary;

    [Header("Server Settings")]
    public string _serverName = string.Empty;
    public string _serverPassword = string.Empty;
    public string _serverMotd1 = string.Empty;
    public string _serverMotd2 = string.Empty;
    public string _serverMotd3 = string.Empty;

    public override void Awake()
    {
        base.Awake();
        _current = this;
        // Players are not spawned when a client connects; Server_ReceiveCharacterFileData creates
        // each player once its profile message arrives.
        autoCreatePlayer = false;
    }

    #region Server
    public override void OnStartServer()
    {
        base.OnStartServer();
        NetworkServer.RegisterHandler<PlayerProfileDataMessage>(_profileDataSender.Server_ReceiveCharacterFileData);
        HostConsole._current.Init_NetworkStatusMessage("Server started.");
    }

    public override void OnStopServer()
    {
        base.OnStopServer();
        _mapInstanceManager.Server_UnloadAllInstances();
    }

    public override void OnServerDisconnect(NetworkConnectionToClient _conn)
    {
        // The player object is read before the base call, because Mirror's base OnServerDisconnect
        // destroys the connection's player.
        GameObject _playerObj = _conn.identity ? _conn.identity.gameObject : null;
        base.OnServerDisconnect(_conn);
        if (_playerObj) _mapInstanceManager.Server_UnloadIfEmpty(_playerObj.scene, _playerObj);
    }
    #endregion

    #region Client
    public override void OnStartClient()
    {
        base.OnStartClient();
        NetworkClient.RegisterHandler<ServerMessage>(Client_ReceiveServerMessage);
    }

    public override void OnClientConnect()
    {
        base.OnClientConnect();
        HostConsole._current.Init_NetworkStatusMessage("Connected to server.");
    }

    public override void OnClientDisconnect()
    {
        base.OnClientDisconnect();
        HostConsole._current.Init_NetworkStatusMessage("Disconnected from server.");
    }

    public override void OnStopClient()
    {
        base.OnStopClient();
        HostConsole._current.Init_NetworkStatusMessage("Client stopped.");
        // The Unity null check lets the client stop cleanly when no MainMenuManager exists in the
        // loaded scene.
        if (MainMenuManager._current) MainMenuManager._current.Set_MenuCondition((byte)MainMenuCondition.MainMenu);
    }

    void Client_ReceiveServerMessage(ServerMessage _message) => HostConsole._current.Init_NetworkStatusMessage(_message.servMsg);
    #endregion
}
