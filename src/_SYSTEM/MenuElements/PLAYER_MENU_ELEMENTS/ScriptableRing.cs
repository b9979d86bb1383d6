/*
 * An empty asset type extending ScriptableArmor, created from the Ring menu entry.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ring_", menuName = "ScriptableObjects/Item/Equipment/Ring", order = 1)]
public class ScriptableRing : ScriptableArmor
{
}
