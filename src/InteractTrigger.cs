/*
 * Network component holding an interaction's requirements (a key press and an optional dungeon
 * key) plus the last interacting identity. Init_InvokeTrigger sets the interacted flag before
 * firing the UnityEvent, so listeners already see it set.
 */
using Mirror;
using UnityEngine;
using UnityEngine.Events;

public class InteractTrigger : NetworkBehaviour
{
    [Header("Interact Trigger")]
    public bool _requireInteractionKey = true;
    public bool _wasInteractedWith = false;
    public NetworkIdentity _lastNetID = null;

    [Header("Dungeon Key")]
    public bool _requireDungeonKey = false;
    public DungeonKey_Type _dungeonKeyType = DungeonKey_Type.Ruby;

    [Header("Trigger Event")]
    public UnityEvent _onTriggerEvent = new UnityEvent();

    public void Init_InvokeTrigger()
    {
        _wasInteractedWith = true;
        _onTriggerEvent.Invoke();
    }
}
