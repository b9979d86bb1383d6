/// <summary>
/// Byte-backed skill category; Offensive is 0 and so the default.
/// </summary>
public enum SkillType : byte
{
    Offensive, Utility, Support
}
