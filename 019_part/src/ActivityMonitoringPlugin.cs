/*
 * Identifies the plugin to the host and, in Initialize, registers the ActivityMonitoringAnalyst
 * type with it.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;
using Localization;
using Strings = Localization.Strings;

/// <summary>
/// Предназначен для регистрации плагина в системе.
/// </summary>
[Guid("FD09EA4E-1C62-4DE4-A731-C4A88F1830EA")]
public class ActivityMonitoringPlugin : IPlugin
{
    public Guid Id
    {
        // Parses the same GUID text as the class's Guid attribute, so both identifiers stay equal;
        // editing one means editing the other.
        get { return new Guid("FD09EA4E-1C62-4DE4-A731-C4A88F1830EA"); }
    }

    public string Name
    {
        get { return Strings.Plugins.ActivityMonitoring.PluginName; }
    }

    public string Manufacturer
    {
        get { return "LtvGorizont SDK"; }
    }

    public void Initialize(IPluginHost host)
    {
        // Passes the analyst's type, not an instance.
        host.RegisterAnalyst(typeof(ActivityMonitoringAnalyst));
    }
}
