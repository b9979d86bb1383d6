// Stand-in for CustomPrimitiveColliders' ConeCollider (a marker beside the MeshCollider that does the physics); not its code.
using UnityEngine;

namespace CustomPrimitiveColliders
{
    public class ConeCollider : MonoBehaviour { }
}
