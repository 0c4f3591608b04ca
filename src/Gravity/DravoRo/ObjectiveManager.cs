using System;
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    /// <summary>
    /// Hands every KPI event the server posts to the objectives (missions) registered with it, and
    /// tells when one of them has completed.
    /// </summary>
    public class ObjectiveManager
    {
        private List<IObjective> objectives = new List<IObjective>();

        public event Action ObjectiveStateChanged;

        public void AddObjective(IObjective objective)
        {
            objectives.Add(objective);
        }

        public void RemoveObjective(IObjective objective)
        {
            objectives.Remove(objective);
        }

        public IObjective FindWithTag(object tag)
        {
            return objectives.Find(x => x.Tag == tag);
        }

        public void Reset()
        {
            objectives.Clear();
        }

        /// <summary>
        /// A completed objective gets no more events; a level objective gets them until its last
        /// level is met, and is told each time its current level completes. Completion handlers may
        /// post events and add objectives themselves, so the list is copied first.
        /// </summary>
        public void PostEvent(KPIType type, int value)
        {
            bool changed = false;
            foreach (var objective in objectives.ToArray())
            {
                if (objective.Completed)
                {
                    continue;
                }

                var levelObjective = objective as ILevelObjective;
                bool levelCompleted = levelObjective != null && levelObjective.CurrentLevelCompleted;

                objective.ReceiveEvent(type, value);

                if (levelObjective != null && !levelCompleted && levelObjective.CurrentLevelCompleted)
                {
                    levelObjective.OnCurrentComplete();
                    changed = true;
                }
                if (objective.Completed)
                {
                    objective.OnComplete();
                    changed = true;
                }
            }

            if (changed && ObjectiveStateChanged != null)
            {
                ObjectiveStateChanged();
            }
        }
    }
}
