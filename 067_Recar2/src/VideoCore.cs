/*
 * Video-side entry point of the recognition core. It builds on BaseCore's kernel, can load video
 * source providers from plug-in assemblies during Initialize, and republishes the kernel's
 * recognitions to its own subscribers with a per-channel event number. Motion events pass straight
 * through to the kernel, while Start, Stop and the UI helpers delegate to the kernel or to a
 * channel. The kernel subscription made in the constructor is removed in Disposing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Dalledor;
using Dalledor.Diagnostics;
using Dalledor.Diagnostics.Logs;
using Dalledor.Setup;
using Dalledor.Verify;
using Recar2.Core;
using Recar2.Core.UI;
using Recar2.Internals;
using Dalledor.Video;

namespace Recar2
{
    /// <summary>
    /// Предоставляет методы для распознавания номерных знаков на видеопоследовательностях.
    /// </summary>
    public sealed class VideoCore : BaseCore
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLog();

        /// <summary>
        /// Per channel id, the number of non-blocked recognitions seen so far. An entry is added on
        /// a channel's first recognition and never removed.
        /// </summary>
        private readonly Dictionary<int, long> _eventCounter = new Dictionary<int, long>();
        private readonly KernelUIConfiguration _kernelUIConfiguration;


        /// <summary>
        /// Hides the base property. If the stored parameters are not
        /// VideoCoreInitializationParameters, a fresh default instance is returned on each read.
        /// </summary>
        private VideoCoreInitializationParameters InitializationParameters
        {
            get { return base.InitializationParameters as VideoCoreInitializationParameters ?? new VideoCoreInitializationParameters(); }
        }


        /// <summary>
        /// Возвращает объект для взаимодействия со всеми зарегистрироваными видеоисточниками.
        /// </summary>
        public VideoSourceManager VideoManager { get { return _kernel.VideoManager; } }

        /// <summary>
        /// Происходит в случае распознавания номера.
        /// </summary>
        public event EventHandler<NumberRecognizedEventArgs> NumberRecognized;

        /// <summary>
        /// Происходит в случае обнаружения движения в кадре.
        /// </summary>
        public event EventHandler<MotionDetectedEventArgs> MotionDetected
        {
            // Subscribers attach to the kernel directly, so their handlers receive the kernel's
            // event args without rewrapping.
            add { _kernel.MotionDetected += value; }
            remove { _kernel.MotionDetected -= value; }
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса с указанными параметрами для создания видеоядра.
        /// </summary>
        public VideoCore(VideoCoreInitializationParameters parameters = null)
            : base(parameters ?? new VideoCoreInitializationParameters())
        {
            // One UI configuration shared by GetSetupControls and CreateMultiVideoForm.
            _kernelUIConfiguration = new KernelUIConfiguration();

            _kernel.NumberRecognized += KernelOnNumberRecognized;
        }

        protected override void Disposing()
        {
            _kernel.NumberRecognized -= KernelOnNumberRecognized;
        }

        /// <summary>
        /// Blocked decisions return before counting, so they neither raise the event nor use up a
        /// number.
        /// </summary>
        private void KernelOnNumberRecognized(object sender, RecognizedEventArgs args)
        {
            var decision = args.Decision;
            if (decision.IsBlocked)
                return;

            // A channel's first recognition seeds 0 and the increment makes it 1. For example,
            // three recognitions on channel 2 yield event numbers 1, 2 and 3. The count grows even
            // when nobody is subscribed.
            if (!_eventCounter.TryGetValue(args.Channel.Id, out long _))
                _eventCounter.Add(args.Channel.Id, 0L);
            var eventCounter = _eventCounter;
            var id = args.Channel.Id;
            var value = eventCounter[id] + 1L;
            eventCounter[id] = value;

            // The handler is copied to a local so it cannot change between the null check and the
            // call.
            var eventHandler = NumberRecognized;
            if (eventHandler != null)
            {
                try
                {
                    eventHandler(this, new NumberRecognizedEventArgs(_eventCounter[args.Channel.Id], args.Channel, new ExtPlateNumber(decision)));

                    Log.Info($"{args.Channel.ChannelName}: event {nameof(NumberRecognized)} (Id: {_eventCounter[args.Channel.Id]}) processed [{args.Decision}].");
                }
                catch (Exception e) when (!e.IsCritical())
                {
                    // A non-critical exception from a subscriber is logged with the event number
                    // and swallowed, so it does not reach the kernel's caller. Critical exceptions
                    // propagate.
                    Log.Error($"{args.Channel.ChannelName}: event {nameof(NumberRecognized)} (Id: {_eventCounter[args.Channel.Id]}) processed fail [{args.Decision}].", e);
                }
            }
            else
            {
                Log.Warn($"{args.Channel.ChannelName}: event {nameof(NumberRecognized)} not contained subscribers.");
            }
        }


        /// <summary>
        /// Scans the directory from DirectoryNameGenerator.FromAssemblyLocation() for files
        /// matching "dalledor.video*.dll". A failing assembly is logged and skipped. Providers
        /// created before the failure are kept.
        /// </summary>
        private IEnumerable<IVideoSourceProvider> LookupVideoSourceProviders()
        {
            var providers = new LinkedList<IVideoSourceProvider>();

            // Plug-ins are searched in the directory next to the assembly. Types are matched by
            // the interface's simple name, and interfaces and abstract classes are excluded by the
            // IsAbstract test.
            foreach (var libFileName in Directory.GetFiles(DirectoryNameGenerator.FromAssemblyLocation(), "dalledor.video*.dll"))
            {
                try
                {
                    var assembly = Assembly.LoadFrom(libFileName);

                    foreach (var type in assembly.GetTypes())
                        if (type.GetInterface(typeof (IVideoSourceProvider).Name) != null && !type.IsAbstract)
                        {
                            // Needs a parameterless constructor. A failure here also skips the
                            // remaining types of the same assembly.
                            var provider = (IVideoSourceProvider) Activator.CreateInstance(type);

                            Log.DebugFormat("Загружен видеоисточник: {0} ({1}).", provider.Name, provider.Description);

                            providers.AddLast(provider);
                        }
                }
                catch (Exception e) when (!e.IsCritical())
                {
                    Log.Error($"Не удалось загрузить сборку с видеоисточником ({libFileName}).", e);
                }
            }

            return providers;
        }

        /// <summary>
        /// Выполняет инициализацию видеоядра.
        /// </summary>
        public override void Initialize()
        {
            // Providers are registered before base.Initialize, so they are already present when
            // the base initialization runs.
            if (InitializationParameters.LookupVideoSources)
            {
                var providers = LookupVideoSourceProviders();

                foreach (var provider in providers)
                    _kernel.VideoManager.RegisterVideoSourceProvider(provider, metadata: null);
            }

            base.Initialize();
        }


        /// <summary>
        /// Запускает процесс обработки видеоисточников.
        /// </summary>
        public void Start()
        {
            _kernel.Start();
        }

        /// <summary>
        /// Останавливает процесс обработки видеоисточников.
        /// </summary>
        public void Stop()
        {
            _kernel.Stop();
        }

        /// <summary>
        /// Обрабатывает текущий кадр и возвращает распознанные знаки по каналу с указанным номером.
        /// </summary>
        [Obsolete("Non supported.")]
        public IEnumerable<ExtPlateNumber> ProcessFrame(int channelNum, string filename = null, string imgType = "jpg", int quality = 85)
        {
            // Always throws, whatever the arguments.
            throw new NotSupportedException();
        }


        /// <summary>
        /// Возвращает элементы пользовательского интерфейса для управления параметрами видеоядра.
        /// </summary>
        public IReadOnlyCollection<ISetupControl> GetSetupControls(HelpProvider helpProvider)
        {
            return _kernel.GetSetupControls(_kernelUIConfiguration, helpProvider);
        }

        /// <summary>
        /// Создает форму, отображающую видеопоток с настройкой необходимых параметров.
        /// </summary>
        public Form CreateMultiVideoForm(int channelNum)
        {
            return _kernel.CreateMultiVideoForm(_kernelUIConfiguration, channelNum);
        }


        public DialogResult ShowAlgsSetupForm(IWin32Window owner, IVideoChannel channel)
        {
            Argument.IsNotNull(channel, nameof(channel));

            // Only the channel is checked; owner is passed through as given.
            return channel.ShowAlgsSetupForm(owner);
        }

        public void SetupTransformation(IVideoChannel channel, IWin32Window owner)
        {
            Argument.IsNotNull(channel, nameof(channel));

            channel.SetupTransformation(owner);
        }
    }
}
