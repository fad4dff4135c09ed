/*
 * View model for one motion-detector zone row. It wraps an MDZoneDef and exposes bindable flags
 * for selection, editing and deletion. The edit command only switches the row into edit mode. The
 * delete command removes nothing itself: it passes this row to DeleteZoneActionExecuted, and a
 * subscriber has to remove it.
 */
using Gardalor;
using GUISDK.Helpers;
using System.Windows.Input;
using Gardalor.Config;
using System;
using Gardalor.GUI;

namespace Configurator.TabCameras.TabMotionDetection
{
    internal class MotionDetectorZoneVm : BaseViewModel
    {
        public MotionDetectorZoneVm(MDZoneDef zone)
        {
            Zone = zone;
            // Neither command is tied to IsDeleteActionEnabled in this class.
            DeleteCommand = new RelayCommand(DeleteZone);
            EditCommand = new RelayCommand(EditZone);
        }

        public bool IsDeleteActionEnabled
        {
            get
            {
                return NotifyPropertyGet(() => IsDeleteActionEnabled);
            }
            set
            {
                NotifyPropertySet(() => IsDeleteActionEnabled, value);
            }
        }

        public event Action<MotionDetectorZoneVm> DeleteZoneActionExecuted;
        public ICommand DeleteCommand { get; }
        public ICommand EditCommand { get; }

        public bool IsInEditMode
        {
            get
            {
                return NotifyPropertyGet(() => IsInEditMode);
            }
            set
            {
                NotifyPropertySet(() => IsInEditMode, value);
            }
        }
        public bool IsSelected
        {
            get
            {
                return NotifyPropertyGet(() => IsSelected);
            }
            set
            {
                NotifyPropertySet(() => IsSelected, value);
            }
        }
        public MDZoneDef Zone { get; }

        private void EditZone(object obj)
        {
            // Nothing in this class sets the flag back to false.
            IsInEditMode = true;
        }

        private void DeleteZone(object obj)
        {
            // With no subscriber attached, deleting has no effect.
            DeleteZoneActionExecuted?.Invoke(this);
        }
    }
}
