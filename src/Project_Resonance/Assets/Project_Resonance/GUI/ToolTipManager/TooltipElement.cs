/*
 * A UI tooltip that, each frame its Update runs, makes its CanvasGroup fully opaque and moves to
 * the mouse position. Disable_ToolTip sets the alpha to zero, and this base Update raises it back
 * to 1 on the next frame while the component stays enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class TooltipElement : MonoBehaviour
{
    [Header("Tooltip Element")]
    [SerializeField] protected Text _toolTipName = null;
    [SerializeField] protected Text _toolTipSubName = null;
    [SerializeField] protected Text _toolTipDescription = null;
    [SerializeField] protected Image _toolTipIcon = null;

    public virtual void Update()
    {
        GetComponent<CanvasGroup>().alpha = 1f;
        transform.position = Input.mousePosition;
    }

    public virtual void Disable_ToolTip()
    {
        GetComponent<CanvasGroup>().alpha = 0f;
    }
}
