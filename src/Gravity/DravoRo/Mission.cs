/*
 * Mission keeps no progress of its own: the count lives in the message's CurrentValue, which
 * ReceiveEvent rewrites through Apply. Completed is recomputed through Check on every read.
 * OnComplete does not test Completed itself, so the caller must check Completed first;
 * ObjectiveManager.PostEvent does so after each event.
 */
using System;

namespace Gravity.DravoRo
{
    /// <summary>
    /// A mission as an objective: each event of its KPI type moves the message's CurrentValue by
    /// the KPI's operation, and the mission is complete once the value meets the target by the
    /// KPI's function; the message is then marked Completed, ready to claim.
    /// </summary>
    public class Mission : IObjective
    {
        /// <summary>
        /// Shared with whoever holds the message, so any change made to its CurrentValue elsewhere
        /// also changes Completed here.
        /// </summary>
        private IMissionMessage message;
        private KPIType type;
        private KPIValueOperation operation;
        private KPICompleteFunction function;
        private int target;

        public event Action MissionCompleted;

        public Mission(IMissionMessage message, KPIType type, KPIValueOperation operation, KPICompleteFunction function, int target)
        {
            this.message = message;
            this.type = type;
            this.operation = operation;
            this.function = function;
            this.target = target;
        }

        public int MissionID
        {
            get { return message.MissionID; }
        }

        public object Tag
        {
            get { return message; }
        }

        public bool Completed
        {
            // Not cached: with GreaterEqual, a value of 7 and a target of 10 this gives false, and
            // it turns true once the value reaches 10.
            get { return Check(function, message.CurrentValue, target); }
        }

        public void ReceiveEvent(KPIType type, int value)
        {
            if (type == this.type)
            {
                // Example: with Add, a current value of 3 and an event value of 2 give 5; events
                // of any other KPI type leave the value untouched.
                message.CurrentValue = Apply(operation, message.CurrentValue, value);
            }
        }

        public void OnComplete()
        {
            // Only the state changes here; the value and the target stay as they are.
            message.State = MissionState.Completed;
            if (MissionCompleted != null)
            {
                MissionCompleted();
            }
        }

        /// <summary>
        /// Add sums, Overwrite replaces, OverTop keeps the larger value.
        /// </summary>
        internal static int Apply(KPIValueOperation operation, int current, int value)
        {
            switch (operation)
            {
                case KPIValueOperation.Add:
                    return current + value;
                case KPIValueOperation.Overwrite:
                    return value;
                default:
                    // OverTop, and any operation value not named above, keeps the larger of the
                    // two.
                    return Math.Max(current, value);
            }
        }

        internal static bool Check(KPICompleteFunction function, long value, long target)
        {
            switch (function)
            {
                case KPICompleteFunction.Less:
                    return value < target;
                case KPICompleteFunction.LessEqual:
                    return value <= target;
                case KPICompleteFunction.Greater:
                    return value > target;
                case KPICompleteFunction.GreaterEqual:
                    return value >= target;
                case KPICompleteFunction.Equal:
                    return value == target;
                case KPICompleteFunction.NotEqual:
                    return value != target;
                case KPICompleteFunction.Always:
                    return true;
                default:
                    // An unrecognised function never reports the mission complete.
                    return false;
            }
        }
    }
}
