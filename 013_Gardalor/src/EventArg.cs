using System;

namespace Gardalor
{
    /// <summary>
    /// Event arguments that carry one value.
    /// </summary>
    public class EventArg<T> : EventArgs
    {
        public EventArg(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
