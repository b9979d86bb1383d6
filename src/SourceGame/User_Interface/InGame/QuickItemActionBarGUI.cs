/*
 * Maps F1 through F5 to the five quick item slots, ignoring the keys when there is no local player
 * or the player is inactive or buffering, and loads each slot's item name from the saved character
 * profile.
 */
using UnityEngine;

public class QuickItemActionBarGUI : MonoBehaviour
{
    public static QuickItemActionBarGUI _current;
    /// <summary>
    /// Each Awake overwrites _current, so the last instance loaded wins.
    /// </summary>
    void Awake() { _current = this; }
    public QuickItemSlot[] _quickItemSlots = new QuickItemSlot[5];
    void Update()
    {
        if (!Player._mainPlayer)
            return;

        if (Player._mainPlayer._currentPlayerCondition != PlayerCondition.Active)
            return;
        if (Player._mainPlayer._bufferingStatus)
            return;
        		
		if ( Input.GetKeyDown(KeyCode.F1))
            _quickItemSlots[0].Use_QuickSlotItem();
        
		if ( Input.GetKeyDown(KeyCode.F2))
            _quickItemSlots[1].Use_QuickSlotItem();
        
		if ( Input.GetKeyDown(KeyCode.F3))
			_quickItemSlots[2].Use_QuickSlotItem();
					
		if ( Input.GetKeyDown(KeyCode.F4))
            _quickItemSlots[3].Use_QuickSlotItem();
        
		if ( Input.GetKeyDown(KeyCode.F5))
		    _quickItemSlots[4].Use_QuickSlotItem();
    }

    public void Load_SavedQuickSlotItems()
    {
        for (int i = 0; i < _quickItemSlots.Length; i++)
        {
            // Slot i takes profile entry i, so the profile list needs at least as many entries as
            // there are slots.
            _quickItemSlots[i]._setItemName = ProfileDataManager._current._characterFile._quickItemSlotProfile[i];
        }
    }
}
