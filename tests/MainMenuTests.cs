// Main menu, settings and host settings: menu screens, quitting, the settings window and its saved profile, screen modes, texture filtering, host settings.
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : GameTest
{
    /// <summary>
    /// Shown walks this array in order, so each position in its result string stands for one of
    /// these canvas fields.
    /// </summary>
    static readonly string[] Canvases = { "_mainMenuParentObject", "_mainMenuCanvasObject", "_characterMenuParentObject", "_characterSelectUIObject", "_characterCreationUIObject", "_inGameUIObject", "_inGameMenuUIObject" };

    // 1 for each canvas shown, in the order of Canvases, then the main-menu camera.
    static string Shown() => string.Concat(Canvases.Select(c => Get($"MainMenuManager.{c}.activeSelf") == "True" ? "1" : "0"))
        + (Get("MainMenuManager._mainMenuCamera.enabled") == "True" ? "c" : "-");

    /// <summary>
    /// A saved profile is read from the profileCollections folder under DataPath, as text for
    /// JsonUtility.
    /// </summary>
    string SavedFile(string name) => File.ReadAllText(Path.Combine(DataPath, "profileCollections", name));

    [Fact]
    public void MenuConditionsShowTheirCanvasesFogCursorVersionAndEmptyJoinFields()
    {
        // Each condition is paired with the expected canvas string. For example, condition 1 gives
        // "0011000-": the character menu parent and character select shown, the camera off.
        foreach (var (condition, shown) in new[] { (1, "0011000-"), (2, "0010100-"), (5, "0000011-"), (0, "1100000c") })
        {
            // Fog is switched off before each change, so the assert catches the menu turning it
            // on. Fog is expected only for conditions 0 and 1.
            RenderSettings.fog = false;
            Run($"call MainMenuManager.Set_MenuCondition {condition}", "frames 1");
            Assert.Equal(shown, Shown());
            Assert.Equal(condition < 2, RenderSettings.fog);
        }
        Assert.Equal(0.025f, RenderSettings.fogDensity);

        // Stale values are put in the version text, the join fields and the cursor. Returning to
        // condition 0 must reset all of them.
        Run("set MainMenuManager._versionDisplayText.text old", "set MainMenuManager._ipAddressField 10.0.0.2", "set MainMenuManager._passwordField pw",
            "set MainMenuManager._inputPassword pw", "set Cursor.lockState Locked", "set Cursor.visible False", "call MainMenuManager.Set_MenuCondition 0");
        // Condition 0 rewrites the version text with Application.version.
        Assert.Equal(Application.version, Get("MainMenuManager._versionDisplayText"));
        Assert.Equal("||", Get("MainMenuManager._ipAddressField") + "|" + Get("MainMenuManager._passwordField") + "|" + Get("MainMenuManager._inputPassword"));
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
    }

    [Fact]
    public void QuitGameEndsTheProgram()
    {
        // Quitting sets Host.Quit. The frame count not moving over 30 requested frames shows no
        // further frames run.
        Run("call MainMenuManager.Quit_Game");
        Assert.True(Host.Quit);
        int frame = Time.frameCount;
        Run("frames 30");
        Assert.Equal(frame, Time.frameCount);
    }

    [Fact]
    public void SettingsAreSavedClosedWithEscapeAndLoadedAtTheNextStart()
    {
        Run("call MainMenuManager.Open_SettingsMenu", "frames 1");
        Assert.Equal("True False", Get("SettingsManager._isOpen") + " " + Get("MainMenuManager._mainMenuCanvasObject.activeSelf"));
        // Selection index 2 enables only the input tab. The video, audio and network tabs are
        // disabled.
        Run("call SettingsManager.Set_SettingMenuSelectionIndex 2");
        Assert.Equal("False False True False", string.Join(" ", new[] { "_videoTabElement", "_audioTabElement", "_inputTabElement", "_networkTabElement" }.Select(t => Get($"SettingsManager.{t}.isEnabled"))));

        // Save_SettingsData writes settings.json. It is read back with JsonUtility to check the
        // stored values.
        Run("set SettingsManager._cameraFieldOfViewSlider 100", "set SettingsManager._musicVolumeSlider 0.5", "set SettingsManager._muteMusicToggle True",
            "set SettingsManager._antiAliasingDropdown 3", "call SettingsManager.Save_SettingsData");
        var saved = JsonUtility.FromJson<SettingsProfile>(SavedFile("settings.json"));
        Assert.Equal((100f, 0.5f, true, 3), (saved._cameraFieldOfView, saved._musicVolume, saved._muteMusic, saved._antiAliasingSetting));

        // The field of view is changed to 70 but not saved before Escape closes the window. The
        // slider returns to the saved 100 and the main menu canvas shows again.
        Run("set SettingsManager._cameraFieldOfViewSlider 70", "press Escape", "frames 1");
        Assert.Equal("False 100 True", Get("SettingsManager._isOpen") + " " + Get("SettingsManager._cameraFieldOfViewSlider") + " " + Get("MainMenuManager._mainMenuCanvasObject.activeSelf"));

        // After the restart, one frame is enough for the saved values to be back in the widgets.
        Boot.Start();
        Host.Frames(1);
        Assert.Equal("100 0.5 True 3", string.Join(" ", new[] { "_cameraFieldOfViewSlider", "_musicVolumeSlider", "_muteMusicToggle", "_antiAliasingDropdown" }.Select(w => Get($"SettingsManager.{w}"))));
    }

    [Fact]
    public void SettingsApplyEveryFrame()
    {
        var mixer = Boot.Get<AudioMixer>(Find<SettingsManager>(), "_masterMixer");
        // This reads an exposed parameter of the master mixer, in decibels.
        float Mix(string name) { mixer.GetFloat(name, out var v); return v; }

        // Mute all silences the listener, but the mixer still follows the sliders as 20·log10(v)
        // decibels. So 0.1 gives -20, 0.01 gives -40 and 1 gives 0. The untouched ambience
        // slider's 0.65 gives about -3.74.
        Run("set SettingsManager._muteAllSoundToggle True", "set SettingsManager._musicVolumeSlider 0.1", "set SettingsManager._masterVolumeSlider 0.01",
            "set SettingsManager._voiceVolumeSlider 1", "frames 1");
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(-20f, Mix("musicVolume"), 4);
        Assert.Equal(-40f, Mix("masterVolume"), 4);
        Assert.Equal(0f, Mix("voiceVolume"), 4);
        Assert.Equal(Mathf.Log10(0.65f) * 20, Mix("ambienceVolume"), 4);
        // Muting only the music brings the listener back to 1 and pins musicVolume at -80.
        Run("set SettingsManager._muteAllSoundToggle False", "set SettingsManager._muteMusicToggle True", "frames 1");
        Assert.Equal((1f, -80f), (AudioListener.volume, Mix("musicVolume")));

        // Dropdown indexes 0 to 3 map to 0, 2, 4 and 8 anti-aliasing samples.
        foreach (var (index, samples) in new[] { (0, 0), (1, 2), (2, 4), (3, 8) })
        {
            Run($"set SettingsManager._antiAliasingDropdown {index}", "frames 1");
            Assert.Equal(samples, QualitySettings.antiAliasing);
        }
        Run("set SettingsManager._vSyncToggle False", "frames 1");
        Assert.Equal(0, QualitySettings.vSyncCount);
        Run("set SettingsManager._vSyncToggle True", "frames 1");
        Assert.Equal(1, QualitySettings.vSyncCount);

        // The camera settings reach CameraFunction after one frame. The shake and bit crush
        // toggles enable or disable their components.
        Run("set SettingsManager._cameraFieldOfViewSlider 75", "set SettingsManager._cameraSensitivitySlider 3", "set SettingsManager._cameraSmoothingSlider 20",
            "set SettingsManager._cameraShakeToggle False", "set SettingsManager._cameraBitCrushShaderToggle True", "frames 1");
        Assert.Equal("75 3 20", Get("CameraFunction._mainCamera.fieldOfView") + " " + Get("CameraFunction.inputSensitivity") + " " + Get("CameraFunction.step"));
        Assert.Equal((false, true), (Find<MilkShake.Shaker>().enabled, Find<Scr_QualityCrush>().enabled));
        Run("set SettingsManager._cameraShakeToggle True", "set SettingsManager._cameraBitCrushShaderToggle False", "frames 1");
        Assert.Equal((true, false), (Find<MilkShake.Shaker>().enabled, Find<Scr_QualityCrush>().enabled));

        // A server without a client is silent even when nothing is muted.
        Run("call MainMenuManager.Init_MultiplayerServer", "frames 2");
        Assert.Equal(0f, AudioListener.volume);
    }

    [Fact]
    public void ResolutionsAtTheCurrentRateAndScreenModesApply()
    {
        var dropdown = Boot.Get<Dropdown>(Find<SettingsManager>(), "_fullScreenResolutionDropdown");
        // Only the 60 Hz resolutions are listed, and the selected index 2 is 1920x1080.
        Assert.Equal(new[] { "1280x720 60 Hz", "1600x900 60 Hz", "1920x1080 60 Hz" }, dropdown.options.Select(o => o.text));
        Assert.Equal(2, dropdown.value);

        // Going windowed and choosing index 1 sets 1600x900. Turning full screen back on keeps the
        // 1600 width.
        Run("set SettingsManager._fullScreenToggle False", "call SettingsManager.SetResolution 1");
        Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
        Run("set SettingsManager._fullScreenToggle True", "call SettingsManager.Set_FullScreenToggle");
        Assert.Equal((1600, true), (Screen.width, Screen.fullScreen));
    }

    [Fact]
    public void TextureFilterSetsEveryGraphicTextureAndTheSavedOneAppliesAtStart()
    {
        // Dropdown index 1 sets point filtering and anisotropic level 16 on every texture under
        // _GRAPHIC. Index 0 sets bilinear.
        Run("set SettingsManager._textureFilterDropdown 1", "call SettingsManager.Set_TextureFilterToggle");
        var textures = Resources.LoadAll<Texture>("_GRAPHIC/");
        Assert.NotEmpty(textures);
        Assert.All(textures, t => Assert.Equal((FilterMode.Point, 16), (t.filterMode, t.anisoLevel)));
        Run("set SettingsManager._textureFilterDropdown 0", "call SettingsManager.Set_TextureFilterToggle");
        Assert.All(textures, t => Assert.Equal(FilterMode.Bilinear, t.filterMode));

        // Point filtering is saved before the restart. After 20 frames it is applied to every
        // texture again.
        Run("set SettingsManager._textureFilterDropdown 1", "call SettingsManager.Save_SettingsData");
        Boot.Start();
        Host.Frames(20);
        Assert.All(Resources.LoadAll<Texture>("_GRAPHIC/"), t => Assert.Equal(FilterMode.Point, t.filterMode));
    }

    [Fact]
    public void HostSettingsAreSavedAndLoadedIntoTheWindowAndTheNetworkManager()
    {
        // Saving writes hostSettings.json and copies the values into the network manager. The
        // untouched port is stored as 7777, and the unset second message line stays empty.
        Run("set MainMenuManager._serverNameInput My Server", "set MainMenuManager._serverPasswordInput pw", "set MainMenuManager._serverMaxConnectionsInput 12",
            "set MainMenuManager._serverMotd1Input hi", "set MainMenuManager._serverMotd3Input bye", "call MainMenuManager.Save_HostSettingsToProfile");
        var saved = JsonUtility.FromJson<ServerHostSettings_Profile>(SavedFile("hostSettings.json"));
        Assert.Equal(("My Server", "pw", 12, 7777, "hi"), (saved._serverName, saved._serverPassword, saved._maxAllowedConnections, saved._serverPort, saved._motd_1));
        Assert.Equal("My Server|pw|12|hi||bye", string.Join("|", new[] { "_serverName", "_serverPassword", "maxConnections", "_serverMotd1", "_serverMotd2", "_serverMotd3" }
            .Select(f => Get($"AtlyssNetworkManager.{f}"))));

        // The inputs are edited without saving. Leaving condition 0 and coming back reloads the
        // saved name and message into the window.
        Run("set MainMenuManager._serverNameInput Other", "set MainMenuManager._serverMotd1Input x", "call MainMenuManager.Set_MenuCondition 1", "call MainMenuManager.Set_MenuCondition 0");
        Assert.Equal("My Server hi", Get("MainMenuManager._serverNameInput") + " " + Get("MainMenuManager._serverMotd1Input"));

        // an empty port or a word for the limit keeps the saved value and saves the rest.
        Run("set MainMenuManager._serverPortInput", "set MainMenuManager._serverMaxConnectionsInput many", "set MainMenuManager._serverNameInput Other", "call MainMenuManager.Save_HostSettingsToProfile");
        Assert.Equal("Other 7777 12", Get("AtlyssNetworkManager._serverName") + " " + Get("MainMenuManager._serverPortInput") + " " + Get("MainMenuManager._serverMaxConnectionsInput"));
    }

    [Fact]
    public void HostSettingsNameAndConnectionLimitsAreCorrectedOnLoad()
    {
        Assert.Equal("", Get("AtlyssNetworkManager._serverName")); // nothing saved yet: nothing loaded
        // An empty name or a name with an angle bracket falls back to the default server name. A
        // limit of 0 or 100 becomes 1, while 8 and 1 are kept.
        foreach (var (name, max, wantName, wantMax) in new[] { ("", "8", "Atlyss Server", "8"), ("<b>Bold", "1", "Atlyss Server", "1"), ("A>B", "0", "Atlyss Server", "1"),
            ("Fine", "100", "Fine", "1") })
        {
            Run($"set MainMenuManager._serverNameInput {name}", $"set MainMenuManager._serverMaxConnectionsInput {max}", "call MainMenuManager.Save_HostSettingsToProfile");
            Assert.Equal($"{wantName} {wantMax}", Get("AtlyssNetworkManager._serverName") + " " + Get("AtlyssNetworkManager.maxConnections"));
            // The corrected values are also written back into the window's input fields.
            Assert.Equal($"{wantName} {wantMax}", Get("MainMenuManager._serverNameInput") + " " + Get("MainMenuManager._serverMaxConnectionsInput"));
        }
    }
}
