/*
 * One possible loot item, with a drop chance from 0 to 1.
 */
using System;
using UnityEngine;

[Serializable]
public class ItemDrop
{
	public ScriptableItem _item;

	[Range(0f, 1f)]
	public float _dropChance;
}
