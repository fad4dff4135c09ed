/*
 * Holds per-channel detection settings with change notification. MinFaceSize and MaxFaceSize clamp
 * against each other so the minimum cannot exceed the maximum, and every setter raises
 * PropertyChanged with its property name.
 */
using System;
using System.ComponentModel;

namespace FaceRecognition.Settings
{
    [Serializable]
    public class ChannelSettings : INotifyPropertyChanged
    {
        public const double FaceSizeToEyesFactor = 2.0;

        #region Fields
        private double _minFaceSize = 0.06;
        private double _maxFaceSize = 0.8;
        private double _threshold = 0.9;
        private int _samplesPerIndex = 4;
        
        /// <summary>
        /// Clamped to MaxFaceSize: with the default maximum of 0.8, setting 0.9 stores 0.8. The
        /// notification fires even when the value was clamped or unchanged.
        /// </summary>
        public double MinFaceSize
        {
            get => _minFaceSize;
            set
            {
                _minFaceSize = value > MaxFaceSize ? MaxFaceSize : value;
                NotifyPropertyChanged("MinFaceSize");
            }
        }
        /// <summary>
        /// Clamped from below by MinFaceSize: with the default minimum of 0.06, setting 0.01 stores
        /// 0.06.
        /// </summary>
        public double MaxFaceSize
        {
            get => _maxFaceSize;
            set
            {
                _maxFaceSize = value < MinFaceSize ? MinFaceSize : value;
                NotifyPropertyChanged("MaxFaceSize");
            }
        }
        public double Threshold
        {
            get => _threshold;
            set
            {
                _threshold = value;
                NotifyPropertyChanged("Threshold");
            }
        }
        public int SamplesPerIndex
        {
            get => _samplesPerIndex;
            set
            {
                _samplesPerIndex = value;
                NotifyPropertyChanged("SamplesPerIndex");
            }
        }
        #endregion

        public ChannelSettings()
        {
        }

        /// <summary>
        /// Copies through the setters, so each clamp is checked against this instance's current
        /// values and a notification fires per property.
        /// </summary>
        public ChannelSettings(ChannelSettings channelSettings)
        {
            MinFaceSize = channelSettings.MinFaceSize;
            MaxFaceSize = channelSettings.MaxFaceSize;
            Threshold = channelSettings.Threshold;
            SamplesPerIndex = channelSettings.SamplesPerIndex;
        }


        protected void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// The event's backing field is not serialized, so a deserialized instance starts with no
        /// subscribers, which the null check in NotifyPropertyChanged tolerates.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
