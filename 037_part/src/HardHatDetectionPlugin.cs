/*
 * Registers the hard-hat analyst client with the plugin host and ties a real-time visualiser to
 * it. Initialize first hands the host to Tools. The Guid passed with the visualiser equals the
 * Guid attribute on HardHatAnalystClient, which links the two.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gardalor;

[Guid("BEC05C55-2AEF-44FA-B46C-CB541949B1B2")]
public class HardHatDetectionPlugin : IPlugin
{
    public Guid Id
    {
        get { return new Guid("BEC05C55-2AEF-44FA-B46C-CB541949B1B2"); }
    }

    public string Name
    {
        get { return "HardHatDetection.Client"; }
    }

    public string Manufacturer
    {
        get { return "Example Vision Systems Ltd"; }
    }

    public void Initialize(IPluginHost host)
    {
        Tools.Initialize(host);
        host.RegisterAnalystClient(typeof(HardHatAnalystClient));

        var supportedGuidClientPlugList = new List<Guid>()
        {
            Guid.Parse("AC4507D5-3F91-43B2-BD43-7832E7A984AD"),
        };

        host.RegisterRTVisualizer(typeof(HardHatVisualiser), supportedGuidClientPlugList);
    }
}
