// Stand-in for Mirror's NetworkClient (one client that connects only to a listening server in the same process), not Mirror's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using UnityEngine;

namespace Mirror
{
    public static class NetworkClient
    {
        public static bool isConnecting { get; private set; }
        public static bool isConnected { get; private set; }
        public static bool active => isConnecting || isConnected;
        public static bool ready { get; private set; }
        public static NetworkConnection connection { get; private set; }
        public static NetworkIdentity localPlayer { get; private set; }

        internal static NetworkConnectionToClient serverConnection; // the server's end of this client's connection
        internal static Action OnConnectedEvent, OnDisconnectedEvent;
        static readonly Dictionary<Type, Delegate> handlers = new Dictionary<Type, Delegate>();
        static string address;
        static float connectTime;

        internal static void Connect(string serverAddress)
        {
            address = serverAddress;
            connectTime = 0f;
            isConnecting = true;
        }

        // a connect attempt reaches a listening server of this process at localhost/127.x after 0.1 s, else fails after 2 s
        internal static void Tick(float deltaTime)
        {
            if (!isConnecting) return;
            connectTime += deltaTime;
            // Unlike Mirror, where the transport makes the connection and a full server
            // disconnects the client after it connects, here a full server just leaves the attempt
            // to time out.
            bool reachable = NetworkServer.active && !NetworkServer.dontListen && IsLoopback(address)
                && NetworkServer.connections.Count < NetworkServer.maxConnections;
            if (reachable && connectTime >= 0.1f) Connected(NetworkServer.NextConnectionId());
            else if (connectTime >= 2f) Disconnect();
        }

        static bool IsLoopback(string host)
            => string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
            || (IPAddress.TryParse(host, out IPAddress ip) && IPAddress.IsLoopback(ip));

        internal static void Connected(int connectionId)
        {
            isConnecting = false;
            isConnected = true;
            ready = true;
            connection = new NetworkConnectionToServer { isReady = true };
            serverConnection = new NetworkConnectionToClient(connectionId, address) { isReady = true };
            NetworkServer.AddConnection(serverConnection);
            OnConnectedEvent?.Invoke();
            foreach (NetworkIdentity identity in NetworkServer.spawned.Values.ToArray())
                if (ready) identity.StartClient();
        }

        internal static void SetLocalPlayer(NetworkIdentity identity)
        {
            localPlayer = identity;
            if (connection != null) connection.identity = identity;
        }

        public static void Send<T>(T message) where T : struct, NetworkMessage
        {
            if (isConnected) connection.Send(message);
            else Debug.LogError("NetworkClient.Send: not connected to a server.");
        }

        public static void RegisterHandler<T>(Action<T> handler) where T : struct, NetworkMessage
            => handlers[typeof(T)] = handler;

        internal static void Receive<T>(T message) where T : struct, NetworkMessage
        {
            if (handlers.TryGetValue(typeof(T), out Delegate handler)) ((Action<T>)handler)((T)MessageCopy.Copy(message));
            else Debug.LogWarning("NetworkClient: no handler registered for " + typeof(T).Name);
        }

        // ends a connection or a connect attempt; the server side learns of it first
        public static void Disconnect()
        {
            if (!active) return;
            if (isConnected)
            {
                foreach (NetworkIdentity identity in NetworkServer.spawned.Values.ToArray()) identity.StopClient();
                NetworkConnectionToClient conn = serverConnection;
                SetLocalPlayer(null);
                connection = null;
                serverConnection = null;
                isConnected = false;
                ready = false;
                NetworkServer.RemoveConnection(conn);
            }
            isConnecting = false;
            OnDisconnectedEvent?.Invoke();
        }

        public static void Shutdown()
        {
            OnConnectedEvent = OnDisconnectedEvent = null;
            Disconnect();
            handlers.Clear();
            address = null;
            connectTime = 0f;
        }
    }
}
