// Stand-in for Mirror's NetworkServer (an in-process server: connections, spawned objects, message handlers), not Mirror's code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public static class NetworkServer
    {
        public static bool active { get; private set; }
        public static bool dontListen;
        public static NetworkConnectionToClient localConnection { get; private set; }
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();

        internal static int maxConnections;
        internal static Action<NetworkConnectionToClient> OnConnectedEvent, OnDisconnectedEvent;
        static readonly Dictionary<Type, Delegate> handlers = new Dictionary<Type, Delegate>();
        static int nextConnectionId = 1;
        static uint nextNetId = 1;

        /// <summary>
        /// This only stores the limit and marks the server active. Mirror's Listen also starts the
        /// transport unless dontListen is set, while here nothing starts listening and this method
        /// ignores dontListen.
        /// </summary>
        public static void Listen(int maxConns)
        {
            maxConnections = maxConns;
            active = true;
        }

        // disconnects every client, unspawns scene objects, destroys spawned ones and forgets everything
        public static void Shutdown()
        {
            foreach (NetworkConnectionToClient conn in connections.Values.ToArray()) conn.Disconnect();
            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                bool sceneObject = identity.sceneObject;
                UnSpawn(identity);
                if (!sceneObject) UnityEngine.Object.Destroy(identity.gameObject);
            }
            active = false;
            dontListen = false;
            localConnection = null;
            connections.Clear();
            spawned.Clear();
            handlers.Clear();
            OnConnectedEvent = OnDisconnectedEvent = null;
            maxConnections = 0;
            nextConnectionId = 1;
            nextNetId = 1;
        }

        /// <summary>
        /// A second registration for the same message type silently replaces the first. Mirror logs
        /// a warning when RegisterHandler replaces a handler.
        /// </summary>
        public static void RegisterHandler<T>(Action<NetworkConnectionToClient, T> handler) where T : struct, NetworkMessage
            => handlers[typeof(T)] = handler;

        public static void SendToAll<T>(T message) where T : struct, NetworkMessage
        {
            foreach (NetworkConnectionToClient conn in connections.Values.ToArray()) conn.Send(message);
        }

        internal static void Receive<T>(NetworkConnectionToClient conn, T message) where T : struct, NetworkMessage
        {
            if (handlers.TryGetValue(typeof(T), out Delegate handler))
                ((Action<NetworkConnectionToClient, T>)handler)(conn, (T)MessageCopy.Copy(message));
            else
                Debug.LogWarning("NetworkServer: no handler registered for " + typeof(T).Name);
        }

        internal static int NextConnectionId() => nextConnectionId++;

        internal static void AddConnection(NetworkConnectionToClient conn)
        {
            connections[conn.connectionId] = conn;
            if (conn.connectionId == 0) localConnection = conn;
            OnConnectedEvent?.Invoke(conn);
        }

        internal static void RemoveConnection(NetworkConnectionToClient conn)
        {
            if (!connections.Remove(conn.connectionId)) return;
            if (localConnection == conn) localConnection = null;
            OnDisconnectedEvent?.Invoke(conn);
        }

        // OnStartServer, then (with a connected local client) OnStartClient, OnStartAuthority for the owner, OnStartLocalPlayer
        public static void Spawn(GameObject obj, NetworkConnectionToClient ownerConnection = null)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (!active || identity == null)
            {
                Debug.LogError("Cannot spawn " + obj.name + (active ? ": it has no NetworkIdentity." : ": the server is not active."));
                return;
            }
            if (identity.netId != 0) return;
            identity.netId = nextNetId++;
            spawned[identity.netId] = identity;
            if (ownerConnection != null) identity.connectionToClient = ownerConnection;
            identity.StartServer();
            if (NetworkClient.ready) identity.StartClient();
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
            if (identity == null || conn.identity != null)
            {
                Debug.LogError("AddPlayerForConnection: " + player.name + (identity == null ? " has no NetworkIdentity." : ": the connection already has a player."));
                return false;
            }
            conn.identity = identity;
            conn.isReady = true;
            identity.connectionToClient = conn;
            if (conn == NetworkClient.serverConnection) NetworkClient.SetLocalPlayer(identity);
            Spawn(player, conn);
            return true;
        }

        // every active, not yet spawned NetworkIdentity in the loaded scenes
        public static bool SpawnObjects()
        {
            if (!active) return false;
            // Mirror also spawns scene objects that start inactive, activating them first. Here
            // only the objects this search returns are spawned, each marked sceneObject so that
            // Shutdown unspawns it rather than destroying it.
            foreach (NetworkIdentity identity in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>())
            {
                if (identity.netId != 0) continue;
                identity.sceneObject = true;
                Spawn(identity.gameObject);
            }
            return true;
        }

        public static void UnSpawn(GameObject obj)
        {
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null) UnSpawn(identity);
        }

        internal static void UnSpawn(NetworkIdentity identity)
        {
            if (identity.netId == 0) return;
            identity.StopClient();
            identity.StopServer();
            if (NetworkClient.localPlayer == identity) NetworkClient.SetLocalPlayer(null);
            NetworkConnectionToClient conn = identity.connectionToClient;
            if (conn != null && conn.identity == identity) conn.identity = null;
            identity.connectionToClient = null;
            spawned.Remove(identity.netId);
            identity.netId = 0;
        }

        public static void Destroy(GameObject obj)
        {
            UnSpawn(obj);
            UnityEngine.Object.Destroy(obj);
        }

        // destroys the connection's player and every other object it owns
        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            foreach (NetworkIdentity identity in spawned.Values.ToArray())
                if (identity.connectionToClient == conn) Destroy(identity.gameObject);
            conn.identity = null;
        }
    }
}
