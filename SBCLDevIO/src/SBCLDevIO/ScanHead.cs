/*
 * Selects the first head, the second head or both, with implicit values 0, 1 and 2.
 */
namespace SBCLDevIO
{
  public enum ScanHead
  {
    SH_Head1,
    SH_Head2,
    SH_HeadBoth
  }
}
