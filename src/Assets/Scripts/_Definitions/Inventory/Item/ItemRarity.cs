/// <summary>
/// Byte-backed rarity tiers, ordered Trash at 0 through Exotic at 3.
/// </summary>
public enum ItemRarity : byte
{
    Trash, Common, Rare, Exotic
}
