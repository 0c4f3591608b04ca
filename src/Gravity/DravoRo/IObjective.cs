/*
 * Declares objectives that take KPIType events with an int value through ReceiveEvent and expose
 * Completed and OnComplete. ILevelObjective adds a current-level completion pair, and
 * IMissionMessage holds a settable mission ID, current value and MissionState.
 */
namespace Gravity.DravoRo
{
    public interface ILevelObjective : IObjective
    {
        void OnCurrentComplete();
        bool CurrentLevelCompleted { get; }
    }

    public interface IMissionMessage
    {
        int MissionID { get; set; }
        int CurrentValue { get; set; }
        MissionState State { get; set; }
    }

    public interface IObjective
    {
        object Tag { get; }
        bool Completed { get; }
        void ReceiveEvent(KPIType type, int value);
        void OnComplete();
    }
}
