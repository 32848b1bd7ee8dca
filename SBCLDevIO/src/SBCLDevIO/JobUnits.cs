/*
 * Four unit choices for job values, implicitly numbered from bits as 0 to mils as 3.
 */
namespace SBCLDevIO
{
  public enum JobUnits
  {
    JobUnits_bits,
    JobUnits_mm,
    JobUnits_inch,
    JobUnits_mils,
  }
}
