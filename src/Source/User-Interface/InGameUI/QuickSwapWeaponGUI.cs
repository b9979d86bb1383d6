/*
 * Shows the local player's primary and alternate weapon icons every frame. It enables the
 * MenuElement of whichever weapon is in use and raises that slot in sibling order. Both icons are
 * grayed while the player is busy or charging, and an icon is hidden when its slot has no weapon
 * equipped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class QuickSwapWeaponGUI : MonoBehaviour
{
    [Header("Weapon Quick Swapper")]
    [SerializeField]
    MenuElement _weaponQuickSwapSlot;
    [SerializeField]
    MenuElement _altWeaponQuickSwapSlot;

    [SerializeField]
    Image _weaponQuickSwapIcon;
    [SerializeField]
    Image _altWeaponQuickSwapIcon;
    private void Update() => Handle_WeaponQuickSwapDisplay();

    void Handle_WeaponQuickSwapDisplay()
    {
        if (!Player._mainPlayer)
        {
            return;
        }

        Player _player = Player._mainPlayer;
        PlayerCombat _combat = _player.GetComponent<PlayerCombat>();

        // Boolean Logic
        _altWeaponQuickSwapSlot.isEnabled = (_combat._isUsingAltWeapon);
        // Both flags come from the same value, so exactly one slot is enabled at a time.
        _weaponQuickSwapSlot.isEnabled = !(_combat._isUsingAltWeapon);

        // Grayout images when casting / etc
        if (!(_player._currentPlayerAction == PlayerAction.Idle &&
              _player._currentPlayerCondition == PlayerCondition.Active) || _combat._isChargingWeapon) 
        {
            // The icons are white only while the player is idle, active and not charging a weapon;
            // any other action, condition or charging grays both.
            _weaponQuickSwapIcon.color = Color.gray;
            _altWeaponQuickSwapIcon.color = Color.gray;
        }
        else
        {
            _weaponQuickSwapIcon.color = Color.white;
            _altWeaponQuickSwapIcon.color = Color.white;
        }

        // Ensure icon proper display layer (very basic no physx pls thx)
        if (_weaponQuickSwapSlot.isEnabled) { _weaponQuickSwapSlot.transform.SetSiblingIndex(1); }
        if (_altWeaponQuickSwapSlot.isEnabled) { _altWeaponQuickSwapSlot.transform.SetSiblingIndex(1);  }

        // Assign true icon image based on weapon classifications 
        #region == Primary Weapon Slot ==
        if (_combat._foundWeaponEquip._scriptableEquip)
        {
            _weaponQuickSwapIcon.enabled = true;
            // Each icon shows the sprite of the equipped item in its slot and is turned off when
            // that slot holds no scriptable equipment.
            _weaponQuickSwapIcon.sprite = _combat._foundWeaponEquip._scriptableEquip._itemIcon;
        }
        else { _weaponQuickSwapIcon.enabled = false; }
        #endregion
        #region == Alt-Weapon Slot ==
        if (_combat._foundAltWeaponEquip._scriptableEquip)
        {
            _altWeaponQuickSwapIcon.enabled = true;
            _altWeaponQuickSwapIcon.sprite = _combat._foundAltWeaponEquip._scriptableEquip._itemIcon;
        }
        else { _altWeaponQuickSwapIcon.enabled = false; }
        #endregion
    }
}
