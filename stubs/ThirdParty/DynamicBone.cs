// Stand-in for the Dynamic Bone asset's DynamicBone component (only switched on and off); not its code.
using UnityEngine;

public class DynamicBone : MonoBehaviour { }
