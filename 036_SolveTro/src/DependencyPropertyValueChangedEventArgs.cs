/*
 * Event data that carries a property's previous and new values as untyped objects; only code in
 * this assembly can create it.
 */
using System;

namespace SolveTro
{
    public class DependencyPropertyValueChangedEventArgs : EventArgs
    {
        internal DependencyPropertyValueChangedEventArgs(Object oldValue, Object newValue)
        {
            this.OldValue = oldValue;
            this.NewValue = newValue;
        }

        public Object OldValue { get; private set; }
        public Object NewValue { get; private set; }
    }
}
