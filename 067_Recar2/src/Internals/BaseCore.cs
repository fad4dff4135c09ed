/*
 * Base of the SDK core object. The constructor first checks for a 64-bit process and the VC++ 2015
 * runtime. It then turns the initialization parameters into kernel parameters, creates the
 * protection service and the Kernel, derives LicenseInfo from the kernel's license constraints and
 * logs versions. Callers then call Initialize, which fails when no video channel is registered.
 * Settings are stored as XML under a "Kernel" child object in the config file chosen by the
 * initialization parameters. Dispose calls the Disposing hook first, then releases the kernel and
 * the protection service.
 */
using Dalledor;
using System;
using System.Collections.Generic;
using System.Linq;
using Dalledor.AppServices;
using Dalledor.Diagnostics;
using Dalledor.Diagnostics.Logs;
using Dalledor.Storage;
using System.IO;
using System.Collections.Concurrent;
using System.Windows.Forms;
using Dalledor.Framework;
using System.Reflection;
using Dalledor.AppUtility;
using Dalledor.AppUtility.Software;
using Dalledor.Verify;
using Recar2.Core;
using Recar2.Core.UI;
using Recar2.Protection;

namespace Recar2.Internals
{
    public abstract class BaseCore:IDisposable
    {
        #region Data

        private static readonly ILog Log = LogManager.GetCurrentClassLog();
        /// <summary>
        /// Internal so other types in the assembly can reach the kernel. It is created once in the
        /// constructor and disposed in Dispose.
        /// </summary>
        internal readonly Kernel _kernel;

        private readonly BaseCoreInitializationParameters _initializationParameters;
        private readonly ProtectionService _protectionService;

        #endregion

        #region Initialize/Dispose

        internal BaseCore(BaseCoreInitializationParameters initializationParameters)
        {
            Argument.IsNotNull(initializationParameters, "initializationParameters");

            // These checks run before any field is set, so a failure throws ApplicationException
            // and creates nothing.
            CheckPlatform();
            CheckVCRedist();

            _initializationParameters = initializationParameters;
            var kernelParameters = new KernelInitializationParameters();
            // SaveTo must run first: it fills ProgramKind, which the protection service reads, and
            // it sets ActiualConfigFilename, which SaveSettings and LoadSettings read.
            _initializationParameters.SaveTo(kernelParameters);

            // Remote dongles are disabled. The activate controller is null unless a TrialDelegate
            // was supplied.
            _protectionService = new ProtectionService(new ProtectionServiceParameters
            {
                ProgramKind = kernelParameters.ProgramKind,
                AllowRemoteDongles = false,
                ProtectionActivateController = CreateProtectionActivateController(initializationParameters),
                LicenseFileLocation = _initializationParameters.LicenseFileLocation
            });

            // The kernel receives the service, but this class still disposes it in Dispose.
            kernelParameters.ProtectionService = _protectionService;

            _kernel = new Kernel(kernelParameters)
            {
                AdvancedMode = _initializationParameters.Advanced
            };

            Settings = new Settings(_kernel);
            // Speed is Slow only when an FPS limit is enabled and is below 10. An enabled limit of
            // 5 gives Slow, an enabled limit of 10 gives Fast, and a disabled limit of 5 gives
            // Fast.
            LicenseInfo = new LicenseInfo(_kernel.Owner, _kernel.LicenseConstraints.VideoProcessChannelMaxCount,
                                                 _kernel.LicenseConstraints.VideoViewChannelMaxCount,
                                                 _kernel.LicenseConstraints.ImageProcessChannelMaxCount,
                                                 _kernel.LicenseConstraints.IsFpsLimitEnabled && _kernel.LicenseConstraints.FpsLimit < 10
                                                     ? ChannelSpeed.Slow
                                                     : ChannelSpeed.Fast);
            
            Log.Info($"License: {LicenseInfo}.");

            LogVersion();
        }

        private static void CheckPlatform()
        {
            // IntPtr.Size is 8 only in a 64-bit process and 4 in a 32-bit one.
            if (IntPtr.Size != 8)
            {
                throw new ApplicationException("Core x64 running in x86 process.");
            }
        }

        private static void CheckVCRedist()
        {
            if (!VCRedistChecker.IsInstalled(PlatformToolset.Vc14))
            {
                throw new ApplicationException("Visual C++ Redistributable for Visual Studio 2015 not installed.");
            }
        }

        private static void LogVersion()
        {
            var coreVersion = new AssemblyInfo(Assembly.GetExecutingAssembly());
            Log.Info($"Core (SDK) version: {coreVersion.GetApplicationFullVersion()}, '{coreVersion.CommitDate}'.");
            Log.Info($"Core assemblies location: {FileNameGenerator.FromAssemblyLocation(coreVersion.Assembly)}.");

            var kernelVersion = new AssemblyInfo(Assembly.GetAssembly(typeof(Kernel)));
            Log.Info($"Based on Recar2.Kernel version: {kernelVersion.GetApplicationFullVersion()}.");
        }

        private static ProtectionActivateController CreateProtectionActivateController(BaseCoreInitializationParameters initializationParameters)
        {
            // Stays null when there are no parameters or no trial callback.
            ProtectionActivateController retval = null;

            if (initializationParameters?.TrialDelegate != null)
            {
                retval = new ProtectionActivateController(initializationParameters.TrialDelegate);
            }

            return retval;
        }

        public void Dispose()
        {
            // The kernel's disposed flag serves as the guard. A second Dispose call returns at
            // once and does not run Disposing again.
            if (_kernel.IsDisposed)
            {
                return;
            }

            // The hook runs while the kernel is still alive, so derived classes can still use it
            // during cleanup.
            Disposing();

            _kernel.Dispose();
            // The service is disposed only if it is not already disposed, for example by the
            // kernel.
            if (!_protectionService.IsDisposed)
            {
                _protectionService.Dispose();
            }
        }

        #endregion

        #region State

        /// <summary>
        /// A new AssemblyInfo is built on every read of these two properties.
        /// </summary>
        public string Version => new AssemblyInfo(Assembly.GetExecutingAssembly()).GetApplicationVersion();

        public string FullVersion => new AssemblyInfo(Assembly.GetExecutingAssembly()).GetApplicationFullVersion();
        
        public Settings Settings
        {
            get;
        }

        /// <summary>
        /// Информация о лицензии
        /// </summary>
        public LicenseInfo LicenseInfo
        {
            // Settable, so the value computed in the constructor can be replaced from outside.
            get;
            set;
        }

        #endregion
        #region Channels

        /// <summary>
        /// Источники видеоканалов
        /// </summary>
        public IEnumerable<IVideoChannel> Channels => _kernel.VideoChannels;

        /// <summary>
        /// Количество каналов
        /// </summary>
        public int ChannelCount => Channels.Count();

        /// <summary>
        /// Получть канал по номеру.
        /// </summary>
        /// <param name="channelNum">Номер канала.</param>
        /// <returns>Экземпляр источника видеоканала.</returns>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="channelNum"/> &gt;= ChannelCount.</exception>
        /// <exception cref="ArgumentException">Отсутствует менеджер транслитерации.</exception>
        /// <exception cref="InvalidOperationException">Ядро не было инициализировано.</exception>
        public IVideoChannel GetChannel(int channelNum)
        {
            // Range and initialization checks happen inside the kernel, as the exceptions listed
            // above show.
            return _kernel.GetChannel(channelNum);
        }

        /// <summary>
        /// Проверяет, существует ли канал с заданным номером.
        /// </summary>
        /// <param name="channelNum">Номер канала.</param>
        /// <returns>true, если канал существует иначе false.</returns>
        public bool ChannelExists(int channelNum)
        {
            return _kernel.ChannelExists(channelNum);
        }

        #endregion
        /// <summary>
        /// Инициализировать ядро.
        /// </summary>
        /// <exception cref="InvalidOperationException">Не зарегистрировано ни одного канала.</exception>
        public virtual void Initialize()
        {
            // The kernel is initialized before the channel check. When the check throws, the
            // kernel is already initialized but has no channels.
            _kernel.Initialize();

            if (!_kernel.VideoChannels.Any())
            {
                throw new InvalidOperationException(
                    "Не зарегистрировано ни одного канала. Возможно отсутствует или поврежден файл лицензии.");
            }
        }

        #region UI
        /// <summary>
        /// Показать форму конфигурации алгоритмов из библиотеки.
        /// </summary>
        /// <param name="owner">Владелец окна.</param>
        /// <param name="channelNum">Номер видеоканала.</param>
        /// <returns>Результат отобразжения формы конфигурации алгоритмов.</returns>
        /// <exception cref="InvalidOperationException">Ядро не было инициализировано.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="owner"/> is null.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="channelNum"/> &gt;= ChannelCount.</exception>
        /// <exception cref="InvalidOperationException">Ошибка чтения данных из файла параметризации алгоритмов.</exception>
        /// <exception cref="InvalidOperationException">Ошибка записи данных в файл параметризации алгоритмов.</exception>
        public DialogResult ShowAlgSetupForm(IWin32Window owner, int channelNum = 0)
        {
            // An invalid channelNum fails in GetChannel before any form is shown.
            return GetChannel(channelNum).ShowAlgsSetupForm(owner);
        }

        /// <summary>
        /// Настроить параметры перспективного преобразования изображения
        /// </summary>
        /// <exception cref="InvalidOperationException">Ядро не было инициализировано.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="owner"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="channel"/> is null.</exception>
        public void SetupTransformation(IWin32Window owner, IVideoChannel channel)
        {
            // Only channel is checked here; owner is passed on to the channel unchanged.
            Argument.IsNotNull(channel, "channel");

            channel.SetupTransformation(owner);
        }
        #endregion
        #region Save/Load

        public void SaveSettings()
        {
            var programFilename = FileNameGenerator.FromAssemblyLocation(_initializationParameters.ActiualConfigFilename);
            var configDirectory = Path.GetDirectoryName(programFilename);

            // Создать каталог с настройками, если таковой отсутствует.
            try
            {
                // A failure to create the directory is only logged. The write below then fails and
                // throws to the caller.
                if (!Directory.Exists(configDirectory))
                {
                    Directory.CreateDirectory(configDirectory);
                }
            }
            catch (Exception exception) when (!exception.IsCritical())
            {
                Log.Error($"Configuration: failed to create directory '{configDirectory}' for file '{programFilename}'.", exception);
            }

            // Writing to a temporary file first leaves the existing config untouched if
            // serialization fails partway.
            var tempConfigFileName = programFilename + ".temp";

            try
            {
                // This passes the overload that takes an IObjectStorageWriter, which writes the
                // "Kernel" section.
                XmlDataFormat.SerializeTo(tempConfigFileName, SaveSettings);

                if (File.Exists(programFilename))
                {
                    var backupConfigFileName = programFilename + ".bak";
                    // Replaces the config with the temp file and keeps the previous config as a
                    // .bak file, overwriting any earlier .bak.
                    File.Replace(tempConfigFileName, programFilename, backupConfigFileName);
                }
                else
                {
                    // File.Replace needs an existing destination, so a first save uses Move
                    // instead.
                    File.Move(tempConfigFileName, programFilename);
                }
            }
            finally
            {
                try
                {
                    // After a successful save the temp file is already gone, so this only cleans
                    // up after a failure. A failed delete is logged and not rethrown.
                    if (File.Exists(tempConfigFileName))
                    {
                        File.Delete(tempConfigFileName);
                    }
                }
                catch (Exception exception) when (!exception.IsCritical())
                {
                    Log.Error($"Configuration: failed to remove temporary file '{tempConfigFileName}'.", exception);
                }
            }
        }

        /// <summary>
        /// Returns false and leaves the settings unchanged when the file does not exist. Errors
        /// while reading an existing file propagate.
        /// </summary>
        public bool LoadSettings()
        {
            var programFilename = FileNameGenerator.FromAssemblyLocation(_initializationParameters.ActiualConfigFilename);
            if (File.Exists(programFilename))
            {
                XmlDataFormat.DeserializeFrom(programFilename, LoadSettings);
                return true;
            }

            return false;
        }

        internal void SaveSettings(IObjectStorageWriter writer)
        {
            Argument.IsNotNull(writer, "writer");
            // The "Kernel" name must match the one LoadSettings looks up.
            var kernelConfigurationSection = writer.BeginChildObject("Kernel");
            _kernel.SaveConfiguration(kernelConfigurationSection);
            writer.EndChildObject(kernelConfigurationSection);
        }

        internal void LoadSettings(IObjectStorageReader reader)
        {
            Argument.IsNotNull(reader, "reader");

            // A file without a "Kernel" section loads nothing, and RegisterSettings is not called.
            var kernelConfigurationSection = reader.TryGetChildStorage("Kernel");
            if (kernelConfigurationSection != null)
            {
                _kernel.LoadConfiguration(kernelConfigurationSection);
                // Registration runs after the kernel loads its configuration, so Settings reflects
                // the loaded values.
                Settings.RegisterSettings();
            }
        }

        #endregion

        protected virtual BaseCoreInitializationParameters InitializationParameters => _initializationParameters;

        /// <summary>
        /// These three properties give derived classes read access to the limits held by the
        /// protection service.
        /// </summary>
        protected int ImageProcessMinDuration => _protectionService.ImageProcessMinDuration;

        protected TimeSpan TimeInterval => _protectionService.TimeInterval;

        protected int ImageCountLimit => _protectionService.ImageCountLimit;

        /// <summary>
        /// Empty by default. Overrides run once, before the kernel is disposed.
        /// </summary>
        protected virtual void Disposing()
        {
        }
    }
}
