using System;
using System.Collections.Generic;

// Guards of the Dalledor base library (missing from the repository), written from their callers in the Recar2 engine:
// each check throws the exception that the callers' documentation names when its condition fails.
namespace Dalledor.Verify
{
    /// <summary>Checks of method arguments.</summary>
    public static class Argument
    {
        public static void IsNotNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }

        public static void IsNeitherNullNorEmpty(string value, string name)
        {
            IsNotNull(value, name);
            if (value.Length == 0)
                throw new ArgumentException("Value must not be empty.", name);
        }

        public static void IsNeitherNullNorEmpty<T>(ICollection<T> value, string name)
        {
            IsNotNull(value, name);
            if (value.Count == 0)
                throw new ArgumentException("Collection must not be empty.", name);
        }

        public static void IsTrue(bool condition, string name, string message = null)
        {
            if (!condition)
                throw new ArgumentException(message ?? "Invalid argument.", name);
        }

        public static void IsFalse(bool condition, string name, string message = null)
        {
            IsTrue(!condition, name, message);
        }

        public static void IsNotNegative(double value, string name)
        {
            if (value < 0)
                throw new ArgumentOutOfRangeException(name, value, "Value must not be negative.");
        }

        public static void IsPositive(double value, string name)
        {
            if (value <= 0)
                throw new ArgumentOutOfRangeException(name, value, "Value must be positive.");
        }

        /// <summary>Throws unless minimum &lt;= value &lt;= maximum.</summary>
        public static void IsInRange<T>(T minimum, T value, T maximum, string name) where T : IComparable<T>
        {
            if (value.CompareTo(minimum) < 0 || value.CompareTo(maximum) > 0)
                throw new ArgumentOutOfRangeException(name, value, $"Value must be in [{minimum}; {maximum}].");
        }

        /// <summary>Throws unless the condition (that a value is in its range) holds.</summary>
        public static void IsInRange(bool condition, string name, string message)
        {
            if (!condition)
                throw new ArgumentOutOfRangeException(name, message);
        }

        public static void IsOfType<T>(object value, string name)
        {
            if (!(value is T))
                throw new ArgumentException($"Value must be of type {typeof(T).Name}.", name);
        }

        public static void IsOfType(object value, Type type, string name)
        {
            if (value == null || !type.IsInstanceOfType(value))
                throw new ArgumentException($"Value must be of type {type.Name}.", name);
        }
    }

    /// <summary>Checks of an object's state before an operation.</summary>
    public static class State
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition)
                throw new InvalidOperationException(message ?? "Operation is not valid in the current state.");
        }

        public static void IsFalse(bool condition, string message = null)
        {
            IsTrue(!condition, message);
        }

        public static void IsNotDisposed(object instance, bool isDisposed)
        {
            if (isDisposed)
                throw new ObjectDisposedException(instance?.GetType().Name);
        }
    }
}
