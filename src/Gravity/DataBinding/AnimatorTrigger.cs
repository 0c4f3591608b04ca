// AnimatorTrigger: a fire-once signal from a view model to the view, the counterpart of an Animator trigger.
using System;

namespace Gravity.DataBinding
{
    /// <summary>
    /// The view side (a binder) subscribes to the events and sets or resets its own trigger.
    /// </summary>
    public class AnimatorTrigger
    {
        public event Action SetEvent;
        public event Action ResetEvent;

        public void SetTrigger()
        {
            if (SetEvent != null)
            {
                SetEvent();
            }
        }

        public void ResetTrigger()
        {
            if (ResetEvent != null)
            {
                ResetEvent();
            }
        }
    }
}
