/*
 * Cape equipment asset: an armor type with no fields of its own.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "cape_", menuName = "ScriptableObjects/Item/Equipment/Cape", order = 1)]
public class ScriptableCape : ScriptableArmor
{
}
