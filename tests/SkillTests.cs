// Skills and casting: the skill library, ranks, the action-bar loadout, casting and its refusals, interrupts, recall,
// cast effects and saving, driven through the game's own UI calls and keys.
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Exercises the skill system of a player who enters alone, mostly through the same UI calls and
/// key presses a player would make. Enter seeds the random generator, grants experience and ranks
/// skills up through their list entries, then returns the caster so tests can read cooldowns
/// directly. Drag, Slot and Prompt change and read the action-bar loadout and the error prompt, and
/// Prompt empties the prompt after reading it, so each check sees only messages raised since the
/// previous one. Frame counts carry the timing: a Flame Bolt cast is still running 20 frames after
/// its key press and done by 32, and its mana is taken only when it finishes.
/// </summary>
public class SkillTests : GameTest
{
    // Enters alone, gains exp (100: one skill point, 300: two), then ranks up the given skill entries (0 = Mend, 1 = Flame Bolt).
    static PlayerCasting Enter(int exp, params int[] rankUps)
    {
        // A fixed seed keeps any random rolls the same from run to run.
        Random.InitState(11);
        EnterGameAlone();
        Run($"call PlayerStats.Server_AddExperience {exp}", "frames 2");
        // Each rank-up goes through its list entry with two frames to apply; a refused rank-up
        // keeps its point, as RanksStopAtTheSkillsLastRankAndKeepTheSlot shows.
        foreach (int e in rankUps) Run($"call SkillListDataEntry[{e}].Init_UpgradeSkillRank", "frames 2");
        return Player._mainPlayer.GetComponent<PlayerCasting>();
    }

    // The last error prompt, cleared for the next one.
    static string Prompt()
    {
        // Host.Get returns the object itself rather than its printed value, so the text can be
        // read and then reset.
        var t = (Text)Host.Get("ErrorPromptTextManager._errorPromptText");
        var s = t.text;
        // Clearing makes a later call return an empty string unless a new prompt appears.
        t.text = "";
        return s;
    }

    /// <summary>
    /// The invariant culture lets printed numbers such as 1.5 parse the same on any machine locale.
    /// </summary>
    static float F(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// An empty slot reads as the text null.
    /// </summary>
    static string Slot(int i) => Get($"PlayerCasting._skillLoadoutSlots[{i}]._scriptSkill");

    /// <summary>
    /// Highlights the target slot, presses on the list entry, then clears the highlight; with the
    /// waits a drag takes 32 frames, which the cooldown ranges in
    /// LoadoutIsRefusedOutsideSafeZonesAndWhileCasting allow for.
    /// </summary>
    static void Drag(int entry, int slot) =>
        Run($"call ActionBarManager.Set_HighlightedSlot {slot}", $"call SkillListDataEntry[{entry}].OnPointerDown Left", "frames 2", "call ActionBarManager.Clear_HighlightedSlot", "frames 30");

    /// <summary>
    /// Moves the player to a fixed spot and presses E, with 60 frames for the scene change; from
    /// Sanctum this reaches OuterSanctum, a Field zone.
    /// </summary>
    static void ToOuterSanctum() => Run("set Player._mainPlayer.transform.position (10,2,-1.5)", "frames 5", "press E", "frames 60");

    [Fact]
    public void SkillLibraryIsGeneralPlusRacialSkillsListedWithRank()
    {
        EnterGameAlone();
        // Get prints a collection as its count followed by its entries in brackets.
        Assert.Equal("2 [Mend, Flame Bolt]", Get("PlayerCasting._skillLibrary"));
        Assert.Equal("2 [SkillEntry(Clone), SkillEntry(Clone)]", Get("SkillsMenuCell._listDataEntries"));
        Assert.Equal("Mend", Get("SkillListDataEntry[0]._dataNameText"));
        // Mend tops out at rank 1 and Flame Bolt at rank 2.
        Assert.Equal("Rank 0 / 1", Get("SkillListDataEntry[0]._skillRankText"));
        Assert.Equal("Flame Bolt", Get("SkillListDataEntry[1]._dataNameText"));
        Assert.Equal("Rank 0 / 2", Get("SkillListDataEntry[1]._skillRankText"));
    }

    [Fact]
    public void RankingUpSpendsAPointAndPlacesTheSkillInAFreeSlot()
    {
        // 300 experience gives two points; ranking Flame Bolt spends one and puts it in the first
        // free slot, 0.
        Enter(300, 1);
        Assert.Equal("Rank 1 / 2", Get("SkillListDataEntry[1]._skillRankText"));
        Assert.Equal("1", Get("PlayerStats._currentSkillPoints"));
        Assert.Equal("Flame Bolt", Slot(0));
        // Mend then takes the next free slot, 1, which its skill struct, index 0, records as its
        // loadout index.
        Run("call SkillListDataEntry[0].Init_UpgradeSkillRank", "frames 2");
        Assert.Equal("Mend", Slot(1));
        Assert.Equal("1", Get("PlayerCasting._playerSkillStructs[0]._loadoutIndex"));
        // no points left: no rank.
        Run("call SkillListDataEntry[1].Init_UpgradeSkillRank", "frames 2");
        Assert.Equal("Rank 1 / 2", Get("SkillListDataEntry[1]._skillRankText"));
    }

    [Fact]
    public void RankingUpWithoutASkillsCellInTheTabMenuStillSpendsThePoint()
    {
        Enter(100);
        // The tab menu's skills cell is removed to check that the rank-up copes without it.
        TabMenu._current._skillsCell = null;
        Assert.DoesNotContain("error", Run("call PlayerCasting.Cmd_UpgradeSkillRank 1", "frames 2"));
        Assert.Equal("0", Get("PlayerStats._currentSkillPoints"));
        Assert.Equal("Flame Bolt", Slot(0));
    }

    [Fact]
    public void RanksStopAtTheSkillsLastRankAndKeepTheSlot()
    {
        // Worked example: the first Mend rank spends a point, the second is refused at rank 1 of 1
        // and keeps it, the first Flame Bolt rank spends the last point, and the second is refused
        // for lack of points.
        Enter(300, 0, 0, 1, 1);
        Assert.Equal("Rank 1 / 1", Get("SkillListDataEntry[0]._skillRankText"));
        Assert.Equal("Rank 1 / 2", Get("SkillListDataEntry[1]._skillRankText"));
        Assert.Equal("0", Get("PlayerStats._currentSkillPoints"));
        Assert.Equal("Mend", Slot(0));
        Assert.Equal("Flame Bolt", Slot(1));
    }

    [Fact]
    public void DraggingASkillOntoAHighlightedSlotAssignsItAndClearEmptiesTheLoadout()
    {
        Enter(300, 1, 0);
        // Mend is dropped onto slot 0, where Flame Bolt sits: Mend leaves slot 1, and Flame Bolt
        // leaves the loadout with index -1.
        Drag(0, 0);
        Assert.Equal("Mend", Slot(0));
        Assert.Equal("null", Slot(1));
        Assert.Equal("-1", Get("PlayerCasting._playerSkillStructs[1]._loadoutIndex"));
        // without a highlighted slot nothing changes.
        Run("call SkillListDataEntry[1].OnPointerDown Left", "frames 30");
        Assert.Equal("null", Slot(1));
        Run("call SkillsMenuCell.Clear_SkillLoadout", "frames 5");
        // Clearing empties all six slots.
        Assert.True(Enumerable.Range(0, 6).All(i => Slot(i) == "null"));
        Assert.Equal("False", Get("PlayerCasting._playerSkillStructs[0]._isAppliedToLoadout"));
        // A second clear on the already empty loadout only raises a prompt.
        Run("frames 30", "call SkillsMenuCell.Clear_SkillLoadout");
        Assert.Equal("Empty Skill Loadout", Prompt());
    }

    [Fact]
    public void LoadoutIsRefusedOutsideSafeZonesAndWhileCasting()
    {
        Enter(300, 1, 0);
        // Alpha1 starts Flame Bolt from slot 0, and ten frames later it is still casting when the
        // drag is tried.
        Run("press Alpha1", "frames 10");
        Drag(1, 3);
        Assert.Equal("Cannot Attune while Casting", Prompt());
        Assert.Equal("null", Slot(3));
        // Sixty frames let the cast end before leaving the safe zone.
        Run("frames 60");
        ToOuterSanctum();
        Assert.Equal("Field", Get("Player._mainPlayer._playerZoneType"));
        var cast = Player._mainPlayer.GetComponent<PlayerCasting>();
        Run("press Alpha1", "frames 40", "call SkillListDataEntry[1].OnPointerDown Left", "frames 2"); // released off any slot
        // Forty frames after the key press the cast is done, and slot 0's cooldown has begun
        // counting down from about 2.
        Assert.InRange(cast._skillCoolDowns[0], 1.5f, 2f);
        // In a Field zone the drag is refused and slot 3 stays empty.
        Drag(1, 3);
        Assert.Equal("null", Slot(3));
        Assert.InRange(cast._skillCoolDowns[0], 1f, 1.5f); // the refused drag keeps the cooldown
        Run("call SkillsMenuCell.Clear_SkillLoadout");
        // Clearing is refused here too, and Flame Bolt stays in slot 0.
        Assert.Equal("Cannot clear Skills Here", Prompt());
        Assert.Equal("Flame Bolt", Slot(0));
    }

    [Fact]
    public void CastingFlameBoltChannelsThenFiresAProjectileInTheCastersScene()
    {
        var cast = Enter(100, 1);
        // Mouse0 unsheathes the weapon first, so the cast can be seen to sheathe it.
        Run("press Mouse0", "frames 60");
        Assert.Equal("Unsheathed", Get("PlayerCombat._currentSheathCondition"));
        int mana = int.Parse(Get("StatusEntity._currentMana"));
        Run("press Alpha1");
        Assert.Equal("Casting", Get("Player._mainPlayer._currentPlayerAction"));
        Assert.Equal("Sheathed", Get("PlayerCombat._currentSheathCondition"));
        Assert.True(cast._underGlobalCooldown);
        Run("frames 20");
        Assert.Equal("Casting", Get("Player._mainPlayer._currentPlayerAction"));
        // Twenty frames into the cast no mana has been taken yet.
        Assert.Equal(mana.ToString(), Get("StatusEntity._currentMana"));
        Run("frames 12");
        Assert.Equal("Idle", Get("Player._mainPlayer._currentPlayerAction"));
        // Flame Bolt costs 5 mana, taken when the cast finishes, after which slot 0's cooldown
        // starts near 2.
        Assert.Equal((mana - 5).ToString(), Get("StatusEntity._currentMana"));
        Assert.InRange(cast._skillCoolDowns[0], 1.9f, 2f);
        Assert.False(cast._isCasting);
        // The spawned projectile belongs to the caster's scene and points back to the caster
        // through its damage collider.
        var bolt = Find<ProjectileObject>();
        Assert.Equal("Sanctum", bolt.gameObject.scene.name);
        Assert.Equal(Player._mainPlayer.transform, bolt._parentTransform);
        Assert.Equal(Player._mainPlayer.gameObject, bolt.GetComponentInChildren<DamageCollider>()._parentObject);
    }

    [Fact]
    public void MendNeedsATargetAndHealsUpToMaxHealth()
    {
        Enter(100, 0);
        var status = Player._mainPlayer.GetComponent<StatusEntity>();
        int max = Player._mainPlayer.GetComponent<PlayerStats>()._statStruct._maxHealth;
        // Health starts 50 below the maximum, so the heals below can be measured.
        status._currentHealth = max - 50;
        Run("press Alpha1");
        // Without a target, Mend is refused.
        Assert.Equal("No Target", Prompt());
        // targets the creep, which is then kept far away.
        var creep = Find<Creep>();
        creep._suppressWandererBehavior = true;
        Player._mainPlayer.transform.position = creep.transform.position + new Vector3(3f, 0.5f, 0f);
        // Mouse2 targets the creep from three units away, and the creep is then moved far off.
        Run("press Mouse2", "frames 1");
        creep.transform.position = new Vector3(150f, 1.5f, 150f);
        Run("press Alpha1", "frames 65");
        // Health rises from max - 50 to max - 20 though the creep is far away.
        Assert.Equal(max - 20, status._currentHealth);
        status._currentHealth = max - 10;
        // After 400 frames for the cooldown, a rise of 30 from max - 10 would pass the maximum, so
        // health stops at max.
        Run("frames 400", "press Alpha1", "frames 65");
        Assert.Equal(max, status._currentHealth);
    }

    [Fact]
    public void EachRefusalGivesItsMessage()
    {
        var cast = Enter(100, 1);
        Run("press Alpha2");
        // Alpha2 reads slot 1, which is empty.
        Assert.Equal("No Skill", Prompt());
        // Pressing again one frame after starting a cast gives On Cooldown; 20 frames later,
        // mid-cast, it gives Not Ready; once the cast is over it gives On Cooldown again.
        Run("press Alpha1", "frames 1", "press Alpha1");
        Assert.Equal("On Cooldown", Prompt());
        Run("frames 20", "press Alpha1");
        Assert.Equal("Not Ready", Prompt());
        Run("frames 20", "press Alpha1");
        Assert.Equal("On Cooldown", Prompt());
        Run("frames 130");
        // Four mana is one short of Flame Bolt's 5 cost.
        Player._mainPlayer.GetComponent<StatusEntity>()._currentMana = 4;
        Run("frames 1", "press Alpha1");
        Assert.Equal("Not Enough Mana", Prompt());
        Player._mainPlayer._currentPlayerCondition = PlayerCondition.Dead;
        Run("frames 1", "press Alpha1");
        Assert.Equal("You're Dead", Prompt());
        // Every refusal leaves the player idle.
        Assert.Equal("Idle", Get("Player._mainPlayer._currentPlayerAction"));
    }

    [Fact]
    public void AnInterruptKeyStopsTheCast()
    {
        Enter(100, 1);
        int mana = int.Parse(Get("StatusEntity._currentMana"));
        // Mouse1, pressed 20 frames into the cast, interrupts it and plays the interrupt sound.
        Run("press Alpha1", "frames 20", "press Mouse1", "frames 2");
        Assert.Equal("Interrupted", Prompt());
        Assert.Equal("Idle", Get("Player._mainPlayer._currentPlayerAction"));
        Assert.Equal("False", Get("PlayerCasting._isCasting"));
        Assert.Equal("True", Get("PlayerCastEffect._castInterruptAsrc.isPlaying"));
        Run("frames 60");
        // Mana is unchanged because a cast only takes mana when it finishes.
        Assert.Equal(mana.ToString(), Get("StatusEntity._currentMana"));
    }

    [Fact]
    public void ReachingZeroHealthInterruptsTheCast()
    {
        Enter(100, 1);
        Run("press Alpha1", "frames 20");
        // Setting health to 0 mid-cast interrupts the cast, and health stays at 0.
        Player._mainPlayer.GetComponent<StatusEntity>()._currentHealth = 0;
        Run("frames 2");
        Assert.Equal("Interrupted", Prompt());
        Assert.Equal("False", Get("PlayerCasting._isCasting"));
        Assert.Equal("0", Get("StatusEntity._currentHealth"));
    }

    [Fact]
    public void RecallIsRefusedInSafeZonesAndTransportsToSanctumElsewhere()
    {
        EnterGameAlone();
        Run("press T");
        // Sanctum is a safe zone, so pressing T is refused.
        Assert.Equal("Cannot recall Here", Prompt());
        ToOuterSanctum();
        Assert.Equal("OuterSanctum", Player._mainPlayer.gameObject.scene.name);
        Run("press T", "frames 60");
        // Sixty frames after T the player is still casting Recall; 70 more bring the player back
        // to Sanctum, a safe zone, and idle.
        Assert.Equal("Casting", Get("Player._mainPlayer._currentPlayerAction"));
        Assert.Equal("Recall", Get("PlayerCasting._currentCastSkill"));
        Run("frames 70");
        Assert.Equal("Sanctum", Player._mainPlayer.gameObject.scene.name);
        Assert.Equal("Safe", Get("Player._mainPlayer._playerZoneType"));
        Assert.Equal("Idle", Get("Player._mainPlayer._currentPlayerAction"));
    }

    [Fact]
    public void CastEffectsShowAtTheHandsAndStop()
    {
        Enter(100, 1);
        Run("press Alpha1", "frames 20");
        // Twenty frames in, the ground glyph uses the skill's texture and is lit above 1, and the
        // charge sound loops.
        Assert.Equal("glyph_Flame Bolt", Get("PlayerCastEffect._groundGlyphObject.cookie"));
        Assert.True(F(Get("PlayerCastEffect._groundGlyphObject.intensity")) > 1f);
        Assert.Equal("channel_Flame Bolt", Get("PlayerCastEffect._chargeAsrc.clip"));
        Assert.Equal("True", Get("PlayerCastEffect._chargeAsrc.isPlaying"));
        var model = Player._mainPlayer.GetComponent<PlayerVisual>()._playerRaceModel;
        // Positions are compared as printed text because Get returns strings.
        Assert.Equal(model._leftHandBone.position.ToString(), Get("PlayerCastEffect._leftSpellCharge.transform.position"));
        Assert.Equal(model._rightHandBone.position.ToString(), Get("PlayerCastEffect._rightSpellCharge.transform.position"));
        Run("frames 12");
        // Once the cast fires, the cast particles sit at the left hand, the cast sound has played,
        // and the charge particles have stopped.
        Assert.Equal(model._leftHandBone.position.ToString(), Get("PlayerCastEffect._leftSpellCast.transform.position"));
        Assert.Equal("cast_Flame Bolt", Get("PlayerCastEffect._castAsrc.lastPlayedClip"));
        Assert.False(((GameObject)Host.Get("PlayerCastEffect._leftSpellCharge")).GetComponent<ParticleSystem>().isPlaying);
        Run("frames 60");
        // Sixty frames later the glyph has faded below 0.01 and the charge sound below 0.1 volume.
        Assert.True(F(Get("PlayerCastEffect._groundGlyphObject.intensity")) < 0.01f);
        Assert.True(F(Get("PlayerCastEffect._chargeAsrc.volume")) < 0.1f);
    }

    [Fact]
    public void SkillsAndLoadoutAreSavedAndComeBack()
    {
        Enter(300, 1, 0);
        // Mend moves from slot 1 to slot 4, leaving slot 1 empty and Flame Bolt in slot 0.
        Drag(0, 4);
        // Leaving the game saves the profile; 120 frames let it return to the menu.
        Run("call InGameUI.Disonnect_Game", "frames 120");
        Find<ProfileDataManager>().Load_ProfileData(0); // read back from the file
        // File 0 is picked again and entered, with 300 frames to load.
        Run("call ProfileDataManager.Set_FileIndex 0", "call CharacterSelectManager.Select_CharacterFile", "frames 300");
        Assert.Equal("Rank 1 / 2", Get("SkillListDataEntry[1]._skillRankText"));
        Assert.Equal("Rank 1 / 1", Get("SkillListDataEntry[0]._skillRankText"));
        Assert.Equal("Flame Bolt", Slot(0));
        Assert.Equal("Mend", Slot(4));
        Assert.Equal("null", Slot(1));
        // entering again leaves them in the file.
        Find<ProfileDataManager>().Load_ProfileData(0);
        // Skill struct 1 is Flame Bolt at rank 1, and struct 0 is Mend with loadout index 4.
        Assert.Equal("1", Get("ProfileDataManager._characterFiles[0]._skillsProfile._skillStructs[1]._rank"));
        Assert.Equal("4", Get("ProfileDataManager._characterFiles[0]._skillsProfile._skillStructs[0]._loadoutIndex"));
    }

    [Fact]
    public void RecallTakesItsOwnCooldownAndLeavesTheLastSkillsSlotAlone()
    {
        var cast = Enter(100, 1);
        // Flame Bolt is cast so slot 0 has a cooldown running when Recall is used.
        Run("press Alpha1", "frames 40");
        ToOuterSanctum();
        Run("press T", "frames 150");
        Assert.Equal("Sanctum", Player._mainPlayer.gameObject.scene.name);
        // By the time Recall lands, Flame Bolt's cooldown has run out and Recall has put nothing
        // into slot 0.
        Assert.Equal(0f, cast._skillCoolDowns[0]);
        ToOuterSanctum();
        Run("press T");
        // Recall has its own cooldown, still running when the player steps out again.
        Assert.Equal("On Cooldown", Prompt());
        ToOuterSanctum(); // its portal leads back: the cooldown runs out in Sanctum
        // After waiting 1700 frames in Sanctum, Recall can be used again.
        Run("frames 1700");
        ToOuterSanctum();
        Run("press T", "frames 150");
        Assert.Equal("Sanctum", Player._mainPlayer.gameObject.scene.name);
    }
}
