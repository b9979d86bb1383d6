/*
 * Spins the object each frame by per-axis rates in degrees per second, which Alter_RotationValues
 * replaces.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    [Header("Rotation (degrees per second)")]
    [SerializeField] private Vector3 _rotationValues = Vector3.zero;

    private void Update() => transform.Rotate(_rotationValues * Time.deltaTime);

    public void Alter_RotationValues(Vector3 _values) => _rotationValues = _values;
}
