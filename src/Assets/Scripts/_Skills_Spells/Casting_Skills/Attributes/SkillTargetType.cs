/// <summary>
/// Byte-backed skill targeting: all, enemy or friendly, valued 0 to 2.
/// </summary>
public enum SkillTargetType : byte
{
    TargetAll, TargetEnemy, TargetFriendly
}
