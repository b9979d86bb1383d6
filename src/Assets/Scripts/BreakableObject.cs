/*
 * Counts hits and deactivates its object on the hit that reaches _hitsToBreak; with the default of
 * 1, the first hit does this.
 */
using UnityEngine;

public class BreakableObject : MonoBehaviour
{
    [Header("Breakable Object")]
    [SerializeField] private int _hitsToBreak = 1;
    private int _currentHits = 0;

    public void Init_TakeHit(Vector3 _hitDirection)
    {
        _currentHits++;
        if (_currentHits >= _hitsToBreak) gameObject.SetActive(false);
    }
}
