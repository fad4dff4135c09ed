using System;
using Dalledor.Imaging;
using Dalledor.Verify;
using Recar2.Algorithms;
using Recar2.Core;

namespace Recar2
{
    /// <summary>
    /// Обеспечивает доступ к данным на распознанный номер транспортного средства.
    /// </summary>
    public sealed class NumberRecognizedEventArgs : EventArgs
    {
        /// <summary>
        /// Получает уникальный идентификатор события распознавания.
        /// </summary>
        public long EventId { get; private set; }

        /// <summary>
        /// Получает ссылку на объект, инициировавший событие.
        /// </summary>
        public IVideoChannel Channel { get; private set; }

        /// <summary>
        /// Получает ссылку на информацию о распознавании.
        /// </summary>
        public ExtPlateNumber Number { get; private set; }

        /// <summary>
        /// Получает ссылку на экземпляр изображения, с которым работал алгоритм распознавания. Выдает <c>null</c>, когда изображение было обработано перед работой алгоритма.
        /// </summary>
        public IImageMatrix Matrix
        {
            // Returns null when there is no best frame or it carries no metadata. Otherwise the
            // metadata is cast to FrameMetadata, and any other metadata type throws
            // InvalidCastException.
            get { var bestFrame = Number.BestFrame; return ((bestFrame == null) || (bestFrame.Metadata == null) ? null : ((FrameMetadata) bestFrame.Metadata).DisplayMatrix); }
        }


        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="T:Recar2.NumberRecognizedEventArgs" />.
        /// </summary>
        /// <param name="eventId"> Уникальный идентификатор события распознавания. </param>
        /// <param name="channel"> Канал, с которого получен номер транспортного средства. </param>
        /// <param name="number"> Распознанный номер транспортного средства. </param>
        public NumberRecognizedEventArgs(long eventId, IVideoChannel channel, ExtPlateNumber number)
        {
            // The event id is not validated. Only the channel and the number are checked.
            Argument.IsNotNull(channel, "channel");
            Argument.IsNotNull(number, "number");

            Channel = channel;
            Number = number;
            EventId = eventId;
        }
    }
}
