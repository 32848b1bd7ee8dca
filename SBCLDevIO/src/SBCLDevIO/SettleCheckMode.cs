/*
 * Four settle-check choices numbered 0 to 3, so default(SettleCheckMode) is BeforeFiring, not
 * NoCheck.
 */
namespace SBCLDevIO
{
  public enum SettleCheckMode
  {
    SettleCheckMode_BeforeFiring,
    SettleCheckMode_AfterFiring,
    SettleCheckMode_NoCheck,
    SettleCheckMode_MinJumpTime,
  }
}
