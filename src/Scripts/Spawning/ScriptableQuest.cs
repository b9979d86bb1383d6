/*
 * An empty ScriptableObject asset type, created from the editor's Quest asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "quest_", menuName = "ScriptableObjects/Quest/Quest", order = 1)]
public class ScriptableQuest : ScriptableObject
{
}
