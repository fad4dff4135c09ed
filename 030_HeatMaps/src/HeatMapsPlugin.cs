using System;
using System.Runtime.InteropServices;
using Gardalor;
using Strings = Localization.Strings;

/// <summary>
/// Registers the heat maps with the host: so far the plans' field-of-view picture provider (the analyst, its live
/// visualiser and the report join as they come into the build), and keeps the host for the plug-in (PluginContext).
/// </summary>
[Guid("EDF48EE0-78B0-45C0-93A0-98E739996124")]
public class HeatMapsPlugin : IPlugin
{
    public Guid Id
    {
        // The analyst's id, to which the report attaches (ReportAttachToPlugin).
        get { return new Guid("EDF48EE0-78B0-45C0-93A0-98E739996124"); }
    }

    public string Name
    {
        get { return Strings.Plugins.HeatMaps.HeatMapOnScreenMessage; }
    }

    public string Manufacturer
    {
        get { return "LtvGorizont SDK"; }
    }

    public void Initialize(IPluginHost host)
    {
        PluginContext.Host = host;
        PluginContext.AppInfo = host.GetAppInfo();
        host.RegisterCameraFieldOfViewPictureProvider(typeof(HeatMapFieldOfViewPictureProvider));
    }
}
