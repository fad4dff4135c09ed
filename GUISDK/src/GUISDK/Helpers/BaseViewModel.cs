using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace GUISDK.Helpers
{
    /// <summary>
    /// View-model base: properties keep their values here through NotifyPropertyGet and
    /// NotifyPropertySet, and a change of value raises PropertyChanged for the view.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The value stored for the property, or its type's default before the first set.</summary>
        protected T NotifyPropertyGet<T>(Expression<Func<T>> property)
        {
            object value;
            return _values.TryGetValue(GetName(property), out value) ? (T)value : default(T);
        }

        /// <summary>Stores the value and raises PropertyChanged when it differs from the stored one.</summary>
        protected void NotifyPropertySet<T>(Expression<Func<T>> property, T value)
        {
            var name = GetName(property);
            object old;
            if (_values.TryGetValue(name, out old) && Equals(old, value))
                return;
            _values[name] = value;
            OnPropertyChanged(name);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private static string GetName<T>(Expression<Func<T>> property)
        {
            var body = property.Body as MemberExpression;
            if (body == null)
                throw new ArgumentException("The expression must name a property of the view model.", "property");
            return body.Member.Name;
        }
    }
}
