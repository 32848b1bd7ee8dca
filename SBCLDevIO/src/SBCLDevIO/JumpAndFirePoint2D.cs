/*
 * A value type pairing a 2D float point with a float laserData value.
 */
namespace SBCLDevIO
{
  public struct JumpAndFirePoint2D
  {
    public float x;
    public float y;
    public float laserData;
  }
}
