/*
 * Code-behind for a WPF view that keeps its data context as a FaceDatabaseVm, scrolls the catalog
 * list so the selected record stays visible, and passes the groups editor's activation on through
 * ActivateGroupsEditor. Callers can show an info message or leave group editing mode through the
 * view model.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GUISDK.Controls;

namespace FaceRecognition.Client.FaceDatabase
{
    internal partial class FaceDatabaseView
    {
        private FaceDatabaseVm _faceDatabaseVm;

        public event Action ActivateGroupsEditor;

        public FaceDatabaseView()
        {
            InitializeComponent();
            CatalogListView.SelectionChanged += (sender, args) =>
            {
                // Skip scrolling while no view model is set or nothing is selected.
                if (_faceDatabaseVm?.SelectedRecord != null)
                {
                    CatalogListView.ScrollIntoView(_faceDatabaseVm.SelectedRecord);
                }
            };

            FaceDatabaseGroupsEditor.Activate += FaceDatabaseGroupsEditorOnActivate;
        }

        public void ShowErrorInfo(string errorMessage)
        {
            McMessageBox.ShowInfo(this, errorMessage);
        }

        public void CloseGroupsEditor()
        {
            // Requires the DataContext to already hold a FaceDatabaseVm.
            _faceDatabaseVm.IsInGroupEditingMode = false;
        }

        private void FaceDatabaseGroupsEditorOnActivate()
        {
            ActivateGroupsEditor?.Invoke();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dpChangedEventArgs)
        {            
            // The as cast gives null for any other context, which turns the scroll handler into a
            // no-op.
            _faceDatabaseVm = dpChangedEventArgs.NewValue as FaceDatabaseVm;
        }
    }
}
