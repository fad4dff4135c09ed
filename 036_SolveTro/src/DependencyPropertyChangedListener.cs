using System;
using System.Windows;
using System.Windows.Data;

namespace SolveTro
{
    /// <summary>
    /// Watches one property of an element through a binding and raises ValueChanged with the old
    /// and new value on each change after the first reading.
    /// </summary>
    public sealed class DependencyPropertyChangedListener : DependencyObject
    {
        private static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(DependencyPropertyChangedListener),
                                        new PropertyMetadata(null, OnValueChanged));

        private bool _attached;

        public event EventHandler<DependencyPropertyValueChangedEventArgs> ValueChanged;

        private DependencyPropertyChangedListener()
        {
        }

        public static DependencyPropertyChangedListener Create(DependencyObject source, string propertyPath)
        {
            var listener = new DependencyPropertyChangedListener();
            BindingOperations.SetBinding(listener, ValueProperty,
                                         new Binding(propertyPath) { Source = source, Mode = BindingMode.OneWay });
            listener._attached = true;
            return listener;
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listener = (DependencyPropertyChangedListener)d;
            var handler = listener.ValueChanged;
            if (listener._attached && handler != null)
                handler(listener, new DependencyPropertyValueChangedEventArgs(e.OldValue, e.NewValue));
        }
    }
}
