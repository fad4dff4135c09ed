/*
 * Handles configuration-change events for the server and video analytics. The plain handler logs
 * system info and shuts down the sending source only when the sender is a LockObject. The critical
 * handler acts only while isLicenseDirty is set, and then runs RunWatchdogOne on a separate
 * thread. The remaining methods each call ChannelRegistry2.RestartAnalysers inside a try/catch
 * that logs any exception instead of rethrowing it, and write a start message only in debug mode.
 */
using System;
using System.Threading;

public partial class ServerHost : IServerLifecycle, IChannelHost, AnalyserBase, IErrorReporter
{
    #region обработка событий конфигурации видеаналитики/сервера

    private void ServerEvents_ConfigOnServerChanged(object sender, EventArgs e)
    {
        LogSystemInfo();
        // The as-cast yields null for a null sender or any other type, so such events only log
        // system info and return here.
        LockObject lockObject = sender as LockObject;
        if (lockObject == null)
            return;
        ShutdownSource(lockObject);
    }

    // Обработчик изменения конфигурации.
    private void ConfigOnServerChangedCritical(object sender, EventArgs e)
    {
        // When isLicenseDirty is false the event is ignored and nothing is started.
        if (isLicenseDirty)
        {
            if (LicenseSettings.IsDebugMode)
                ErrorReporter.LogInfo(this, "ConfigOnServerChangedCritical() Stopping gateway...");
            Thread th = new Thread(new ThreadStart(RunWatchdogOne));
            // As a background thread it will not keep the process alive at exit, and the handler
            // returns right after Start without waiting.
            th.IsBackground = true;
            th.Start();
        }
    }

    /// <summary>
    /// The catch keeps a failing restart from reaching the caller; the exception is only logged.
    /// </summary>
    private void ConfigOnServerChangedCriticalImpl()
    {
        try
        {
            if (LicenseSettings.IsDebugMode)
                ErrorReporter.LogInfo(this, "ConfigOnServerChangedCritical() OnCommonConfigChanged Start...");
            ChannelRegistry2.RestartAnalysers();
        }
        catch (Exception ex)
        {
            ErrorLog.LogException(ex, "ConfigOnServerChangedCritical()");
        }
    }

    private void RestartChannelAnalysers()
    {
        try
        {
            if (LicenseSettings.IsDebugMode)
                ErrorReporter.LogInfo(this, "RestartChannelAnalysers() Start...");
            ChannelRegistry2.RestartAnalysers();
        }
        catch (Exception ex)
        {
            ErrorLog.LogException(ex, "RestartChannelAnalysers()");
        }
    }

    private void ConfigOnServerChangedCriticalImpl2()
    {
        try
        {
            if (LicenseSettings.IsDebugMode)
                ErrorReporter.LogInfo(this, "ConfigOnServerChangedCritical() OnCommonConfigChanged Start...");
            ChannelRegistry2.RestartAnalysers();
        }
        catch (Exception ex)
        {
            ErrorLog.LogException(ex, "ConfigOnServerChangedCritical()");
        }
    }

    private void RestartChannelAnalysers2()
    {
        try
        {
            if (LicenseSettings.IsDebugMode)
                ErrorReporter.LogInfo(this, "RestartChannelAnalysers2() Start...");
            ChannelRegistry2.RestartAnalysers();
        }
        catch (Exception ex)
        {
            // Failures here are logged under the ConfigOnServerChangedCritical() label, not this
            // method's name.
            ErrorLog.LogException(ex, "ConfigOnServerChangedCritical()");
        }
    }

    private void RestartChannelAnalysers3()
    {
        try
        {
            // The debug message names RestartChannelAnalysers(), while exceptions are logged as
            // RestartChannelAnalysers3().
            if (LicenseSettings.IsDebugMode)
                ErrorReporter.LogInfo(this, "RestartChannelAnalysers() Start...");
            ChannelRegistry2.RestartAnalysers();
        }
        catch (Exception ex)
        {
            ErrorLog.LogException(ex, "RestartChannelAnalysers3()");
        }
    }

    private void RestartChannelAnalysers4()
    {
        try
        {
            if (LicenseSettings.IsDebugMode)
                ErrorReporter.LogInfo(this, "RestartChannelAnalysers4() Start...");
            ChannelRegistry2.RestartAnalysers();
        }
        catch (Exception ex)
        {
            ErrorLog.LogException(ex, "RestartChannelAnalysers4()");
        }
    }

    #endregion
}
