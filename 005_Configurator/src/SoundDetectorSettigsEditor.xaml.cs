/*
 * Lets the user set a sound detection level with a slider and shows the live sound level of a
 * stream as a bar on a logarithmic scale. Both the Settings setter and SoundDetectLevel raise
 * notifications for the level and its graph coordinate, which keeps the bindings in step.
 * SetAsyncDistributor subscribes to decoded frames. Each decoded frame's level is stored in a
 * field, and ShowLevel then resizes the bar through GUIcommon.BeginInvokeIfRequired. Clear
 * unsubscribes and disposes the distributor, while Dispose only disposes it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Linq;
using Gardalor;
using Gardalor.Analysis.SoundAnalysis;
using Gardalor.DecodingSystem;
using System.ComponentModel;
using Gardalor.GUI;
using Gardalor.RealTimeFrameProviding;

namespace Configurator
{
    /// <summary>
    /// Interaction logic for SoundDetectorSettigsEditor.xaml
    /// </summary>
    public partial class SoundDetectorSettigsEditor : INotifyPropertyChanged, IDisposable
    {
        private double _level;
        private AsyncFrameDistributor _asyncDistributor;
        private readonly double _slRMax = SoundDetectorData.MaxValue;
        public bool DistributerInitialized = false;

        private SoundDetectorParameters _settings;
        public SoundDetectorParameters Settings
        {
            get { return _settings; }
            set
            {
                // A null value is replaced by default parameters, so the level properties can read
                // Settings without checking for null.
                _settings = value ?? new SoundDetectorParameters();
                OnPropertyChanged("SoundDetectLevel");
                OnPropertyChanged("SoundDetectLevelGraphCoord");
            }
        }
        public double SoundDetectLevelGraphCoord
        {
            get { return ValueToCoord(Settings.DetectionLevel); }
        }

        public double SoundDetectLevel
        {
            get { return Settings.DetectionLevel; }
            set
            {
                Settings.DetectionLevel = value;
                OnPropertyChanged("SoundDetectLevel");
                OnPropertyChanged("SoundDetectLevelGraphCoord");
            }
        }
        public readonly Guid Id = Guid.NewGuid();

        public SoundDetectorSettigsEditor()
        {
            this.InitializeComponent();
            // Snapping is turned on only while the ticks and range are set and then turned off, so
            // the slider ends with a range of 0 to 4 and moves freely within it.
            SlSoundDetectLevel.IsSnapToTickEnabled = true;
            SlSoundDetectLevel.Ticks = new DoubleCollection() { 0, 1, 2, 3, 4 };
            SlSoundDetectLevel.Minimum = SlSoundDetectLevel.Ticks.Min();
            SlSoundDetectLevel.Maximum = SlSoundDetectLevel.Ticks.Max();
            SlSoundDetectLevel.IsSnapToTickEnabled = false;
            if (_settings == null)
            {
                _settings = new SoundDetectorParameters();
            }
            DataContext = this;
        }


        public void SetAsyncDistributor(AsyncFrameDistributor asyncDistributor)
        {
            if(asyncDistributor == null)
                return;
            // A second call first unsubscribes and disposes the previous distributor, so only one
            // distributor feeds this editor.
            if (DistributerInitialized)
                Clear();
            _asyncDistributor = asyncDistributor;
            asyncDistributor.OnDecoded(AsyncDistrOnDecoded);
            DistributerInitialized = true;
        }

        public void Clear()
        {
            _asyncDistributor.NotOnDecoded(AsyncDistrOnDecoded);
            _asyncDistributor.Dispose();
            _asyncDistributor = null;
            DistributerInitialized = false;
        }

        private void AsyncDistrOnDecoded(DecodedFrameStatus decodedFrameStatus, Frame frame)
        {
            try
            {
                if (decodedFrameStatus == DecodedFrameStatus.Decoded)
                {
                    var soundFrame = frame as Gardalor.SoundFrame;
                    _level = soundFrame.SoundLevel();
                    GUIcommon.BeginInvokeIfRequired(ShowLevel);
                }
            }
            catch (Exception e)
            {
                e.TakeMe();
            }
        }
        private double ValueToCoord(double val)
        {
            // Maps a level to pixels as width × log10(val) / log10(max). For example, with a 200
            // px canvas and a maximum of 1000, val 10 gives 200 × 1/3 ≈ 66.7 px, and val equal to
            // the maximum fills the whole width.
            return CanvLevel.ActualWidth * Math.Log10(val) / Math.Log10(_slRMax);
        }
        private void ShowLevel()
        {
            // Levels of 1 or less are drawn with zero width, since their log10 is zero or
            // negative.
            RectLevel.Width = _level > 1 ? ValueToCoord(_level) : 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
        public void Dispose()
        {
            if(_asyncDistributor!=null)
                _asyncDistributor.Dispose();
        }
    }
}
