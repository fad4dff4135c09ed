using System;
using Gardalor;
using Newtonsoft.Json;

namespace ConfigStorage.Rest.Objects.System
{
    /// <summary>
    /// Возможности лицензии\емкости
    /// </summary>
    [Serializable]
    class RestLicParams
    {
        /// <summary>
        /// Null means the count was not given; zero means no capacity of that kind.
        /// </summary>
        public int? Channels; /// кол-во видеотрактов
        public int? SoundChannels; /// кол-во звуковых каналов
        public int? PtzChannels; /// кол-во PTZ-каналов
        public int? FaceRecognitionChannels; /// кол-во тарифов распознавания лиц
        /// <summary>
        /// Counted separately from PlateRecognLightChannels; both are plate recognition tariffs.
        /// </summary>
        public int? PlateRecognCompleteChannels;
        public int? PlateRecognLightChannels; /// кол-во тарифов распознавания номеров
        public int? PeopleCounterChannels; /// кол-во тарифов подсчёта посетителей
        public int? ReservedChannels; /// кол-во резервных тарифов
    }

    [Serializable]
    class RestServer
    {
        public Guid Id;
        public string Name;
        public string Hostname;
        public int? Port;

        public bool? IsReplicationServer; ///< режим работы сервера видеоданных (обычный или реплика)
        public bool? UseFastReservation; ///< использовать быстрый запрос видеопотока к реплике (минуя основной сервер)

        /// <summary>
        /// Comparing Used with Total for each field gives the spare capacity, e.g. Channels 16
        /// total and 10 used leave 6.
        /// </summary>
        public RestLicParams TotalLicParams; /// Сумма лицензионных параметров
        public RestLicParams UsedLicParams; /// Сумма лицензионных параметров используемых каналов
    }
}
