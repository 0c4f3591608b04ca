/*
 * Tracks a mission as Uncompleted (0, the default), Completed (1) or Claimed (2).
 */
namespace Gravity.DravoRo
{
    public enum MissionState
    {
        Uncompleted,
        Completed,
        Claimed,
    }
}
