/*
 * Describes a plugin to its host through a fixed Guid that matches the class's Guid attribute, a
 * localized name and an SDK label; Initialize then registers the abandoned-object warning, alert
 * and delete event types with the host.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// This class is the plugin itself.
/// </summary>
[Guid("AF3C58E2-68B4-4B7C-8C5A-F01B89B6DBCB")]
public class AbandonedObjectDetectorPlugin : Gardalor.IPlugin
{
    // The unique Guid of the plugin.
    public System.Guid Id { get { return new System.Guid("AF3C58E2-68B4-4B7C-8C5A-F01B89B6DBCB"); } }

    public string Name
    {
        get 
        {
            // The localized plugin name gets a ".Common" suffix.
            return Localization.Strings.Plugins.AbandonedObjectDetector.PluginName + ".Common";
        }
    }

    public string SdkName { get { return "LtvGorizont SDK"; } }

    public void Initialize(Gardalor.IPluginHost host)
    {
        host.RegisterExternalEvent(typeof(Gardalor.Analysis.AbandonedObjectDetector.AbandonedObjectWarningEvent));
        host.RegisterExternalEvent(typeof(Gardalor.Analysis.AbandonedObjectDetector.AbandonedObjectAlertEvent));
        host.RegisterExternalEvent(typeof(Gardalor.Analysis.AbandonedObjectDetector.AbandonedObjectDeleteEvent));
    }
}
