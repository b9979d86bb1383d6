using System.Runtime.InteropServices;
using Mirror;
using UnityEngine;

public class PlayerCombat : NetworkBehaviour
{
    private Player _player;
    private PlayerVisual _pVisual;

    [Header("Combat Conditions")]
    [SyncVar(hook = nameof(OnSheathConditionChange))] public WeaponSheathCondition _currentSheathCondition = WeaponSheathCondition.Sheathed;
    public WeaponSheathCondition Network_currentSheathCondition { get => _currentSheathCondition; [param: In] set => GeneratedSyncVarSetter(value, ref _currentSheathCondition, 1UL, OnSheathConditionChange); }
    public bool _isUsingAltWeapon = false;
    public bool _isChargingWeapon = false;
    public bool _isBlocking = false;
    public bool _isAirAttacked = false;

    [Header("Equipped Weapon")]
    public ScriptableWeapon _equippedWeapon = null;
    public ScriptableWeaponType _currentScriptableWeaponType = null;
    [HideInInspector] public EquipData _foundWeaponEquip;
    [HideInInspector] public EquipData _foundAltWeaponEquip;

    // re-applies the weapon display (in hand or sheathed) when the sheath condition changes.
    void OnSheathConditionChange(WeaponSheathCondition _oldCondition, WeaponSheathCondition _newCondition)
    {
        if (_pVisual._raceModelED)
        {
            _pVisual._raceModelED.Apply_WeaponDisplay(_equippedWeapon);
        }
    }

    private void Awake()
    {
        _player = GetComponent<Player>();
        _pVisual = GetComponent<PlayerVisual>();
    }

    private void Update()
    {
        if (!isLocalPlayer || _player._bufferingStatus || _player._inChat || _player._inUI) return;

        // the attack key draws the weapon, and puts it away again.
        if (_equippedWeapon && _player._currentPlayerCondition == PlayerCondition.Active && _player._currentPlayerAction == PlayerAction.Idle && Input.GetKeyDown(InputControlManager.current.attack))
        {
            Cmd_SetSheathCondition(_currentSheathCondition == WeaponSheathCondition.Sheathed ? WeaponSheathCondition.Unsheathed : WeaponSheathCondition.Sheathed);
        }
    }

    [Command]
    public void Cmd_SetSheathCondition(WeaponSheathCondition _condition) => Network_currentSheathCondition = _condition;

    [Command]
    public void Cmd_InterruptCombat(bool _resetCombatAnim) => Server_InterruptCombat(_resetCombatAnim);

    [ServerCallback]
    public void Server_InterruptCombat(bool _resetCombatAnim)
    {
        if (!NetworkServer.active) return;

        _isChargingWeapon = false;
        _isBlocking = false;

        if (_resetCombatAnim)
        {
            _pVisual.Rpc_CrossFadeAnim("Empty", 0.1f, 3);
        }
    }
}
