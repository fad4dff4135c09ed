/*
 * Entry point the host loads: it initializes the shared logger with the host, then registers the
 * hard hat analyst type so the host can create analysts from it.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;
using HardHatDetection.Common;

namespace HardHatDetection.Server
{
    [GuidAttribute("CC375333-EA7B-4A88-BE2D-DF0BF76152DF")]
    internal sealed class HardHatDetectionPlugin : IPlugin
    {
        public Guid   Id   => new Guid("CC375333-EA7B-4A88-BE2D-DF0BF76152DF");
        public string Name => "HardHatDetection.Server";
        public string Manufacturer => "Example Vendor, LLC";

        public void Initialize(IPluginHost host)
        {
            AppLogger.Initialize(host);
            host.RegisterAnalyst(typeof(HardHatDetectionAnalyst));
        }
    }
}
