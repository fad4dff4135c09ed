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

        /// <summary>A storage without this configuration's node leaves the parameters as they are.</summary>
        public void Load(IObjectStorageReader reader)
        {
            var node = reader.TryGetChildStorage(Name.Name);
            if (node != null)
                Parameters = Serializer.Load(node);
        }
    }
}
