using System;
using System.Collections.Generic;

namespace Gardalor
{
    /// <summary>
    /// Интерфейс для классов анализа видео на клиент-части
    /// </summary>
    public interface IPluginClientToolSet
    {
        /// <summary>
        /// Может ли данный аналитик, инициализированный в клиентской части, иметь доступ к редактированию аналитиков
        /// </summary>
        bool CanAccessEditingAnalystPluginsInClient { get; }

        /// <summary>
        /// Интерфейс получения данных конфигурационного файла
        /// </summary>
        IPluginsConfigReader ConfigReader { get; }

        /// <summary>
        /// Reader for archive events, available to client-side analysts.
        /// </summary>
        Archiving.IArchiveEventsReader ArchiveEventsReader { get; }

        RealTimeFrameProviding.IToStringConverter ToStringConverter { get; }
        
        /// <summary>
        /// Image resizing service from the host.
        /// </summary>
        Services.IImageResizer ImageResizer { get; }

        /// <summary>
        /// Отправляет команду аналитику на указанных каналах
        /// </summary>
        /// <param name="pluginId">Id плагина-аналитика</param>
        /// <param name="channelsId">Список идентификаторов каналов или NULL (означает все)</param>
        /// <param name="cmdObj">Объект-сообщение</param>
        /// <returns>Результаты по каналам</returns>
        Dictionary<Guid, object> SendChannelsCommand(Guid pluginId, List<Guid> channelsId, object cmdObj);

        /// <summary>
        /// Задаёт обработчик событий для канала
        /// </summary>
        void SetEventsHandler(Guid subscrId, Guid channelId, EventsHandler eventsHandler);

        /// <summary>
        /// Контроллер взаимодействия с экранами клиента
        /// </summary>
        GUI.IGuiScreensInteractionController InteractionController { get; }
    }

    /// <summary>
    /// isAlarm is passed separately from the event so that handlers do not have to work it out
    /// themselves.
    /// </summary>
    public delegate void EventsHandler(Guid channelId, RealTimeFrameProviding.RawEvent rawEvent, Boolean isAlarm);
}
