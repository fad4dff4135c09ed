using System;
using System.Windows.Input;
using Gardalor.GUI;
using GUISDK.Helpers;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    /// <summary>
    /// One tour step: a preset number and the time the camera stays on it.
    /// </summary>
    class PtzPresetVm : BaseViewModel
    {
        #region PROPERTIES AND FIELDS - Public

        /// <summary>
        /// Время ожидания в обходе
        /// </summary>
        public int PresetStayingIntervalMs
        {
            get { return NotifyPropertyGet(() => PresetStayingIntervalMs); }
            set { NotifyPropertySet(() => PresetStayingIntervalMs, value); }
        }

        public int PresetNum
        {
            get { return NotifyPropertyGet(() => PresetNum); }
            set { NotifyPropertySet(() => PresetNum, value); }
        }

        /// <summary>
        /// Задержка ожидания предустановки по умолчанию
        /// </summary>
        public const int DefaultPresetStayingIntervalMs = 10;

        #endregion PROPERTIES AND FIELDS - Public

        /// <summary>
        /// Событие удаления предустановки
        /// </summary>
        public event Action PresetRemoved;

        /// <summary>
        /// Событие перемещения текущей предустановки
        /// </summary>
        public event Action<bool> PresetMoved;

        /// <summary>
        /// Команда удаления предустановки
        /// </summary>
        public ICommand RemovePtzPresetCommand { get; }

        /// <summary>
        /// Команда перемещения предустановки вверх по списку
        /// </summary>
        public ICommand MoveUpPtzPresetCommand { get; }

        /// <summary>
        /// Команда перемещения предустановки вниз по списку
        /// </summary>
        public ICommand MoveDownPtzPresetCommand { get; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public PtzPresetVm(int presetNum, int presetStayingIntervalMs)
        {
            PresetNum = presetNum;
            PresetStayingIntervalMs = presetStayingIntervalMs;

            RemovePtzPresetCommand = new RelayCommand(OnRemovePtzPresetCommand);
            MoveUpPtzPresetCommand = new RelayCommand(OnMoveUpPtzPresetCommand);
            MoveDownPtzPresetCommand = new RelayCommand(OnMoveDownPtzPresetCommand);
        }

        /// <summary>
        /// Direction flag: false moves down, true moves up; the list editor performs the move.
        /// </summary>
        private void OnMoveDownPtzPresetCommand(object obj)
        {
            PresetMoved?.Invoke(false);
        }

        private void OnMoveUpPtzPresetCommand(object obj)
        {
            PresetMoved?.Invoke(true);
        }

        /// <summary>
        /// Only raises the event; the owning list removes the preset.
        /// </summary>
        private void OnRemovePtzPresetCommand(object obj)
        {
            PresetRemoved?.Invoke();
        }
    }
}
