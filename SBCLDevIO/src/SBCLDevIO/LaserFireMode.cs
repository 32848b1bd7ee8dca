/*
 * Four firing modes: NoWait is 0, followed by three wait conditions numbered 1 to 3.
 */
namespace SBCLDevIO
{
  public enum LaserFireMode
  {
    NoWait,
    WaitUntilOn,
    WaitUntilOff,
    WaitUntilExtSync
  }
}
