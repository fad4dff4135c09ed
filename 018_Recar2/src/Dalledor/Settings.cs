using System;
using System.Collections.Generic;
using System.Linq;
using Dalledor.Localization;
using Dalledor.Storage;

// Typed settings of the Dalledor base library (missing from the repository), written from their callers in the
// Recar2 engine: a named value with a default, kept in a value storage (its own field, or a getter and setter over
// the object it stands for), checked before it is set, and saved to and loaded from an object storage as a parameter.
namespace Dalledor.Setup.Settings
{
    /// <summary>The group a setting is shown in.</summary>
    public sealed class SettingCategory
    {
        public SettingCategory(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString() => Name;
    }

    public interface ISettingValueStorage
    {
        object GetValue();

        void SetValue(object value);
    }

    public interface ISettingValueStorage<T> : ISettingValueStorage
    {
        T Value { get; set; }
    }

    /// <summary>A value storage over a getter and a setter.</summary>
    public sealed class VirtualSettingStorage<T> : ISettingValueStorage<T>
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;

        public VirtualSettingStorage(Func<T> getter, Action<T> setter)
        {
            _getter = getter ?? throw new ArgumentNullException(nameof(getter));
            _setter = setter ?? throw new ArgumentNullException(nameof(setter));
        }

        public T Value
        {
            get => _getter();
            set => _setter(value);
        }

        public object GetValue() => Value;

        public void SetValue(object value) => Value = (T)value;
    }

    /// <summary>The value storage of a setting that stands for no other object.</summary>
    public sealed class FieldSettingStorage<T> : ISettingValueStorage<T>
    {
        public T Value { get; set; }

        public object GetValue() => Value;

        public void SetValue(object value) => Value = (T)value;
    }

    public interface IGeneralSetting
    {
        string Name { get; }

        string DisplayName { get; }

        string Description { get; }

        SettingCategory Category { get; }

        bool Advanced { get; }

        bool RequireRestart { get; }

        object ValueObject { get; set; }

        event EventHandler ValueChanged;

        void SetDefault();

        void SaveToConfig(IObjectStorageWriter writer, SerializationFlags flags = SerializationFlags.None);

        void LoadFromConfig(IObjectStorageReader reader);
    }

    public interface ISetting<T> : IGeneralSetting
    {
        T Value { get; set; }

        T Default { get; }
    }

    public interface IIntervalSetting<T> : ISetting<T>
    {
        T Minimum { get; }

        T Maximum { get; }

        T Step { get; }
    }

    public interface IRestrictedSetting<T> : ISetting<T>
    {
        IReadOnlyList<T> AllowedValues { get; }
    }

    /// <summary>An algorithm's settings.</summary>
    public interface IAlgorithmSettings
    {
        IReadOnlyList<IGeneralSetting> Settings { get; }
    }

    /// <summary>The algorithm's settings over its parameters of type T.</summary>
    public interface IAlgorithmSettings<T> : IAlgorithmSettings where T : class
    {

        void SetDefaults();

        void Save(IObjectStorageWriter writer);

        void Load(IObjectStorageReader reader);

        T GetSnapshot();

        void Fetch(T parameters);
    }

    public class SettingMetadata<T>
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public IStringSource DisplayNameSource { get; set; }

        public string Description { get; set; }

        public SettingCategory Category { get; set; }

        public bool Advanced { get; set; }

        public bool RequireRestart { get; set; }

        public string FormatString { get; set; }

        public T DefaultValue { get; set; }
    }

    public class IntervalSettingMetadata<T> : SettingMetadata<T>
    {
        public T MinimumValue { get; set; }

        public T MaximumValue { get; set; }

        public T Step { get; set; }
    }

    public class RestrictedSettingMetadata<T> : SettingMetadata<T>
    {
        public IReadOnlyList<T> AllowedValues { get; set; }
    }

    public abstract class BaseSetting<T> : ISetting<T>
    {
        private readonly ISettingValueStorage<T> _storage;
        private readonly IStringSource _displayNameSource;

        protected BaseSetting(ISettingValueStorage<T> storage, string name, string displayName, SettingCategory category, bool advanced, T def,
            bool requireRestart = false)
        {
            _storage = storage ?? new FieldSettingStorage<T>();
            Name = name ?? throw new ArgumentNullException(nameof(name));
            _displayNameSource = new ConstantString(displayName ?? name);
            Category = category;
            Advanced = advanced;
            Default = def;
            RequireRestart = requireRestart;
            if (storage == null)
                _storage.Value = def;
        }

        protected BaseSetting(string name, string displayName, SettingCategory category, bool advanced, T def, bool requireRestart = false)
            : this(null, name, displayName, category, advanced, def, requireRestart)
        {
        }

        protected BaseSetting(SettingMetadata<T> metadata)
            : this(null, metadata.Name, metadata.DisplayName, metadata.Category, metadata.Advanced, metadata.DefaultValue, metadata.RequireRestart)
        {
            if (metadata.DisplayNameSource != null)
                _displayNameSource = metadata.DisplayNameSource;
            Description = metadata.Description;
            FormatString = metadata.FormatString;
        }

        public string Name { get; }

        public string DisplayName => _displayNameSource.GetValueForLocale(null);

        public string Description { get; set; }

        public string FormatString { get; set; }

        public SettingCategory Category { get; }

        public bool Advanced { get; }

        public bool RequireRestart { get; }

        public T Default { get; }

        public event EventHandler ValueChanged;

        /// <exception cref="ArgumentOutOfRangeException">The setting does not accept the value.</exception>
        public T Value
        {
            get => _storage.Value;
            set
            {
                if (!ValidateValue(value))
                    throw new ArgumentOutOfRangeException(nameof(value), value, $"Value is not valid for setting '{Name}'.");
                if (EqualityComparer<T>.Default.Equals(_storage.Value, value))
                    return;
                _storage.Value = value;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public object ValueObject
        {
            get => Value;
            set => Value = (T)value;
        }

        public abstract bool ValidateValue(T value);

        public void SetDefault() => Value = Default;

        public virtual void SaveToConfig(IObjectStorageWriter writer, SerializationFlags flags = SerializationFlags.None)
        {
            writer.WriteParameter(Name, Value);
        }

        /// <summary>A missing or unusable stored value leaves the setting as it is.</summary>
        public virtual void LoadFromConfig(IObjectStorageReader reader)
        {
            var value = reader.TryReadParameter(Name, Value);
            if (ValidateValue(value))
                Value = value;
        }

        protected virtual SettingControlOptions CreateDefaultSettingControlOptions() => new SettingControlOptions(null);

        /// <summary>A read-only setting's value is not to be changed by its editors.</summary>
        public bool ReadOnly { get; set; }

        public override string ToString() => $"{Name}={Value}";
    }

    public class BooleanSetting : BaseSetting<bool>, IRestrictedSetting<bool>
    {
        public BooleanSetting(string name, string displayName, bool def)
            : base(name, displayName, null, false, def)
        {
        }

        public BooleanSetting(ISettingValueStorage<bool> storage, string name, string displayName, SettingCategory category, bool advanced, bool def = false)
            : base(storage, name, displayName, category, advanced, def)
        {
        }

        public BooleanSetting(SettingMetadata<bool> metadata)
            : base(metadata)
        {
        }

        public override bool ValidateValue(bool value) => true;

        public IReadOnlyList<bool> AllowedValues { get; } = new[] { false, true };
    }

    /// <summary>A setting whose value must lie between a minimum and a maximum.</summary>
    public abstract class IntervalSetting<T> : BaseSetting<T>, IIntervalSetting<T> where T : IComparable<T>
    {
        protected IntervalSetting(ISettingValueStorage<T> storage, string name, string displayName, SettingCategory category, bool advanced,
            string format, T minimum, T maximum, T step, T def, bool requireRestart)
            : base(storage, name, displayName, category, advanced, def, requireRestart)
        {
            FormatString = format;
            Minimum = minimum;
            Maximum = maximum;
            Step = step;
        }

        protected IntervalSetting(IntervalSettingMetadata<T> metadata)
            : base(metadata)
        {
            Minimum = metadata.MinimumValue;
            Maximum = metadata.MaximumValue;
            Step = metadata.Step;
        }

        public T Minimum { get; }

        public T Maximum { get; }

        public T Step { get; }

        public override bool ValidateValue(T value) => value.CompareTo(Minimum) >= 0 && value.CompareTo(Maximum) <= 0;
    }

    public class IntegerSetting : IntervalSetting<int>
    {
        public IntegerSetting(string name, string displayName, SettingCategory category, bool advanced, string format, int minimum, int maximum, int def,
            bool requireRestart = false)
            : base(null, name, displayName, category, advanced, format, minimum, maximum, 1, def, requireRestart)
        {
        }

        public IntegerSetting(string name, string displayName, SettingCategory category, string format, int minimum, int maximum, int def,
            bool requireRestart = false)
            : this(name, displayName, category, false, format, minimum, maximum, def, requireRestart)
        {
        }

        public IntegerSetting(string name, string displayName, string format, int minimum, int maximum, int def, bool requireRestart = false)
            : this(name, displayName, null, false, format, minimum, maximum, def, requireRestart)
        {
        }

        public IntegerSetting(ISettingValueStorage<int> storage, string name, string displayName, SettingCategory category, bool advanced, string format,
            int minimum, int maximum, int def)
            : base(storage, name, displayName, category, advanced, format, minimum, maximum, 1, def, false)
        {
        }

        public IntegerSetting(ISettingValueStorage<int> storage, string name, string displayName, SettingCategory category, bool advanced, string format,
            int minimum, int maximum, int step, int def)
            : base(storage, name, displayName, category, advanced, format, minimum, maximum, step, def, false)
        {
        }

        public IntegerSetting(IntervalSettingMetadata<int> metadata)
            : base(metadata)
        {
        }
    }

    public class DoubleSetting : IntervalSetting<double>
    {
        public DoubleSetting(string name, string displayName, SettingCategory category, double minimum, double maximum, double step, double def)
            : base(null, name, displayName, category, false, null, minimum, maximum, step, def, false)
        {
        }

        public DoubleSetting(ISettingValueStorage<double> storage, string name, string displayName, SettingCategory category, bool advanced, string format,
            double minimum, double maximum, double step, double def)
            : base(storage, name, displayName, category, advanced, format, minimum, maximum, step, def, false)
        {
        }

        public DoubleSetting(IntervalSettingMetadata<double> metadata)
            : base(metadata)
        {
        }
    }

    public class FloatSetting : IntervalSetting<float>
    {
        public FloatSetting(ISettingValueStorage<float> storage, string name, string displayName, SettingCategory category, bool advanced, string format,
            float minimum, float maximum, float step, float def)
            : base(storage, name, displayName, category, advanced, format, minimum, maximum, step, def, false)
        {
        }
    }

    public class TimeSpanSetting : IntervalSetting<TimeSpan>
    {
        public TimeSpanSetting(string name, string displayName, SettingCategory category, bool advanced, string format, TimeSpan minimum, TimeSpan maximum,
            TimeSpan def)
            : base(null, name, displayName, category, advanced, format, minimum, maximum, TimeSpan.Zero, def, false)
        {
        }

        public TimeSpanSetting(IntervalSettingMetadata<TimeSpan> metadata)
            : base(metadata)
        {
        }
    }

    /// <summary>A setting whose value is one of the enum's members.</summary>
    public class EnumSetting<T> : BaseSetting<T>, IRestrictedSetting<T> where T : struct
    {
        public EnumSetting(string name, string displayName, T def)
            : base(name, displayName, null, false, def)
        {
        }

        public EnumSetting(ISettingValueStorage<T> storage, string name, string displayName, SettingCategory category, bool advanced, T def)
            : base(storage, name, displayName, category, advanced, def)
        {
        }

        public EnumSetting(SettingMetadata<T> metadata)
            : base(metadata)
        {
        }

        public IReadOnlyList<T> AllowedValues { get; } = Enum.GetValues(typeof(T)).Cast<T>().ToList();

        public override bool ValidateValue(T value) => Enum.IsDefined(typeof(T), value);
    }

    /// <summary>How a setting is shown in a setup form: the provider of its control, or none.</summary>
    public sealed class SettingControlOptions
    {
        public SettingControlOptions(ISettingControlProvider provider)
        {
            Provider = provider;
        }

        public ISettingControlProvider Provider { get; }
    }

    public interface INamedParameter
    {
        string Name { get; }
    }

    public interface ISettingControlProvider
    {
        Dalledor.Setup.Controls.BaseSettingControl CreateSettingControl(INamedParameter parameter, SettingControlOptions options);
    }
}

namespace Dalledor.Setup.Settings
{
    /// <summary>Settings by namespace and name.</summary>
    public sealed class SettingRepository
    {
        private readonly Dictionary<string, Dictionary<string, IGeneralSetting>> _settings =
            new Dictionary<string, Dictionary<string, IGeneralSetting>>(StringComparer.Ordinal);

        /// <exception cref="KeyNotFoundException">No setting of that name in that namespace.</exception>
        public object this[string nameSpace, string name] => _settings[nameSpace][name];

        public IEnumerable<string> NameSpaces => _settings.Keys;

        public IEnumerable<IGeneralSetting> GetParameters(string nameSpace) =>
            _settings.TryGetValue(nameSpace, out var settings) ? settings.Values : Enumerable.Empty<IGeneralSetting>();

        /// <summary>Registers the setting under its name; a setting of the same name is replaced.</summary>
        public void RegisterParameter(string nameSpace, IGeneralSetting setting)
        {
            if (setting == null)
                throw new ArgumentNullException(nameof(setting));
            if (!_settings.TryGetValue(nameSpace, out var settings))
                _settings.Add(nameSpace, settings = new Dictionary<string, IGeneralSetting>(StringComparer.Ordinal));
            settings[setting.Name] = setting;
        }

        public void UnregisterParameter(string nameSpace, IGeneralSetting setting)
        {
            if (setting != null && _settings.TryGetValue(nameSpace, out var settings)
                && settings.TryGetValue(setting.Name, out var registered) && ReferenceEquals(registered, setting))
                settings.Remove(setting.Name);
        }

        public void UnregisterParameters(string nameSpace) => _settings.Remove(nameSpace);
    }

    public static class GeneralSettingExtensions
    {
        public static object GetValue(this IGeneralSetting setting) => setting.ValueObject;

        public static void SetValue(this IGeneralSetting setting, object value) => setting.ValueObject = value;
    }
}

namespace Dalledor.Setup.Settings
{
    /// <summary>Marks a property that a setting is made of; the attribute makes the setting.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public abstract class SettingAttribute : Attribute
    {
        public abstract IGeneralSetting CreateSetting(object instance, System.Reflection.PropertyInfo property);
    }
}
