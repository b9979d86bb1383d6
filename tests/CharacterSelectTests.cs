// Character select and delete: the saved slots list, the selected character's display model, the buttons, deleting and the camera.
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact drives the game through Run command strings and reads state back as text through Get.
/// Assertions therefore compare strings such as "True", "False" or "15", and use typed objects only
/// where Find or Boot.Get hand them over.
/// </summary>
public class CharacterSelectTests : GameTest
{
    // Creates an Imp named `name` in the selected slot and returns to the select screen.
    static void CreateImp(string name)
    {
        // Seeding Unity's random generator with a fixed value makes any random choice made during
        // creation the same on every run.
        Random.InitState(11);
        Run("call MainMenuManager.Set_MenuCondition 1", "frames 2", "call MainMenuManager.Set_MenuCondition 2", "frames 2", "call CharacterCreationManager.SelectRace 0",
            $"set CharacterCreationManager._characterNameInputField {name}", "frames 30", "call CharacterCreationManager.CreateCharacter", "frames 2");
    }

    /// <summary>
    /// Joins the entry's nickname and info texts with '|', giving strings such as "Pip|Lv. 1
    /// Freelancer" for a filled slot or "Empty Slot|-" for an empty one.
    /// </summary>
    static string Entry(int i) => Get($"CharacterSelectListDataEntry[{i}]._characterNicknameText") + "|" + Get($"CharacterSelectListDataEntry[{i}]._characterInfoText");

    /// <summary>
    /// Lists the interactable flags of the create, delete and enter buttons in that order. "False
    /// True True" is what a selected filled slot shows, and "True False False" is what an empty one
    /// shows.
    /// </summary>
    static string Buttons() => string.Join(" ", new[] { "_characterCreateButton", "_characterDeleteButton", "_enterGameButton" }.Select(b => Get($"CharacterSelectManager.{b}.interactable")));

    /// <summary>
    /// Reads the ProfileDataManager's _characterFiles field, so edits to the returned files reach
    /// the same objects the screen reads.
    /// </summary>
    static CharacterFile[] Files() => Boot.Get<CharacterFile[]>(Find<ProfileDataManager>(), "_characterFiles");

    /// <summary>
    /// Looks up an item by name and returns its weapon texture. The cast throws if the named item
    /// is not a ScriptableWeapon.
    /// </summary>
    static Texture Texture(string weapon) => ((ScriptableWeapon)GameManager._current.LocateItem(weapon)).weaponTexture;

    [Fact]
    public void AtStartTheListShowsTheFifteenSavedSlots()
    {
        CreateImp("Pip");
        Boot.Start();
        Host.Frames(1);
        Run("call MainMenuManager.Set_MenuCondition 1", "frames 1");
        Assert.Equal("15", Get("CharacterSelectManager._characterSelectListContent.childCount"));
        Assert.Equal("Pip|Lv. 1 Freelancer", Entry(0));
        Assert.All(Enumerable.Range(1, 14), i => Assert.Equal("Empty Slot|-", Entry(i)));

        // The level is changed in the file only. Selecting another slot then has to redraw entry 0
        // from the file for it to read "Lv. 4".
        Files()[0]._statsProfile._currentLevel = 4;
        Run("call CharacterSelectListDataEntry[3].Select_CharacterData", "frames 1");
        Assert.Equal("Pip|Lv. 4 Freelancer", Entry(0));
        // Only entry 3, the one just selected, shows its selected image; the other 14 do not.
        Assert.Equal(new[] { 3 }, Enumerable.Range(0, 15).Where(i => Get($"CharacterSelectListDataEntry[{i}]._selectedImage.enabled") == "True"));
    }

    [Fact]
    public void SelectingASlotShowsItsRaceModelAloneWithTheSavedLookAndGear()
    {
        CreateImp("Pip");
        var pdm = Find<ProfileDataManager>();
        var models = Find<CharacterCreationManager>()._raceDisplayModels;
        // Slot 1 is empty, so selecting it sets the index without showing any race display model.
        Run("call CharacterSelectListDataEntry[1].Select_CharacterData", "frames 1");
        Assert.Equal("1", Get("ProfileDataManager._SelectedFileIndex"));
        Assert.DoesNotContain(models, m => m.gameObject.activeSelf);

        Run("call CharacterSelectListDataEntry[0].Select_CharacterData", "frames 1");
        Assert.Same(Files()[0], pdm._characterFile);
        // Pip is created with race 0, so only the first of the two display models is shown.
        Assert.Equal(new[] { true, false }, models.Select(m => m.gameObject.activeSelf));
        var look = pdm._characterFile._appearanceProfile;
        var model = models[0];
        var race = model._scriptablePlayerRace;
        // The armature's x scale comes from the width weight and its y from the height weight,
        // while z stays 1.
        Assert.Equal(new Vector3(look._widthWeight, look._heightWeight, 1f), model._armatureTransform.localScale);
        Assert.Equal(look._headWidth, model._headBoneTransform.localScale.x);
        // Body blend shape 0 carries the belly weight and 1 the bottom weight; face blend shape 1
        // carries the muzzle weight.
        Assert.Equal((look._bellyWeight, look._bottomWeight, look._muzzleWeight),
            (model._baseBodyMesh.GetBlendShapeWeight(0), model._baseBodyMesh.GetBlendShapeWeight(1), model._faceMesh.GetBlendShapeWeight(1)));
        // Reading materials gives the renderer its own material copies, and the body copy must
        // hold the chosen skin set's texture and hue.
        var body = model._baseBodyMesh.materials[race._bodyMaterialIndex];
        Assert.Same(race._skinTextureGroups[look._setTexture]._bodyTexture, body.mainTexture);
        Assert.Equal(look._setSkinColorProfile._hue, body.GetFloat("_Hue"));
        Assert.True(model._hairStyles[look._setHairStyle].gameObject.activeSelf);
        Assert.Equal(look._hairColorProfile, model._setHairColorProfile);

        var gear = model.GetComponent<RaceModelEquipDisplay>();
        // A new Imp is expected to show the Cloth Shirt texture on the armor mesh and the Wooden
        // Sword texture on the first right-hand weapon renderer.
        Assert.Same(((ScriptableArmor)GameManager._current.LocateItem("Cloth Shirt"))._armorTexture, gear._armorBodyMesh.materials[race._bodyMaterialIndex].mainTexture);
        Assert.Same(Texture("Wooden Sword"), gear._rightHandWeaponRenders[0].material.mainTexture);
    }

    [Fact]
    public void DisplayClampsLimitedProportionsAppliesDyesAndShowsTheWeaponInUse()
    {
        CreateImp("Pip");
        var file = Find<ProfileDataManager>()._characterFile;
        var look = file._appearanceProfile;
        (look._bellyWeight, look._boobWeight, look._bottomWeight, look._chestDyeIndex) = (80f, 60f, 30f, 2);
        // Adds an equipped Iron Sword marked as the alt weapon, which should show only while the
        // file says the alt weapon is in use.
        file._inventoryProfile = file._inventoryProfile.Append(new ItemData { _itemName = "Iron Sword", _isEquipped = true, _isAltWeapon = true }).ToArray();
        var model = Find<CharacterCreationManager>()._raceDisplayModels[0];
        var gear = model.GetComponent<RaceModelEquipDisplay>();

        Run("set SettingsManager._limitProportionsToggle True", "call CharacterSelectListDataEntry[0].Select_CharacterData");
        // With limiting on, belly 80 drops to 35 and boob 60 to 40, while bottom 30 comes through
        // unchanged.
        Assert.Equal((35f, 40f, 30f), (model._bellyWeight, model._boobWeight, model._bottomWeight));
        // The armor mesh's material at index 1 must carry the hue of armor dye 2.
        Assert.Equal(GameManager._current._statLogics._armorDyes[2]._dyeParams._hue, gear._armorBodyMesh.materials[1].GetFloat("_Hue"));
        // The file's alt-weapon flag is still false, so the main Wooden Sword stays in the right
        // hand.
        Assert.Same(Texture("Wooden Sword"), gear._rightHandWeaponRenders[0].material.mainTexture);

        file._isAltWeaponEquipped = true;
        Run("set SettingsManager._limitProportionsToggle False", "call CharacterSelectListDataEntry[0].Select_CharacterData");
        // Turning limiting off and selecting again restores the raw 80 and 60, and the alt flag
        // now puts the Iron Sword in the hand.
        Assert.Equal((80f, 60f), (model._bellyWeight, model._boobWeight));
        Assert.Same(Texture("Iron Sword"), gear._rightHandWeaponRenders[0].material.mainTexture);
    }

    [Fact]
    public void ASendBeforeTheJoinConnectsLeavesTheJoinFreeToEnter()
    {
        CreateImp("Pip");
        // Host mode 2 is the Join Game mode, and the send comes 22 frames after Connect_ToServer.
        Run("call MainMenuManager.Init_MultiplayerServer", "frames 2", "call MainMenuManager.Set_HostMode 2", "call MainMenuManager.Set_MenuCondition 1",
            "call CharacterSelectManager.Select_CharacterFile", "call MainMenuManager.Connect_ToServer", "frames 22", "call CharacterSelectManager.Send_CharacterFile");
        // At the moment of the send the client is still connecting, so the send must not leave
        // _isSendingCharacterFile set.
        Assert.True(Mirror.NetworkClient.isConnecting);
        Assert.Equal("False", Get("CharacterSelectManager._isSendingCharacterFile"));
        // After 300 more frames the join has gone through on its own with Pip's file as the main
        // player's.
        Run("frames 300");
        Assert.Equal("Pip", Player._mainPlayer._nickname);
    }

    [Fact]
    public void ButtonsFollowTheSlotAndTheHeaderFollowsTheHostMode()
    {
        CreateImp("Pip");
        Run("frames 1");
        Assert.Equal("False True True", Buttons());
        // Invoking slot 4's button as a click selects that empty slot, which enables create and
        // disables delete and enter.
        Run("call CharacterSelectListDataEntry[4]._characterFileSelectButton.onClick.Invoke", "frames 1");
        Assert.Equal("4 True False False", Get("ProfileDataManager._SelectedFileIndex") + " " + Buttons());

        // Host modes 1, 2 and 0 in turn must each set the matching header text.
        foreach (var (mode, header) in new[] { (1, "Host Game"), (2, "Join Game"), (0, "Singleplayer") })
        {
            Run($"call MainMenuManager.Set_HostMode {mode}", "frames 1");
            Assert.Equal(header, Get("CharacterSelectManager._gameModeTypeHeader"));
        }
        Run("call CharacterSelectManager._characterCreateButton.onClick.Invoke", "frames 1");
        Assert.Equal("CharacterCreation", Get("MainMenuManager._mainMenuCondition"));
    }

    [Fact]
    public void DeletingNeedsTheTypedNameThenEmptiesTheSlotAndRebuildsTheList()
    {
        CreateImp("Pip");
        // Currency is set to a nonzero 50 so that the reset to 0 after deletion is visible.
        Files()[0]._currency = 50;
        var saved = Path.Combine(DataPath, "profileCollections", "characterProfile_0");
        Assert.True(File.Exists(saved));
        // Opening the prompt disables create, delete, enter, return and even another slot's select
        // button, giving five "False" values.
        Run("call CharacterSelectManager._characterDeleteButton.onClick.Invoke", "frames 1");
        Assert.Equal("False False False False False", Buttons() + " " + Get("CharacterSelectManager._returnButton.interactable") + " "
            + Get("CharacterSelectListDataEntry[3]._characterFileSelectButton.interactable"));
        // The confirm button enables only on an exact match of the nickname. Lowercase "pip"
        // fails, so the match is case-sensitive, and the prefix "Pi" fails too.
        foreach (var (typed, confirm) in new[] { ("pip", "False"), ("Pi", "False"), ("Pip", "True") })
        {
            Run($"set CharacterSelectManager._characterDeleteConfirmInput {typed}", "frames 1");
            Assert.Equal(confirm, Get("CharacterSelectManager._characterDeleteConfirmButton.interactable"));
        }

        // Confirming removes the save file and resets slot 0 in place: empty nickname, zero
        // currency, no race tag, the empty-slot flag, and empty attribute, skill and inventory
        // lists.
        Run("call CharacterSelectManager._characterDeleteConfirmButton.onClick.Invoke", "frames 1");
        Assert.False(File.Exists(saved));
        var file = Files()[0];
        Assert.Equal(("", 0, "", true), (file._nickName, file._currency, file._appearanceProfile._setRaceTag, file._isEmptySlot));
        Assert.Empty(file._statsProfile._attributes);
        Assert.Empty(file._skillsProfile._skillStructs);
        Assert.Empty(file._inventoryProfile);
        Assert.Equal("15", Get("CharacterSelectManager._characterSelectListContent.childCount"));
        Assert.Equal("Empty Slot|-", Entry(0));
        // Slot 0 stays selected but is now empty, so create is the only enabled button, and the
        // slot buttons are interactable again.
        Assert.Equal("True False False True", Buttons() + " " + Get("CharacterSelectListDataEntry[3]._characterFileSelectButton.interactable"));
    }

    [Fact]
    public void CancellingThePromptOrDeletingAnEmptySlotKeepsTheCharacter()
    {
        CreateImp("Pip");
        // Opening the prompt, typing the right name and then closing it with False must restore
        // the buttons and clear the typed text.
        Run("call CharacterSelectManager.Init_DeleteCharacterPrompt True", "set CharacterSelectManager._characterDeleteConfirmInput Pip", "frames 1",
            "call CharacterSelectManager.Init_DeleteCharacterPrompt False", "frames 1");
        Assert.Equal("False True True", Buttons());
        Assert.Equal("", Get("CharacterSelectManager._characterDeleteConfirmInput"));

        // With the empty slot 2 selected, Init_DeleteCharacter must leave slot 0's save file and
        // list entry in place.
        Run("call CharacterSelectListDataEntry[2].Select_CharacterData", "call CharacterSelectManager.Init_DeleteCharacter", "frames 1");
        Assert.True(File.Exists(Path.Combine(DataPath, "profileCollections", "characterProfile_0")));
        Assert.Equal("15 Pip|Lv. 1 Freelancer", Get("CharacterSelectManager._characterSelectListContent.childCount") + " " + Entry(0));
    }

    [Fact]
    public void RightMouseTurnsTheCameraAndLocksTheCursorUntilReleased()
    {
        // Reads the camera rig transform from the manager's _baseCamTransform field.
        var rig = Boot.Get<Transform>(Find<CharacterSelectManager>(), "_baseCamTransform");
        Run("call Input.SetAxis Mouse X 2", "hold Mouse1 4");
        Assert.Equal(0f, rig.eulerAngles.y, 3); // not on the main menu

        Run("call MainMenuManager.Set_MenuCondition 1", "frames 1", "hold Mouse1 4");
        // From the starting yaw of 180, each of the four held frames adds 2 × 12.25 = 24.5
        // degrees, so the expected yaw is 180 + 98 = 278.
        Assert.Equal(180f + 4 * 2 * 12.25f, rig.eulerAngles.y, 3);
        // While the right button is held, the cursor is locked and hidden.
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        Run("frames 1");
        // One frame after release, the cursor is unlocked and visible again, and the yaw stays at
        // 278.
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        Assert.Equal(278f, rig.eulerAngles.y, 3);

        // Reset_CameraRotation returns the yaw to 180 and puts the main camera back at its default
        // local position.
        Run("call CharacterSelectManager.Reset_CameraRotation");
        Assert.Equal(180f, rig.eulerAngles.y, 3);
        Assert.Equal(Find<CharacterSelectManager>()._defaultCameraPosition, Find<CharacterSelectManager>()._mainCamTransform.localPosition);
    }
}
