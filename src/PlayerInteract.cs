using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using Mirror;
using TMPro;

/// <summary>
/// Runs the interact loop for the local player. Each frame it scans for nearby interactables, shows
/// the reticle and prompt, and sends a command when the key is held. The server repeats the reach,
/// open and ownership checks before acting.
/// </summary>
public class PlayerInteract : NetworkBehaviour
{
    Player _player = null;
    PlayerMove _pMove = null;
    PlayerCombat _pCombat = null;
    PlayerInventory _pInventory = null;
    PlayerVisual _pVisual = null;
    PlayerSound _pSound = null;
    PlayerTargeting _pTargeting = null;
    /// <summary>
    /// Mirrors _currentCommandBuffer &gt; 0. While true, _unableToInteract is true, so no new
    /// command can be sent until the buffer runs out.
    /// </summary>
    bool _bufferCommandRequest = false;

    [Header("Interact Reticle")]
    [SerializeField] Transform _interactReticleObject = null;
    [SerializeField] Transform _interactReticleContainer = null;
    [SerializeField] GameObject _interactReticlePrefab = null;

    /// <summary>
    /// Set by the trigger and item handlers and cleared when the scan finds nothing. The portal
    /// handlers never set it, so portals show a prompt but no reticle.
    /// </summary>
    Transform _interactableObj = null;

    /// <summary>
    /// Seconds left before another interact command may be sent. For example, 0.85 at 60 fps clears
    /// after about 51 frames.
    /// </summary>
    float _currentCommandBuffer = 0;
    bool _unableToInteract
    {
        // Read every frame. When it is true, Handle_InteractControl hides the prompts and also
        // closes an open zone selection.
        get
        {
            // If player is typing into chat... (Do Not Allow)
            if (_player._inChat)
            {
                return true;
            }
            // If player is in UI... (Do Not Allow)
            else if (_player._inUI && !ZoneSelectionManager._current._isOpen)
            {
                // UI blocks interaction except the zone selection UI. That UI is opened by
                // Handle_WorldPortalInteractQueue while the player stands at a world portal, so it
                // must not close itself.
                return true;
            }
            // If the player has opened the tab menu and the world selection UI is open... (Do Not Allow)
            else if (TabMenu._current._isOpen && ZoneSelectionManager._current._isOpen)
            {
                return true;
            }
            // If player is currently buffering... (Do Not Allow)
            else if (_player._bufferingStatus)
            {
                return true;
            }
            // If the command buffer system requested a new buffer window... (Do Not Allow)
            else if (_bufferCommandRequest)
            {
                return true;
            }
            // If player is currently attempting any kind of action... (Do Not Allow)
            else if (_player._currentPlayerAction != PlayerAction.Idle || _player._currentPlayerCondition != PlayerCondition.Active)
            {
                // Update already returns for any condition other than Active, so in practice only
                // the action test decides here.
                return true;
            }
            // If player is charging either melee & ranged weapon... (Do Not Allow)
            else if (_pCombat._isChargingWeapon || _pTargeting._isTargetingEntity)
            {
                // Targeting an entity blocks interaction too, not only charging.
                return true;
            }
            // Should be able to interact...
            else
            {
                return false;
            }
        }
    }

    bool _isInteractionInput
    {
        // GetKey is true on every frame the key is held. The command buffer is what keeps a held
        // key from sending a command each frame.
        get
        {
            // Given an interaction input...
            return Input.GetKey(InputControlManager.current.interact);
        }
    }

    void Awake()
    {
        // Every sibling component is expected on this GameObject. Later code dereferences these
        // fields without null checks.
        _player = GetComponent<Player>();
        _pInventory = GetComponent<PlayerInventory>();
        _pMove = GetComponent<PlayerMove>();
        _pCombat = GetComponent<PlayerCombat>();
        _pVisual = GetComponent<PlayerVisual>();
        _pSound = GetComponent<PlayerSound>();
        _pTargeting = GetComponent<PlayerTargeting>();

        // Turn off reticle (unnecessary)...
        _interactReticleObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Order matters. The scan picks _interactableObj before the reticle is placed on it, and the
    /// countdown runs last, so a buffer set this frame is already counting down by the next check.
    /// </summary>
    void Update()
    {
        // If not local player, don't run the rest of the code...
        if (!isLocalPlayer) { return; }

        // If the player is currently buffering, dont run the rest of the code...
        if (_player._bufferingStatus) { return; }

        // If the player is currently not in play, don't run the rest of the code...
        if (_player._currentPlayerCondition != PlayerCondition.Active) { return; }

        // Handle interact control...
        Handle_InteractControl();

        // Handle display of reticle...
        Handle_InteractReticleDisplay();

        // Handle buffer time...
        Handle_CommandBufferParams();
    }

    /// <summary>
    /// Handles request for interaction, manages the buffer time for the next interact command request. (Local)
    /// </summary>
    [ClientCallback]
    void Handle_CommandBufferParams()
    {
        // The countdown may go below zero. Only a value above zero counts as buffering, so any
        // leftover negative simply ends the buffer.
        if (_currentCommandBuffer > 0)
        {
            // If interact properties are currently buffering, then count down...
            _currentCommandBuffer -= Time.deltaTime;
        }

        // Set bool...
        _bufferCommandRequest = _currentCommandBuffer > 0 ? true : false;
    }

    /// <summary>
    /// Handles the reticle display above interactable targets. (Local)
    /// </summary>
    [ClientCallback]
    void Handle_InteractReticleDisplay()
    {
        // If not interactable object, hide reticle...
        if ((_unableToInteract || !_interactableObj) && (_interactReticleObject))
        {
            // Hiding reparents the reticle to the player. On the next visible frame, the else
            // branch reads a non-null parent as "just revealed": it plays the blip once, pops the
            // scale to 9.5 and detaches the reticle. Handle_InteractControl then lerps the scale
            // toward 2.5 each frame.
            UI_HideReticle();
        }
        // Given an interactable object...
        else
        {
            // If given a dropped item...
            if (_interactableObj.GetComponent<ItemObject>())
            {
                // Items already picked up, and currency drops tagged to a player, get no reticle.
                // The early return skips positioning for them.
                ItemObject foundItemObj = _interactableObj.GetComponent<ItemObject>();

                // If found item object is being picked up or already been picked up, ignore it...
                if (foundItemObj._isPickedUp || (foundItemObj._currencyDropAmount > 0 && foundItemObj.Network_taggedID))
                {
                    _interactReticleObject.gameObject.SetActive(false);
                    return;
                }
            }

            // If reticle is still under a transforms parent, unassign it...
            if (_interactReticleObject.transform.parent != null)
            {
                // Play interact sound...
                _pSound._aSrcInteractBlip.Play();

                // Set localScale...
                _interactReticleObject.localScale = Vector3.one * 9.5f;

                // Seperate reticle from player...
                _interactReticleObject.SetParent(null);
            }

            // Enable reticle...
            _interactReticleObject.gameObject.SetActive(true);

            // Follow interact-able target...
            _interactReticleObject.position = _interactableObj.transform.position + new Vector3(0, 0.45f, 0);
        }
    }

    /// <summary>
    /// Hides the reticle and returns it to the player. (Local)
    /// </summary>
    void UI_HideReticle()
    {
        // If reticle is already hidden, skip...
        if (!_interactReticleObject.gameObject.activeInHierarchy)
        {
            // The early return means the reparent and deactivate steps run only once per hide.
            return;
        }

        // Return reticle to player...
        _interactReticleObject.SetParent(transform);
        // Being parented back to the player is the state the display step checks to replay the
        // reveal.
        _interactReticleObject.localPosition = Vector3.zero;

        // Disable reticle...
        _interactReticleObject.gameObject.SetActive(false);
    }

    /// <summary>
    /// Whether the object's collider is within the reach of the interact scan around this player. (Server)
    /// </summary>
    /// <param name="_target"></param>
    bool Server_WithinInteractReach(Component _target)
    {
        // Measures from the player's position to the nearest point on the target's collider, so a
        // large object counts from its surface. The radius must stay equal to the 2.35 scan
        // radius. A target without a Collider is never in reach.
        Collider _collider = _target.GetComponent<Collider>();

        // Same reach as the scan in Handle_InteractControl...
        return _collider && Vector3.Distance(_collider.ClosestPoint(transform.position), transform.position) <= 2.35f;
    }

    /// <summary>
    /// Handles the interacting with game objects as well as supporting functions involved. (Local)
    /// </summary>
    [ClientCallback]
    void Handle_InteractControl()
    {
        // If player is disabled from interacting, skip...
        if (_unableToInteract)
        {
            // Hide reticle object...
            if (_interactReticleObject)
            {
                // Only reparents here. Deactivation is left to UI_HideReticle in the display step.
                _interactReticleObject.SetParent(transform);
            }

            // Hide UI...
            InGameUI._current.ContextPrompt(false, string.Empty);
            // Clears both the context prompt and the portal caption, since either may have been
            // shown last frame.
            InGameUI._current.DisablePortalCaption();

            // Check if user is currently in world selection UI...
            if (ZoneSelectionManager._current._isOpen)
            {
                // Free camera to robot head again...
                CameraFunction._current.unlockedCamera = false;
                // Undoes the cursor unlock and camera unlock made in
                // Handle_WorldPortalInteractQueue. Clearing _isOpen also restores the _inUI block
                // in _unableToInteract.
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
                ZoneSelectionManager._current._isOpen = false;
            }
        }
        // If player is able to interact...
        else
        {
            // If interact-able target exists...
            if (_interactReticleObject)
            {
                // Update reticle localScale...
                _interactReticleObject.localScale = Vector3.Lerp(_interactReticleObject.localScale, Vector3.one * 2.5f, 25.5f * Time.deltaTime);
            }
            // If interact-able target doesn't exists...
            else
            {
                // Spawn reticle object...
                GameObject spawnReticle = Instantiate(_interactReticlePrefab, transform.position, Quaternion.identity, _interactReticleContainer);
                // The new reticle starts under the container with the prefab's scale.
                // Handle_InteractReticleDisplay then takes over positioning.
                _interactReticleObject = spawnReticle.transform;
            }

            // Create emtpy array for new collider...
            Collider[] foundColliders = new Collider[1];

            // Scan for closest object...
            gameObject.scene.GetPhysicsScene().OverlapSphere(transform.position, 2.35f, foundColliders, LayerMask.GetMask("Interactable"), QueryTriggerInteraction.Ignore);

            // Check if found any...
            for (int i = 0; i < foundColliders.Length; i++)
            {
                // If the collider found is empty/doesn't exist, skip & disable custom reticle prefab...
                if (foundColliders[i] == null)
                {
                    // Hide UI...
                    InGameUI._current.ContextPrompt(false, string.Empty);
                    // Reached when the one-slot OverlapSphere buffer stayed empty: nothing on the
                    // Interactable layer within 2.35, with trigger colliders ignored. Only one
                    // candidate is ever examined per frame. If it is skipped by a continue, no
                    // other object is tried and the previous target is kept.
                    InGameUI._current.DisablePortalCaption();

                    // Check if user is currently in world selection UI...
                    if (ZoneSelectionManager._current._isOpen)
                    {
                        // Free camera to robot head again...
                        CameraFunction._current.unlockedCamera = false;
                        // Walking away from a world portal closes zone selection the same way.
                        Cursor.lockState = CursorLockMode.Locked;
                        Cursor.visible = false;
                        ZoneSelectionManager._current._isOpen = false;
                    }

                    // Reset sharedInput object...
                    _interactableObj = null;
                }
                else
                {
                    /* ItemObject... */

                    // If found target has an ItemObject tag...
                    if (foundColliders[i].gameObject.TryGetComponent(out ItemObject foundItemObj))
                    {
                        // If found object is null...
                        if (!foundItemObj)
                        {
                            // Nothing to interact with...
                            continue;
                        }

                        // If item is privately owned by another player (other than self)...
                        if (foundItemObj.Network_taggedID && foundItemObj.Network_taggedID != netIdentity)
                        {
                            // Interactable/owned by someone else...
                            continue;
                        }

                        // Call function to handle user interaction with dropped item...
                        Handle_ItemObjectInteractQueue(foundItemObj);

                        // Break auto loop...
                        break;
                    }

                    /* Portals... */

                    // If found target has a Portal tag...
                    if (foundColliders[i].gameObject.TryGetComponent(out Portal foundPortal))
                    {
                        // If player is currently in jump state...
                        if (_pMove._currentMovementAction == MovementAction.Jumping)
                        {
                            // Interactable animation conflict...
                            continue;
                        }

                        // If this world portal isn't open...
                        if (!foundPortal._isPortalOpen)
                        {
                            // Portal is not open...
                            continue;
                        }

                        // Call function to handle user interaction with portal...
                        Handle_PortalInteractQueue(foundPortal);

                        // Break auto loop...
                        break;
                    }

                    /* World Portals... */

                    // If found target has a WorldPortal tag...
                    if (foundColliders[i].gameObject.TryGetComponent(out WorldPortal foundWorldPortal))
                    {
                        // If player is currently in jump state...
                        if (_pMove._currentMovementAction == MovementAction.Jumping)
                        {
                            // Interactable animation conflict...
                            continue;
                        }

                        // Call function to handle user interaction with world portal...
                        Handle_WorldPortalInteractQueue(foundWorldPortal);

                        // Break auto loop...
                        break;
                    }

                    /* Game Triggers... */

                    // If found target has an InteractTrigger tag...
                    if (foundColliders[i].gameObject.TryGetComponent(out InteractTrigger foundTrigger))
                    {
                        // If trigger can't be activated by interaction tag...
                        if (!foundTrigger._requireInteractionKey)
                        {
                            // This trigger can't be interacted with...
                            continue;
                        }

                        // If game trigger was already interacted with...
                        if (foundTrigger._wasInteractedWith)
                        {
                            // Trigger was already interacted with...
                            continue;
                        }

                        // Call function to handle user interaction with trigger...
                        Handle_GameTriggerInteractQueue(foundTrigger);

                        // Break auto loop...
                        break;
                    }
                }
            }

            // If interact request is buffering...
            if (_bufferCommandRequest)
            {
                // Hide UI...
                InGameUI._current.ContextPrompt(false, string.Empty);
            }
        }
    }

    #region Interactable Queue...

    /// <summary>
    /// Handle when user interacts with a trigger object. (Local)
    /// </summary>
    /// <param name="_foundTrigger"></param>
    [ClientCallback]
    void Handle_GameTriggerInteractQueue(InteractTrigger _foundTrigger)
    {
        // Assign sharedInput object...
        _interactableObj = _foundTrigger.transform;

        // Pop UI...
        InGameUI._current.ContextPrompt(true, "INTERACT");

        // Given the interaction action has key not been pressed (Stop)...
        if (!_isInteractionInput)
        {
            // The prompt and target are refreshed every frame in range. Only a held key goes on to
            // send the command.
            return;
        }

        // Interact button animation...
        _pVisual.Cmd_CrossFadeAnim("interact_button", 0.1f, 7);

        // Request server to process interaction...
        Cmd_InteractWithTrigger(_foundTrigger.netIdentity);

        // Set request buffer...
        _currentCommandBuffer = 0.85f;
    }

    /// <summary>
    /// Request server to process interaction between user and trigger. (Client To Server)
    /// </summary>
    /// <param name="_triggerID"></param>
    [Command]
    void Cmd_InteractWithTrigger(NetworkIdentity _triggerID)
    {
        // If id is null, skip...
        if (_triggerID == null)
        {
            // Commands run on the server with arguments chosen by the client. Each check below
            // repeats the client-side conditions rather than relying on the client's scan.
            return;
        }

        // Given locked dungeon door found...
        InteractTrigger foundTrigger = _triggerID.GetComponent<InteractTrigger>();

        // If it's no trigger, can't be interacted with, was already interacted with or is out of reach, skip...
        if (!foundTrigger || !foundTrigger._requireInteractionKey || foundTrigger._wasInteractedWith || !Server_WithinInteractReach(foundTrigger))
        {
            // Reach is checked against the same 2.35 radius the client scan uses.
            return;
        }

        // Give player dungeoneering...
        PlayerDungeoneering _pDungeoneering = GetComponent<PlayerDungeoneering>();

        // Give player chat...
        ChatBehaviour _chat = GetComponent<ChatBehaviour>();

        // Given the trigger requires a dungeon key whether it be sapphire, emerald, or ruby...
        if (foundTrigger._requireDungeonKey)
        {
            // Given player doesn't have the associated key with this entrance...
            switch (foundTrigger._dungeonKeyType)
            {
                // A missing key sends a chat message and stops. A matching key falls through to
                // invoke the trigger. Enum values other than these three pass with no key check.
                case DungeonKey_Type.Ruby:
                    if (!_pDungeoneering._hasRubyKey) { _chat.Target_RecieveMessage("The door is locked. It needs a Ruby Key."); return; } break;

                case DungeonKey_Type.Sapphire:
                    if (!_pDungeoneering._hasSapphireKey) { _chat.Target_RecieveMessage("The door is locked. It needs a Sapphire Key."); return; } break;

                case DungeonKey_Type.Emerald:
                    if (!_pDungeoneering._hasEmeraldKey) { _chat.Target_RecieveMessage("The door is locked. It needs an Emerald Key."); return; } break;
            }
        }

        // Associate last hit player of said object...
        foundTrigger._lastNetID = GetComponent<NetworkIdentity>();

        // Server invoke trigger...
        foundTrigger.Init_InvokeTrigger();

        // Set request buffer...
        _currentCommandBuffer = 0.85f;
    }

    #endregion

    #region Portal Queue...

    /// <summary>
    /// Handle when user interacts with a world portal object. (Local)
    /// </summary>
    /// <param name="_foundWorldPortal"></param>
    [ClientCallback]
    void Handle_WorldPortalInteractQueue(WorldPortal _foundWorldPortal)
    {
        // Set sharedInput object...
        ZoneSelectionManager._current._worldPortal = _foundWorldPortal;

        // If UI isn't open...
        if (!ZoneSelectionManager._current._isOpen)
        {
            // Send a request ASAP...
            ZoneSelectionManager._current.Refresh_ZoneEntries();

            // Reset current selection...
            _foundWorldPortal._SelectedPortalEntry = 0;
        }

        // Assume UI is going to open...
        ZoneSelectionManager._current._isOpen = true;

        // Pop UI...
        InGameUI._current.ContextPrompt(true, "TELEPORT");

        // Unlock cursor lock...
        Cursor.lockState = CursorLockMode.None;
        // Runs every frame in range, before the key check, so the zone list can be clicked while
        // standing at the portal. Handle_InteractControl restores the cursor lock once the portal
        // leaves the scan.
        CameraFunction._current.unlockedCamera = true;
        Cursor.visible = true;

        // Given the interaction action has key not been pressed (Stop)...
        if (!_isInteractionInput)
        {
            // Transport uses the slot at the selected entry. That selection resets to 0 only when
            // the UI is newly opened, so it holds while the player stays in range.
            return;
        }

        // Request scene transport...
        _player.Cmd_SceneTransport(_foundWorldPortal._worldPortalSlots[_foundWorldPortal._selectedPortalEntry]._subScene, _foundWorldPortal._worldPortalSlots[_foundWorldPortal._selectedPortalEntry]._spawnPointTag);

        // Play sound...
        _pSound._aSrcGeneral.PlayOneShot(_pSound._portalInteract, 0.85f);

        // Play animation...
        _pVisual.Cmd_CrossFadeAnim("Idle", 0.0f, 0);

        // If sub-scene is not tether...
        if (_foundWorldPortal._worldPortalSlots[_foundWorldPortal._SelectedPortalEntry]._subScene != string.Empty)
        {
            // Set request buffer...
            _currentCommandBuffer = 2.35f;
        }
        else
        {
            // Set request buffer...
            _currentCommandBuffer = 0.65f;
        }
    }

    /// <summary>
    /// Handle when user interacts with a portal object. (Local)
    /// </summary>
    /// <param name="_foundPortal"></param>
    [ClientCallback]
    void Handle_PortalInteractQueue(Portal _foundPortal)
    {
        // Pop UI...
        InGameUI._current.PortalCaptionPrompt(_foundPortal._scenePortal._portalCaptionTitle ?? "");
        // ?? passes an empty string in place of a null caption title.
        InGameUI._current.ContextPrompt(true, "TELEPORT");

        // Given the interaction action has key not been pressed (Stop)...
        if (!_isInteractionInput)
        {
            // An empty _subScene gives the short 0.65 s buffer. Any other scene gives 2.35 s,
            // which keeps repeat requests from being sent during the transfer.
            return;
        }

        // Reset ground constraint in the meantime...
        GetComponent<PlayerGroundConstraint>().Init_ResetConstraint(0.1f);

        // Request server to process interaction...
        Cmd_InteractWithPortal(this.netIdentity, _foundPortal);

        // Turn off animation...
        InGameUI._current.DisablePortalCaption();

        // Play sound...
        _pSound._aSrcGeneral.PlayOneShot(_pSound._portalInteract, 0.85f);

        // Play animation...
        _pVisual.Cmd_CrossFadeAnim("Idle", 0.0f, 0);

        // If sub-scene is not tether...
        if (_foundPortal._scenePortal._subScene != string.Empty)
        {
            // Set request buffer...
            _currentCommandBuffer = 2.35f;
        }
        else
        {
            // Set request buffer...
            _currentCommandBuffer = 0.65f;
        }
    }

    /// <summary>
    /// Request server to process interaction between player and portal. (Client To Server)
    /// </summary>
    /// <param name="_playerID"></param>
    /// <param name="_portal"></param>
    [Command]
    void Cmd_InteractWithPortal(NetworkIdentity _playerID, Portal _portal)
    {
        // If it's not this player, or the portal isn't open or is out of reach, skip...
        if (_playerID != netIdentity || !_portal || !_portal._isPortalOpen || !Server_WithinInteractReach(_portal))
        {
            // _playerID must equal this object's identity, so a client can only move its own
            // player. The weapon is sheathed before the portal's OnInteract runs.
            return;
        }

        // Relay request OnInteract function to server...
        _pCombat.Network_currentSheathCondition = WeaponSheathCondition.Sheathed;

        // Portal tag...
        _portal.OnInteract(_playerID);

        // Set request buffer...
        _currentCommandBuffer = 2.35f;
    }

    #endregion

    #region ItemObject Queue...

    /// <summary>
    /// Handle when user interacts with a item object. (Local)
    /// </summary>
    /// <param name="_foundItemObj"></param>
    [ClientCallback]
    void Handle_ItemObjectInteractQueue(ItemObject _foundItemObj)
    {
        // If object is not pick-able-uppable..
        if (!_foundItemObj._canPickUp)
        {
            // Interactable but unable to be used...
            return;
        }

        // If local pickup has not finished...
        if (_foundItemObj._localPickup)
        {
            // Wait until next buffer cycle...
            return;
        }

        // Assign sharedInput object...
        _interactableObj = _foundItemObj.transform;

        // Pop UI...
        if (!_foundItemObj._isPickedUp)
        {
            // An item picked up by the server but still in range shows no prompt. Pressing the key
            // can still send a request, which the server rejects.
            InGameUI._current.ContextPrompt(true, "PICK UP");
        }
        // If object is already picked up, don't allow user interaction...
        else
        {
            InGameUI._current.ContextPrompt(false, string.Empty);
        }

        // Given the interaction action has key not been pressed (Stop)...
        if (!_isInteractionInput)
        {
            // Past this point a pickup is requested once. _localPickup is set after the command is
            // sent, so later frames return early at the check above. That flag, not the short 0.1
            // s buffer, stops repeat requests.
            return;
        }

        // Check users inventory for space...
        if (_foundItemObj._foundItem)
        {
            // Item state determinants...
            bool _isTradeItem = _foundItemObj._foundItem._isEquipmentItem == false && _foundItemObj._foundItem._isConsumableItem == false;
            // An item with neither flag counts as a trade item. An item flagged as both equipment
            // and consumable must fit both limits. "Full" means used >= max, so a max of 0 always
            // refuses.
            bool _isEquipmentItem = _foundItemObj._foundItem._isEquipmentItem;
            bool _isConsumableItem = _foundItemObj._foundItem._isConsumableItem;

            // Given item is trade item...
            if (_isTradeItem)
            {
                // Given user doesn't have inventory space for this item...
                if (_pInventory._usedTradeItemSlots >= _pInventory._maxInventoryStruct._maxTradeItemSlots)
                {
                    // Show error prompt...
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Trade Item Inventory");

                    // Not enough space...
                    return;
                }
            }

            // Given item is consumable item...
            if (_isConsumableItem)
            {
                // Given user doesn't have inventory space for this item...
                if (_pInventory._usedConsumableItemSlots >= _pInventory._maxInventoryStruct._maxConsumableItemSlots)
                {
                    // Show error prompt...
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Consumable Inventory");

                    // Not enough space...
                    return;
                }
            }

            // Given item is equipment item...
            if (_isEquipmentItem)
            {
                // Given user doesn't have inventory space for this item...
                if (_pInventory._usedEquipmentSlots >= _pInventory._maxInventoryStruct._maxEquipmentSlots)
                {
                    // Show error prompt...
                    ErrorPromptTextManager.current.Init_ErrorPrompt("Full Equipment Inventory");

                    // Not enough space...
                    return;
                }
            }
        }

        // Request server to process interaction...
        Cmd_InteractWithItemObject(this.netIdentity, _foundItemObj.netIdentity);

        // Set local pickup...
        _foundItemObj._localPickup = true;

        // Set request buffer...
        _currentCommandBuffer = 0.1f;
    }

    /// <summary>
    /// Request server to process interaction between user and item. (Client To Server)
    /// </summary>
    /// <param name="_playerID"></param>
    /// <param name="_itemObjNetdID"></param>
    [Command]
    void Cmd_InteractWithItemObject(NetworkIdentity _playerID, NetworkIdentity _itemObjNetdID)
    {
        // If id is null, or the request isn't from this player, skip...
        if (_itemObjNetdID == null || _playerID != netIdentity)
        {
            // Skip...
            return;
        }

        // Retrieve item associated with ID & Call it's OnInteract function...
        ItemObject foundItemObj = _itemObjNetdID.GetComponent<ItemObject>();

        // If it's no item, or item has been picked-up...
        if (!foundItemObj || foundItemObj._isPickedUp)
        {
            // Skip...
            return;
        }

        // If object is not pick-able-uppable, is privately owned by another player or is out of reach...
        if (!foundItemObj._canPickUp || (foundItemObj.Network_taggedID && foundItemObj.Network_taggedID != netIdentity) || !Server_WithinInteractReach(foundItemObj))
        {
            // Skip...
            return;
        }

        // If this object is currency...
        if (foundItemObj._currencyDropAmount > 0)
        {
            // Give chat...
            string mssg = string.Format("Picked up {0}. (+{1})", GameManager._current._statLogics._currencyName, foundItemObj._currencyDropAmount);
            // The checks above and setting _isPickedUp below run in one server call, so a second
            // request for the same object fails the _isPickedUp test. Currency is added on the
            // server at once; for an amount of 25 the message reads "Picked up <currency name>.
            // (+25)". Any other item goes into _pickedUpItems, and the client later claims it
            // through Target_PickupItem and Cmd_GetItem.
            GetComponent<ChatBehaviour>().Target_GameLogicMessage(mssg);

            // Server side...
            _pInventory.AddCurrency(foundItemObj._currencyDropAmount);
        }
        else
        {
            // The item the client may now take with Cmd_GetItem...
            _pInventory._pickedUpItems.Add(foundItemObj._itemStruct);
        }

        // Send a callback to the client...
        Target_PickupItem(foundItemObj);

        // Relay request OnInteract function to server...
        foundItemObj.OnInteract(_playerID);

        // Set as picked up...
        foundItemObj._isPickedUp = true;

        // Set request buffer...
        _currentCommandBuffer = 0.25f;
    }

    /// <summary>
    /// Send a callback to the client upon successful item pickup on server.
    /// </summary>
    [TargetRpc]
    void Target_PickupItem(ItemObject _itemObj)
    {
        // Given item a currency item...
        if (_itemObj != null && _itemObj._currencyDropAmount > 0)
        {
            // Play SFX...
            _pSound._aSrcItemPickup.Play();
        }
        else
        {
            // If item object doesn't exist...
            if (_itemObj == null)
            {
                // Skip...
                return;
            }

            // Pickup quest item manually...
            _pSound._aSrcItemPickup.Play();

            // Store item...
            ItemStruct obtainedItemStruct = _itemObj._itemStruct;

            // Add item...
            _pInventory.Cmd_GetItem(obtainedItemStruct, 0, false);
        }
    }

    #endregion
}
