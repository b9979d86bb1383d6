// Stand-in for MilkShake's Shaker and ShakePreset: shakes are recorded, no camera is moved; not MilkShake's code.
using System.Collections.Generic;
using UnityEngine;

namespace MilkShake
{
    public class ShakePreset : ScriptableObject, IShakeParameters
    {
        public ShakeType ShakeType { get; set; }
        public float Strength { get; set; }
        public float Roughness { get; set; }
        public float FadeIn { get; set; }
        public float FadeOut { get; set; }
        public Vector3 PositionInfluence { get; set; }
        public Vector3 RotationInfluence { get; set; }
    }

    public class Shaker : MonoBehaviour
    {
        // Stand-in only: every shake asked for, in order.
        public List<IShakeParameters> recordedShakes { get; } = new List<IShakeParameters>();

        public void Shake(IShakeParameters shakeData, int? seed = null) => recordedShakes.Add(shakeData);
    }
}
