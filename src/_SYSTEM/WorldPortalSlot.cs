/// <summary>
/// A serializable destination entry holding a caption, a sub-scene name, a spawn point tag and a
/// zone type.
/// </summary>
[System.Serializable]
public class WorldPortalSlot
{
    public string _mapCaptionTitle;
    public string _subScene;
    public string _spawnPointTag;
    public ZoneType _mapZoneType;
}
