/*
 * Tags an object with the ground material it presents, Basic by default.
 */
using UnityEngine;

public class GroundType : MonoBehaviour
{
    public GroundMaterial _groundMaterial = GroundMaterial.Basic;
}
