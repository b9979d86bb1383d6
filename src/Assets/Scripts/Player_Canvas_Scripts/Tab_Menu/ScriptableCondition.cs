/*
 * Asset describing a combat condition: its name, description, icon, and whether it is permanent.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "condition_", menuName = "ScriptableObjects/Combat/Condition", order = 1)]
public class ScriptableCondition : ScriptableObject
{
	[Header("Condition Info")]
	public string _conditionName;

	public string _conditionDescription;

	public Sprite _conditionIcon;

	public bool _isPermanent;
}
