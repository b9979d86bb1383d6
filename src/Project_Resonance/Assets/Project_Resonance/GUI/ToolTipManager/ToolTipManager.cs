/*
 * Keeps the last instance to run Awake in the static _current. Disable_AllTooltips hides every
 * TooltipElement beneath this object, inactive ones included.
 */
using UnityEngine;

public class ToolTipManager : MonoBehaviour
{
    public static ToolTipManager _current;

    [Header("Tooltips")]
    public EquipToolTip _equipToolTip = null;

    void Awake() { _current = this; }

    public void Disable_AllTooltips()
    {
        foreach (TooltipElement _toolTip in GetComponentsInChildren<TooltipElement>(true))
        {
            _toolTip.Disable_ToolTip();
        }
    }
}
