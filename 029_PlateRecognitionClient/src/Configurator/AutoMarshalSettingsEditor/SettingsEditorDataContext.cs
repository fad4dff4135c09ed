/*
 * Bindable holder for the AutoMarshal general and channel settings plus an enabled flag. It raises
 * PropertyChanged on every set, even when the value does not change.
 */
using System.ComponentModel;
using PlateRecognition.Common;
using PlateRecognition.Common.Settings.AutoMarshal;

namespace PlateRecognition.Client.Configurator.AutoMarshalSettingsEditor
{
    public class SettingsEditorDataContext : INotifyPropertyChanged
    {
        private AutoMarshalChannelSettings _channelSettings;
        private AutoMarshalGeneralSettings _generalSettings;
        private bool _isEnabled;

        public AutoMarshalGeneralSettings GeneralSettings
        {
            get { return _generalSettings; }
            set
            {
                _generalSettings = value;
                OnPropertyChanged();
            }
        }

        public AutoMarshalChannelSettings ChannelSettings
        {
            get { return _channelSettings; }
            set
            {
                _channelSettings = value;
                OnPropertyChanged();
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value; 
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Both settings start as defaults, so ChannelSettings is non-null unless a caller assigns
        /// null.
        /// </summary>
        public SettingsEditorDataContext()
        {
            GeneralSettings = new AutoMarshalGeneralSettings();
            ChannelSettings = new AutoMarshalChannelSettings();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setters call this without a name, so propertyName is null. WPF treats that as every
        /// property having changed.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
