using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Gravity.DravoRo
{
    /// <summary>
    /// Runs scheduled actions (heart refill, the midnight reset, screen timeouts) as coroutines on
    /// one object kept across scenes. The wait is measured in real time, so a paused game does not
    /// hold it back.
    /// </summary>
    public class TimeService : MonoBehaviour
    {
        private static TimeService instance;

        private Dictionary<IEnumerator, Coroutine> tasks = new Dictionary<IEnumerator, Coroutine>();

        public static TimeService Instance
        {
            get
            {
                // A destroyed service compares equal to null, so a new one is made in its place.
                if (!instance)
                {
                    var go = new GameObject("TimeService");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<TimeService>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The task does nothing until StartTask runs it; action is called once delay has passed.
        /// </summary>
        public IEnumerator CreateScheduledAction(Action action, TimeSpan delay)
        {
            yield return new WaitForRealSeconds((float)delay.TotalSeconds);
            action();
        }

        public void StartTask(IEnumerator task)
        {
            tasks[task] = StartCoroutine(Run(task));
        }

        /// <summary>
        /// Forgets the task once it has run to its end.
        /// </summary>
        private IEnumerator Run(IEnumerator task)
        {
            yield return task;
            tasks.Remove(task);
        }

        public void StopTask(IEnumerator task)
        {
            Coroutine coroutine;
            if (task != null && tasks.TryGetValue(task, out coroutine))
            {
                StopCoroutine(coroutine);
                tasks.Remove(task);
            }
        }
    }
}
