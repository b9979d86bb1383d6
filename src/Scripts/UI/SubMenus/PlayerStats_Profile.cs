/// <summary>
/// A serializable snapshot of level, experience, unspent points and the attribute array.
/// </summary>
[System.Serializable]
public class PlayerStats_Profile
{
	public int _currentLevel;

	public int _currentExp;

	public int _currentAttributePoints;

	public int _currentSkillPoints;

	public AttributeStruct[] _attributes;
}
