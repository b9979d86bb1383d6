/// <summary>
/// Serializable skill entry: library index, rank, loadout index and loadout flag.
/// </summary>
[System.Serializable]
public struct SkillStruct
{
    public int _skillLibraryIndex;
    public int _rank;
    public int _loadoutIndex;
    public bool _isAppliedToLoadout;
}
