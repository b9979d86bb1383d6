// Stand-in for Mirror's NetworkBehaviour (network state read from its NetworkIdentity, the SyncVar setter the weaver would call), not Mirror's code.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity identity;
        ulong hookGuard;
        readonly List<SyncObject> syncObjects = new List<SyncObject>();

        // Mirror keeps the NetworkIdentity on the root; a behaviour uses the nearest one on itself or a parent.
        public NetworkIdentity netIdentity
        {
            get
            {
                for (Transform t = transform; identity == null && t != null; t = t.parent)
                    identity = t.GetComponent<NetworkIdentity>();
                return identity;
            }
        }

        public uint netId => netIdentity?.netId ?? 0;
        public bool isServer => netIdentity?.isServer == true;
        public bool isClient => netIdentity?.isClient == true;
        public bool isLocalPlayer => netIdentity?.isLocalPlayer == true;
        public bool isOwned => netIdentity?.isOwned == true;
        public bool isClientOnly => isClient && !isServer;
        public bool isServerOnly => isServer && !isClient;
        public NetworkConnectionToClient connectionToClient => netIdentity?.connectionToClient;

        protected void InitSyncObject(SyncObject syncObject) => syncObjects.Add(syncObject);

        // stores the value; the hook (old, new) runs when it changed, but not again from inside its own hook
        protected void GeneratedSyncVarSetter<T>(T value, ref T field, ulong dirtyBit, Action<T, T> OnChanged)
        {
            if (EqualityComparer<T>.Default.Equals(value, field)) return;
            T old = field;
            field = value;
            if (OnChanged == null || (hookGuard & dirtyBit) != 0) return;
            hookGuard |= dirtyBit;
            try { OnChanged(old, value); }
            finally { hookGuard &= ~dirtyBit; }
        }

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
        public virtual void OnStartLocalPlayer() { }
    }
}
