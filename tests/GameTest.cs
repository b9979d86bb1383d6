// Shared test base: starts the game through the example's own builder with a temporary data path, and drives it like a player.
using System;
using System.IO;
using System.Linq;
using Example;
using Mirror;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test boots a fresh game against its own data directory. The assembly attribute above runs
/// tests one at a time, because the game and network state are static.
/// </summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A new GUID per test instance, so characters saved by one test are never seen by another.
    /// </summary>
    protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "atlyss-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // This is set before Boot.Start, so the game boots against this directory.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", DataPath);
        Boot.Start();
        Host.Frames(1);
    }

    public void Dispose()
    {
        // Both network sides are shut down and the engine reset, so the next test's Boot.Start
        // begins from nothing.
        NetworkClient.Shutdown();
        NetworkServer.Shutdown();
        Engine.Reset();
        // The Exists check covers a test that wrote nothing. The delete is recursive because saves
        // may sit in subfolders.
        if (Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
    }

    // Runs typed host commands and returns what they printed.
    protected static string Run(params string[] lines)
    {
        var w = new StringWriter();
        foreach (var l in lines) Host.Execute(l, w);
        return w.ToString();
    }

    protected static string Get(string path) => Host.Show(Host.Get(path));

    /// <summary>
    /// Sorting by instance ID keeps index i pointing at the same object between calls. ElementAt
    /// throws when fewer than i + 1 objects exist.
    /// </summary>
    protected static T Find<T>(int i = 0) where T : UnityEngine.Object =>
        UnityEngine.Object.FindObjectsOfType<T>().OrderBy(o => o.GetInstanceID()).ElementAt(i);

    // Creates a character named `name` in the selected slot, from the select screen through the creation screen.
    protected static void CreateCharacter(string name)
    {
        Run("call MainMenuManager.Set_MenuCondition 1", "frames 2", "call MainMenuManager.Set_MenuCondition 2", "frames 2", $"set CharacterCreationManager._characterNameInputField {name}",
            "frames 30", "call CharacterCreationManager.CreateCharacter", "frames 2");
    }

    // Creates a character and enters the game alone with it, until the player stands in the first map.
    protected static Player EnterGameAlone(string name = "Pip")
    {
        CreateCharacter(name);
        Run("call CharacterSelectManager.Select_CharacterFile", "frames 300");
        return Player._mainPlayer;
    }

    // Enters alone with the creep spawners switched off, so that no creep walks into a test.
    protected static Player EnterWithoutCreeps()
    {
        var player = EnterGameAlone();
        // Each spawner is disabled before its creeps are removed, so it cannot spawn a replacement
        // afterwards.
        foreach (var s in UnityEngine.Object.FindObjectsOfType<CreepSpawner>()) { s.Clear_DisableSpawner(); s.Remove_AllSpawnedCreeps(); }
        return player;
    }

    protected static Vector3 Pos => Player._mainPlayer.transform.position;
}
