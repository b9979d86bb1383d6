// Network: entering the game alone, hosting, a dedicated server, joining, leaving, and the player's condition hooks.
using System.Linq;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Drives the game's network entry paths through text commands given to Run and Get, then checks
/// Mirror's server and client flags, the player's conditions, the loaded scenes and the saved
/// profile. Most tests start from a character made with CreateCharacter or EnterGameAlone. The join
/// tests first start a dedicated server in the same test through StartServerAndPickJoin and then
/// connect to it. Waits are counted in frames, so each assertion sits after enough frames for the
/// load, connection or shutdown it checks. Profile checks reload file 0 before reading it, so they
/// see what was written rather than what is held in memory.
/// </summary>
public class NetworkTests : GameTest
{
    /// <summary>
    /// Shortcut to the current profile manager, used both for the selected character file and for
    /// reloading saved files.
    /// </summary>
    static ProfileDataManager Profiles => ProfileDataManager._current;

    // Starts a dedicated server, then goes to the select screen in join mode with the created character.
    static void StartServerAndPickJoin(string password)
    {
        // The server gets two frames to start before host mode 2 and menu condition 1 choose the
        // join path; the character file is then selected and the argument typed into the password
        // field.
        Run("call MainMenuManager.Init_MultiplayerServer", "frames 2", "call MainMenuManager.Set_HostMode 2", "call MainMenuManager.Set_MenuCondition 1",
            "call CharacterSelectManager.Select_CharacterFile", $"set MainMenuManager._passwordField {password}");
        // The server's own password is set after the field, so the argument either matches it and
        // the join goes through, or differs and the join is refused as in
        // JoiningNeedsTheServersPassword.
        AtlyssNetworkManager._current._serverPassword = "secret";
    }

    [Fact]
    public void SingleplayerAppliesTheFileAndStandsInTheFirstMap()
    {
        CreateCharacter("Pip");
        CharacterFile file = Profiles._characterFile;
        // The selected file is changed in memory before it is picked, so the asserts after loading
        // can show each changed part reaching the spawned player's components.
        file._currency = 42;
        file._isAltWeaponEquipped = true;
        // Keeping only the first two items makes the held-item check below an ordered comparison
        // of those names.
        file._inventoryProfile = file._inventoryProfile.Take(2).ToArray();
        file._statsProfile._currentLevel = 3;
        file._statsProfile._attributes = new[] { new AttributeStruct { _attributeValue = 4 } };
        file._skillsProfile._skillStructs = new[] { new SkillStruct { _skillLibraryIndex = 0, _rank = 2, _loadoutIndex = -1 } };
        file._appearanceProfile._headWidth = 1.3f;

        Run("call CharacterSelectManager.Select_CharacterFile", "frames 1");
        // One frame after selection, solo play already runs a server that does not listen for
        // remote clients.
        Assert.True(NetworkServer.active && NetworkServer.dontListen && AtlyssNetworkManager._current._inSoloMode);

        // At 112 frames the player exists but is still loading behind the loading screen; the 60
        // frames after that finish the load.
        Run("frames 112");
        Player player = Player._mainPlayer;
        Assert.NotNull(player);
        Assert.Equal(GameCondition.Loading_Game, player._currentGameCondition);
        Assert.True(LoadSceneManager._current._isLoadingScreen);

        Run("frames 60");
        // Run returns its output as name = value lines; carriage returns are stripped so the
        // comparison holds under either line ending.
        Assert.Equal("Player._mainPlayer._nickname = Pip\n", Run("get Player._mainPlayer._nickname").Replace("\r", ""));
        Assert.Equal(GameCondition.In_Game, player._currentGameCondition);
        Assert.Equal(PlayerCondition.Active, player._currentPlayerCondition);
        Assert.False(LoadSceneManager._current._isLoadingScreen);
        Assert.Equal("Sanctum", player.gameObject.scene.name);
        // Only the horizontal distance from the origin is checked, to two decimal places, so the
        // spawn height does not affect the result.
        Assert.Equal(0f, new Vector2(player.transform.position.x, player.transform.position.z).magnitude, 2);
        Assert.Equal("In_Game", Get("MainMenuManager._mainMenuCondition"));
        Assert.Equal("True", Get("MainMenuManager._inGameUIObject.activeSelf"));

        Assert.Equal(42, player.GetComponent<PlayerInventory>()._currentCurrency);
        Assert.Equal(file._inventoryProfile.Select(i => i._itemName), player.GetComponent<PlayerInventory>()._heldItems.Select(i => i._itemName));
        Assert.Equal(3, player.GetComponent<PlayerStats>()._currentLevel);
        Assert.Equal(4, player.GetComponent<PlayerStats>()._playerAttributes[0]._attributeValue);
        Assert.Equal(2, player.GetComponent<PlayerCasting>()._playerSkillStructs[0]._rank);
        Assert.True(player.GetComponent<PlayerCombat>()._isUsingAltWeapon);
        PlayerAppearanceStruct look = player.GetComponent<PlayerVisual>()._playerAppearanceStruct;
        // The race tag was left unchanged, so it is compared with the file rather than with a
        // literal.
        Assert.Equal(file._appearanceProfile._setRaceTag, look._setRaceTag);
        Assert.Equal(1.3f, look._headWidth);
    }

    [Fact]
    public void HostingListensWithTheHostsOwnPlayer()
    {
        CreateCharacter("Pip");
        // Host mode 1 and then selection start a listening server with the host's own client; 300
        // frames let it reach the game.
        Run("call MainMenuManager.Set_HostMode 1", "call MainMenuManager.Set_MenuCondition 1", "call CharacterSelectManager.Select_CharacterFile", "frames 300");

        // Unlike solo play, the server listens and solo mode is off.
        Assert.True(NetworkServer.active && !NetworkServer.dontListen && !AtlyssNetworkManager._current._inSoloMode);
        Assert.Equal("Host Game", Get("CharacterSelectManager._gameModeTypeHeader"));
        Assert.Equal("Pip", Player._mainPlayer._nickname);
        Assert.True(Player._mainPlayer._isHostPlayer);
        Assert.Equal(GameCondition.In_Game, Player._mainPlayer._currentGameCondition);
    }

    [Fact]
    public void DedicatedServerRunsWithoutAClientAndMuted()
    {
        // No character is needed, because the dedicated server is started straight from the main
        // menu.
        Run("call MainMenuManager.Init_MultiplayerServer", "frames 2");

        Assert.Equal("Dedicated_Server", Get("MainMenuManager._mainMenuCondition"));
        Assert.True(NetworkServer.active && !NetworkServer.dontListen);
        Assert.False(NetworkClient.active);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Contains("Server started.", Get("HostConsole._consoleText"));
    }

    [Fact]
    public void JoiningNeedsTheServersPassword()
    {
        CreateCharacter("Pip");
        // The password typed here differs from the server's, so the connection below is refused.
        StartServerAndPickJoin("wrong");
        Run("call MainMenuManager.Connect_ToServer", "frames 300");
        Assert.Equal("localhost", AtlyssNetworkManager._current.networkAddress);
        // A refusal is reported in the host console, stops the client and returns the menu, but
        // leaves the server running.
        Assert.Contains("Incorrect server password.", Get("HostConsole._consoleText"));
        Assert.Null(NetworkClient.localPlayer);
        Assert.False(NetworkClient.active);
        Assert.True(NetworkServer.active);
        Assert.Equal("MainMenu", Get("MainMenuManager._mainMenuCondition"));

        // The refusal put the menu back to MainMenu, so the select screen and the character must
        // be chosen again before retrying with the matching password.
        Run("call MainMenuManager.Set_MenuCondition 1", "call CharacterSelectManager.Select_CharacterFile", "set MainMenuManager._passwordField secret",
            "call MainMenuManager.Connect_ToServer", "frames 300");
        Player player = Player._mainPlayer;
        Assert.Equal("Pip", player._nickname);
        // Mirror gives the host's local connection id 0, so a nonzero id shows that this player
        // arrived over a transport connection.
        Assert.NotEqual(0, player.connectionToClient.connectionId);
        Assert.Equal(GameCondition.In_Game, player._currentGameCondition);
        Assert.Equal(PlayerCondition.Active, player._currentPlayerCondition);
    }

    [Fact]
    public void ServerUnloadsTheMapALeavingClientLeaves()
    {
        CreateCharacter("Pip");
        StartServerAndPickJoin("secret");
        Run("call MainMenuManager.Connect_ToServer", "frames 300");
        // A successful join loads the Sanctum map on this process.
        Assert.True(SceneManager.GetSceneByName("Sanctum").isLoaded);

        Run("call AtlyssNetworkManager.StopClient", "frames 3"); // what a remote player's Disonnect_Game calls
        Assert.False(NetworkClient.active);
        Assert.True(NetworkServer.active);
        // Once the only client leaves, the server keeps running but holds no Player objects and
        // has unloaded the map.
        Assert.Empty(Object.FindObjectsOfType<Player>());
        Assert.False(SceneManager.GetSceneByName("Sanctum").isLoaded);
    }

    [Fact]
    public void FailedOrCancelledConnectionReturnsToTheMainMenu()
    {
        CreateCharacter("Pip");
        // Join mode is aimed at an address where nothing answers; at 60 frames the client is still
        // connecting, and by 180 frames it has given up.
        Run("call MainMenuManager.Set_HostMode 2", "call MainMenuManager.Set_MenuCondition 1", "call CharacterSelectManager.Select_CharacterFile",
            "set MainMenuManager._ipAddressField 10.1.2.3", "call MainMenuManager.Connect_ToServer", "frames 60");
        Assert.True(NetworkClient.isConnecting);
        Run("frames 120");
        Assert.False(NetworkClient.active);
        Assert.Contains("Connection to server failed. (10.1.2.3)", Get("HostConsole._consoleText"));
        Assert.Equal("MainMenu", Get("MainMenuManager._mainMenuCondition"));

        Run("call MainMenuManager.Set_MenuCondition 1", "call CharacterSelectManager.Select_CharacterFile", "set MainMenuManager._ipAddressField 10.1.2.3",
            "call MainMenuManager.Connect_ToServer", "frames 40", "press F2", "frames 200");
        Assert.False(NetworkClient.active);
        // Splitting on the message yields one more piece than there are matches, so one match
        // gives two pieces; a count of one means cancelling added no second failure message.
        Assert.Equal(1, Get("HostConsole._consoleText").Split("Connection to server failed.").Length - 1);
        Assert.Equal("MainMenu", Get("MainMenuManager._mainMenuCondition"));
    }

    [Fact]
    public void LeavingSavesThePlayersStateAndReturnsToTheMainMenu()
    {
        Player player = EnterGameAlone("Pip");
        var stats = player.GetComponent<PlayerStats>();
        // The item count and the first attribute value plus two are taken before any change,
        // because the saved file is expected to show one item fewer and an attribute two points
        // higher.
        int items = player.GetComponent<PlayerInventory>()._heldItems.Count, points = stats._playerAttributes[0]._attributeValue + 2;
        Run("call PlayerInventory.AddCurrency 75", "call PlayerStats.Server_AddExperience 1000", "call PlayerCasting.Cmd_UpgradeSkillRank 0",
            "set QuickItemActionBarGUI._quickItemSlots[0]._setItemName Bread");
        // Dropping the item at index 0 is what lowers the saved inventory count by one.
        player.GetComponent<PlayerInventory>().Cmd_DropItem(0, 99);
        stats.Cmd_ApplyAttributePoints(new int[0], new[] { 2 });
        // The first five frames let the commands above take effect before leaving; the five after
        // let the shutdown finish.
        Run("frames 5", "call InGameUI.Disonnect_Game", "frames 5");

        Assert.Equal("MainMenu", Get("MainMenuManager._mainMenuCondition"));
        Assert.False(NetworkServer.active || NetworkClient.active);
        // Reloading file 0 makes the reads below come from stored data.
        Profiles.Load_ProfileData(0);
        Assert.Equal("75", Get("ProfileDataManager._characterFiles[0]._currency"));
        // Get prints a collection as its count followed by its entries, so the first
        // space-separated word is the count.
        Assert.Equal($"{items - 1}", Get("ProfileDataManager._characterFiles[0]._inventoryProfile").Split(' ')[0]);
        Assert.Equal($"{stats._currentLevel}", Get("ProfileDataManager._characterFiles[0]._statsProfile._currentLevel"));
        Assert.Equal($"{stats._currentAttributePoints}", Get("ProfileDataManager._characterFiles[0]._statsProfile._currentAttributePoints"));
        Assert.Equal($"{points}", Get("ProfileDataManager._characterFiles[0]._statsProfile._attributes[0]._attributeValue"));
        Assert.Equal("1", Get("ProfileDataManager._characterFiles[0]._skillsProfile._skillStructs[0]._rank"));
        Assert.Equal("Bread", Get("ProfileDataManager._characterFiles[0]._quickItemSlotProfile[0]"));
    }

    [Fact]
    public void TargetSaveProfileSavesOnlyOutsideLoadingAndDisconnectStopsTheHost()
    {
        Player player = EnterGameAlone("Pip");
        // Currency is added while the player is marked as loading; one frame lets the condition
        // settle before the save is requested.
        Run("call PlayerInventory.AddCurrency 30", "set Player._mainPlayer.Network_currentGameCondition Loading_Game", "frames 1", "call Player.Target_SaveProfile");
        Profiles.Load_ProfileData(0);
        // While loading, the save writes nothing, so the file keeps its starting currency of 0.
        Assert.Equal("0", Get("ProfileDataManager._characterFiles[0]._currency"));

        // Back in the game, the same call writes the 30 added above.
        Run("set Player._mainPlayer.Network_currentGameCondition In_Game", "frames 1", "call Player.Target_SaveProfile");
        Profiles.Load_ProfileData(0);
        Assert.Equal("30", Get("ProfileDataManager._characterFiles[0]._currency"));

        // In solo play this disconnect also stops the server.
        Run("call CharacterSelectManager.Init_DisconnectClient", "frames 2");
        Assert.False(NetworkServer.active || NetworkClient.active);
        // Unity makes a destroyed object compare equal to null, so this shows the player object
        // was destroyed.
        Assert.True(player == null);
        Assert.Equal("MainMenu", Get("MainMenuManager._mainMenuCondition"));
    }

    [Fact]
    public void ConditionHooksRunAsTheValuesChange()
    {
        Player player = EnterGameAlone("Pip");
        var visual = player.GetComponent<PlayerVisual>();
        // The camera is unlocked first so the In_Game change can be seen to lock it again.
        CameraFunction._current.unlockedCamera = true;

        // No frames pass between each set and its assert, so the condition hooks run as part of
        // the assignment.
        Run("set Player._mainPlayer.Network_currentGameCondition Loading_Game");
        Assert.True(LoadSceneManager._current._isLoadingScreen);
        Run("set Player._mainPlayer.Network_currentGameCondition In_Game");
        Assert.False(LoadSceneManager._current._isLoadingScreen);
        Assert.False(CameraFunction._current.unlockedCamera);

        Run("set Player._mainPlayer.Network_currentGameCondition In_Shop");
        // In_Shop moves the race model's rotater onto the culled layer without bringing up the
        // loading screen.
        Assert.Equal(LayerMask.NameToLayer("Cull Object Render"), visual._raceModelRotater.gameObject.layer);
        Assert.False(LoadSceneManager._current._isLoadingScreen);

        Run("set Player._mainPlayer.Network_currentPlayerCondition Dead");
        // Animator layer 8 shows PreDeath when the player dies and Empty again once active.
        Assert.True(visual._visualAnimator.GetCurrentAnimatorStateInfo(8).IsName("PreDeath"));
        Run("set Player._mainPlayer.Network_currentPlayerCondition Active");
        Assert.True(visual._visualAnimator.GetCurrentAnimatorStateInfo(8).IsName("Empty"));
    }
}
