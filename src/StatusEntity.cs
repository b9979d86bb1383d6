/*
 * Applies incoming DamageStruct values by lowering health by the damage value. A player then gets
 * a hurt buffer, i-frames, a short soft movement lock, a knockback jump when force is positive,
 * and the Dead condition at zero health or below. A creep gets its own hurt callback and, at zero
 * or below, its death callback. Awake looks up which of Player or Creep sits on the same object.
 */
using Mirror;
using UnityEngine;

// the health, mana and stamina of a player or creep; receives the damage of damage colliders.
public class StatusEntity : NetworkBehaviour, ITakeDamage
{
    [Header("Entity Type")]
    public Player _isPlayer = null;
    public Creep _isCreep = null;

    [Header("Entity Status")]
    public int _currentHealth = 0;
    public int _currentMana = 0;
    public int _currentStamina = 0;

    [Header("Player Hurt Params")]
    [SerializeField] private float _hurtBufferTime = 0.45f;
    [SerializeField] private float _iFrameTime = 0.65f;
    [SerializeField] private float _knockbackLockTime = 0.25f;

    private void Awake()
    {
        _isPlayer = GetComponent<Player>();
        _isCreep = GetComponent<Creep>();
    }

    public void TakeDamage(DamageStruct _damage)
    {
        if (_isPlayer)
        {
            // A dead player takes no damage, and neither does a player in i-frames unless the
            // damage ignores them. Creeps have no such gate.
            if (_isPlayer._currentPlayerCondition == PlayerCondition.Dead) return;
            if (_isPlayer._inIFrame && !_damage._ignoreIFrames) return;
        }

        // Health has no lower clamp; for example, 5 health and 12 damage leaves -7.
        _currentHealth -= _damage._damageValue;

        if (_isPlayer)
        {
            Server_PlayerHurt(_damage);
        }

        if (_isCreep)
        {
            _isCreep.Server_OnHurt(_damage);
            if (_currentHealth <= 0) _isCreep.Server_OnDeath();
        }
    }

    [ServerCallback]
    private void Server_PlayerHurt(DamageStruct _damage)
    {
        // Returns when no server is active, so hurt state and death are applied only on the
        // server.
        if (!NetworkServer.active) return;

        _isPlayer._currentHurtBuffer = _hurtBufferTime;
        _isPlayer.Set_IFrame(_iFrameTime);

        // knockback.
        PlayerMove _pMove = GetComponent<PlayerMove>();
        _pMove.Target_LockMovement(MovementLockType.Soft_lock, _knockbackLockTime);
        if (_damage._appliedForce > 0f)
        {
            _pMove.Target_InitJump(_damage._appliedForce, 0f, 0f);
        }

        if (_currentHealth <= 0)
        {
            _isPlayer.Network_currentPlayerCondition = PlayerCondition.Dead;
        }
    }
}
