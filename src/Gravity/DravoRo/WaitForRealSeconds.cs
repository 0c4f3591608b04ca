/*
 * A coroutine wait based on real time, so Time.timeScale does not affect it. MoveNext returns true
 * until realtimeSinceStartup reaches the end time fixed at construction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Gravity.DravoRo
{
    public class WaitForRealSeconds : IEnumerator
    {
        float end;
        public WaitForRealSeconds(float seconds)
        {
            this.end = Time.realtimeSinceStartup + seconds;
        }

        public object Current
        {
            // Returns null on every step, so a coroutine yielding on this simply checks again each
            // frame.
            get { return null; }
        }

        public bool MoveNext()
        {
            return Time.realtimeSinceStartup < end;
        }
        public void Reset()
        { }
    }
}
