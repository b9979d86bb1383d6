/*
 * Asset type for a player base class, holding only its display name.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "class_", menuName = "ScriptableObjects/Entity/Player Base Class", order = 1)]
public class ScriptablePlayerBaseClass : ScriptableObject
{
	[Header("Class Info")]
	public string _baseClassName;
}
