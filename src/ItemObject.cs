/*
 * A networked pickup that carries an item stack or a currency amount, plus the identity of the
 * player it is tagged for. The server creates one through Server_DropItemObject. Each instance
 * looks up its item asset by name in Start. Interacting marks it picked up and removes it.
 */
using System.Runtime.InteropServices;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ItemObject : NetworkBehaviour, IInteractable
{
    [Header("Item Object")]
    [SyncVar] public NetworkIdentity _taggedID = null;
    /// <summary>
    /// Writes go through these properties so that each sync var is flagged with its own dirty bit.
    /// </summary>
    public NetworkIdentity Network_taggedID { get => _taggedID; [param: In] set => GeneratedSyncVarSetter(value, ref _taggedID, 1UL, null); }

    [SyncVar] public ItemStruct _itemStruct;
    [SyncVar] public int _currencyDropAmount = 0;
    public ItemStruct Network_itemStruct { get => _itemStruct; [param: In] set => GeneratedSyncVarSetter(value, ref _itemStruct, 2UL, null); }
    public int Network_currencyDropAmount { get => _currencyDropAmount; [param: In] set => GeneratedSyncVarSetter(value, ref _currencyDropAmount, 4UL, null); }
    public ScriptableItem _foundItem = null;

    [Header("Pickup Conditions")]
    public bool _canPickUp = true;
    public bool _isPickedUp = false;
    public bool _localPickup = false;

    private void Start()
    {
        _foundItem = GameManager._current.LocateItem(_itemStruct._itemName);
    }

    public void OnInteract(NetworkIdentity _netID)
    {
        _isPickedUp = true;
        // On the server, NetworkServer.Destroy removes it for every client; elsewhere, only the
        // local copy is destroyed.
        if (isServer) NetworkServer.Destroy(gameObject);
        else Destroy(gameObject);
    }

    public static ItemObject Server_DropItemObject(ItemStruct _itemStruct, int _currencyDropAmount, Vector3 _position, Scene _scene, NetworkIdentity _taggedID)
    {
        GameObject _droppedObj = Instantiate(AtlyssNetworkManager._current._networkObjectLibrary._itemObject, _position, Quaternion.identity);
        ItemObject _itemObj = _droppedObj.GetComponent<ItemObject>();
        _itemObj.Network_itemStruct = _itemStruct;
        _itemObj.Network_currencyDropAmount = _currencyDropAmount;
        _itemObj.Network_taggedID = _taggedID;
        // The object is moved into the target scene before NetworkServer.Spawn, so it spawns in
        // that scene.
        SceneManager.MoveGameObjectToScene(_droppedObj, _scene);
        NetworkServer.Spawn(_droppedObj);
        return _itemObj;
    }
}
