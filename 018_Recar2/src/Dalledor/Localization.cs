using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

// Localized strings of the Dalledor base library (missing from the repository), written from their callers in the
// Recar2 engine. String ids are "<scope>.<name>"; a locale gives the text loaded for an id, else the caller's fallback,
// else the id itself. The engine's assemblies carry no string tables in this repository, so ids are what is shown.
namespace Dalledor.Localization
{
    public interface ILocale
    {
        string Name { get; }

        CultureInfo Culture { get; }

        string GetString(string id, string fallback = null);
    }

    /// <summary>A text that is looked up for a locale when it is shown.</summary>
    public interface IStringSource
    {
        string GetValueForLocale(ILocale locale);

        /// <summary>The value in the current locale.</summary>
        string Value { get; }
    }

    public sealed class Locale : ILocale
    {
        private static ILocale _current;

        private readonly ConcurrentDictionary<string, string> _strings = new ConcurrentDictionary<string, string>();

        public Locale(CultureInfo culture)
        {
            Culture = culture;
        }

        public static ILocale Current
        {
            get => _current ?? (_current = new Locale(CultureInfo.CurrentUICulture));
            set => _current = value;
        }

        public string Name => Culture.Name;

        public CultureInfo Culture { get; }

        public void Add(string id, string text) => _strings[id] = text;

        public string GetString(string id, string fallback = null) =>
            id != null && _strings.TryGetValue(id, out var text) ? text : fallback ?? id;
    }

    public static class Locales
    {
        private static readonly ConcurrentDictionary<Assembly, bool> Loaded = new ConcurrentDictionary<Assembly, bool>();

        /// <summary>The locales that string tables were loaded for; none while no assembly carries tables.</summary>
        public static IReadOnlyList<ILocale> Known { get; } = new List<ILocale>();

        /// <summary>Registers the assembly's string tables once; an assembly without tables adds no strings.</summary>
        public static void LoadFromAssembly(Assembly assembly)
        {
            Loaded.TryAdd(assembly, true);
        }
    }

    /// <summary>The common prefix of a group of string ids.</summary>
    public sealed class LocalizationScope
    {
        public LocalizationScope(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public static string operator +(LocalizationScope scope, string id) => scope.Name + "." + id;

        public override string ToString() => Name;
    }

    public sealed class LocalizedString : IStringSource
    {
        public LocalizedString(string id, string fallback = null)
        {
            Id = id;
            Fallback = fallback;
        }

        public string Id { get; }

        public string Fallback { get; }

        public string GetValueForLocale(ILocale locale) => (locale ?? Locale.Current).GetString(Id, Fallback);

        public string Value => GetValueForLocale(null);

        public override string ToString() => GetValueForLocale(null);
    }

    public sealed class ConstantString : IStringSource
    {
        public ConstantString(string value)
        {
            Value = value;
        }

        public string Value { get; }

        public string GetValueForLocale(ILocale locale) => Value;

        public override string ToString() => Value;
    }
}

namespace Dalledor.Localization
{
    public static class EnumLocalizationExtensions
    {
        /// <summary>The localized name of an enum member: the string id "&lt;enum type&gt;.&lt;member&gt;".</summary>
        public static IStringSource GetDisplayName<T>(this T value) where T : struct =>
            new LocalizedString(typeof(T).FullName + "." + value);
    }
}
