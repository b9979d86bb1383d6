// Inventory, equipment and quick slots: item lists, paper doll, using, dropping, equipping, quick slots, weapon quick swap.
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryTests : GameTest
{
    // Race 0: Imp (Bread, worn Cloth Shirt, Cloth Pants, Wooden Sword); 1: Kubold (Slime Gel, worn Leather Vest, Chaps, Iron Sword).
    static Player Enter(int race)
    {
        Random.InitState(7);
        // The menu goes to condition 1 and then 2 before the race is chosen. The name Pip is
        // typed, and 30 frames pass before CreateCharacter is called. The short frame waits
        // between calls let each menu change settle before the next command reads it.
        Run("call MainMenuManager.Set_MenuCondition 1", "frames 2", "call MainMenuManager.Set_MenuCondition 2", "frames 2", $"call CharacterCreationManager.SelectRace {race}",
            "set CharacterCreationManager._characterNameInputField Pip", "frames 30", "call CharacterCreationManager.CreateCharacter", "frames 2");
        // Entering ends by loading the newly created file through Select. The player returned is
        // the one that file brought into the game.
        return Select();
    }

    static Player Select()
    {
        // The 300-frame wait lets the character file finish loading. Only after that is the static
        // Player._mainPlayer read and returned.
        Run("call CharacterSelectManager.Select_CharacterFile", "frames 300");
        return Player._mainPlayer;
    }

    /// <summary>
    /// An item is added the way a pickup hands it over. The struct goes into _pickedUpItems first,
    /// then the same struct is passed to Cmd_GetItem. Two frames run so the inventory and the item
    /// menu show the new quantity before any assert.
    /// </summary>
    static void Give(string item, int quantity)
    {
        var s = new ItemStruct { _itemName = item, _quantity = quantity };
        Player._mainPlayer.GetComponent<PlayerInventory>()._pickedUpItems.Add(s); // as the server's pickup hands it over
        Player._mainPlayer.GetComponent<PlayerInventory>().Cmd_GetItem(s, 0, false);
        Run("frames 2");
    }

    // The last error prompt, cleared for the next one.
    static string Prompt()
    {
        // The error prompt's text is read and then blanked. Because of this, each Prompt call only
        // sees a message raised since the previous call.
        var t = (Text)Host.Get("ErrorPromptTextManager._errorPromptText");
        var s = t.text; t.text = "";
        return s;
    }

    static Color Tint(string image) => ((Image)Host.Get(image)).color;
    static StatusEntity Status => Player._mainPlayer.GetComponent<StatusEntity>();
    static int MaxHealth => Player._mainPlayer.GetComponent<PlayerStats>()._statStruct._maxHealth;
    /// <summary>
    /// This gives the name of the main texture on one material slot of the armor body mesh. The
    /// tests use slot 1 for the chest: it reads "tex_Cloth Shirt" when the shirt is worn and
    /// "clear" when it is not.
    /// </summary>
    static string Texture(RaceModelEquipDisplay e, int material) => e._armorBodyMesh.sharedMaterials[material].mainTexture.name;
    /// <summary>
    /// This is the race model shown in the item menu, the paper doll, not the player's model in the
    /// world. The equip test checks both this one and PlayerVisual._raceModelED.
    /// </summary>
    static RaceModelEquipDisplay Doll => ((PlayerRaceModel)Host.Get("ItemMenuCell._setRaceModel")).GetComponent<RaceModelEquipDisplay>();

    [Fact]
    public void HeldItemsAreListedUnderTheirTabsWithCurrencyAndThePaperDollTurns()
    {
        Enter(0);
        Give("Slime Gel", 3);
        Run("call PlayerInventory.AddCurrency 40", "press Tab", "frames 5");
        // Entries follow the held order. Bread is 0, the three starting gear items are 1 to 3, and
        // the given Slime Gel is 4. Each entry is parented under its own tab's content object.
        Assert.Equal("itemCell_consumableContent", Get("ItemListDataEntry[0].transform.parent"));
        Assert.Equal("itemCell_gearContent", Get("ItemListDataEntry[1].transform.parent"));
        Assert.Equal("itemCell_tradeContent", Get("ItemListDataEntry[4].transform.parent"));
        // The trade entry shows the quantity given, 3, as text.
        Assert.Equal("3", Get("ItemListDataEntry[4]._itemQuantityText"));
        Assert.Equal("Crowns", Get("ItemMenuCell._currencyNameTag"));
        Assert.Equal("40", Get("ItemMenuCell._currencyDisplayCounter"));
        // Switching to tab 2, the trade tab, leaves its content at scale one. The gear content
        // shrinks to zero scale, which hides it without deactivating it.
        Run("call ItemMenuCell.Init_InventoryTab 2");
        Assert.Equal("(1.00, 1.00, 1.00)", Get("ItemMenuCell._itemCell_tradeContent.localScale"));
        Assert.Equal(Vector3.zero, ((Transform)Host.Get("ItemMenuCell._itemCell_gearContent")).localScale);

        // the doll: race, proportions, worn gear.
        Assert.Equal("raceModel_Imp(Clone)", Get("ItemMenuCell._setRaceModel"));
        // Only the race 0 display is active on the doll. The race 1 display stays hidden.
        Assert.Equal("False", Get("ItemMenuCell._playerRaceModelDisplays[1].gameObject.activeSelf"));
        var app = ProfileDataManager._current._characterFile._appearanceProfile;
        // The doll's armature height scale comes from the character file's _heightWeight, so the
        // doll matches the saved proportions.
        Assert.Equal(app._heightWeight, Doll.GetComponent<PlayerRaceModel>()._armatureTransform.localScale.y);
        Assert.Equal("tex_Cloth Shirt", Texture(Doll, 1));
        var turn = (Transform)Host.Get("ItemMenuCell._raceModelDisplayContainer");
        // The container turns left for 30 frames, then stops, and ten more frames run. The
        // expected yaw is checked only to one decimal place.
        Run("call ItemMenuCell.Start_RaceModelDisplayRotation_Left", "frames 30", "call ItemMenuCell.Stop_RaceModelDisplayRotation", "frames 10");
        Assert.Equal(25f + 125.75f * 0.5f, turn.eulerAngles.y, 1);
        // Closing the menu with Tab puts the doll back at its starting 25 degrees.
        Run("press Tab", "frames 5");
        Assert.Equal(25f, turn.eulerAngles.y, 1);
    }

    [Fact]
    public void EatingBreadRestoresHealthAndIsUsedUp()
    {
        Enter(0);
        Give("Bread", 1);
        // Health is set to 50 so the heal can be measured. Eating adds 25 but is capped at
        // MaxHealth. For example, 50 becomes 75 unless the maximum is lower.
        Status._currentHealth = 50;
        // A left click on a consumable entry uses it. The 40 frames let the use and the menu
        // rebuild finish.
        Run("call ItemListDataEntry[0].OnPointerDown Left", "frames 40");
        Assert.Equal(System.Math.Min(75, MaxHealth), Status._currentHealth);
        // Bread starts at one from creation and one more is given, so one is left after the first
        // use.
        Assert.Equal("1", Get("ItemListDataEntry[0]._itemQuantityText"));
        // Starting 5 below the maximum shows the heal stops at MaxHealth rather than going past
        // it.
        Status._currentHealth = MaxHealth - 5;
        Run("call ItemListDataEntry[0].OnPointerDown Left", "frames 40");
        Assert.Equal(MaxHealth, Status._currentHealth);
        // The last Bread used removes it from the held items. Only the three worn gear items
        // remain, and the menu has one entry per item.
        Assert.Equal("3 [Cloth Shirt, Cloth Pants, Wooden Sword]", Get("PlayerInventory._scriptableItems"));
        Assert.Equal(3, Find<ItemMenuCell>()._listDataEntries.Count);
    }

    [Fact]
    public void UsingIsRefusedWhenFullDeadOrTownOnlyOutsideTown()
    {
        Enter(0);
        Give("Mana Tea", 2);
        // At full health the Bread is refused with the "Full" prompt.
        Run("call ItemListDataEntry[0].OnPointerDown Left", "frames 40");
        Assert.Equal("Full", Prompt());
        // Entry 4 is the Mana Tea, which sits after the three gear items. With mana full it is
        // refused as well, and both teas stay held.
        Run("call ItemListDataEntry[4].OnPointerDown Left", "frames 40");
        Assert.Equal("Full", Prompt());
        Assert.Equal("2", Get("PlayerInventory._heldItems[4]._quantity"));

        // mana tea is town-only: refused in the field even with mana missing, used in town.
        Run("set Player._mainPlayer.transform.position (10,2,-1.5)", "frames 5", "press E", "frames 60");
        Assert.Equal("Field", Get("Player._mainPlayer._playerZoneType"));
        // Mana is emptied so "Full" can no longer be the reason for a refusal. Only the zone rule
        // is left to refuse the tea.
        Status._currentMana = 0;
        Run("call ItemListDataEntry[4].OnPointerDown Left", "frames 40");
        Assert.Equal("Safe Zone Only", Prompt());
        Assert.Equal(0, Status._currentMana);
        // The zone is forced to Safe directly. The same click now raises mana from 0 to 20.
        Player._mainPlayer._playerZoneType = ZoneType.Safe;
        Run("call ItemListDataEntry[4].OnPointerDown Left", "frames 40");
        Assert.Equal(20, Status._currentMana);

        // Health is lowered first so the refusal can only come from the Dead condition. Health
        // staying at 10 shows nothing was eaten.
        Status._currentHealth = 10;
        Player._mainPlayer._currentPlayerCondition = PlayerCondition.Dead;
        Run("call ItemListDataEntry[0].OnPointerDown Left", "frames 40");
        Assert.Equal("You're Dead", Prompt());
        Assert.Equal(10, Status._currentHealth);
    }

    [Fact]
    public void DroppingPutsTheItemOrCurrencyOnTheGroundInFrontOfThePlayer()
    {
        var p = Enter(1);
        // The Kubold starts with one Slime Gel, so it holds five after Give. Dropping 3 from entry
        // 0 leaves the 2 asserted below.
        Give("Slime Gel", 4);
        Find<ItemMenuCell>().PromptCmd_DropItem(3, 0);
        Run("frames 2");
        Assert.Equal("2", Get("PlayerInventory._heldItems[0]._quantity"));
        var drop = Find<ItemObject>(1);
        Assert.Equal("Slime Gel", drop._foundItem._itemName);
        Assert.Equal(3, drop._itemStruct._quantity);
        // The dropped object appears two units along the player's forward direction from the
        // player's position.
        Assert.Equal(p.transform.position + p.transform.forward * 2f, drop.transform.position);

        // the trade entry drops one; the last one takes the entry away.
        Run("frames 40", "call ItemListDataEntry[0].OnPointerDown Left", "frames 40", "call ItemListDataEntry[0].OnPointerDown Left", "frames 40");
        Assert.Equal("3 [Leather Vest, Leather Chaps, Iron Sword]", Get("PlayerInventory._scriptableItems"));

        // dropping worn gear takes it off first.
        Find<ItemMenuCell>().PromptCmd_DropItem(1, 0);
        Run("frames 40");
        Assert.Null(p.GetComponent<PlayerEquipment>()._equips[1]._scriptableEquip);
        Assert.Equal("Leather Vest", Find<ItemObject>(4)._itemStruct._itemName);

        // currency: the typed amount in the quantity prompt, never more than held.
        Run("call ItemMenuCell.PromptEnable_QuantityPrompt true");
        Assert.Equal("True", Get("ItemMenuCell._itemCell_quantityDropPromptElement.isEnabled"));
        // With 50 crowns held, typing 20 drops 20. That leaves 30, and the ground object carries
        // the 20 as its currency amount.
        Run("call PlayerInventory.AddCurrency 50", "set ItemMenuCell._itemCell_quantityDropInputField 20", "call ItemMenuCell.PromptCmd_DropItemQuantity_InputField", "frames 40");
        Assert.Equal("30", Get("PlayerInventory._currentCurrency"));
        Assert.Equal(20, Find<ItemObject>(5)._currencyDropAmount);
        // Typing 500, more than the 30 held, drops only what is held. Currency falls to 0 and the
        // drop carries 30.
        Run("set ItemMenuCell._itemCell_quantityDropInputField 500", "call ItemMenuCell.PromptCmd_DropItemQuantity_InputField", "frames 2");
        Assert.Equal("0", Get("PlayerInventory._currentCurrency"));
        Assert.Equal(30, Find<ItemObject>(6)._currencyDropAmount);
    }

    [Fact]
    public void EquippingTogglesTheSlotIconStatsModelAndOnlyWhenIdle()
    {
        var p = Enter(0);
        var stats = p.GetComponent<PlayerStats>();
        var model = p.GetComponent<PlayerVisual>()._raceModelED;
        // Defense and attack are read before anything changes. The later asserts compare against
        // these values.
        int defense = stats._statStruct._defense, attack = stats._statStruct._attack;
        // Tab opens the menu, and clicking worn entry 1, the Cloth Shirt, takes it off. The slot
        // icon is hidden, defense drops by 2, and both the world model and the doll switch to the
        // "clear" texture.
        Run("press Tab", "frames 5", "call ItemListDataEntry[1].OnPointerDown Left", "frames 30");
        Assert.Equal("False", Get("ItemMenuCell._equipSlots[1]._equipSlot_Icon.enabled"));
        Assert.Equal(defense - 2, stats._statStruct._defense);
        Assert.Equal("clear", Texture(model, 1));
        Assert.Equal("clear", Texture(Doll, 1));
        // A second click on the same entry puts the shirt back on. The icon, the defense and the
        // model texture all return.
        Run("call ItemListDataEntry[1].OnPointerDown Left", "frames 30");
        Assert.Equal("icon_Cloth Shirt", Get("ItemMenuCell._equipSlots[1]._equipSlot_Icon.sprite"));
        Assert.Equal(defense, stats._statStruct._defense);
        Assert.Equal("tex_Cloth Shirt", Texture(model, 1));

        // the weapon: on the hip, in hand when drawn, gone when taken off.
        Assert.True(model._hipWeaponRenders[0].gameObject.activeSelf);
        // Mouse0 is pressed after the menu closes, and the next assert finds the sword in the
        // right hand.
        Run("press Tab", "frames 5", "press Mouse0", "frames 5");
        Assert.True(model._rightHandWeaponRenders[0].gameObject.activeSelf);
        // Entry 3 is the Wooden Sword. Taking it off while it is drawn clears the equipped weapon,
        // lowers attack by 2 and hides the hand render.
        Run("call ItemListDataEntry[3].OnPointerDown Left", "frames 30");
        Assert.Null(p.GetComponent<PlayerCombat>()._equippedWeapon);
        Assert.Equal(attack - 2, stats._statStruct._attack);
        Assert.False(model._rightHandWeaponRenders[0].gameObject.activeSelf);

        // refused unless active and idle.
        p._currentPlayerAction = PlayerAction.Casting;
        Run("call ItemListDataEntry[3].OnPointerDown Left", "frames 30");
        Assert.Equal("False", Get("PlayerInventory._heldItems[3]._isEquipped"));
        p._currentPlayerAction = PlayerAction.Idle;
        Run("call ItemListDataEntry[3].OnPointerDown Left", "frames 30");
        Assert.Equal("Wooden Sword", Get("PlayerCombat._equippedWeapon"));

        // the equip cell lists the gear and filters it by type (4 = chest).
        Run("call EquipMenuCell.Set_EquipListFilter 4", "frames 2");
        Assert.Equal("Cloth Shirt", Get("EquipMenuCell._listDataEntries[0]._scriptableItem"));
        // Of the three gear entries, only the chest piece stays active under the chest filter.
        Assert.Equal(new[] { true, false, false }, Find<EquipMenuCell>()._listDataEntries.ConvertAll(e => e.gameObject.activeSelf));
    }

    [Fact]
    public void TheSwapKeyChangesTheWeaponInUseAndTheChoiceIsKept()
    {
        var p = Enter(0);
        var model = p.GetComponent<PlayerVisual>()._raceModelED;
        int attack = p.GetComponent<PlayerStats>()._statStruct._attack;
        // The quick swap slot starts out showing the worn Wooden Sword and is enabled.
        Assert.Equal("icon_Wooden Sword", Get("QuickSwapWeaponGUI._weaponQuickSwapIcon.sprite"));
        Assert.Equal("True", Get("QuickSwapWeaponGUI._weaponQuickSwapSlot.isEnabled"));
        // While casting, Q is refused. The swap icon turns gray and the alt weapon flag stays
        // false.
        p._currentPlayerAction = PlayerAction.Casting;
        Run("frames 2", "press Q", "frames 2");
        Assert.Equal(Color.gray, Tint("QuickSwapWeaponGUI._weaponQuickSwapIcon"));
        Assert.False(p.GetComponent<PlayerCombat>()._isUsingAltWeapon); // no swap while busy
        p._currentPlayerAction = PlayerAction.Idle;

        // the alt slot is empty: the sword leaves the hand and its attack the stats; a weapon put on now goes to the alt slot.
        Run("press Mouse0", "frames 5", "press Q", "frames 5");
        Assert.Equal(("True", "null", "Sheathed", attack - 2), (Get("QuickSwapWeaponGUI._altWeaponQuickSwapSlot.isEnabled"), Get("PlayerCombat._equippedWeapon"),
            Get("PlayerCombat._currentSheathCondition"), p.GetComponent<PlayerStats>()._statStruct._attack));
        Assert.False(model._rightHandWeaponRenders[0].gameObject.activeSelf || model._hipWeaponRenders[0].gameObject.activeSelf);
        // The alt slot element is moved to sibling index 1 in its parent once it is the one in
        // use.
        Assert.Equal(1, ((MenuElement)Host.Get("QuickSwapWeaponGUI._altWeaponQuickSwapSlot")).transform.GetSiblingIndex());
        Give("Iron Sword", 1);
        // While the alt slot is in use, the given Iron Sword is entry 4, and equipping it fills
        // slot 7. The Wooden Sword stays in slot 6.
        Run("press Tab", "frames 5", "call ItemListDataEntry[4].OnPointerDown Left", "frames 30", "press Tab", "frames 5");
        Assert.Equal(("Iron Sword", "Wooden Sword"), (Get("PlayerEquipment._equips[7]._scriptableEquip"), Get("PlayerEquipment._equips[6]._scriptableEquip")));
        // Swapping back to slot 6 brings back the Wooden Sword, the original attack and the hip
        // render.
        Run("press Q", "frames 5");
        Assert.Equal(("Wooden Sword", attack), (Get("PlayerCombat._equippedWeapon"), p.GetComponent<PlayerStats>()._statStruct._attack));
        Assert.True(model._hipWeaponRenders[0].gameObject.activeSelf);

        // Q goes back to the alt weapon before the game is left. After reselecting the character,
        // both the alt choice and the Iron Sword are loaded.
        Run("press Q", "frames 5", "call InGameUI.Disonnect_Game", "frames 60");
        p = Select();
        Assert.True(p.GetComponent<PlayerCombat>()._isUsingAltWeapon);
        Assert.Equal("Iron Sword", Get("PlayerCombat._equippedWeapon"));
        Assert.Equal("icon_Iron Sword", Get("QuickSwapWeaponGUI._altWeaponQuickSwapIcon.sprite"));
    }

    [Fact]
    public void QuickSlotsUseTheirItemsAndAreSavedWithTheCharacter()
    {
        var p = Enter(0);
        Give("Slime Gel", 2);
        Give("Mana Tea", 1);
        // The held order is Bread 0, gear 1 to 3, Slime Gel 4 and Mana Tea 5. So slots 0 to 3 get
        // Bread, Wooden Sword, Slime Gel and Mana Tea.
        Run("call ItemListDataEntry[0].Assign_QuickItemSlot 0", "call ItemListDataEntry[3].Assign_QuickItemSlot 1", "call ItemListDataEntry[4].Assign_QuickItemSlot 2",
            "call ItemListDataEntry[5].Assign_QuickItemSlot 3", "frames 2");
        Assert.Equal("icon_Bread", Get("QuickItemSlot[0]._itemIcon.sprite"));
        Assert.Equal("2", Get("QuickItemSlot[2]._quantityCounter"));
        // Gear in a quick slot shows no quantity counter. Stackable items show their count.
        Assert.Equal("False", Get("QuickItemSlot[1]._quantityCounter.enabled"));

        Status._currentHealth = 10;
        // F1 uses slot 0's Bread, healing 10 to 35. The slot keeps the Bread with a counter of 0
        // and a grey icon.
        Run("press F1", "frames 40");
        Assert.Equal(35, Status._currentHealth);
        Assert.Equal("0", Get("QuickItemSlot[0]._quantityCounter"));
        Assert.Equal(Color.grey, Tint("QuickItemSlot[0]._itemIcon"));
        // Pressing F1 again with none left gives "Out of Item". F5, the fifth slot, has nothing
        // assigned.
        Run("press F1", "frames 2");
        Assert.Equal("Out of Item", Prompt());
        Run("press F5", "frames 2");
        Assert.Equal("No Item Assigned", Prompt());

        // a trade item is dropped; gear is taken off and put on again (the slot follows the rebuilt entry).
        Run("press F3", "frames 40");
        Assert.Equal("1", Get("QuickItemSlot[2]._quantityCounter"));
        // F2 on the gear slot toggles the sword: the first press takes it off and the second puts
        // it back on.
        Run("press F2", "frames 40");
        Assert.Null(p.GetComponent<PlayerCombat>()._equippedWeapon);
        Run("press F2", "frames 40");
        Assert.Equal("Wooden Sword", Get("PlayerCombat._equippedWeapon"));

        // town-only items grey out in the field.
        Assert.Equal(Color.white, Tint("QuickItemSlot[3]._itemIcon"));
        p._playerZoneType = ZoneType.Field;
        Run("frames 2");
        Assert.Equal(Color.grey, Tint("QuickItemSlot[3]._itemIcon"));

        // right click empties and saves; a fresh start loads the slots from the file.
        Run("call QuickItemSlot[2].OnPointerDown Right", "frames 2");
        Assert.Equal("5 [Bread, Wooden Sword, , Mana Tea, ]", Get("ProfileDataManager._characterFile._quickItemSlotProfile"));
        // Boot.Start restarts the game. Returning to menu condition 1 and selecting the character
        // loads the slots from the saved file.
        Boot.Start();
        Run("frames 1", "call MainMenuManager.Set_MenuCondition 1", "frames 2");
        Select();
        Assert.Equal("Bread", Get("QuickItemSlot[0]._setItemName"));
        Assert.Equal("Mana Tea", Get("QuickItemSlot[3]._setItemName"));
    }

    [Fact]
    public void GearInAQuickSlotIsStillUsableOnTheNextStart()
    {
        Enter(0);
        // Gear is assigned to slot 1 and the game is left. After a restart the slot must still
        // name the sword and toggle it.
        Run("call ItemListDataEntry[3].Assign_QuickItemSlot 1", "call InGameUI.Disonnect_Game", "frames 60");
        Boot.Start();
        Run("frames 1", "call MainMenuManager.Set_MenuCondition 1", "frames 2");
        var p = Select();
        Assert.Equal("Wooden Sword", Get("QuickItemSlot[1]._setItemName"));
        Run("press F2", "frames 40");
        Assert.Null(p.GetComponent<PlayerCombat>()._equippedWeapon);
        Run("press F2", "frames 40");
        Assert.Equal("Wooden Sword", Get("PlayerCombat._equippedWeapon"));
    }

    [Fact]
    public void EachCharacterEntersWithItsOwnQuickSlots()
    {
        Enter(0);
        // Pip puts Bread in slot 0 and leaves. The second character list entry is then chosen to
        // create Brom.
        Run("call ItemListDataEntry[0].Assign_QuickItemSlot 0", "call InGameUI.Disonnect_Game", "frames 60", "call MainMenuManager.Set_MenuCondition 1", "frames 2", "call CharacterSelectListDataEntry[1].Select_CharacterData");
        CreateCharacter("Brom");
        Assert.Equal("Brom", Select()._nickname);
        // Brom's slot 0 is empty, so Pip's assignment is not carried over to the new character.
        Assert.Equal("", Get("QuickItemSlot[0]._setItemName"));
        // The second character file is loaded from disk. Its saved quick slot profile holds five
        // empty entries.
        Run("call InGameUI.Disonnect_Game", "frames 60", "call ProfileDataManager.Load_ProfileData 1");
        Assert.Equal("5 [, , , , ]", Get("ProfileDataManager._characterFiles[1]._quickItemSlotProfile"));
    }
}
