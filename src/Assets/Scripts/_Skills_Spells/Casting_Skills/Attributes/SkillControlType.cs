/// <summary>
/// Byte-backed skill input style, valued from Standard at 0 through Passive at 4.
/// </summary>
public enum SkillControlType : byte
{
    Standard, Channel, HoldKeyDown, HoldAndReleaseKey, Passive
}
