/*
 * Interactable portal. On interact, it asks the map instance manager to move the interacting peer
 * from its current scene to the portal's subscene and spawn point.
 */
using Mirror;
using UnityEngine;

public class Portal : NetworkBehaviour, IInteractable
{
    [Header("Portal")]
    public bool _isPortalOpen = true;
    public ScenePortal _scenePortal;

    public void OnInteract(NetworkIdentity _netID)
    {
        AtlyssNetworkManager._current._mapInstanceManager.Init_SendPeer_ToScene(_netID.connectionToClient, _netID.gameObject.scene.path, _scenePortal._subScene, _scenePortal._spawnPointTag);
    }
}
