// Characters in game: the race model, the appearance, the equipment display, expressions and animation sync.
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test enters the first map as a freshly made Imp through Enter with its own seed. It then
/// changes the player's visual, inventory or combat state, either directly or through Run commands,
/// and checks what the race model renders.
/// </summary>
public class VisualTests : GameTest
{
    // An Imp with its starting gear (cloth shirt, cloth pants, wooden sword) in the first map.
    static PlayerVisual Enter(int seed)
    {
        // Seeds Unity's global random generator, so anything drawn from it during boot repeats for
        // a given test.
        Random.InitState(seed);
        // Walks the menus as a player would. Condition 2 is character creation, as the start test
        // shows, and race index 0 gives the Imp model that the other tests expect. The last 300
        // frames pass before Player._mainPlayer is read.
        Run("call MainMenuManager.Set_MenuCondition 1", "frames 2", "call MainMenuManager.Set_MenuCondition 2", "frames 2", "call CharacterCreationManager.SelectRace 0",
            "set CharacterCreationManager._characterNameInputField Pip", "frames 30", "call CharacterCreationManager.CreateCharacter", "frames 2",
            "call CharacterSelectManager.Select_CharacterFile", "frames 300");
        return Player._mainPlayer.GetComponent<PlayerVisual>();
    }

    /// <summary>
    /// The lambda receives the current appearance and returns the one to use. Only after writing it
    /// back and calling Apply_NetworkedCharacterDisplay does the model show it, and the tests read
    /// the result a frame later.
    /// </summary>
    static void Look(PlayerVisual v, System.Func<PlayerAppearanceStruct, PlayerAppearanceStruct> change)
    {
        v._playerAppearanceStruct = change(v._playerAppearanceStruct);
        v.Apply_NetworkedCharacterDisplay();
    }

    /// <summary>
    /// Hands one of the named item to the inventory through Cmd_GetItem; the cap and vest checks
    /// expect it on the model afterwards.
    /// </summary>
    static void Wear(PlayerVisual v, string item)
    {
        var s = new ItemStruct { _itemName = item, _quantity = 1 };
        v.GetComponent<PlayerInventory>()._pickedUpItems.Add(s); // as the server's pickup hands it over
        v.GetComponent<PlayerInventory>().Cmd_GetItem(s, 0, true);
    }
    /// <summary>
    /// FindLastIndex picks the most recent held entry with that name. If none is held, -1 is passed
    /// to Cmd_UnEquipItem.
    /// </summary>
    static void TakeOff(PlayerVisual v, string item) => v.GetComponent<PlayerEquipment>().Cmd_UnEquipItem(v.GetComponent<PlayerInventory>()._heldItems.FindLastIndex(i => i._itemName == item));
    /// <summary>
    /// The peer's current scene path is the source and "spawnPoint" names where it lands in the
    /// target map.
    /// </summary>
    static void Send(NetworkConnectionToClient c, string map) => AtlyssNetworkManager._current._mapInstanceManager.Init_SendPeer_ToScene(c, c.identity.gameObject.scene.path, map, "spawnPoint");
    static ScriptableItem Item(string name) => GameManager._current.LocateItem(name);
    /// <summary>
    /// Reads the hue float from one material slot; slot 1 of a body mesh is the skin or shirt and
    /// slot 3 the pants in these checks.
    /// </summary>
    static float Hue(Renderer r, int i = 0) => r.materials[i].GetFloat("_Hue");
    static string Tex(Renderer r, int i = 0) => r.materials[i].mainTexture.name;
    static bool On(Component c) => c.gameObject.activeSelf;
    /// <summary>
    /// Matches only the state currently playing on that layer, not one being faded into.
    /// </summary>
    static bool Is(Animator a, int layer, string state) => a.GetCurrentAnimatorStateInfo(layer).IsName(state);

    /// <summary>
    /// The model must come from the race tag in the synced appearance. The Imp model sits under
    /// ModelContainer, is wired to the visual, animator and sound, and sets the camera height from
    /// its head. A peer with no tag gets a model only once one is set.
    /// </summary>
    [Fact]
    public void TheRaceModelIsBuiltFromTheSyncedRaceTag()
    {
        var v = Enter(1);
        var model = v._raceModelObject;
        Assert.Equal(("raceModel_Imp(Clone)", "ModelContainer", 0), (model.name, model.transform.parent.name, v._raceModelRotater.gameObject.layer));
        Assert.Equal((model.GetComponentInChildren<Animator>(), model.GetComponent<RaceModelEquipDisplay>(), model.GetComponent<RenderModify>()), (v._visualAnimator, v._raceModelED, v._raceModelRenderMod));
        var anim = model.GetComponentInChildren<PlayerModelAnimManager>();
        Assert.Equal((Player._mainPlayer, v, v.GetComponent<PlayerSound>()), (anim._player, anim._pVisual, anim._pSound));
        // the camera centres on the head, taken while the player still stood at the spawn point (y 2.5)
        var adjust = CameraFunction._current.positionAdjust;
        // Worked example: if the head bone sits 1.2 above the player's root, the expected adjust
        // is (0, 1.2 + 2.5 + 0.45, 0), which is (0, 4.15, 0).
        Assert.Equal(new Vector3(0f, v._playerRaceModel._headBoneTransform.position.y - v.transform.position.y + 2.5f + 0.45f, 0f), adjust);

        // a peer whose race tag has not arrived yet (null) waits for it without a model, and does not move the camera
        var peer = Object.Instantiate(NetworkManager.singleton.playerPrefab).GetComponent<PlayerVisual>();
        // Cleared before the peer is added, so its first 60 frames run with no race to build from.
        peer._playerAppearanceStruct._setRaceTag = null;
        NetworkServer.AddPlayerForConnection(new NetworkConnectionToClient(9, "peer"), peer.gameObject);
        Run("frames 60");
        Assert.Null(peer._raceModelObject);
        // The whole appearance is replaced at once, so the race, texture and head width arrive
        // together.
        peer._playerAppearanceStruct = new PlayerAppearanceStruct { _setRaceTag = "Kubold", _textureID = 1, _headWidth = 1.2f, _widthWeight = 1f, _heightWeight = 1f };
        Run("frames 30");
        // Texture ID 1 becomes the model's texture index, and _headWidth 1.2 becomes the head
        // bone's x scale. The camera adjust is compared with the value saved before the peer
        // existed.
        Assert.Equal(("raceModel_Kubold(Clone)", 1, 1.2f, adjust), (peer._raceModelObject.name, peer._playerRaceModel._SetTextureIndex, peer._playerRaceModel._headBoneTransform.localScale.x, CameraFunction._current.positionAdjust));
    }

    [Fact]
    public void TheSyncedAppearanceShowsOnTheModelAndSettingsRecacheIt()
    {
        var v = Enter(2);
        var m = v._playerRaceModel;
        var ed = v._raceModelED;
        // Every value differs from the defaults, so each assertion below can only pass if that
        // field reached the model.
        Look(v, s => { s._textureID = 1; s._earID = 1; s._hairStyleID = 1; s._eyeID = 1; s._widthWeight = 0.9f; s._heightWeight = 1.1f; s._headWidth = 1.05f; s._displayBoobs = true;
            s._bellyWeight = 80; s._boobWeight = 70; s._bottomWeight = 90; s._torsoWeight = 20; s._armWeight = 30; s._muzzleWeight = 40;
            s._bodyColorHue = 0.3f; s._hairStyleHue = 0.6f; s._hairIsBodyColor = false; s._chestDyeIndex = 2; s._legsDyeIndex = 1; return s; });
        Run("frames 1");
        // Blend shapes 0 to 3 of both the base and the armour body mesh carry belly, bottom, torso
        // and muzzle, in that order.
        foreach (var mesh in new[] { m._baseBodyMesh, ed._armorBodyMesh })
            Assert.Equal(new[] { 80f, 90f, 20f, 40f }, Enumerable.Range(0, 4).Select(mesh.GetBlendShapeWeight));
        Assert.Equal((70f, 70f, 30f, 40f), (m._baseBoobMesh.GetBlendShapeWeight(0), ed._armorBoobMesh.GetBlendShapeWeight(0), m._baseArmMesh.GetBlendShapeWeight(0), m._faceMesh.GetBlendShapeWeight(1)));
        // The armature scale is (width, height, 1). Texture ID 1 and eye ID 1 choose the "_Imp_1"
        // body and eye textures.
        Assert.Equal(("(0.90, 1.10, 1.00)", "body_Imp_1", "eyeCenter_Imp_1"), (m._armatureTransform.localScale.ToString(), Tex(m._baseBodyMesh, 1), Tex(m._faceMesh)));
        // Because _hairIsBodyColor is false, the hair takes its own hue of 0.6 rather than the
        // body's 0.3. Chest dye index 2 is expected to give 0.6 on armour slot 1, and legs dye
        // index 1 to give 0.05 on slot 3.
        Assert.Equal((0.3f, 0.3f, 0.6f, 0.6f, 0.05f), (Hue(m._baseBodyMesh, 1), Hue(m._earDisplays[1]), Hue(m._hairStyles[1]), Hue(ed._armorBodyMesh, 1), Hue(ed._armorBodyMesh, 3)));
        Assert.Equal((true, true, true), (On(m._earDisplays[1].transform.parent), On(m._hairStyles[1]), m._baseBoobMesh.enabled));

        // With limiting on, the cached weights read belly 35, boob 40 and bottom 40, while torso
        // 20 is kept; the bottom blend shape follows at 40.
        Run("set SettingsManager._limitProportionsToggle true", "call SettingsManager.Recache_PlayerDisplayRaceModels", "frames 1");
        Assert.Equal((35f, 40f, 40f, 20f, 40f), (m._bellyWeight, m._boobWeight, m._bottomWeight, m._torsoWeight, m._baseBodyMesh.GetBlendShapeWeight(1)));
        Run("set SettingsManager._limitProportionsToggle false", "call SettingsManager.Recache_PlayerDisplayRaceModels", "frames 1");
        // Switching limiting off brings back the appearance values, so limiting changes only the
        // model's cached copy, not the synced appearance.
        Assert.Equal((80f, 70f, 90f), (m._bellyWeight, m._boobWeight, m._bottomWeight));
    }

    [Fact]
    public void EquipmentShowsOnTheModel()
    {
        var v = Enter(3);
        var ed = v._raceModelED;
        var m = v._playerRaceModel;
        // Starting gear: the shirt covers body slot 1 and the arms, and the pants cover slot 3,
        // the feet and the boot cuffs.
        Assert.Equal(("tex_Cloth Shirt", "tex_Cloth Shirt", "tex_Cloth Pants", "tex_Cloth Pants", "tex_Cloth Pants"), (Tex(ed._armorBodyMesh, 1), Tex(ed._armorArmMesh), Tex(ed._armorBodyMesh, 3), Tex(ed._armorFeetMesh), Tex(ed._bootCuffObjects[0])));
        Assert.Equal((true, true, true, false), (On(ed._robeSkirtObjects[0]), On(ed._shoulderPadRenders[0]), On(ed._shoulderPadRenders[1]), On(ed._neckCollarMesh)));
        // A sheathed sword starts on the hip, with the hold layer (2) idle.
        Assert.Equal((true, false, false, true), (On(ed._hipWeaponRenders[0]), On(ed._rightHandWeaponRenders[0]), On(ed._backWeaponRenders[0]), Is(v._visualAnimator, 2, "Hold_None")));

        // while loading into another map only the worn weapon stays
        ed._backWeaponRenders[1].gameObject.SetActive(true);
        Send(Player._mainPlayer.connectionToClient, "OuterSanctum");
        Run("frames 2");
        // The back renderer was switched on by hand just before the transfer, so this shows the
        // loading redraw hiding it while the hip sword stays.
        Assert.Equal((true, true, false), (Player._mainPlayer._bufferingStatus, On(ed._hipWeaponRenders[0]), On(ed._backWeaponRenders[1])));
        // Loading is left to finish before the sword is drawn with Mouse0.
        Run("frames 60");

        // drawn in the right hand with its trail and hold animation; sheathed on the back when not a hip weapon; left-hand types in the left hand
        Run("press Mouse0", "frames 2");
        Assert.Equal((true, false, "tex_Wooden Sword", true), (On(ed._rightHandWeaponRenders[0]), On(ed._hipWeaponRenders[0]), Tex(ed._rightHandWeaponRenders[0]), Is(v._visualAnimator, 2, "Hold_Sword")));
        // The drawn sword's trail fades from white to clear.
        Assert.Equal(new[] { Color.white, Color.clear }, ed._rightHandWeaponRenders[0].GetComponent<MeleeWeaponTrail>()._colors);
        var sword = ((ScriptableWeapon)Item("Wooden Sword")).weaponType;
        // Changes the weapon type found through LocateItem, so later redraws treat the sword as
        // neither a hip weapon nor a right-hand weapon.
        sword._heldOnHip = false; sword._rightHandWeapon = false;
        Run("call PlayerCombat.Cmd_SetSheathCondition Sheathed", "frames 2");
        Assert.Equal((true, false), (On(ed._backWeaponRenders[0]), On(ed._hipWeaponRenders[0])));
        Run("press Mouse0", "frames 2");
        Assert.Equal((true, false), (On(ed._leftHandWeaponRenders[0]), On(ed._rightHandWeaponRenders[0])));

        // the alt weapon shows when it is the one in use; none at all once the weapon is taken off
        v.GetComponent<PlayerEquipment>().Server_EquipItem(new ItemData { _itemName = "Iron Sword", _isAltWeapon = true }, (ScriptableWeapon)Item("Iron Sword"));
        var combat = v.GetComponent<PlayerCombat>();
        combat._isUsingAltWeapon = true;
        // Setting _isUsingAltWeapon alone is not enough; the redraw call is what swaps the left
        // hand to the Iron Sword.
        v.Apply_NetworkedCharacterDisplay();
        Assert.Equal("tex_Iron Sword", Tex(ed._leftHandWeaponRenders[0]));
        combat._isUsingAltWeapon = false;
        TakeOff(v, "Wooden Sword");
        // After the main sword is taken off, none of the four weapon renderer groups may stay
        // active.
        Assert.DoesNotContain(ed._rightHandWeaponRenders.Concat(ed._leftHandWeaponRenders).Concat(ed._hipWeaponRenders).Concat(ed._backWeaponRenders), On);

        // a helm with its own hair hides the hair and ears it asks to, in its dye; taking it off brings them back
        var cap = (ScriptableHelm)Item("Leather Cap");
        // The cap now brings its own hair and hides the ears.
        cap._useHelmHairDisplay = cap._hideEars = true;
        // The dye is set before wearing, so the helm picks it up on equip.
        Look(v, s => { s._helmDyeIndex = 2; return s; });
        Wear(v, "Leather Cap");
        Run("frames 1");
        GameObject[] helms = ed._helms._displayArray;
        // The current hair and ear renderers are captured once, so the same objects are checked
        // after the cap comes off.
        Renderer hair = m._hairStyles[m._SetHairIndex], ears = m._earDisplays[m._SetEarIndex];
        // Helm display 1 is shown in the dyed hue; the model's own hair is off and its ears are
        // disabled.
        Assert.Equal((false, true, 0.6f, true, false, false), (helms[0].activeSelf, helms[1].activeSelf, Hue(helms[1].GetComponent<MeshRenderer>()), m._helmHair.activeSelf, On(hair), ears.enabled));
        TakeOff(v, "Leather Cap");
        Run("frames 1");
        Assert.Equal((false, false, true, true), (helms[1].activeSelf, m._helmHair.activeSelf, On(hair), ears.enabled));
        cap._hideHair = true;
        Wear(v, "Leather Cap");
        // No frame passes after Wear, so with _hideHair the whole hair container is expected to be
        // hidden within that call.
        Assert.False(On(m._hairStyleDisplayContainer));
    }

    [Fact]
    public void ExpressionsBlinksIdlesAndJiggleBones()
    {
        var v = Enter(5);
        var m = v._playerRaceModel;
        // Face texture names end in the race and the current eye or mouth index.
        string eye = "_Imp_" + m._SetEyeIndex, mouth = "_Imp_" + m._SetMouthIndex;
        m.Set_EyeCondition(EyeCondition.Happy, 0.5f);
        m.Set_MouthCondition(MouthCondition.Pissed, 0f);
        Run("frames 20");
        // Material slot 0 of the face shows the eyes and slot 1 the mouth.
        Assert.Equal(("eyeHappy" + eye, "mouthPissed" + mouth), (Tex(m._faceMesh), Tex(m._faceMesh, 1)));
        Run("frames 300");
        // The eye expression given 0.5 has gone back to center after 300 frames, while the mouth
        // given 0 is still set.
        Assert.Equal(("eyeCenter" + eye, "mouthPissed" + mouth), (Tex(m._faceMesh), Tex(m._faceMesh, 1)));

        float blink = 0; bool altIdle = false;
        // Blinks and the alternate idle happen on their own timing, so 480 frames are sampled one
        // at a time and the peaks are kept.
        for (int i = 0; i < 480; i++)
        {
            Run("frames 1");
            blink = Mathf.Max(blink, m._faceMesh.GetBlendShapeWeight(0));
            altIdle |= Is(v._visualAnimator, 0, "Idle_02");
        }
        Assert.True(blink > 50f && altIdle);

        // Bottom 50 turns the ass bones on and belly 30 leaves the belly bone off.
        Look(v, s => { s._bottomWeight = 50; s._bellyWeight = 30; return s; });
        Run("frames 1");
        Assert.Equal((true, true, false, true), (m._assDynamicBones[0].enabled, m._assDynamicBones[1].enabled, m._bellyDynamicBone[0].enabled, m._boobDynamicBones[0].enabled));
        // Bottom 44 turns them off again and belly 45 turns the belly bone on, so each switch lies
        // between these values.
        Look(v, s => { s._bottomWeight = 44; s._bellyWeight = 45; return s; });
        Run("frames 1");
        Assert.Equal((false, true), (m._assDynamicBones[0].enabled, m._bellyDynamicBone[0].enabled));
        var vest = (ScriptableChestpiece)Item("Leather Vest");
        // Both flags set on the vest asset turn off the boob jiggle bones and move layer 6 to
        // Boob_Armor.
        vest._disableJiggleBoobBones = vest._lockBoobs = true;
        vest._colorAdjustParams._hue = 0.3f;
        Wear(v, "Leather Vest");
        Run("frames 1");
        Assert.Equal((false, false, true), (m._boobDynamicBones[0].enabled, m._boobDynamicBones[1].enabled, Is(v._visualAnimator, 6, "Boob_Armor")));
        Assert.Equal(("tex_Leather Vest", 0.3f), (Tex(v._raceModelED._armorBodyMesh, 1), Hue(v._raceModelED._armorBodyMesh, 1))); // not dyeable: its own colours
        // Setting this toggle to true leaves every dynamic bone on the model disabled.
        Run("set SettingsManager._jiggleBonesToggle true", "frames 1");
        Assert.DoesNotContain(m._assDynamicBones.Concat(m._bellyDynamicBone).Concat(m._boobDynamicBones), b => b.enabled);
    }

    [Fact]
    public void AnimationsSpeedsSpinsAndHurtReachTheModel()
    {
        var v = Enter(6);
        var a = v._visualAnimator;
        // These calls change the animator at once, so no frames pass before the states are
        // checked. Layer 3 plays the attack while layer 0 keeps its idle and layer 9 stays empty.
        v.Cmd_CrossFadeAnim("Idle", 0f, 0);
        v.Cmd_CrossFadeAnim("Attack_1", 0.1f, 3);
        Assert.True(Is(a, 3, "Attack_1") && Is(a, 9, "Empty") && Is(a, 0, "Idle"));
        // Crossfading "Alt_Move" on layer 0 also sets both movement bools.
        v.Rpc_CrossFadeAnim("Alt_Move", 0.2f, 0);
        Assert.True(a.GetBool("_inAltMovement") && a.GetBool("_inMovement"));

        Run("call PlayerVisual.Cmd_SetMoveAnimModSpeed 0.5", "call PlayerVisual.Cmd_ChangeClimbAnimationSpeed 1.5", "frames 1");
        // Both animator speed floats are expected to read 1.5 after one frame.
        Assert.Equal((1.5f, 1.5f), (a.GetFloat("_movAnimSpd"), a.GetFloat("_climbAnimSpd")));

        var rot = v._raceModelRotater.transform;
        // The spin turns the model away from identity. Blocking rotation lerp for 0.5 ends within
        // the next 20 frames, and the reset puts the rotation straight back to identity.
        Run("call PlayerVisual.Rpc_RandomSpinPlayerModel 90", "call PlayerVisual.Rpc_PreventRotationLerp 0.5", "frames 20");
        Assert.NotEqual(Quaternion.identity, rot.localRotation);
        Run("frames 20");
        Assert.False(v._preventRotationLerp);
        Run("call PlayerVisual.Cmd_ResetSpinPlayerModel", "frames 1");
        Assert.Equal(Quaternion.identity, rot.localRotation);

        // a joined peer in another map is hidden with the teleport effect, and shown again when it comes back
        var conn = new NetworkConnectionToClient(9, "peer");
        Run("call ProfileDataManager.Load_ProfileData 0");
        // The peer joins with the first saved character file of profile 0, read from
        // ProfileDataManager's _characterFiles.
        var f = Example.Boot.Get<CharacterFile[]>(ProfileDataManager._current, "_characterFiles")[0];
        Find<ProfileDataSender>().Server_ReceiveCharacterFileData(conn, new PlayerProfileDataMessage { _nickName = "Zib", _appearanceProfile = f._appearanceProfile,
            _statsProfile = f._statsProfile, _skillsProfile = f._skillsProfile, _inventoryProfile = f._inventoryProfile });
        var peer = conn.identity.GetComponent<PlayerVisual>();
        Run("frames 60");
        int cull = LayerMask.NameToLayer("Cull Object Render");
        Send(conn, "OuterSanctum");
        Run("frames 40");
        // While the peer is in another map, its model root and face move to the cull layer and the
        // teleport clip plays.
        Assert.Equal((cull, cull, "teleport"), (peer._raceModelRotater.gameObject.layer, peer._playerRaceModel._faceMesh.gameObject.layer, peer.GetComponent<PlayerSound>()._aSrcGeneral.lastPlayedClip.name));
        Send(conn, "Sanctum");
        Run("frames 40");
        // Back in the same map, both layers return to 0.
        Assert.Equal((0, 0), (peer._raceModelRotater.gameObject.layer, peer._playerRaceModel._faceMesh.gameObject.layer));

        // hurt tints every renderer red; afterwards the tint fades back
        Run("set Player._mainPlayer._currentHurtBuffer 0.5", "frames 1");
        // The true argument includes inactive children, so hidden parts must be tinted as well,
        // along with the render mod's dynamic renderers.
        var renders = v._raceModelObject.GetComponentsInChildren<Renderer>(true).Concat(v._raceModelRenderMod._dynamicObjRenders).ToArray();
        Assert.All(renders, r => Assert.Equal(Color.red, r.materials[0].GetColor("_ColorTint")));
        Run("frames 180");
        // Red has no green, so a green channel above 0.99 shows the tint has faded back.
        Assert.All(renders, r => Assert.True(r.materials[0].GetColor("_ColorTint").g > 0.99f));
    }
}
