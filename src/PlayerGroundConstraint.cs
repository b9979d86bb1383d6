/*
 * Holds a countdown that Init_ResetConstraint starts and Update lowers each frame until it reaches
 * zero or below.
 */
using UnityEngine;

public class PlayerGroundConstraint : MonoBehaviour
{
    [Header("Ground Constraint")]
    public float _resetConstraintBuffer = 0f;

    private void Update()
    {
        if (_resetConstraintBuffer > 0f) _resetConstraintBuffer -= Time.deltaTime;
    }

    public void Init_ResetConstraint(float _time) => _resetConstraintBuffer = _time;
}
