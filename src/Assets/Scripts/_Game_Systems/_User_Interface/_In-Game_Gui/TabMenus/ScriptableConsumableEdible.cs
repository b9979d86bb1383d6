/*
 * Consumable food asset that adds health and mana recovery amounts.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "food_", menuName = "ScriptableObjects/Item/Consumable/Edible", order = 1)]
public class ScriptableConsumableEdible : ScriptableConsumable
{
	[Header("Recovery")]
	public int _healthRecovery;

	public int _manaRecovery;
}
