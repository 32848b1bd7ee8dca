/*
 * Input lines with fixed explicit numbers, ten in 0 to 9 and sixteen in 16 to 31.
 */
namespace SBCLDevIO
{
  public enum WaitIOPort
  {
    AUX_START_ISO = 0,
    AUX_GPI1_ISO = 1,
    AUX_GPI2_ISO = 2,
    AUX_GPI3_ISO = 3,
    AUX_GPI4_ISO = 4,
    START = 5,
    ABORT_ISO = 6,
    LASER_STAT0_ISO = 7,
    LASER_STAT1_ISO = 8,
    LASER_STAT2_ISO = 9,
    /// <summary>
    /// Values 10 to 15 are left unused, and each AUX_GPIn equals 16 plus n, so AUX_GPI7 is 23.
    /// </summary>
    AUX_GPI0 = 16,
    AUX_GPI1 = 17,
    AUX_GPI2 = 18,
    AUX_GPI3 = 19,
    AUX_GPI4 = 20,
    AUX_GPI5 = 21,
    AUX_GPI6 = 22,
    AUX_GPI7 = 23,
    AUX_GPI8 = 24,
    AUX_GPI9 = 25,
    AUX_GPI10 = 26,
    AUX_GPI11 = 27,
    AUX_GPI12 = 28,
    AUX_GPI13 = 29,
    AUX_GPI14 = 30,
    AUX_GPI15 = 31,
  }
}
