/*
 * Shows a live sound-level meter and a detection-level slider for the sound detector. On load it
 * takes its inputs from a SoundDetectorSettigsEditorVm DataContext and then makes itself the
 * DataContext for binding. It opens a real-time channel whose sound stream is decoded on the CPU.
 * Each decoded frame's peak amplitude is drawn as a bar width, on the same log scale used for the
 * threshold line. A distributor can also be handed in through SetAsyncDistributor. StopMeter,
 * Clear, Dispose and unloading all detach the callback and dispose the distributor.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Gardalor;
using Gardalor.Analysis.SoundAnalysis;
using Gardalor.DecodingSystem;
using Gardalor.IpDevices;
using Gardalor.RealTimeFrameProviding;
using Configurator.TabCameras.CommonConfigLogic;
using Configurator.Common;
using GUISDK.Helpers;
using Path = System.IO.Path;
using Gardalor.GUI;

namespace Configurator.TabCameras.TabAnalyze
{
    public partial class SoundDetectorSettigsEditor : INotifyPropertyChanged, IDisposable
    {
        private double _level;
        private IAsyncDistributor _asyncDistributor;
        private RealTimeCameraChannel _rtChannel;
        private IChannelAnalyticsSettings _channelAnalyticsSettings;
        private IDevInfoProviderSettings _deviceInfoProvider;
        private IFrameDecodingService _frameDecodingService;
        private IRtChannelsProvider _rtChannelsProvider;
        private SoundDetectorParameters _settings;
        public readonly Guid Id = Guid.NewGuid();
        /// <summary>
        /// This is the amplitude that maps to the full canvas width.
        /// </summary>
        private readonly double _slRMax = SoundDetectorData.MaxValue;

        #region DataBinding
        public event PropertyChangedEventHandler PropertyChanged;
        public SoundDetectorParameters Settings
        {
            get
            {
                return _settings;
            }
            set
            {
                // A null value becomes default parameters, so the level getters never read through
                // null. Both level bindings are refreshed.
                _settings = value ?? new SoundDetectorParameters();
                OnPropertyChanged("SoundDetectLevel");
                OnPropertyChanged("SoundDetectLevelGraphCoord");
            }
        }

        /// <summary>
        /// This is the threshold's x-position on the meter canvas, on the same scale as the level
        /// bar.
        /// </summary>
        public double SoundDetectLevelGraphCoord
        {
            get
            {
                return ValueToCoord(Settings.DetectionLevel);
            }
        }

        public double SoundDetectLevel
        {
            get
            {
                return Settings.DetectionLevel;
            }
            set
            {
                Settings.DetectionLevel = value;
                OnPropertyChanged("SoundDetectLevel");
                OnPropertyChanged("SoundDetectLevelGraphCoord");
            }
        }

        #endregion

        public SoundDetectorSettigsEditor()
        {
            InitializeComponent();
            // The slider range comes from the ticks, 0 to 4. Snapping is switched off afterwards,
            // so the slider moves freely.
            SlSoundDetectLevel.IsSnapToTickEnabled = true;
            SlSoundDetectLevel.Ticks = new System.Windows.Media.DoubleCollection { 0, 1, 2, 3, 4 };
            SlSoundDetectLevel.Minimum = SlSoundDetectLevel.Ticks.Min();
            SlSoundDetectLevel.Maximum = SlSoundDetectLevel.Ticks.Max();
            SlSoundDetectLevel.IsSnapToTickEnabled = false;
            if (_settings == null)
            {
                _settings = new SoundDetectorParameters();
            }
            Loaded += OnLoaded;
            // The meter stops when the window closes; the live channel stays its provider's (it hands the same one on).
            Unloaded += (s, e) => StopMeter();
        }

        private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
        {
            // After the first load the DataContext is this control, so a later Loaded event does
            // nothing.
            if (!(DataContext is SoundDetectorSettigsEditorVm dc))
                return;
            Initialize(dc.ChannelAnalyticsSettings, dc.RtChannelsProvider,
                dc.FrameDecodingService, dc.DeviceInfoProvider);
            if (dc.SoundDetectorSettings != null)
            {
                Settings = dc.SoundDetectorSettings;
            }
            // From here on, bindings resolve against this control's own properties.
            DataContext = this;
        }

        private void Initialize(IChannelAnalyticsSettings chDef, IRtChannelsProvider rtChannelsProvider,
            IFrameDecodingService frameDecodingService, IDevInfoProviderSettings deviceInfoProvider)
        {
            _rtChannelsProvider = rtChannelsProvider;
            _frameDecodingService = frameDecodingService;
            _channelAnalyticsSettings = chDef;
            _deviceInfoProvider = deviceInfoProvider;
            SetAsyncDistributor();
        }

        public void Dispose()
        {
            // Unlike StopMeter, Dispose also releases the real-time channel.
            _rtChannel?.Dispose();
            _asyncDistributor?.DeleteCallback(AsyncDistrOnDecoded);
            ((IDisposable)_asyncDistributor)?.Dispose();
            _asyncDistributor = null;
        }

        /// <summary>Whether a distributor feeds the meter (the older camera editor hands its own in).</summary>
        public bool DistributerInitialized => _asyncDistributor != null;

        /// <summary>Feeds the meter from the given distributor instead of its own (the older camera editor's).</summary>
        public void SetAsyncDistributor(IAsyncDistributor asyncDistributor)
        {
            // A null argument leaves the current meter running.
            if (asyncDistributor == null)
                return;
            // The previous distributor is detached and disposed first. The new one is then owned
            // here and disposed when the meter stops.
            StopMeter();
            _asyncDistributor = asyncDistributor;
            _asyncDistributor.AddCpuCallback(AsyncDistrOnDecoded);
        }

        /// <summary>Stops the meter and disposes its distributor.</summary>
        public void Clear()
        {
            StopMeter();
        }

        private void StopMeter()
        {
            _asyncDistributor?.DeleteCallback(AsyncDistrOnDecoded);
            ((IDisposable)_asyncDistributor)?.Dispose();
            _asyncDistributor = null;
        }

        private void SetAsyncDistributor()
        {
            // The output gets a fresh id, an undefined video type and the channel's additional
            // decoding info.
            var dudInfo = new FrameDecodingOutput(Guid.NewGuid(), Gardalor.VideoRequiredTypes.Undefined, 1)
            {
                RgbDescr = { AdditionalDecodingInfo = _channelAnalyticsSettings.GetAdditionalDecodingInfo() }
            };


             var capsMain = _deviceInfoProvider.MainSoundIsSupported(
                _channelAnalyticsSettings.ChannelGeneralSettings.DevTypeId,
                _channelAnalyticsSettings.ChannelGeneralSettings.MainStreamFormat);
            var capsAlt = _deviceInfoProvider.AltSoundIsSupported(
                _channelAnalyticsSettings.ChannelGeneralSettings.DevTypeId,
                _channelAnalyticsSettings.ChannelGeneralSettings.AltStreamFormat);

            // When neither stream has sound, no channel is opened and the meter stays empty.
            if (!capsMain && !capsAlt)
                return;

             // The main stream's sound is preferred when both streams support sound.
             var strType = capsMain ? Gardalor.IpDevices.ChannelStreamTypes.MainSound : Gardalor.IpDevices.ChannelStreamTypes.AlternativeSound;
            // The channel is opened from SecChannel, which only ChannelGeneralSettings has. Any
            // other settings type throws.
            var hdGardalorChl = _channelAnalyticsSettings.ChannelGeneralSettings as ChannelGeneralSettings;
            if (hdGardalorChl == null)
                throw new GardalorException("expected ChannelAnalyticsSettings");

            _rtChannel = RealTimeCameraChannelCreator.CreateRtChannel(_rtChannelsProvider, hdGardalorChl.SecChannel);
            var distrAsync = _frameDecodingService.CreateCpuAsyncDistributor(_rtChannel, strType, dudInfo);
            _asyncDistributor = distrAsync;
            _asyncDistributor.AddCpuCallback(AsyncDistrOnDecoded);
        }

        private void AsyncDistrOnDecoded(DecodedFrameStatus decodedFrameStatus, IRawFrame frame)
        {
            try
            {
                if (decodedFrameStatus != DecodedFrameStatus.Success)
                    return;
                var soundDat = frame as IRawSoundFrame;
                // The peak is stored for ShowLevel, and BeginInvokeIfRequired moves the drawing
                // onto the UI thread.
                _level = SoundAnalyzer.GetMaxAbsAmpl(soundDat);
                Invoking.BeginInvokeIfRequired(ShowLevel);
            }
            catch (Exception e)
            {
                ReportCrash.AnalyzeAndSend(e, string.Empty);
            }
        }

        private double ValueToCoord(double val)
        {
            // The scale is logarithmic: 1 maps to 0 and _slRMax to the full width. With a maximum
            // of 1000 and a width of 300, 100 maps to 200. Values below 1 give negative
            // coordinates, and 0 gives negative infinity.
            return CanvLevel.ActualWidth * Math.Log10(val) / Math.Log10(_slRMax);
        }

        private void ShowLevel()
        {
            // Negative coordinates, including the infinity from a silent frame, are clamped to an
            // empty bar.
            RectLevel.Width = Math.Max(0, ValueToCoord(_level));
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
