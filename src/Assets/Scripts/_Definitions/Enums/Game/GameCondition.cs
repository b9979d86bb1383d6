/// <summary>
/// Byte-backed game phase; the default value 0 is Loading_Game.
/// </summary>
public enum GameCondition : byte
{
    Loading_Game, In_Game, In_Shop
}
