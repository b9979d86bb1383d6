/*
 * Plain value struct for one hit: source NetworkIdentity, amount, direction, element, weight,
 * force, level, critical flag and IFrames flag.
 */
using Mirror;
using UnityEngine;

public struct DamageStruct
{
    public NetworkIdentity _netObj;
    public int _damageValue;
    public Vector3 _dir;
    public ScriptableCombatElement _damageElement;
    public DamageWeight _damageWeight;
    public float _appliedForce;
    public int _passedLevel;
    public bool _isCriticalHit;
    public bool _ignoreIFrames;
}
