/*
 * Registers the abandoned-object detector type with the plugin host, and reports an Id equal to
 * the class's Guid attribute.
 */
using Gardalor;
using System;
using System.Runtime.InteropServices;

[Guid("FE9E559D-B9A8-496E-AA15-86715C864B11")]
public class AbandonedObjectPlugin : IPlugin
{
    #region IPlugin Members
    public Guid Id => new Guid("FE9E559D-B9A8-496E-AA15-86715C864B11");
    public string Name => "AbandonedObject.Server";
    public string Manufacturer => "MelneDor";
    public void Initialize(IPluginHost host)
    {
        host.RegisterAnalyst(typeof(AbandonedObjectDetector));
    }
    #endregion
}
