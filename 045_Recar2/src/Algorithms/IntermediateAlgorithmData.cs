using System;
using System.Collections.Generic;
using System.Linq;
using Dalledor;
using Verify = Dalledor.Verify;

namespace Recar2.Algorithms
{
    /// <summary>
    /// Intermediate algorithm data
    /// </summary>
    public sealed class IntermediateAlgorithmData
    {
        /// <summary>
        /// Each key is a name paired with the exact type argument, so one name can hold several
        /// values of different types. A lookup must use the same T as the Add, not a base type or
        /// an interface.
        /// </summary>
        private readonly Dictionary<Key, object> _values = new Dictionary<Key, object>();

        /// <summary>
        /// Adds a value.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="name">Value name.</param>
        /// <param name="value">Value.</param>
        public void Add<T>(string name, T value)
        {
            // Dictionary.Add throws ArgumentException when the same name and type are added twice.
            // A null name is accepted, because the key hashes null as 0.
            _values.Add(new Key(name, typeof(T)), value);
        }

        /// <summary>
        /// Adds a value.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="value">Value.</param>
        public void Add<T>(T value)
        {
            // The default name is the type's FullName, so this collides with
            // Add(typeof(T).FullName, value).
            Add(typeof(T).FullName, value);
        }

        /// <summary>
        /// Tries to get a value.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        public T TryGet<T>()
        {
            return TryGet<T>(typeof(T).FullName);
        }

        /// <summary>
        /// Tries to get a value.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="name">Value name.</param>
        public T TryGet<T>(string name)
        {
            object value;
            // A missing entry returns default(T), which cannot be told apart from a stored default
            // value such as null or 0.
            if (!_values.TryGetValue(new Key(name, typeof(T)), out value))
            {
                return default(T);
            }
            // The key includes typeof(T), so the stored object was added as T and the cast matches
            // it.
            return (T)value;
        }

        /// <summary>
        /// Gets a value.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        public T Get<T>()
        {
            return Get<T>(typeof(T).FullName);
        }

        /// <summary>
        /// Gets a value.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="name">Value name.</param>
        public T Get<T>(string name)
        {
            // Get rejects null and empty names, but Add and TryGet do not. Entries under such
            // names can only be read through TryGet.
            Verify.Argument.IsNeitherNullNorEmpty(name, nameof(name));
            object value;
            if (!_values.TryGetValue(new Key(name, typeof(T)), out value))
            {
                throw new ArgumentException($"Unknown data '{name}'.", nameof(name));
            }
            return (T)value;
        }

        /// <summary>
        /// Gets all values.
        /// </summary>
        public IDictionary<string, object> GetAll()
        {
            // Only names are kept here. Two entries with the same name but different types make
            // ToDictionary throw ArgumentException, and a null name makes it throw
            // ArgumentNullException.
            return _values.ToDictionary(v => v.Key._name, v => v.Value);
        }

        private readonly struct Key : IEquatable<Key>
        {
            public readonly string _name;
            private readonly Type _type;

            public Key(string name, Type type)
            {
                _name = name;
                _type = type;
            }

            public bool Equals(Key other)
            {
                // Name comparison is ordinal and case-sensitive.
                return string.Equals(_name, other._name) && _type == other._type;
            }

            public override bool Equals(object obj)
            {
                return obj is Key key && Equals(key);
            }

            public override int GetHashCode()
            {
                unchecked
                {
                    // The multiplier 397 spreads the name hash before it is combined with the type
                    // hash; null parts count as 0.
                    return ((_name != null ? _name.GetHashCode() : 0) * 397) ^ (_type != null ? _type.GetHashCode() : 0);
                }
            }

            public override string ToString()
            {
                return _name;
            }
        }
    }
}
