/*
 * An asset type holding an item's display name, description, icon, stack limit (default 1) and
 * three type flags, created from the Item asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "item_", menuName = "ScriptableObjects/Item/Item", order = 1)]
public class ScriptableItem : ScriptableObject
{
	[Header("Item Info")]
	public string _itemName;

	public string _itemDescription;

	public Sprite _itemIcon;

	public int _maxStackAmount = 1;

	[Header("Item Type")]
	public bool _isEquipmentItem;

	public bool _isArmor;

	public bool _isConsumableItem;
}
