/// <summary>
/// A serializable holder of three strings: a caption title, a sub-scene and a spawn point tag.
/// </summary>
[System.Serializable]
public class ScenePortal
{
    public string _portalCaptionTitle;
    public string _subScene;
    public string _spawnPointTag;
}
