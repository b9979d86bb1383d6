// Character creation: the creation screen, its display model, the gear and trait choices, and the saved character.
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class CreationTests : GameTest
{
    /// <summary>
    /// Path prefixes for Get, Set and Run lines: the creation manager, its current race model, and
    /// the equipment display.
    /// </summary>
    const string CC = "CharacterCreationManager.", M = "CharacterCreationManager._currentRaceModel.", ED = "RaceModelEquipDisplay.";

    static void Enter(int seed, int race = -1)
    {
        Random.InitState(seed);
        // Menu condition 1 and then 2 reach the creation screen, as the first test asserts.
        // Selecting a race then gets 30 frames to swap models.
        Run("call MainMenuManager.Set_MenuCondition 1", "frames 2", "call MainMenuManager.Set_MenuCondition 2", "frames 2");
        if (race >= 0) Run($"call {CC}SelectRace {race}", "frames 30");
    }

    /// <summary>
    /// Takes the text after " -&gt; " and parses it with the invariant culture, so "0.5" reads the
    /// same in any locale. Output without an arrow throws.
    /// </summary>
    static float Call(string line) => float.Parse(Run("call " + line).Split(" -> ")[1], CultureInfo.InvariantCulture);

    // Each of the '|'-separated paths under prefix shows the matching '|'-separated value.
    static void Is(string prefix, string paths, string values) => Assert.Equal(values.Split('|'), paths.Split('|').Select(p => Get(prefix + p)));

    /// <summary>
    /// Returns the manager's own array, not a copy, so the roll test can write into it and watch
    /// Stop_StatRoll change it.
    /// </summary>
    static int[] Rolled() => Example.Boot.Get<int[]>(Find<CharacterCreationManager>(), "_attributeBaseValues");

    /// <summary>
    /// The first character slot, which is where the create tests save their character.
    /// </summary>
    static CharacterFile Saved() => Example.Boot.Get<CharacterFile[]>(Find<ProfileDataManager>(), "_characterFiles")[0];

    [Fact]
    public void EnteringCreationRandomizesAndTheModelShowsTheSliders()
    {
        Run($"set {CC}_characterNameInputField Old");
        Enter(3);
        Is("", "MainMenuManager._mainMenuCondition|" + CC + "_characterNameInputField", "CharacterCreation|");
        var model = Assert.Single(Object.FindObjectsOfType<PlayerRaceModel>());
        Assert.Same(Find<CharacterCreationManager>()._raceDisplayModels[int.Parse(Get(CC + "_currentRaceSelected"))], model);
        // The default hue is 1, so any other value shows that entering randomized the sliders.
        Assert.NotEqual("1", Get(CC + "_hueSlider"));

        Run($"set {CC}_bodySlider_width 0.95", $"set {CC}_bodySlider_height 1.05", $"set {CC}_headSlider_headWidth 1.1", $"set {CC}_headSlider_muzzle 20",
            $"set {CC}_bodySlider_bellySize 50", $"set {CC}_bodySlider_bottomWidth 30", $"set {CC}_bodySlider_torsoWidth 10", $"set {CC}_bodySlider_boobSize 25",
            $"set {CC}_bodySlider_armWidth 15", $"set {CC}_hueSlider 0.5", $"set {CC}_hairHueSlider 0.25", $"set {CC}_miscHueSlider 1.5", "frames 2");
        // Width goes to the armature's x scale and height to its y scale, head width to the head's
        // x scale, and the hair hue follows its slider.
        Is(M, "_armatureTransform.localScale|_headBoneTransform.localScale|_setHairColorProfile._hue", "(0.95, 1.05, 1.00)|(1.10, 1.00, 1.00)|0.25");
        foreach (var mesh in new[] { M + "_baseBodyMesh", ED + "_armorBodyMesh" })
            Assert.Equal(new[] { 50f, 30f, 10f, 20f }, Enumerable.Range(0, 4).Select(i => Call($"{mesh}.GetBlendShapeWeight {i}")));
        // The face's shape 1 carries the muzzle value, boob 25 and arm 15 reach both the base and
        // armour meshes, and the body and misc hues take 0.5 and 1.5.
        Assert.Equal(new[] { 20f, 25f, 25f, 15f, 15f, 0.5f, 1.5f }, new[] { M + "_faceMesh.GetBlendShapeWeight 1", M + "_baseBoobMesh.GetBlendShapeWeight 0",
            ED + "_armorBoobMesh.GetBlendShapeWeight 0", M + "_baseArmMesh.GetBlendShapeWeight 0", ED + "_armorArmMesh.GetBlendShapeWeight 0",
            M + "_baseBodyMesh.materials[1].GetFloat _Hue", $"{M}_miscDisplays[{Get(M + "_SetMiscIndex")}].material.GetFloat _Hue" }.Select(Call));
        Is(M, "_bellyDynamicBone[0].enabled|_assDynamicBones[0].enabled", "True|False");
        Run($"set {CC}_bodySlider_bottomWidth 46", $"set {CC}_bodySlider_bellySize 45", "frames 1");
        // Belly 50 with bottom 30 enables the belly bone. Belly 45 with bottom 46 switches it off
        // and turns on the second bottom bone.
        Is(M, "_bellyDynamicBone[0].enabled|_assDynamicBones[1].enabled", "False|True");

        Run("set SettingsManager._limitProportionsToggle true", $"set {CC}_bodySlider_bellySize 90", $"set {CC}_bodySlider_boobSize 90", $"set {CC}_bodySlider_bottomWidth 90", "frames 1");
        // With the limit on, the 90s are clamped to 35, 40 and 40, and the bottom blend shape
        // (index 1) reads the clamped 40.
        Is(CC, "_bodySlider_bellySize|_bodySlider_boobSize|_bodySlider_bottomWidth", "35|40|40");
        Assert.Equal(40f, Call(M + "_baseBodyMesh.GetBlendShapeWeight 1"));
    }

    [Fact]
    public void CustomizationHandlersReachTheModel()
    {
        Enter(4, 1);
        Is(CC, "_raceDescriptionHeader|_raceDisplayModels[1].gameObject.activeSelf|_raceDisplayModels[0].gameObject.activeSelf", "Kubold|True|False");
        var animator = Find<CharacterCreationManager>()._raceDisplayModels[1]._raceAnimator;

        Run($"call {CC}DefaultAll", "frames 1");
        Is(CC, "_hueSlider|_brightnessSlider|_bodySlider_height|_bodySlider_bellySize", "1|0|1|0");
        Run($"call {CC}RandomizeAll", "frames 1");
        Assert.NotEqual("1", Get(CC + "_hueSlider"));

        Run($"call {CC}SelectBodyPreset_Male", "frames 1");
        // The male preset sets arm width 100, boob 0 and height 1.1, and hides the boob mesh.
        // ToggleBoobs then shows it again on its own.
        Is(CC, "_bodySlider_armWidth|_bodySlider_boobSize|_bodySlider_height|_currentRaceModel._baseBoobMesh.enabled", "100|0|1.1|False");
        Run($"call {CC}ToggleBoobs", "frames 1");
        Is(M, "_baseBoobMesh.enabled", "True");
        Run($"call {CC}SelectBodyPreset_Female", "frames 1");
        Is(CC, "_bodySlider_bottomWidth|_bodySlider_boobSize|_currentRaceModel._baseBoobMesh.enabled", "35.5|12|True");

        Run($"call {CC}Select_ColorCategory 2");
        // Selecting category 2 disables its tab button, showing it is the current one, and enables
        // only its element.
        Is(CC, "_colorCategoryTabButtons[2].interactable|_colorCategoryElements[0].isEnabled|_colorCategoryElements[2].isEnabled", "False|False|True");
        Run($"call {CC}SelectCustomizationTab 1", "frames 90");
        // After 90 frames, the camera has reached the tab-1 position and only tab 1's panel is
        // enabled.
        Is("", "CharacterSelectManager._mainCamTransform.localPosition|" + CC + "_customizationTabs[0].isEnabled|" + CC + "_customizationTabs[1].isEnabled", "(0.00, 4.50, -4.00)|False|True");

        // held sliders keep their expression; released ones go back to normal after their time
        Run($"call {CC}OnBottomSliderHold", "frames 200");
        // While held, the mouth is open and the eye texture name is built from the eye state, race
        // and chosen eye index.
        Is(M, "_currentMouthCondition|_currentEyeCondition|_faceMesh.materials[0].mainTexture", "Open|Left|eyeLeft_Kubold_" + Get(M + "_SetEyeIndex"));
        Assert.True(animator.GetBool("_cc_isModifyingBottom"));
        Run($"call {CC}OnBottomSliderRelease", "frames 30");
        Is(M, "_currentMouthCondition|_currentEyeCondition", "Closed|Left");
        Assert.False(animator.GetBool("_cc_isModifyingBottom"));
        Run("frames 40");
        // After release, the mouth closes within 30 frames, but the eyes stay left until about 40
        // more frames have passed.
        Is(M, "_currentEyeCondition", "Center");
        Run($"call {CC}BoobSurpriseEffect", "frames 1");
        Assert.True(animator.GetCurrentAnimatorStateInfo(5).IsName("cc_boobSurprise"));
        Is(M, "_faceMesh.materials[1].mainTexture", "mouthOpen_Kubold_" + Get(M + "_SetMouthIndex"));
    }

    [Fact]
    public void SteppingAppearancePartsWrapsAndSkipsTheHelmHair()
    {
        Enter(5, 0);
        foreach (var part in new[] { "Texture", "Ear", "Eye", "Mouth", "Misc", "Tail" })
        {
            Run($"set {M}_Set{part}Index 0", $"call {CC}Apply_{part}Value -1");
            // With two options, stepping -1 from 0 wraps to 1, and stepping +1 from 1 wraps back
            // to 0.
            Is(M, $"_Set{part}Index", "1");
            Run($"call {CC}Apply_{part}Value 1");
            Is(M, $"_Set{part}Index", "0");
        }
        Run($"call {CC}Apply_TextureValue 1", $"call {CC}Apply_EarValue 1", $"call {CC}Apply_TailValue 1", $"call {CC}Apply_MiscValue 1", "frames 1");
        // After stepping every part to index 1, the Imp's body and ear textures carry suffix 1.
        Is(M, "_baseBodyMesh.materials[1].mainTexture|_earDisplays[1].material.mainTexture", "body_Imp_1|ear_Imp_1");
        // Only the chosen index-1 ear, tail and misc displays are active; the index-0 ones are
        // hidden.
        Is(M, "_earDisplays[0].transform.parent.gameObject.activeSelf|_earDisplays[1].transform.parent.gameObject.activeSelf|_tailDisplays[0].transform.parent.gameObject.activeSelf|"
            + "_tailDisplays[1].transform.parent.gameObject.activeSelf|_miscDisplays[0].gameObject.activeSelf|_miscDisplays[1].gameObject.activeSelf", "False|True|False|True|False|True");

        // the hair container holds hair_0, hair_1 and the helm hair, which is never chosen
        Run($"set {M}_SetHairIndex 0");
        // From 0, the steps +1, +1, +1, -1, -1 give 1, 0, 1, 0, 1: stepping past 1 wraps to 0
        // instead of reaching index 2.
        Assert.Equal(new[] { "1", "0", "1", "0", "1" }, new[] { 1, 1, 1, -1, -1 }.Select(step => { Run($"call {CC}Apply_HairValue {step}", "frames 1"); return Get(M + "_SetHairIndex"); }));
        Is(M, "_hairStyles[0].gameObject.activeSelf|_hairStyles[1].gameObject.activeSelf|_hairStyles[2].gameObject.activeSelf", "False|True|False");
        // Twenty seeded random picks never land on index 2.
        for (int i = 0; i < 20; i++) { Run($"call {CC}Randomize_HairStyle"); Assert.NotEqual("2", Get(M + "_SetHairIndex")); }
    }

    [Fact]
    public void StartingGearAndDyesShowOnTheModel()
    {
        Enter(6, 0);
        var animator = Find<RaceModelEquipDisplay>().GetComponent<PlayerRaceModel>()._raceAnimator;
        Run($"call {CC}SelectCustomizationTab 3", "frames 1");
        // Tab 3 shows the default gear: shirt, pants and feet textures, and the sword texture in
        // the right hand.
        Is(ED, "_armorBodyMesh.materials[1].mainTexture|_armorBodyMesh.materials[3].mainTexture|_armorFeetMesh.materials[0].mainTexture|_rightHandWeaponRenders[0].material.mainTexture",
            "tex_Cloth Shirt|tex_Cloth Pants|tex_Cloth Pants|tex_Wooden Sword");
        Is(ED, "_robeSkirtObjects[0].gameObject.activeSelf|_bootCuffObjects[0].gameObject.activeSelf|_rightHandWeaponRenders[0].gameObject.activeSelf|_hipWeaponRenders[0].gameObject.activeSelf", "True|True|True|False");
        Assert.True(animator.GetCurrentAnimatorStateInfo(2).IsName("Hold_Sword"));

        Run($"call {CC}Apply_ArmorDyeValue -1");
        // Stepping -1 from dye 0 wraps to 2, so there are three dyes.
        Is(CC, "_setArmorDyeIndex", "2");
        // Dye 2 sets hue 0.6 on both the chest and feet materials.
        Assert.Equal(new[] { 0.6f, 0.6f }, new[] { ED + "_armorBodyMesh.materials[1].GetFloat _Hue", ED + "_armorFeetMesh.materials[0].GetFloat _Hue" }.Select(Call));
        Run($"call {CC}Apply_ArmorDyeValue 1");
        Is(CC, "_setArmorDyeIndex", "0");
        Assert.Equal(1f, Call(ED + "_armorBodyMesh.materials[1].GetFloat _Hue"));

        // the second entry of each list is "none"
        Run($"call {CC}Apply_WeaponValue -1", $"call {CC}Apply_ChestpieceValue 1", $"call {CC}Apply_LeggingsValue -1", "frames 1");
        // Weapon -1 from 0, chest +1 and leggings -1 all land on index 1, the "none" entry,
        // whichever way they step.
        Is(CC, "_setWeaponIndex|_setChestpieceIndex|_setLeggingsIndex", "1|1|1");
        Is(ED, "_armorBodyMesh.materials[1].mainTexture|_armorBodyMesh.materials[3].mainTexture|_armorFeetMesh.materials[0].mainTexture", "clear|clear|clear");
        Is(ED, "_robeSkirtObjects[0].gameObject.activeSelf|_bootCuffObjects[0].gameObject.activeSelf|_rightHandWeaponRenders[0].gameObject.activeSelf", "False|False|False");
        Run($"call {CC}Apply_WeaponValue 1", $"call {CC}SelectCustomizationTab 0", "frames 1");
        // The weapon is back at 0, yet leaving for tab 0 hides the hand weapon and switches the
        // hold animation to none.
        Is("", CC + "_setWeaponIndex|" + ED + "_rightHandWeaponRenders[0].gameObject.activeSelf", "0|False");
        Assert.True(animator.GetCurrentAnimatorStateInfo(2).IsName("Hold_None"));
    }

    [Fact]
    public void RollingTraitsShowsTheRollAndBlocksTheButton()
    {
        Enter(7, 0);
        Run($"set {CC}_characterNameInputField Pip", $"call {CC}Roll_BaseStats", "frames 10");
        // During the roll, both the roll and create buttons are blocked; 25 frames later both work
        // again.
        Is(CC, "_statRollButton.interactable|_createCharacterButton.interactable", "False|False");
        Run("frames 15");
        Is(CC, "_statRollButton.interactable|_createCharacterButton.interactable", "True|True");
        var values = Rolled();
        // Each of the four rolled attributes lies between 1 and 5 inclusive.
        Assert.All(values, v => Assert.InRange(v, 1, 5));
        Is(CC, "_strengthCounter|_mindCounter|_dexterityCounter|_vitalityCounter", string.Join("|", values));

        // a perfect roll is not allowed: it turns into the worst one
        values[0] = values[1] = values[2] = 5; values[3] = 4;
        Run($"call {CC}Stop_StatRoll");
        // Three 5s and a 4 are left as they are.
        Assert.Equal(new[] { 5, 5, 5, 4 }, values);
        values[3] = 5;
        Run($"call {CC}Stop_StatRoll", "frames 1");
        // Four 5s become four 1s, and after a frame the counters show the new values.
        Assert.Equal(new[] { 1, 1, 1, 1 }, values);
        Is(CC, "_vitalityCounter", "1");
    }

    [Fact]
    public void ReleasingTheVoiceSliderPlaysAVoiceAtThatPitch()
    {
        Enter(8, 1);
        Run($"set {CC}_voicePitchSlider 1.15", $"call {CC}OnVoiceSliderRelease", "frames 1");
        // Releasing the slider plays the race's first voice clip at the slider pitch and opens the
        // mouth, which closes again within 30 frames.
        Is(CC, "_aSrcCharacterVoice.pitch|_aSrcCharacterVoice.lastPlayedClip|_currentRaceModel._currentMouthCondition", "1.15|voice_Kubold_0|Open");
        Run("frames 30");
        Is(M, "_currentMouthCondition", "Closed");
    }

    [Fact]
    public void CreatingSavesTheCharacterWithItsChoices()
    {
        Enter(9, 1);
        // Sets the field's text directly to spaces. A name of only whitespace leaves the create
        // button disabled.
        Example.Boot.Get<UnityEngine.UI.InputField>(Find<CharacterCreationManager>(), "_characterNameInputField").text = "   ";
        Run("frames 30");
        Is(CC, "_createCharacterButton.interactable", "False");
        Run($"set {CC}_characterNameInputField Grum", $"call {CC}SelectCustomizationTab 3", $"call {CC}Apply_ArmorDyeValue 1", $"set {CC}_voicePitchSlider 0.9",
            $"set {CC}_bodySlider_bellySize 12", $"set {CC}_hueSlider 0.7", "frames 1");
        Is(CC, "_createCharacterButton.interactable", "True");
        // Captured before creating, for comparison with the saved file.
        string ear = Get(M + "_SetEarIndex"), hair = Get(M + "_SetHairIndex");
        // ToArray copies the roll, so the later comparison is against the values as they were at
        // creation.
        var rolled = Rolled().ToArray();
        Run($"call {CC}CreateCharacter", "frames 2");

        Assert.True(File.Exists(Path.Combine(DataPath, "profileCollections", "characterProfile_0")));
        Is("", "MainMenuManager._mainMenuCondition|CharacterSelectListDataEntry[0]._characterNicknameText|" + CC + "_characterNameInputField", "CharacterSelect|Grum|");
        // Reloads the profile from disk, so the checks below read what was written rather than the
        // in-memory choices.
        Run("call ProfileDataManager.Load_ProfileData 0");
        var f = Saved();
        var a = f._appearanceProfile;
        Assert.Equal(("Grum", "Kubold", 0, 1), (f._nickName, a._setRaceTag, f._currency, f._statsProfile._currentLevel));
        // One dye step from 0 is saved as chest dye index 1. The ear and hair indexes are compared
        // as text with the values captured earlier.
        Assert.Equal((ear, hair, 0.9f, 12f, 0.7f, 1), (a._setEar.ToString(), a._setHairStyle.ToString(), a._voicePitch, a._bellyWeight, a._setSkinColorProfile._hue, a._chestDyeIndex));
        // Each entry is name, equipped flag, and defense plus attack. For example, "Iron
        // Sword:True:5" is an equipped sword whose two stats total 5.
        Assert.Equal(new[] { "Slime Gel:False:0", "Leather Vest:True:3", "Leather Chaps:True:2", "Iron Sword:True:5" },
            f._inventoryProfile.Select(i => $"{i._itemName}:{i._isEquipped}:{i._statStruct._defense + i._statStruct._attack}"));
        Assert.Equal(new[] { "Strength", "Mind", "Dexterity", "Vitality" }, f._statsProfile._attributes.Select(x => x._attributeName));
        // The saved attributes keep the rolled values in strength, mind, dexterity, vitality
        // order.
        Assert.Equal(rolled, f._statsProfile._attributes.Select(x => x._attributeValue));
    }

    [Fact]
    public void CreatingWithoutGearKeepsOnlyTheStartingItems()
    {
        Enter(10, 0);
        Run($"set {CC}_characterNameInputField Nox", $"call {CC}SelectCustomizationTab 3", $"call {CC}Apply_WeaponValue 1", $"call {CC}Apply_ChestpieceValue 1",
            $"call {CC}Apply_LeggingsValue 1", "frames 30", $"call {CC}CreateCharacter", "frames 2", "call ProfileDataManager.Load_ProfileData 0");
        Assert.Equal("Imp", Saved()._appearanceProfile._setRaceTag);
        // With weapon, chestpiece and leggings all set to none, only the unequipped bread is
        // saved.
        Assert.Equal("Bread:False", Assert.Single(Saved()._inventoryProfile.Select(i => $"{i._itemName}:{i._isEquipped}")));
    }

    [Fact]
    public void DyeingWithNoChestpieceDyesTheLeggings()
    {
        Enter(6, 0);
        // With the chestpiece removed, one dye step of -1 lands on dye 2, the same dye as in the
        // gear test, and it applies to the leggings.
        Run($"call {CC}SelectCustomizationTab 3", $"call {CC}Apply_ChestpieceValue 1", $"call {CC}Apply_ArmorDyeValue -1");
        Assert.Equal(0.6f, Call(ED + "_armorFeetMesh.materials[0].GetFloat _Hue"));
    }
}
