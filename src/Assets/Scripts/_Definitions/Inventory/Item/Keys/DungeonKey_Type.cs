/// <summary>
/// Int-backed dungeon key kinds: Ruby 0, Sapphire 1, Emerald 2.
/// </summary>
public enum DungeonKey_Type : int
{
    Ruby, Sapphire, Emerald
}
