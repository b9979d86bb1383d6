// Interacting in Sanctum: picking up items, portals, the world portal's zone selection, triggers and dungeon keys, field zones.
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The base constructor has already booted the game when this seed is set, so entering the world is
/// repeatable. Tests that seed again later override it.
/// </summary>
public class InteractTests : GameTest
{
    public InteractTests() => Random.InitState(7);


    // Runs commands and returns what the game logged meanwhile.
    static string Logs(params string[] lines)
    {
        // Only the message text of each log is kept; the stack trace and log type are ignored.
        var log = new System.Text.StringBuilder();
        Application.LogCallback add = (text, stack, type) => log.AppendLine(text);
        // The handler is added before the commands run and removed after them, so only what they
        // log is returned.
        Application.logMessageReceived += add;
        Run(lines);
        Application.logMessageReceived -= add;
        return log.ToString();
    }

    /// <summary>
    /// Each drop holds one unit of the item plus the given currency, in the player's current scene.
    /// An empty item name with currency 5 produces the "Crowns" pickup checked below.
    /// </summary>
    static ItemObject Drop(string item, int currency, Vector3 at, NetworkIdentity tag = null) =>
        ItemObject.Server_DropItemObject(new ItemStruct { _itemName = item, _quantity = 1 }, currency, at, Player._mainPlayer.gameObject.scene, tag);

    [Fact]
    public void InteractKeyPicksUpTheItemOnTheGround()
    {
        // Entering without creeps keeps spawned creeps from reaching the spots these tests walk
        // to.
        var inventory = EnterWithoutCreeps().GetComponent<PlayerInventory>();
        // Breads sums the quantities of every Bread stack, so the count is right whether a pickup
        // grows a stack or adds a new one.
        int Breads() => inventory._heldItems.Where(i => i._itemName == "Bread").Sum(i => i._quantity);
        int held = Breads();
        Run("hold S 30");
        Assert.Equal("PICK UP", Get("InGameUI._contextPromptText"));
        Assert.Equal("True", Get("PlayerInteract._interactReticleObject.gameObject.activeSelf"));
        Assert.Equal("(0.00, 0.95, -6.00)", Get("PlayerInteract._interactReticleObject.position"));

        Run("press E", "frames 5");
        Assert.Equal(held + 1, Breads());
        // Picking up removes the ground object itself, not only its prompt, and the reticle is
        // then hidden.
        Assert.DoesNotContain(Object.FindObjectsOfType<ItemObject>(), i => i.name == "Bread");
        Assert.Equal("", Get("InGameUI._contextPromptText"));
        Assert.Equal("False", Get("PlayerInteract._interactReticleObject.gameObject.activeSelf"));
    }

    [Fact]
    public void PickupAddsCurrencyRefusesFullSlotsAndLeavesOthersItems()
    {
        var inventory = EnterWithoutCreeps().GetComponent<PlayerInventory>();
        int crowns = inventory._currentCurrency;
        Drop("", 5, new Vector3(0f, 0.5f, -2f));
        Run("frames 2");
        Assert.Equal("PICK UP", Get("InGameUI._contextPromptText"));
        Assert.Contains("Picked up Crowns. (+5)", Logs("press E", "frames 5"));
        Assert.Equal(crowns + 5, inventory._currentCurrency);

        // an item tagged for another player is left alone.
        var other = Drop("Bread", 0, new Vector3(0f, 0.5f, -2f), Object.FindObjectOfType<WorldPortal>().GetComponent<NetworkIdentity>());
        Run("frames 30", "press E", "frames 5");
        Assert.Equal("", Get("InGameUI._contextPromptText"));
        // Unity's bool conversion of an object is false once it is destroyed, so this checks that
        // the tagged drop is still there.
        Assert.True(other);
        NetworkServer.Destroy(other.gameObject);

        // the consumable slots are full: the bread stays where it is.
        int held = inventory._heldItems.Count;
        // Setting the cap to the number of slots in use leaves no free consumable slot.
        inventory._maxInventoryStruct._maxConsumableItemSlots = inventory._usedConsumableItemSlots;
        Run("frames 2", "hold S 30");
        Assert.Contains("Full Consumable Inventory", Logs("press E", "frames 5"));
        Assert.Equal(held, inventory._heldItems.Count);
        Assert.Contains(Object.FindObjectsOfType<ItemObject>(), i => i.name == "Bread");
    }

    [Fact]
    public void InteractKeySendsThePlayerThroughAnOpenPortal()
    {
        var player = EnterWithoutCreeps();
        var combat = player.GetComponent<PlayerCombat>();
        // The weapon is drawn first so the test can see the teleport sheath it again.
        combat._currentSheathCondition = WeaponSheathCondition.Unsheathed;
        Run("hold D 30");
        Assert.Equal("To Outer Sanctum", Get("InGameUI._portalCaptionText"));
        Assert.Equal("1", Get("InGameUI._portalCaptionGroup.alpha"));
        Assert.Equal("TELEPORT", Get("InGameUI._contextPromptText"));

        Run("press E", "frames 2");
        Assert.Equal("OuterSanctum", player.gameObject.scene.name);
        // Two frames after pressing E, the player is already in the OuterSanctum scene at its
        // spawn point, but still Loading_Game. The command buffer is around 2.3, and the caption
        // is cleared.
        Assert.Equal(new Vector3(0f, 2.5f, 0f), Pos);
        Assert.Equal(WeaponSheathCondition.Sheathed, combat._currentSheathCondition);
        Assert.Equal("portalInteract", Get("PlayerSound._aSrcGeneral.lastPlayedClip"));
        Assert.InRange(float.Parse(Get("PlayerInteract._currentCommandBuffer"), System.Globalization.CultureInfo.InvariantCulture), 2.3f, 2.35f);
        Assert.Equal("0", Get("InGameUI._portalCaptionGroup.alpha"));
        Assert.Equal(GameCondition.Loading_Game, player._currentGameCondition);
        // Sixty frames finish the load, and the game condition returns to In_Game in a field zone.
        Run("frames 60");
        Assert.Equal(GameCondition.In_Game, player._currentGameCondition);
        Assert.Equal(ZoneType.Field, player._playerZoneType);
        Assert.Contains(Object.FindObjectsOfType<MapInstance>(), m => m._mapName == "Outer Sanctum");
    }

    [Fact]
    public void WorldPortalOpensZoneSelectionAndSendsThePlayerToTheSelectedZone()
    {
        var player = EnterWithoutCreeps();
        Run("hold W 30");
        Assert.Equal("True", Get("ZoneSelectionManager._isOpen"));
        Assert.Equal("True", Get("ZoneSelectionManager._zoneSelectElement.isEnabled"));
        Assert.Equal("TELEPORT", Get("InGameUI._contextPromptText"));
        // Host prints a list as its count followed by the items, so "2 [...]" means two zone
        // entries.
        Assert.Equal("2 [ZoneEntry(Clone), ZoneEntry(Clone)]", Get("ZoneSelectionManager._zoneSelectPrefabs"));
        Assert.Equal("Outer Sanctum", Get("ZoneSelectionEntry[1]._zoneTitleText"));
        Assert.Equal("safeZoneIcon", Get("ZoneSelectionEntry[0]._zoneIcon.sprite"));
        Assert.Equal("fieldZoneIcon", Get("ZoneSelectionEntry[1]._zoneIcon.sprite"));
        // While zone selection is open, the cursor is unlocked and visible so entries can be
        // clicked.
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);

        // Select_Entry moves the selector mark to entry 1 and removes it from entry 0. E then
        // sends the player to that entry's zone, at (0, 2, 0) rather than the 2.5 height the
        // portal walk uses.
        Run("call ZoneSelectionEntry[1].Select_Entry", "frames 1");
        Assert.Equal("True", Get("ZoneSelectionEntry[1]._zoneSelector.activeSelf"));
        Assert.Equal("False", Get("ZoneSelectionEntry[0]._zoneSelector.activeSelf"));
        Run("press E", "frames 60");
        Assert.Equal("OuterSanctum", player.gameObject.scene.name);
        Assert.Equal(new Vector3(0f, 2f, 0f), Pos);
        Assert.Equal(GameCondition.In_Game, player._currentGameCondition);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void ZoneSelectionPagesByEightClosesWhenWalkingAwayAndTethersInPlace()
    {
        var player = EnterWithoutCreeps();
        var portal = Object.FindObjectOfType<WorldPortal>();
        var slots = portal._worldPortalSlots;
        // Ten slots alternate between the two original entries. With 8 entries per page, this
        // makes two pages: 8 on the first and 2 on the second.
        portal._worldPortalSlots = Enumerable.Range(0, 10).Select(i => slots[i % 2]).ToArray();
        Run("hold W 30");
        Assert.Equal("2", Get("ZoneSelectionManager._zoneSelectContentContainers").Split(' ')[0]);
        Assert.Equal("8", Get("ZoneSelectionManager._zoneSelectContentContainers[0].transform.childCount"));
        Assert.Equal("False", Get("ZoneSelectionManager._previousPageButton.interactable"));
        Assert.Equal("True", Get("ZoneSelectionManager._nextPageButton.interactable"));

        // Turning a page selects its first entry: index 8 on page 2, and index 0 again after
        // stepping back with -1.
        Run("call ZoneSelectionManager._nextPageButton.onClick.Invoke", "frames 1");
        Assert.Equal("False", Get("ZoneSelectionManager._zoneSelectContentContainers[0].activeSelf"));
        Assert.Equal("True", Get("ZoneSelectionManager._zoneSelectContentContainers[1].activeSelf"));
        Assert.Equal(8, portal._selectedPortalEntry);
        Assert.Equal("False", Get("ZoneSelectionManager._nextPageButton.interactable"));
        Run("call ZoneSelectionManager.Change_ZoneSelectionPage -1", "frames 1");
        Assert.Equal("True", Get("ZoneSelectionManager._zoneSelectContentContainers[0].activeSelf"));
        Assert.Equal(0, portal._selectedPortalEntry);

        // Walking away from the portal closes the selection, locks the camera again and locks the
        // cursor.
        Run("hold S 20");
        Assert.Equal("False", Get("ZoneSelectionManager._isOpen"));
        Assert.Equal("False", Get("CameraFunction.unlockedCamera"));
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // the first slot has no sub-scene: the player stays in Sanctum, put at its spawn point.
        Run("hold W 30", "press E", "frames 2");
        Assert.Equal("Sanctum", player.gameObject.scene.name);
        Assert.Equal(new Vector3(0f, 2.5f, 0f), Pos);
    }

    [Fact]
    public void InteractKeyPullsTheLeverAndTheDoorWantsItsKey()
    {
        EnterWithoutCreeps();
        // This walk ends at the lever. Pulling it marks trigger 0 as used and triggers creep
        // spawner 1.
        Run("hold A 23", "hold W 30");
        Assert.Equal("INTERACT", Get("InGameUI._contextPromptText"));
        Run("press E", "frames 2");
        Assert.Equal("True", Get("InteractTrigger[0]._wasInteractedWith"));
        Assert.Equal("True", Get("CreepSpawner[1]._isTriggered"));
        Run("frames 60");
        // After the lever is used, no prompt returns even 60 frames later.
        Assert.Equal("", Get("InGameUI._contextPromptText")); // used once

        Run("hold D 44");
        Assert.Equal("INTERACT", Get("InGameUI._contextPromptText"));
        // Without the ruby key the door only logs a message and is not marked as used. With the
        // key set, and 60 frames to pass, the same press opens it.
        Assert.Contains("The door is locked. It needs a Ruby Key.", Logs("press E", "frames 2"));
        Assert.Equal("False", Get("InteractTrigger[1]._wasInteractedWith"));
        Run("set PlayerDungeoneering._hasRubyKey true", "frames 60", "press E", "frames 2");
        Assert.Equal("True", Get("InteractTrigger[1]._wasInteractedWith"));
    }

    [Fact]
    public void FieldZonePicksASessionContainerUnlessAQuestRuns()
    {
        EnterWithoutCreeps();
        // Seeding again after entering makes the session pick in the field zone repeatable.
        Random.InitState(3);
        Run("hold D 30", "press E", "frames 60");
        var field = Object.FindObjectOfType<FieldZoneInstance>();
        // The other index is found as 1 - chosen, which treats the field zone as having exactly
        // two containers, 0 and 1.
        int chosen = field._GameSessionIndex, other = 1 - chosen;
        var env = field.GetComponent<MapInstance>()._environmentGroup.transform;
        var picked = field._gameSessionContainers[chosen];
        var left = field._gameSessionContainers[other];
        // In the chosen container, environment objects are shown and parented under the map's
        // environment group, and network objects are spawned with a nonzero netId. The other
        // container stays hidden and unspawned, with a netId of 0.
        Assert.True(picked._environmentObjects[0].activeSelf);
        Assert.Equal(env, picked._environmentObjects[0].transform.parent);
        Assert.True(picked._networkObjects[0].gameObject.activeSelf);
        Assert.NotEqual(0u, picked._networkObjects[0].netId);
        Assert.False(left._environmentObjects[0].activeSelf);
        Assert.False(left._networkObjects[0].gameObject.activeSelf);
        Assert.Equal(0u, left._networkObjects[0].netId);

        field.GetComponent<MapInstance>()._questName = "Slime Trouble";
        // With a quest name set on the map, starting the session again under six different seeds
        // never changes the chosen index, and the other container stays off.
        for (int seed = 0; seed < 6; seed++) { Random.InitState(seed); field.Init_GameSession(); }
        Assert.Equal(chosen, field._GameSessionIndex);
        Assert.False(left._networkObjects[0].gameObject.activeSelf);
    }
}
