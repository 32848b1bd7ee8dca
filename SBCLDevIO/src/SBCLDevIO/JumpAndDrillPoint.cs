/*
 * A value type holding a 2D point as two public floats, both zero by default.
 */
namespace SBCLDevIO
{
  public struct JumpAndDrillPoint
  {
    public float x;
    public float y;
  }
}
