// Stale copies of protocol enums, moved out of ResultForMailAndMission.cs: the live copies stand in MissionState.cs.
// This file stays out of the build (see README).
namespace Gravity.DravoRo
{
    /// <summary>
    /// Matches the first three values of ResultForMailAndMission: Unfinish 0, Success 1, Receive 2.
    /// </summary>
    public enum MissionState
    {
        Unfinish,
        Success,
        Receive
    }
}
