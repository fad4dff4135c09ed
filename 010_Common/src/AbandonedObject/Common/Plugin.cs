/*
 * Exposes the abandoned-object common module to the host: the Id getter returns the GUID also set
 * on the class, Name appends ".Common" to a localized name, and Initialize registers the warning,
 * alert and delete event types as external events.
 */
using Gardalor;
using Gardalor.Analysis.AbandonedObjectDetector;
using System;
using System.Runtime.InteropServices;

namespace AbandonedObject.Common
{
    [Guid("AF3C58E2-68B4-4B7C-8C5A-F01B89B6DBCB")]
    public class Plugin : Gardalor.IPlugin
    {
        public Guid Id
        {
            get
            {
                // Each read parses the string anew, giving the same value as the Guid attribute
                // above.
                return new Guid("AF3C58E2-68B4-4B7C-8C5A-F01B89B6DBCB");
            }
        }

        public string Name
        {
            get
            {
                return Localization.Strings.Plugins.AbandonedObjectDetector.PluginName+".Common";
            }
        }

        public string Manufacturer
        {
            get
            {
                return "LtvGorizont SDK";
            }
        }

        public void Initialize(IPluginHost host)
        {
            host.RegisterExternalEvent(typeof(AbandonedObjectWarningEvent));
            host.RegisterExternalEvent(typeof(AbandonedObjectAlertEvent));
            host.RegisterExternalEvent(typeof(AbandonedObjectDeleteEvent));
        }
    }
}
