/*
 * A plugin whose Initialize call registers the AutoZoomEvent type with the host as an external
 * event.
 */
using System;
using Gardalor;

namespace AutoZoom
{
    [System.Runtime.InteropServices.Guid("a82d87c3-7cf2-421d-aa70-4a6583d1e0c6")]
    internal class AutoZoomPlugin : IPlugin
    {
        public Guid Id
        {
            // This literal matches the class's Guid attribute, so both identifiers stay equal.
            get { return new Guid("a82d87c3-7cf2-421d-aa70-4a6583d1e0c6"); }
        }

        public string Name
        {
            get
            {
                return global::Localization.Strings.Plugins.AutoZoom.AutoZoomPluginName;
            }
        }

        public string Manufacturer
        {
            get { return "LtvGorizont"; }
        }

        public void Initialize(IPluginHost host)
        {
            // This registers the type only; no event instance is created here.
            host.RegisterExternalEvent(typeof(AutoZoomEvent));
        }
    }
}
