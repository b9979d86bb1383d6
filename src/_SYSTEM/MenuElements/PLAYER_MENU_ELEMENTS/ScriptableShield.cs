/*
 * An empty asset type extending ScriptableEquipment, created from the Shield menu entry.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "shield_", menuName = "ScriptableObjects/Item/Equipment/Shield", order = 1)]
public class ScriptableShield : ScriptableEquipment
{
}
