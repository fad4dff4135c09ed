using System;

namespace Gardalor.GUI
{
    /// <summary>
    /// Интерфейс плагина, который может быть включен в UI для проигрывания RT видеопотока
    /// и сопутствующих событий.
    /// </summary>
    public interface IPluginRtViewer : IDisposable
    {
        /// <summary>
        /// Канал, который отображается данным плагином.
        /// </summary>
        Guid ChannelId { get; }

        /// <summary>
        /// Выбрать камеру, которую надо показать.
        /// </summary>
        /// <param name="channelId"></param>
        void GoToChannel(Guid channelId);

        /// <summary>Shows or hides what the viewer draws over the video (selected objects, zones).</summary>
        void ShowSelectedElements(bool show);
    }
}
