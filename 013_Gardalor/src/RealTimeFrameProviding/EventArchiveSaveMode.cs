namespace Gardalor.RealTimeFrameProviding
{
    /// <summary>
    /// Режим сохранения события из канала устройства.
    /// </summary>
    public enum EventArchiveSaveMode
    {
        /// <summary>
        /// Не сохранять данное событие.
        /// </summary>
        None,
        /// <summary>
        /// Сохранять данное событие стандартным образом.
        /// <remarks>
        /// Для архивирования необходимо опеделить тип атрибута (наследника <see cref="EventDatabase"/>)
        /// и сам тип события.
        /// </remarks>
        /// </summary>
        Basic,
        /// <summary>
        /// Сохранять данное событие как есть без какой-либо обработки.
        /// Для архивирования необходимо определить свойство SaveMode и
        /// обработку ваших данных производить в ручном режиме.
        /// </summary>
        Special,
        /// <summary>
        /// Сохранять двумя способами.
        /// </summary>
        Both
    }
}
