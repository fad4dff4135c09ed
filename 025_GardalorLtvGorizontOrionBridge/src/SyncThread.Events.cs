using System;
using Gardalor.IpDevices.Events;
using Gardalor.OrionCOMPacket;
using Gardalor.RealTimeFrameProviding;

namespace Gardalor.LtvGorizontOrionBridge
{
    // The other half of the sync thread: the events of the mapped cameras' channels, turned into the cameras' states
    // and into the events that Orion gets (connected or not, recording, motion alarms while Orion has the camera's
    // motion detector on).
    public partial class SyncThread
    {
        /// <summary>
        /// Runs on the invocation context when the channels' event queue has events: each event of a mapped camera
        /// updates its state (the first one of a camera makes it), and what changed goes to Orion.
        /// </summary>
        private void OnRealTimeChannelEvent(object state)
        {
            CoreEvent coreEvent;
            while ((coreEvent = _channelsEventQueue.Dequeue()) != null)
            {
                try
                {
                    OnChannelEvent(coreEvent);
                }
                catch (Exception ex)
                {
                    Trace.Exception(ex);
                }
            }
        }

        private void OnChannelEvent(CoreEvent coreEvent)
        {
            int index, cameraId;
            lock (Settings.Instance.LtvGorizontIds)
            {
                index = Settings.Instance.LtvGorizontIds.IndexOf(coreEvent.ChannelId);
                if (index == -1)
                    return;
                cameraId = Settings.Instance.OrionIds[index];
            }
            if (cameraId == -1)
                return;

            var datagram = new OrionDatagram(OrionOpcode.ClientEvent);
            lock (_orionCamerasStates)
            {
                OrionCameraState cameraState;
                bool isNew = !_orionCamerasStates.TryGetValue(index, out cameraState);
                if (isNew)
                    _orionCamerasStates[index] = cameraState = new OrionCameraState();

                bool connected = cameraState.IsConnected;
                bool recording = cameraState.IsRecording;
                if (coreEvent.ChannelState != null)
                {
                    connected = coreEvent.ChannelState.GetStreamState(Gardalor.IpDevices.ChannelStreamTypes.MainVideo) == StreamState.Active;
                    recording = coreEvent.ChannelState.ArchiveRec;
                }
                if (coreEvent.RawEvent is EstablishedPhysicalConnectionDeviceEvent)
                    connected = true;
                else if (coreEvent.RawEvent is ConnectionAbortedDeviceEvent || coreEvent.RawEvent is DisconnectingDeviceEvent
                         || coreEvent.RawEvent is NoDataConnectionDeviceEvent)
                    connected = false;

                if (isNew || connected != cameraState.IsConnected)
                {
                    cameraState.IsConnected = connected;
                    datagram.AddPacket(new OrionEventPacket(cameraId,
                        connected ? OrionCameraEvent.OnCameraConnected : OrionCameraEvent.OnCameraDisconnected, DateTime.Now));
                }
                if (recording != cameraState.IsRecording)
                {
                    cameraState.IsRecording = recording;
                    datagram.AddPacket(new OrionEventPacket(cameraId,
                        recording ? OrionCameraEvent.OnCameraRecordBegin : OrionCameraEvent.OnCameraRecordEnd, DateTime.Now));
                }
                bool? motion = coreEvent.RawEvent is MotionDetectedDeviceEvent ? true
                    : coreEvent.RawEvent is NoMotionDetectedDeviceEvent ? false : (bool?)null;
                if (motion != null && motion.Value != cameraState.IsMotionAlarm)
                {
                    cameraState.IsMotionAlarm = motion.Value;
                    if (cameraState.Settings.IsMDEnabled)
                        datagram.AddPacket(new OrionEventPacket(cameraId,
                            motion.Value ? OrionCameraEvent.OnMDetectorAlarmBegin : OrionCameraEvent.OnMDetectorAlarmEnd, DateTime.Now));
                }
            }
            if (datagram.Packets.Length != 0)
                _eventsQueue.Enqueue(new EventToOrion(datagram));
        }
    }
}
