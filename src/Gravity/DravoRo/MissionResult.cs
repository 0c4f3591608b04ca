/*
 * Lists mission claim outcomes from Success (0) to NeedOnline (4).
 */
namespace Gravity.DravoRo
{
    public enum MissionResult
    {
        Success,
        InvalidMissionID,
        UncompletedMission,
        AlreadyClaimed,
        NeedOnline,
    }
}
