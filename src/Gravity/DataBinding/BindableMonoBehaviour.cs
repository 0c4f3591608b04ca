// BindableMonoBehaviour: the base of the screen view models, a component that tells its bindings when a property changes.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Gravity.DataBinding
{
    /// <summary>
    /// Declares no Unity messages: the view models declare their own Awake, Start and OnDestroy.
    /// </summary>
    public class BindableMonoBehaviour : MonoBehaviour, INotifyPropertyChanged
    {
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
