using System;

namespace Gravity.DravoRo
{
    /// <summary>
    /// An achievement as an objective: a chain of levels with rising targets on one KPI. The value
    /// keeps moving after the current level completes, so a claim can find the next level already
    /// met; the chain is complete once the last level's target is met.
    /// </summary>
    public class LevelMission : ILevelObjective
    {
        private LevelMissionMessage message;
        private KPIType type;
        private KPIValueOperation operation;
        private KPICompleteFunction function;
        private long maxTarget;

        public event Action MissionCompleted;

        public LevelMission(LevelMissionMessage message, KPIType type, KPIValueOperation operation, KPICompleteFunction function, long maxTarget, long target)
        {
            this.message = message;
            this.type = type;
            this.operation = operation;
            this.function = function;
            this.maxTarget = maxTarget;
            CurrentTargetValue = target;
        }

        /// <summary>
        /// The target of the mission's current level; a claim moves it to the next level's.
        /// </summary>
        public long CurrentTargetValue { get; set; }

        public object Tag
        {
            get { return message; }
        }

        public bool Completed
        {
            get { return Mission.Check(function, message.CurrentValue, maxTarget); }
        }

        public bool CurrentLevelCompleted
        {
            get { return Mission.Check(function, message.CurrentValue, CurrentTargetValue); }
        }

        public void ReceiveEvent(KPIType type, int value)
        {
            if (type == this.type)
            {
                message.CurrentValue = Mission.Apply(operation, message.CurrentValue, value);
            }
        }

        public void OnCurrentComplete()
        {
            message.State = MissionState.Completed;
            if (MissionCompleted != null)
            {
                MissionCompleted();
            }
        }

        /// <summary>
        /// Meeting the last target also met the current one, which OnCurrentComplete has handled.
        /// </summary>
        public void OnComplete()
        {
        }
    }
}
