using System;
using System.Threading;
using Gardalor;
using Gardalor.IpDevices.Commands;
using Gardalor.IpDevices.PTZ;
using Gardalor.RealTimeFrameProviding;

/// <summary>The trace of the PTZ and export requests.</summary>
internal static class PtzCommandValidator
{
    private static readonly IMcLogger PtzLog = Logger.CreateLogger("Ptz");

    /// <summary>Logs the command that a PTZ request asks for.</summary>
    public static void Validate(string commandName)
    {
        PtzLog.LogInfo("PTZ command " + commandName);
    }

    public static void Trace(string requestName)
    {
        PtzLog.LogInfo("Request " + requestName);
    }
}

/// <summary>Whether the camera's PTZ capabilities allow a command.</summary>
internal static class PtzCapabilityChecker
{
    public static bool IsSupported(PtzCommand command, PtzCapabilities capabilities)
    {
        if (command is StartMovePtzCommand)
            return capabilities.SupportedContiniousMoveDirections != PanTiltDirection.None;
        if (command is MovePtzCommand)
            return capabilities.SupportedStepMoveDirections != PanTiltDirection.None;
        if (command is MoveToPtzCommand)
            return capabilities.MoveToSupports;
        if (command is ShowRectPtzCommand)
            return capabilities.AreaZoomSupports;
        if (command is ZoomPtzCommand)
            return capabilities.ZoomSupports;
        if (command is StartZoomPtzCommand)
            return capabilities.ContiniousZoomSupports;
        if (command is StartChangeFocusPtzCommand)
            return capabilities.ContiniousFocusSupports;
        if (command is SetAutoFoucsPtzCommand)
            return capabilities.AutoFocusSupports;
        if (command is GoHomePtzCommand)
            return capabilities.HomePositionSupports;
        return true;
    }
}

/// <summary>Timeouts measured with Environment.TickCount.</summary>
internal static class TickTimeoutChecker
{
    /// <summary>True when more than timeoutMs passed since startTick.</summary>
    public static bool IsTimeOut(ref int startTick, double timeoutMs)
    {
        return unchecked(Environment.TickCount - startTick) > timeoutMs;
    }
}

// PtzProcessor names this namespace; what it took from it (the channel's event queue) now stands in Gardalor.RealTimeFrameProviding.
namespace Gardalor.DataModel
{
}

/// <summary>Runs an action once, a while after Start, unless it is disposed first (the stop of a continuous PTZ move).</summary>
internal class StopPtzTimer : IDisposable
{
    private readonly string _name;
    private readonly Action _action;
    private Timer _timer;

    public StopPtzTimer(string name, Action action)
    {
        _name = name;
        _action = action;
    }

    public void Start(int dueTimeMs)
    {
        _timer = new Timer(_ => Fire(), null, dueTimeMs, Timeout.Infinite);
    }

    private void Fire()
    {
        try
        {
            _action();
        }
        catch (Exception e)
        {
            Logger.LogException(e, _name);
        }
    }

    public void Dispose()
    {
        if (_timer != null)
            _timer.Dispose();
    }
}
