using System;
using System.Collections.Generic;

namespace Gravity
{
    /// <summary>
    /// Base of the network messages and of the objects built on them: each synced property owns
    /// one bit of dirtyFlags, which a setter marks when the value changes and Serialize clears once
    /// the field is written.
    /// </summary>
    public class MarkableObject : IMarkable
    {
        protected int dirtyFlags;

        /// <summary>
        /// Explicit, so the flags are not saved with the object's public properties.
        /// </summary>
        int IMarkable.DirtyFlags
        {
            get { return dirtyFlags; }
            set { dirtyFlags = value; }
        }

        /// <summary>
        /// Sets the field and marks bit bitIndex (mask 1 &lt;&lt; bitIndex) when the value changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, int bitIndex)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            dirtyFlags |= 1 << bitIndex;
            return true;
        }

        /// <summary>
        /// For a value that lives in a nested message: the setter stores it there, and this
        /// object's own bit bitIndex is marked.
        /// </summary>
        protected bool SetProperty<T>(T current, T value, Action<T> setter, int bitIndex)
        {
            if (EqualityComparer<T>.Default.Equals(current, value))
            {
                return false;
            }
            setter(value);
            dirtyFlags |= 1 << bitIndex;
            return true;
        }
    }
}
