/*
 * Registers the tampering analyst with the host, together with the three event types it raises.
 * Initialize stores the host logger in the static Logger, which TamperingAnalyst.Process uses when
 * a frame fails.
 */
using Gardalor;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using Plugins = Localization.Strings.Plugins;
using System;
using System.Runtime.InteropServices;
using Localization;

[Guid("9f59de23-32ab-4e39-a540-1b14d22cea59")]
public class TamperingPlugin : IPlugin
{
    /// <summary>
    /// Returns the same value as the class's Guid attribute.
    /// </summary>
    public Guid Id => new Guid("9f59de23-32ab-4e39-a540-1b14d22cea59");

    public string Name => Plugins.Tampering.TamperingPluginName;

    public string Manufacturer => "LtvGorizont";

    private static IMcLogMgr _logger;

    internal static IMcLogMgr Logger
    {
        get => _logger;
        private set => _logger = value;
    }

    public void Initialize(IPluginHost host)
    {
        Logger = host.GetLogManager();
        host.RegisterExternalEvent(typeof(Tampering.Common.TamperingOnScreenEvent));
        host.RegisterExternalEvent(typeof(Tampering.Common.TamperingAlertEvent));
        host.RegisterExternalEvent(typeof(Tampering.Common.TamperingNoAlertEvent));
        host.RegisterAnalyst(typeof (TamperingAnalyst));
    }
}
