// The in-game HUD, the escape menu, the tab menu with its character sheet and attribute points, target info and the equipment tooltip.
using System.Globalization;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The GameTest base constructor boots a fresh game for each test, and its Dispose shuts it down.
/// Test parallelization is off, so these tests can freely change static state such as
/// Player._mainPlayer, Random's seed and the cursor.
/// </summary>
public class HudTests : GameTest
{
    /// <summary>
    /// Stats is read from Player._mainPlayer on each use, so it only works once EnterGameAlone has
    /// put a player in the world.
    /// </summary>
    static PlayerStats Stats => Player._mainPlayer.GetComponent<PlayerStats>();
    /// <summary>
    /// Only the printed text "True" counts as on; any other text Host.Show gives back reads as
    /// false.
    /// </summary>
    static bool On(string path) => Get(path) == "True";
    /// <summary>
    /// Parsing uses the invariant culture, so a printed "0.50" always reads as 0.5 with a dot as
    /// the decimal separator.
    /// </summary>
    static float Num(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    /// <summary>
    /// The path gets ".alpha" appended: Alpha("InGameUI._portalCaptionGroup") reads
    /// "InGameUI._portalCaptionGroup.alpha" and parses it as a float.
    /// </summary>
    static float Alpha(string path) => Num(Get(path + ".alpha"));
    /// <summary>
    /// Colour casts the raw object from Host.Get rather than its printed text, so the asserts
    /// compare exact Color values such as Color.green.
    /// </summary>
    static Color Colour(string path) => (Color)Host.Get(path + ".color");
    /// <summary>
    /// Label reads the first Text component found under the button, which is the caption the tab
    /// menu's next and previous buttons show.
    /// </summary>
    static string Label(string button) => ((Button)Host.Get(button)).GetComponentInChildren<Text>().text;
    /// <summary>
    /// Single throws when none or more than one of the four cells is enabled, so any check through
    /// Cell also fails if the menu shows two cells at once.
    /// </summary>
    static int Cell() => Enumerable.Range(0, 4).Single(c => On($"TabMenu._menuCells[{c}]._menuCellElement.isEnabled")); // the only cell shown
    static string Hud(string p) => Get("InGameUI." + p);
    /// <summary>
    /// Each of these helpers puts a fixed prefix before a field name: Sheet("levelCounter") reads
    /// "StatsMenuCell._statsCell_levelCounter".
    /// </summary>
    static string Sheet(string p) => Get("StatsMenuCell._statsCell_" + p);
    static string Target(string p) => Get("TargetInfoDisplayManager._" + p);
    static string Tip(string p) => Get("EquipToolTip._" + p);
    static int Atb(int i) => Stats._playerAttributes[i]._attributeValue;
    /// <summary>
    /// The tab menu opens on cell 0, and one SelectNextCell moves to cell 1, where the sheet and
    /// attribute entries live. Three frames let that cell draw before anything is read from it.
    /// </summary>
    static void OpenStatsCell() => Run("press Tab", "call TabMenu.SelectNextCell", "frames 3");

    [Fact]
    public void HudBarsAndCountersFollowThePlayer()
    {
        // Seeding Unity's random generator makes the entered world, and so the stats read below,
        // the same on every run.
        Random.InitState(1);
        EnterGameAlone();
        int health = Stats._statStruct._maxHealth;
        // Assert.Equal compares the two sequences by position, so each expected string must stay
        // in the same slot as the InGameUI field suffix it checks.
        Assert.Equal(new[] { "Pip", "Novice", "1", $"{health}", $"{Stats._statStruct._maxMana}", "0 (0.00%)" },
            new[] { "_text_mainPlayerNickname", "_text_mainPayerClassInfo", "_text_mainPlayerLevel", "_text_currentHealthCounter", "_text_maxManaCounter", "_text_experienceCounter" }.Select(Hud));

        // At level 1, 50 experience shows as "50 (50.00%)" with a fill of 0.5, so this level needs
        // 100. Health is set with integer division: with a max of 75 it becomes 37.
        Run("call PlayerStats.Server_AddExperience 50", $"set StatusEntity._currentHealth {health / 2}", "set PlayerInventory._currentCurrency 10", "frames 30");
        Assert.Equal("50 (50.00%)", Hud("_text_experienceCounter"));
        Assert.Equal(0.5f, Num(Hud("_barFill_experience.fillAmount")), 2);
        Assert.Equal($"{health / 2}", Hud("_text_currentHealthCounter"));
        // Dividing before the cast matches the whole-number health the HUD received: with a max of
        // 75 this gives 37 / 75, a fill of about 0.49.
        Assert.Equal((float)(health / 2) / health, Num(Hud("_barFill_health.fillAmount")), 2);
        // Thirty frames after the currency is set to 10, the counter is still counting up rather
        // than showing the final value, so a range is accepted. Sixty more frames let it settle at
        // 10.
        Assert.InRange(int.Parse(Hud("_text_currencyCounter")), 3, 8); // ticking up
        Run("frames 60");
        Assert.Equal("10", Hud("_text_currencyCounter"));

        // 50 + 60 = 110 passes the 100 that level 1 needs, so the level counter reads 2.
        Run("call PlayerStats.Server_AddExperience 60", "frames 2");
        Assert.Equal("2", Hud("_text_mainPlayerLevel"));
    }

    [Fact]
    public void HudShowsMaxAtTheTopLevelKeysInDungeonsAndConditionIcons()
    {
        EnterGameAlone();
        // With the level set to 30, the counter shows "MAX" instead of a number and the bar is
        // full.
        Run("set PlayerStats._currentLevel 30", "frames 2");
        Assert.Equal("MAX", Hud("_text_experienceCounter"));
        Assert.Equal("1", Hud("_barFill_experience.fillAmount"));

        Run("set PlayerDungeoneering._hasRubyKey true", "frames 2");
        // Holding the ruby key is not enough to show the key slot; it only appears once the
        // player's zone type is Dungeon.
        Assert.False(On("InGameUI._dungeonKeySlotElement.isEnabled"));
        Run("set Player._mainPlayer._playerZoneType Dungeon", "frames 2");
        Assert.True(On("InGameUI._dungeonKeySlotElement.isEnabled"));
        Assert.True(On("InGameUI._rubyKeySlot.gameObject.activeSelf"));

        // The call builds the entry from named fields: the first equip condition of cached item 1,
        // with 12.4 seconds left. The counter reads "12", so the fraction is not shown.
        Run("call InGameUI.Add_ConditionListEntry _scriptableCondition=GameManager._cachedScriptableItems[1]._equipConditions[0],_currentDuration=12.4", "frames 2");
        Assert.Equal("conditionIconContent", Hud("_conditionDataEntries[0].transform.parent"));
        Assert.Equal("icon_Ember", Get("ConditionListDataEntry._conditionIcon.sprite"));
        Assert.Equal("12", Get("ConditionListDataEntry._conditionDurationCounter"));
        // The flag is set on the shared scriptable condition, not on the entry itself, and the
        // entry's counter is hidden within one frame.
        Run("set GameManager._cachedScriptableItems[1]._equipConditions[0]._isPermanent true", "frames 1");
        Assert.False(On("ConditionListDataEntry._conditionDurationCounter.enabled"));
    }

    [Fact]
    public void ZoneCardAndPromptsFollowThePortalWalk()
    {
        EnterGameAlone();
        Assert.Equal("Safe Zone", Hud("_text_zoneNameSubtitle"));
        // The zone title card is fully shown on arrival and has faded out 300 frames later.
        Assert.True(Alpha("InGameUI._zoneTitleCanvasGroup") > 0.9f);
        Run("frames 300");
        Assert.True(Alpha("InGameUI._zoneTitleCanvasGroup") < 0.01f);

        // Forty frames of walking brings the player in range of the portal, which brings up both
        // the context prompt and the portal's caption.
        Run("hold D 40", "frames 2");
        Assert.True(On("InGameUI._contextPromptElement.isEnabled"));
        Assert.Equal("TELEPORT", Hud("_contextPromptText"));
        Assert.Equal("To Outer Sanctum", Hud("_portalCaptionText"));
        Assert.Equal(1f, Alpha("InGameUI._portalCaptionGroup"));

        // The 200 frames cover the teleport and the load of the next map. Once in, the field
        // zone's subtitle turns yellow and the portal prompt and caption are cleared.
        Run("press E", "frames 200");
        Assert.Equal("Outer Sanctum", Hud("_text_zoneNameTitle"));
        Assert.Equal("Field Zone", Hud("_text_zoneNameSubtitle"));
        Assert.Equal(Color.yellow, Colour("InGameUI._text_zoneNameSubtitle"));
        Assert.False(On("InGameUI._contextPromptElement.isEnabled"));
        Assert.Equal(0f, Alpha("InGameUI._portalCaptionGroup"));
    }

    [Fact]
    public void EscapeTogglesTheEscapeMenuClosesTheTabMenuAndOpensSettings()
    {
        EnterGameAlone();
        Run("press Escape", "frames 2");
        Assert.True(On("InGameUI._escapeMenuElement.isEnabled"));
        Run("press Escape", "frames 2");
        Assert.False(On("InGameUI._escapeMenuElement.isEnabled"));
        // Closing through Close_EscapeMenu, instead of a second Escape press, also gives control
        // back, since _inUI is false afterwards.
        Run("press Escape", "frames 2", "call InGameUI.Close_EscapeMenu", "frames 2");
        Assert.False(On("InGameUI._escapeMenuElement.isEnabled"));
        Assert.False(Player._mainPlayer._inUI);

        Run("press Tab", "frames 2");
        Assert.True(TabMenu._current._isOpen);
        // While the tab menu is open, Escape closes it.
        Run("press Escape", "frames 2");
        Assert.False(TabMenu._current._isOpen);

        // Opening settings closes the escape menu and fades the whole base HUD canvas to alpha 0.
        Run("call InGameUI.Init_SettingsMenu", "frames 2");
        Assert.True(SettingsManager._current._isOpen);
        Assert.False(On("InGameUI._escapeMenuElement.isEnabled"));
        Assert.Equal(0f, Alpha("InGameUI._baseCanvasGroup"));
    }

    [Fact]
    public void TabKeyOpensTheMenuAndTheButtonsWalkTheFourCells()
    {
        EnterGameAlone();
        Run("press Tab", "frames 2");
        Assert.True(TabMenu._current._isOpen);
        Assert.Equal(0, Cell());
        // The next button's label names the cell it leads to: from cell 0 it reads "Stats", and
        // from cell 1 it reads "Skills".
        Assert.Equal("Stats", Label("TabMenu._button_nextCell"));
        Run("call TabMenu.SelectNextCell", "frames 2");
        Assert.Equal(1, Cell());
        Assert.Equal("Skills", Label("TabMenu._button_nextCell"));
        // Starting from cell 1, three calls end on cell 3, not cell 0, so stepping past the last
        // cell does not wrap around. The next button is hidden there.
        Run("call TabMenu.SelectNextCell", "call TabMenu.SelectNextCell", "call TabMenu.SelectNextCell", "frames 2");
        Assert.Equal(3, Cell());
        Assert.False(On("TabMenu._button_nextCell.gameObject.activeSelf"));
        Run("press Tab", "frames 2");
        Assert.False(TabMenu._current._isOpen);
    }

    [Fact]
    public void TabMenuStaysShutWhileDeadLoadingOrInSettingsAndMarksPoints()
    {
        EnterGameAlone();
        // Tab is ignored while the player is Dead, and also while the game condition is
        // Loading_Game. Each change is given a frame before the key press.
        Run("set Player._mainPlayer._currentPlayerCondition Dead", "press Tab", "frames 2");
        Assert.False(TabMenu._current._isOpen);
        Run("set Player._mainPlayer._currentPlayerCondition Active", "set Player._mainPlayer._currentGameCondition Loading_Game", "frames 1", "press Tab", "frames 2");
        Assert.False(TabMenu._current._isOpen);
        Run("set Player._mainPlayer._currentGameCondition In_Game", "frames 1", "press Tab", "frames 2");
        Assert.True(TabMenu._current._isOpen);
        // The 100 experience gives a level, and so spendable points. Each side marker only shows
        // on the cell that spends those points.
        Run("call PlayerStats.Server_AddExperience 100", "frames 2");
        Assert.True(On("TabMenu._pointsAvailDolly_R.activeSelf")); // a skill point
        Assert.False(On("TabMenu._pointsAvailDolly_L.activeSelf"));
        Run("call TabMenu.SelectNextCell", "frames 2");
        Assert.True(On("TabMenu._pointsAvailDolly_L.activeSelf")); // attribute points

        // Settings is opened from a closed tab menu, and pressing Tab while it is open does not
        // open the tab menu.
        Run("press Tab", "frames 2", "call InGameUI.Init_SettingsMenu", "frames 2", "press Tab", "frames 2");
        Assert.False(TabMenu._current._isOpen);
    }

    [Fact]
    public void CharacterSheetShowsTheStatsFromAttributesAndEquipment()
    {
        Random.InitState(5);
        EnterGameAlone();
        OpenStatsCell();
        var s = Stats._statStruct;
        string race = Player._mainPlayer.GetComponent<PlayerVisual>()._playerAppearanceStruct._setRaceTag;
        // Each expected string lines up with a suffix in the list below. Evasion and crit are
        // shown as percentages with two decimals: a rate of 0.05 prints as "5.00%". At level 1 the
        // experience reads "0 / 100".
        Assert.Equal(new[] { "Pip", race, "1", "0 / 100", "Novice", $"{s._maxHealth} / {s._maxHealth}", $"{s._maxMana} / {s._maxMana}", $"{s._maxStamina} / {s._maxStamina}",
            $"{s._attack}", $"{s._magicAttack}", $"{s._defense}", (s._evasion * 100f).ToString("F2") + "%", (s._criticalRate * 100f).ToString("F2") + "%" },
            new[] { "nicknameTag", "raceTag", "levelCounter", "experience", "baseClassTag", "maxHealthCounter", "maxManaCounter", "maxStaminaCounter",
            "attackCounter", "magicAttackCounter", "defenseCounter", "evasionCounter", "critCounter" }.Select(Sheet));

        // base stats, plus each attribute point's gain, plus the equipped gear.
        var b = GameManager._current._statLogics._baseStatStruct;
        // The attributes are taken in list order. Index 0 is the attribute whose points add 2
        // attack each: with a base of 10, 3 points and a +5 weapon, 10 + 6 + 5 = 21.
        var a = Stats._playerAttributes.Select(x => x._attributeValue).ToArray();
        var gear = Player._mainPlayer.GetComponent<PlayerInventory>()._heldItems.Where(i => i._isEquipped).ToArray();
        Assert.Equal(b._attack + 2 * a[0] + gear.Sum(i => i._statStruct._attack), s._attack);
    }

    [Fact]
    public void AttributePointsPreviewInGreenAndCommitThroughPlayerStats()
    {
        Random.InitState(2);
        EnterGameAlone();
        // The level-up gives 3 attribute points. The three clicks below spend all of them, so the
        // counter reads 0.
        Run("call PlayerStats.Server_AddExperience 100");
        OpenStatsCell();
        int str = Atb(0);
        int attack = Stats._statStruct._attack, health = Stats._statStruct._maxHealth;
        // Two points go into entry 0 and one into entry 3. Until they are applied they are only a
        // preview: the value shows str + 2 in green, and the attack counter adds "+(4)", which is
        // 2 points × 2 attack.
        Run("call AttributeListDataEntry[0].Init_ApplyAttributePoint", "call AttributeListDataEntry[0].Init_ApplyAttributePoint", "call AttributeListDataEntry[3].Init_ApplyAttributePoint", "frames 2");
        Assert.Equal("0", Sheet("attributePointCounter"));
        Assert.Equal($"{str + 2}", Get("AttributeListDataEntry[0]._attributeValueText"));
        Assert.Equal(Color.green, Colour("AttributeListDataEntry[0]._attributeValueText"));
        Assert.Equal($"{attack} <color=lime>+(4)</color>", Sheet("attackCounter"));

        // Removing the point from entry 3 hands it back to the pool, so the counter shows 1 again.
        Run("call AttributeListDataEntry[3].Init_RemoveAttributePoint", "frames 2");
        Assert.Equal("1", Sheet("attributePointCounter"));
        // Apply_AttributePoints commits the preview through PlayerStats. Entry 0 rises by 2,
        // attack by 4 and max health by 10, the points are used up, and the sheet drops the lime
        // preview.
        Run("call AttributeListDataEntry[3].Init_ApplyAttributePoint", "call StatsMenuCell.Apply_AttributePoints", "frames 2");
        Assert.Equal(str + 2, Atb(0));
        Assert.Equal(0, Stats._currentAttributePoints);
        Assert.Equal(attack + 4, Stats._statStruct._attack);
        Assert.Equal(health + 10, Stats._statStruct._maxHealth);
        Assert.Equal($"{attack + 4}", Sheet("attackCounter"));
    }

    [Fact]
    public void PhantomPointsNeedPointsAreDroppedOnCloseAndTheServerRefusesTooMany()
    {
        EnterGameAlone();
        OpenStatsCell();
        Run("call AttributeListDataEntry[0].Init_ApplyAttributePoint", "frames 2");
        // With no points to spend, applying does nothing and the single-point button cannot be
        // clicked.
        Assert.False(On("AttributeListDataEntry[0]._isApplyingAttributePoints"));
        Assert.False(On("AttributeListDataEntry[0]._attributeButton_singlePoint.interactable"));

        Run("call PlayerStats.Server_AddExperience 100", "frames 2", "call AttributeListDataEntry[1].Init_ApplyAttributePoint", "frames 2");
        int mind = Atb(1);
        // Closing the tab menu drops the unapplied point in entry 1: _pointsPutIn goes back to 0,
        // and all 3 points are available again.
        Run("press Tab", "frames 3");
        Assert.Equal("0", Get("AttributeListDataEntry[1]._pointsPutIn"));
        Assert.Equal("3", Sheet("attributePointCounter"));

        // Called directly, the command asks for 4 points while only 3 are available. It is refused
        // as a whole, with nothing partly applied. The next call asks for exactly 3 and goes
        // through.
        Stats.Cmd_ApplyAttributePoints(new int[4], new[] { 2, 2, 0, 0 });
        Assert.Equal(3, Stats._currentAttributePoints);
        Assert.Equal(mind, Atb(1));
        Stats.Cmd_ApplyAttributePoints(new int[4], new[] { 0, 3, 0, 0 });
        Assert.Equal(mind + 3, Atb(1));
        Assert.Equal(0, Stats._currentAttributePoints);
    }

    [Fact]
    public void TheTargetKeyShowsTheNearestCreepInTargetInfoOrClearsIt()
    {
        Random.InitState(3);
        EnterGameAlone();
        Run("press Mouse2", "frames 2");
        // The target key with no creep in range leaves the target panel hidden.
        Assert.Equal(0f, Alpha("TargetInfoDisplayManager._displayGroup")); // none in range
        var creep = Find<Creep>();
        var p = creep.transform.position;
        // The player is placed 3 units from the creep along x, at a height of 2, which is close
        // enough for the target key to pick it.
        Run($"set Player._mainPlayer.transform.position ({p.x + 3},2,{p.z})", "frames 2", "press Mouse2", "frames 2");
        Assert.Equal(1f, Alpha("TargetInfoDisplayManager._displayGroup"));
        Assert.Equal("Slime", Target("targetNameField"));
        Assert.Equal("2", Target("targetLevelCounter"));
        Assert.Equal("icon_Normal", Target("targetElementIcon.sprite"));
        // Setting health straight on the creep's StatusEntity to a quarter of its max shows a fill
        // of 0.25 one frame later.
        creep.GetComponent<StatusEntity>()._currentHealth = creep._statStruct._maxHealth / 4;
        Run("frames 1");
        Assert.Equal("0.25", Target("targetHealthFill.fillAmount"));
        Run("press Mouse2", "frames 2");
        Assert.Equal(0f, Alpha("TargetInfoDisplayManager._displayGroup")); // the key again clears it
        Run("press Mouse2", "frames 2");
        Assert.Equal(1f, Alpha("TargetInfoDisplayManager._displayGroup"));
        // A creep at zero health is dropped from the target within two frames, without any key
        // press.
        creep.GetComponent<StatusEntity>()._currentHealth = 0;
        Run("frames 2");
        Assert.Equal(0f, Alpha("TargetInfoDisplayManager._displayGroup")); // a dead target is dropped

        // StatusEntity[0] is the player here, since the panel then shows "Pip". An element icon is
        // only shown for creeps, not for the player.
        Run("call PlayerTargeting.Set_TargetEntity StatusEntity[0]", "frames 2");
        Assert.Equal("Pip", Target("targetNameField"));
        Assert.Equal(0f, Alpha("TargetInfoDisplayManager._targetElementIconGroup"));
    }

    [Fact]
    public void EquipmentTooltipShowsTheItemAndItsRequirements()
    {
        // These steps copy those of CreateCharacter but add SelectRace 1, then enter the game and
        // open the tab menu.
        Run("call MainMenuManager.Set_MenuCondition 1", "frames 2", "call MainMenuManager.Set_MenuCondition 2", "frames 2", "call CharacterCreationManager.SelectRace 1",
            "set CharacterCreationManager._characterNameInputField Tork", "frames 30", "call CharacterCreationManager.CreateCharacter", "frames 2",
            "call CharacterSelectManager.Select_CharacterFile", "frames 300", "press Tab", "frames 3");
        // The index is taken from the entries ordered by instance ID, the same order Find uses,
        // and is then used in the ItemListDataEntry[{sword}] paths.
        int sword = Object.FindObjectsOfType<ItemListDataEntry>().OrderBy(e => e.GetInstanceID()).ToList().FindIndex(e => e._scriptableItem._itemName == "Iron Sword");
        var tip = ToolTipManager._current._equipToolTip.GetComponent<CanvasGroup>();
        Run($"call ItemListDataEntry[{sword}].OnPointerEnter", "frames 2");
        Assert.Equal(1f, tip.alpha);
        // At level 1 the sword's requirements are not met: "Lvl Req: 2" is red, and so is the
        // Strength requirement wrapped in color tags.
        Assert.Equal(new[] { "Iron Sword", "[Rare]", "icon_Iron Sword", "Lvl Req: 2", "<color=red>6 Strength</color> \n", "A plain iron blade that smoulders when swung.", "Type: Sword",
            "3 - 7  Physical Fire Damage \n<color=lime>5 Attack</color> \n", "On Equip Conditions: \nEmber - Hits may set the target alight." },
            new[] { "toolTipName", "toolTipSubName", "toolTipIcon.sprite", "equipLevelRequirement", "equipAttributeRequirement[0]", "toolTipDescription", "equipToolTipType",
            "equipStatsDisplay", "equipConditionListing" }.Select(Tip));
        Assert.Equal(Color.green, Colour("EquipToolTip._toolTipName"));
        Assert.Equal(Color.red, Colour("EquipToolTip._equipLevelRequirement"));

        // Raising attribute 0 to 6 Strength and gaining a level meets both requirements. The level
        // text turns white and the Strength line loses its red tags.
        Stats._playerAttributes[0] = new AttributeStruct { _attributeName = "Strength", _attributeValue = 6 };
        Run("call PlayerStats.Server_AddExperience 100", "frames 2");
        Assert.Equal(Color.white, Colour("EquipToolTip._equipLevelRequirement"));
        Assert.Equal("6 Strength \n", Tip("equipAttributeRequirement[0]"));

        Run("call ToolTipManager.Disable_AllTooltips", "frames 2");
        Assert.Equal(0f, tip.alpha);

        // after an item with two requirements, the sword's one leaves the second slot cleared.
        var vest = Object.FindObjectsOfType<ItemListDataEntry>().OrderBy(e => e.GetInstanceID()).ToList().FindIndex(e => e._scriptableItem._itemName == "Leather Vest");
        // The vest is given the sword's Strength requirement twice, so its tooltip fills the
        // second requirement slot as well.
        var strength = ((ScriptableEquipment)GameManager._current.LocateItem("Iron Sword"))._attributeRequirements[0];
        ((ScriptableEquipment)GameManager._current.LocateItem("Leather Vest"))._attributeRequirements = new[] { strength, strength };
        Run($"call ItemListDataEntry[{vest}].OnPointerEnter", "frames 2");
        Assert.Equal("6 Strength \n", Tip("equipAttributeRequirement[1]"));
        Run($"call ItemListDataEntry[{sword}].OnPointerEnter", "frames 2");
        Assert.Equal("0", Tip("equipAttributeRequirement[1]"));
    }
}
