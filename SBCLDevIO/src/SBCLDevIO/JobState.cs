/*
 * Six job states, implicitly numbered from JobState_Idle as 0 to JobState_Aborted as 5.
 */
namespace SBCLDevIO
{
  public enum JobState
  {
    JobState_Idle,
    JobState_RunRequested,
    JobState_Busy,
    JobState_Finished,
    JobState_Error,
    JobState_Aborted
  }
}
