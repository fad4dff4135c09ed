/*
 * Registers the smoke and fire analyst with the host. Initialize stores the log manager and the
 * application info in statics before registering SmokeFireAnalyst. SmokeDetector later reads
 * AppPath from that application info, so this must run before any analysis. Id returns the same
 * GUID as the class attribute.
 */
using System;
using System.Runtime.InteropServices;
using Gardalor;

[Guid("71CC342F-9243-4B68-B93C-B387A470AF57")]
public class SmokeFireDetectorPlugin : IPlugin
{
  internal static IMcLogMgr logManager;

  #region IPlugin Members

  public Guid Id { get { return new Guid("71CC342F-9243-4B68-B93C-B387A470AF57"); } }

  /// <summary>
  /// Наименование
  /// </summary>
  public string Name { get { return Localization.Strings.Plugins.SmokeFireDetector.PluginName + ". Server."; } }

  /// <summary>
  /// идентификатор типа сервера
  /// </summary>
  public string Manufacturer { get { return "LtvGorizont"; } }

  /// <summary>
  /// Инициализация плагина
  /// </summary>
  public void Initialize(IPluginHost host)
  {
    logManager = host.GetLogManager();
    SettingsUtils.appInfo = host.GetAppInfo();
    host.RegisterAnalyst(typeof(SmokeFireAnalyst));
  }

  #endregion
}
