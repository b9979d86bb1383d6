/// <summary>
/// Int-backed floating text colour categories, Miss through Heal valued 0 to 4.
/// </summary>
public enum FloatTextColor : int
{
    Miss, Damage, PlayerTakeDamage, Exp, Heal,
}
