using System;
using System.Windows;
using GUISDK;

namespace ActivityMonitoring.Client.GUI
{
    /// <summary>
    /// The activity analyst's settings dialog (missing from the repository, written in its plainest form over its view
    /// model): the channel's live video with the chosen zone painted over it, the zones (added, removed, named) and the
    /// chosen zone's time without motion after which it counts as inactive.
    /// </summary>
    public partial class AnalystSettingsWindow
    {
        private readonly AnalystSettingsViewModel _viewModel;

        public AnalystSettingsWindow(AnalystSettingsViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
            DataContext = viewModel;
            RtViewer.Play(viewModel.ChannelId);
        }

        private void AddZoneButton_OnClick(object sender, RoutedEventArgs e)
        {
            _viewModel.OnAddNewZoneAction(new ZoneBase());
            _viewModel.SelectedIndex = _viewModel.ZonesList.Count - 1;
        }

        /// <summary>The last zone stays: a new zone takes its time without motion.</summary>
        private void RemoveZoneButton_OnClick(object sender, RoutedEventArgs e)
        {
            var zone = ZonesListBox.SelectedItem as ZoneBase;
            if (zone == null || _viewModel.ZonesList.Count < 2)
                return;
            // The zone before it (or the new first one) is chosen next.
            int next = Math.Max(0, ZonesListBox.SelectedIndex - 1);
            _viewModel.RemoveZone(zone.Id);
            _viewModel.SelectedIndex = next;
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Window_OnClosed(object sender, EventArgs e)
        {
            RtViewer.Stop();
        }
    }
}
