/*
 * Plugin entry point. It passes the host's logger, application info and localization manager to
 * shared static holders. It then registers the plate analyst type only when the recognition engine
 * is installed.
 */
using Gardalor;
using PlateRecognition.Common;
using System;

[System.Runtime.InteropServices.Guid("5E5767E8-F848-48FD-974C-C04E5CA187AA")]
class CalvaraPluginEntry : IPlugin
{
    public Guid Id
    {
        get
        {
            // Same value as the class's Guid attribute, so the host sees one identity either way.
            return new Guid("5E5767E8-F848-48FD-974C-C04E5CA187AA");
        }
    }
    public string Name
    {
        get
        {
            return Localization.Strings.AutoVPRSPlugin.Plugin.Name + ". " + Localization.Strings.AutoVPRSPlugin.Plugin.CalvaraPluginName + ".";
        }
    }

    public string Manufacturer
    {
        get
        {
            return "LtvGorizont";
        }
    }

    public void Initialize(IPluginHost host)
    {
        PlateRecognitionCommon.Logger = host.GetLogManager().GetLogger("AutoVPRS");
        PlateRecognitionCommon.AppInfo = host.GetAppInfo();
        PlateRecognition.Common.LocalizationManager.LocManager = host.GetLocalizationManager();
        if (EngineAvailability.IsEngineInstalled())
            host.RegisterAnalyst(typeof(PlateRecognitionAnalyst));
    }
}
