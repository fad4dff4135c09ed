/*
 * Registers the people-counting analyst, its settings client, a real-time visualizer and four
 * external event types with the plugin host, then passes the host to the client setup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Gardalor;
using Gardalor.Analysis.TrackerNS;

/// <summary>
/// The attribute GUID and Id return the same literal, so change both together.
/// </summary>
[Guid("3b4aacde-6843-37ab-9414-f7af8add3891")]
public class TrackerCountingPlugin : IPlugin {
    public Guid Id => new Guid("3b4aacde-6843-37ab-9414-f7af8add3891");
    public string Name => Localization.Strings.Tracker.Plugins.PCCountingPluginName;
    public string Manufacturer => "Example Vendor Co.";

    public void Initialize(IPluginHost h) {
        h.RegisterAnalyst(typeof(PeopleCountingPlugin));
        h.RegisterAnalystClient(typeof(PeopleCountingSettingsPlugin));

        // The visualizer is tied to the analyst through the analyst type's GUID in this list.
        h.RegisterRTVisualizer(typeof(PeopleCountingVisualizer), new List<Guid> { typeof(PeopleCountingPlugin).GUID });
        h.RegisterExternalEvent(typeof(PcSelectionResultEvent));
        h.RegisterExternalEvent(typeof(PeopleCountingEvent));
        h.RegisterExternalEvent(typeof(PeopleCountingEventRealTimeEvent));
        h.RegisterExternalEvent(typeof(TrackResolveExEvent));

        // The client setup runs last, after every registration above has been made on the same
        // host.
        PeopleCountingClientSetup.Initialize(h);
    }
}
