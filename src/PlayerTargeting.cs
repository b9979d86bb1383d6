/*
 * Player target selection. The local target key either picks the nearest living entity or clears
 * the current target, and Update drops targets that die or are destroyed. Set_TargetEntity stores
 * the target locally and sends its network identity to the server through a Command; on the local
 * player it also feeds the target display.
 */
using System.Runtime.InteropServices;
using Mirror;
using UnityEngine;

public class PlayerTargeting : NetworkBehaviour
{
    [Header("Targeting")]
    public bool _isTargetingEntity = false;
    public StatusEntity _targetedEntity = null;
    [SerializeField] private float _targetRange = 35f;

    [SyncVar] public NetworkIdentity _syncSelectedEntity = null;
    public NetworkIdentity Network_syncSelectedEntity { get => _syncSelectedEntity; [param: In] set => GeneratedSyncVarSetter(value, ref _syncSelectedEntity, 1UL, null); }

    private void Update()
    {
        // drops a target that was destroyed or died.
        if (_isTargetingEntity && (!_targetedEntity || _targetedEntity._currentHealth <= 0))
        {
            Set_TargetEntity(null);
        }

        // the target key selects the nearest target, or clears the one held.
        if (isLocalPlayer && !Player._mainPlayer._inChat && Input.GetKeyDown(InputControlManager.current.target))
        {
            if (_isTargetingEntity) Set_TargetEntity(null);
            else Select_NearestTarget();
        }
    }

    // targets the nearest living entity in this scene within range (none in range clears the target).
    public void Select_NearestTarget()
    {
        StatusEntity _nearest = null;
        // Starting from the range means nothing farther than _targetRange (35 by default) is
        // chosen; with entities at 10 and 40, the one at 10 is targeted.
        float _nearestDistance = _targetRange;

        foreach (StatusEntity _entity in FindObjectsOfType<StatusEntity>())
        {
            if (_entity.gameObject == gameObject || _entity.gameObject.scene != gameObject.scene || _entity._currentHealth <= 0) continue;

            float _distance = Vector3.Distance(transform.position, _entity.transform.position);
            // Because of <=, an equally distant entity found later replaces the earlier one.
            if (_distance <= _nearestDistance)
            {
                _nearest = _entity;
                _nearestDistance = _distance;
            }
        }

        Set_TargetEntity(_nearest);
    }

    public void Set_TargetEntity(StatusEntity _entity)
    {
        _targetedEntity = _entity;
        _isTargetingEntity = _entity;
        // A null target sends null, which clears the synced selection.
        Cmd_SelectEntity(_entity ? _entity.netIdentity : null);

        if (isLocalPlayer)
        {
            TargetInfoDisplayManager._current._setStatusEntityTarget = _entity;
        }
    }

    [Command]
    void Cmd_SelectEntity(NetworkIdentity _entityID) => Network_syncSelectedEntity = _entityID;
}
