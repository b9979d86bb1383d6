/*
 * Serializable stat block of maximum pools, experience, attacks, critical rates, defences and
 * evasion.
 */
using UnityEngine;

[System.Serializable]
public struct StatStruct
{
    public int _maxHealth;
    public int _maxMana;
    public int _maxStamina;
    public int _experience;

    [Space]
    public int _attack;
    public int _magicAttack;
    [Space]
    [Range(0, 1)]
    public float _criticalRate;
    [Range(0, 1)]
    public float _magicCriticalRate;

    [Space]
    public int _defense;
    public int _magicDefense;
    [Range(0, 1)]
    public float _evasion;
}
