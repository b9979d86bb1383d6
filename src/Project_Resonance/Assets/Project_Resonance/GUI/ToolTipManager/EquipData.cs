/// <summary>
/// Serializable record tying an equip tag to its held item and equipment asset.
/// </summary>
[System.Serializable]
public class EquipData
{
	public string _equipTag;

	public ItemData _heldItem;

	public ScriptableEquipment _scriptableEquip;
}
