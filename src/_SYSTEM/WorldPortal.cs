/*
 * Holds the portal's destination slots and the index of the selected one.
 */
using UnityEngine;

public class WorldPortal : MonoBehaviour
{
    [Header("World Portal")]
    public WorldPortalSlot[] _worldPortalSlots;

    public int _selectedPortalEntry = 0;
    public int _SelectedPortalEntry
    {
        get { return _selectedPortalEntry; }
        set
        {
            // Clamps the index into the array: with 3 slots, 5 becomes 2 and -1 becomes 0, and
            // with no slots the result is 0. Writing the public field directly skips this clamp.
            if (value > _worldPortalSlots.Length - 1)
            {
                value = _worldPortalSlots.Length - 1;
            }

            if (value < 0)
            {
                value = 0;
            }

            _selectedPortalEntry = value;
        }
    }
}
