using System;
using UnityEngine;

/// <summary>
/// Prefabs instantiated at runtime: creeps by CreepSpawner and drops by
/// ItemObject.Server_DropItemObject.
/// </summary>
[Serializable]
public class NetworkObjectLibrary
{
	public GameObject _creepObject;
	public GameObject _itemObject;
}
