/// <summary>
/// Contract for anything that accepts damage passed as one DamageStruct value.
/// </summary>
public interface ITakeDamage
{
    void TakeDamage(DamageStruct _damage);
}
