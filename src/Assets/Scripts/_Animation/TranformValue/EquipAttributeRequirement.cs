/// <summary>
/// Serializable pairing of a stat attribute asset with the number of points it requires.
/// </summary>
[System.Serializable]
public struct EquipAttributeRequirement
{
    public ScriptableStatAttribute _scriptAttribute;
    public int _requiredAttributePoints;
}
