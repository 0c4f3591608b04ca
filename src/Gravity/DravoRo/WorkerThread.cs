/*
 * Runs a given Action on a dedicated background thread, once each time it is signalled. Start
 * creates the wait events and the thread. DoWork sets an auto-reset event that wakes the thread
 * for one run, and Stop sets a manual-reset quit event that ends the loop. Start must be called
 * before DoWork or Stop, because both use events created there.
 */
using System;
using System.Threading;
using UnityEngine;

namespace Gravity.DravoRo
{
    /// <summary>
    /// Thread for work
    /// </summary>
    public class WorkerThread
    {
        /// <summary>
        /// Manual-reset, so once Stop sets it, it stays signalled and every later check in Proc
        /// sees it.
        /// </summary>
        private ManualResetEvent quitEvent;
        /// <summary>
        /// Auto-reset: each Set releases one wait and clears itself, so several DoWork calls made
        /// while the action is running collapse into one further run.
        /// </summary>
        private AutoResetEvent runEvent;
        private Thread workThread;

        private Action action;

        private bool enableDebug = false;
        public WorkerThread(Action action)
        {
            this.action = action;
        }

        /// <summary>
        /// Start this thread
        /// </summary>
        public void Start()
        {
            if (enableDebug)
            {
                Debug.Log("Start BackgroundWorker");
            }

            quitEvent = new ManualResetEvent(false);
            runEvent = new AutoResetEvent(false);
            workThread = new Thread(Proc);
            workThread.Name = "Worker";
            // As a background thread it does not keep the process alive if Stop is never called.
            workThread.IsBackground = true;
            workThread.Start();
        }

        /// <summary>
        /// Stop this thread
        /// </summary>
        public void Stop()
        {
            if (enableDebug)
            {
                Debug.Log("Stop BackgroundWorker");
            }
            quitEvent.Set();
        }

        /// <summary>
        /// Signal this worker to do work
        /// </summary>
        public void DoWork()
        {
            runEvent.Set();
        }

        private void Proc()
        {
            if (enableDebug)
            {
                Debug.Log("Begin Proc");
            }

            var events = new WaitHandle[] { runEvent, quitEvent };
            while (true)
            {
                WaitHandle.WaitAny(events);
                // WaitAny returns for either event; checking quitEvent with a zero timeout makes
                // quitting win even when runEvent was also set.
                if (quitEvent.WaitOne(0))
                {
                    break;
                }

                try
                {
                    action.Invoke();
                }
                catch (Exception e)
                {
                    // Exceptions are logged rather than rethrown so one failing run does not end
                    // the worker loop.
                    Debug.LogError(e);
                }
            }

            if (enableDebug)
            {
                Debug.Log("End Proc");
            }
        }

    }
}
