/*
 * Plugin entry point that identifies itself by a fixed GUID and name. On Initialize it registers
 * the warning, alert and delete abandoned-object event types with the host as external events.
 */
using Gardalor;
using Gardalor.Analysis.AbandonedObjectDetector;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The attribute GUID and the value returned by PluginId are the same literal, so change both
/// together.
/// </summary>
[Guid("AF3C58E2-68B4-4B7C-8C5A-F01B89B6DBCB")]
public class AbandonedObjectPlugin : IPlugin
{

    public Guid PluginId
    {
        get { return new Guid("AF3C58E2-68B4-4B7C-8C5A-F01B89B6DBCB"); }   //по этому guid-у клиенты ЦУП, распознают к какому классу относится подгружаемая библиотека
    }

    public string Name
    {
        get { return Localization.Strings.Plugins.AbandonedObjectDetector.PluginName + ".Common"; } //наименование плагина
    }

    public string SdkName
    {
        get { return "LtvGorizont SDK"; }
    }

    public void Initialize(IPluginHost host)
    {
        host.RegisterExternalEvent(typeof(AbandonedObjectWarningEvent));
        host.RegisterExternalEvent(typeof(AbandonedObjectAlertEvent));
        host.RegisterExternalEvent(typeof(AbandonedObjectDeleteEvent));
    }
}
