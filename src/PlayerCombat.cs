/*
 * Player melee combat over Mirror. The local player's Update turns the attack key into a draw or a
 * swing, and the swap key into a weapon swap, each sent as a Command. On the server, a swing sets
 * the networked action to Attacking, arms the damage collider and plays the attack animation.
 * Timed Invokes then disarm the collider and return the action to Idle. The sheath condition is a
 * synced field whose hook refreshes the weapon display.
 */
using System.Runtime.InteropServices;
using Mirror;
using UnityEngine;

public class PlayerCombat : NetworkBehaviour
{
    private Player _player;
    private PlayerVisual _pVisual;

    [Header("Combat Conditions")]
    [SyncVar(hook = nameof(OnSheathConditionChange))] public WeaponSheathCondition _currentSheathCondition = WeaponSheathCondition.Sheathed;
    /// <summary>
    /// Writes go through Mirror's sync-var setter with dirty bit 1 and the sheath hook, so the
    /// change reaches clients.
    /// </summary>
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

    [Header("Weapon Attack")]
    [SerializeField] private DamageCollider _weaponDamageCollider = null;
    [SerializeField] private float _attackTime = 0.5f;
    [SerializeField] private float _attackColliderTime = 0.25f;

    // re-applies the weapon display (in hand or sheathed) when the sheath condition changes.
    void OnSheathConditionChange(WeaponSheathCondition _oldCondition, WeaponSheathCondition _newCondition)
    {
        // The hook reads neither the old nor the new value; the display follows _equippedWeapon,
        // and nothing happens until a race model exists.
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
        // Input is read only for the local player, and not while it is buffering, chatting or in a
        // UI.
        if (!isLocalPlayer || _player._bufferingStatus || _player._inChat || _player._inUI) return;

        if (_player._currentPlayerCondition != PlayerCondition.Active || _player._currentPlayerAction != PlayerAction.Idle) return;

        // the attack key draws the weapon, and swings it once drawn.
        if (_equippedWeapon && Input.GetKeyDown(InputControlManager.current.attack))
        {
            if (_currentSheathCondition == WeaponSheathCondition.Sheathed) Cmd_SetSheathCondition(WeaponSheathCondition.Unsheathed);
            else Cmd_InitAttack();
        }

        if (!_isChargingWeapon && Input.GetKeyDown(InputControlManager.current.swapWeapon)) Cmd_SwapWeapon();
    }

    // the swing: the player attacks while the weapon's damage collider is on for a short window.
    [Command]
    public void Cmd_InitAttack()
    {
        // The server repeats the weapon and idle checks, so an attack command that arrives during
        // a swing is ignored.
        if (!_equippedWeapon || _player._currentPlayerAction != PlayerAction.Idle) return;

        _player.Network_currentPlayerAction = PlayerAction.Attacking;
        _weaponDamageCollider._dmgType = _currentScriptableWeaponType._combatType;
        Set_WeaponCollider(true);
        _pVisual.Rpc_CrossFadeAnim("Attack", 0.1f, 3);

        // With the defaults the collider is live for 0.25 s, and the player stays Attacking for
        // 0.5 s, which blocks a new attack until End_Attack runs.
        Invoke(nameof(Disable_WeaponCollider), _attackColliderTime);
        Invoke(nameof(End_Attack), _attackTime);
    }

    private void Disable_WeaponCollider() => Set_WeaponCollider(false);

    private void Set_WeaponCollider(bool _enable)
    {
        // The collider's own flag and the physics Collider change together, so a single call arms
        // or disarms both.
        _weaponDamageCollider._disableCollider = !_enable;
        _weaponDamageCollider.GetComponent<Collider>().enabled = _enable;
    }

    private void End_Attack()
    {
        // The action is reset only if it is still Attacking, so an action set by other code during
        // the swing is kept.
        if (_player._currentPlayerAction == PlayerAction.Attacking) _player.Network_currentPlayerAction = PlayerAction.Idle;
    }

    // swaps between the main and the alt weapon, then applies the one in use.
    [Command]
    public void Cmd_SwapWeapon()
    {
        _isUsingAltWeapon = !_isUsingAltWeapon;
        GetComponent<PlayerEquipment>().Apply_EquipmentChange();
    }

    [Command]
    public void Cmd_SetSheathCondition(WeaponSheathCondition _condition) => Network_currentSheathCondition = _condition;

    [Command]
    public void Cmd_InterruptCombat(bool _resetCombatAnim) => Server_InterruptCombat(_resetCombatAnim);

    [ServerCallback]
    public void Server_InterruptCombat(bool _resetCombatAnim)
    {
        // Does nothing off the server; when the reset flag is true it also cross-fades to the
        // Empty animation.
        if (!NetworkServer.active) return;

        _isChargingWeapon = false;
        _isBlocking = false;

        if (_resetCombatAnim)
        {
            _pVisual.Rpc_CrossFadeAnim("Empty", 0.1f, 3);
        }
    }
}
