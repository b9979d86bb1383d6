// Stand-in for Mirror's NetworkIdentity (the spawn state of one networked object and its start/stop callbacks), not Mirror's code.
using System;
using UnityEngine;

namespace Mirror
{
    public sealed class NetworkIdentity : MonoBehaviour
    {
        public uint netId { get; internal set; }
        public bool isServer { get; private set; }
        public bool isClient { get; private set; }
        public bool isOwned { get; private set; }
        public bool isLocalPlayer => NetworkClient.localPlayer == this;
        public NetworkConnectionToClient connectionToClient { get; internal set; }

        // spawned by NetworkServer.SpawnObjects: on server stop it is unspawned, not destroyed
        internal bool sceneObject;

        internal void StartServer()
        {
            isServer = true;
            ForEach(b => b.OnStartServer());
        }

        internal void StartClient()
        {
            if (isClient) return;
            isClient = true;
            ForEach(b => b.OnStartClient());
            // Ownership here goes only to objects whose connection is the host's own client
            // connection; Mirror instead sets it from the owner flag in the spawn message each
            // client receives.
            if (connectionToClient != null && connectionToClient == NetworkClient.serverConnection)
            {
                isOwned = true;
                ForEach(b => b.OnStartAuthority());
            }
            if (isLocalPlayer) ForEach(b => b.OnStartLocalPlayer());
        }

        internal void StopClient()
        {
            if (!isClient) return;
            if (isOwned) ForEach(b => b.OnStopAuthority());
            ForEach(b => b.OnStopClient());
            isClient = false;
            isOwned = false;
        }

        internal void StopServer()
        {
            if (!isServer) return;
            ForEach(b => b.OnStopServer());
            isServer = false;
        }

        // like Mirror, a failing callback is logged and the others still run
        void ForEach(Action<NetworkBehaviour> callback)
        {
            foreach (NetworkBehaviour behaviour in GetComponentsInChildren<NetworkBehaviour>(true))
            {
                if (behaviour.netIdentity != this) continue;
                try { callback(behaviour); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        void OnDestroy()
        {
            if (netId != 0) NetworkServer.UnSpawn(this);
        }
    }
}
