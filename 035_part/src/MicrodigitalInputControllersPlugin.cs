using System;
using System.Runtime.InteropServices;
using Gardalor;

/// <summary>
/// Registers the Pelco-D keyboard finder with the host, which asks it for devices.
/// </summary>
[Guid("6E0C7D32-2F5B-4C8E-9D7A-3B1E5A4C2F10")]
public class MicrodigitalInputControllersPlugin : IPlugin
{
    public Guid Id
    {
        get { return new Guid("6E0C7D32-2F5B-4C8E-9D7A-3B1E5A4C2F10"); }
    }

    public string Name
    {
        get { return "Microdigital input controllers"; }
    }

    public string Manufacturer
    {
        get { return "LtvGorizont SDK"; }
    }

    public void Initialize(IPluginHost host)
    {
        var logManager = host.GetLogManager();
        logManager.CreateLogger(LogHub.LoggerName);
        LogHub.Logger = logManager.GetLogger(LogHub.LoggerName);
        host.RegisterInputControllerService(typeof(ControllerDeviceFinder));
    }
}
