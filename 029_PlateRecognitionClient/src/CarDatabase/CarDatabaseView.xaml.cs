/*
 * Code-behind for the car database view. It copies list selection into the view model, tracks the
 * Ctrl key in IsCtrlPressed, and forwards activation of the groups editor. It also exposes
 * ShowInfo and CloseGroupsEditor for the presenter to call.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GUISDK.Controls;
using GUISDK.Helpers;
using GUISDK.Styles;
using Localization.Strings.AutoVPRSPlugin;

namespace PlateRecognition.Client.CarDatabase
{
    /// <summary>
    /// Логика взаимодействия для CarDatabaseView.xaml
    /// </summary>
    internal partial class CarDatabaseView
    {
        /// <summary>
        /// Taken from DataContext changes. Handlers that use it without a null check need a
        /// CarDatabaseVm to be set.
        /// </summary>
        private CarDatabaseVm _carDatabaseVm;

        public event Action ActivateGroupsEditor;

        public CarDatabaseView()
        {
            InitializeComponent();

            // The whole selection is copied again on every change rather than diffed. The view
            // scrolls only when exactly one record is selected.
            CatalogListView.SelectionChanged += (sender, args) =>
            {
                    _carDatabaseVm.SelectedRecordList.Clear();
                    foreach (var selectedItem in CatalogListView.SelectedItems)
                    {
                        _carDatabaseVm.SelectedRecordList.Add((CarDatabaseRecordVm)selectedItem);
                    }
                    if (_carDatabaseVm?.SelectedRecord != null)
                    {
                        if(_carDatabaseVm?.SelectedRecordList.Count==1)
                            CatalogListView.ScrollIntoView(_carDatabaseVm?.SelectedRecord);
                    }
			};

            CarDatabaseGroupsEditor.Activate += CarDatabaseGroupsEditorOnActivate;
        }

        public void ShowInfo(string errorMessage)
        {
            McMessageBox.ShowInfo(this, errorMessage);
        }

        public void CloseGroupsEditor()
        {
            // Clearing the view model's flag leaves groups-editing mode; the presenter calls this
            // from the window's Back button.
            _carDatabaseVm.IsInGroupEditingMode = false;
        }

        private void CarDatabaseGroupsEditorOnActivate()
        {
            ActivateGroupsEditor?.Invoke();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            _carDatabaseVm = args.NewValue as CarDatabaseVm;
        }
        /// <summary>
        /// Only the left and right Ctrl keys set the flag.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.LeftCtrl || e.Key==Key.RightCtrl)
            {
                _carDatabaseVm.IsCtrlPressed = true;
            }
        }
        /// <summary>
        /// Any key release clears the flag; for example, holding Ctrl and releasing Shift clears it
        /// while Ctrl is still down.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            _carDatabaseVm.IsCtrlPressed = false;
        }
    }
}
