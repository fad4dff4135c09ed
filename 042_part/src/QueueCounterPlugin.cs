/*
 * Entry point that the host loads: Initialize must run first so that logging is set up before the
 * analyst type is registered for the host to create per channel.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Analysis;
using Localization;
using Strings = Localization.Strings;
using QueueCounter.Common;
using QueueCounter.Common.Events;

/// Plugin, which uses neural network for counting number of people in queue.
[Guid("0D4F85D2-1859-490C-9644-66BAFCCB814C")]
internal class QueueCounterPlugin : IPlugin
{
    public Guid Id
    {
        get { return new Guid("0D4F85D2-1859-490C-9644-66BAFCCB814C"); }
    }

    public string Name
    {
        get { return Strings.Plugins.CrowdCounter.CrowdCounterPluginName; }
    }

    public string Manufacturer
    {
        get => "LtvGorizont";
    }

    public void Initialize(IPluginHost host)
    {
        LogProvider.Initialize(host);
        // The host builds the analyst from this type.
        host.RegisterAnalyst(typeof(QueueCounterAnalyst));
    }
}
