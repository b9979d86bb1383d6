// Profiles: character files saved by ProfileDataManager and read back.
using System.IO;
using Xunit;

public class ProfileTests : GameTest
{
    [Fact]
    public void CreatedCharacterIsSavedAndReadBack()
    {
        CreateCharacter("Zib");
        Assert.True(File.Exists(Path.Combine(DataPath, "profileCollections", "characterProfile_0")));

        var manager = Find<ProfileDataManager>();
        manager.Load_ProfileData(0);
        var file = Get("ProfileDataManager._characterFiles[0]._nickName");
        Assert.Equal("Zib", file);
        Assert.Equal("1", Get("ProfileDataManager._characterFiles[0]._statsProfile._currentLevel"));
        Assert.Equal("False", Get("ProfileDataManager._characterFiles[0]._isEmptySlot"));
    }
}
