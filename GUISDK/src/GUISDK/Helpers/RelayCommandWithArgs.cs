using System;
using Gardalor.GUI;

namespace GUISDK.Helpers
{
    /// <summary>A command that hands its parameter, as the type that the view binds, to the action it was made with.</summary>
    public class RelayCommandWithArgs<T> : RelayCommand
    {
        public RelayCommandWithArgs(Action<T> execute, Predicate<T> canExecute = null)
            : base(o => execute((T)o), canExecute == null ? (Predicate<object>)null : o => canExecute((T)o))
        {
        }
    }
}
