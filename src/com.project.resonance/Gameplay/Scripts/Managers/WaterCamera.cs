/*
 * Component holding a single inspector-set material for an underwater effect.
 */
using UnityEngine;

public class WaterCamera : MonoBehaviour
{
    [Header("Underwater Effect")]
    public Material Wobble = null;
}
