// The start: the boot scene as the host builds it runs at the main menu.
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void BootSceneRunsAtTheMainMenu()
    {
        var output = Run("frames 120", "get MainMenuManager._mainMenuCondition", "call MainMenuManager.Set_MenuCondition 2", "frames 30",
            "get MainMenuManager._mainMenuCondition");
        // Carriage returns are stripped so the expected text matches whatever line ending the host
        // writes.
        Assert.Equal("MainMenuManager._mainMenuCondition = MainMenu\nMainMenuManager._mainMenuCondition = CharacterCreation\n", output.Replace("\r", ""));
        // Either race header passes.
        Assert.Contains(Get("CharacterCreationManager._raceDescriptionHeader"), new[] { "Imp", "Kubold" });
    }
}
