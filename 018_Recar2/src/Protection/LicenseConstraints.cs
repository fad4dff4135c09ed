/*
 * Holds the limits a license grants (program kind, channel, client and device counts, allowed
 * dates, FPS and image-traffic limits, demo flag and per-signature permissions) and moves them to
 * and from an object storage. The constructor fills every property except Signatures from one of
 * two constant sets. Save writes a version-1 layout. Load reads the Version attribute and
 * dispatches through the Loaders table to LoadV1, which mirrors that layout. When IsDemoVersion is
 * set, all limits sit inside a DemoPermissions child instead of the root, and keys missing from a
 * stored license fall back to the Backwards constants rather than the constructor defaults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Dalledor.Storage;
using Dalledor.Verify;
using Recar2.Core;

namespace Recar2.Protection
{
    internal sealed class LicenseConstraints
    {
        /// <summary>
        /// Возвращает или задаёт тип ПО.
        /// </summary>
        [Description("Тип ПО.")]
        [DefaultValue(ProgramKind.Client)]
        public ProgramKind AppKind { get; set; }

        /// <summary>
        /// Возвращает или задаёт на максимальное количество видеоканалов.
        /// </summary>
        [Description("Количество видеоканалов.")]
        [DefaultValue(0)]
        public Int32 VideoProcessChannelMaxCount { get; set; }

        /// <summary>
        /// Возвращает или задаёт на максимальное количество каналов обработки изображений.
        /// </summary>
        [Description("Количество каналов обработки изображений.")]
        [DefaultValue(0)]
        public Int32 ImageProcessChannelMaxCount { get; set; }

        /// <summary>
        /// Возвращает или задаёт на максимальное количество каналов видеонаблюдения.
        /// </summary>
        [Description("Количество каналов видеонаблюдения.")]
        [DefaultValue(0)]
        public Int32 VideoViewChannelMaxCount { get; set; }

        /// <summary>
        /// Возвращает или задаёт начальную дату периода.
        /// </summary>
        [Description("Начальная дата периода.")]
        public DateTime BeginAllowedDate { get; set; }

        /// <summary>
        /// Возвращает или задаёт конечную дату периода.
        /// </summary>
        [Description("Конечная дата периода.")]
        public DateTime EndAllowedDate { get; set; }

        /// <summary>
        /// Возвращает или задаёт минимальное время обработки одного изображения в мс.
        /// </summary>
        [Description("Минимальное время распознавания одного изображения, мс.")]
        [DefaultValue(0)]
        public Int32 ImageProcessMinDuration { get; set; }

        /// <summary>
        /// Backing field for FpsLimit. The setter passes every value through Argument.IsNotNegative
        /// before storing it, and the same check applies when SetDefaults, SetDevelDefaults and
        /// LoadV1 assign it.
        /// </summary>
        private Double _fpsLimit;
        /// <summary>
        /// Возвращает или задаёт ограничение FPS.
        /// </summary>
        [Description("Ограничение FPS")]
        [DefaultValue(0.0)]
        public Double FpsLimit
        {
            get
            {
                return _fpsLimit;
            }
            set
            {
                Argument.IsNotNegative(value, "value");
                _fpsLimit = value;
            }
        }

        /// <summary>
        /// Starts as TimeSpan.Zero, which the setter itself would refuse; the constructor always
        /// replaces it with one day from Defaults or DevelDefaults.
        /// </summary>
        private TimeSpan _timeInterval;
        /// <summary>
        /// Возвращает или задаёт интервал времени для ограничения трафика изображений.
        /// </summary>
        [Description("Интервал времени для ограничения трафика изображений.")]
        public TimeSpan TimeInterval
        {
            get
            {
                return _timeInterval;
            }
            set
            {
                // LoadV1 assigns through this setter, so a stored interval of zero or less meets
                // this same check.
                Argument.IsTrue(value > TimeSpan.Zero, "value", "Интервал времени должен быть больше нуля.");
                _timeInterval = value;
            }
        }

        private Int32 _imageCountLimit;
        /// <summary>
        /// Возвращает или задаёт текущее ограничение количества изображений для ограничения трафика изображений.
        /// </summary>
        [Description("Количество изображений для ограничения трафика изображений.")]
        [DefaultValue(0)]
        public Int32 ImageCountLimit
        {
            get
            {
                return _imageCountLimit;
            }
            set
            {
                Argument.IsNotNegative(value, "value");
                _imageCountLimit = value;
            }
        }

        /// <summary>
        /// Stored under the key IODeviceCountLimit; Save and LoadV1 must keep using the same
        /// spelling.
        /// </summary>
        private Int32 _ioDeviceCountLimit;
        /// <summary>
        /// Максимальное количество подключаемых устройств ввода/вывода.
        /// </summary>
        [Description("Максимальное количество подключаемых устройств ввода/вывода.")]
        [DefaultValue(0)]
        public int IODeviceCountLimit
        {
            get
            {
                return _ioDeviceCountLimit;
            }
            set
            {
                Argument.IsNotNegative(value, "value");
                _ioDeviceCountLimit = value;
            }
        }

        /// <summary>
        /// Stored under the key LEDPanelsCountLimit, spelled differently from the property; Save
        /// and LoadV1 must keep that spelling in step.
        /// </summary>
        private Int32 _ledPanelsCountLimit;
        /// <summary>
        /// Получить или установить максимальное количество подключаемых LED-панелей.
        /// </summary>
        [Description("Максимальное количество подключаемых LED-панелей.")]
        [DefaultValue(0)]
        public Int32 LedPanelsCountLimit
        {
            get
            {
                return _ledPanelsCountLimit;
            }
            set
            {
                Argument.IsNotNegative(value, "value");
                _ledPanelsCountLimit = value;
            }
        }

        /// <summary>
        /// Возвращает или задаёт максимальное количество подключаемых клиентов.
        /// </summary>
        [Description("Максимальное количество подключаемых клиентов.")]
        [DefaultValue(1)]
        public Int32 ClientLimit { get; set; }

        /// <summary>
        /// Возвращает или задаёт признак демо-версии.
        /// </summary>
        [Description("Демо-версия.")]
        [DefaultValue(false)]
        public Boolean IsDemoVersion { get; set; }

        /// <summary>
        /// Получить или задать список разрешенных сигнатур.
        /// </summary>
        [Description("Список разрешенных сигнатур")]
        public IReadOnlyDictionary<Signature, SignaturePermission> Signatures { get; set; }

        /// <summary>
        /// Возвращает или задаёт включено ли ограничение FPS.
        /// </summary>
        [Description("Включить ограничение FPS.")]
        [DefaultValue(false)]
        public Boolean IsFpsLimitEnabled { get; set; }

        /// <summary>
        /// devel selects DevelDefaults (4 video, 2 image and 1 view channel, 3 clients, 3 I/O
        /// devices, 5 LED panels) instead of Defaults (all counts 0, 1 client). In both cases
        /// Signatures stays null until Load assigns it.
        /// </summary>
        public LicenseConstraints(Boolean devel = false)
        {
            if (devel)
            {
                SetDevelDefaults();
            }
            else
            {
                SetDefaults();
            }
        }

        /// <summary>
        /// Загрузить условия использования ПО из хранилища.
        /// </summary>
        public void Load(IObjectStorageReader reader)
        {
            Argument.IsNotNull(reader, "reader");
            // Files without a Version attribute are read as version 1, the only layout Save
            // writes.
            Int32 version = reader.TryReadAttribute("Version", 1);
            // An unregistered version fails with FormatException before any property is touched,
            // so the object keeps its previous values.
            if (!Loaders.TryGetValue(version, out Action<LicenseConstraints, IObjectStorageReader> loader))
            {
                throw new FormatException("Ошибка чтения файла лицензии: неизвестная версия формата. Обновите ПО.");
            }
            // LoadV1 assigns properties one by one, so if it throws part way, the object holds a
            // mix of loaded and earlier values.
            loader.Invoke(this, reader);
        }

        /// <summary>
        /// Сохранить условия использования ПО в хранилище.
        /// </summary>
        public void Save(IObjectStorageWriter writer)
        {
            Argument.IsNotNull(writer, "writer");
            // Save always writes version 1, which matches the single entry in Loaders; a new
            // layout needs both a new number here and a new loader.
            writer.WriteAttribute("Version", 1);
            writer.WriteParameter("AppKind", AppKind);
            writer.WriteParameter("IsDemoVersion", IsDemoVersion);

            // Demo licenses put every limit inside a DemoPermissions child. AppKind and
            // IsDemoVersion stay at the root because LoadV1 must read IsDemoVersion before it
            // knows where to look for the rest.
            IObjectStorageWriter limits = IsDemoVersion ? writer.BeginChildObject("DemoPermissions") : writer;

            limits.WriteParameter("VideoProcessChannelMaxCount", VideoProcessChannelMaxCount);
            limits.WriteParameter("ImageProcessChannelMaxCount", ImageProcessChannelMaxCount);
            limits.WriteParameter("VideoViewChannelMaxCount", VideoViewChannelMaxCount);
            limits.WriteParameter("BeginAllowedDate", BeginAllowedDate);
            limits.WriteParameter("EndAllowedDate", EndAllowedDate);
            limits.WriteParameter("ClientLimit", ClientLimit);
            limits.WriteParameter("IODeviceCountLimit", IODeviceCountLimit);
            limits.WriteParameter("LEDPanelsCountLimit", LedPanelsCountLimit);

            // The FpsLimit child is written only when the limit is enabled, so a disabled limit's
            // value is not kept: LoadV1 then finds no child and sets FpsLimit to 0.0 from
            // Backwards.
            if (IsFpsLimitEnabled)
            {
                IObjectStorageWriter fpsLimitWriter = limits.BeginChildObject("FpsLimit");
                fpsLimitWriter.WriteAttribute("IsEnabled", IsFpsLimitEnabled);
                fpsLimitWriter.WriteAttribute("Value", FpsLimit);
                limits.EndChildObject(fpsLimitWriter);
            }
            
            // ImageTrafficLimit is always written, and its three values go in as attributes rather
            // than parameters, which matches the TryReadAttribute calls in LoadV1.
            IObjectStorageWriter imageTrafficLimitWriter = limits.BeginChildObject("ImageTrafficLimit");
            imageTrafficLimitWriter.WriteAttribute("MinDuration", ImageProcessMinDuration);
            imageTrafficLimitWriter.WriteAttribute("TimeInterval", TimeInterval);
            imageTrafficLimitWriter.WriteAttribute("ImageCountLimit", ImageCountLimit);
            limits.EndChildObject(imageTrafficLimitWriter);

            // A null Signatures writes nothing. LoadSignatures then gets no Signatures child and
            // returns null, so null survives a round trip.
            if (Signatures != null)
            {
                limits.WriteCollection("Signatures", "Signature", Signatures,
                    (w, s) =>
                    {
                        SignaturePermission permission = s.Value;
                        // Entries with Unknown permission get no Type, Id or Permission written.
                        if (permission != SignaturePermission.Unknown)
                        {
                            Signature signature = s.Key;
                            w.WriteAttribute("Type", signature.Type);
                            w.WriteAttribute("Id", signature.Id);
                            w.WriteParameter("Permission", permission);
                        }
                    });
            }

            // Closes the DemoPermissions child only when one was opened; in the non-demo case
            // limits is writer itself.
            if (IsDemoVersion)
            {
                writer.EndChildObject(limits);
            }
        }

        /// <summary>
        /// Возвращает строковое представление объекта.
        /// </summary>
        public override String ToString()
        {
            StringBuilder builder = new StringBuilder();

            // AppKind always comes first, and each later part starts with ", ". Zero counts, a
            // MinValue end date, a disabled FPS limit and a false demo flag are left out. For
            // example, Client with 4 video channels in demo mode gives "Client, VideoChannels: 4,
            // Demo Version".
            builder.AppendFormat(CultureInfo.InvariantCulture, "{0}", AppKind);
            if (VideoProcessChannelMaxCount != 0)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, ", VideoChannels: {0}", VideoProcessChannelMaxCount);
            }

            if (ImageProcessChannelMaxCount != 0)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, ", ImageChannels: {0}", ImageProcessChannelMaxCount);
            }

            if (VideoViewChannelMaxCount != 0)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, ", ViewChannels: {0}", VideoViewChannelMaxCount);
            }

            // DateTime.MinValue marks that no end date is set, and every constant set uses it.
            // Only this part is formatted with the current culture, so its text varies with the
            // user's locale.
            if (EndAllowedDate != DateTime.MinValue)
            {
                builder.AppendFormat(CultureInfo.CurrentCulture, ", Expired: {0}", EndAllowedDate);
            }

            if (IsFpsLimitEnabled)
            {
                // The format 0.0 rounds to one decimal, so 12.46 shows as 12.5.
                builder.AppendFormat(CultureInfo.InvariantCulture, ", FpsLimit: {0:0.0}", FpsLimit);
            }

            if (IsDemoVersion)
            {
                builder.Append(", Demo Version");
            }
            
            if(IODeviceCountLimit != 0)
            {
                builder.Append(string.Format(", IODeviceCountLimit: {0}", IODeviceCountLimit));
            }
            
            if(LedPanelsCountLimit != 0)
            {
                builder.Append(string.Format(", LEDPanelsCountLimit: {0}", LedPanelsCountLimit));
            }

            return builder.ToString();
        }

        /// <summary>
        /// Установить значения свойств по умолчанию.
        /// </summary>
        private void SetDefaults()
        {
            // Checked properties are assigned through their setters, so these constants must stay
            // valid: TimeInterval must be positive and the guarded limits non-negative.
            AppKind = Defaults.AppKind;
            ClientLimit = Defaults.ClientLimit;
            IsDemoVersion = Defaults.IsDemoVersion;
            VideoProcessChannelMaxCount = Defaults.VideoProcessChannelMaxCount;
            ImageProcessChannelMaxCount = Defaults.ImageProcessChannelMaxCount;
            VideoViewChannelMaxCount = Defaults.VideoViewChannelMaxCount;
            BeginAllowedDate = Defaults.BeginAllowedDate;
            EndAllowedDate = Defaults.EndAllowedDate;
            IsFpsLimitEnabled = Defaults.IsFpsLimitEnabled;
            FpsLimit = Defaults.FpsLimit;
            ImageProcessMinDuration = Defaults.ImageProcessMinDuration;
            TimeInterval = Defaults.TimeInterval;
            ImageCountLimit = Defaults.ImageCountLimit;
            IODeviceCountLimit = Defaults.IODeviceCountLimit;
            LedPanelsCountLimit = Defaults.LedPanelsCountLimit;
        }

        /// <summary>
        /// Assigns the same properties as SetDefaults; a new property must be added to both methods
        /// and to all three constant classes.
        /// </summary>
        private void SetDevelDefaults()
        {
            AppKind = DevelDefaults.AppKind;
            ClientLimit = DevelDefaults.ClientLimit;
            IsDemoVersion = DevelDefaults.IsDemoVersion;
            VideoProcessChannelMaxCount = DevelDefaults.VideoProcessChannelMaxCount;
            ImageProcessChannelMaxCount = DevelDefaults.ImageProcessChannelMaxCount;
            VideoViewChannelMaxCount = DevelDefaults.VideoViewChannelMaxCount;
            BeginAllowedDate = DevelDefaults.BeginAllowedDate;
            EndAllowedDate = DevelDefaults.EndAllowedDate;
            IsFpsLimitEnabled = DevelDefaults.IsFpsLimitEnabled;
            FpsLimit = DevelDefaults.FpsLimit;
            ImageProcessMinDuration = DevelDefaults.ImageProcessMinDuration;
            TimeInterval = DevelDefaults.TimeInterval;
            ImageCountLimit = DevelDefaults.ImageCountLimit;
            IODeviceCountLimit = DevelDefaults.IODeviceCountLimit;
            LedPanelsCountLimit = DevelDefaults.LedPanelsCountLimit;
        }

        /// <summary>
        /// Reads each child record of the Signatures element into a new dictionary. A null reader,
        /// meaning the file has no Signatures element, yields null rather than an empty dictionary.
        /// </summary>
        private static IReadOnlyDictionary<Signature, SignaturePermission> LoadSignatures(IObjectStorageReader reader)
        {
            if (reader == null)
            {
                return null;
            }

            var signatures = new  Dictionary<Signature, SignaturePermission>();
            foreach (IObjectStorageReader signatureRecodr in reader.GetChildStorages())
            {
                // Type and Id are read with ReadAttribute, not TryReadAttribute, so they are
                // required; a failure here is wrapped by LoadV1 into a FormatException.
                var signature = new Signature(
                    type: signatureRecodr.ReadAttribute<string>("Type"),
                    id: signatureRecodr.ReadAttribute<string>("Id"));
                var permission = signatureRecodr.ReadParameter<SignaturePermission>("Permission");
                // Add rejects a second record whose Signature equals an earlier one, and that
                // error also ends in LoadV1's FormatException.
                signatures.Add(signature, permission);
            }

            return signatures;
        }

        private static void LoadV1(LicenseConstraints constraints, IObjectStorageReader reader)
        {
            // A file without AppKind loads as RecognizeServer, not as the Client value held in
            // Backwards.AppKind.
            constraints.AppKind = reader.TryReadParameter("AppKind", ProgramKind.RecognizeServer);
            constraints.IsDemoVersion = reader.TryReadParameter("IsDemoVersion", false);

            // A demo license without a DemoPermissions child is rejected; otherwise every read
            // below comes from that child instead of the root.
            if (constraints.IsDemoVersion)
            {
                reader = reader.TryGetChildStorage("DemoPermissions") ??
                    throw new FormatException("Ошибка чтения файла лицензии демо-версии. Некорректный файл лицензии.");
            }

            constraints.VideoProcessChannelMaxCount = reader.TryReadParameter("VideoProcessChannelMaxCount", 0);
            constraints.ImageProcessChannelMaxCount = reader.TryReadParameter("ImageProcessChannelMaxCount", 0);
            constraints.VideoViewChannelMaxCount = reader.TryReadParameter("VideoViewChannelMaxCount", 0);
            // From here on, missing keys take Backwards values; there the I/O device and LED panel
            // counts are 1, against 0 in Defaults.
            constraints.BeginAllowedDate = reader.TryReadParameter("BeginAllowedDate", Backwards.BeginAllowedDate);
            constraints.EndAllowedDate = reader.TryReadParameter("EndAllowedDate", Backwards.EndAllowedDate);
            constraints.ClientLimit = reader.TryReadParameter("ClientLimit", Backwards.ClientLimit);
            constraints.IODeviceCountLimit = reader.TryReadParameter("IODeviceCountLimit", Backwards.IODeviceCountLimit);
            constraints.LedPanelsCountLimit = reader.TryReadParameter("LEDPanelsCountLimit", Backwards.LedPanelsCountLimit);

            IObjectStorageReader fpsLimitReader = reader.TryGetChildStorage("FpsLimit");
            // The presence of the child does not mean the limit is enabled: IsEnabled is read
            // separately and defaults to false.
            if (fpsLimitReader != null)
            {
                constraints.IsFpsLimitEnabled = fpsLimitReader.TryReadAttribute("IsEnabled", false);
                constraints.FpsLimit = fpsLimitReader.TryReadAttribute("Value", 0.0);
            }
            else
            {
                constraints.IsFpsLimitEnabled = Backwards.IsFpsLimitEnabled;
                constraints.FpsLimit = Backwards.FpsLimit;
            }

            IObjectStorageReader imageTrafficLimitReader = reader.TryGetChildStorage("ImageTrafficLimit");
            if (imageTrafficLimitReader != null)
            {
                constraints.ImageProcessMinDuration = imageTrafficLimitReader.TryReadAttribute("MinDuration", 0);
                // A missing TimeInterval attribute gives one day from Backwards.
                constraints.TimeInterval = imageTrafficLimitReader.TryReadAttribute("TimeInterval", Backwards.TimeInterval);
                constraints.ImageCountLimit = imageTrafficLimitReader.TryReadAttribute("ImageCountLimit", 0);
            }
            else
            {
                constraints.TimeInterval = Backwards.TimeInterval;
                constraints.ImageCountLimit = Backwards.ImageCountLimit;
            }

            try
            {
                constraints.Signatures = LoadSignatures(reader.TryGetChildStorage("Signatures"));
            }
            catch (Exception exception) when (!exception.IsCritical())
            {
                throw new FormatException("Ошибка чтения сигнатуры из файла лицензии. Некорректный файл лицензии.", exception);
            }
        }

        /// <summary>
        /// Maps a format version to its loader. Load looks up the Version attribute here, and only
        /// version 1 is registered.
        /// </summary>
        private static readonly Dictionary<Int32, Action<LicenseConstraints, IObjectStorageReader>> Loaders =
            new Dictionary<Int32, Action<LicenseConstraints, IObjectStorageReader>>()
            {
                { 1, LoadV1 }
            };

        /// <summary>
        /// Values used by the normal constructor.
        /// </summary>
        private static class Defaults
        {
            public const ProgramKind AppKind = ProgramKind.Client;
            public const Int32 ClientLimit = 1;
            public const Boolean IsDemoVersion = false;
            public const Int32 VideoProcessChannelMaxCount = 0;
            public const Int32 ImageProcessChannelMaxCount = 0;
            public const Int32 VideoViewChannelMaxCount = 0;
            public const Boolean IsFpsLimitEnabled = false;
            public const Double FpsLimit = 0.0;
            public const Int32 ImageProcessMinDuration = 0;
            public static readonly TimeSpan TimeInterval = TimeSpan.FromDays(1.0);
            public const Int32 ImageCountLimit = 0;
            public static readonly DateTime BeginAllowedDate = DateTime.MinValue;
            public static readonly DateTime EndAllowedDate = DateTime.MinValue;
            public const int IODeviceCountLimit = 0;
            public const int LedPanelsCountLimit = 0;
        }

        /// <summary>
        /// Values used when the constructor is called with devel set.
        /// </summary>
        private static class DevelDefaults
        {
            public const ProgramKind AppKind = ProgramKind.Client;
            public const Int32 ClientLimit = 3;
            public const Boolean IsDemoVersion = false;
            public const Int32 VideoProcessChannelMaxCount = 4;
            public const Int32 ImageProcessChannelMaxCount = 2;
            public const Int32 VideoViewChannelMaxCount = 1;
            public const Boolean IsFpsLimitEnabled = false;
            public const Double FpsLimit = 0.0;
            public const Int32 ImageProcessMinDuration = 0;
            public static readonly TimeSpan TimeInterval = TimeSpan.FromDays(1.0);
            public const Int32 ImageCountLimit = 0;
            public static readonly DateTime BeginAllowedDate = DateTime.MinValue;
            public static readonly DateTime EndAllowedDate = DateTime.MinValue;
            public const int IODeviceCountLimit = 3;
            public const int LedPanelsCountLimit = 5;
        }

        /// <summary>
        /// Fallbacks for keys missing from a stored license, used only by LoadV1.
        /// IODeviceCountLimit and LedPanelsCountLimit are 1 here, so a file lacking those keys
        /// still allows one device and one panel.
        /// </summary>
        public static class Backwards
        {
            public const ProgramKind AppKind = ProgramKind.Client;
            public const Int32 ClientLimit = 1;
            public const Boolean IsDemoVersion = false;
            public const Int32 VideoProcessChannelMaxCount = 0;
            public const Int32 ImageProcessChannelMaxCount = 0;
            public const Int32 VideoViewChannelMaxCount = 0;
            public const Boolean IsFpsLimitEnabled = false;
            public const Double FpsLimit = 0.0;
            public const Int32 ImageProcessMinDuration = 0;
            public static readonly TimeSpan TimeInterval = TimeSpan.FromDays(1.0);
            public const Int32 ImageCountLimit = 0;
            public static readonly DateTime BeginAllowedDate = DateTime.MinValue;
            public static readonly DateTime EndAllowedDate = DateTime.MinValue;
            public const int IODeviceCountLimit = 1;
            public const int LedPanelsCountLimit = 1;
        }
    }
}
