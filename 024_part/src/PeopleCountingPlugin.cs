/// <summary>
/// Plugin entry point: when the host calls Initialize, it stores that host's services in
/// PluginHostContext, then registers PeopleCountingEvent as an external event type.
/// </summary>
[System.Runtime.InteropServices.GuidAttribute("81E5BD6E-9B1D-48EF-9A0E-AB1361B06245")]
internal sealed class PeopleCountingPlugin : Gardalor.IPlugin
{
    /// <summary>
    /// Same GUID as the class attribute above.
    /// </summary>
    public System.Guid Id { get { return new System.Guid("81E5BD6E-9B1D-48EF-9A0E-AB1361B06245"); } }
    public string Name { get { return "PeopleCounting3D.Common"; } }
    public string Manufacturer { get { return "Example Vendor Co."; } }

    public void Initialize(Gardalor.IPluginHost host)
    {
        PluginHostContext.Attach(host);
        host.RegisterExternalEvent(typeof(Gardalor.Analysis.TrackerNS.PeopleCountingEvent));
    }
}
