/*
 * Two addressing choices, where Normal is 0 and so is the default value.
 */
namespace SBCLDevIO
{
  public enum XY2AddressMode
  {
    Normal,
    Enhanced,
  }
}
