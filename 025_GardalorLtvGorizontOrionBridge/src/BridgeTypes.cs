using System;
using Gardalor.OrionCOMPacket;

namespace Gardalor.LtvGorizontOrionBridge
{
    /// <summary>What the sync thread is doing (shown by the tray icon).</summary>
    public enum SyncThreadStatus
    {
        GettingConfiguration,
        WaitingForSettings,
        ConnectingToOrion,
        Active,
        OrionIsDown,
        ConfigurationChanged,
        Shutdowning
    }

    /// <summary>Where Orion's "show monitor" commands show the camera.</summary>
    public enum MonitorsShowType
    {
        /// <summary>In a live window of the bridge.</summary>
        InOwnWindow,

        /// <summary>In the video client's alarm monitor (through the server).</summary>
        InAlarmMonitor
    }

    /// <summary>How the bridge places its live windows.</summary>
    public enum MonitorsLocationSetting
    {
        /// <summary>Side by side, row after row, then cascading.</summary>
        Tiling,

        /// <summary>The first in the middle of the screen, the next ones each a step down and right.</summary>
        Stacking
    }

    /// <summary>An item of the sync thread's queue.</summary>
    public abstract class InternalEvent
    {
    }

    /// <summary>A datagram that came from Orion.</summary>
    public class EventFromOrion : InternalEvent
    {
        public EventFromOrion(OrionDatagram datagram)
        {
            Datagram = datagram;
        }

        public OrionDatagram Datagram { get; private set; }
    }

    /// <summary>A datagram to send to Orion once it has asked who the bridge is.</summary>
    public class EventToOrion : InternalEvent
    {
        public EventToOrion(OrionDatagram datagram)
        {
            Datagram = datagram;
        }

        public OrionDatagram Datagram { get; private set; }
    }

    /// <summary>What the bridge knows of a mapped camera: connected or not, recording, its motion detector.</summary>
    public class OrionCameraState
    {
        public OrionCameraState()
        {
            Settings = new OrionCameraSettings();
        }

        public bool IsConnected { get; set; }

        public bool IsRecording { get; set; }

        public bool IsMotionAlarm { get; set; }

        public OrionCameraSettings Settings { get; private set; }
    }

    /// <summary>What Orion set for a camera.</summary>
    public class OrionCameraSettings
    {
        /// <summary>Motion alarms of the camera go to Orion (Orion turns it on and off).</summary>
        public bool IsMDEnabled { get; set; }
    }

    public delegate void CallbackDelegate();

    /// <summary>The bridge's log ("LtvGorizontOrionBridge").</summary>
    public static class Trace
    {
        private static IMcLogger Log
        {
            get { return Logger.CreateLogger("LtvGorizontOrionBridge"); }
        }

        public static void Message(string message)
        {
            Log.LogInfo(message);
        }

        public static void Exception(Exception exception)
        {
            Log.LogException(exception, string.Empty);
        }

        public static void Exception(Exception exception, string message)
        {
            Log.LogException(exception, message);
        }
    }
}
