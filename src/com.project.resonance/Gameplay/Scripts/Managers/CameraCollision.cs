/*
 * Each LateUpdate sets the local position to dollyDir times distance; with the default values that
 * is (0, 2, -4).
 */
using UnityEngine;

public class CameraCollision : MonoBehaviour
{
    [Header("Camera Dolly")]
    public Vector3 dollyDir = new Vector3(0f, 0.2f, -0.4f);
    public float distance = 10f;

    void LateUpdate()
    {
        transform.localPosition = dollyDir * distance;
    }
}
