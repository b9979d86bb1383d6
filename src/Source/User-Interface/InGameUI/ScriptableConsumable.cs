/*
 * Item asset for consumables with a town-only flag; its constructor sets _isConsumableItem.
 */
using UnityEngine;

public class ScriptableConsumable : ScriptableItem
{
	[Header("Consumable")]
	public bool _useOnlyInTown;

	public ScriptableConsumable() => _isConsumableItem = true;
}
