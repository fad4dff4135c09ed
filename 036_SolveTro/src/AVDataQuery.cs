using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.Windows;

namespace SolveTro
{
    /// <summary>
    /// Every option is a string attribute, so the server gets the text as written (e.g. "true",
    /// "0"). A null property is left out of the XML by XmlSerializer.
    /// </summary>
    public class DataQueryChannelParams
    {
        /// <summary>
        /// Id запроса (клиент может произвести контроль того, что в процессе получения данных по уже удаленному запросу
        /// ему не идут данные).
        /// </summary>
        [XmlAttribute] public Guid QueryId { get; set; }

        /// <summary>
        /// id запрошенного канала. Получаем соответствующее значение из программы настройки
        /// </summary>
        [XmlAttribute] public Guid ChannelId { get; set; }

        /// <summary>
        /// Видеоархив (true), канал онлайн (false)
        /// </summary>
        [XmlAttribute] public bool IsArchive { get; set; }

        /// <summary>
        /// Направление воспроизведения архива false - назад, true - вперед. Параметр используется только для архива
        /// </summary>
        [XmlAttribute] public string isforward { get; set; }

        /// <summary>
        /// Скорость воспроизведения
        /// </summary>
        [XmlAttribute] public string speed { get; set; }

        /// <summary>
        /// Время запрашиваемого кадра.
        /// </summary>
        [XmlAttribute] public string starttime { get; set; }

        #region Позволяют сконфигурировать видеогалерею под себя

        //FPS
        [XmlAttribute] public string fps { get; set; }
        //Желаемое разрешение на выходе
        [XmlAttribute] public string resolutionx { get; set; }
        //Желаемое разрешение на выходе
        [XmlAttribute] public string resolutiony { get; set; }

        /// <summary>
        /// Запрос fullscreen видео
        /// </summary>
        [XmlAttribute] public string fullscreen { get; set; }

        /// <summary>
        /// Камера только один кадр.Необходимо для запроса одного кадра архива
        /// </summary>
        [XmlAttribute] public string oneframeonly { get; set; }

        /// <summary>
        /// Запрошен сырой h264 поток
        /// </summary>
        [XmlAttribute] public string rawh264 { get; set; }

        /// <summary>
        /// Тип потока 0 - Основной поток, 1 - Дополнительный поток
        /// </summary>
        [XmlAttribute] public string streamtype { get; set; }
        //Запрашивать звук
        [XmlAttribute] public string sound { get; set; }
        [XmlAttribute] public string soundformat { get; set; }

        #endregion
        /// <summary>
        /// Содержит информацию об абстрактном объекте - источнике данных
        /// </summary>
        [XmlAttribute] public string isinfochannel { get; set; }
    }

    /// <summary>
    /// Параметры запросов на сервер передаются с клиента (асинхронные SL-запросы)
    /// </summary>
    public class DataQueryParams
    {
        /// <summary>
        /// The list starts empty, so serializing a new object gives an empty array rather than a
        /// missing one. Assigning null through the setter undoes this.
        /// </summary>
        [XmlArray] // Информация об инициализирующих запросах
        public List<DataQueryChannelParams> QueryCameras
        {
            get { return _queryCameras; }
            set { _queryCameras = value; }
        }
        private List<DataQueryChannelParams> _queryCameras = new List<DataQueryChannelParams>();
    }
}
