/// <summary>
/// A serializable record of one character slot: name, currency, weapon choice, appearance, stats,
/// skills, inventory, and quick-item strings that default to five slots.
/// </summary>
[System.Serializable]
public class CharacterFile
{
	public bool _isEmptySlot;

	public string _nickName;

	public int _currency;

	public bool _isAltWeaponEquipped;

	public PlayerAppearance_Profile _appearanceProfile;

	public PlayerStats_Profile _statsProfile;

	public PlayerCasting_SkillsProfile _skillsProfile;

	public ItemData[] _inventoryProfile;

	public string[] _quickItemSlotProfile = new string[5];
}
