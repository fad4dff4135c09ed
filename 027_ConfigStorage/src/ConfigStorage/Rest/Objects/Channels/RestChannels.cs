using System;
using System.Collections.Generic;
using Gardalor;
using Gardalor.Config;
using Gardalor.ClientServer.Rest.Objects.Channels;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ConfigStorage.Rest.Objects.Channels
{
    [Serializable]
    class RestExternalNetworkPortInfo
    {
        /// <summary>
        /// PortValue is used when IsExternallyDefined is set; DefaultPortValue is the device
        /// default shown alongside.
        /// </summary>
        public int DefaultPortValue;
        public int PortValue;
        public bool IsExternallyDefined;
    }

    [Serializable]
    class RestConnectionSettings // Config.CameraConnectSettings
    {
        // FIRST PAGE
        public Guid ModelId; ///< модель устройства, с которым соединяемся

        public string Hostname; ///< сетевое имя/адрес устройства/многоканального сервера, с которым соединяемся (если сетевое имя, то обязательно FQDN)
        public string Login; ///< логин, используемый при подключении к устройству, с которым соединяемся
        public string Password; ///< пароль к устройству

        // SECOND PAGE
        [JsonConverter(typeof(StringEnumConverter))]
        public VideoStreamFormats? MainVideoStreamFormat;

        public bool? AltVideoStreamEnabled;

        [JsonConverter(typeof(StringEnumConverter))]
        public VideoStreamFormats? AltVideoStreamFormat;

        public bool? SoundReceivingEnabled;
        public bool? PtzEnabled;
        public bool? Ipv6Enabled;
        public bool? MultiChannelServerEnabled;
        /// <summary>
        /// Only meaningful when MultiChannelServerEnabled is true; it picks the channel on that
        /// server.
        /// </summary>
        public int? MultiChannelServerChannelNum;
        public bool? IoProcessingEnabled;

        public bool? SoundTransmittingEnabled;
        /// <summary>
        /// One entry per port, matched with the model's DefaultExternalNetworkPorts list.
        /// </summary>
        public List<RestExternalNetworkPortInfo> ExternalNetworkPorts;

        /// <summary>
        /// Fields left null in an update are kept as they were.
        /// </summary>
        public int? SoundVolume;
        public string MainVideoAdditionalParams;
        public string AltVideoAdditionalParams;
        [JsonConverter(typeof(StringEnumConverter))]
        public RotationModes? MainStreamRotationMode;
        [JsonConverter(typeof(StringEnumConverter))]
        public RotationModes? AltStreamRotationMode;

        // THIRD PAGE
        public bool? DirectNetworkConnectionToCameraEnabled;

        /// <summary>
        /// Client-side decoding options; they do not change what the server records.
        /// </summary>
        public bool? GpuClientVideoDecodingEnabled;
        public bool? AlternativeVideoDecoderEnabled;
    }

    [Serializable]
    class RestArchiveSettings
    {
        /// настройки "ВИДЕОЗАПИСЬ"
        /// <summary>
        /// запрещена ли архивная запись
        /// </summary>
        public bool? ArchivingDisabled;

        /// <summary>
        /// включено управление архивной записью по тревогам
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ChannelArchiveModes? ArchivingMode;

        /// <summary>
        /// поток, который будем записывать
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public StreamTypes? ArchivingVideoStreamType;

        /// <summary>
        /// минимальная глубина архивной записи (в днях)
        /// </summary>
        public double? ArchivingMinDeepnessInDays;

        /// <summary>
        /// максимальнаЯ глубина архивной записи (в днях)
        /// </summary>
        public double? ArchivingMaxDeepnessInDays;

        /// <summary>
        /// Запрещена ли запись звукового потока
        /// </summary>
        public bool? ArchivingSoundDisabled;

        /// <summary>
        /// Пред-детект время записи
        /// </summary>
        public int? PreMotionDetectionRecSecs;

        /// <summary>
        /// После-детект время записи
        /// </summary>
        public int? PostMotionDetectionRecSecs;

        /// <summary>
        /// Снижение количества записываемых кадров
        /// </summary>
        public bool? LimitRecordFpsAndOnlyIndepFramesEnabled;

        /// <summary>
        /// количество записываемых кадров в секунду
        /// </summary>
        public int? LimitedRecordFps;

        /// <summary>
        /// разрешено ли использовать COPY ARCHIVE
        /// </summary>
        public bool? DeviceArchiveEnabled;

        /// <summary>
        /// Включить автоматическую синхронизацию архива камеры
        /// </summary>
        public bool? DeviceArchiveAutoSynchronizationEnabled;
    }

    /// <summary>
    /// A motion zone with the smallest object size given as a share of the frame.
    /// </summary>
    [Serializable]
    class RestMotionDetectorZone
    {
        public Guid Id;
        public string Name;

        /// <summary>
        /// размер в доле от размера кадра. значения actual в диапазоне [0,1]
        /// </summary>
        public float? MinObjWidth;
        /// <summary>
        /// Same range as MinObjWidth, e.g. 0.1 means a tenth of the frame height.
        /// </summary>
        public float? MinObjHeight;
    }

    [Serializable]
    class RestMotionDetectorSettings // Config.CameraAnalyzeSettings.MotionDetectorCreationDef
    {
        /// настройки "ДЕТЕКТОР ДВИЖЕНИЯ"
        /// <summary>
        /// встроенный детектор камеры
        /// </summary>
        public bool? BuildInCameraDetectorEnabled;

        /// <summary>
        /// генерировать события о начале/окончании события движения
        /// </summary>
        public bool? GenerationOfEventMotionStartAndEndEnabled;

        /// <summary>
        /// детектировать только по ключевым кадрам
        /// </summary>
        public bool? DetectOnlyIndependentFrames;

        /// <summary>
        /// разрешить использовать свою частоту кадров
        /// </summary>
        public bool? CustomFpsEnabled;

        /// <summary>
        /// значение своей частоты кадров
        /// </summary>
        public int? CustomFpsValue;

        /// <summary>
        /// зоны
        /// </summary>
        public List<RestMotionDetectorZone> Zones;
    }

    [Serializable]
    class RestInteractiveSearchSettings // Config.CameraAnalyzeSettings.InteractiveSearchDef
    {
        // настройки "ИНТЕРАКТИВНЫЙ ПОИСК"
        /// <summary>
        /// включен ли индексатор
        /// </summary>
        public bool? IndexatorEnabled;

        /// <summary>
        /// учитывать ли пропорции распознанного объекта
        /// </summary>
        public bool? IndexatorProportionsEnabled;

        /// <summary>
        /// минимальный размер распознанного объекта его ширине
        /// </summary>
        public float? IndexatorMinObjWidth;

        /// <summary>
        /// минимальный размер распознанного объекта его высоте
        /// </summary>
        public float? IndexatorMinObjHeight;

        /// <summary>
        /// Maximum sizes pair with the minimum sizes above; each minimum should not exceed its
        /// maximum.
        /// </summary>
        public float? IndexatorMaxObjWidth;

        public float? IndexatorMaxObjHeight;
    }

    [Serializable]
    class RestAnalyzeSettings // Config.CameraAnalyzeSettings
    {
        // настройки "АНАЛИЗ ВИДЕОПОТОКА"
        /// <summary>
        /// включен ли детектор движения
        /// </summary>
        public bool? MotionDetectorEnabled;
        /// <summary>
        /// Read together with MotionDetectorEnabled; the settings may be present while detection is
        /// off.
        /// </summary>
        public RestMotionDetectorSettings MotionDetectorSettings;

        /// <summary>
        /// видеопоток которы анализируется
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public StreamTypes? AnalyzeStreamType;

        /// <summary>
        /// Включен ли детектор лиц
        /// </summary>
        public bool? FaceDetectorEnabled;

        /// <summary>
        /// режим детектора лиц
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public FdModes? FaceDetectorMode;

        // настройки вынесенные на клиенте из других групп и не ложащиеся в другие категории
        /// <summary>
        /// индексация видеопотока для интерактивного поиска
        /// </summary>
        public bool? InteractiveSearchEnabled;
        /// <summary>
        /// настройки индексации
        /// </summary>
        public RestInteractiveSearchSettings InteractiveSearchSettings;
    }

    /// <summary>
    /// Full channel; each settings block may be null when not supplied.
    /// </summary>
    [Serializable]
    class RestChannel : RestChannelDescription
    {
        public string Description;

        public RestConnectionSettings ConnectionSettings;

        public RestArchiveSettings ArchiveSettings;

        public RestAnalyzeSettings AnalyzeSettings;
    }

    /// <summary>
    /// A tree node: ParentId links to the parent, and the children hold nested objects and
    /// channels.
    /// </summary>
    [Serializable]
    class RestSecObject
    {
        public Guid Id;

        public Guid ParentId;

        public string Name;

        public List< RestSecObject > ChildObjects;

        public List< RestChannelBriefDescription > ChildChannels;
    }
}
