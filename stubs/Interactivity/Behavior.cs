// Stand-in for System.Windows.Interactivity's Behavior<T> (the Blend SDK, not served by any registry here): a behaviour
// that is attached to one element, with the hooks that the configurator's behaviours override.
using System;

namespace System.Windows.Interactivity
{
    public abstract class Behavior<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>The element that the behaviour is attached to (null while detached).</summary>
        protected T AssociatedObject { get; private set; }

        /// <summary>Attaches the behaviour to the element and calls OnAttached.</summary>
        public void Attach(DependencyObject dependencyObject)
        {
            if (AssociatedObject != null)
                throw new InvalidOperationException("The behaviour is attached already.");
            AssociatedObject = (T)dependencyObject;
            OnAttached();
        }

        /// <summary>Calls OnDetaching, then lets the element go.</summary>
        public void Detach()
        {
            if (AssociatedObject == null)
                return;
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
