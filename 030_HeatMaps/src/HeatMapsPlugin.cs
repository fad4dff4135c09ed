using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gardalor;
using Strings = Localization.Strings;

/// <summary>
/// Registers the heat maps with the host: the analyst (with its settings window), its events, its live visualiser and
/// the plans' field-of-view picture provider, and keeps the host for the plug-in (PluginContext).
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
        host.RegisterAnalyst(typeof(HeatMapPlugin));
        host.RegisterExternalEvent(typeof(HeatMaps.HeatMapShowOnScreenEvent));
        host.RegisterExternalEvent(typeof(HeatMaps.Logic.HeatMapDbDumpEvent));
        host.RegisterRTVisualizer(typeof(HeatMapVisualizer), new List<Guid> { typeof(HeatMapPlugin).GUID });
        host.RegisterCameraFieldOfViewPictureProvider(typeof(HeatMapFieldOfViewPictureProvider));
    }
}
