/*
 * Fills the zone list box from the current channel definition's motion detector zones. The zones
 * are copied into an observable collection, bound as the list's item source, and the first entry
 * is selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using Gardalor.Config;
using Gardalor.GUI;
using Gardalor.GUI.BalloonTips;
using Configurator.TabCameras.NetworkPortsSetup;
using Configurator.TabCameras.NetworkPortsSetup.Model;
using Gardalor.RealTimeFrameProviding;
using Configurator.Diagnostic.StatisticCollector;
using Configurator.Diagnostic.StatisticCollector.View;

// ReSharper disable once CheckNamespace
namespace Configurator
{
    /// <summary>
    ///     Interaction logic for ChannelSettingsEditor.xaml
    /// </summary>
    internal partial class ChannelSettingsEditor : UserControl, IStorable, IDisposable,
        INetworkPortAvailabilityCheckerFactory, INetworkPortsDescriptionsProvider, IPingSenderFactory
    {
        /// <summary>
        /// Built once per type from the application data folder and a fixed file name.
        /// </summary>
        private static readonly string DisableConfiguratorWarningsFilePath = System.IO.Path.Combine(
            AppPaths.DataFolder,
            "DisableConfiguratorWarnings");

        private void LoadMotionDetectorZones()
        {
            // With no channel definition loaded, the list box keeps whatever items it already had.
            if (_chDef == null)
            {
                return;
            }

            try
            {
                // The new collection holds its own list of the zones, so adding or removing items
                // updates the bound list box without changing _chDef.Zones.
                _zones = new ObservableCollection<MDZoneDef>(_chDef.Zones);
                LbZones.ItemsSource = _zones;
                LbZones.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so a failed load does not stop the
                // caller.
                Logger.Error(ex, "dfssdfsdfsdf");
            }
        }
    }
}
