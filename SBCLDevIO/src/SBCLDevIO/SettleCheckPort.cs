/*
 * Four port choices, where SettleCheckPort_None is 0 and so is the default value.
 */
namespace SBCLDevIO
{
  public enum SettleCheckPort
  {
    SettleCheckPort_None,
    SettleCheckPort_XY2Status,
    SettleCheckPort_DigitalIn,
    SettleCheckPort_GSBStatus,
  }
}
