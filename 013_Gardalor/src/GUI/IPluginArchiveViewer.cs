using System;

namespace Gardalor.GUI
{
    /// <summary>
    /// Плагин, который показывает архивное видео на вкладке "Центр мониторинга".
    /// </summary>
    public interface IPluginArchiveViewer : IDisposable
    {
        /// <summary>
        /// Какой канал он показывает. Для связи с остальными элементами.
        /// </summary>
        Guid ChannelId { get; }

        /// <summary>
        /// Включение в плагине архивного режима плеера
        /// </summary>
        /// <param name="newChannelId">Камера, которую надо смотреть. Если не меняется, то тот же самый.</param>
        /// <param name="findTime">Время, на котором надо показать видео</param>
        void GoToChannel(Guid newChannelId, DateTime findTime);

        /// <summary>
        /// Плагин должен найти ближайший кадр ко времени <c>findTime</c> и, если он отображается, то он должен встать на этом кадре.
        /// </summary>
        /// <param name="findTime"></param>
        void FindFrameNearestToTime(DateTime findTime);

        /// <summary>
        /// При вызове данного метода, плагин должен показать на ранее выбранном канале событий тип <c>eventTypeId</c>,
        /// которое произошло <c>eventTime</c>.
        /// </summary>
        /// <param name="eventTypeId"></param>
        /// <param name="eventTime"></param>
        void VisualizeEvent(Guid eventTypeId, DateTime eventTime);

        /// <summary>True while the frame shown is the one of an event at this time (its drawing stays).</summary>
        bool IsNeedVisualizeEvent(DateTime eventTime);
    }
}
