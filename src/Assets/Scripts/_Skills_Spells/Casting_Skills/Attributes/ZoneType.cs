/// <summary>
/// Byte-backed zone kind; the default value 0 is Safe.
/// </summary>
public enum ZoneType : byte
{
    Safe, Field, Dungeon, Arena
}
