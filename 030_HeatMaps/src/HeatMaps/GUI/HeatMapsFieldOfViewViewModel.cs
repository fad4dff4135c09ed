using System;
using System.ComponentModel;
using Gardalor.Plans;

namespace HeatMaps.GUI
{
    /// <summary>
    /// ViewModel для сегмента карт тепла.
    /// </summary>
    public class HeatMapsFieldOfViewViewModel : IGetCameraFieldOfViewPictureParameters, INotifyPropertyChanged
    {
        /// <summary>
        /// Параметры настройки сегмента карт тепла.
        /// </summary>
        private CameraFieldOfViewPictureParameters _settings;

        #region Implementation of INotifyPropertyChanged

        /// <summary>
        /// Событие, возникающее при изменении какого-либо свойства контрола.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Вызывает событие PropertyChangedEvent.
        /// </summary>
        /// <param name="propertyName">Имя изменённого свойства.</param>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Создание ViewModel для сегмента карт тепла.
        /// </summary>
        /// <param name="settings">Параметры настройки сегмента карт тепла.</param>
        /// <exception cref="NullReferenceException">
        /// Генерируется в случае, если settings = null.
        /// </exception>
        public HeatMapsFieldOfViewViewModel(CameraFieldOfViewPictureParameters settings)
        {
            if (settings == null)
            {
                // A null settings object is rejected at construction; the setter below does not
                // check again.
                throw new NullReferenceException("settings");
            }

            this.Settings = settings;
        }

        /// <summary>
        /// Параметры настройки сегмента карт тепла.
        /// </summary>
        public CameraFieldOfViewPictureParameters Settings
        {
            get
            {
                return this._settings;
            }

            set
            {
                this._settings = value;
            }
        }

        #region IGetCameraFieldOfViewPictureParameters Members

        /// <summary>
        /// Время начала кадра.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                // StartTime and FinishTime read and write Settings.Query directly, so Query must
                // not be null and changes go straight into the shared parameters without raising
                // PropertyChanged.
                return this.Settings.Query.FromTime;
            }

            set
            {
                this.Settings.Query.FromTime = value;
            }
        }

        /// <summary>
        /// Время конца кадра.
        /// </summary>
        public DateTime FinishTime
        {
            get
            {
                return this.Settings.Query.ToTime;
            }

            set
            {
                this.Settings.Query.ToTime = value;
            }
        }
        #endregion
    }
}
