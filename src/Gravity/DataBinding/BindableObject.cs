// BindableObject: the base of the item models, a plain object that tells its bindings when a property changes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Holds no serialized state of its own, so a derived model can still be a [Serializable] field.
    /// </summary>
    [Serializable]
    public class BindableObject : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event Action<object, string> PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged only when it differs; returns whether it changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }
            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }

        /// <summary>
        /// A null name tells the bindings that every property changed.
        /// </summary>
        protected void NotifyAllPropertiesChanged()
        {
            NotifyPropertyChanged(null);
        }
    }
}
