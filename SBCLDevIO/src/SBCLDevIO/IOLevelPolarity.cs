/*
 * Four polarity choices: low and high levels, then rising and falling edges.
 */
namespace SBCLDevIO
{
  public enum IOLevelPolarity
  {
    LevelPolarity_Low,
    LevelPolarity_High,
    LevelPolarity_RisingEdge,
    LevelPolarity_FallingEdge,
  }
}
