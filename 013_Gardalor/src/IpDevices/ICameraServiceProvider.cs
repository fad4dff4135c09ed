/*
 * Direct access to one device: capabilities come through the Begin/End async pair, streams start
 * and stop per ChannelStreamTypes value, frames and events arrive on NewRawFrame and NewEvent,
 * sound can be sent, and PTZ, digital output and device archive controllers are handed out.
 */
using System;
using Gardalor.Analysis;
using Gardalor.Events;
using Gardalor.Frames.Sound;
using Gardalor.IpDevices.PTZ;
using Gardalor.IpDevices.IO;
using Gardalor.IpDevices.Storage.Archive;

namespace Gardalor.IpDevices
{
    public delegate void NewRawFrameEventHandler(object sender, NewRawFrameEventArgs e);
    public delegate void NewRawEventHandler(object sender, NewEventEventArgs e);




    /// <summary>
    /// Интерфейс для работы с устройства напрямую - получение/передача потока, получения и выполнения PTZ-команд
    /// </summary>
    public interface ICameraServiceProvider
    {
        IAsyncResult BeginGetCapabilities(AsyncCallback callback, object state);
        /// <summary>
        /// EndGetCapabilities takes the IAsyncResult that BeginGetCapabilities returned, in the
        /// .NET Begin/End pattern.
        /// </summary>
        DeviceCapabilities EndGetCapabilities(IAsyncResult asyncResult);
        event NewRawFrameEventHandler NewRawFrame;
        event NewRawEventHandler NewEvent;
        
        bool IsStreamActive(ChannelStreamTypes streamType);

        void StartStream(ChannelStreamTypes channelStreamType);
        void StopStream(ChannelStreamTypes channelStreamType);

        void SendSound(RawSoundFrame frame);

        IPtzController GetPtzController();
        IDigitalOutputsController GetDigitalOutputsController();
        IDeviceArchiveController GetDeviceArchiveController();

        void Release();
    }
}
