/*
 * Empty asset type for a player subclass, creatable from the asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "subClass_", menuName = "ScriptableObjects/Entity/Player Sub Class", order = 1)]
public class ScriptablePlayerSubClass : ScriptableObject
{
}
