using System;
using Dalledor.Storage;

// Algorithm configurations of the Dalledor base library (missing from the repository), written from their callers
// in the Recar2 engine: a named, persisted set of parameters with its defaults.
namespace Dalledor.AppServices
{
    public interface IParametersProvider<out T>
    {
        T Parameters { get; }
    }

    public interface IParametersSerializer<T>
    {
        T Load(IObjectStorageReader reader);

        void Save(T parameters, IObjectStorageWriter writer);
    }

    /// <summary>The place of a configuration in the storage: its group and its own name.</summary>
    public sealed class ConfigurationName
    {
        public ConfigurationName(string group, string name)
        {
            Group = group;
            Name = name;
        }

        public string Group { get; }

        public string Name { get; }

        public override string ToString() => $"{Group}.{Name}";
    }

    /// <summary>Parameters that start as the defaults and are saved to and loaded from the node named after the configuration.</summary>
    public class SerializableConfiguration<T> : IParametersProvider<T> where T : class
    {
        private T _parameters;

        public SerializableConfiguration(ConfigurationName name, IParametersSerializer<T> serializer, T defaults)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            Defaults = defaults;
            _parameters = defaults;
        }

        public ConfigurationName Name { get; }

        public IParametersSerializer<T> Serializer { get; }

        public T Defaults { get; }

        public event EventHandler ParametersChanged;

        public T Parameters
        {
            get => _parameters;
            set
            {
                _parameters = value ?? throw new ArgumentNullException(nameof(value));
                ParametersChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Save(IObjectStorageWriter writer)
        {
            var node = writer.BeginChildObject(Name.Name);
            Serializer.Save(Parameters, node);
            writer.EndChildObject(node);
        }

        public void SetDefaults() => Parameters = Defaults;

        /// <summary>
        /// Starts a change of single parameters; Dispose applies it as new parameters, built through the constructor
        /// whose parameter names are the properties' names.
        /// </summary>
        public ParametersModification<T> Modify() => new ParametersModification<T>(this);

        /// <summary>A storage without this configuration's node leaves the parameters as they are.</summary>
        public void Load(IObjectStorageReader reader)
        {
            var node = reader.TryGetChildStorage(Name.Name);
            if (node != null)
                Parameters = Serializer.Load(node);
        }
    }

    public sealed class ParametersModification<T> : IDisposable where T : class
    {
        private readonly SerializableConfiguration<T> _configuration;
        private readonly System.Collections.Generic.Dictionary<string, object> _values =
            new System.Collections.Generic.Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ParametersModification(SerializableConfiguration<T> configuration)
        {
            _configuration = configuration;
        }

        public void SetValue<TValue>(System.Linq.Expressions.Expression<Func<T, TValue>> property, TValue value)
        {
            _values[((System.Linq.Expressions.MemberExpression)property.Body).Member.Name] = value;
        }

        public void Dispose()
        {
            if (_values.Count == 0)
                return;
            var current = _configuration.Parameters;
            foreach (var ctor in typeof(T).GetConstructors())
            {
                var parameters = ctor.GetParameters();
                var args = new object[parameters.Length];
                var complete = true;
                for (int i = 0; i < parameters.Length && complete; i++)
                {
                    if (_values.TryGetValue(parameters[i].Name, out var value))
                        args[i] = value;
                    else
                    {
                        var property = typeof(T).GetProperty(parameters[i].Name,
                            System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.IgnoreCase);
                        complete = property != null;
                        args[i] = property?.GetValue(current);
                    }
                }
                if (complete)
                {
                    _configuration.Parameters = (T)ctor.Invoke(args);
                    return;
                }
            }
            throw new InvalidOperationException($"{typeof(T).Name} has no constructor over its properties.");
        }
    }
}
