using System;
using System.Reflection;
using Gardalor;
using Localization;

/// <summary>
/// A plug-in type that the client offers to the user (a motion detector, an analyst or an
/// analyst's client part), with what its attributes say about its name and settings.
/// </summary>
public class PluginDefinition
{
    public PluginDefinition(Type pluginType)
    {
        PluginType = pluginType;
        PluginDescription = new PluginDescription(pluginType.GUID, GetName(pluginType));
        ShowProperties = pluginType.GetCustomAttribute<PluginHasSettingsAttribute>() != null;
        IsSettingsRequired = pluginType.GetCustomAttribute<PluginHasRequiredSettingsAttribute>() != null;
    }

    public Type PluginType { get; }

    public PluginDescription PluginDescription { get; }

    public string PluginName
    {
        get { return PluginDescription.Name; }
    }

    /// <summary>The plug-in's name, as the configurator's lists of changes show it.</summary>
    public string Title
    {
        get { return PluginDescription.Name; }
    }

    /// <summary>The plug-in has a settings dialog (<see cref="PluginHasSettingsAttribute"/>).</summary>
    public bool ShowProperties { get; }

    /// <summary>The plug-in cannot run unconfigured (<see cref="PluginHasRequiredSettingsAttribute"/>).</summary>
    public bool IsSettingsRequired { get; }

    /// <summary>
    /// The localized name where the type names a key, else its plain display name, else the type name.
    /// </summary>
    private static string GetName(Type pluginType)
    {
        var localized = pluginType.GetCustomAttribute<PluginGUILocalizedNameAttribute>();
        if (localized != null)
            return LocalizationManager.Instance.Translate(localized.GUINameKey);
        var plain = pluginType.GetCustomAttribute<PluginGUINameAttribute>();
        return plain != null ? plain.GUIName : pluginType.Name;
    }
}

/// <summary>The identity of a plug-in: its id (the type's Guid) and display name.</summary>
public class PluginDescription
{
    public PluginDescription(Guid guid, string name)
    {
        GUID = guid;
        Name = name;
    }

    public Guid GUID { get; }

    public string Name { get; }
}
