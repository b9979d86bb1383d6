/*
 * Serializable pair of an entity object and a float buffer value.
 */
using UnityEngine;

[System.Serializable]
public class AttackedPersistantEntity
{
	public GameObject _entity;

	public float _currentOutputBuffer;
}
