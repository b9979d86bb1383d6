/*
 * Lists which axis combinations are synced, from all three axes down to NONE.
 */
namespace Smooth
{
    public enum SyncMode
    {
        XYZ, XY, XZ, YZ, X, Y, Z, NONE
    }
}
