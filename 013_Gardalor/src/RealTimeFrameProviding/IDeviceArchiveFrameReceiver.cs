using System;

namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Интерфейс тип устройства.
    /// </summary>
    public interface IDeviceArchiveFrameReceiver
    {
        /// <summary>
        /// Событие поступления архивного кадра с устройства.
        /// </summary>
        event NewRawFrameEventHandler NewRawArchiveFrame;

        /// <summary>
        /// Событие поступления нового события на специальный канал с камеры.
        /// </summary>
        event NewRawEventHandler NewEvent;

        /// <summary>
        /// The returned handle lets the caller abort the request; the result arrives through the
        /// callback.
        /// </summary>
        IAsyncGetFragmentsResult BeginGetFragments(DateTime startTime, DateTime endTime, AsyncGetFragmentsResult resultCallback);
        bool IsStreamActive(ChannelStreamTypes streamType);
        /// <summary>
        /// A null startTime or forward value leaves the choice to the implementation; speed scales
        /// playback.
        /// </summary>
        void StartStream(ChannelStreamTypes streamType, DateTime? startTime, bool? forward, double speed);
        void StopStream(ChannelStreamTypes streamType);
        /// <summary>
        /// Освободить ресурсы.
        /// </summary>
        void Release();
    }
}
