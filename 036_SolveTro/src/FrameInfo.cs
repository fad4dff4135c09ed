using System;
using System.Xml.Serialization;

namespace SolveTro
{
    /// <summary>
    /// Frame data plus two clocks: TimeStamp is recorder server time and Received is client UTC set
    /// when the object is built, so compare them only with care.
    /// </summary>
    public class FrameInfo
    {
        /// <summary>
        /// Процедура, возвращающая "истинность" утверждения: 
        /// Данный кадр можно использовать как независимый (начало данных для декодера).
        /// </summary>
        /// <returns>true - кадр независимый, false - нет</returns>
        public bool IsIndependantFrame()
        {
            // EndOfArchive is tested first, so the end marker counts as a start point whatever its
            // ContentType. Every JPEG stands alone. Contains is case-sensitive and throws if
            // ContentType was set to null.
            return EndOfArchive || ContentType == "image/jpeg" || ContentType.Contains("I-frame");
        }

        /// <summary>
        /// Данные кадра, которые передаются HTML-странице.
        /// </summary>
        public Byte[] Frame;
        /// <summary>
        /// Временная метка сервера записи для текущего кадра. 
        /// </summary>
        public DateTime TimeStamp;
        /// <summary>
        /// Момент получения кадра. 
        /// Значение в client time.
        /// </summary>
        public DateTime Received = DateTime.UtcNow;
        /// <summary>
        /// Информация о конце архива.
        /// </summary>
        public bool EndOfArchive = false;
        /// <summary>
        /// Тип кадра с точки зрения способа декодирования
        /// </summary>
        public string ContentType = "";
    }

    /// <summary>
    /// Inherits IsIndependantFrame. SoundFormat stays Unknown until the sender sets it.
    /// </summary>
    public class SoundFrameInfo : FrameInfo
    {
        /// <summary>
        /// Информация о формате звука.
        /// </summary>
        public AudioCodec SoundFormat = AudioCodec.Unknown;
    }

    /// <summary>
    /// Передача отдельной информации о каждом канале.
    /// </summary>
    public class QueryIdChannelConnector
    {
        /// <summary>
        /// Ties a frame source back to the query that opened it, so data for a query already
        /// removed can be recognised.
        /// </summary>
        public Guid QueryId; // initial query
        public Guid ChannelId; // source

        //настройки качества, известные в ходе использования библиотекой
        public int Width; // QueueCameras -> resolutionX
        public int height; // QueueCameras.resolutionY
        public int FPS; // fps

    }
}
