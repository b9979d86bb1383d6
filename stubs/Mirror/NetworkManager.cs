// Stand-in for Mirror's NetworkManager (starts and stops host, server and client in one process and calls overridable hooks), not Mirror's code.
using UnityEngine;

namespace Mirror
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; internal set; }

        public string networkAddress = "localhost";
        public int maxConnections = 100;
        public bool autoCreatePlayer = true;
        public GameObject playerPrefab;

        // Unity messages are virtual so a subclass can override them and call base
        public virtual void Awake() => singleton = this;
        public virtual void Start() { }
        public virtual void Update() { }
        public virtual void LateUpdate() => NetworkClient.Tick(Time.unscaledDeltaTime);

        public virtual void OnDestroy()
        {
            if (singleton != this) return;
            if (NetworkServer.active && NetworkClient.active) StopHost();
            else
            {
                StopClient();
                StopServer();
            }
            singleton = null;
        }

        public void StartServer()
        {
            if (NetworkServer.active)
            {
                Debug.LogWarning("Server already started.");
                return;
            }
            SetupServer();
            NetworkServer.SpawnObjects();
        }

        public void StartClient()
        {
            if (NetworkClient.active)
            {
                Debug.LogWarning("Client already started.");
                return;
            }
            SetupClient();
            NetworkClient.Connect(networkAddress);
            OnStartClient();
        }

        // the host's own client connects at once, as connection 0, even when the server does not listen
        public void StartHost()
        {
            if (NetworkServer.active || NetworkClient.active)
            {
                Debug.LogWarning("Server or client already started.");
                return;
            }
            SetupServer();
            OnStartHost();
            NetworkServer.SpawnObjects();
            SetupClient();
            NetworkClient.Connect("localhost");
            OnStartClient();
            NetworkClient.Connected(0);
        }

        void SetupServer()
        {
            NetworkServer.OnConnectedEvent = OnServerConnect;
            NetworkServer.OnDisconnectedEvent = OnServerDisconnect;
            NetworkServer.Listen(maxConnections);
            OnStartServer();
        }

        void SetupClient()
        {
            NetworkClient.OnConnectedEvent = OnClientConnect;
            NetworkClient.OnDisconnectedEvent = ClientDisconnected;
        }

        // every way a client ends (StopClient, NetworkClient.Disconnect, failed attempt, server stop) comes here once
        void ClientDisconnected()
        {
            OnClientDisconnect();
            OnStopClient();
            NetworkClient.Shutdown();
        }

        public void StopHost()
        {
            OnStopHost();
            StopClient();
            StopServer();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.Shutdown();
        }

        public void StopClient() => NetworkClient.Disconnect();

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartHost() { }
        public virtual void OnStopHost() { }
        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);
        public virtual void OnClientDisconnect() { }

        // the client asks the in-process server for a player
        public virtual void OnClientConnect()
        {
            // Mirror's OnClientConnect first marks the client ready and, with autoCreatePlayer,
            // sends an AddPlayerMessage that the server answers through OnServerAddPlayer. Here no
            // ready message or player request is sent: OnServerAddPlayer is called directly with
            // NetworkClient.serverConnection.
            if (autoCreatePlayer) OnServerAddPlayer(NetworkClient.serverConnection);
        }

        /// <summary>
        /// Mirror's default places the new player at a start position from GetStartPosition when
        /// one exists. This stub instantiates playerPrefab with the prefab's own position and
        /// rotation.
        /// </summary>
        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
            => NetworkServer.AddPlayerForConnection(conn, Instantiate(playerPrefab));
    }
}
