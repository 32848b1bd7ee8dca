/*
 * The same as the 2D form plus a z coordinate, so all four fields are floats.
 */
namespace SBCLDevIO
{
  public struct JumpAndFirePoint3D
  {
    public float x;
    public float y;
    public float z;
    public float laserData;
  }
}
